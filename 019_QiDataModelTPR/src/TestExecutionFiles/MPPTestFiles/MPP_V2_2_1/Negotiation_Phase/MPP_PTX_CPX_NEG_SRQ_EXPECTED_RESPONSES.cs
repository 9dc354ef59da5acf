/*
 * Runs and validates the negotiation-phase SRQ response checks on the MPP 25W tester.
 * ExecuteTestcase starts the 25W test case, drives two user-interaction actions, waits for traffic
 * and stores the captured messages as one QIvalidationhelper, which ValidateTest hands to
 * ValidateSubTest. ValidateSubTest finds the negotiation phase holding the DMP version-selection
 * message. It checks the PTx's ACK or NAK to SRQ/pla with PLA_ID 0 and 2, to the control-error
 * method request and to a version-selection request with value 169. The PLA_ID 2 verdict depends
 * on whether the request came before or after the PLAP_2 coefficients response.
 */
using AppFrameWork;
using JSONMapperEngine;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Negotiation_Phase
{
    public class MPP_PTX_CPX_NEG_SRQ_EXPECTED_RESPONSES : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {


        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        /// <summary>
        /// Follows the same flow as the restricted-version test, but with no version payload and
        /// with a user action in place of the placement prompt; the service is stopped even for an
        /// unselected test, and the return is always false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil = CoilType.SPC03W;
                //Send a dummy coil valid Action
                ObjComm.startTestCase_MPP_25W(12, coil, MPP_TestCase_Phase_25W.MPP_PTX_CPX_NEG_WITH_RESTRICTED_BLOCK);
                ObjComm.Pol_UserInteractions(TestAction.ACTION_2, CoilType.PMA_PRU);


                ObjComm.Pol_UserInteractions(TestAction.ACTION_1, coil);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);


                // One helper tagged STEST_1 holds all captured messages; ValidateTest reads only
                // the first helper.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.STEST_1, coil));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bRetVal;
        }

        /// <summary>
        /// With no helper the result becomes INCOMPLETE with a rerun hint; otherwise the TestResult
        /// that ValidateSubTest left on the result object is written back. The return is always
        /// false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers.ElementAt(0));

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages. Verify setup and rerun.");
            }

            return bRetVal;
        }


        //check expected SRQ values in negotiation phase

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // All five results are built with the TEST_1 identifier, and the finally block always
            // adds them, including when the phase is missing or an exception is logged.
            QITestResult t1_SRQPla = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/pla[PLA_ID = 0 (Baseline PLA Format)]", TEST_1);
            QITestResult t2_SRQ_XceId2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/pla[PLA_ID = PLA_2] only AFTER receiving PLAP_2(PLA2 PRx coefficients)", TEST_1);
            QITestResult t3_SRQ_Method = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/xceMethod[Control Error Calculation Method = 0(Uncompensated)]", TEST_1);
            QITestResult t4_SRQ_Xce_Id2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/pla[PLA_ID = PLA_2] BEFORE receiving PLAP_2(PLA2 PRx coefficients)", TEST_1);
            QITestResult t5_SRQ_PLA_Gain = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/xceGain response", TEST_1);

            try
            {

                // Searches the captured control data for the negotiation phase holding an
                // SRQ_DMP_Version_Selection message; every later check reads only this phase's
                // messages.
                QIPhaseControl Re_360NegoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.SRQ_DMP_Version_Selection, 0);

                if (Re_360NegoPhase == null)
                {
                    ObjComm.obj_MPPhelper.UpdateSameTestResultsDescWithOutMapping(new List<QITestResult> { t1_SRQPla, t2_SRQ_XceId2, t3_SRQ_Method, t4_SRQ_Xce_Id2, t5_SRQ_PLA_Gain },TestResult.INCOMPLETE, "Negotiation phase not found.Verify setup and rerun");
                    // Returning from inside try still runs finally, so the five INCOMPLETE results
                    // are added before false is returned.
                    return false;
                }
               

                // SRQ/pla with PLA_ID 0 must be ACKed somewhere in the phase, with no ordering
                // rule attached.
                ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(t1_SRQPla, Re_360NegoPhase.qIMsgs, MsgType.FW2, MsgDecodedEnum._25W_SRQ_PLA, 0, MsgType.SRQ_Control_ACK, true, true, "", "");
                
                //Check PLAP_2(PLA2 PRx coefficients)
                QIMsg PtxPLA_2Parameters_Req = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Re_360NegoPhase.qIMsgs, MsgType.PTxPLA_2Parameters, MsgDecodedEnum.OTHERMSG, 13);

                QIMsg PLAP_2_message = null;

                // The coefficients response is looked up only when the request exists, so a
                // missing request leaves PLAP_2_message null.
                if (PtxPLA_2Parameters_Req != null)
                      PLAP_2_message = ObjComm.obj_MPPhelper.GetQImessageResponse(Re_360NegoPhase.qIMsgs, PtxPLA_2Parameters_Req, MsgDecodedEnum._25W_PLU_PLA2_PRx_Coefficient);

                //If Ptx PLa 2 request message is null then return not found
                if (PtxPLA_2Parameters_Req == null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(t2_SRQ_XceId2, TestResult.INCOMPLETE, "Get Request[ PTxPLA_2Parameters] not found.Verify setup and rerun");
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(t4_SRQ_Xce_Id2, TestResult.INCOMPLETE, "Get Request[ PTxPLA_2Parameters] not found.Verify setup and rerun");
                }

                // This block also runs after a missing request, since PLAP_2_message is then null,
                // so t2 and t4 get a second INCOMPLETE update carrying the coefficients text.
                if (PLAP_2_message == null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(t2_SRQ_XceId2, TestResult.INCOMPLETE, "PLAP_2(PLA2 PRx coefficients) not found.Verify setup and rerun");
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(t4_SRQ_Xce_Id2, TestResult.INCOMPLETE, "PLAP_2(PLA2 PRx coefficients) not found.Verify setup and rerun");
                }
                else
                {   //PLAP_2(PLA2 PRx coefficients) found. SRQ/pla = PLA_2 after it expects ACK, before it expects NAK
                    // The phase messages are split by iMsgInd around the PLAP_2 response:
                    // re_isrqPl2messages holds those selected with GreaterthanTo (later) and
                    // re_isrqPl2Ackmessages those selected with LessthanTo (earlier).
                    List<QIMsg> re_isrqPl2messages = new List<QIMsg>();
                    List<QIMsg> re_isrqPl2Ackmessages = new List<QIMsg>();

                    //split the messages into those after and those before PLAP_2
                    re_isrqPl2messages = ObjComm.obj_MPPhelper.getAllQimsgWithImssgIndex(Re_360NegoPhase.qIMsgs, PLAP_2_message.iMsgInd, ComparisonType.GreaterthanTo);
                    re_isrqPl2Ackmessages = ObjComm.obj_MPPhelper.getAllQimsgWithImssgIndex(Re_360NegoPhase.qIMsgs, PLAP_2_message.iMsgInd, ComparisonType.LessthanTo);


                    //SRQ/pla = PLA_2 sent after PLAP_2(PLA2 PRx coefficients) shall be ACKed
                    ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(t2_SRQ_XceId2, re_isrqPl2messages, MsgType.FW2, MsgDecodedEnum._25W_SRQ_PLA, 2, MsgType.SRQ_Control_ACK, true, true, "", "");

                    //SRQ/pla = PLA_2 sent before PLAP_2(PLA2 PRx coefficients) shall be NAKed
                    ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(t4_SRQ_Xce_Id2, re_isrqPl2Ackmessages, MsgType.FW2, MsgDecodedEnum._25W_SRQ_PLA, 2, MsgType.SRQ_Control_NAK, true, true, "", "");


                }

                // Control error calculation method 0 must be ACKed within the phase.
                ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(t3_SRQ_Method, Re_360NegoPhase.qIMsgs, MsgType.FW2, MsgDecodedEnum._25W_PTx_PCS_Control_Error_Calc_Method, 0, MsgType.SRQ_Control_ACK, true, true, "", "");

                // A version-selection request with value 169 must be ACKed; this is the check
                // reported under the SRQ/xceGain description.
                ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(t5_SRQ_PLA_Gain, Re_360NegoPhase.qIMsgs, MsgType.FW2, MsgDecodedEnum._25W_SRQ_VERSION_SELECTION, 169, MsgType.SRQ_Control_ACK, true, true, "", "");


            }
            catch (Exception err)
            {
                // Only the exception message is logged, without the stack trace, and the remaining
                // checks are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + err.Message);
            }
            finally
            {
                testobj.AddTest(new List<QITestResult> { t1_SRQPla, t2_SRQ_XceId2, t3_SRQ_Method, t4_SRQ_Xce_Id2, t5_SRQ_PLA_Gain }, true);
            }

            return false;
        }
    }
}
