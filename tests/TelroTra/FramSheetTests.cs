/*
 * Decodes the control-card calibration sheet with CalibHelper and checks the rows it yields: a
 * CHECK header row first, a LENGTH row whose value equals the sum of all row byte lengths, a
 * zero-padded 50-byte IDN, and an END_FRAM row of one ';' byte last.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelroTra.Calib;
using TelroTra.SysData;
using TelroTra.SysData.Data;
using Xunit;

namespace Tests.TelroTra
{
    public class FramSheetTests
    {
        [Fact]
        public void ControlCardSheetDecodesToTheBytesItsLengthRowCounts()
        {
            string sheet = new CalibrationBlockSheet().CCRev1Sheet;
            List<RowData> rows = new CalibHelper().Decodethesheet(sheet, FramInput.String);

            Assert.Equal(FRAM_ID.CHECK, rows[0].FramID);
            Assert.Equal(new byte[] { 0x0A, 0x0A }, rows[0].ByteValue);
            // The LENGTH bytes {152, 0} read low byte first give 152, which the next line checks
            // against every row's bytes, header and end included.
            Assert.Equal(new byte[] { 152, 0 }, rows.Single(r => r.FramID == FRAM_ID.LENGTH).ByteValue);
            Assert.Equal(152, rows.Sum(r => r.ByteValue.Length));
            byte[] idn = rows.Single(r => r.FramID == FRAM_ID.IDN).ByteValue;
            Assert.Equal(50, idn.Length);
            Assert.Equal("V-SERIES-PD", Encoding.UTF8.GetString(idn).TrimEnd('\0'));
            Assert.Equal(FRAM_Blocks.FRAM_Block_1, rows.Single(r => r.FramID == FRAM_ID.Location_of_Manufacturing).FramBlock);
            Assert.Equal(FRAM_ID.END_FRAM, rows.Last().FramID);
            Assert.Equal(new byte[] { 0x3B }, rows.Last().ByteValue);
        }
    }
}
