/*
 * Turns X12 999 acknowledgment files into CSV reports. Process999FileOnTheFly picks ".999" files
 * under the received folder that have no CSV yet. For each one,
 * CreateAcceptedToErrorListTupleFrom999File turns every IK3 and IK4 match into a Problem row. The
 * AK2 control number links the 999 to an 837 file in the archive folder, and GetIK3ErrorContext
 * cuts a window of that file's segments around the reported position. Segments are counted by "~"
 * throughout, and WriteContentToFile appends the rows to "<name>.999.csv", whose existence later
 * marks the 999 as done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ResponseUtilityFor999Files
{
    public class ParserFor999Files
    {
        /// <summary>
        /// Tested against full paths as well as bare file names; it matches anything ending in
        /// ".999" after at least one character.
        /// </summary>
        private static string filename999Pattern = @".+\.(999)$";
        /// <summary>
        /// Example: "~AK2*837*0001*005010X222A1~" captures "0001"; the lazy group takes at most 20
        /// characters and stops at the first "*" or "~".
        /// </summary>
        private static readonly string controlPattern999 = "~AK2\\*837\\*([^~]{1,20}?)[~*]";
        /// <summary>
        /// Groups are 1 segment id, 2 segment position and 3 error code, with the empty element
        /// between them required as "**". The string also serves as a key that the parser compares
        /// against to choose IK3 handling.
        /// </summary>
        private static string ik3_error = "IK3\\*(\\S{1,5})\\*(\\d{1,8})\\*\\*(\\S{1,2})~";
        /// <summary>
        /// Keys are regexes and values are descriptions; only the IK4 value reaches a row, since
        /// IK3 rows take theirs from ik3_errors.
        /// </summary>
        private static readonly Dictionary<string, string> problem999 = new Dictionary<string, string>
        {
            { ik3_error, "Segment Has Data Element Errors" },
            { "IK4\\*(\\d{1,4})\\*(\\d{1,4})\\*(\\w{1,3})(\\*[^~]*)?~", "Conditional Required Data Element Missing" }
        };

        /// <summary>
        /// Looked up by IK3 group 3; a code missing here throws KeyNotFoundException, which ends in
        /// the catch of Process999FileOnTheFly.
        /// </summary>
        private static readonly Dictionary<string, string> ik3_errors = new Dictionary<string, string>
        {
            { "1", "Unrecognized segment ID" },
            { "2", "Unexpected segment" },
            { "3", "Required Segment Missing" },
            { "4", "Loop Occurs Over Maximum Times" },
            { "5", "Segment Exceeds Maximum Use" },
            { "6", "Segment Not in Defined Transaction Set" },
            { "7", "Segment Not in Proper Sequence" },
            { "8", "Segment Has Data Element Errors" },
            { "I4", "Implementation “Not Used” Segment Present" },
            { "I6", "Implementation Dependent Segment Missing" },
            { "I7", "Implementation Loop Occurs Under Minimum Times" },
            { "I8", "Implementation Segment Below Minimum Use" },
            { "I9", "Implementation Dependent “Not Used” Segment Present" }
        };

        /// <summary>
        /// Gives the 1-based segment number of the character at index, one plus each "~" at or
        /// before it. Example: in "ISA~GS~IK3*...", index 7 has tildes at 3 and 6 before it, giving
        /// 3.
        /// </summary>
        private static int GetLineNumber(int index, string content)
        {
            int lineNum = 1;
            foreach (Match lineNumMatch in Regex.Matches(content, @"~"))
            {
                if (index < lineNumMatch.Index)
                    break;
                lineNum++;
            }
            return lineNum;
        }

        /// <summary>
        /// Cuts text from the (line_number-6)th tilde, or the first tilde when line_number is under
        /// 6, up to the (line_number+3)th tilde. Example: line_number 27 spans tilde 21 to tilde
        /// 30. When the file has too few tildes the indexing throws, and the stack trace text
        /// becomes the context instead.
        /// </summary>
        private static string GetIK3ErrorContext(string  path837,int line_number)
        {
            try
            {
                string fullText = File.ReadAllText(path837);
                List<int[]> lineStartAndEnds = new List<int[]>();
                int lineNumber = 0;
                foreach (Match m in Regex.Matches(fullText, @"~"))
                {
                    // Entry k holds k and the index of the k-th tilde, counting from zero.
                    lineStartAndEnds.Add(new int[2]{ lineNumber, m.Index});
                    lineNumber++;
                }
                int startIndex = (line_number < 6 ? lineStartAndEnds[0][1] : lineStartAndEnds[line_number - 6][1]);
                int length = (lineStartAndEnds[line_number + 3][1] - startIndex);
                // Commas become spaces and line breaks are dropped so the excerpt stays in one CSV
                // column and row, and the leading tilde plus one more character are dropped.
                string correspondingText = fullText.Substring(startIndex, length).Replace(",", " ").Substring(2).Replace("\r", "").Replace("\n", "");
                return correspondingText;
            }
            catch (Exception ex)
            {
                return ex.StackTrace;
            }
        }

        /// <summary>
        /// Returns the first matching full path or an empty string. Requiring "*" or "~" after the
        /// id keeps "12" from matching "ST*837*123".
        /// </summary>
        private string Find837FileWithControlId(string path, string controlId)
        {
            if (string.IsNullOrWhiteSpace(path) || string.IsNullOrWhiteSpace(controlId))
            {
                return string.Empty;
            }
            DirectoryInfo d = new DirectoryInfo(path);
            // Every file under the archive is read in full, and the first one containing "ST*837*"
            // plus the whole control id wins.
            foreach (FileInfo f in d.GetFiles("*", SearchOption.AllDirectories))
            {
                string fullText = File.ReadAllText(f.FullName);
                if (fullText.Contains("ST*837*" + controlId + "*") || fullText.Contains("ST*837*" + controlId + "~"))
                {
                    return f.FullName;
                }
            }
            return string.Empty;
        }

        private Problem createProblem(string controlNumber, Match match, int sourceLineNum, int lineNum, string errorMessage, string contextInfo, string matching837)
        {
            // A control number that isn't an integer gives ID 0; ERROR_5010X is the whole matched
            // segment, empty for Match.Empty.
            return new Problem()
            { 
                ID = int.TryParse(controlNumber, out int id) ? id : 0,
                ERROR_5010X = match.Groups[0].Value,
                LINE_SOURCE = sourceLineNum,
                LINE_TARGET = lineNum,
                DESCRIPTION = errorMessage,
                CONTEXT = contextInfo,
                TYPE = 999,
                File_837=matching837
            };
        }

        /// <summary>
        /// Opens in append mode, so a repeat call adds rows to an existing CSV. The header is
        /// written only while the file is still empty just after the writer opens it. Fields are
        /// not quoted.
        /// </summary>
        public string WriteContentToFile(string fileName999, List<Problem> list, string receivedFilesFolder)
        {
            string path = Path.Combine(receivedFilesFolder, $"{fileName999}.csv");
            using (StreamWriter stw = new StreamWriter(path, true))
            {
                if (new FileInfo(path).Length == 0)
                {
                    stw.WriteLine("Id,Error,Source Line,Target Line,Description,Context,Type,837 File");
                }
                foreach (Problem problem in list)
                {
                    stw.WriteLine(string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", problem.ID, problem.ERROR_5010X, problem.LINE_SOURCE, problem.LINE_TARGET, problem.DESCRIPTION, problem.CONTEXT, problem.TYPE, problem.File_837));
                }
            }
            return path;
        }

        /// <summary>
        /// Returns false as soon as anything throws, leaving earlier tuples in the list and later
        /// files unprocessed. Each tuple holds the AK9 accepted flag, the 999 path and the CSV
        /// path.
        /// </summary>
        public bool Process999FileOnTheFly(string archivedFilesFolder, string receivedFilesFolder, ref List<Tuple<bool, string, string>> acceptedTo999FileToCSVFileTupleList)
        {
            try
            {
                List<string> rawDataFilesList = Directory.GetFiles(receivedFilesFolder, "*", SearchOption.AllDirectories).ToList().FindAll(it => Regex.IsMatch(it, filename999Pattern));
                rawDataFilesList.Sort((a, b) => a.Substring(a.Length - 3).CompareTo(b.Substring(b.Length - 3)));

                foreach (string filePath999 in rawDataFilesList)
                {
                    string fileName999 = Path.GetFileName(filePath999);

                    // An existing CSV in the received folder marks this 999 as processed, so a
                    // rerun skips it.
                    if (Regex.IsMatch(fileName999, filename999Pattern) && (new FileInfo(Path.Combine(receivedFilesFolder, $"{fileName999}.csv"))).Exists == false)
                    {
                        string content = File.ReadAllText(filePath999);
                        Tuple<bool, List<Problem>> acceptedTo999FileToProblemList = CreateAcceptedToErrorListTupleFrom999File(content, archivedFilesFolder);
                        string csvFilePath = WriteContentToFile(fileName999, acceptedTo999FileToProblemList.Item2, receivedFilesFolder);
                        acceptedTo999FileToCSVFileTupleList.Add(new Tuple<bool, string, string>(acceptedTo999FileToProblemList.Item1, filePath999, csvFilePath));
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns whether the first AK9 status is "A", along with the rows; with no IK3 or IK4
        /// match a single "Accepted" row with -1 line numbers is returned.
        /// </summary>
        public Tuple<bool, List<Problem>> CreateAcceptedToErrorListTupleFrom999File(string content, string archivedFilesFolder)
        {
            List<Problem> problemList = new List<Problem>();
            // This is the AK2 control number of the first 837 set. If nothing matches it is empty,
            // the 837 search returns an empty path, and createProblem gives the rows id 0.
            string controlNumber = Regex.Match(content, controlPattern999).Groups[1].Value;
            string path837 = string.Empty;
            foreach (var p in problem999)
            {

                if (Regex.IsMatch(content, p.Key))
                {
                    foreach (Match m in Regex.Matches(content, p.Key))
                    {
                        // The IK3 position plus 2 is used as the segment index into the 837.
                        // Example: "IK3*NM1*25**8~" gives 27 and the description "Segment Has Data
                        // Element Errors". IK4 rows get -1.
                        int lineCount = (p.Key == ik3_error) ? int.Parse(m.Groups[2].Value) + 2 : -1;
                        int sourceLineNum = GetLineNumber(m.Index, content);
                        string description = (p.Key == ik3_error) ? ik3_errors[m.Groups[3].Value] : p.Value;
                        // Searched again for every match, and each search reads every archived
                        // file.
                        path837 = Find837FileWithControlId(archivedFilesFolder, controlNumber);
                        string context = "Uncertain 837 file";
                        if (path837.Length > 0)
                        {
                            // IK4 rows get a fixed note pointing to the IK3 segment instead of an
                            // excerpt.
                            context = (p.Key == ik3_error) ? GetIK3ErrorContext(path837, lineCount) : "IK4: See above IK3 Segment";
                        }
                        problemList.Add(createProblem(controlNumber, m, sourceLineNum, lineCount, description, context, path837));
                    }
                }
            }
            if (problemList.Count == 0)
            {
                path837 = Find837FileWithControlId(archivedFilesFolder, controlNumber);
                problemList.Add(createProblem(controlNumber, Match.Empty, -1, -1, "Accepted", "Accepted", path837));
            }
            // Any status other than "A", or no AK9 segment at all, gives false.
            if (Regex.Match(content, "AK9\\*(\\S)\\*").Groups[1].Value == "A")
            {
                return new Tuple<bool, List<Problem>>(true, problemList);
            }
            return new Tuple<bool, List<Problem>>(false, problemList);
        }
    }

    /// <summary>
    /// One CSV row. WriteContentToFile writes ID, ERROR_5010X, LINE_SOURCE, LINE_TARGET,
    /// DESCRIPTION, CONTEXT, TYPE and File_837 in that order, and createProblem always sets TYPE to
    /// 999.
    /// </summary>
    public class Problem
    {
        public int ID { get; set; }
        public string FILE_SOURCE { get; set; }
        public string ERROR_5010X { get; set; }
        public int LINE_SOURCE { get; set; }
        public int LINE_TARGET { get; set; }
        public string DESCRIPTION { get; set; }
        public string CONTEXT { get; set; }
        public int TYPE { get; set; }
        public string File_837 { get; set; }
     }
}
