/*
 * Maps a SubmitTo value to a display name, with separate wording for dental and medical use.
 */
using ITSLibrary.Enum;

namespace ITSLibrary
{
    public class SubmissionPartner
    {
        public static string GetDentalName(SubmitTo submitTo)
        {
            switch (submitTo)
            {
                case SubmitTo.ChangeHealthCare:
                    return "Change Healthcare";
                case SubmitTo.DentalXChange:
                    return "DentalXChange";
                case SubmitTo.DentalXChangePortal:
                    return "DentalXChange Portal";
                default:
                    return "Unknown Partner";
            }
        }
        /// <summary>
        /// DentalXChangePortal has no medical case here, so it falls to "Unknown Partner".
        /// </summary>
        public static string GetMedicalName(SubmitTo submitTo)
        {
            switch (submitTo)
            {
                case SubmitTo.ChangeHealthCare:
                    return "Change Healthcare";
                case SubmitTo.DentalXChange:
                    return "DentalXChange (TriZetto)";
                default:
                    return "Unknown Partner";
            }
        }
    }
}
