/*
 * Wraps the V_2_2_1 class of the same name: the pre-checks and execution are passed to that inner
 * instance, while validation is done here. ExecuteTestcase gives the inner instance this wrapper's
 * testCase, ObjComm and helper list before running it. ValidateTest then checks the first helper's
 * messages and records two sub-results: the ID packet against the inner mancode, and the Power
 * Transfer Phase durations.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests;
using QiDataResultsModel;
using System;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_009 : TCExecutionAbstract
    {

        #region Test Case 

        /// <summary>
        /// Created with the wrapper, so PreExecutionCheck and PreValidationCheck reach it before
        /// ExecuteTestcase has handed over testCase, ObjComm or the helpers; it also supplies
        /// mancode for ValidateSubTest.
        /// </summary>
        V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_009 testInstance = new V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_009();

        #region Pre-Execution
        public override void PreExecutionCheck()
        {
            testInstance.PreExecutionCheck();
        }
        
        public override bool PreValidationCheck()
        {
            return testInstance.PreValidationCheck();

        }
        #endregion


        #region Execute

        public override bool ExecuteTestcase()
        {

            // These assignments must come before the inner ExecuteTestcase call, so it runs
            // against the same test case, communication object and helper list that ValidateTest
            // later reads.
            testInstance.testCase = testCase;
            testInstance.ObjComm = ObjComm;
 
            testInstance.qIvalidationhelpers = qIvalidationhelpers;

            return testInstance.ExecuteTestcase();
        }

        #endregion

        #region Post-Execution

        public override bool ValidateTest()
        {
            bool result = false;
            // Only the first helper is validated and any others are ignored. With none captured,
            // the result becomes INCONCLUSIVE and false is returned without calling
            // ValidateSubTest.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        #endregion

        #region SUb test validation

        public override bool ValidateSubTest(QITestResult qITest = null, QIvalidationhelper qIvalidationhelper = null)
        {

            bool testresult = false;
            try
            {
                uint username = testInstance.mancode;
                QITestResult testresultId = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 1);

 
                QITestResult testresult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify BSUT enters Power Transfer Phase", 2);


                // LastOrDefault picks the final Identification message, so with several captured
                // only the latest is checked; with none, it yields null and the ID sub-result
                // becomes INCONCLUSIVE.
                var qimsgsRxed = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Identification).LastOrDefault();

                if (qimsgsRxed != null) ObjComm.objhelper.VerifyManufacturerCode(testresultId, username, qimsgsRxed);
                else
                {
                    testresultId.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testresultId.UpdateTestDesc("Tester failed to send ID packet, Verify the setup and rerun");
                }
                // Added before the phase data is read, so the ID sub-result is kept even if a
                // later step throws.
                qITest.AddTest(testresultId);

                ObjComm.objhelper.GetRequiredPhaseEndData(qIvalidationhelper, out QIMsg CE, out QIMsg PT);

                ObjComm.objhelper.Validate_PT_Phase_Durations(testresult2, CE, PT, 5);

                qITest.AddTest(testresult2);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FieldDebug, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return testresult;
        }
        #endregion
        #endregion


        #region status message update

        /// <summary>
        /// The prompt asks for ACK when the Valmedex13 entry exists and is active, and for SE
        /// otherwise. The initial Acknowledgment value is always overwritten.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var Ackm = MsgType.Acknowledgment;

            // If Valmedex13 is missing, && short-circuits and isActive is never read on the
            // default out value.
            Ackm = AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex13, out Notals DisconnectValmedex)
                && DisconnectValmedex.isActive ? MsgType.ACK : MsgType.SE;
            // The prompt holds one element for the chosen packet type; its texts interpolate the
            // enum name, e.g. with SE the missing text reads "Tester yet to send SE data packet,
            // please adjust the coil!"
            StatusMessage statMessage = new StatusMessage(new System.Collections.Generic.List<StatusMessageElement>()
                {
                    new StatusMessageElement(Ackm)
                     {
                        strReceivedExpData = $"Tester sent {Ackm} data packet.",
                        strNotreceivedExpData = $"Tester yet to send {Ackm} data packet, please adjust the coil!"
                     },


                });
            return statMessage;
        }
        #endregion
    }
}
