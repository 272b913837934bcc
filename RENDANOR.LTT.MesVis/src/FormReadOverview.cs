using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RENDANOR.DbService;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.Config.VariableResolver;

namespace RENDANOR.LTT.MesVis
{
    /// <summary>
    /// Lists the DUT tables a load found broken or empty and repairs the broken ones on request.
    /// </summary>
    public partial class FormReadOverview : Form
    {
        // the reason the controller gives to empty tables; those need no repair
        private const string EMPTY_REASON = "Empty file!";

        private readonly DataTable initSummary;
        private readonly IDbService dbService;

        public FormReadOverview(DataTable initSummary, IDbService dbService)
        {
            InitializeComponent();
            this.initSummary = initSummary;
            this.dbService = dbService;
            this.summaryGrid.DataSource = initSummary;
            this.repairButton.Enabled = BrokenRows().Any();
        }

        /// <summary>
        /// Gets a value indicating whether at least one table was repaired, so the data needs to be loaded again.
        /// </summary>
        public bool AtLeastOneTableFixed { get; private set; }

        private DataRow[] BrokenRows()
        {
            return initSummary.AsEnumerable().Where(x => x.Field<string>("Reason") != EMPTY_REASON).ToArray();
        }

        private void OnRepair(object sender, EventArgs e)
        {
            VariableResolver resolver = new VariableResolver();
            foreach (DataRow row in BrokenRows())
            {
                VariableResolverData data = new VariableResolverData()
                {
                    ProjectID = row.Field<string>("Project ID"),
                    TestOrderID = row.Field<string>("Test Order ID"),
                    DutType = row.Field<string>("Dut Type"),
                    DutName = row.Field<string>("DUT"),
                    Separator = GlobalConfig.MainConfig.Paths.DBItemSeparator,
                };
                string table = resolver.ResolveAndClean(GlobalConfig.MainConfig.Paths.DataLogDbPattern, data);

                // the last row of the result tells the outcome, e.g. "status | OK"
                DataTable result = dbService.ExecuteQuery("REPAIR TABLE `" + table.Replace("`", "``") + "`", 600);
                DataRow last = result.Rows.Cast<DataRow>().LastOrDefault();
                string outcome = last == null ? "" : last["Msg_type"] + ": " + last["Msg_text"];
                if (last != null && string.Equals(last["Msg_text"] as string, "OK", StringComparison.OrdinalIgnoreCase))
                {
                    AtLeastOneTableFixed = true;
                    outcome = "repaired";
                }
                row["Reason"] = outcome;
            }
            this.repairButton.Enabled = false;
        }
    }
}
