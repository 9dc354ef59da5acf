using System;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    public partial class QiTestCaseTests
    {
        private static QITestResult CfgIllValidate(string className, QIvalidationhelper capture)
        {
            Type testClass = typeof(QI_TesterCommCfg).Assembly.GetType(className);
            QITestResult result = new QITestResult("CFG_S05_ILL", 0);
            object testCase = Activator.CreateInstance(testClass);
            if (testCase is TCExecutionAbstract execution)
            {
                execution.testCase = new TestCaseDetails { m_TestDetailsfromSpecVersion = new TestChangeData("CFG_S05_ILL", "", "", "") };
                execution.ValidateSubTest(result, capture);
            }
            else
            {
                ((iTestCase)testCase).testCase = new TestCaseDetails();
                testClass.GetMethod("ValidateTest", new[] { typeof(QITestResult), typeof(QIvalidationhelper) }).Invoke(testCase, new object[] { result, capture });
            }
            return result;
        }

        // The tester's WPID/hi packet comes right after the configuration packet but carries the
        // wrong data: the packet check keeps its MANUAL verdict instead of passing.
        [Fact]
        public void CfgIll006KeepsTheVerdictOfAWrongWpidPacket()
        {
            QIMsg cfg = Packet(MsgType.CFG_IEC, 0.1, new QIMsgElement(MsgDecodedEnum.PTmr, 0, 0));
            QIMsg wpid = Packet(MsgType.WPID_HI_IEC, 0.2, new QIMsgElement(MsgDecodedEnum.PTmr, 1, 1),
                new QIMsgElement(MsgDecodedEnum.Byte_0, 0x111111, 0x111111), new QIMsgElement(MsgDecodedEnum.Byte_1, 21446, 21446));
            cfg.iMsgInd = 0; wpid.iMsgInd = 1;

            QITestResult result = CfgIllValidate("QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S05_ILL_006",
                Capture(Phase(Phase_Type.Identification_And_Configuration_Phase, cfg), Phase(Phase_Type.Authentication_Phase, wpid)));

            QITestResult packet = result.TestList.Find(t => t.TestName == "CFG_S05_ILL : Verify WPID/hi packet");
            Assert.NotNull(packet);
            Assert.Equal(TestResult.MANUAL, packet.TestResult);
        }

        // The WPID/hi packet carries the right data but another packet comes between it and the
        // configuration packet: the packet check is MANUAL, not passed.
        [Fact]
        public void CfgIll006DoesNotPassAWpidPacketNotRightAfterTheConfiguration()
        {
            QIMsg cfg = Packet(MsgType.CFG_IEC, 0.1, new QIMsgElement(MsgDecodedEnum.PTmr, 0, 0));
            QIMsg other = Packet(MsgType.Signal_Strength, 0.15, new QIMsgElement(MsgDecodedEnum.PTmr, 1, 1));
            QIMsg wpid = Packet(MsgType.WPID_HI_IEC, 0.2, new QIMsgElement(MsgDecodedEnum.PTmr, 2, 2),
                new QIMsgElement(MsgDecodedEnum.Byte_0, 2330273, 2330273), new QIMsgElement(MsgDecodedEnum.Byte_1, 21446, 21446));
            cfg.iMsgInd = 0; other.iMsgInd = 1; wpid.iMsgInd = 2;

            QITestResult result = CfgIllValidate("QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S05_ILL_006",
                Capture(Phase(Phase_Type.Identification_And_Configuration_Phase, cfg), Phase(Phase_Type.Authentication_Phase, other, wpid)));

            QITestResult packet = result.TestList.Find(t => t.TestName == "CFG_S05_ILL : Verify WPID/hi packet");
            Assert.NotNull(packet);
            Assert.Equal(TestResult.MANUAL, packet.TestResult);
        }

        // The RP/4 packet has the right mode but another packet comes between it and the
        // configuration packet: the packet check is failed as a setup fault, not passed.
        [Fact]
        public void CfgIll025FailsAnRpPacketNotRightAfterTheConfiguration()
        {
            QIMsg cfg = Packet(MsgType.Configuration, 0.1, new QIMsgElement(MsgDecodedEnum.Reserved, 0, 0));
            QIMsg other = Packet(MsgType.Signal_Strength, 0.15, new QIMsgElement(MsgDecodedEnum.Reserved, 1, 1));
            QIMsg rp = Packet(MsgType.Illegal, 0.2, new QIMsgElement(MsgDecodedEnum.QIdecodedEnum_Mode, 4, 4), new QIMsgElement(MsgDecodedEnum.Mode, 4, 4));
            cfg.iMsgInd = 0; other.iMsgInd = 1; rp.iMsgInd = 2;

            QITestResult result = CfgIllValidate("QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_025",
                Capture(Phase(Phase_Type.RelaxPhase, cfg), Phase(Phase_Type.Power_transfer_Phase, other, rp)));

            QITestResult packet = result.TestList.Find(t => t.TestName == "TD_8_2_18 : Verify RP/4 packet");
            Assert.NotNull(packet);
            Assert.Equal(TestResult.FailedPing, packet.TestResult);
        }
    }
}
