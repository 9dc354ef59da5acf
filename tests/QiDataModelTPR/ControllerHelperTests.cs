using System.Collections.Generic;
using System.IO;
using AppFrameWork;
using QiDataModelTPR;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class ControllerHelperTests
    {
        public ControllerHelperTests()
        {
            // The helpers read the host's folders and mode.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        // A signal file word holds the on count (high 16 bits) and the period count (low 16 bits)
        // of the tester's 5 ns clock: the CSV shows the same times as the stored period times.
        [Fact]
        public void SignalFileCsvUsesTheSameCountTimeAsTheStoredPeriods()
        {
            Directory.CreateDirectory(FWAppObj.FWHost.AppDataFolder + "SignalFiles");
            File.WriteAllText(FWAppObj.FWHost.AppDataFolder + @"SignalFiles\SignalFile.txt", "00320064\n");

            List<QiDataResultsModel.UIModels.ADCTimePeriods> periods = ControllerHelperTPR.GetControllerHelper("C3:TPR").decodeADCtimeperiod();

            Assert.Equal(250.0, periods[0].dONtime_ns);
            string[] rows = File.ReadAllLines(FWAppObj.FWHost.AppDataFolder + @"SignalFiles\SignalFile.csv");
            Assert.Equal("250,250,500,2000,50", rows[1]);
        }

        // The horizontal FSK eye search finds the threshold crossing at each bit's stop in sample
        // indices, a quarter bit before the stop up to 20 samples after it.
        [Fact]
        public void FskEyeStopCrossingIsSearchedAroundTheBitStopIndex()
        {
            var samples = new double[1700];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = ((i >= 612 && i < 1124) || i >= 1636) ? 2800 : 2700;
            var lane = new QISignalLane();
            lane.m_Signal = new CsvWfmFormat();
            lane.m_Signal.DataChunkBuffer = samples;
            lane.m_Signal.SampleRate = 5e-9;
            lane.m_EdgeArray.Add(new EdgeData(100, EdgeType.RISING));
            lane.m_EdgeArray.Add(new EdgeData(612, EdgeType.RISING));
            lane.m_EdgeArray.Add(new EdgeData(1124, EdgeType.FALLING));
            lane.m_EdgeArray.Add(new EdgeData(1636, EdgeType.RISING));
            var eye = new EyeSignalData(lane, false);

            eye.Get_SLeft_SRight_FSK(2750, out List<double> s1, out List<double> s2);

            Assert.Equal(new List<double> { 612, 1124 }, s1);
            Assert.Equal(new List<double> { 1124, 1636 }, s2);
        }
    }
}
