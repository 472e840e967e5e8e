/*
 * Runs, one after another on the files named by its arguments, the library calls for password
 * encryption, claim validation, control-number replacement, 277 reporting and 999 reporting, and
 * prints what each returns. The claim file is rewritten in place by
 * ReplaceTransactionNumbersWithUniqueIdentifier.
 */
using ITSLibrary;
using ResponseUtilityFor999Files;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Example
{
    /// <summary>
    /// The library calls that the submitter does not make, as another program uses them:
    /// mono Example.exe PASSWORD CLAIM.837 RECEIVED_FOLDER ARCHIVE_FOLDER
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string password = args[0], claimFile = args[1], receivedFolder = args[2], archiveFolder = args[3];
            Console.WriteLine("Encrypted password: " + Encrypt.MachineSpecificEncrypt(password));

            // For CLAIM.837 the problems go to CLAIM.837.problems.csv. The validation writes this
            // file only when it finds a problem, so the Exists check tells the two outcomes apart.
            string problemFile = claimFile + ".problems.csv";
            Console.WriteLine("Ready to submit: " + X12Manipulator.PreSubmissionValidation(claimFile, problemFile)
                + (File.Exists(problemFile) ? ", problems in " + problemFile : string.Empty));
            Console.WriteLine("New control numbers: " + string.Join(", ", X12Manipulator.ReplaceTransactionNumbersWithUniqueIdentifier(claimFile).Cast<string>()));

            var files277 = new List<string>();
            string report277 = Path.Combine(receivedFolder, "277Report.csv");
            // files277 is filled through ref with the names of the 277 files that added rows.
            Console.WriteLine("New 277 rows in " + report277 + ": " + X12Manipulator.Process277ResponseFiles(receivedFolder, report277, ref files277)
                + " " + string.Join(", ", files277));

            var reports999 = new List<Tuple<bool, string, string>>();
            new ParserFor999Files().Process999FileOnTheFly(archiveFolder, receivedFolder, ref reports999);
            foreach (var report in reports999)
            {
                // Each tuple holds whether the 999 accepted the claim, the 999 path and the path
                // of the CSV report made for it.
                Console.WriteLine($"999 accepted: {report.Item1}, {report.Item2}, report {report.Item3}");
            }
        }
    }
}
