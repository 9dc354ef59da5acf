/*
 * Builds a FRAM image by hand, writes it into the base-board bank of the loopback
 * TesterStandInServer, has SystemData load it through the link and checks the decoded fields. The
 * bank's first 1024 bytes are read beforehand and written back afterwards, so later tests see the
 * contents it had.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TelroTra;
using TesterStandIn;
using Tests.TesterLink;
using Xunit;

namespace Tests.TelroTra
{
    [Collection("TesterLink")]
    public class SystemDataTests
    {
        private readonly StandInFixture m_fixture;

        public SystemDataTests(StandInFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void DecodesTheBaseBoardFramImageBlockByBlock()
        {
            // Header 0A 0A + total length, then the system, manufacturing and calibration blocks,
            // each opened by 0A 0A + block id and closed by ';'; four ';' end the image.
            List<byte> image = new List<byte> { 0x0A, 0x0A, 0, 0, 0x0A, 0x0A, 0x00, 2, 0x34, 0x12 };
            // The IDN field is a fixed 50 bytes: the text, then zeros.
            byte[] idn = new byte[50];
            Encoding.UTF8.GetBytes("C3 TPR").CopyTo(idn, 0);
            image.AddRange(idn);
            image.AddRange(new byte[] { 5, 0, 1, 6, 0, 2, 7, 0, 3, 8, 0, 4, 0, 0, 9, 0, 0x3B });
            image.AddRange(new byte[] { 0x0A, 0x0A, 0x01, 3, 0xE8, 0x07, 2, 0x3B });
            image.AddRange(new byte[] { 0x0A, 0x0A, 0x02, 15, 6, 0xE9, 0x07, 14, 6, 0xEA, 0x07 });
            byte[] name = new byte[20];
            Encoding.UTF8.GetBytes("QA").CopyTo(name, 0);
            image.AddRange(name);
            image.AddRange(new byte[] { 0x3B, 0x3B, 0x3B, 0x3B });
            // The length word is patched in last, low byte first, once the full size is known: 10
            // + 50 + 17 + 8 + 11 + 20 + 4 = 120 bytes, so 120 and 0.
            image[2] = (byte)image.Count;
            image[3] = (byte)(image.Count >> 8);

            // Saved before the write so the finally block can put back what the bank held.
            byte[] saved = m_fixture.Server.ReadFram(FramBank.BaseBoard, 0, 1024);
            try
            {
                m_fixture.Server.WriteFram(FramBank.BaseBoard, 0, image.ToArray());
                SystemData data = new SystemData();

                Assert.True(data.LoadSysDataFromFRAM());
                Assert.Equal(2, data.FRAMRev);
                // The bytes 0x34, 0x12 after the system block's revision read little-endian as
                // 0x1234.
                Assert.Equal(0x1234, data.Systemdata.SysSerialNumber);
                Assert.Equal("C3 TPR", data.Systemdata.IDN);
                Assert.Equal(6, data.Systemdata.BaseBoard_SerialNumber);
                Assert.Equal(9, data.Systemdata.Usage);
                Assert.Equal(new DateTime(2024, 3, 1), data.Systemdata.Manufacturing_Date);
                // The bytes 15, 6, 0xE9, 0x07 give day 15, month 6 and the year 0x07E9 = 2025, low
                // byte first.
                Assert.Equal(new DateTime(2025, 6, 15), data.Systemdata.Calibration_Date);
                Assert.Equal(new DateTime(2026, 6, 14), data.Systemdata.Calibration_Due);
                Assert.Equal("QA", data.Systemdata.NAME);
            }
            finally
            {
                m_fixture.Server.WriteFram(FramBank.BaseBoard, 0, saved);
            }
        }
    }
}
