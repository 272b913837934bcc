// Stand-in for Prism 6 Prism.Logging: the logger facade and a text logger.
using System;
using System.Globalization;
using System.IO;

namespace Prism.Logging
{
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }

    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    /// <summary>Writes each entry as one line to a text writer (the console by default).</summary>
    public class TextLogger : ILoggerFacade, IDisposable
    {
        private readonly TextWriter writer;

        public TextLogger() : this(Console.Out) { }

        public TextLogger(TextWriter writer)
        {
            this.writer = writer ?? throw new ArgumentNullException(nameof(writer));
        }

        public void Log(string message, Category category, Priority priority)
        {
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{1}: {2}. Priority: {3}. Timestamp:{0:u}.", DateTime.Now, category.ToString().ToUpper(CultureInfo.InvariantCulture), message, priority));
        }

        public void Dispose()
        {
            if (writer != Console.Out)
                writer.Dispose();
        }
    }

    /// <summary>Drops every entry.</summary>
    public class EmptyLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority) { }
    }
}
