/*
 * Covers two framework helpers: the reader of 2-byte samples in a binary waveform file, read from
 * a chosen sample index, and the fast/slow PME classification of response codes. The constructor
 * creates the static host only when no earlier test has.
 */
using System;
using System.IO;
using System.Linq;
using AppFrameWork;
using Xunit;

namespace Tests.AppFrameWork
{
    /// <summary>
    /// The "FWHost" collection keeps these tests from running in parallel with the other classes
    /// that read and set the same static host.
    /// </summary>
    [Collection("FWHost")]
    public class WaveformAndStatusTests
    {
        public WaveformAndStatusTests()
        {
            // The reader reports progress and status through the host.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
            }
        }

        [Fact]
        public void TwoByteSamplesAreReadFromTheRequestedIndex()
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".brivatra");
            using (var writer = new BinaryWriter(File.Create(fileName)))
            {
                // Header fields in file order, padded to the 100-byte header size, then eight
                // 2-byte samples 10, 20, ... 80.
                writer.Write((byte)100);
                writer.Write(1E6);
                writer.Write(8L);
                writer.Write((byte)0);
                writer.Write((byte)0);
                writer.Write(8E-6);
                writer.Write(32512);
                writer.Write(32767);
                writer.Write((byte)2);
                // Bytes written so far are 1 + 8 + 8 + 1 + 1 + 8 + 4 + 4 + 1 = 36, so 64 zero
                // bytes put the first sample at offset 100.
                writer.Write(new byte[100 - writer.BaseStream.Position]);
                for (short sample = 10; sample <= 80; sample += 10)
                {
                    writer.Write(sample);
                }
            }

            var signal = new BRIVATRAWfmFormat();
            signal.BRIVATRAWaveformFormat(fileName);
            signal.DataChunkBuffer = new double[8];
            // Reading 4 samples from index 2 skips 10 and 20 and fills the first four buffer slots
            // with 30 to 60.
            Assert.True(signal.ReadWaveform(2, 4));
            File.Delete(fileName);

            Assert.Equal(new double[] { 30, 40, 50, 60 }, signal.DataChunkBuffer.Take(4));
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(2, false)]
        [InlineData(3, true)]
        [InlineData(4, false)]
        [InlineData(5, false)]
        [InlineData(6, true)]
        [InlineData(7, true)]
        public void PmeStatusIsFastOrSlowButNotBoth(int responseCode, bool fast)
        {
            // Codes 1, 3, 6 and 7 are fast and 2, 4 and 5 slow; asserting both methods shows that
            // exactly one is true for each code.
            Assert.Equal(fast, responseCode.IsResponseCodeFoundHeaderFastPME());
            Assert.Equal(!fast, responseCode.IsResponseCodeFoundHeaderSlowPME());
        }
    }
}
