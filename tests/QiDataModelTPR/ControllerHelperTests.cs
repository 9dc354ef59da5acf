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
    }
}
