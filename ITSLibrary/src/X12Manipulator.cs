/*
 * Works on X12 text that uses '~' to end segments and '*' to separate elements. It swaps ids by
 * plain text replacement and gives each ST/SE pair a new nine-digit control number. It scans
 * claims for patterns tied to missing data and writes them to a CSV. It reads 277 response files
 * into CSV rows and drops rows already recorded. WriteLogToFile is shared by both CSV outputs. It
 * adds a "Date/Time" header to a new or empty file and prefixes every row with one timestamp per
 * call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.IO;

namespace ITSLibrary
{
    public class X12Manipulator
    {

        /// <summary>
        /// The value is an index into a segment split on '*'. "~ST*837*0001*X~" splits to
        /// ["~ST","837","0001","X~"], and index 2 is "0001". "~SE*25*0001~" gives "0001~" at index
        /// 2.
        /// </summary>
        public enum DataElement
        {
            TransactionSetControlNumber = 2,
        }

        public enum MatchSegment
        {
            FullSegment = 0,
        }

        /// <summary>
        /// Used as a length limit. An element is replaced only when it is shorter than 9
        /// characters, so "0001" is replaced but a nine-digit number already written is not.
        /// </summary>
        public enum DataElementLength
        {
            NYMedicaid = 9
        }

        /// <summary>
        /// Keys are regex patterns with '*' escaped, and values are the text written to the CSV.
        /// "REF\*FY~" matches a REF*FY segment that ends with no value.
        /// </summary>
        private static Dictionary<string, string> problem_837 = new Dictionary<string, string>
        { {"REF\\*FY~", "Missing NOCD on Office ID"},
            {"PI~", "Missing EDI Code on Insurance Company"},
            {"REF\\*G5~", "Missing Office ID on Practice"},
            {"\\*TE~","Missing submitter Phone # (practice or producer)"},
            {"PXC~","Missing Taxonomy code in Billing Doctor"},
            {"REF\\*F8~","Missing EOB Claim #"}

        };
        /// <summary>
        /// Each match marks a service line. PreSubmissionValidation checks that the next segment
        /// after any CAS segments is DTP.
        /// </summary>
        private static Dictionary<string, string> problemSVD_837 = new Dictionary<string, string>
        { {"~SVD\\*", "Secondary claim with missing DTP segment."}};
        /// <summary>
        /// Matches paths ending in ".277" with at least one character before the dot.
        /// </summary>
        private static string filename277Pattern = @".+\.(277)$";

        /// <summary>
        /// Captures the ST transaction type and the two elements after it.
        /// </summary>
        private const string metaDataPattern = @"ST\*(\d\d\d)\*(\S{2,20})\*(\S{2,20})~";


        /// <summary>
        /// Replace changes every occurrence anywhere in the file, not only inside header segments.
        /// </summary>
        private static void ReplaceStringInFile(string claimFileName, string originalString, string newString)
        {
            string s = File.ReadAllText(claimFileName);
            string updatedString = s.Replace(originalString, newString);
            File.WriteAllText(claimFileName, updatedString);
        }

        public static void ReplaceSubmitterId(string claimFileName, string originalSubmitterId, string newSubmitterId)
        {
            ReplaceStringInFile(claimFileName, originalSubmitterId, newSubmitterId);
        }

        public static void ReplaceReceiverId(string claimFileName, string originalReceiverId, string newReceiverId)
        {
            ReplaceStringInFile(claimFileName, originalReceiverId, newReceiverId);
        }

        /// <summary>
        /// Joins the millisecond timestamp and a three-digit random number, then keeps the last
        /// nine digits. That leaves the last six timestamp digits plus the random part. A timestamp
        /// ending in 123456 with random 789 gives "123456789". The 16-digit joined value fits in a
        /// long.
        /// </summary>
        private static string GenerateTransactionSetControlNumber()
        {
            // Current timestamp
            long timestampMilliseconds = DateTimeOffset.Now.ToUnixTimeMilliseconds();

            // Generate a random number
            Random random = new Random();
            int randomNumber = random.Next(100, 1000);
            // Concatenate  timestamp and random number
            string concatenatedValue = $"{timestampMilliseconds}{randomNumber}";
            // Convert the concatenated value back to a number
            string number = long.Parse(concatenatedValue).ToString();
            // Ensure the result is at most 9 digits
            return number.Substring(number.Length - 9);
        }

        /// <summary>
        /// Returns false and leaves fileContent unchanged when the element is 9 characters or
        /// longer. A true result means the segment text at match.Index was swapped.
        /// </summary>
        private static bool ReplaceSegmentValueAndUpdateFileContent(ref string fileContent, Match match, DataElement element, string newValue)
        {
            bool newValuePut = false;
            string matchedSegment = match.Groups[0].Value;
            string[] splittedSegment = matchedSegment.Split('*');
            if (splittedSegment[(int)element].Length < (int)DataElementLength.NYMedicaid)
            {
                // Only this element is replaced, and its trailing '~' goes with the old value, so it
                // is added back, e.g. "~SE*25*0001~" becomes "~SE*25*123456789~".
                string updatedSegment = string.Join("*", splittedSegment.Select((value, i) => i == (int)element ? newValue : value));
                // Find if the field ends with ~
                if (splittedSegment[(int)element].EndsWith("~"))
                {
                    updatedSegment += "~";
                }
                // match.Index refers to the text as it was when matched. Every edit here therefore
                // makes other Match objects stale.
                fileContent = fileContent.Remove(match.Index, match.Length);
                fileContent = fileContent.Insert(match.Index, updatedSegment);
                newValuePut = true;
            }
            return newValuePut;
        }

        /// <summary>
        /// Pairs the i-th ST with the i-th SE and gives both the same new control number. Both
        /// patterns need a '~' before the segment, so an ST or SE at the very start of the text is
        /// not found. Returns the new numbers, and writes the file only when at least one was made.
        /// </summary>
        public static StringCollection ReplaceTransactionNumbersWithUniqueIdentifier(string claimFileName)
        {
            string fileContent = File.ReadAllText(claimFileName);
            string stPattern = @"~ST(.*?)~";
            string sePattern = @"~SE(.*?)~";

            MatchCollection stMatches = Regex.Matches(fileContent, stPattern);
            MatchCollection seMatches = Regex.Matches(fileContent, sePattern);
            // The mismatch is detected before any change, so the file stays as it was.
            if (stMatches.Count != seMatches.Count)
            {
                throw new Exception("The number of ST segments does not match the number of SE segments.");
            }
            StringCollection modifiedTransactionSetIDs = new StringCollection();
            for (int i = 0; i < stMatches.Count; i++)
            {
                // Generate new transaction number
                string transactionSetNumber = GenerateTransactionSetControlNumber();
                // Replace the value, update file content and get the status
                if (ReplaceSegmentValueAndUpdateFileContent(ref fileContent, stMatches[i], DataElement.TransactionSetControlNumber, transactionSetNumber))
                {
                    modifiedTransactionSetIDs.Add(transactionSetNumber);
                    // The match collections are invalid after the first modification, fetch them again.
                    seMatches = Regex.Matches(fileContent, sePattern);
                    // Replace at seMatches position, update file content
                    ReplaceSegmentValueAndUpdateFileContent(ref fileContent, seMatches[i], DataElement.TransactionSetControlNumber, transactionSetNumber);
                    // The match collections are invalid after the first modification, fetch them again.
                    stMatches = Regex.Matches(fileContent, stPattern);
                    // The pause moves the timestamp part on, so the next pair gets a different
                    // number.
                    Thread.Sleep(100);
                }
            }
            if (modifiedTransactionSetIDs.Count > 0)
            {
                // Only one file content update call is enough since the file content is modified above.
                File.WriteAllText(claimFileName, fileContent);
            }
            return modifiedTransactionSetIDs;
        }

        /// <summary>
        /// Returns true when no pattern flags a problem. Otherwise every finding is appended to
        /// problemCSVFileName with the claim path, pattern, segment number and description, and
        /// false is returned.
        /// </summary>
        public static bool PreSubmissionValidation(string claimFileName, string problemCSVFileName)
        {
            List<string> logRows = new List<string>();
            string fileContent = File.ReadAllText(claimFileName);
            bool isSuccess = true;
            string payerId = Regex.Match(fileContent, metaDataPattern).Groups[2].Value;
            foreach (KeyValuePair<string, string> kvp in problem_837)
                if (Regex.IsMatch(fileContent, kvp.Key))
                {
                    // Every occurrence of a pattern gets its own row.
                    foreach (Match m in Regex.Matches(fileContent, kvp.Key))
                    {
                        int lineNum = GetLineNumber(m.Index, fileContent);
                        string logRow = string.Format("{0}, {1},{2},{3}", claimFileName, kvp.Key, lineNum, kvp.Value);
                        logRows.Add(logRow);
                    }
                }

            foreach (KeyValuePair<string, string> kvp in problemSVD_837)
            {
                if (Regex.IsMatch(fileContent, kvp.Key))
                {
                    // Each entry is one segment, and lines[0] is the text before the first '~'.
                    string[] lines = fileContent.Split('~');
                    foreach (Match m in Regex.Matches(fileContent, kvp.Key))
                    {
                        // For "A~SVD*x~DTP~" the match is at 1, GetLineNumber gives 2, and
                        // lines[2] is "DTP", the segment after SVD. The loop then steps past any
                        // CAS segments to reach it.
                        int index = GetLineNumber(m.Index, fileContent);
                        int lineNum = index;
                        string line = lines[lineNum];
                        while (line.Substring(0, 3) == "CAS")
                        {
                            line = lines[++lineNum];
                        }
                        if (line.Substring(0, 3) != "DTP")
                        {
                            string logRow = string.Format("{0}, {1},{2},{3}", claimFileName, kvp.Key, index, kvp.Value);
                            logRows.Add(logRow);
                        }
                    }
                }
            }
            if (logRows.Count>0)
            {
                isSuccess = false;
                WriteLogToFile(problemCSVFileName,
                    logRows,
                    string.Join(",", new string[] { "FilePath", "Segment/Code", "Line Number", "Description" }));
            }
            return isSuccess;
        }
        /// <summary>
        /// Returns 1 plus the number of '~' at or before index, which is the 1-based segment
        /// number. In "A~REF*FY~" the match at 2 gives 2. For a match that starts on '~', that
        /// tilde is counted too.
        /// </summary>
        private static int GetLineNumber(int index, string content)
        {
            int lineNum = 1;
            foreach (Match match in Regex.Matches(content, @"~"))
            {
                if (index < match.Index)
                    break;
                lineNum++;
            }
            return lineNum;
        }
        /// <summary>
        /// A file that already exists gets the header only when it is empty. Every row in one call
        /// shares the same minute-level timestamp.
        /// </summary>
        private static void WriteLogToFile(string filePath, List<string> logRows, string header)
        {
            StreamWriter streamWriter;
            string firstRow = "Date/Time," + header;
            if (File.Exists(filePath))
            {
                streamWriter = File.AppendText(filePath);
                if (new FileInfo(filePath).Length == 0)
                {
                    streamWriter.WriteLine(firstRow);
                }
            }
            else
            {
                streamWriter = File.CreateText(filePath);
                streamWriter.WriteLine(firstRow);
            }
            string nowString = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            foreach (string logRow in logRows)
            {
                string strRow = nowString + "," + logRow;
                streamWriter.WriteLine(strRow);
            }
            streamWriter.Flush();
            streamWriter.Close();
        }

        /// <summary>
        /// Reads each top-level .277 file in receivedFilesFolder into CSV rows. It drops rows
        /// already in responseCSVFileName and appends the rest. The file names behind new rows are
        /// added to type277FileNames once each. Returns true only when new rows were written.
        /// </summary>
        public static bool Process277ResponseFiles(string receivedFilesFolder, string responseCSVFileName, ref List<string> type277FileNames)
        {
            List<string> claimlog = new List<string>();
            List<string> fileNames277 =  Directory.GetFiles(receivedFilesFolder, "*", SearchOption.TopDirectoryOnly).ToList().FindAll(it => Regex.IsMatch(it, filename277Pattern));
            fileNames277.Sort((a, b) => (a.Substring(a.Length - 3)).CompareTo(b.Substring(b.Length - 3)));
            foreach (string fileName277 in fileNames277)
            {
                if (Regex.IsMatch(Path.GetFileName(fileName277), filename277Pattern))
                {
                    ClaimWalk(fileName277, claimlog);
                }
            }
            // Duplicates are dropped first, so only new rows count and only files with new rows
            // are added to type277FileNames.
            RemoveDuplicates(responseCSVFileName, claimlog);
            if (claimlog.Count > 0)
            {
                for (int i = claimlog.Count -1; i >= 0; i--)
                {
                    string claimLog = claimlog[i];
                    // The first CSV field is the full path, and only its file name is kept.
                    string fileName = Path.GetFileName(claimLog.Split(',')[0]);
                    if ((fileName.Length > 0) && (!type277FileNames.Contains(fileName)))
                    {
                        type277FileNames.Add(fileName);
                    }
                }
                WriteLogToFile(responseCSVFileName, claimlog, string.Join(",", new string[] { "FilePath", "Chart", "Trx #", "Payer", "Payer#", "Message", "Status", "Status Description", "Amount", "FileName", "ErrorMsg" }));
                return true;
            }
            return false;
        }


        /// <summary>
        /// Adds one row for each 277 transaction header and returns the number of headers found.
        /// Each field is taken from the first matching segment at or after that header.
        /// </summary>
        private static int ClaimWalk(string filePath, List<string> claimlog)
        {
            int count = 0;
            string filename = Path.GetFileName(filePath);
            string fileContent = File.ReadAllText(filePath);
            string patientGroup, refControl, message;
            string statusDesc = "";
            string ackStatus = "";
            decimal amount;
            foreach (Match m in Regex.Matches(fileContent, @"ST\*277\*\d{1,6}\*005010X214~"))
            {
                count += 1;
                // "TRN*1*AB12-000345~" gives patientGroup "AB12" and refControl "345", because
                // long.Parse drops the leading zeros. Without a TRN match, both are "0".
                if(Regex.IsMatch(fileContent.Substring(m.Index), @"TRN\*1\*(\S{1,14})-(\d{1,14})~"))
                {
                    var tm = Regex.Match(fileContent.Substring(m.Index), @"TRN\*1\*(\S{1,14})-(\d{1,14})~");
                    patientGroup = tm.Groups[1].Length > 0 ? tm.Groups[1].Value : "0";
                    try
                    {
                        refControl = long.Parse(tm.Groups[2].Value).ToString();
                    }
                    catch (Exception)
                    {
                        refControl = "0";
                    }
                }
                else
                {
                    patientGroup = "0";
                    refControl = "0";
                }
                // message is everything between "STC*" and the next '~'. errorMsg is its last
                // element only when it has more than eight '*'-separated elements.
                message = Regex.Match(fileContent.Substring(m.Index), @"STC\*(.*?)~").Groups[1].Value; 
                var messageData = message.Split('*');
                var errorMsg = messageData.Count() > 8 ? messageData.Last() : "";
                ackStatus = GetAcknowledgementStatus(message, ref statusDesc);
                var payer = Regex.Match(fileContent.Substring(m.Index), @"NM1\*PR\*2\*(.{1,100}?)\*").Groups[1].Value;
                var payerNum = Regex.Match(fileContent.Substring(m.Index), @"\*PI\*(\S{1,10}?)~").Groups[1].Value;
                try
                {
                    // A missing or unreadable amount becomes 0.
                    amount = decimal.Parse(Regex.Match(fileContent.Substring(m.Index), @"AMT\*(\S{1,3})\*(\S{1,10}?)~").Groups[2].Value);
                }
                catch (Exception)
                {
                    amount = 0;
                }
                // Payer and message are quoted because they may contain commas, and the last five
                // fields follow a comma and a space. RemoveDuplicates compares exact row text, so
                // this format must stay the same between runs.
                claimlog.Add(string.Format("{0},{1},{2},\"{3}\",{4},\"{5}\", {6}, {7}, {8}, {9}, {10}",
                    filePath, patientGroup, refControl, payer, payerNum, message, ackStatus, statusDesc, amount, filename, errorMsg));
            }
            return count;
        }

        /// <summary>
        /// Classifies by the first two characters of the STC message's first element. "A3:21" gives
        /// "A3", so the result is Rejected. Any other code returns "Unknown" and puts the whole
        /// first element into statusDesc.
        /// </summary>
        private static string GetAcknowledgementStatus(string message, ref string statusDesc)
        {
            string ackStatus="";
            var messageData = message.Split('*');
            switch (messageData[0].Substring(0,2))
            {
                case "A0":
                    statusDesc = "Acknowledgement/Forwarded";
                    ackStatus = "Accepted";
                    break;
                case "A1":
                    statusDesc = "Acknowledgement/Receipt";
                    ackStatus = "Accepted";
                    break;
                case "A2":
                    statusDesc = "Acknowledgement/Acceptance into adjudication system";
                    ackStatus = "Accepted";
                    break;
                case "A3":
                    statusDesc = "Acknowledgement/Returned as unprocessable claim";
                    ackStatus = "Rejected";
                    break;
                case "A4":
                    statusDesc = "Acknowledgement/Not Found";
                    ackStatus = "Rejected";
                    break;
                case "A5":
                    statusDesc = "Acknowledgement/Split Claim";
                    ackStatus = "Accepted";
                    break;
                case "A6":
                    statusDesc = "Acknowledgement/Rejected for Missing Information";
                    ackStatus = "Rejected";
                    break;
                case "A7":
                    statusDesc = "Acknowledgement/Rejected for Invalid Information";
                    ackStatus = "Rejected";
                    break;
                case "A8":
                    statusDesc = "Acknowledgement/Rejected for relational field in error";
                    ackStatus = "Rejected";
                    break;
                case "P0":
                case "P1":
                case "P2":
                case "P3":
                case "P4":
                case "P5":
                    statusDesc = "Pending/In Process";
                    ackStatus = "Pending";
                    break;
                case "F0":
                case "F1":
                case "F2":
                case "F3":
                case "F4":
                case "F5":
                    statusDesc = "Finalized";
                    ackStatus = "Accepted";
                    break;
                case "E0":
                    statusDesc = "Response not possible - error on submitted request data";
                    ackStatus = "Error";
                    break;
                case "E1":
                    statusDesc = "Response not possible - System Status";
                    ackStatus = "Error";
                    break;
                case "E2":
                    statusDesc = "Information Holder is not responding; resubmit at a later time.";
                    ackStatus = "Error";
                    break;
                case "E3":
                    statusDesc = "Correction required - relational fields in error";
                    ackStatus = "Error";
                    break;
                case "E4":
                    statusDesc = "Trading partner agreement specific requirement not met";
                    ackStatus = "Error";
                    break;
                default:
                    statusDesc = "Unexpected status code: " + messageData[0];
                    ackStatus = "Unknown";
                    break;
            }
            return ackStatus;
        }

        /// <summary>
        /// Removed the rows from logRows if this file path and the row exists in the log csv file.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="logRows"></param>
        private static void RemoveDuplicates(string filePath, List<string> logRows)
        {
            if (!File.Exists(filePath))
            {
                return;
            }
            string contents = File.ReadAllText(filePath);
            for (int i = logRows.Count - 1; i >= 0; i--)
            {
                if (contents.Contains(logRows[i]))
                {
                    logRows.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// FileMode.OpenOrCreate creates an empty file when none exists. Any exception, including a
        /// denied access or a bad path, counts as in use.
        /// </summary>
        public static bool IsFileInUse(string fileName)
        {
            try
            {
                using (FileStream fileStream = new FileStream(fileName, FileMode.OpenOrCreate)) { return false; }

            }
            catch
            {
                return true;
            }
        }

    }
}
