/*
 * Runs a renewed-alignment check on a Qi transmitter. ExecuteTestcase starts the service, reads
 * the load wattage setting and tells the operator that no positioning jig is needed. It then
 * starts MPP test case 5, waits for alignment-check messages from the moving coil and stores the
 * capture as a validation helper. ValidateTest hands the newest helper to ValidateSubTest, which
 * walks the message log by message index: the power-transfer phase, the control token after it,
 * the contract phase built on that token, a target-load check, a TPR slide, and then either a
 * shutdown followed by a digital ping or no shutdown at all. Each step runs only when the step
 * before it was found, and each outcome is added to the result as a sub-test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Concurrent;
using AppFrameWork;
using System.Windows;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Active_Alignment_Requirements
{
    public class Renewed_Alignment_Check : TCExecutionAbstract
    {

        int loadVal = 0;
        /// <summary>
        /// Passed as the first argument to the moving-coil alignment wait in ExecuteTestcase.
        /// </summary>
        int initialMovingDistance = 10;
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Always lets validation go ahead; no setup is checked here.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the capture, and the stop runs even when the test
        /// case is not selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            bool msgFlag = false;
                        
            // Start the service
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // The wattage is read before the selection check, so it is read for unselected test
            // cases as well.
            loadVal = (int)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.Load_Wattage);

            // Messages are captured only for a selected test case; otherwise no helper is added
            // and ValidateTest reports NotTested.
            if (testCase.TestResultObject.m_IsSelected)
            {
                FWAppObj.FWHost.ShowMessage("A positioning jig/fixture is not required for this test.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");

                CoilType movingCoilType = CoilType.Transmitter_Qi_Spec_Device;

                // Starts MPP test case 5 with a Qi-spec transmitter as the moving coil, in the
                // customer feature sharing phase.
                ObjComm.startTestCase_MPP(5, movingCoilType, MPP_TestCase_Phase.Customer_Feature_Sharing, true, true, null, 0, 0, false, false);

                // Waits for the alignment-check messages, passing the current firmware update
                // count, the values 10 and 3600 as given and an empty status message.
                ObjComm.waitforvalidMsgsMovingCoilIAlignmentcheck_2(initialMovingDistance, out msgFlag, 10, 3600, testCase.TestCaseEnum, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Wraps the messages gathered so far in a compliance-subtest helper for the
                // transmitter coil; ValidateTest reads the last one added.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, movingCoilType));
            }


            //Add a delay for the last messages to get updated in download      
            Thread.Sleep(1000);


            ObjComm.Stop_Service(testCase.TestId, null, false);
            return status;
        }


        /// <summary>
        /// Uses the most recently added helper, so when several captures are in the list only the
        /// newest is validated.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {

                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers.LastOrDefault());
                // Writes the top-level result back through UpdateTestResult after ValidateSubTest
                // has added its sub-tests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // With no capture, the whole test is marked NotTested rather than failed.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }

            return status;
        }
        


        /// <summary>
        /// Each search finds the first matching message after an earlier anchor index (iMsgInd), so
        /// the checks follow the order of events: negotiation start, control token, contract phase,
        /// power stabilisation, slide, shutdown, ping.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            QIPhaseControl Qiphase = null;
            double Vtarget_Min = 417;
            double Vtarget_Max = 12;
            string ResolutionFolatStr = "##.##0";
            bool multiFolders_selectionFlag = false;

            try
            {
                QITestResult powerStabilises = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify initial target load currrent and voltage, Vrect_target = 14V and load to 1090mA ", 3);

                QITestResult verifymovementStop = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify manually slide the TPR from position A to position B", 4);
                
                QITestResult detachmentpingConfirmed = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Detach after sliding", 4);
                QITestResult pingconfirmed = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reping after sliding", 4);

                // Finds the first power-transfer phase that starts with a CTL message; the index
                // of its first message is the lower bound for both token searches.
                QIPhaseControl Qiphase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.CTL, 0);

                if (Qiphase_Neg != null)
                {

                    AssersionMsg finalNegcontroltoken = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > Qiphase_Neg.qIMsgs.First().iMsgInd && x.msgType == MsgType.CTRL_UPDATE_TOKEN);
                    AssersionMsg finalPTUcontroltoken = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > Qiphase_Neg.qIMsgs.First().iMsgInd && x.msgType == MsgType.RECTIFIER_PARMS_PTU);


                    // The control-update token is tried first; the PTU rectifier-parameters token
                    // is used only when this gives no contract phase.
                    if (finalNegcontroltoken != null)
                        Qiphase = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, finalNegcontroltoken, Phase_Type.Contract_and_Foreign_Object_Detection, 0);

                    if (Qiphase == null && finalPTUcontroltoken != null)
                        Qiphase = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, finalPTUcontroltoken, Phase_Type.Contract_and_Foreign_Object_Detection, 0);


                    // A missing contract phase marks only the top-level object; no sub-tests are
                    // added in that case.
                    if (Qiphase != null)
                    {
                        // power stabilizes as expected
                        AssersionMsg powerStabilises_1 = ObjComm.obj_MPPhelper.VerifyTargetLoadCurrrentAndVoltage(QiPktData, powerStabilises, Vtarget_Min, Vtarget_Max, Qiphase, ResolutionFolatStr);
                        // The stabilisation sub-test is added whatever the helper decided, but the
                        // slide checks continue only if it returned an assertion to anchor on.
                        testobj.AddTest(powerStabilises, true);

                        if (powerStabilises_1 != null)
                        {
                            // The slide search and the Test_Stop search below both start after the
                            // stabilisation assertion.
                            AssersionMsg slide = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > powerStabilises_1.iMsgInd && x.testAction == TestAction.Move_TPRSlideAlongXAxis);
                            if (slide != null)
                            {
                                verifymovementStop.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifymovementStop, slide, "");
                                testobj.AddTest(verifymovementStop, true);

                                // When a Test_Stop assertion exists, it bounds the shutdown
                                // search, so a shutdown after the test stopped is not counted.
                                AssersionMsg tesstop = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > powerStabilises_1.iMsgInd && x.testStatus == TestStatus.Test_Stop);
                                
                                QIMsg shutdown = null;
                                if (tesstop == null)
                                    shutdown = QiPktData.qIMsgs.Find(x => x.iMsgInd > slide.iMsgInd && x.msgType == MsgType.Shutdown);
                                else
                                    shutdown = QiPktData.qIMsgs.Find(x => x.iMsgInd > slide.iMsgInd && x.iMsgInd < tesstop.iMsgInd && x.msgType == MsgType.Shutdown);

                                // A shutdown after the slide means communication was lost, so the
                                // re-ping is timed; no shutdown is recorded as a pass with a note.
                                if (shutdown != null)
                                {
                                    // The last packet before the shutdown that is not a response
                                    // pattern gives t0 from its stop time; the first digital ping
                                    // after the shutdown gives t1 from its start time.
                                    QIMsg lastRes = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < shutdown.iMsgInd && !isResponsePattern(x)); //Retrieving previous packet to ShutDown
                                    QIMsg ping = QiPktData.qIMsgs.Find(x => x.iMsgInd > shutdown.iMsgInd && x.msgType == MsgType.DIGITAL_PING);

                                    if (ping != null)
                                    {
                                        double diffTime = ping.dStartTime - lastRes.dStopTime;
                                        // Example: lastRes stops at 100 and the ping starts at
                                        // 105, so diffTime is 5 and passes; a gap of 9 fails.
                                        pingconfirmed.UpdateTestResult(diffTime < 7 ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(pingconfirmed, lastRes.GlobalPktIndex, lastRes.dStopTime, ping.dStartTime, "Measured t1-t0 is " + StaticHelpers.FormatTime(diffTime, Units._Times_similarly_in_mSec_us_ns));
                                    }
                                    else
                                    {
                                        pingconfirmed.UpdateTestResult(TestResult.NotTested);
                                        pingconfirmed.UpdateTestDesc("Re ping was not found after detachment");
                                    }

                                    // The re-ping sub-test is added whether it passed, failed or
                                    // had no ping.
                                    testobj.AddTest(pingconfirmed, true);
                                }
                                else
                                {
                                    detachmentpingConfirmed.UpdateTestResult(TestResult.PASS);
                                    detachmentpingConfirmed.UpdateTestDesc("Loss of communications not observed after sliding");
                                    testobj.AddTest(detachmentpingConfirmed, true);
                                }
                            }
                            else
                            {
                                // Without a slide action, the shutdown and ping checks are
                                // skipped.
                                verifymovementStop.UpdateTestResult(TestResult.NotTested);
                                verifymovementStop.UpdateTestDesc("Slide the TPR along the positive x-axis was not observed.");
                                testobj.AddTest(verifymovementStop, true);
                            }
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NotTested);
                        testobj.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NotTested);
                    testobj.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; sub-tests added before the exception stay on
                // testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return multiFolders_selectionFlag;
        }

        /// <summary>
        /// True for the four message types STAT_TAP_PN, CTRL_TAP_PN, CC_OK and RCPN, which the
        /// search for the packet before the shutdown passes over.
        /// </summary>
        private bool isResponsePattern(QIMsg msg)
        {
            if (msg.msgType == MsgType.STAT_TAP_PN || msg.msgType == MsgType.CTRL_TAP_PN || msg.msgType == MsgType.CC_OK || msg.msgType == MsgType.RCPN)
                return true;
            return false;
        }
    }
}
