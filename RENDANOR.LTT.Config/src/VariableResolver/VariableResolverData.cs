/*
 * Carries the values a VariableResolver substitutes. The text fields start empty, and the time
 * starts at DateTime.MinValue so the resolver fills in the current time. The separator is taken
 * from the loaded main config.
 */
using System;

namespace RENDANOR.LTT.Config.VariableResolver
{
    public class VariableResolverData : IVariableResolverData
    {
        public string ProjectID { get; set; }
        public string TestOrderID { get; set; }
        public string DutType { get; set; }
        public string DutName { get; set; }
        public DateTime DateAndTime { get; set; }
        public string Separator { get; set; }

        public VariableResolverData()
        {
            ProjectID = string.Empty;
            TestOrderID = string.Empty;
            DutType = string.Empty;
            DutName = string.Empty;
            DateAndTime = DateTime.MinValue;
            // GlobalConfig.MainConfig must be loaded before an instance is created.
            Separator = GlobalConfig.MainConfig.Paths.PathItemSeparator;
        }
    }
}
