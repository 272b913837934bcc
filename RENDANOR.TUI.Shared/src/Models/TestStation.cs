using System;
using RENDANOR.TUI.Shared.Base;

namespace RENDANOR.TUI.Models
{
    /// <summary>
    /// One station of a project's StationConfig: the id a sequence reports and the label shown for it.
    /// </summary>
    [Serializable]
    public class TestStation : PropertyChangedBase
    {
        private string id = string.Empty;
        private string label = string.Empty;

        public string Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        public string Label
        {
            get => label;
            set => SetProperty(ref label, value);
        }
    }
}
