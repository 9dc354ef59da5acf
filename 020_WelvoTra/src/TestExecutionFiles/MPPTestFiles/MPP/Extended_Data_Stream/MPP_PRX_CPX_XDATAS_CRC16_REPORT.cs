/*
 * Runs one compliance test in two phases. ExecuteTestcase starts the tester service, launches
 * sub-test 7 in the low-power phase, waits for messages and stores one validation helper built
 * from them. ValidateTest later passes that helper to ValidateSubTest. ValidateSubTest moves a
 * start index forward through two assertion checks and the EDS check, then grades two sub-results:
 * the ATN/DSR-POLL check, and the CRC error flag in PTx replies to flagged PRx 0xFF4800 packets.
 * Both phases depend on IS_AUTH_SUPPORTED, read once in the constructor, and ExecuteTestcase must
 * run before ValidateTest fills the helper list it reads.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    public class MPP_PRX_CPX_XDATAS_CRC16_REPORT : TCExecutionAbstract
    {
        ///// 128kHZ assertion check flag
        AssersionMsg _128kHzAssertion = null;
        ///// 360kHZ assertion check flag
        AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Set once in the constructor from the power transmitter support check; when false,
        /// ExecuteTestcase and ValidateTest both skip all work and never update the test result.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;
        /// <summary>
        /// Gets the shared tester communication object first, because the support check below goes
        /// through its MPP helper; the helper list starts empty and only ExecuteTestcase adds to
        /// it.
        /// </summary>
        public MPP_PRX_CPX_XDATAS_CRC16_REPORT()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.PowerTransmitter);
        }
        public override void PreExecutionCheck()
        {
            //Empty
        }
        public override bool ExecuteTestcase()
        {
            bool RetVal = false;
            if (IS_AUTH_SUPPORTED)
            {
                ObjComm.Start_Service(testCase.TestId);
                // The wait scales with the number of selected test cases, e.g. three selected
                // cases wait three times the per-case constant.
                int TestDurInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(7, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.LOW_POWER_TPT, true, 0);
                ObjComm.waitforvalidMsgs(10, TestDurInSec,
                    ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Exactly one helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Purpose64, testCase.TestResultObject.TestCoilType));
                ObjComm.Stop_Service(testCase.TestId);
            }
            // RetVal is never assigned, so this returns false on every path; the outcome travels
            // in testCase.TestResultObject instead.
            return RetVal;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            bool RetVal = false;
            if (IS_AUTH_SUPPORTED)
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the overall result that ValidateSubTest merged into the result
                    // object.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // An empty helper list means no capture was stored, so the run is marked
                    // inconclusive rather than failed.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return RetVal;
        }
        /// <summary>
        /// The start index begins at 0, and each assertion check and ValidateEDS can advance it by
        /// ref, so later checks see only messages after those events, up to the stop index from
        /// tcParams. A failed 128 kHz or 360 kHz check returns early, with both checks writing into
        /// itest1. On every path, including an exception, the finally block merges itest1 and
        /// itest2 into testobj.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool RetVal = false;
            QITestResult itest1 = new QITestResult("Verify PRx responded with DSR/POLL for PTx ATN", 1);
            QITestResult itest2 = new QITestResult("Verify computed CRC", 2);

            try
            {
                int iMsgStInd = 0;
                int iMsgSpInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool rtVal = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref iMsgStInd, "128kHz");
                if (!rtVal) { return RetVal; }

                rtVal = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref iMsgStInd, "360kHz");
                if (!rtVal) { return RetVal; }
                ObjComm.obj_MPPhelper.ValidateEDS(testobj, QiPktData, ref iMsgStInd, iMsgSpInd);

                ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest1, iMsgStInd, iMsgSpInd, Constants_MPP_TPT.PTphasePkts);
                // Runs on the window left after both assertion checks and ValidateEDS have
                // advanced the start index.
                ValidateCRCReport(QiPktData, itest2, iMsgStInd, iMsgSpInd);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2 });
            }
            return RetVal;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            //Empty
        }

        /// <summary>
        /// Every SADC with anomaly flag 1 and capture index 3 sets itest2 from its own response; a
        /// correct response does not replace an earlier failed or inconclusive result. An SADC with
        /// the anomaly flag not 1 marks inconclusive.
        /// </summary>
        private void ValidateCRCReport(QIvalidationhelper QiPktData, QITestResult itest2, int StInd, int SpInd)
        {
            try
            {
                // Keeps PRx 0xFF4800 packets inside the inclusive window; with StInd 40 and SpInd
                // 90, a packet at index 90 is kept and one at 91 is dropped.
                List<QIMsg> msgCRC = QiPktData.qIMsgs.FindAll(x => (int)x.msgType == 0xFF4800 && x.msgCategory == MsgCategory.PRX && x.iMsgInd >= StInd && x.iMsgInd <= SpInd);
                // Fewer than two matching packets, including none, make the sub-result
                // inconclusive without any packet being examined.
                if (msgCRC?.Count >= 2)
                {
                    for (int i = 0; i < msgCRC.Count; i++)
                    {
                        QIMsgElement captureElement = msgCRC[i].iMsgElements.GetMsgElement(MsgDecodedEnum.CaptureIndTyPRX);
                        QIMsgElement anomalyElement = msgCRC[i].iMsgElements.GetMsgElement(MsgDecodedEnum.ClockAnomalyFlag);
                        // A packet missing either decoded element is skipped without touching
                        // itest2.
                        if (captureElement != null && anomalyElement != null)
                        {
                            if (anomalyElement.DecodedVal == 1d)
                            {
                                // Flagged packets with any capture index other than 3 are skipped;
                                // if no packet has index 3, the loop leaves itest2 unchanged.
                                if (captureElement.ParamValue == 3)
                                {
                                    // The reply is searched for in the whole message list, not
                                    // only the window, so a reply past SpInd still counts.
                                    QIMsg RxMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, msgCRC[i], MsgDecodedEnum.CRCErrorFlag, MsgDecodedEnum.SDC);
                                    if (RxMsg != null)
                                    {
                                        // A reply that is not a PTx 0xFF3800 message counts as no
                                        // valid reply and is marked inconclusive.
                                        if ((int)RxMsg.msgType == 0xFF3800 && RxMsg.msgCategory == MsgCategory.PTX)
                                        {
                                            QIMsgElement errorcheck = RxMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.CRCErrorFlag);
                                            string voltageCheck = string.Empty;
                                            // A missing CRC error flag element makes this
                                            // comparison false, so it is graded FAIL like a
                                            // nonzero flag; a decoded 0 gives "proper", while 1 or
                                            // a missing element gives FAIL and "not proper".
                                            if (errorcheck?.DecodedVal == 0)
                                            {
                                                if (itest2.TestResult != TestResult.FAIL && itest2.TestResult != TestResult.FAIL_INCONCLUSIVE)
                                                    itest2.UpdateTestResult(TestResult.PASS);
                                                voltageCheck = "proper";
                                            }
                                            else
                                            {
                                                itest2.UpdateTestResult(TestResult.FAIL);
                                                voltageCheck = "not proper";
                                            }
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, RxMsg, "Computed CRC is " + voltageCheck + " - " + errorcheck?.ElementDes + " [" + StaticHelpers.FormatTime(RxMsg.dStartTime, Units.SECONDS) + "]");
                                        }
                                        else
                                        {
                                            itest2.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, RxMsg, "[INC] PTx failed to respond with SDSR packet");
                                        }
                                    }
                                    else
                                    {
                                        itest2.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, msgCRC[i], "[INC] Response not found for SADC at " + StaticHelpers.FormatTime(msgCRC[i].dStartTime, Units.SECONDS));
                                    }
                                }
                            }
                            else
                            {
                                itest2.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, msgCRC[i], "[INC] PRx failed to use Qi Auth Streamer at " + StaticHelpers.FormatTime(msgCRC[i].dStartTime, Units.SECONDS));
                            }
                        }
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                    itest2.UpdateTestDesc("Less than two SADC/CLOSE packets found");
                }
            } catch(Exception ex)
            {
                // Exceptions are only logged; itest2 keeps whatever the loop had set before the
                // throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
    }
}
