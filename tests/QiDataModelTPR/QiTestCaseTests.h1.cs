using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    public partial class QiTestCaseTests
    {
        // The power transfer phase ends 60 s after the regulation command and no voltage sample
        // exceeds the limit: the load voltage step stays an equipment error, not a pass.
        [Fact]
        public void PdxMaxKeepsTheEarlyDetachVerdict()
        {
            QIMsg[] packets = new QIMsg[70];
            for (int i = 0; i < packets.Length; i++)
                packets[i] = Packet(MsgType.Signal_Strength, 1 + i);
            QIvalidationhelper capture = Capture(Phase(Phase_Type.Power_transfer_Phase, packets));
            capture.FWassersionMsgs.Add(new AssersionMsg { msgCategory = MsgCategory.FW_Assertion, phaseType = Phase_Type.Power_transfer_Phase, eloadMode = EloadMode.Step1TO1ohms, EloadValue = 8.7, dStartTime = 5 });
            capture.FWassersionMsgs.Add(new AssersionMsg { msgType = MsgType.Control_Error, dStartTime = 10 });
            TCExecutionAbstract testCase = (TCExecutionAbstract)Activator.CreateInstance(typeof(QI_TesterCommCfg).Assembly.GetType(
                "QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests.TEST_PTX_PDX_EP5_MAX_001"));
            testCase.testCase = new TestCaseDetails { m_TestDetailsfromSpecVersion = new TestChangeData("EP5_MAX", "", "", "") };
            QITestResult result = new QITestResult("EP5_MAX", 0);

            testCase.ValidateSubTest(result, capture);

            QITestResult loadVoltage = result.TestList.Find(t => t.TestName == "EP5_MAX : Monitor Load Voltage");
            Assert.NotNull(loadVoltage);
            Assert.Equal(TestResult.EquipmentError, loadVoltage.TestResult);
        }
    }
}
