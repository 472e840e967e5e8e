using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The submitter's web service route, run as a user runs it, against the stand-in in stubs/ITSWS.
    /// </summary>
    public class WebServiceTests : IDisposable
    {
        private const string User = "office1", Secret = "secret1";
        private readonly string data = TestFiles.NewFolder(), work = TestFiles.NewFolder();
        private readonly Process service;
        private readonly string url;

        public WebServiceTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            service = Process.Start(new ProcessStartInfo("mono", $"ITSWS.exe {port} {User} {Secret} \"{data}\"")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            service.StandardOutput.ReadLine();
            url = $"http://127.0.0.1:{port}/ITSWS.asmx";
        }

        public void Dispose()
        {
            service.Kill();
        }

        private Tuple<int, string> Submit(params string[] options)
        {
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ITSSubmitter.exe");
            return TestFiles.Run(work, program, new[] { "SubmitTo=ChangeHealthCare", "ServerUrl=" + url, "UserId=" + User }.Concat(options).ToArray());
        }

        [Fact]
        public void AuthenticateReportsTheServiceErrorWithoutACrash()
        {
            // Exit code 0 means ErrorCode was still "N/A", so a service reply with code 0 must
            // leave ErrorCode untouched.
            Assert.Equal(0, Submit("Password=" + Secret, "StartMode=Authenticate").Item1);

            var wrong = Submit("Password=wrong", "StartMode=Authenticate");
            Assert.Equal(1, wrong.Item1);
            Assert.Contains("ErrorCode: 1\nRespMessage: Invalid user id or password", wrong.Item2);
            Assert.DoesNotContain("Exception", wrong.Item2);
        }

        /// <summary>
        /// The new password must work right away, and the old one must be refused in the same
        /// service process.
        /// </summary>
        [Fact]
        public void ChangePasswordReplacesThePassword()
        {
            Assert.Equal(0, Submit("Password=" + Secret, "StartMode=ChangePassword", "NewPassword=secret2").Item1);

            Assert.Equal(1, Submit("Password=" + Secret, "StartMode=Authenticate").Item1);
            Assert.Equal(0, Submit("Password=secret2", "StartMode=Authenticate").Item1);
        }

        [Fact]
        public void RealtimeErrorIsReportedAsText()
        {
            var result = Submit("Password=" + Secret, "StartMode=Realtime", "MessageType=270");

            Assert.Equal(1, result.Item1);
            Assert.Contains("ErrorCode: 2\nRespMessage: Empty 270 request", result.Item2);
        }

        [Fact]
        public void BatchSendUploadsTheClaim()
        {
            string claim = TestFiles.Write(work, "claim.837", "ISA*00~ST*837*0001~SE*2*0001~");

            Assert.Equal(0, Submit("Password=" + Secret, "StartMode=BatchSend", "MessageType=837", "ClaimFile=" + claim).Item1);

            Assert.Equal(File.ReadAllBytes(claim), File.ReadAllBytes(Path.Combine(data, "sent", "837", "claim.837")));
        }

        [Fact]
        public void BatchGetArchivesTheResponseOnOneLine()
        {
            Directory.CreateDirectory(Path.Combine(data, "835"));
            // The waiting response has "\r\n" after each segment. The archived copy must have no
            // line breaks and be named resp.txt. The served file must be gone from the data
            // folder.
            TestFiles.Write(Path.Combine(data, "835"), "waiting.835", "ISA*00~\r\nST*835*0001~\r\nSE*2*0001~\r\n");
            string archive = Path.Combine(work, "archive");

            var result = Submit("Password=" + Secret, "StartMode=BatchGet", "MessageType=835", "ReceiveFile=" + Path.Combine(work, "resp.835"), "Archive835Folder=" + archive);

            Assert.Equal(0, result.Item1);
            string archived = Path.Combine(archive, DateTime.Now.ToString("yyyy-MM"), DateTime.Now.ToString("yyyyMMdd") + " [000] - resp.txt");
            Assert.Equal("ISA*00~ST*835*0001~SE*2*0001~", File.ReadAllText(archived));
            Assert.Empty(Directory.GetFiles(Path.Combine(data, "835")));
        }

        [Fact]
        public void ClaimIsPreparedBeforeItIsSentAndNotSentWithoutAVendorId()
        {
            // With the preparation options, NPI 1234567890 in the NM1 must become 62308 and the
            // ISA id must become 911294888 before the upload. A claim whose id cannot be changed
            // is not sent and exits 1.
            string list = TestFiles.Write(work, "NPI2EDI.txt", "1234567890,62308\r\n");
            string claim = TestFiles.Write(work, "claim.837", "ISA*00*ZZ*911294999~ST*837*0001~NM1*PR*2*1234567890~SE*3*0001~");
            string[] prepare = { "Password=" + Secret, "StartMode=BatchSend", "MessageType=837", "ConvertNPIToEDI=true", "NPI2EDIFile=" + list, "ReplaceDentalToMedicalID=true" };

            Assert.Equal(0, Submit(prepare.Concat(new[] { "ClaimFile=" + claim }).ToArray()).Item1);
            Assert.Equal("ISA*00*ZZ*911294888~ST*837*0001~NM1*PR*2*62308~SE*3*0001~", File.ReadAllText(Path.Combine(data, "sent", "837", "claim.837")));

            string other = TestFiles.Write(work, "other.837", "ISA*00*ZZ*123456789~ST*837*0001~SE*2*0001~");
            Assert.Equal(1, Submit(prepare.Concat(new[] { "ClaimFile=" + other }).ToArray()).Item1);
            Assert.False(File.Exists(Path.Combine(data, "sent", "837", "other.837")));
        }
    }
}
