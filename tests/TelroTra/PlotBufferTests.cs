/*
 * Exercises FileBuffer and DataStream on temporary files: a display series drawn over both samples
 * already flushed to the file and samples still held in memory, and a saved trace whose byte count
 * is not a multiple of two. Each test deletes what it created in its finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppFrameWork;
using PelvoTec;
using PelvoTec.DataPoints;
using Xunit;

namespace Tests.TelroTra
{
    [Collection("FWHost")]
    public class PlotBufferTests
    {
        public PlotBufferTests()
        {
            // FWHost is process-wide, so it is only created when no earlier test class has made
            // it.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        [Fact]
        public void TraceFromItsStartShowsTheFileAndTheStagedSamples()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
            FileBuffer buffer = new FileBuffer(file, 0, 1000);
            try
            {
                // The second batch flushes the first 800 samples to the file; 100 stay staged.
                buffer.AddData(Enumerable.Range(0, 800).Select(i => (ushort)i).ToList(), 1);
                buffer.AddData(Enumerable.Range(800, 100).Select(i => (ushort)i).ToList(), 1);

                // The range 0 to EndTime at 50 points spans both parts: the first value 0 comes
                // from the file, and a value of 800 or more can only come from the staged second
                // batch.
                ShortDisplayChunk chunk = buffer.GetDisplaySeries(0, buffer.EndTime, 50);

                Assert.NotEmpty(chunk.DisplayDataChunk);
                Assert.Equal(0UL, chunk.DisplayDataChunk.First());
                Assert.True(chunk.DisplayDataChunk.Max() >= 800);
            }
            finally
            {
                buffer.Close();
                File.Delete(file);
            }
        }

        [Fact]
        public void SavedTraceWithAnOddByteCountReadsItsWholeSamples()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string saved = Path.Combine(dir, "saved.bin");
            // Five bytes: the little-endian samples 1 and 2, then a lone 7 that makes no whole
            // 16-bit sample and must be dropped.
            File.WriteAllBytes(saved, new byte[] { 1, 0, 2, 0, 7 });
            DataStream stream = new DataStream("live.bin", 0, 1000, 1000, 1000, dir);
            try
            {
                Assert.Equal(new List<ushort> { 1, 2 }, stream.ReadCompleteData(saved));
            }
            finally
            {
                stream.Close();
                // Recursive delete, so the folder goes even if it holds more than saved.bin.
                Directory.Delete(dir, true);
            }
        }
    }
}
