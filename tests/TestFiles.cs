/*
 * Gives the tests a new temp folder, a one-call file writer, and a way to run a program under mono
 * that captures its exit code and standard output. Test parallelization is disabled for the
 * assembly because the DentalXChangeTests share one server folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class TestFiles
    {
        public static string NewFolder(params string[] subfolders)
        {
            // A GUID in the name keeps each call's folder apart. Nothing here deletes the folders.
            string folder = Path.Combine(Path.GetTempPath(), "its-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string subfolder in subfolders)
            {
                Directory.CreateDirectory(Path.Combine(folder, subfolder));
            }
            return folder;
        }

        public static string Write(string folder, string name, string content)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Runs "mono path" with the arguments, as a user starts the program; returns the exit code and
        /// everything it printed.
        /// </summary>
        public static Tuple<int, string> Run(string workingFolder, string program, params string[] args)
        {
            // Each argument is wrapped in double quotes so that a path with spaces stays one
            // argument.
            var start = new ProcessStartInfo("mono", string.Join(" ", new[] { program }.Concat(args).Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = workingFolder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so a full pipe cannot keep the
                // child from exiting. Standard error is not redirected and is not part of the
                // result.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return Tuple.Create(process.ExitCode, output);
            }
        }
    }
}
