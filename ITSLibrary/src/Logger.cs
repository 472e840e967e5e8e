/*
 * Appends timestamped messages to a text log kept beside the executing assembly and echoes each
 * message to the console. The log path is built on the first write, so no setup call is required.
 * ToDebug writes only while SubmitOptions.DebugMode is set. DisplayError prints in red and then
 * tries to open the log with the system's handler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ITSLibrary
{
    public class Logger
    {
        public const string EXANITSLOG_TXT = "PelnomexITSLog.txt";
        private static string logPath = string.Empty;
        public static void InitLogFilePath()
        {
            logPath = Path.Combine(GetPath(), EXANITSLOG_TXT);
        }
        public static void ToLogFile(string strString)
        {
            if (logPath == null || logPath == string.Empty)
            {
                InitLogFilePath();
            }
            StreamWriter streamWriter = File.AppendText(logPath);
            // Hour, minute and second are not zero-padded, so a time can appear as 9:5:3.
            streamWriter.Write("{0} {1}:{2}:{3} :", DateTime.Now.ToShortDateString(), System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);
            streamWriter.WriteLine(strString);
            streamWriter.Flush();
            streamWriter.Close();

            Console.WriteLine(strString);
            // The colour set by DisplayError affects the console echo above. Resetting to white
            // afterwards keeps later output in the normal colour.
            Console.ForegroundColor = ConsoleColor.White;
        }
        public static void ToDebug(string strString)
        {
            if (SubmitOptions.DebugMode)
            {
                ToLogFile(strString);
            }
        }
        public static void DisplayError(Exception ex)
        {
            DisplayError(ex.Message);
        }
        /// <summary>
        /// ToLogFile runs before Process.Start because it sets logPath on first use. The log then
        /// opens in the program associated with .txt files, where the system has one.
        /// </summary>
        public static void DisplayError(string msg)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            ToLogFile(msg);
            try
            {
                // A Win32Exception, raised when nothing can open the file, is swallowed so that
                // reporting an error never fails on its own.
                Process.Start(logPath);
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
        }
        /// <summary>
        /// This is the folder of the assembly holding Logger, not the process's current directory.
        /// </summary>
        public static string GetPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }


}
