/*
 * Provides one variable type per placeholder name; each pairs the fixed ID that VariableResolver
 * matches inside braces with a read of one field of the resolver data.
 */
namespace RENDANOR.LTT.Config.VariableResolver
{
    public class VariableTypeDate : IVariableType
    {
        public string ID { get; private set; }

        public VariableTypeDate()
        {
            ID = "DATE";
        }

        public string GetMessage(IVariableResolverData data)
        {
            // Gives eight digits, year then month then day, each zero padded.
            return data.DateAndTime.ToString("yyyyMMdd");
        }
    }

    public class VariableTypeDut : IVariableType
    {
        public string ID { get; private set; }

        public VariableTypeDut()
        {
            ID = "DUT";
        }

        public string GetMessage(IVariableResolverData data)
        {
            // A null or empty DUT name is returned as is, and the resolver turns both into NOTSET.
            return data.DutName;
        }
    }

    public class VariableTypeDutType : IVariableType
    {
        public string ID { get; private set; }

        public VariableTypeDutType()
        {
            ID = "DUTTYPE";
        }

        public string GetMessage(IVariableResolverData data)
        {
            return data.DutType;
        }
    }

    /// <summary>
    /// GetVariableType returns this for unmatched pieces. It is not in the resolver's lookup table,
    /// and its null message would resolve to NOTSET.
    /// </summary>
    public class VariableTypeInvalid : IVariableType
    {
        public string ID { get; private set; }

        public VariableTypeInvalid()
        {
            ID = "INVALID";
        }

        public string GetMessage(IVariableResolverData data)
        {
            return null;
        }
    }

    public class VariableTypeOid : IVariableType
    {
        public string ID { get; private set; }

        public VariableTypeOid()
        {
            ID = "OID";
        }

        public string GetMessage(IVariableResolverData data)
        {
            return data.TestOrderID;
        }
    }

    public class VariableTypeSep : IVariableType
    {
        public string ID { get; private set; }

        public VariableTypeSep()
        {
            ID = "SEP";
        }

        public string GetMessage(IVariableResolverData data)
        {
            // The separator can be null, in which case {SEP} resolves to NOTSET and
            // RemoveNotSetValues strips only the bare marker.
            return data.Separator;
        }
    }

    public class VariableTypeTime : IVariableType
    {
        public string ID { get; private set; }

        public VariableTypeTime()
        {
            ID = "TIME";
        }

        public string GetMessage(IVariableResolverData data)
        {
            // HHmmss is 24-hour time with seconds in six digits, so 14:05:09 gives 140509.
            return data.DateAndTime.ToString("HHmmss");
        }
    }
}
