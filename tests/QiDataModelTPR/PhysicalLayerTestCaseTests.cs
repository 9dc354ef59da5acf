using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class PhysicalLayerTestCaseTests
    {
        public PhysicalLayerTestCaseTests()
        {
            // The validation helper sorts the capture and the results read the mode through the host.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        // A 128kHz power transfer phase followed by a 360kHz one with a CE packet: communication is
        // established, so the first sub-step passes (the load steps are not in the capture).
        [Theory]
        [InlineData(typeof(TD_1_10_1_MPP_PTX_ASK_DEMOD_CAP))]
        [InlineData(typeof(TD_1_10_1_MPP_PTX_ASK_DEMOD_ILOAD))]
        public void The360kHzPhaseAfterThe128kHzPhaseEstablishesCommunication(Type testClass)
        {
            QIvalidationhelper capture = new QIvalidationhelper(new List<iMsg>());
            capture.QIPhaseControl.Add(Phase(Phase_Type.PT128, 0, MsgType.Configuration, 0.10));
            capture.QIPhaseControl.Add(Phase(Phase_Type.PT360, 1, MsgType.Control_Error, 0.50));
            QITestResult result = new QITestResult("TD_1_10_1", 0);

            testClass.GetMethod("ValidateSubtest").Invoke(Activator.CreateInstance(testClass), new object[] { result, capture });

            Assert.Equal(TestResult.PASS, result.TestList[0].TestResult);
        }

        private static QIPhaseControl Phase(Phase_Type type, int index, MsgType packet, double start)
        {
            QIPhaseControl phase = new QIPhaseControl { PhaseType = type, index = index };
            phase.qIMsgs.Add(new QIMsg { msgType = packet, msgCategory = MsgCategory.ASK, dStartTime = start, dStopTime = start + 0.01, iMsgInd = index });
            return phase;
        }
    }
}
