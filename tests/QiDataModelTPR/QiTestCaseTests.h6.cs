using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    public partial class QiTestCaseTests
    {
        /// <summary>
        /// The test case of the given class under QiDataModelTPR, with the given private fields
        /// set as its execution leaves them.
        /// </summary>
        private static T CfgS02Case<T>(string className, params (string name, object value)[] fields)
        {
            Type testClass = typeof(QI_TesterCommCfg).Assembly.GetType("QiDataModelTPR." + className, true);
            T testCase = (T)Activator.CreateInstance(testClass);
            foreach ((string name, object value) in fields)
                testClass.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(testCase, value);
            return testCase;
        }

        // The tester sends the proprietary packet during configuration and the transmitter stops
        // 10 ms after it, before any negotiation: the packet and T_terminate are both graded.
        [Fact]
        public void CfgS02Ill033GradesThePacketSentDuringConfiguration()
        {
            iTestCase testCase = CfgS02Case<iTestCase>("QITestCasesV_1_3_2.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_033");
            testCase.testCase = new TestCaseDetails();
            testCase.qIvalidationhelpers.Add(Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase,
                    Packet(MsgType.Identification, 0.1), Packet(MsgType.Configuration, 0.2), Packet(MsgType.QI_REQUEST_PROP, 0.3)),
                Phase(Phase_Type.NotSet, Packet(MsgType.QI_INVALID_PACKET, 0.32))));

            testCase.ValidateTest();

            List<QITestResult> steps = testCase.testCase.TestResultObject.TestList;
            Assert.Equal(TestResult.PASS, steps.Find(t => t.TestName == "TD_8_2_2 : Verify Proprietary/5 packet")?.TestResult);
            Assert.Equal(TestResult.PASS, steps.Find(t => t.TestName == "TD_8_2_2 : Measure T_terminate")?.TestResult);
        }

        // The tester's identification packet carries manufacturer code 0x1111 while 0x2222 was
        // sent in the payload: the manufacturer code step fails.
        [Theory]
        [InlineData("TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_001")]
        [InlineData("TestExecutionFiles.QITestFiles.V_2_0_0.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_001")]
        public void CfgS02Vmc001FailsAnotherManufacturerCode(string className)
        {
            TCExecutionAbstract testCase = CfgS02Case<TCExecutionAbstract>(className, ("mancode", 0x2222u));
            testCase.testCase = new TestCaseDetails { m_TestDetailsfromSpecVersion = new TestChangeData("TD_8_2_5", "", "", "") };
            QITestResult result = new QITestResult("TD_8_2_5", 0);

            testCase.ValidateSubTest(result, Capture(Phase(Phase_Type.Identification_And_Configuration_Phase,
                Packet(MsgType.Digital_Ping, 0.1), Packet(MsgType.Configurationdata, 0.2), Packet(MsgType.Configuration, 0.2),
                Packet(MsgType.Identification, 0.3, new QIMsgElement(MsgDecodedEnum.Manufacturer_Code, 0x1111, 0x1111)))));

            Assert.Equal(TestResult.FAIL, result.TestList.Find(t => t.TestName == "TD_8_2_5 : Verify Manufacturer code")?.TestResult);
        }

        // The identification response carries manufacturer code 0x1111 while 0x2222 was sent in
        // the payload: the manufacturer code step fails.
        [Fact]
        public void CfgS02Vmc004FailsAnotherManufacturerCode()
        {
            iTestCase testCase = CfgS02Case<iTestCase>("QITestCasesV_1_3_2.TD_8_2_5_TEST_PTX_CPX_CFG_S02_VMC_004",
                ("mancode", 0x2222u), ("MajorMinor", new List<byte> { 0x12 }));
            testCase.testCase = new TestCaseDetails();
            testCase.qIvalidationhelpers.Add(Capture(Phase(Phase_Type.TPRDApproachPhase,
                Packet(MsgType.TPRDiscoveryReq, 0.1), Packet(MsgType.TPRD_Config, 0.2),
                Packet(MsgType.TPRDQueryResponse, 0.3, new QIMsgElement(MsgDecodedEnum.Manufacturer_Code, 0x1111, 0x1111)))));

            testCase.ValidateTest();

            Assert.Equal(TestResult.FAIL, testCase.testCase.TestResultObject.TestList.Find(t => t.TestName == "TD_8_2_5 : Verify Manufacturer code")?.TestResult);
        }
    }
}
