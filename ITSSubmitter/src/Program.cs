/*
 * Turns command-line arguments into settings, prepares the claim file, and then sends it through
 * one of two routes. Each Name=Value argument is written to a static SubmitOptions property, in
 * argument order. The claim file is then changed in place, first by the NPI-to-EDI conversion and
 * then by the submitter id replacement, both of which run before any send. Only then does the
 * route chosen by SubmitTo start. The route's calls report back through SubmitOptions.ErrorCode
 * and RespMessage, which are printed and decide the exit code.
 */
using ITSLibrary;
using ITSLibrary.Enum;
using ITSSubmitter.Api;
using ITSSubmitter.Service;
using System;

namespace ITSSubmitter
{
    class Program
    {
        /// <summary>
        /// Each argument is Name=Value for a SubmitOptions property. Exits 0 while ErrorCode is
        /// still "N/A", 2 on a bad argument and 1 otherwise.
        /// </summary>
        static int Main(string[] args)
        {
            foreach (string arg in args)
            {
                // The name must be at least one character long, so "=Value" gets the usage text.
                // Only the first '=' splits the argument, so a value may itself contain '='.
                int index = arg.IndexOf('=');
                var property = index > 0 ? typeof(SubmitOptions).GetProperty(arg.Substring(0, index)) : null;
                if (property == null)
                {
                    Console.WriteLine("Usage: ITSSubmitter.exe Name=Value ... (one argument per SubmitOptions property)");
                    return 2;
                }
                string value = arg.Substring(index + 1);
                // The null target works because the properties are static. Enum.Parse is
                // case-sensitive, and any other type goes through Convert.ChangeType, so "true"
                // becomes a bool. A value that does not parse throws out of Main instead of
                // returning 2. A name given twice keeps its last value.
                property.SetValue(null, property.PropertyType.IsEnum
                    ? System.Enum.Parse(property.PropertyType, value)
                    : Convert.ChangeType(value, property.PropertyType));
            }

            if (SubmitOptions.ConvertNPIToEDI)
            {
                NPI2EDIConverter.ConvertNPI2EDI(SubmitOptions.ClaimFile, SubmitOptions.NPI2EDIFile);
            }
            // The claim file is not sent when the submitter id could not be changed.
            bool send = !SubmitOptions.ReplaceDentalToMedicalID || VendorManager.ChangeDentalToMedical(SubmitOptions.ClaimFile);
            if (send && SubmitOptions.SubmitTo == SubmitTo.ChangeHealthCare)
            {
                ITSApi.InitializeWebServiceVars();
                ITSApi.ws.Url = SubmitOptions.ServerUrl;
                // A StartMode with no case here sends nothing, and the exit code then rests on
                // ErrorCode alone.
                switch (SubmitOptions.StartMode)
                {
                    case ApiMode.Authenticate:
                        ITSApi.Authenticate();
                        break;
                    case ApiMode.ChangePassword:
                        ITSApi.ChangePassword();
                        break;
                    case ApiMode.Realtime:
                        ITSApi.SendRequest();
                        break;
                    case ApiMode.BatchSend:
                        ITSApi.PutFile();
                        break;
                    case ApiMode.BatchGet:
                        ITSApi.GetFile(true);
                        break;
                    case ApiMode.BatchSendGet:
                        // GetFile runs after PutFile whatever PutFile left in ErrorCode.
                        ITSApi.PutFile();
                        ITSApi.GetFile(true);
                        break;
                }
            }
            else if (send && SubmitOptions.SubmitTo == SubmitTo.DentalXChange)
            {
                // Console.WriteLine is passed as the delegate that Start writes its messages to.
                DentalXChange.Start(Console.WriteLine);
            }

            Console.WriteLine("ErrorCode: " + SubmitOptions.ErrorCode);
            Console.WriteLine("RespMessage: " + SubmitOptions.RespMessage);
            // A failed id replacement exits 1 even when ErrorCode is still "N/A", for example with
            // a claim whose id ChangeDentalToMedical rejects.
            return send && SubmitOptions.ErrorCode == "N/A" ? 0 : 1;
        }
    }
}
