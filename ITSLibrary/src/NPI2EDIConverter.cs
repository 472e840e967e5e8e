/*
 * Rewrites payer identifiers in a claim file in place. Each NPI,EDI pair read from a list file
 * turns "NM1*PR*2*"+NPI into the same prefix followed by the EDI code.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ITSLibrary
{
    public class NPI2EDIConverter
    {
        public struct Code
        {
            public string NPI;
            public string EDI;
        }

        public const string ID_PREFIX = "NM1*PR*2*";

        public static void ConvertNPI2EDI(string claimFilePath, string NPI2EDIListFilePath)
        {
            var content = FileUtil.VerifyAndGetFileContents(claimFilePath, "Claim File");

            var listOfCodes = GenerateListOfCodes(NPI2EDIListFilePath);

            foreach (var code in listOfCodes)
            {
                // Pairs are applied in list order and Replace changes every occurrence. If one
                // pair's EDI equals a later pair's NPI, that value is replaced a second time.
                if(content.Contains(ID_PREFIX + code.NPI))
                {
                    content = content.Replace(ID_PREFIX + code.NPI, ID_PREFIX + code.EDI);
                }                
            }

            File.WriteAllText(claimFilePath, content);
        }

        public static List<Code> GenerateListOfCodes(string NPI2EDIListFilePath)
        {
            var content = FileUtil.VerifyAndGetFileContents(NPI2EDIListFilePath, "NPI2EDI.txt");

            List<Code> retVal = new List<Code>();
            // The file is split on '\n' and each field has '\r' stripped, so both line-ending
            // styles work. Lines without a comma are skipped, fields after the second are ignored,
            // and spaces are kept.
            var lines = content.Split('\n');

            foreach (var line in lines)
            {
                if (line.Contains(','))
                {
                    var parts = line.Split(',');

                    var code = new Code
                    {
                        NPI = parts[0].Replace("\r", ""),
                        EDI = parts[1].Replace("\r", "")
                    };
                    
                    retVal.Add(code);
                }
            }
            return retVal;
        }
    }
}
