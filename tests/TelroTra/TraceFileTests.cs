/*
 * Checks that DataStore traces load back from disk, with a Host made once in the C3:TPR mode and
 * shared with later tests. The first test puts a one-channel MPP calibration in place of the
 * MemBank, saves 500 samples on channel 0 as a trace, loads that trace into a second store and
 * then puts the MemBank back. The second test builds a PicoScope-style zip by hand, holding a
 * serialized DataStream and its raw sample file, and loads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using AppFrameWork;
using CalibLibrary;
using CalibLibrary.SysData.Data.BaseClass;
using PelvoTec;
using Xunit;

namespace Tests.TelroTra
{
    /// <summary>
    /// Shares the FWHost collection with the other classes that touch the process-wide Host.
    /// </summary>
    [Collection("FWHost")]
    public class TraceFileTests
    {
        public TraceFileTests()
        {
            // The Host is made only when no earlier test has set it, so a Host already made in
            // another mode is kept.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        // A saved trace carries each channel's DataStream with the MemBank calibration in it; a
        // calibration point whose value is of a type the program never puts there stops the load.
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void SavedTraceLoadsBackOnlyWithTheTypesATraceCarries(bool foreignValue, bool loads)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            ChannelCalibrationData calibration = new ChannelCalibrationData();
            calibration.AddCalData(new ChannelElement(100, 0.5, 1.0), 2500.0);
            if (foreignValue)
                calibration.CalData.Add(5000.0, new Version(1, 0));
            // The old MemBank is kept so the finally block can restore it for later tests.
            var memBank = FWAppObj.FWHost.RTDataManager.m_MemBank_MPP;
            FWAppObj.FWHost.RTDataManager.m_MemBank_MPP = new List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>>
            {
                new Dictionary<VSB_CalibrationChannels, ChannelCalibrationData> { { VSB_CalibrationChannels.None, calibration } }
            };
            DataStore saved = new DataStore();
            DataStore loaded = new DataStore();
            try
            {
                // Samples 0 to 499 as ushort values on channel 0.
                saved.AddRawData(0, Enumerable.Range(0, 500).Select(i => (ushort)i).ToList(), 0, 1);
                Assert.True(saved.SaveTrace(dir, "trace"));

                string error;
                bool packets;
                // SaveTrace named the file "trace", and the load reads it with the .grltrace
                // extension added.
                Assert.Equal(loads, loaded.LoadTrace(Path.Combine(dir, "trace.grltrace"), out error, out packets));
                Assert.Equal(loads, loaded.ChannelData.ContainsKey(0));
            }
            finally
            {
                FWAppObj.FWHost.RTDataManager.m_MemBank_MPP = memBank;
                saved.ClearAllData();
                loaded.ClearAllData();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void HighSampleTraceThatLoadsReportsSuccess()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string trace = Path.Combine(dir, "traceHighsampleCapture.grltrace");
            // The capture's channel 0 as the PicoScope save writes it: its DataStream and its samples.
            DataStream stream = new DataStream("0_PS_Ch_R0.bin", 11, 500000, 1000000, 50000, dir);
            stream.AddData(Enumerable.Range(0, 10).Select(i => (ushort)i).ToList(), 1);
            stream.Close();
            // The stream's state goes to 0_PS_S.bin through BinaryFormatter, and the zip holds it
            // beside the raw file the stream wrote.
            using (Stream file = new FileStream(Path.Combine(dir, "0_PS_S.bin"), FileMode.Create))
                new BinaryFormatter().Serialize(file, stream);
            using (ZipArchive zip = ZipFile.Open(trace, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(Path.Combine(dir, "0_PS_S.bin"), "0_PS_S.bin");
                zip.CreateEntryFromFile(stream.RawFileName, "0_PS_Ch_R0.bin");
            }
            DataStore store = new DataStore();
            try
            {
                string error;
                // The loader's error text is the assertion message, so a failure shows why the
                // load failed.
                Assert.True(store.LoadPicoScopeTraceFile(trace, out error), error);
                Assert.True(store.ChannelData.ContainsKey(0));
            }
            finally
            {
                store.ClearAllData();
                Directory.Delete(dir, true);
            }
        }
    }
}
