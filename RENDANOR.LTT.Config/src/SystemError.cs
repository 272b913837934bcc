/*
 * Maps system error numbers to display texts through one shared static dictionary, which
 * SetLocalizedErrorTexts can swap for another table at any time.
 */
namespace RENDANOR.LTT.Config
{
    using System.Collections.Generic;

    // This class identifies system errors (LocalErrors). 
    public static class SystemError
    {
        private static Dictionary<int, string> _systemErrorTexts = new Dictionary<int, string>
            {
                { 0, "system error" },
                { 5, "power supply voltage out of range" },
                { 6, "power supply current out of range" },
                { 9, "temperature out of range" },
                { 13, "power failure" },
                { 16, "power supply error" },
                { 18, "temperature sensor error" },
                { 21, "testplan error" }
            };

        /// <summary>
        /// Any number missing from the current table, e.g. 7, gives "unknown system error".
        /// </summary>
        public static string GetSystemErrorText(int errNum)
        {
            if (_systemErrorTexts.ContainsKey(errNum))
                return _systemErrorTexts[errNum];
            else return "unknown system error";
        }

        /// <summary>
        /// The passed dictionary replaces the built-in texts entirely and is kept by reference, so
        /// numbers it lacks fall back to "unknown system error" and later changes to it show up in
        /// lookups.
        /// </summary>
        public static void SetLocalizedErrorTexts( Dictionary<int, string> texts)
        {
            _systemErrorTexts = texts;
        }
    }
}
