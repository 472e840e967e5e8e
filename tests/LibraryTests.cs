/*
 * Calls ITSLibrary directly in this process on small X12 and text files in a temp folder that is
 * new for each test instance. Each call's effect is checked through its return value and the file
 * it rewrote or wrote. The X12 samples keep only the segments each rule looks at.
 */
using ITSLibrary;
using ITSLibrary.Enum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        private readonly string folder = TestFiles.NewFolder();

        [Fact]
        public void EncryptedPasswordDecryptsOnThisMachine()
        {
            // The encrypted form must differ from the input and decrypt back on the same machine.
            string encrypted = Encrypt.MachineSpecificEncrypt("dxcpass");

            Assert.NotEqual("dxcpass", encrypted);
            Assert.Equal("dxcpass", Encrypt.MachineSpecificDecrypt(encrypted));
        }

        [Fact]
        public void PreSubmissionValidationWritesARowPerProblem()
        {
            // Segments are counted from 1 at ISA, so REF*G5 is segment 3 and SVD is segment 4, and
            // these are the line numbers the rows must carry. The report starts with a header row
            // and then has one row per problem.
            string claim = TestFiles.Write(folder, "claim.837", "ISA*00~ST*837*0001~REF*G5~SVD*1*100~CAS*CO*45*10~AMT*D*5~SE*6*0001~");
            string problems = Path.Combine(folder, "problems.csv");

            Assert.False(X12Manipulator.PreSubmissionValidation(claim, problems));

            string[] rows = File.ReadAllLines(problems);
            Assert.Equal("Date/Time,FilePath,Segment/Code,Line Number,Description", rows[0]);
            Assert.EndsWith("," + claim + @", REF\*G5~,3,Missing Office ID on Practice", rows[1]);
            Assert.EndsWith("," + claim + @", ~SVD\*,4,Secondary claim with missing DTP segment.", rows[2]);
            Assert.Equal(3, rows.Length);

            // This file has no REF*G5 and has a DTP after the CAS. The result must be true, and no
            // problems file may be written.
            string clean = TestFiles.Write(folder, "clean.837", "ISA*00~ST*837*0001~SVD*1*100~CAS*CO~DTP*573*D8*20260101~SE*5*0001~");
            Assert.True(X12Manipulator.PreSubmissionValidation(clean, Path.Combine(folder, "none.csv")));
            Assert.False(File.Exists(Path.Combine(folder, "none.csv")));
        }

        [Fact]
        public void EveryTransactionSetGetsOneNewControlNumber()
        {
            // Two ST/SE pairs each get a distinct 9-digit number, written into both ST02 and SE02.
            // The other elements, the GS and the GE*2*1, stay as they were.
            string claim = TestFiles.Write(folder, "claim.837", "ISA*00~GS*HC~ST*837*0001*005010X222A1~BHT*0019~SE*3*0001~ST*837*0002*005010X222A1~SE*2*0002~GE*2*1~");

            var numbers = X12Manipulator.ReplaceTransactionNumbersWithUniqueIdentifier(claim).Cast<string>().ToList();

            Assert.Equal(2, numbers.Distinct().Count());
            Assert.All(numbers, number => Assert.Matches(@"^\d{9}$", number));
            Assert.Equal($"ISA*00~GS*HC~ST*837*{numbers[0]}*005010X222A1~BHT*0019~SE*3*{numbers[0]}~ST*837*{numbers[1]}*005010X222A1~SE*2*{numbers[1]}~GE*2*1~", File.ReadAllText(claim));

            // A one-digit control number is replaced as well, and the element after it is kept.
            string shortNumber = TestFiles.Write(folder, "short.837", "ISA*00~ST*837*1*005010X222A1~SE*2*1~");
            string newNumber = X12Manipulator.ReplaceTransactionNumbersWithUniqueIdentifier(shortNumber)[0];
            Assert.Equal($"ISA*00~ST*837*{newNumber}*005010X222A1~SE*2*{newNumber}~", File.ReadAllText(shortNumber));

            // Two ST segments and one SE must throw and leave the file byte for byte unchanged.
            string unequal = TestFiles.Write(folder, "unequal.837", "ISA*00~ST*837*0001~BHT~ST*837*0002~BHT~SE*2*0002~");
            Assert.ThrowsAny<Exception>(() => X12Manipulator.ReplaceTransactionNumbersWithUniqueIdentifier(unequal));
            Assert.Equal("ISA*00~ST*837*0001~BHT~ST*837*0002~BHT~SE*2*0002~", File.ReadAllText(unequal));
        }

        [Fact]
        public void SubmitterAndReceiverIdsAreReplacedAndAnOpenFileIsInUse()
        {
            string claim = TestFiles.Write(folder, "claim.837", "ISA*00*ZZ*SUBMITTER*ZZ*RECEIVER~");

            X12Manipulator.ReplaceSubmitterId(claim, "SUBMITTER", "911294888");
            X12Manipulator.ReplaceReceiverId(claim, "RECEIVER", "DXC");

            Assert.Equal("ISA*00*ZZ*911294888*ZZ*DXC~", File.ReadAllText(claim));
            Assert.False(X12Manipulator.IsFileInUse(claim));
            // A handle opened with FileShare.None must make IsFileInUse true. Before the handle is
            // opened, the same file reports false.
            using (new FileStream(claim, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.True(X12Manipulator.IsFileInUse(claim));
            }
        }

        [Fact]
        public void NPI2EDIListAndSubmitterIdRules()
        {
            // Each line gives NPI,EDI. The line without a comma is expected to be skipped, and a
            // field after the second is expected to be ignored.
            string list = TestFiles.Write(folder, "NPI2EDI.txt", "1111111111,62308\r\nno comma here\r\n2222222222,SX123,extra\r\n");

            var codes = NPI2EDIConverter.GenerateListOfCodes(list);

            Assert.Equal(new[] { "1111111111=62308", "2222222222=SX123" }, codes.Select(code => code.NPI + "=" + code.EDI));
            // A file whose ISA already holds 911294888 must give true and stay unchanged. One
            // holding 123456789 must give false.
            string medical = TestFiles.Write(folder, "medical.837", "ISA*00*ZZ*911294888~");
            Assert.True(VendorManager.ChangeDentalToMedical(medical));
            Assert.Equal("ISA*00*ZZ*911294888~", File.ReadAllText(medical));
            Assert.False(VendorManager.ChangeDentalToMedical(TestFiles.Write(folder, "neither.837", "ISA*00*ZZ*123456789~")));
        }

        [Fact]
        public void ClaimStatusReportHasOneRowPerNew277Transaction()
        {
            TestFiles.Write(folder, "status.277", "ISA*00~GS*HN~ST*277*0001*005010X214~BHT*0085~HL*1**20*1~NM1*PR*2*ACME DENTAL*****PI*62308~TRN*1*CHART7-000123~STC*A7:21*20261213*U*100~AMT*YU*100~SE*9*0001~"
                + "ST*277*0002*005010X214~NM1*PR*2*ACME DENTAL*****PI*62308~TRN*1*CHART8-12345678901~STC*A1:20*20261213*WQ*50~SE*5*0002~GE*2*1~IEA*1*1~");
            string report = Path.Combine(folder, "report.csv");
            var names = new List<string>();

            Assert.True(X12Manipulator.Process277ResponseFiles(folder, report, ref names));

            Assert.Equal(new[] { "status.277" }, names);
            string[] rows = File.ReadAllLines(report);
            Assert.Equal(3, rows.Length);
            Assert.Contains(",CHART8,12345678901,", rows[2]);
            Assert.EndsWith(",CHART7,123,\"ACME DENTAL\",62308,\"A7:21*20261213*U*100\", Rejected, Acknowledgement/Rejected for Invalid Information, 100, status.277, ", rows[1]);

            // A second run over the same folder must return false and leave the report as it was.
            Assert.False(X12Manipulator.Process277ResponseFiles(folder, report, ref names));
            Assert.Equal(rows, File.ReadAllLines(report));
        }

        [Fact]
        public void ArchivedFilesAreNumberedWithinADay()
        {
            string archive = Path.Combine(folder, "archive");

            // Archived copies go to archive/yyyy-MM/"yyyyMMdd [NNN] - name". The counter starts at
            // 000 and becomes 001 for the second file archived under the same name that day.
            Assert.True(FileUtil.HandleArchiveFile(TestFiles.Write(folder, "a.835", "first"), archive, "resp.txt"));
            Assert.True(FileUtil.HandleArchiveFile(TestFiles.Write(folder, "a.835", "second"), archive, "resp.txt"));

            string month = Path.Combine(archive, DateTime.Now.ToString("yyyy-MM")), day = DateTime.Now.ToString("yyyyMMdd");
            Assert.Equal("first", File.ReadAllText(Path.Combine(month, day + " [000] - resp.txt")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(month, day + " [001] - resp.txt")));
            Assert.False(FileUtil.HandleArchiveFile(Path.Combine(folder, "missing.835"), archive, "resp.txt"));
        }

        [Fact]
        public void StreamedZipIsUnzippedAndAReadFileIsReleased()
        {
            string zip = Path.Combine(folder, "streamed.zip");
            // Because the stream cannot seek, SharpZipLib cannot go back to fill in the entry's
            // sizes. It writes them in a data descriptor after the data, and UnZipFile must cope
            // with that. IsStreamOwner=false keeps the MemoryStream open after zos is disposed, so
            // ToArray still works.
            using (var stream = new ForwardOnlyStream())
            {
                using (var zos = new ZipOutputStream(stream) { IsStreamOwner = false })
                {
                    zos.PutNextEntry(new ZipEntry("resp.835"));
                    zos.Write(Encoding.ASCII.GetBytes("ISA*00~ST*835*0001~"), 0, 19);
                }
                File.WriteAllBytes(zip, stream.ToArray());
            }

            FileUtil.UnZipFile(zip, Path.Combine(folder, "resp.835"));

            Assert.Equal("ISA*00~ST*835*0001~", File.ReadAllText(Path.Combine(folder, "resp.835")));
            Assert.Equal(File.ReadAllBytes(zip), FileUtil.readByteArrayFromFile(zip));
            // This overwrite would throw if readByteArrayFromFile had left the file locked.
            File.WriteAllText(zip, "replaced");
        }

        private class ForwardOnlyStream : MemoryStream
        {
            public override bool CanSeek => false;
        }

        [Fact]
        public void PartnerNames()
        {
            Assert.Equal("DentalXChange Portal", SubmissionPartner.GetDentalName(SubmitTo.DentalXChangePortal));
            Assert.Equal("DentalXChange (TriZetto)", SubmissionPartner.GetMedicalName(SubmitTo.DentalXChange));
            // A partner with no medical name gives "Unknown Partner".
            Assert.Equal("Unknown Partner", SubmissionPartner.GetMedicalName(SubmitTo.DentalXChangePortal));
        }
    }
}
