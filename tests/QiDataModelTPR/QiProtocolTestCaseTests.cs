using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataResultsModel;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class QiProtocolTestCaseTests
    {
        public QiProtocolTestCaseTests()
        {
            // The test cases and their helpers read the shared host state, made for the running host's mode.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        /// <summary>Executes and validates the case for a device of the given profile, as the engine does.</summary>
        private static QITestResult Run(iTestCase testCase, DutProfile profile)
        {
            DutProfile saved = QIHelper._dutProfile;
            try
            {
                QIHelper._dutProfile = profile;
                testCase.testCase = new TestCaseDetails();
                testCase.ExecuteTestcase();
                testCase.ValidateTest();
                return testCase.testCase.TestResultObject;
            }
            finally
            {
                QIHelper._dutProfile = saved;
            }
        }

        // A Base-profile device is marked not applicable by the execution, and the validation
        // keeps that verdict instead of turning it into another one.
        [Fact]
        public void ModulationTc2KeepsTheNotApplicableVerdict()
        {
            QITestResult result = Run(new global::QiDataModelTPR.QITestCasesV_1_3_2.TD_7_2_3_MP_TX_COM_MOD_TC2_Frequency_Modulation(), DutProfile.Base);

            Assert.Equal(TestResult.NA, result.TestResult);
        }

        // A device of a profile the case does not apply to is reported not applicable, not passed.
        [Theory]
        [InlineData(typeof(global::QiDataModelTPR.QITestCases.TD_5_3_4_3_Test_MP_TX_SYSCTRL_NEG_RMPOW_TC3))]
        [InlineData(typeof(global::QiDataModelTPR.QITestCasesV_1_3_2.TD_10_2_4_MP_TX_PREF_FOD_MP_TC4a))]
        public void DeviceOfAnotherProfileIsReportedNotApplicable(System.Type testCase)
        {
            QITestResult result = Run((iTestCase)System.Activator.CreateInstance(testCase), DutProfile.Base);

            Assert.Equal(TestResult.NA, result.TestResult);
            Assert.Equal("Test case is not Applicable to Base Power Profile BSUT's.", result.TestDesc);
        }
    }
}
