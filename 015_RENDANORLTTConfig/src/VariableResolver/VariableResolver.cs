/*
 * Expands brace-delimited tokens such as {DUT} or {SEP} in a message, using values from an
 * IVariableResolverData. Resolve replaces each token with its value, with NOTSET when the value is
 * empty or data is null, or with NOTFOUND for unknown names. ResolveAndClean then drops the NOTSET
 * markers. The remaining public methods split a pattern on {SEP} to count its segments and
 * identify the token in each.
 */
namespace RENDANOR.LTT.Config.VariableResolver
{
  public class VariableResolver
  {
    private const string NOT_FOUND_PLACEHOLDER = "NOTFOUND";
    private const string NOT_SET_PLACEHOLDER = "NOTSET";
    private const string VARIABLE_START_TAG = "{";
    private const string VARIABLE_END_TAG = "}";
    /// <summary>
    /// Keyed by each type's ID, so lookup during Resolve is exact; the invalid type is not
    /// registered.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, IVariableType> Types { get; set; }

    public VariableResolver()
    {
      Types = new System.Collections.Generic.Dictionary<string, IVariableType>()
      {
        { new VariableTypeSep().ID, new VariableTypeSep() },
        { new VariableTypeDut().ID, new VariableTypeDut() },
        { new VariableTypeDutType().ID, new VariableTypeDutType() },
        { new VariableTypePid().ID, new VariableTypePid() },
        { new VariableTypeOid().ID, new VariableTypeOid() },
        { new VariableTypeDate().ID, new VariableTypeDate() },
        { new VariableTypeTime().ID, new VariableTypeTime() }
      };
    }

    /// <summary>
    /// Only a message containing { is processed. An unset DateAndTime on data is stamped with the
    /// current time and kept, so DATE and TIME agree within one message and across later calls with
    /// the same data.
    /// </summary>
    public string Resolve(string message, IVariableResolverData data)
    {
      if (MessageDoesContainExpandableVariables(message))
      {
        UpdateDateAndTimeIfRequired(data);
        message = ResolveAllExpandableVariables(message, data);
      }
      return message;
    }

    /// <summary>
    /// Example: {DUT}{SEP}{PID} with an empty DutName, ProjectID P1 and separator _ resolves to
    /// NOTSET_P1, and cleaning removes NOTSET_ to leave P1.
    /// </summary>
    public string ResolveAndClean(string message, IVariableResolverData data)
    {
      message = Resolve(message, data);
      return RemoveNotSetValues(message, data);
    }

    public int GetNumberOfTokens(string pattern)
    {
      // Example: A{SEP}B{SEP}C gives 3, and a pattern without {SEP} gives 1.
      return pattern.Split(new string[] { VARIABLE_START_TAG + new VariableTypeSep().ID + VARIABLE_END_TAG }, System.StringSplitOptions.None).Length;
    }

    /// <summary>
    /// Matches by substring, so DUTTYPE is tested before DUT, which it contains. An index past the
    /// last segment returns VariableTypeInvalid.
    /// </summary>
    public IVariableType GetVariableType(int index, string pattern)
    {
      var patternArray = pattern.Split(new string[] { VARIABLE_START_TAG + new VariableTypeSep().ID + VARIABLE_END_TAG }, System.StringSplitOptions.None);
      if (index < patternArray.Length)
      {
        if (patternArray[index].Contains(new VariableTypePid().ID)) return new VariableTypePid();
        if (patternArray[index].Contains(new VariableTypeOid().ID)) return new VariableTypeOid();
        if (patternArray[index].Contains(new VariableTypeDutType().ID)) return new VariableTypeDutType();
        if (patternArray[index].Contains(new VariableTypeDut().ID)) return new VariableTypeDut();
        if (patternArray[index].Contains(new VariableTypeDate().ID)) return new VariableTypeDate();
        if (patternArray[index].Contains(new VariableTypeTime().ID)) return new VariableTypeTime();
        if (patternArray[index].Contains(new VariableTypeSep().ID)) return new VariableTypeSep();
      }
      return new VariableTypeInvalid();
    }

    #region BackendMethods
    private bool MessageDoesContainExpandableVariables(string message)
    {
      return message != null && message.Contains(VARIABLE_START_TAG);
    }

    private void UpdateDateAndTimeIfRequired(IVariableResolverData data)
    {
      if (data != null && data.DateAndTime == System.DateTime.MinValue)
      {
        data.DateAndTime = System.DateTime.Now;
      }
    }

    /// <summary>
    /// Each pass takes the text between the first { and the first }, and replaces every occurrence
    /// of that token at once. It loops until no { remains.
    /// </summary>
    private string ResolveAllExpandableVariables(string message, IVariableResolverData data)
    {
      do
      {
        string key = GetSubstringBetween(VARIABLE_START_TAG, VARIABLE_END_TAG, message);
        string toReplace = VARIABLE_START_TAG + key + VARIABLE_END_TAG;
        string replace = GetPlaceHolderForKey(key, data);
        message = message.Replace(toReplace, replace);
      } while (MessageDoesContainExpandableVariables(message));
      return message;
    }

    private string GetSubstringBetween(string c1, string c2, string s)
    {
      return s.Substring(s.IndexOf(c1) + c1.Length, s.IndexOf(c2) - s.IndexOf(c1) - c1.Length);
    }

    private string GetPlaceHolderForKey(string key, IVariableResolverData data)
    {
      var type = GetType(key);
      if (type == null)
        return NOT_FOUND_PLACEHOLDER;
      return GeneratePlaceHolder(data, type);
    }

    private IVariableType GetType(string key)
    {
      IVariableType result = null;
      Types.TryGetValue(key, out result);
      return result;
    }

    /// <summary>
    /// A null data object and a null or empty value both give NOTSET.
    /// </summary>
    private string GeneratePlaceHolder(IVariableResolverData data, IVariableType variable)
    {
      string msg = data == null ? null : variable.GetMessage(data);

      if (!string.IsNullOrEmpty(msg))
        return msg;
      return NOT_SET_PLACEHOLDER;
    }

    /// <summary>
    /// First removes NOTSET together with a following separator, so an empty leading item leaves no
    /// stray separator. Any remaining NOTSET is then removed alone.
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
      return data != null && data.Separator != null;
    }
    #endregion
  }
}
