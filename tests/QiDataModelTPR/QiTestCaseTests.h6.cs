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
    }
}
