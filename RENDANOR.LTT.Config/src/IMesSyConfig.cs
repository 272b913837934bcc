using System;
using System.Collections.Generic;

namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// Contract for the MESSy server configuration: modules handling server commands, client
    /// stations and item groups for the REST request body.
    /// </summary>
    public interface IMesSyConfig
    {
        /// <summary>
        ///     Версия конфиг файла. !!!ДАННЫЙ ПАРАМЕТР НЕ РЕДАКТИРОВАТЬ.
        ///     Данный параметр нужен для проверки совместимости с текущей версией ПО
        /// </summary>
        string Version { get; set;}

        /// <summary>
        ///     Список модулей, используемых для обработки команд сервера (см. RENDANOR.LTT.Config.MesSyModule)
        /// </summary>
        List<MesSyModule> Modules { get; set; }

        /// <summary>
        ///     Список станций приложения MESSy client (см. RENDANOR.LTT.Config.MesSyStation)
        /// </summary>
        List<MesSyStation> Stations { get; set; }

        /// <summary>
        /// Returns the names of the configured modules.
        /// </summary>
        string[] GetModuleNames();

        string[] GetTriggers();

        /// <summary>
        ///  Группа полей в теле REST-запроса для отправки параметров измерений на сервер. 
        ///  Каждый параметр в теле запроса написывается в отдельной тегом yyyy.
        ///  Параметр определяет правила наполнения тегов yyyy. 
        ///  Если тег yyyy не String. Значит тег yyyy является объектом, который может внутри содержать атрибуты 
        ///  (например, { “Sensors”: {“Sensors[]”: “C1_T1_Sensor”, “Sensors[]”: “C1_Ch_Sensor” } }), 
        ///  Причем atr1Prefix - это имя тega. 
        ///  Если атрибут atr1ValuePrefix=”@” - значит тег yyyy содержит внутри себя конкретное значение его.
        ///  Аналогично можно задавать правила для других атрибутов: atr1Prefix, atr2Prefix, atr2ValuePrefix, atr3Prefix и atr3ValuePrefix 
        /// </summary>

        List<MesSyItemGroups> ItemGroupsList { get; set; }

        /// <summary>
        /// Returns the item names belonging to the named module.
        /// </summary>
        string[] GetItemNames(string moduleName);

        /// <summary>
        /// Reports whether the named module contains the named item.
        /// </summary>
        bool ItemExits(string moduleName, string itemName);
    }
}
