/*
 * Starts ITSSubmitter.exe as a separate process with the SFTP route's options, then checks the
 * server's files directly in its folder on disk. All the tests share that folder. Each test clears
 * a folder first or works with names built from a new GUID, and it deletes the files it left
 * behind. Each test instance gets its own work folder with remittance and received subfolders.
 */
using ITSLibrary;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The submitter's SFTP route, run as a user runs it, against the OpenSSH server that
    /// stubs/sftp-server.sh sets up and starts.
    /// </summary>
    public class DentalXChangeTests
    {
        /// <summary>
        /// The server folder as seen on the local disk. Files placed here are what a download picks
        /// up, and uploads land here.
        /// </summary>
        private const string Root = "/srv/dentalxchange";
        private readonly string work = TestFiles.NewFolder("remittance", "received");

        /// <summary>
        /// Options given by a test come after the common ones. The submitter sets properties in
        /// argument order, so a test option overrides a common option with the same name.
        /// </summary>
        private Tuple<int, string> Submit(string password, params string[] options)
        {
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ITSSubmitter.exe");
            var common = new[] { "SubmitTo=DentalXChange", "ServerUrl=127.0.0.1", "UserId=dxcuser", "Password=" + password, "OrganizationId=42",
                "RemittanceFilesFolder=" + Path.Combine(work, "remittance"), "ReceivedFilesFolder=" + Path.Combine(work, "received") };
            return TestFiles.Run(work, program, common.Concat(options).ToArray());
        }

        private static string[] FilesIn(string folder)
        {
            // Sorted names keep comparisons independent of directory order.
            return Directory.GetFiles(Path.Combine(Root, folder)).Select(Path.GetFileName).OrderBy(name => name).ToArray();
        }

        /// <summary>
        /// MessageType and UseTestServer choose the remote folder. The "mcd" and "MCD" cases expect
        /// lower and upper case to reach the same Medical folder.
        /// </summary>
        [Theory]
        [InlineData("837", true, "TEST/toEHG")]
        [InlineData("837", false, "toEHG")]
        [InlineData("mcd", true, "Medical/toEHG/TEST")]
        [InlineData("MCD", false, "Medical/toEHG")]
        public void SendUploadsTheClaimUnderTheRequiredName(string messageType, bool useTestServer, string folder)
        {
            // The folder is emptied so that Assert.Single sees only this run's upload.
            foreach (string old in Directory.GetFiles(Path.Combine(Root, folder)))
            {
                File.Delete(old);
            }
            string claim = TestFiles.Write(work, "claim.837", "ISA*00~ST*837*0001~SE*2*0001~");

            var result = Submit(Encrypt.MachineSpecificEncrypt("dxcpass"), "StartMode=BatchSend", "MessageType=" + messageType, "UseTestServer=" + useTestServer, "ClaimFile=" + claim);

            Assert.Equal(0, result.Item1);
            string sent = Assert.Single(FilesIn(folder));
            // The remote name is built from OrganizationId=42 among the common options and a
            // 14-digit stamp. The content must arrive unchanged.
            Assert.Matches(@"^Axium\.42_claim_\d{14}\.837$", sent);
            Assert.Equal("ISA*00~ST*837*0001~SE*2*0001~", File.ReadAllText(Path.Combine(Root, folder, sent)));
        }

        /// <summary>
        /// ReceiveType decides which remote folders are pulled. "All" pulls both, "ERA" only the
        /// .835 folder and "Response" only the .277 folder. A pulled file must also move to that
        /// folder's done subfolder.
        /// </summary>
        [Theory]
        [InlineData("All", true, true)]
        [InlineData("ERA", true, false)]
        [InlineData("Response", false, true)]
        public void ReceivePullsBothFoldersByTypeAndMovesThemToDone(string receiveType, bool remittance, bool other)
        {
            string name = Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(Root, "TEST/fromEHG", name + ".835"), "remittance");
            File.WriteAllText(Path.Combine(Root, "Medical/fromEHG/TEST", name + ".277"), "status");

            Assert.Equal(0, Submit(Encrypt.MachineSpecificEncrypt("dxcpass"), "StartMode=BatchGet", "UseTestServer=true", "ReceiveType=" + receiveType).Item1);

            Assert.Equal(remittance, File.Exists(Path.Combine(work, "remittance", name + ".835")));
            Assert.Equal(remittance, File.Exists(Path.Combine(Root, "TEST/fromEHG/done", name + ".835")));
            Assert.Equal(other, File.Exists(Path.Combine(work, "received", name + ".277")));
            Assert.Equal(other, File.Exists(Path.Combine(Root, "Medical/fromEHG/TEST/done", name + ".277")));
            // A .277 file must never land in the remittance folder, whatever ReceiveType is.
            Assert.Empty(Directory.GetFiles(Path.Combine(work, "remittance"), "*.277"));
            // File.Delete does nothing for a file that is already gone, so this cleanup works
            // whether or not the file was moved to done.
            File.Delete(Path.Combine(Root, "TEST/fromEHG", name + ".835"));
            File.Delete(Path.Combine(Root, "Medical/fromEHG/TEST", name + ".277"));
        }

        [Fact]
        public void PasswordAndConnectionErrorsAreReported()
        {
            // A password that is not in MachineSpecificEncrypt form fails before connecting. A
            // well-formed but wrong one reaches the server, and the server's refusal is printed as
            // RespMessage on the line after ErrorCode.
            var plain = Submit("dxcpass", "StartMode=BatchGet");
            Assert.Equal(1, plain.Item1);
            Assert.Contains("ErrorCode: Password error", plain.Item2);

            var wrong = Submit(Encrypt.MachineSpecificEncrypt("wrong"), "StartMode=BatchGet");
            Assert.Equal(1, wrong.Item1);
            Assert.Contains("ErrorCode: SftpClient error\nRespMessage: Permission denied (password).", wrong.Item2);
        }

        [Fact]
        public void FailedTransfersAreReportedAndLeaveTheServerFile()
        {
            // The claim file named here does not exist, so the upload fails with a file error and
            // exit code 1.
            var send = Submit(Encrypt.MachineSpecificEncrypt("dxcpass"), "StartMode=BatchSend", "MessageType=837", "UseTestServer=true", "ClaimFile=" + Path.Combine(work, "missing.837"));
            Assert.Equal(1, send.Item1);
            Assert.Contains("ErrorCode: File Error", send.Item2);

            string name = Guid.NewGuid().ToString("N") + ".277";
            File.WriteAllText(Path.Combine(Root, "TEST/fromEHG", name), "status");
            // With the received folder deleted, saving the download fails. The test then expects
            // the server file to stay where it was and not move to done.
            Directory.Delete(Path.Combine(work, "received"));

            Assert.Equal(1, Submit(Encrypt.MachineSpecificEncrypt("dxcpass"), "StartMode=BatchGet", "UseTestServer=true", "ReceiveType=All").Item1);
            Assert.True(File.Exists(Path.Combine(Root, "TEST/fromEHG", name)));
            Assert.False(File.Exists(Path.Combine(Root, "TEST/fromEHG/done", name)));
            File.Delete(Path.Combine(Root, "TEST/fromEHG", name));
        }
    }
}
