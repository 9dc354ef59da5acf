/*
 * Runs a power transfer test in which the tester is told to send an End Power Transfer packet,
 * then grades the captured traffic in three subtests. ExecuteTestcase starts the service, starts
 * the case with the execute-EPT-stop option, makes two coil moves and waits for the status message
 * built by AddStatusMsgs. It then stores the captured messages as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest passes the first stored helper to ValidateSubTest, which
 * checks the EPT packet, the shutdown time before the next CFG packet, and T_nextping against a 1
 * s limit. Outcomes are carried by the QITestResult objects, not by the returned booleans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using AppFrameWork;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using System.Runtime.CompilerServices;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// ExecuteTestcase must run before ValidateTest, because ValidateTest reads only what
    /// ExecuteTestcase put into qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_POW_SXF_EPT_004 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            
            bool bTestResult = false;
            // Start_Service and Stop_Service bracket the run with the same test id; Stop_Service
            // runs even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected case adds no helper, so ValidateTest later takes its Error branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> enumdata = new List<byte>();
                enumdata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Execute_EPT_Stop_Power_Packet);
                ObjComm.StartTestCase_V_1_3(44, CoilType.PTX_in_1_1, SectionID.PTX_CPX_03_03_02_01, false, true, enumdata, true, 5);
                // UP then DOWN on the same coil is the user interaction that precedes the wait for
                // messages.
                ObjComm.Pol_UserInteractions(TestAction.UP, CoilType.PTX_in_1_1);
                ObjComm.Pol_UserInteractions(TestAction.DOWN, CoilType.PTX_in_1_1);
                // Blocks until the EPT status element from AddStatusMsgs is satisfied or the wait
                // ends; the messages gathered so far are then read by Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only the first helper in this list is validated, so repeated runs on the same
                // instance do not replace it.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Common, CoilType.PTX_in_1_1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bTestResult;
        }
        public override bool ValidateTest()
        {
            bool bTestValidation = false;
            // An empty list means nothing was captured, and the parent result becomes Error
            // instead of running the subtests.
            if (qIvalidationhelpers.Count > 0)
            {
                bTestValidation = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after ValidateSubTest has added its subtests, passing the parent's current
                // TestResult back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                
            }
            return bTestValidation;
        }
        /// <summary>
        /// Builds up to three child results in a fixed order: EPT packet, shutdown time,
        /// T_nextping. Each is added to qITest as soon as it is decided. If an exception is thrown,
        /// children added before it stay in qITest, later ones are missing, and the exception is
        /// only logged.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bTestValidation = false;
            try
            {
                // Firstly, validate the available EPT/oc packet
                QITestResult qITestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/oc packet", 1);
                QITestResult qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nextping", 2);
                QITestResult qITestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure Shutdown time", 3);

                double dTnextPing = 0.0;

                // Searches for a power transfer phase starting at index 0; null here leads to the
                // Error result on the outer else branch.
                QIPhaseControl phase4 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0);
                if (phase4 != null)
                {
                    // If the phase holds several End Power Transfer messages, the last one is the
                    // packet used for every timing below.
                    QIMsg EPTocMsg = phase4.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer).Last();
                    if (EPTocMsg != null)
                    {
                        //Tester sent EPT/oc packet
                        QIMsgElement EPT_ocElement= ObjComm.objhelper.GetQIdecodedElement(EPTocMsg.iMsgElements, MsgDecodedEnum.Battery_fully_charged);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, EPTocMsg.GlobalPktIndex, EPTocMsg.dStartTime, EPTocMsg.dStartTime);
                        // Only a value of 5 passes; any other value makes this subtest Error, not
                        // FAIL, and the later subtests still run.
                        if (EPT_ocElement.ParamValue == 5)
                        {
                            qITestResult1.UpdateTestResult(TestResult.PASS);
                            qITestResult1.UpdateTestDesc("Tester sent EPT/oc data packet at " + StaticHelpers.FormatTime(EPTocMsg.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(TestResult.Error);
                            qITestResult1.UpdateTestDesc("Tester unable to send EPT/oc data packet");
                        }
                        qITest.AddTest(qITestResult1);
                        //Secondly, validate the Shutdown time
                        QIPhaseControl calibrationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, phase4.index);
                        if (calibrationPhase != null)
                        {
                            QIMsg CFGmsg = calibrationPhase.qIMsgs.Find(x => x.msgType == MsgType.CFG_1_6);
                            // Looks up a CC control error message relative to the CFG message
                            // index; its start time is the reference for the shutdown measurement.
                            QIMsg CCLastmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CC, MsgCategory.Control_Error, 0, CFGmsg.iMsgInd);

                            if (CCLastmsg != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, CCLastmsg.GlobalPktIndex, CFGmsg.dStartTime, CCLastmsg.dStartTime);
                            // If CCLastmsg is null there is no start to measure from, and the
                            // check does not pass.
                            if (CCLastmsg == null || ((CFGmsg.dStartTime - CCLastmsg?.dStartTime) > 60))
                            {
                                qITestResult3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                qITestResult3.UpdateTestResult(TestResult.Error);
                            }
                            else
                            {
                                qITestResult3.UpdateTestResult(TestResult.PASS);
                                qITestResult3.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.");
                            }
                            qITest.AddTest(qITestResult3);
                        }
                        else
                        {
                            // A missing calibration phase is reported as FAIL, while an over-long
                            // or unmeasurable shutdown gets Error.
                            qITestResult3.UpdateTestResult(TestResult.FAIL);
                            qITestResult3.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(qITestResult3);
                        }
                        //Thirdly, validate the T_nextping
                        QIMsg nextpingMsg = ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, phase4.qIMsgs.First().dStopTime, MeasurementChannels.CH1, 0.07, 4, true);
                        if (nextpingMsg != null)
                        {
                            // Example: ping start 12.5 s minus EPT stop 11.0 s gives 1.5 s, which
                            // meets the 1 s limit and passes; 0.8 s would FAIL.
                            dTnextPing = nextpingMsg.dStartTime - EPTocMsg.dStopTime;
                            if (dTnextPing >= 1)
                                qITestResult2.UpdateTestResult(TestResult.PASS);
                            else
                                qITestResult2.UpdateTestResult(TestResult.FAIL);
                            qITestResult2.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(dTnextPing, Units.SECONDS) + ", Limit : >=1s");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, nextpingMsg.GlobalPktIndex, EPTocMsg.dStopTime, nextpingMsg.dStartTime);

                            // Stored in milliseconds, so 1.5 s is recorded as 1500.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.SystemReqPwr_EPT_Trecovery, EPTocMsg?.dStopTime.ToString(), dTnextPing * 1000.0));
                        }
                        else
                        {

                            if (phase4 != null)
                            {
                                // With no ping found, the interval is estimated from the end of
                                // the capture, or from the stop condition if one was asserted.
                                double t_nextping_temp = -1;
                                // The last rectified data sample's timestamp, divided by 1E+08, is
                                // used as the capture end time.
                                double current_completetime = (double)(FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 1E+08);
                                AssersionMsg stoppingCondition = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.stopCondition_Validation);
                                if (stoppingCondition != null)
                                {
                                    // The expression simplifies to stoppingCondition.dStartTime
                                    // minus the EPT stop time; for example, a stop condition at
                                    // 13.0 s and EPT stop at 11.0 s give 2.0 s, which passes.
                                    t_nextping_temp = (current_completetime - (current_completetime - stoppingCondition.dStartTime)) - EPTocMsg.dStopTime;
                                }
                                else
                                {
                                    t_nextping_temp = current_completetime - EPTocMsg.dStopTime;
                                }
                                // Here a short interval gives Error rather than the FAIL used when
                                // a ping was measured.
                                if (t_nextping_temp >= 1)
                                {
                                    qITestResult2.UpdateTestResult(TestResult.PASS);
                                    qITestResult2.UpdateTestDesc("T_nextping is > 1sec");
                                }
                                else
                                {
                                    qITestResult2.UpdateTestResult(TestResult.Error);
                                    qITestResult2.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                }
                                // Only timing is mapped on this path, because there is no ping
                                // message to supply a packet index.
                                ModuleHelperTPR.Map_TestResult_Timing(qITestResult2, EPTocMsg.dStopTime, EPTocMsg.dStartTime);

                                // On this path the recorded measurement is t_nextping_temp.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.SystemReqPwr_EPT_Trecovery, EPTocMsg?.dStopTime.ToString(), t_nextping_temp * 1000.0));

                            }
                            else
                            {
                                qITestResult2.UpdateTestResult(TestResult.FAIL);
                                qITestResult2.UpdateTestDesc("Power transmitter failed to detach");
                            }
                        }
                        // Added after both branches, so the T_nextping subtest appears whether or
                        // not a ping was found.
                        qITest.AddTest(qITestResult2);
                    }
                    else
                    {
                        // Reached only when the EPT lookup returns null; the shutdown and
                        // T_nextping subtests are then not added.
                        qITestResult1.UpdateTestResult(TestResult.Error);
                        qITestResult1.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                        qITest.AddTest(qITestResult1);
                    }
                        
                }
                else
                {
                    qITestResult1.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                    qITestResult1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(qITestResult1);
                }
            }
            catch (Exception e)
            {
                // Exceptions are swallowed after logging, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.App, testCase.TestId + " --> ValidateTest()" + e);
            }
            return bTestValidation;
        }
        /// <summary>
        /// Builds the single status element that waitforvalidMsgs watches during execution: an End
        /// Power Transfer message decoded under Battery_fully_charged. The received and
        /// not-received strings are the prompts for each state.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> updateMessagesElements = new List<StatusMessageElement>();

            StatusMessageElement StatusMessageEPTocPkt = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.Battery_fully_charged);
            StatusMessageEPTocPkt.strReceivedExpData = "Tester sent EPT/oc data packet.";
            StatusMessageEPTocPkt.strNotreceivedExpData = "Tester yet to send EPT/oc data packet, please adjust the coil!";
            updateMessagesElements.Add(StatusMessageEPTocPkt);
            return new StatusMessage(updateMessagesElements);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            // Returns false without checking anything; PreExecutionCheck above likewise does
            // nothing.
            return false;
        }
    }
}
