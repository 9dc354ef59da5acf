/*
 * Wraps the V_2_2_1 version of the same test case, delegating pre-checks and execution to a held
 * instance after copying this object's context into it. Validation is done here on the first
 * captured helper and adds two sub-results. The first compares the delegate's mancode with the
 * last Identification message. The second checks power transfer phase durations using ping and
 * configuration end messages. AddStatusMsgs builds the single prompt the tester waits for during
 * configuration.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_015 : TCExecutionAbstract
    {
        /// <summary>
        /// One delegate instance is kept for the object's lifetime, and its mancode field is read
        /// later in ValidateSubTest.
        /// </summary>
        private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_015 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_015();

        public override void PreExecutionCheck()
        {
            testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            return testInstance.PreValidationCheck();
        }

        public override bool ExecuteTestcase()
        {
            // Copy the shared context before delegating so the delegate executes against this
            // test's case, communication object and captured helpers.
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            return testInstance.ExecuteTestcase();
        }


        public override bool ValidateTest()
        {
            bool isresult = false;
            // Only the first helper is validated; an empty list means nothing was captured, so the
            // result becomes NOT_VERIFIABLE and false is returned.
            if (qIvalidationhelpers.Count > 0)
            {
                isresult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_VERIFIABLE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return isresult;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isValidate = false;

            try
            {
                uint mancode = testInstance.mancode;

                //1.VERIFCATION OF MFR CODE FROM BASE 
                QITestResult qITemp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", (int)PHASEENUM.CONFIGURATION);
                QITestResult qITemp2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify BSUT enters Power Transfer Phase", (int)PHASEENUM.POWER_TRANSFER_PHASE);
                // LastOrDefault picks the most recent Identification message when several were
                // captured, and yields null when there is none.
                QIMsg receivedMsg = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Identification).LastOrDefault();

                if (receivedMsg != null)
                {
                    ObjComm.objhelper.VerifyManufacturerCode(qITemp, mancode, receivedMsg);
                }
                else
                {
                    qITemp.UpdateTestResult(TestResult.NOT_VERIFIABLE);
                    qITemp.UpdateTestDesc("Tester failed to send ID packet, " + "Verify the setup and rerun", -1);
                }
                qITest.AddTest(qITemp);

                //2.VERIFCATION OF Power Transfer Phase DURATIONS FROM BASE 
                ObjComm.objhelper.GetRequiredPhaseEndData(qIvalidationhelper, out QIMsg pingMsg, out QIMsg configMsg);
                ObjComm.objhelper.Validate_PT_Phase_Durations(qITemp2, pingMsg, configMsg);
                qITest.AddTest(qITemp2);
            }
            catch(Exception e)
            {
                // Exceptions are logged and swallowed, so any sub-results added to qITest before
                // the failure remain there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + "--> ValidateTest()" + e);
            }

            return isValidate;
        }

        public StatusMessage AddStatusMsgs()
        {
            MsgType msgtype = MsgType.Unknown;
            Notals hreshold;

            // FOD is the awaited packet only when the FINETune valmedex exists and is active;
            // otherwise the prompt waits for EPT.
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.FINETune, out hreshold)
                && hreshold.isActive)
                msgtype = MsgType.FOD_Status;
            else
                msgtype = MsgType.End_Power_Transfer;

            List<StatusMessageElement> small = new List<StatusMessageElement>();
            // A single element expecting one message of msgtype; for example, with FINETune active
            // the received text formats as "Tester sent FOD_Status data packet."
            StatusMessageElement m9 = new StatusMessageElement(msgtype, false, 1, MsgDecodedEnum.NACK);
            m9.strReceivedExpData = string.Format("Tester sent {0} data packet.", msgtype);
            m9.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", msgtype);
            small.Add(m9);
            // The prompt is tagged with the configuration phase even when it waits for
            // End_Power_Transfer.
            return new StatusMessage(small, (int)PHASEENUM.CONFIGURATION);
        }
    }
}
