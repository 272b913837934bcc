using System;
using System.Collections.Generic;
using System.Data;

namespace RENDANOR.DbService
{
    /// <summary>
    /// Access to a database server: one connection, query helpers, the server's folders and
    /// stopping/starting a server the program runs itself.
    /// </summary>
    public interface IDbService : IDisposable
    {
        /// <summary>
        /// Server folder that holds my.ini; ends with a directory separator.
        /// </summary>
        string BaseDir { get; }

        /// <summary>
        /// Data folder of the running server; ends with a directory separator.
        /// </summary>
        string DataDir { get; }

        /// <summary>
        /// Opens the connection. server is a host name or "host:port".
        /// </summary>
        void Connect(string server, string user, string password);

        void Disconnect();

        /// <summary>
        /// Selects the current database; an unknown database throws a message starting with
        /// "Unknown database".
        /// </summary>
        void UseDB(string db);

        void ExecuteNonQuery(string sql, int timeoutSec);

        /// <summary>
        /// Values are passed as parameters, named "@name" in the SQL text.
        /// </summary>
        void ExecuteNonQuery(string sql, IDictionary<string, object> parameters, int timeoutSec);

        object ExecuteScalar(string sql, int timeoutSec);

        object ExecuteScalar(string sql, IDictionary<string, object> parameters, int timeoutSec);

        DataTable ExecuteQuery(string sql, int timeoutSec);

        List<T> ExecuteQuery<T>(string sql, Func<IDataRecord, T> map, int timeoutSec);

        List<T> ExecuteQuery<T>(string sql, IDictionary<string, object> parameters, Func<IDataRecord, T> map, int timeoutSec);

        /// <summary>
        /// Tables of the current database.
        /// </summary>
        List<string> GetAllExistingTables();

        /// <summary>
        /// Databases of the server; with lttOnly only the measurement databases ("LttMeas…").
        /// </summary>
        List<string> GetAvailableDataBases(bool lttOnly);

        string GetStoragePath();

        string GetBaseDir();

        bool IsServerRunning();

        void StopServer();

        void StartServerAsUser();
    }
}
