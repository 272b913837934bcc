using System;
using RENDANOR.TUI.Shared.Base;

namespace RENDANOR.TUI.Models
{
    /// <summary>
    /// A TestStand temporary global of a project: name (e.g. "GUI.Project.Mode"), value type and the
    /// value as text.
    /// </summary>
    [Serializable]
    public class PropertyDefinition : PropertyChangedBase
    {
        private string name = string.Empty;
        private ValueType type = ValueType.String;
        private string value = string.Empty;

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public ValueType Type
        {
            get => type;
            set => SetProperty(ref type, value);
        }

        public string Value
        {
            get => this.value;
            set => SetProperty(ref this.value, value);
        }
    }
}
