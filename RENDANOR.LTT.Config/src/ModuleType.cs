using System.Xml.Schema;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// Тип сервера, обрабатывающий команды MESSy
    /// </summary>
    public enum ModuleType
    {
        PS_GUI_CONTROLLED,
        PS_TS_CONTROLLED,
        PS,
        TS,
        TCC
    }
}
