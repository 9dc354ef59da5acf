using System;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    public partial class QiTestCaseTests
    {
        // The tester's configuration packet in the ID/config phase, then the ADC packet in the RP
        // phase: the ADC packet is graded as sent right after the configuration packet.
        [Fact]
        public void Ill026FindsTheConfigurationPacketBeforeTheAdcPacket()
        {
            QIvalidationhelper capture = Capture(
                Phase(Phase_Type.Identification_And_Configuration_Phase,
                    Packet(MsgType.CFG_RP_CFG, 1.0, new QIMsgElement(MsgDecodedEnum.P_PTU_RESPONSE_COMMON_OpCode, 1, 1))),
                Phase(Phase_Type.RPP,
                    Packet(MsgType.ADC_Authentication, 1.1, new QIMsgElement(MsgDecodedEnum.P_PTU_RESPONSE_COMMON_OpCode, 2, 2))));
            Type testClass = typeof(iTestCase).Assembly.GetType("QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_026");
            iTestCase testCase = (iTestCase)Activator.CreateInstance(testClass);
            testCase.testCase = new TestCaseDetails();
            QITestResult result = new QITestResult("TD_8_2_18", 0);

            testClass.GetMethod("ValidateTest", new[] { typeof(QITestResult), typeof(QIvalidationhelper) }).Invoke(testCase, new object[] { result, capture });

            QITestResult adc = result.TestList.Find(t => t.TestName == "TD_8_2_18 : Verify ADC/auth packet");
            Assert.NotNull(adc);
            Assert.Equal(TestResult.PASS, adc.TestResult);
        }
    }
}
