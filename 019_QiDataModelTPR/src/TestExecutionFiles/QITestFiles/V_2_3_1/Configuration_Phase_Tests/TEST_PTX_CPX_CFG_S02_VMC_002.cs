/*
 * Runs a configuration-phase test through a same-named V_2_2_1 test object, which does the
 * pre-execution check, the pre-validation check and the execution. Before execution, the wrapper
 * copies its testCase, ObjComm and qIvalidationhelpers onto that object. ValidateTest then checks
 * the first captured helper here: the manufacturer code in the most recent ID packet, then the
 * Power Transfer Phase durations. Each check becomes a numbered sub-result under TestResultObject.
 * AddStatusMsgs picks the prompt's packet type from the VALMEDEX_13 entry.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_002 : TCExecutionAbstract
    {

        /// <summary>
        /// One inner instance lives as long as this wrapper. Its mancode supplies the expected code
        /// that ValidateSubTest compares against.
        /// </summary>
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_002 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_002();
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
            // The inner object runs with whatever these fields hold at call time. Assigning them
            // after the call would leave it working with the values it had before.
            testInstance.testCase = testCase;
            testInstance.ObjComm = ObjComm;
            testInstance.qIvalidationhelpers = qIvalidationhelpers;
            return testInstance.ExecuteTestcase();
        }

        public override bool ValidateTest()
        {
            bool returnType = false;
            // A zero count means nothing was captured. In that case the test is marked INCOMPLETE
            // with a re-run hint, and ValidateSubTest is never called.
            if (qIvalidationhelpers.Count > 0)
            {
                returnType = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result held in TestResultObject after ValidateSubTest has
                // attached its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            
            return returnType;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool duplicateRxTest = false;
            try
            {
                uint expectedManCode = testInstance.mancode;
                QITestResult idMsgTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 1);
                QITestResult verifyPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify BSUT enters Power Transfer Phase", 2);

                // The newest ID packet wins. If two were captured, the earlier one is ignored. If
                // none were captured, LastOrDefault gives null, which leads to the INCOMPLETE
                // branch.
                QIMsg idData = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.CheckForIDDatapck_01_ID_msg).LastOrDefault();
                if (idData != null)
                    ObjComm.objhelper.VerifyManufacturerCode(idMsgTest, expectedManCode, idData);
                else
                {
                    idMsgTest.UpdateTestResult(TestResult.INCOMPLETE);
                    idMsgTest.UpdateTestDesc("Tester failed to send ID packet, Verify the setup and rerun", -1);
                }
                // The ID step is attached in both branches, so the report lists it either as a
                // verified step or as INCOMPLETE.
                qITest.AddTest(idMsgTest, true);
                QIMsg chargeEndData;
                QIMsg pma_cmd_end;
                // Both messages come back through out parameters and go straight into the duration
                // check with the fixed value 5d.
                ObjComm.objhelper.GetRequiredPhaseEndData(qIvalidationhelper, out chargeEndData, out pma_cmd_end);
                ObjComm.objhelper.Validate_PT_Phase_Durations(verifyPhase, chargeEndData, pma_cmd_end, 5d);
                qITest.AddTest(verifyPhase, true);



            }
            catch (Exception ex)
            {
                // Logging here replaces rethrowing. Steps attached before the exception remain
                // part of qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return (duplicateRxTest);
        }


        public StatusMessage AddStatusMsgs()
        {
            MsgType epcMsg = new MsgType();
            // An active VALMEDEX_13 entry selects the control packet. A missing or inactive entry
            // falls back to the capability packet.
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.VALMEDEX_13, out Notals valmedex) && valmedex.isActive == true)
            { epcMsg = MsgType.ExtendedPowerControl_05_EPC_msg; }
            else { epcMsg = MsgType.ExtendedPowerCapability_50_EPP_msg; }

            List<StatusMessageElement> listStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement statusMsg = new StatusMessageElement(epcMsg, false, 1, MsgDecodedEnum.STO_EPT_2298);
            // The chosen message type name goes into both prompts, so the text follows the
            // VALMEDEX_13 choice.
            statusMsg.strReceivedExpData = string.Format("Tester sent {0} data packet.", epcMsg);
            statusMsg.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", epcMsg);
            listStatusMsgs.Add(statusMsg);

            StatusMessage IDstatusMsg = new StatusMessage(listStatusMsgs, 1);
            return IDstatusMsg;
        }

    }
}
