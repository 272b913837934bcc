/*
 * Holds the keys for the model's ErrorMessages lookup and the reduction modes that Measurement
 * applies to its records.
 */
namespace RENDANOR.LTT.MesDat.ObjectModel
{
    public enum ErrorMessageIds
    {
        MSG_SORRY,
        MSG_READ_ERROR,
        MSG_UNKNOWN_DATABASE,
        MSG_INVALID_DIRECTORY,
        MSG_WRITE_LEGACY_NOT_SUPPORTED
    }

    public enum AggregationMode
    {
        none = 0,
        average = 1,
        sample = 2,
    }
}
