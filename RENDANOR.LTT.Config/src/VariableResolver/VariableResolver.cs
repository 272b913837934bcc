/*
 * Expands {NAME} placeholders in a text by looking each name up in a fixed table of variable types
 * and asking the matching type for its value from an IVariableResolverData. Unknown names become
 * NOTFOUND, and known names with no value become NOTSET; ResolveAndClean then removes the NOTSET
 * markers together with a following separator. A time of DateTime.MinValue in the data is replaced
 * with the current time before expansion, so DATE and TIME in one call share one moment.
 * GetNumberOfTokens and GetVariableType split a pattern on {SEP} and classify each piece.
 */
using System;
using System.Collections.Generic;

namespace RENDANOR.LTT.Config.VariableResolver
{
    public class VariableResolver
    {
        private const string NOT_FOUND_PLACEHOLDER = "NOTFOUND";
        private const string NOT_SET_PLACEHOLDER = "NOTSET";

        private const string VARIABLE_START_TAG = "{";
        private const string VARIABLE_END_TAG = "}";

        /// <summary>
        /// Keyed by each type's ID, so a placeholder name has to match an ID exactly, including
        /// case. VariableTypeInvalid is not registered.
        /// </summary>
        private Dictionary<string, IVariableType> Types { get; set; }

        public VariableResolver()
        {
            Types = new Dictionary<string, IVariableType>
            {
                { new VariableTypeSep().ID, new VariableTypeSep() },
                { new VariableTypeDut().ID, new VariableTypeDut() },
                { new VariableTypeDutType().ID, new VariableTypeDutType() },
                { new VariableTypePid().ID, new VariableTypePid() },
                { new VariableTypeOid().ID, new VariableTypeOid() },
                { new VariableTypeDate().ID, new VariableTypeDate() },
                { new VariableTypeTime().ID, new VariableTypeTime() },
            };
        }

        public string Resolve(string message, IVariableResolverData data)
        {
            // The message comes back unchanged when it has no '{', which includes null.
            if (MessageDoesContainExpandableVariables(message))
            {
                UpdateDateAndTimeIfRequired(data);
                message = ResolveAllExpandableVariables(message, data);
            }

            return message;
        }

        /// <summary>
        /// Example with separator _ and an empty DUT: "{PID}{SEP}{DUT}{SEP}{OID}" for P1 and O7
        /// resolves to P1_NOTSET_O7 and is cleaned to P1_O7.
        /// </summary>
        public string ResolveAndClean(string message, IVariableResolverData data)
        {
            message = Resolve(message, data);
            return RemoveNotSetValues(message, data);
        }

        public int GetNumberOfTokens(string pattern)
        {
            // Counts the pieces between {SEP} markers: a pattern with two {SEP} gives 3, and one
            // without any gives 1.
            return pattern.Split(new string[] { VARIABLE_START_TAG + new VariableTypeSep().ID + VARIABLE_END_TAG }, StringSplitOptions.None).Length;
        }

        /// <summary>
        /// PID, OID and DUTTYPE are checked before DUT because the text DUTTYPE contains DUT. Only
        /// the name text is tested, so a piece such as xDUTx also counts as DUT. A piece that
        /// matches nothing, or an index past the end, gives VariableTypeInvalid.
        /// </summary>
        public IVariableType GetVariableType(int index, string pattern)
        {
            string[] tokens = pattern.Split(new string[] { VARIABLE_START_TAG + new VariableTypeSep().ID + VARIABLE_END_TAG }, StringSplitOptions.None);

            if (index < tokens.Length)
            {
                if (tokens[index].Contains(new VariableTypePid().ID))
                    return new VariableTypePid();
                if (tokens[index].Contains(new VariableTypeOid().ID))
                    return new VariableTypeOid();
                if (tokens[index].Contains(new VariableTypeDutType().ID))
                    return new VariableTypeDutType();
                if (tokens[index].Contains(new VariableTypeDut().ID))
                    return new VariableTypeDut();
                if (tokens[index].Contains(new VariableTypeDate().ID))
                    return new VariableTypeDate();
                if (tokens[index].Contains(new VariableTypeTime().ID))
                    return new VariableTypeTime();
                if (tokens[index].Contains(new VariableTypeSep().ID))
                    return new VariableTypeSep();
            }

            return new VariableTypeInvalid();
        }

        private bool MessageDoesContainExpandableVariables(string message)
        {
            return message == null ? false : message.Contains(VARIABLE_START_TAG);
        }

        private void UpdateDateAndTimeIfRequired(IVariableResolverData data)
        {
            if (data != null)
            {
                // Only a time that was never set is filled in, and it is written back into the
                // caller's object, so later calls with the same data reuse that moment.
                if (data.DateAndTime == DateTime.MinValue)
                {
                    data.DateAndTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Each pass takes the first {…} pair and replaces every occurrence of that exact token at
        /// once, then repeats while any '{' remains; "{DATE}-{DATE}" needs one pass.
        /// </summary>
        private string ResolveAllExpandableVariables(string message, IVariableResolverData data)
        {
            do
            {
                string key = GetSubstringBetween(VARIABLE_START_TAG, VARIABLE_END_TAG, message);
                string fullKey = VARIABLE_START_TAG + key + VARIABLE_END_TAG;
                string placeHolder = GetPlaceHolderForKey(key, data);
                message = message.Replace(fullKey, placeHolder);
            } while (MessageDoesContainExpandableVariables(message));

            return message;
        }

        private string GetSubstringBetween(string c1, string c2, string s)
        {
            // Uses the first start tag and the first end tag in s; "a{PID}b" gives "PID".
            return s.Substring(s.IndexOf(c1) + c1.Length, s.IndexOf(c2) - s.IndexOf(c1) - c1.Length);
        }

        private string GetPlaceHolderForKey(string key, IVariableResolverData data)
        {
            IVariableType variableType = GetType(key);

            if (variableType == null)
                return NOT_FOUND_PLACEHOLDER;
            return GeneratePlaceHolder(data, variableType);
        }

        private IVariableType GetType(string key)
        {
            IVariableType variableType = null;
            Types.TryGetValue(key, out variableType);
            return variableType;
        }

        private string GeneratePlaceHolder(IVariableResolverData data, IVariableType variable)
        {
            // Null data and an empty value both give NOTSET, which ResolveAndClean can strip
            // later.
            string message = data == null ? null : variable.GetMessage(data);
            if (!String.IsNullOrEmpty(message))
            {
                return message;
            }
            return NOT_SET_PLACEHOLDER;
        }

        /// <summary>
        /// A NOTSET followed by the separator is removed first, then any remaining NOTSET, so a
        /// missing value at the end keeps the separator before it: P1_NOTSET becomes P1_.
        /// </summary>
        private string RemoveNotSetValues(string message, IVariableResolverData data)
        {
            if (message != null)
            {
                if (DataSeparatorDoesExist(data))
                {
                    message = message.Replace(NOT_SET_PLACEHOLDER + data.Separator, "");
                }
                message = message.Replace(NOT_SET_PLACEHOLDER, "");
            }
            return message;
        }

        private bool DataSeparatorDoesExist(IVariableResolverData data)
        {
            if (data == null || data.Separator == null)
            {
                return false;
            }
            return true;
        }
    }
}
