/*
 * Runs one MPP compliance case that checks how the transmitter reacts when an extended control
 * error packet is sent with altered parity bits. ExecuteTestcase drives the setup through ObjComm,
 * waits for captured traffic and stores it as a QIvalidationhelper. ValidateTest then hands the
 * first stored helper to ValidateSubTest. ValidateSubTest walks the captured assertions and
 * packets in order, with each lookup anchored after the previous hit: power transfer phase, load
 * assertion, full-power assertion, ideal regulation assertion, parity inversion assertion,
 * repeated XCE packets and a following signal strength packet. Each step adds a child result to
 * the case result, and a missing step ends the chain with an Error or FAIL entry.
 */
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    /// <summary>
    /// Uses ObjComm, testCase and qIvalidationhelpers inherited from TCExecutionAbstract.
    /// Validation reads the helper that ExecuteTestcase stores, so execution has to run first.
    /// </summary>
    public class MPP_PTX_PHY_ASK_ENCODING_PARITYBITS : TCExecutionAbstract
    {
        #region Overridden Methods
        public override void PreExecutionCheck()
        { }

        /// <summary>
        /// Validation is never blocked here; the check passes unconditionally.
        /// </summary>
        public override bool PreValidationCheck()
        { return true; }

        /// <summary>
        /// Captures one run's traffic. Start_Service and Stop_Service bracket the run even when the
        /// case is not selected. In that case this method adds no helper, and ValidateTest then
        /// takes its Error branch if none is present.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType CT = CoilType._09_5array;

                // Starts the MPP case with the value 5 on the 09_5array coil; the preamble case
                // passes 4 here with the same coil.
                ObjComm.startTestCase_MPP(5, CT);
                // Power is applied with the 15BottomLeft coil type first, then the transmitter is
                // switched to CT. The same CT is stored with the captured messages below.
                ObjComm.Pol_UserInteractions(TestAction.ApplyPower, CoilType._15BottomLeft, true);
                ObjComm.Pol_UserInteractions(TestAction.ChangePTx, CT, true);

                // Wait for messages.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                //consolidate messages
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP, CT));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bResult;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;
            // Without a stored helper there is nothing to validate, so the case is marked Error
            // with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // ValidateSubTest has added its child results to this same object, and the
                // object's current TestResult is then passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bResult;
        }

        /// <summary>
        /// Builds child results in testobj from the packets and firmware assertions in QIPktData.
        /// Each search compares iMsgInd against the previous finding, so the load, full-power,
        /// ideal-regulation and parity-inversion assertions must be logged in that order for the
        /// walk to reach the timeout check.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bResult = false;
            try
            {
                // The five results carry the numbers 1, 2, 4, 5 and 6. Each one is added to
                // testobj only when the walk reaches it, so a failed step leaves later entries out
                // of the report.
                QITestResult testresfortestcasePhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish communication with PTx", 1);
                QITestResult testresForLoadRampTo15W = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power level 15W", 2);
                QITestResult testresForStablePower = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify stable power delivery", 4);
                QITestResult testresPTXAttemptsinPTcn = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX Attempts PT phase ", 5);
                QITestResult testresPTXTtimeOut = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX Ttimeout  ", 6);


                // Get POWER TRansfer phase
                QIPhaseControl PowerTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.POWER_TRANSFER_INDEX, 0, 0, MsgType.Extended_Control_Error);
                // The phase is looked up by the extended control error message type. Without it,
                // only the communication result is reported, as Error.
                if (PowerTransferPhase != null)
                {
                    // Finds the load assertion for the value 15000 in power-transfer mode. Its
                    // iMsgInd becomes the anchor for the full-power search.
                    AssersionMsg Irect_Assertion = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 15000, EloadMode.PowerTransfer);
                    if (Irect_Assertion != null)
                    {
                        //get Load ramp to 1071mA
                        AssersionMsg asMsg = QIPktData.FWassersionMsgs.Find(x => (x.iMsgInd > Irect_Assertion.iMsgInd && x.msgType == MsgType.ASSERTION_SOURCE_TO_RX_POWER_FULL));
                        // A full-power assertion found after the load assertion marks the 15W step
                        // PASS and maps it to that assertion's start time.
                        if (asMsg != null)
                        {
                            #region Ramp to 15W
                            testresForLoadRampTo15W.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresForLoadRampTo15W, asMsg, "Load current changed 1071mA at " + StaticHelpers.FormatTime(asMsg.dStartTime));
                            testobj.AddTest(testresForLoadRampTo15W, true);
                            #endregion
                            #region Check for stable power transfer
                            // The ideal regulation assertion is searched only after the full-power
                            // assertion, so one logged before the ramp is ignored.
                            AssersionMsg loadRamp_Assertionmsg = QIPktData.FWassersionMsgs.Find(x => (x.iMsgInd > asMsg.iMsgInd && x.msgType == MsgType.ASSERTION_CE2RXPOWER_VREGBOOST_IDEAL));


                            if (loadRamp_Assertionmsg != null)
                            {
                                //Find the XCE packet before closed loop
                                QIMsg pMsgXCE = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(PowerTransferPhase.qIMsgs, loadRamp_Assertionmsg);
                                // The XCE packet returned from the power transfer phase is the
                                // stable-point reference. It is also the anchor for the
                                // parity-inversion search.
                                if (pMsgXCE != null)
                                {
                                    testresForStablePower.UpdateTestResult(TestResult.PASS);
                                    // The mapped window starts 0.080 before the XCE start and
                                    // reaches back by a further 0.003. For example, a dStartTime
                                    // of 2.500 maps the window from 2.420 to 2.417, in
                                    // dStartTime's units.
                                    double startime = pMsgXCE.dStartTime - 0.080;
                                    double limit = 0.003;
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresForStablePower, pMsgXCE.GlobalPktIndex, startime, startime - limit,
                                            "Power level stable operating point found at " + StaticHelpers.FormatTime(pMsgXCE.dStartTime));
                                }
                                else
                                {
                                    testresForStablePower.UpdateTestResult(TestResult.Error);
                                    testresForStablePower.UpdateTestDesc("XCE packet not found at power transfer stabilizing");
                                }
                                // The stable-power result is added in both branches, and an Error
                                // here does not stop the walk.
                                testobj.AddTest(testresForStablePower, true);

                                /*
                                 * Step :	
									Send XCE with extension header extension parity bits modified
                                */
                                AssersionMsg Assertion_parity_Invert = QIPktData.FWassersionMsgs.Find(x => (x.iMsgInd > pMsgXCE.iMsgInd && x.msgType == MsgType.MPP_Parity_Invert));
                                // The parity inversion assertion has to follow the stable XCE
                                // packet. Without it, the attempts result is reported as Error and
                                // the timeout check is skipped.
                                if (Assertion_parity_Invert != null)
                                {
                                    /*
                                     * Step:  
                                        Check for repeated attempts of power transfer
                                    */
                                    List<QIMsg> Re_attempt_after_impair_Xce = QIPktData.qIMsgs.FindAll(y => y.iMsgInd > Assertion_parity_Invert.iMsgInd && y.msgType == MsgType.Extended_Control_Error);

                                    // At least two XCE packets must follow the inversion. The
                                    // first is mapped as evidence of repeated attempts, and the
                                    // second, at index 1, anchors the signal strength search, so
                                    // this count check also keeps that index in range.
                                    if (Re_attempt_after_impair_Xce.Count > 1)
                                    {
                                        testresPTXAttemptsinPTcn.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresPTXAttemptsinPTcn, Re_attempt_after_impair_Xce.First(), "");
                                        testobj.AddTest(testresPTXAttemptsinPTcn, true);

                                        //Find RX SS after imapired XCE
                                        QIMsg pMsgSS_after_impair_Xce = QIPktData.qIMsgs.Find(y => y.iMsgInd > Re_attempt_after_impair_Xce[1].iMsgInd && y.msgType == MsgType.Signal_Strength);

                                        // A signal strength packet after the second re-attempted
                                        // XCE is needed before timing is measured; if it is
                                        // absent, the timeout result is Error.
                                        if (pMsgSS_after_impair_Xce != null)
                                        {
                                            //get last data packet before the imapired XCE
                                            QIMsg pMsgXCE_before_impaired_Xce = PowerTransferPhase.qIMsgs.FindLast(y => y.iMsgInd < Assertion_parity_Invert.iMsgInd && y.msgCategory == MsgCategory.DataMsg);
                                            // Timing starts at the last data-category packet of
                                            // the power transfer phase logged before the inversion
                                            // assertion. FindLast picks the one closest to the
                                            // inversion.
                                            if (pMsgXCE_before_impaired_Xce != null)
                                            {
                                                // This Error-level log entry is written on the
                                                // success path as well and only records the
                                                // reference packet.
                                                // verify_tTimeout_ParyBits_testcase then sets
                                                // testresPTXTtimeOut from the span between that
                                                // packet and the signal strength packet and receives
                                                // the case's measurement list.
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("Message before corrupting XCE: {0},packet start time{1}", pMsgXCE_before_impaired_Xce.msgType, pMsgXCE_before_impaired_Xce.dStartTime));

                                                /*
                                                 * Verify between pMsgXCE_before_impaired_Xce and pMsgSS_after_impair_Xce tTimeout
                                                 */
                                                ObjComm.obj_MPPhelper.verify_tTimeout_ParyBits_testcase(testresPTXTtimeOut, pMsgXCE_before_impaired_Xce, pMsgSS_after_impair_Xce, false, testCase.m_MeasurementObj);
                                            }
                                            else
                                            {
                                                testresPTXTtimeOut.UpdateTestDesc("Non-impaired XCE data packet was not found, verify setup and rerun");
                                                testresPTXTtimeOut.UpdateTestResult(TestResult.Error);
                                            }
                                        }
                                        else
                                        {
                                            testresPTXTtimeOut.UpdateTestResult(TestResult.Error);
                                            testresPTXTtimeOut.UpdateTestDesc("Power signal not removed");
                                        }
                                        // The timeout result is added whichever branch set it.
                                        testobj.AddTest(testresPTXTtimeOut, true);
                                    }
                                    else
                                    {
                                        // This is the same Error entry as when no inversion
                                        // assertion exists, reached here because fewer than two
                                        // XCE packets followed the inversion.
                                        testresPTXAttemptsinPTcn.UpdateTestResult(TestResult.Error);
                                        testresPTXAttemptsinPTcn.UpdateTestDesc("impair subsequent XCE was not found, verify & rerun");
                                        testobj.AddTest(testresPTXAttemptsinPTcn, true);
                                    }
                                }
                                else
                                {
                                    testresPTXAttemptsinPTcn.UpdateTestResult(TestResult.Error);
                                    testresPTXAttemptsinPTcn.UpdateTestDesc("impair subsequent XCE was not found, verify & rerun");
                                    testobj.AddTest(testresPTXAttemptsinPTcn, true);
                                }
                            }
                            else
                            {
                                // A missing ideal-regulation assertion is graded FAIL, whereas the
                                // missing earlier steps are graded Error.
                                testresForStablePower.UpdateTestResult(TestResult.FAIL);
                                testresForStablePower.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                testobj.AddTest(testresForStablePower, true);
                            }
                            #endregion
                        }
                        else
                        {
                            // No full-power assertion follows the load assertion: the Error is
                            // written to the stable-power result, and the 15W result is not added.
                            testresForStablePower.UpdateTestResult(TestResult.Error);
                            testresForStablePower.UpdateTestDesc("Load current 1071mA was not applied, Verify setup and rerun");
                            testobj.AddTest(testresForStablePower, true);
                        }
                    }
                    else
                    {
                        // No load assertion was found, so the 15W result carries the Error and
                        // nothing later is checked.
                        testresForLoadRampTo15W.UpdateTestResult(TestResult.Error);
                        testresForLoadRampTo15W.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun");
                        testobj.AddTest(testresForLoadRampTo15W, true);
                    }
                }
                else
                {
                    testresfortestcasePhase.UpdateTestResult(TestResult.Error);
                    testresfortestcasePhase.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(testresfortestcasePhase, true);
                }
            }
            catch (Exception e)
            {
                // Any exception ends the walk and is logged with the test id; children already
                // added to testobj remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            return bResult;
        }
        #endregion
    }
}
