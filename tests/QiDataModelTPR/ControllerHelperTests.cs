using System.Collections.Generic;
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
