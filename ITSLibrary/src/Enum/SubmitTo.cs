/*
 * Enumerations that choose the API operation, what to receive, the submission partner and the
 * claim kind.
 */
using System;

namespace ITSLibrary.Enum
{
    /// <summary>
    /// ApiMode numbers are explicit and skip 1 and 2, so stored or passed integers must keep these
    /// exact values.
    /// </summary>
    public enum ApiMode
    {
        BatchSendGet = 0,
        BatchGet = 3,
        Authenticate = 4,
        ChangePassword = 5,
        Realtime = 6,
        BatchSend = 7
    }
    public enum ReceiveType
    {
        Response,
        ERA,
        All
    }

    public enum SubmitTo
    {
        ChangeHealthCare,
        DentalXChange,
        DentalXChangePortal
    }
    public enum ClaimType
    {
        NoClaimType,
        UnknownClaims,
        DentalClaims,
        MedicalClaims,
        ERAFile
    }
}
