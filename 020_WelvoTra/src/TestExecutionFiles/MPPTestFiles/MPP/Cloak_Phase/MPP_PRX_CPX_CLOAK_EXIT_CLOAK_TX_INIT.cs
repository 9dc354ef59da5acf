/*
 * Runs one compliance test that captures Qi traffic and checks that, after cloak starts, the PTx
 * begins the cloak exit and the system returns to power transfer. Capture and the hand-off to
 * ValidateTest work as in the enter-cloak test: one QIvalidationhelper is stored and its first
 * entry is validated. ValidateSubTest first needs the 128 kHz and 360 kHz assertions and an End
 * Power Transfer or PLA payload packet. It then checks, in order: the PTx starting cloak, three
 * passing cloak cycles, an ASK Cloak answered by a poll, a Report[PRx ID] answered by ACK, a
 * Get[PTx XID] answered by the extended ID response, and an End Power Transfer or PLA packet
 * again. Each private helper takes StInd by ref and moves it to its last match, so the next step
 * searches after it.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    public class MPP_PRX_CPX_CLOAK_EXIT_CLOAK_TX_INIT : TCExecutionAbstract
    {
        /// <summary>
        /// These settings are reloaded from the captured test parameters on every ValidateSubTest
        /// call.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        public MPP_PRX_CPX_CLOAK_EXIT_CLOAK_TX_INIT()

        {
            // Takes the shared tester communication object that capture, message search and result
            // mapping all use.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();

        }

        #region  ExecuteTestcase

        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait budget scales with the number of selected test cases: with two selected it
            // is twice the per-case constant.
            int iWaitTimeinSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            CoilType bistatic = CoilType.Bistatic_MPP_NFC;
            ObjComm.startTestCase_MPP((int)ComplianceTestCaseEnum.MPP_PRX_CPX_CLOAK_EXIT_CLOAK_TX_INIT,
                MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.HSK_MPPXXX, false, 0);

            //Wait till FWmsupdateCount toggles
            ObjComm.waitforvalidMsgs(10, iWaitTimeinSec, ObjComm.iFWmsupdateCount);
            // Only one helper is stored; ValidateTest uses index 0 and reports INCOMPLETE when the
            // list is empty.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, bistatic));
            ObjComm.Stop_Service(testCase.TestId);
            // bRetVal is never set, so this returns false; the captured messages reach validation
            // through qIvalidationhelpers.
            return bRetVal;
        }
        #endregion

        #region ValidateTest
        public override bool PreValidationCheck()
        {

            bool bRetVal = true;

            return bRetVal;

        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the result held by testCase.TestResultObject after ValidateSubTest has
                // passed its sub-results to UpdateMainTestRes.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }


            return bRetVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)

        {
            bool bRetVal = false;

            // Six sub-results are created. The two assertion checks and the missing power transfer
            // case all report on itest2, not on itest1.
            QITestResult itest1 = new QITestResult("Verify PTx initiates Cloak phase", 1);
            QITestResult itest2 = new QITestResult("Verify 3 cycles of tcloak-cloak ping to pass", 1);
            QITestResult itest3 = new QITestResult("Verify PTx sent ATN in response to ASK CLOAK to initiate cloak exit", 2);
            QITestResult itest4 = new QITestResult("Verify PRx sends REPORT[PRx ID]", 3);
            QITestResult itest5 = new QITestResult("Verify PRx sends GET[PTx XID]", 4);
            QITestResult itest6 = new QITestResult("Verify system goes back to Power Transfer Phase", 4);

            try
            {
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                // StInd is the moving search cursor and SpInd the upper bound for every search
                // below.
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                bool bRetType = false;
                // A failed assertion returns at once, but the finally block still passes all six
                // sub-results to UpdateMainTestRes.
                bRetType = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _128kHzAssertion, ref StInd, "128kHz", true);
                if (!bRetType)
                {
                    return bRetVal;
                }

                bRetType = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!bRetType)
                {
                    return bRetVal;
                }

                // Both packet types are searched from the same cursor. When both are found, the
                // End Power Transfer index is used even if the PLA payload came first, and the
                // cloak search starts from there.
                QIMsg mH = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.PTx_End_Power_Transfer, StInd, SpInd, false, MsgCategory.MPP_TPCC);
                QIMsg mPayLoad = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.PTx_PLA_Power_Transfer_Contract_Payload, StInd, SpInd, false, MsgCategory.MPP_TPCC);

                if (mH != null || mPayLoad != null)
                {
                    if (mH != null)
                        StInd = mH.iMsgInd;
                    else
                        StInd = mPayLoad.iMsgInd;
                    itest1.UpdateTestDesc("System entered power transfer phase", -1);
                    bool bRet = false;
                    (bRet, StInd) = ObjComm.obj_MPPhelper.VerifyPTxInitiatesCloakPhase(QiPktData, itest1, StInd, SpInd);
                    // Each step runs only if the one before it passed, so a failure leaves every
                    // later sub-result as it was created.
                    if (bRet)
                    {
                        (bRet, StInd) = ObjComm.obj_MPPhelper.Verify3CycleCloakPassRec(QiPktData, itest2, StInd, SpInd);
                        if (bRet)
                        {
                            // VerifyPTxInitiateCloakExit records into itest3 and moves StInd to
                            // the poll it matched.
                            bRet = VerifyPTxInitiateCloakExit(QiPktData, itest3, ref StInd, SpInd);
                            if (bRet)
                            {
                                bRet = VerifyPRxExitClaokWithReport(QiPktData, itest4, ref StInd, SpInd);
                                if (bRet)
                                {
                                    bRet = VerifyPTxXID(QiPktData, itest5, ref StInd, SpInd);
                                    if (bRet)
                                    {
                                        // This search starts at the cursor left by the extended ID
                                        // response, so only packets after the exit handshake
                                        // count. Either type passes, and when only the PLA payload
                                        // is found it is used for the mapping.
                                        QIMsg mHS = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.PTx_End_Power_Transfer, StInd, SpInd, false, MsgCategory.MPP_TPCC);
                                        QIMsg mPayLoads = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.PTx_PLA_Power_Transfer_Contract_Payload, StInd, SpInd, false, MsgCategory.MPP_TPCC);
                                        if (mHS != null || mPayLoads != null)
                                        {
                                            if (mHS == null)
                                                mHS = mPayLoads;

                                            itest6.UpdateTestResult(TestResult.PASS);
                                            itest6.UpdateTestDesc("System goes back to Power transfer phase", -1);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, mHS, "Received XCE/PLA packet at " + StaticHelpers.FormatTime(mHS.dStartTime, Units.MILLI));
                                        }
                                        else
                                        {
                                            itest6.UpdateTestResult(TestResult.FAIL);
                                            itest6.UpdateTestDesc("[FAIL]:System failed to go back to Power transfer phase.Couldn't capture XCE/PLA packet", -1);
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                else
                {
                    // Not reaching power transfer is marked INCOMPLETE on itest2 rather than FAIL
                    // on itest1.
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc("[INC]:System failed to enter power transfer phase. Couldn't capture XCE/PLA packet", -1);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are only logged under a fixed label; the finally block still reports
                // the sub-results in whatever state they reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, (new List<QITestResult> { itest1, itest2, itest3, itest4, itest5, itest6 }));
            }
            return bRetVal;
        }


        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        #endregion


        /// <summary>
        /// Its itest4 parameter receives itest5 from ValidateSubTest. It looks after the cursor for
        /// a Get request whose Req_Param decodes to 0. A missing request is FAIL for the PRx, while
        /// a missing Ext_PTx_Extended_ID_Response to it is INCOMPLETE. It returns true only when
        /// the response is found.
        /// </summary>
        private bool VerifyPTxXID(QIvalidationhelper QiPktData, QITestResult itest4, ref int StInd, int SpInd)
        {
            bool bRetVal = false;
            QIMsg mGetPTxXid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.GetID, MsgDecodedEnum.Req_Param, 0, out QIMsgElement _, StInd, SpInd, false, MsgCategory.MPP_MISC);
            if (mGetPTxXid != null)
            {
                // The cursor moves to the request before the reply search, so an unanswered
                // request still advances StInd; after success it moves on to the response.
                StInd = mGetPTxXid.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, mGetPTxXid, "Received Get Request[Parameter = 0] at " + StaticHelpers.FormatTime(mGetPTxXid.dStartTime, Units.MILLI));
                QIMsg mExdenPTxResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, mGetPTxXid, null, null, MsgType.Ext_PTx_Extended_ID_Response);
                if (mExdenPTxResponse != null)
                {
                    bRetVal = true;
                    StInd = mExdenPTxResponse.iMsgInd;
                    itest4.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, mExdenPTxResponse, "Received Extended_Power_Transmitter_Identification response at " + StaticHelpers.FormatTime(mExdenPTxResponse.dStartTime, Units.MILLI));
                }
                else
                {
                    itest4.UpdateTestResult(TestResult.INCOMPLETE);
                    itest4.UpdateTestDesc($"[INC]:PTx failed to send Extended_Power_Transmitter_Identification response " +
                        $"to GetRequest[PTx, ID] at {mGetPTxXid.dStartTime}s", -1);
                }

            }
            else
            {
                itest4.UpdateTestResult(TestResult.FAIL);
                itest4.UpdateTestDesc("[FAIL]:PRx failed to send GetRequest[PTx, ID]", -1);
            }


            return bRetVal;
        }

        /// <summary>
        /// Its itest3 parameter receives itest4 from ValidateSubTest. It needs a Report_ID whose
        /// Mis_Req_Code decodes to 2, otherwise the result fails. The ACK is then located as a
        /// reply to that report; without it the result is INCOMPLETE, and the description gives the
        /// report time in seconds.
        /// </summary>
        private bool VerifyPRxExitClaokWithReport(QIvalidationhelper QiPktData, QITestResult itest3, ref int StInd, int SpInd)
        {
            bool bRetVal = false;
            QIMsg mReportPrx = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Report_ID, MsgDecodedEnum.Mis_Req_Code, 2, out QIMsgElement _, StInd, SpInd, false, MsgCategory.MPP_MISC);
            if (mReportPrx != null)
            {
                // StInd moves to the report even when no ACK follows, but the caller stops on the
                // false return, so that cursor is not used further.
                StInd = mReportPrx.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, mReportPrx, "Received Report[PRx, ID] at " + StaticHelpers.FormatTime(mReportPrx.dStartTime, Units.MILLI));
                QIMsg mAckResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, mReportPrx, null, null, MsgType.ACK);
                if (mAckResponse != null)
                {
                    bRetVal = true;
                    StInd = mAckResponse.iMsgInd;
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, mAckResponse, "Received ACK response at " + StaticHelpers.FormatTime(mAckResponse.dStartTime, Units.MILLI));
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.INCOMPLETE);
                    itest3.UpdateTestDesc($"[INC]:PTx failed to send ACK response " +
                        $"to Report[PRx, ID] at {mReportPrx.dStartTime}s", -1);
                }

            }
            else
            {
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc("[FAIL]:PRx failed to send Report[PRx, ID]", -1);
            }

            return bRetVal;
        }


        /// <summary>
        /// Its itest2 parameter receives itest3 from ValidateSubTest. It expects an ASK Cloak after
        /// the three cloak cycles and a PRx_Poll reply to it, which the description calls the ATN
        /// response. Both missing cases give INCOMPLETE, not FAIL.
        /// </summary>
        private bool VerifyPTxInitiateCloakExit(QIvalidationhelper QiPktData, QITestResult itest2, ref int StInd, int SpInd)
        {
            bool bRetVal = false;
            QIMsg mAsk = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.ASK_Cloak, StInd, SpInd, false, MsgCategory.MPP_MISC);
            if (mAsk != null)
            {
                StInd = mAsk.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, mAsk, "Received ASK Cloak at " + StaticHelpers.FormatTime(mAsk.dStartTime, Units.MILLI));
                QIMsg mAtnResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, mAsk, null, null, MsgType.PRx_Poll, false);
                if (mAtnResponse != null)
                {
                    // On success the cursor ends at the poll, so the Report[PRx ID] search that
                    // follows starts after it.
                    StInd = mAtnResponse.iMsgInd;
                    bRetVal = true;
                    itest2.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, mAtnResponse, "Received ATN response at " + StaticHelpers.FormatTime(mAtnResponse.dStartTime, Units.MILLI));
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc($"[INC]:PTx failed to send ATN response to initiate cloak exit handshake", -1);
                }

            }
            else
            {
                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                itest2.UpdateTestDesc($"[INC]:PRx failed to send ASK cloak after 3 cloak cycles", -1);
            }

            return bRetVal;
        }
    }
}
