/*
 * Switches a claim file's submitter id from the dental form to the medical form, each written as
 * "*ZZ*" followed by the vendor id. The file is rewritten in place. The result says whether the
 * claim may be sent.
 */
using System;
using System.Linq;
using System.IO;

namespace ITSLibrary
{
    public class VendorManager
    {
        public const string MEDICAL_VENDOR_ID = "911294888";
        public const string DENTAL_VENDOR_ID = "911294999";

        public const string ID_PREFIX = "*ZZ*";

        /// <summary>
        /// False - Total failure to change the id, claim file will not be sent
        /// True - Successfull change, claim file will be sent
        /// </summary>
        public static bool ChangeDentalToMedical(string claimFilePath)
        {
            var status = false;


            string medicalIdStr = ID_PREFIX + VendorManager.MEDICAL_VENDOR_ID;
            string dentalIdStr = ID_PREFIX + VendorManager.DENTAL_VENDOR_ID;
            var content = FileUtil.VerifyAndGetFileContents(claimFilePath, "Claim File");

            // The dental id is checked first, so a file that holds both ids is still rewritten.
            if (content.Contains(dentalIdStr))
            {
                Logger.ToLogFile("Updating submitter id to from " + DENTAL_VENDOR_ID + " to " + MEDICAL_VENDOR_ID + "...");
                content = content.Replace(dentalIdStr, medicalIdStr);
                File.WriteAllText(claimFilePath, content);


                // The check re-reads the saved file to confirm the write took effect.
                if (!VerifyMedicalId(claimFilePath))
                {
                    Logger.DisplayError("Submitter id change failed, claim will not be submitted!");
                    
                }
                else
                {
                    Logger.ToLogFile("Submitter id change verified.");
                    status = true;
                }
            }
            else if (content.Contains(medicalIdStr))
            {
                Logger.ToLogFile("This claim's submitter id is already " + MEDICAL_VENDOR_ID);
                status = true;
            }
            else
            {
                // Neither id was found, so the file is left untouched and false is returned.
                Logger.DisplayError("Submitter id change failed, claim will not be submitted!");
            }

            return status;
        }

        /// <summary>
        /// Looks for the bare medical id without the "*ZZ*" prefix, so the check passes wherever
        /// those digits appear in the file.
        /// </summary>
        public static bool VerifyMedicalId(string claimFilePath)
        {
            if(File.ReadAllText(claimFilePath).Contains(MEDICAL_VENDOR_ID))
                return true;

            return false;
        }
    }
}
