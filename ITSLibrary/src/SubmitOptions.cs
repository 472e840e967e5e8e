/*
 * Holds the run's settings and results as static properties with defaults. Every caller reads and
 * writes one shared set, and creating an instance adds no state. Logger.ToDebug reads DebugMode
 * directly, so changing it changes logging at once.
 */
using ITSLibrary.Enum;

namespace ITSLibrary
{
    public class SubmitOptions
    {
        public SubmitOptions() 
        {

        }
        /// <summary>
        /// Until set, the partner is DentalXChange, the mode is Realtime and the receive type is
        /// All.
        /// </summary>
        public static SubmitTo SubmitTo { get; set; } = SubmitTo.DentalXChange;
        public static ApiMode StartMode { get; set; } = ApiMode.Realtime;
        public static ReceiveType ReceiveType { get; set; } = ReceiveType.All;
        public static string ServerUrl { get; set; } = string.Empty;
        public static string OrganizationId { get; set; } = string.Empty;
        public static string UserId { get; set; } = string.Empty;
        public static string Password { get; set; } = string.Empty;
        public static string MessageType { get; set; } = string.Empty;
        public static string ClaimFile { get; set; } = string.Empty;
        public static string NewPassword { get; set; } = string.Empty;
        public static string ReceiveFile { get; set; } = string.Empty;
        public static string Archive835Folder { get; set; } = string.Empty;
        public static string NPI2EDIFile { get; set; } = string.Empty;


        /// <summary>
        /// All four switches start off.
        /// </summary>
        public static bool UseTestServer { get; set; } = false;
        public static bool DebugMode { get; set; } = false;
        public static bool ReplaceDentalToMedicalID { get; set; } = false;
        public static bool ConvertNPIToEDI { get; set; } = false;
        /// <summary>
        /// ErrorCode and RespMessage read "N/A" until something records a response.
        /// </summary>
        public static string ErrorCode { get; set; } = "N/A";
        public static string RespMessage { get; set; } = "N/A";
        public static string DXCFileID { get; set; } = string.Empty;
        public static string ReceivedFilesFolder { get; set; } = string.Empty;
        public static string RemittanceFilesFolder { get; set; } = string.Empty;
    }
}
