/*
 * Tests the decoders clsGammaDataV3 and clsGammaDataV2 directly on memory images given as hex.
 * Lines cuts an image into counter lines with checksums, ReadLine is fed one line at a time until
 * ReadingDone, and Export writes a file to the test folder and reads it back. The culture is set
 * to invariant for each test so that dates and decimals in the exports have a fixed format.
 * Dispose restores the culture and deletes the folder. The theory tests check the exact error
 * texts for unknown records, bad lengths and bad checksums.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using GammaData;
using Xunit;

namespace ValvoRa.Tests
{
    public class GammaDataTests : IDisposable
    {
        // Two timestamps, a 10 minute interval with an overflowed pulse and a part interval of
        // 300 s, then a 1 minute interval (the memory of the version 3 counter stand-in).
        internal const string mstrRecordsV3 = "F5EF0008011226F507006400C8FA012C0050F5EE1E00F5EF0012021226F50A003C0028";
        /// <summary>
        /// Padded to 2048 bytes in V2JoinsLinesOf2048Bytes.
        /// </summary>
        private const string mstrRecordsV2 = "F5EF3009051126F50800200030FA00400018F5EE0C00F5EF0010061126F509FA001600100012";
        /// <summary>
        /// Saved before the constructor changes it, so that Dispose can restore it.
        /// </summary>
        private readonly CultureInfo mCulture = Thread.CurrentThread.CurrentCulture;
        private readonly string mstrFolder = Path.Combine(Path.GetTempPath(), "GammaDataTests" + Guid.NewGuid().ToString("N"));

        public GammaDataTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Directory.CreateDirectory(mstrFolder);
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = mCulture;
            Directory.Delete(mstrFolder, true);
        }

        /// <summary>
        /// The data lines of a counter: the bytes in lines of intBytesPerLine, each with its checksum.
        /// </summary>
        internal static List<string> Lines(string strHex, int intBytesPerLine)
        {
            var lstLines = new List<string>();
            for (int intPos = 0; intPos < strHex.Length; intPos += intBytesPerLine * 2)
            {
                // Each piece is intBytesPerLine * 2 hex characters, and the last one is padded
                // with F. mstrRecordsV3 is 35 bytes, so at 32 bytes a line its second line holds 3
                // bytes and 29 bytes of FF.
                string strData = strHex.Substring(intPos, Math.Min(intBytesPerLine * 2, strHex.Length - intPos)).PadRight(intBytesPerLine * 2, 'F');
                int intSum = 0;
                for (int intCnt = 0; intCnt < strData.Length; intCnt += 2)
                    intSum += Convert.ToInt32(strData.Substring(intCnt, 2), 16);
                // Each line ends with the sum of its bytes modulo 256, as two hex digits: 0x01 and
                // 0xFF give 00. A 16-byte line is 34 characters, the length that clsGammaDataV2
                // joins.
                lstLines.Add(strData + (intSum % 256).ToString("X2"));
            }
            return lstLines;
        }

        private string[] Export(clsGammaData objGamma, bool blnCsv)
        {
            // The file name shows up in the text header as "Datei: export".
            string strFile = Path.Combine(mstrFolder, "export");
            if (blnCsv)
                objGamma.SaveAsCsv(strFile);
            else
                objGamma.SaveAsText(strFile);
            return File.ReadAllLines(strFile);
        }

        [Fact]
        public void V3DecodesAndExportsTextAndCsv()
        {
            // 35 is the byte count of mstrRecordsV3, just as clsGammaDataV2 passes 2048 for its
            // whole memory.
            var objGamma = new clsGammaDataV3("6.10", "012345", 35);
            // The header line returns false, while each data line returns true.
            Assert.False(objGamma.ReadLine("VELSAVIK Protokoll", false));
            foreach (string strLine in Lines(mstrRecordsV3, 32))
                Assert.True(objGamma.ReadLine(strLine, false));
            Assert.True(objGamma.ReadingDone);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), objGamma.StartTime);

            string[] strText = Export(objGamma, false);
            // One header line and one column line, then the rows.
            Assert.Equal(8, strText.Length);
            Assert.EndsWith("\tDatei: export\tSeriennummer: 012345", strText[0]);
            Assert.StartsWith("Nr.\tIntervall", strText[1]);
            // 100 pulses in 10 minutes: 10 per minute, 0.167 cps.
            Assert.Equal(new[] { "0001", "m10", "12/01/2026 08:00:00", "12/01/2026 08:10:00", "0000000100", "0.167", "0.094", "" }, strText[2].Split('\t'));
            // 300 pulses in 600 s give 0.500.
            Assert.EndsWith("\t0000000300\t0.500\t0.282\t*", strText[4]);
            // The last pulse covers the part interval of 300 s; the next timestamp marks it.
            Assert.Equal(new[] { "0004", "m10", "12/01/2026 08:30:00", "12/01/2026 08:35:00", "0000000080", "0.267", "0.150", "+", "Datum/Uhrzeit gestellt" }, strText[5].Split('\t'));
            Assert.StartsWith("0005\tm1\t12/02/2026 12:00:00\t12/02/2026 12:01:00\t0000000060", strText[6]);

            string[] strCsv = Export(objGamma, true);
            // One line fewer than the text export: the column line comes first, with no header
            // line before it.
            Assert.Equal(7, strCsv.Length);
            Assert.StartsWith("Nr.;", strCsv[0]);
            // The CSV gives the interval in seconds (600), where the text gives m10.
            Assert.Equal("0003;600;12/01/2026 08:20:00;12/01/2026 08:30:00;0000000300;0.500;0.282;*;", strCsv[3]);
            Assert.Equal("0004;300;12/01/2026 08:30:00;12/01/2026 08:35:00;0000000080;0.267;0.150;;+;Datum/Uhrzeit gestellt", strCsv[4]);
        }

        [Fact]
        public void V2JoinsLinesOf2048Bytes()
        {
            var objGamma = new clsGammaDataV2("5.2");
            // mstrRecordsV2 is 76 hex characters, so (4096 - 76) / 4 = 1005 copies of the four
            // characters fill 2048 bytes: 128 lines of 16 bytes.
            string strMemory = mstrRecordsV2 + string.Concat(Enumerable.Repeat("F5F0", (2048 * 2 - mstrRecordsV2.Length) / 4));
            List<string> lstLines = Lines(strMemory, 16);
            Assert.Equal(128, lstLines.Count);
            Assert.False(objGamma.ReadLine("VELSAVIK Protokoll", false));
            for (int intCnt = 0; intCnt < lstLines.Count; intCnt++)
            {
                // ReadingDone is still false before the 128th line, so only the 64th joined line
                // finishes the read.
                Assert.False(objGamma.ReadingDone);
                objGamma.ReadLine(lstLines[intCnt], false);
            }
            Assert.True(objGamma.ReadingDone);
            Assert.Equal(new DateTime(2026, 11, 5, 9, 30, 0), objGamma.StartTime);
            Assert.Equal("5.2", objGamma.McVersion);
            // Version 2 counters send no serial number.
            Assert.Equal(string.Empty, objGamma.SerialNo);

            // The overflow mark of the 2 minute interval runs across the second and third line.
            string[] strCsv = Export(objGamma, true);
            Assert.Equal(8, strCsv.Length);
            Assert.StartsWith("0005;120;11/06/2026 10:00:00;11/06/2026 10:02:00;0000000022;", strCsv[5]);
            Assert.EndsWith(";*;", strCsv[5]);
        }

        [Fact]
        public void TimestampEndingTheMemoryIsRead()
        {
            // 9 + 16 + 7 bytes fill exactly one 32-byte line with no padding, so the memory ends
            // right after the timestamp.
            string strRecords = "F5EF0008011226F507" + string.Concat(Enumerable.Repeat("0001", 8)) + "F5EF0009011226";
            var objGamma = new clsGammaDataV3("6.10", "1", 32);
            objGamma.ReadLine(Lines(strRecords, 32)[0], false);
            Assert.True(objGamma.ReadingDone);
        }

        [Theory]
        [InlineData("F1", "Unbekanntes Zeichen F1 nach 0 Bytes")]
        [InlineData("F5EF0008011226F530", "Unbekannte Zeichenfolge F5 30")]
        [InlineData("F5EF0008011226F50D", "Ungültiger Intervallcode: 0D")]
        public void V3RefusesUnknownRecords(string strRecords, string strMessage)
        {
            var objGamma = new clsGammaDataV3("6.10", "1", 32);
            // Only the message is checked, not the exception type.
            Exception ex = Assert.ThrowsAny<Exception>(() => objGamma.ReadLine(Lines(strRecords, 32)[0], false));
            Assert.Equal(strMessage, ex.Message);
        }

        [Fact]
        public void V3RefusesABadLengthOrChecksum()
        {
            var objGamma = new clsGammaDataV3("6.10", "1", 35);
            string strLine = Lines(mstrRecordsV3, 32)[0];
            // Dropping the first two characters leaves a 64-character line, which is rejected with
            // the line quoted in the message.
            Exception ex = Assert.ThrowsAny<Exception>(() => objGamma.ReadLine(strLine.Substring(2), false));
            Assert.Equal("Fehler in Zeile: " + strLine.Substring(2), ex.Message);
            // Keeps all 64 data characters but replaces the checksum with 00.
            ex = Assert.ThrowsAny<Exception>(() => objGamma.ReadLine(strLine.Substring(0, 64) + "00", false));
            Assert.Equal("Prüfsummenfehler", ex.Message);
        }
    }
}
