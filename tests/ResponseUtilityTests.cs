/*
 * Puts 999 files into a received folder and an 837 into an archive folder, then runs
 * Process999FileOnTheFly over both. The checks cover the tuples it returns and the CSV report
 * written beside each 999. The AK2 in Header names transaction 0001, the same control number as
 * the ST in Archive837's claim. Each test uses its own folders.
 */
using ResponseUtilityFor999Files;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class ResponseUtilityTests
    {
        private const string Header = "ISA*00*          *00*          *ZZ*RECEIVER       *ZZ*911294999      *261213*1200*^*00501*000000001*0*P*:~GS*FA*RECEIVER*911294999*20261213*1200*1*X*005010X231A1~ST*999*0001*005010X231A1~AK1*HC*1*005010X222A1~AK2*837*0001*005010X222A1~";
        private const string Rejected999 = Header + "IK3*NM1*8**8~IK4*3*66*1~IK4*4*67*I12*X~IK5*R*5~AK9*R*1*1*0~SE*9*0001~GE*1*1~IEA*1*000000001~";
        private const string Accepted999 = Header + "IK5*A~AK9*A*1*1*1~SE*6*0001~GE*1*1~IEA*1*000000001~";

        private static string Archive837(string archive)
        {
            string claim = "ISA*00~GS*HC~ST*837*0001*005010X222A1~BHT*0019~NM1*41*2*PRACTICE~PER*IC*NAME~NM1*40*2*PAYER~HL*1**20*1~NM1*85*2*DOC~N3*STREET~N4*CITY*NY*10001~REF*EI*123~HL*2*1*22*0~SBR*P~NM1*IL*1*DOE~NM1*PR*2*PAYER~CLM*A-1*100~SE*17*0001~GE*1*1~IEA*1*1~";
            // "\r\n" after every '~' puts one segment on each line of the archived 837.
            return TestFiles.Write(archive, "sent.837", claim.Replace("~", "~\r\n"));
        }

        [Fact]
        public void RejectedAcknowledgementGetsOneRowPerErrorWithThe837()
        {
            string folder = TestFiles.NewFolder("recv", "archive");
            string received = Path.Combine(folder, "recv"), path837 = Archive837(Path.Combine(folder, "archive"));
            string path999 = TestFiles.Write(received, "r1.999", Rejected999);
            var tuples = new List<Tuple<bool, string, string>>();

            Assert.True(new ParserFor999Files().Process999FileOnTheFly(Path.Combine(folder, "archive"), received, ref tuples));

            var tuple = Assert.Single(tuples);
            Assert.False(tuple.Item1);
            Assert.Equal(path999, tuple.Item2);
            // The report is the 999 path with ".csv" appended.
            Assert.Equal(path999 + ".csv", tuple.Item3);
            string[] rows = File.ReadAllLines(tuple.Item3);
            Assert.Equal(4, rows.Length);
            // The third column is the segment's position in the 999, counting ISA as 1, so IK3 is
            // 6 and the two IK4 segments are 7 and 8. The row quotes the 837 segments from PER to
            // SBR and ends with the 837 path.
            Assert.Equal("1,IK3*NM1*8**8~,6,10,Segment Has Data Element Errors,PER*IC*NAME~NM1*40*2*PAYER~HL*1**20*1~NM1*85*2*DOC~N3*STREET~N4*CITY*NY*10001~REF*EI*123~HL*2*1*22*0~SBR*P,999," + path837, rows[1]);
            Assert.StartsWith("1,IK4*3*66*1~,7,-1,Conditional Required Data Element Missing,IK4: See above IK3 Segment,999,", rows[2]);
            Assert.StartsWith("1,IK4*4*67*I12*X~,8,-1,", rows[3]);
            Assert.All(rows.Skip(2), row => Assert.EndsWith("," + path837, row));
        }

        [Fact]
        public void AcceptedAcknowledgementGetsOneRowAndA999WithItsReportIsSkipped()
        {
            string folder = TestFiles.NewFolder("recv", "archive");
            string received = Path.Combine(folder, "recv"), path837 = Archive837(Path.Combine(folder, "archive"));
            string accepted = TestFiles.Write(received, "a.999", Accepted999);
            TestFiles.Write(received, "old.999", Rejected999);
            TestFiles.Write(received, "old.999.csv", "reported before");
            // sub/sub.999 has its report in received, not in sub. Along with old.999, it must
            // produce no tuple, which leaves exactly two.
            TestFiles.Write(Directory.CreateDirectory(Path.Combine(received, "sub")).FullName, "sub.999", Rejected999);
            TestFiles.Write(received, "sub.999.csv", "reported before");
            // Without its AK2, the row starts with 0 instead of 1 and has no 837 path.
            string noControlNumber = TestFiles.Write(received, "none.999", Accepted999.Replace("AK2*837*0001*005010X222A1~", ""));
            var tuples = new List<Tuple<bool, string, string>>();

            Assert.True(new ParserFor999Files().Process999FileOnTheFly(Path.Combine(folder, "archive"), received, ref tuples));

            Assert.Equal(2, tuples.Count);
            var tuple = tuples.Single(t => t.Item2 == accepted);
            Assert.True(tuple.Item1);
            Assert.Equal(new[] { "1,,-1,-1,Accepted,Accepted,999," + path837 }, File.ReadAllLines(tuple.Item3).Skip(1));
            Assert.Equal(new[] { "0,,-1,-1,Accepted,Accepted,999," }, File.ReadAllLines(tuples.Single(t => t.Item2 == noControlNumber).Item3).Skip(1));
            // A report that already exists must not be overwritten.
            Assert.Equal("reported before", File.ReadAllText(Path.Combine(received, "old.999.csv")));
        }
    }
}
