using System;
using System.Collections.Generic;
using CalibLibrary;
using CalibLibrary.Helper;
using CalibLibrary.SysData.Data;
using Xunit;

namespace Tests.AppFrameWork
{
    public class LicenceTests
    {
        /// <summary>
        /// A FRAM image of two blocks: system details (FRAM revision, licence word) and the
        /// temporary licence (end and last-run dates), laid out as SystemData_Mpp decodes them.
        /// </summary>
        static byte[] FramImage(int licenceWord, DateTime licenceEnd, DateTime lastRun)
        {
            var b = new List<byte> { 0x0A, 0x0A, 0, 0 };
            // System details: marker, block id 0, length, FRAM revision 7, serial, 50-byte IDN
            // (its first byte is the serial's last), six serial/revision pairs, licence, usage.
            b.AddRange(new byte[] { 0x0A, 0x0A, 0, 76, 0, 7, 1, 0 });
            b.AddRange(new byte[49]);
            b.AddRange(new byte[19]);
            b.AddRange(new[] { (byte)licenceWord, (byte)(licenceWord >> 8), (byte)0, (byte)0, (byte)0x3B });
            // Temporary licence: marker, block id 5, length, points, licence, start, end, last run.
            b.AddRange(new byte[] { 0x0A, 0x0A, 5, 16, 0, 1, 0, 0, 1, 1, 0xE8, 0x07 });
            b.AddRange(new[] { (byte)licenceEnd.Day, (byte)licenceEnd.Month, (byte)licenceEnd.Year, (byte)(licenceEnd.Year >> 8) });
            b.AddRange(new[] { (byte)lastRun.Day, (byte)lastRun.Month, (byte)lastRun.Year, (byte)(lastRun.Year >> 8), (byte)0x3B });
            b[2] = (byte)b.Count;
            b[3] = (byte)(b.Count >> 8);
            return b.ToArray();
        }

        [Fact]
        public void TemporaryLicenceExpiresAfterItsEndDate()
        {
            HelperModule.AppMode = AppType.MPP_TPR;
            var sysData = new SystemData_Mpp(HardwareBoard.VSB);
            sysData.LoadSysDataFromFRAM(FramImage(0x8003, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-2)));
            Assert.Equal(7, sysData.FRAMRev);

            var manager = new C3LicenseManager(sysData);
            ReturnStatus status = manager.ValidateLicense();
            manager.UpdateLatestLicData(ref sysData);

            Assert.False(status.IsSuccess);
            Assert.Contains("License Expired", status.Message);
            Assert.Equal(0x0003, sysData.Systemdata.License);
        }
    }
}
