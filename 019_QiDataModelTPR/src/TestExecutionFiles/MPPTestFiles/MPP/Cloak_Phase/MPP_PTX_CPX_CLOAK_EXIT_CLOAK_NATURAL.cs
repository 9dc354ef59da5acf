/*
 * Runs the natural cloak-exit test and then checks the recorded MPP traffic step by step.
 * ExecuteTestcase opens the service and starts the MPP sequence when the test is selected. It runs
 * the pre-packet and motion-removal interactions, waits for valid messages and stores them in one
 * validation helper. ValidateSubTest walks the phases in order: a power-transfer phase, a cloak
 * phase opened by an end-power-transfer packet, the following cloak cycles, the cloak exit and the
 * return to power transfer. Each missing step records an Invalid or FAIL item and stops the later
 * checks.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    public class MPP_PTX_CPX_CLOAK_EXIT_CLOAK_NATURAL : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            // Start_Service is called before the selection check and Stop_Service runs afterwards
            // on both paths, so only a selected test leaves data for validation.
            this.ObjComm.Start_Service(this.testCase.TestId, null, false, (int)MPP_Helper.ENUMAPPWindowsPOP_tbl.Default_MPP_Setup);

            //execute the selected test case

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil = (CoilType)MultiPP_TBase.gsCoil;

                this.ObjComm.startTestCase_MPP(2, coil, MPP_TestCase_Phase.Extd_Id_Neg, true, true, null, 0, 0, false, true);

                // execute pre packet configuration 
                this.ObjComm.Pol_UserInteractions(TestAction.TPR_Pre_Packet_Configuration, CoilType.NTCoil);

                //Get the User Interactions
                this.ObjComm.Pol_UserInteractions(TestAction.PRU_Motion_Removal, coil, true, true);

                this.ObjComm.waitforvalidMsgs();

                // One helper holding all captured messages is stored as Subtest_01; ValidateTest
                // reads only the first entry.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_01, coil));
            }
            this.ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;

            // With no captured data, nothing is validated and no result items are added.
            if (this.qIvalidationhelpers.Count > 0)
                this.ValidateSubTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            try
            {
                // Seven result items are prepared up front, numbered by their second argument, but
                // only those reached by the chain below are added to testobj.
                QITestResult qiRes_PTphase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult qiRes_Cloak = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx EOP packet with Cloak: Insufficient power", 2);
                QITestResult qiRes_5cloak = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify 5 CLoak Ping-tcloak cycle", 3);
                QITestResult qiRes_cloakExit = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Cloak exit", 4);
                QITestResult qiRes_Report_response = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify GET[PT XID] & its response", 5);
                QITestResult qiRes_PTphase_PwrON = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Power transfer phase after cloak exit", 6);
                QITestResult qiRes_PwrOFF = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Power signal is not removed", 6);


                //find PT phase before 
                QIPhaseControl mpp_PtPhase = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PhaseExitLoad, 0, 0, (MsgType)QiDataModelPTX.MSGMap.PTx.ReportPacket);

                // The anchor is an exit-load phase containing a PTx report packet, searched from
                // index 0; without it only the power-transfer item is recorded as Invalid.
                if (mpp_PtPhase != null)
                {
                    // The cloak phase is searched from the power-transfer phase's index onward, so
                    // a cloak phase that comes earlier in the capture is not used.
                    QIPhaseControl qIPhase_Cloak = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PhaseMPPCloakPTx, mpp_PtPhase.index, 0, MsgType.ENDPOWERTRANSFERPacket);
                    if (qIPhase_Cloak != null)
                    {

                        // Only an end-power-transfer packet sent by the tester counts; a matching
                        // packet from the other side is ignored.
                        QIMsg qIMsgs = qIPhase_Cloak.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.ENDPOWERTRANSFERPacket && x.IsTesterMsg);
                        if (qIMsgs != null)
                        {
                            QIMsgElement qIMsgElement = qIMsgs.iMsgElements.GetMsgElement(QiDataModelPTX.MSGMap.PTx.EPT);

                            if (qIMsgElement != null)
                            {
                                // The EPT reason must equal Insufficient_Power; any other reason
                                // makes the cloak item Invalid rather than FAIL, and checking
                                // stops there.
                                if ((int)qIMsgElement.ParamValue == (int)EPTReasonCode.Insufficient_Power)
                                {
                                    qiRes_Cloak.UpdateTestResult(TestResult.PASS);

                                    this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qiRes_Cloak, qIMsgs, "EOP with Cloak reason:Insufficent power was found at " + qIMsgs.dStartTime.FormatTime(Units.mSec));

                                    testobj.AddTest(qiRes_Cloak);

                                    // Collects every later cloak phase after the first one, in
                                    // capture order, so the last entry is the most recent cloak
                                    // cycle.
                                    List<QIPhaseControl> qIPhases_clk = QiPktData.QIPhaseControl.FindAll(x => x.index > qIPhase_Cloak.index && x.PhaseType == Phase_Type.PhaseMPPCloakPTx);

                                    if (qIPhases_clk.Count > 0)
                                    {
                                        // Five or more later cloak phases pass, while 1–4 give
                                        // Invalid; for example 3 phases mark this item Invalid,
                                        // but checking still continues with the last of them.
                                        qiRes_5cloak.UpdateTestResult(qIPhases_clk.Count >= 5 ? TestResult.PASS : TestResult.Invalid);

                                        testobj.AddTest(qiRes_5cloak);

                                        // The cloak exit is judged on the last cloak phase only:
                                        // its PTx report packet carrying the extended ID is
                                        // located first.
                                        QIMsg lastReport = this.ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qIPhases_clk[qIPhases_clk.Count - 1], MsgType.PTxReportPacketwithEXID);

                                        if (lastReport != null)
                                        {
                                            // The reply to that report is looked up in the same
                                            // phase's messages.
                                            QIMsg lastReportResponse = this.ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhases_clk[qIPhases_clk.Count - 1].qIMsgs,
                                                                                            lastReport, MsgDecodedEnum.Response);

                                            if (lastReportResponse != null)
                                            {
                                                // A Negotiated Power reply means the cloak was
                                                // exited and passes; any other reply type fails, and
                                                // its type name goes into the mapping text.
                                                qiRes_cloakExit.UpdateTestResult(lastReportResponse.msgType == MsgType.NegotiatedPowerPacket ? TestResult.PASS : TestResult.FAIL);

                                                this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qiRes_cloakExit, lastReportResponse, lastReportResponse.msgType.ToString() + " response for Report Packet in cloakExit");

                                                testobj.AddTest(qiRes_cloakExit);

                                                // Only the last Get_Request in the final cloak phase
                                                // is checked, together with its response in the same
                                                // phase.
                                                QIMsg lastGetPT_XIDReuqest = this.ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhases_clk[qIPhases_clk.Count - 1].qIMsgs, MsgType.Get_Request, MsgDecodedEnum.GetRequestPacket);
                                                if (lastGetPT_XIDReuqest != null)
                                                {
                                                    QIMsg lastGetPT_XIDReport = this.ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhases_clk[qIPhases_clk.Count - 1].qIMsgs, lastGetPT_XIDReuqest, MsgDecodedEnum.Response);
                                                    if (lastGetPT_XIDReport != null)
                                                    {
                                                        // The response must be an Extended Identification
                                                        // packet to pass; a response of any other type
                                                        // fails.
                                                        qiRes_Report_response.UpdateTestResult(lastGetPT_XIDReport.msgType == MsgType.Extended_Identification ? TestResult.PASS : TestResult.FAIL);
                                                        this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qiRes_Report_response, lastGetPT_XIDReport, " PTx Extended_ID Response for Get_Request[PTX_XID]");

                                                    }
                                                    else
                                                    {
                                                        qiRes_Report_response.UpdateTestResult(TestResult.Invalid);

                                                        qiRes_Report_response.UpdateTestDesc("Response for Get_Request[PTX_XID] packet was not found, verify setup and rerun");

                                                    }

                                                    // The report-response item is added whether it
                                                    // passed, failed or was Invalid, and the
                                                    // power-transfer check continues either way.
                                                    testobj.AddTest(qiRes_Report_response);

                                                    // Power transfer after the exit is searched from the
                                                    // index of the last cloak phase, so an exit-load
                                                    // phase before the cloak sequence cannot satisfy it.
                                                    QIPhaseControl mpp_PtPhaseAfterCloakExit = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PhaseExitLoad, qIPhases_clk[qIPhases_clk.Count - 1].index, 0, (MsgType)QiDataModelPTX.MSGMap.PTx.ReportPacket);

                                                    if (mpp_PtPhaseAfterCloakExit != null)
                                                    {
                                                        List<QIMsg> lstMppPt = mpp_PtPhaseAfterCloakExit.qIMsgs.FindAll(x => x.msgType == (MsgType)QiDataModelPTX.MSGMap.PTx.ReportPacket);

                                                        // At least one PTx report packet in that phase
                                                        // passes.
                                                        qiRes_PTphase_PwrON.UpdateTestResult(lstMppPt.Count >= 1 ? TestResult.PASS : TestResult.FAIL);

                                                        // A message mapping is attached only when there are
                                                        // two or more reports, so with exactly one report
                                                        // the item passes without a mapped packet.
                                                        if (lstMppPt.Count > 1)
                                                            this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qiRes_PTphase_PwrON, lstMppPt.First());

                                                        testobj.AddTest(qiRes_PTphase_PwrON);

                                                        // Takes the first phase of any type after the
                                                        // post-exit power-transfer phase to see whether
                                                        // power was cut.
                                                        QIPhaseControl nextPhase = QiPktData.QIPhaseControl.Find(x => x.index > mpp_PtPhaseAfterCloakExit.index);

                                                        // No later phase, or a later phase that is not
                                                        // power-off, means power stayed on and passes; only
                                                        // an immediate power-off phase fails.
                                                        if (nextPhase == null || (nextPhase.PhaseType != Phase_Type.PhasePr_Off))
                                                        {
                                                            qiRes_PwrOFF.UpdateTestResult(TestResult.PASS);
                                                        }
                                                        else
                                                        {
                                                            qiRes_PwrOFF.UpdateTestResult(TestResult.FAIL);

                                                            // First() throws on a power-off phase with no
                                                            // messages; the exception is caught by the handler
                                                            // below and logged, and the power-off item is not
                                                            // added.
                                                            this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qiRes_PwrOFF, nextPhase.qIMsgs.First(), "Power signal is removed");

                                                        }

                                                        testobj.AddTest(qiRes_PwrOFF);
                                                    }
                                                    else
                                                    {
                                                        qiRes_PTphase_PwrON.UpdateTestResult(TestResult.Invalid);

                                                        qiRes_PTphase_PwrON.UpdateTestDesc("MPP_Pt phase was not found after Cloak Exit Sequence, verify setup and rerun");

                                                        testobj.AddTest(qiRes_PTphase_PwrON);
                                                    }

                                                }
                                                else
                                                {
                                                    qiRes_Report_response.UpdateTestResult(TestResult.Invalid);

                                                    qiRes_Report_response.UpdateTestDesc("Get_Request[PTX_XID] packet was not found, verify setup and rerun");

                                                    testobj.AddTest(qiRes_Report_response);

                                                }
                                            }
                                            else
                                            {
                                                qiRes_cloakExit.UpdateTestResult(TestResult.Invalid);

                                                qiRes_cloakExit.UpdateTestDesc(" Response for report packet was not found in cloak exit, verify setup and rerun");

                                                testobj.AddTest(qiRes_cloakExit);
                                            }
                                        }
                                        else
                                        {
                                            // A missing report in the last cloak phase is recorded
                                            // as FAIL, unlike the other missing-data branches,
                                            // which record Invalid.
                                            qiRes_cloakExit.UpdateTestResult(TestResult.FAIL);

                                            qiRes_cloakExit.UpdateTestDesc("Report packet was not found in cloak phase, verify setup and rerun");

                                            testobj.AddTest(qiRes_cloakExit);
                                        }
                                    }
                                    else
                                    {
                                        // Reached only when no cloak phase follows the first one;
                                        // the later exit checks are then skipped entirely.
                                        qiRes_5cloak.UpdateTestResult(TestResult.Invalid);

                                        qiRes_5cloak.UpdateTestDesc("Insufficient Cloak Phase sequence");

                                        testobj.AddTest(qiRes_5cloak);
                                    }
                                }
                                else
                                {
                                    qiRes_Cloak.UpdateTestResult(TestResult.Invalid);

                                    qiRes_Cloak.UpdateTestDesc("EOP packet with Cloak reason: Insufficent power was not found, verify setup and rerun");

                                    testobj.AddTest(qiRes_Cloak);
                                }
                            }
                            else
                            {
                                qiRes_Cloak.UpdateTestResult(TestResult.Invalid);

                                qiRes_Cloak.UpdateTestDesc("EOP packet was not found with Cloak reason: Insufficent power, verify setup and rerun");

                                testobj.AddTest(qiRes_Cloak);

                            }
                        }
                        else
                        {
                            qiRes_Cloak.UpdateTestResult(TestResult.Invalid);

                            qiRes_Cloak.UpdateTestDesc("EOP packet was not found, verify setup and rerun");

                            testobj.AddTest(qiRes_Cloak);
                        }

                    }
                    else
                    {
                        qiRes_Cloak.UpdateTestResult(TestResult.Invalid);

                        qiRes_Cloak.UpdateTestDesc("Cloak Phase sequence was not found, verify setup and rerun");

                        testobj.AddTest(qiRes_Cloak);
                    }
                }
                else
                {
                    // The power-transfer item is only ever added here, when the starting phase is
                    // missing; a found phase adds no passing item for it.
                    qiRes_PTphase.UpdateTestResult(TestResult.Invalid);

                    qiRes_PTphase.UpdateTestDesc("360kHz sequence PT_phase was not found, verify setup and rerun");

                    testobj.AddTest(qiRes_PTphase);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the test ID prefix and swallowed; items added before the
                // exception remain in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_10_5_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_NATURAL --> ValidateSubtest()" + ex);
            }
            return retVal;
        }
    }
}
