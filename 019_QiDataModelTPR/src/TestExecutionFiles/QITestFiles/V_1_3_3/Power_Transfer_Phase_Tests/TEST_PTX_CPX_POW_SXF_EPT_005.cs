/*
 * Runs the same three-part End Power Transfer check as the EPT_004 case, with the tester sending
 * the packet through the execute-EPT-adjust-power option. ExecuteTestcase uses a 630 value in
 * StartTestCase_V_1_3 and a 660 wait argument, where EPT_004 uses 5 and 60, and stores the
 * captured messages for ValidateTest. ValidateSubTest accepts only a decoded EPT value of 6 and
 * applies a 600 s T_nextping limit. It also maps the shutdown subtest's timing on both sides to
 * the control error message.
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
    /// ExecuteTestcase must run first; ValidateTest only reads the helper it adds to
    /// qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_POW_SXF_EPT_005 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {

            bool bTestResult = false;
            // The service is started and stopped with the test id whether or not the case is
            // selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> enumdata = new List<byte>();
                enumdata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Execute_EPT_Adjust_Power_Packets);
                // The final argument here is 630, where EPT_004 passes 5, and the 660 in the wait
                // call below replaces EPT_004's 60.
                ObjComm.StartTestCase_V_1_3(44, CoilType.PTX_in_1_1, SectionID.PTX_CPX_03_03_02_01, false, true, enumdata, true, 630);
                ObjComm.Pol_UserInteractions(TestAction.UP, CoilType.PTX_in_1_1);
                ObjComm.Pol_UserInteractions(TestAction.DOWN, CoilType.PTX_in_1_1);
                // Returns once the EPT status element is satisfied or the wait ends;
                // Getupdatedmsgs then supplies whatever was captured.
                ObjComm.waitforvalidMsgs(10, 660, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only index 0, so this must be the first helper added.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Common, CoilType.PTX_in_1_1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bTestResult;
        }

        public override bool ValidateTest()
        {
            bool bTestValidation = false;
            // With no captured helper, the case is marked Error and no subtest is created.
            if (qIvalidationhelpers.Count > 0)
            {
                bTestValidation = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the parent's own TestResult back in once the subtest children have been
                // added.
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
        /// Adds the EPT, shutdown and T_nextping children in that order. An exception stops the
        /// sequence, leaving only the children already added, and is logged below.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bTestValidation = false;
            try
            {
                // Firstly, validate the available EPT/bf packet
                QITestResult qITestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/bf packet", 1);
                QITestResult qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nextping", 2);
                QITestResult qITestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure Shutdown time", 3);

                double dTnextPing = 0.0;

                // Power transfer phase search from index 0; null sends the result to the Error
                // branch at the end.
                QIPhaseControl phase4 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0);
                if (phase4 != null)
                {
                    // The last End Power Transfer message in the phase is the one graded and
                    // timed.
                    QIMsg EPTapMsg = phase4.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer).Last();
                    if (EPTapMsg != null)
                    {
                        //Tester sent EPT/bf packet
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, EPTapMsg.GlobalPktIndex, EPTapMsg.dStartTime, EPTapMsg.dStartTime);
                        QIMsgElement EPT_BfElement = ObjComm.objhelper.GetQIdecodedElement(EPTapMsg.iMsgElements, MsgDecodedEnum.Battery_fully_charged);
                        // Only 6 passes; other values give Error and the remaining subtests still
                        // run.
                        if (EPT_BfElement.ParamValue == 6)
                        {
                            qITestResult1.UpdateTestResult(TestResult.PASS);
                            qITestResult1.UpdateTestDesc("Tester sent EPT/bf data packet at " + StaticHelpers.FormatTime(EPTapMsg.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(TestResult.Error);
                            qITestResult1.UpdateTestDesc("Tester unable to send EPT/bf data packet");
                        }
                        qITest.AddTest(qITestResult1);
                        //Secondly, validate the Shutdown time
                        QIPhaseControl calibrationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, phase4.index);
                        if(calibrationPhase != null)
                        {
                            QIMsg CFGmsg = calibrationPhase.qIMsgs.Find(x => x.msgType == MsgType.CFG_1_6);
                            // The CC control error message found relative to the CFG index marks
                            // the start of the shutdown interval.
                            QIMsg CCLastmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CC, MsgCategory.Control_Error, 0, CFGmsg.iMsgInd);

                            // A null CCLastmsg leaves no start to measure from, so PASS is not
                            // reported. Unlike EPT_004, both timing points mapped below are the
                            // control error start.
                            if (CCLastmsg == null || (CFGmsg.dStartTime - CCLastmsg?.dStartTime) > 60)
                            {
                                qITestResult3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                qITestResult3.UpdateTestResult(TestResult.Error);
                            }
                            else
                            {
                                qITestResult3.UpdateTestResult(TestResult.PASS);
                                qITestResult3.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.");
                            }
                            // Mapping runs after the result is set and only when a CC message
                            // exists.
                            if (CCLastmsg != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, CCLastmsg.GlobalPktIndex, CCLastmsg.dStartTime, CCLastmsg.dStartTime);
                            qITest.AddTest(qITestResult3);
                        }
                        else
                        {
                            // No calibration phase gives FAIL, unlike the Error used for a slow
                            // shutdown.
                            qITestResult3.UpdateTestResult(TestResult.FAIL);
                            qITestResult3.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(qITestResult3);
                        }
                        //Thirdly, validate the T_nextping
                        QIMsg nextpingMsg = ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, phase4.qIMsgs.First().dStopTime, MeasurementChannels.CH1, 0.07, 4, true);
                        if (nextpingMsg != null)
                        {
                            dTnextPing = nextpingMsg.dStartTime - EPTapMsg.dStopTime;
                            // Example: ping at 620.0 s and EPT stop at 10.0 s give 610 s, meeting
                            // the 600 s limit; 590 s would FAIL.
                            if (dTnextPing >= 600)
                                qITestResult2.UpdateTestResult(TestResult.PASS);
                            else
                                qITestResult2.UpdateTestResult(TestResult.FAIL);
                            qITestResult2.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(dTnextPing, Units.SECONDS) + ", Limit : >=600s");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, nextpingMsg.GlobalPktIndex, EPTapMsg.dStopTime, nextpingMsg.dStartTime);

                            // Recorded in milliseconds, so 610 s becomes 610000.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.SystemReqPwr_EPT_Trecovery, EPTapMsg?.dStopTime.ToString(), dTnextPing * 1000.0));
                        }
                        else
                        {
                            if (phase4 != null)
                            {
                                // With no ping found, the interval is estimated from the capture
                                // end, or from the stop condition if one was asserted.
                                double t_nextping_temp = -1;
                                // The last rectified sample's timestamp divided by 1E+08 is taken
                                // as the capture end time.
                                double current_completetime = (double)(FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 1E+08);
                                AssersionMsg stoppingCondition = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.stopCondition_Validation);
                                if (stoppingCondition != null)
                                {
                                    // Reduces to stoppingCondition.dStartTime minus EPT stop; for
                                    // example, 700 s minus 10 s gives 690 s, which passes.
                                    t_nextping_temp = (current_completetime - (current_completetime - stoppingCondition.dStartTime)) - EPTapMsg.dStopTime;
                                }
                                else
                                {
                                    t_nextping_temp = current_completetime - EPTapMsg.dStopTime;
                                }
                                // A short estimate is Error on this path, FAIL on the measured
                                // path.
                                if (t_nextping_temp >= 600)
                                {
                                    qITestResult2.UpdateTestResult(TestResult.PASS);
                                    qITestResult2.UpdateTestDesc("T_nextping is > 600sec");
                                }
                                else
                                {
                                    qITestResult2.UpdateTestResult(TestResult.Error);
                                    qITestResult2.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                }
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.SystemReqPwr_EPT_Trecovery, EPTapMsg?.dStopTime.ToString(), dTnextPing * 1000.0));

                            }
                            else
                            {
                                qITestResult2.UpdateTestResult(TestResult.FAIL);
                                qITestResult2.UpdateTestDesc("Power transmitter failed to detach");
                            }
                        }
                        // Added after either branch, so T_nextping is always reported once an EPT
                        // message has been found.
                        qITest.AddTest(qITestResult2);
                    }
                    else
                    {
                        // Reached when the EPT lookup returns null; no shutdown or T_nextping
                        // child is added.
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
                // Logged and swallowed; the caller still gets false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.App, testCase.TestId + " --> ValidateTest()" + e);
            }
            return bTestValidation;
        }
        /// <summary>
        /// The one status element the execution wait checks for: an End Power Transfer message
        /// decoded under Battery_fully_charged, with EPT/bf prompts for each state.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> updateMessagesElements = new List<StatusMessageElement>();

            StatusMessageElement StatusMessageEPTocPkt = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.Battery_fully_charged);
            StatusMessageEPTocPkt.strReceivedExpData = "Tester sent EPT/bf data packet.";
            StatusMessageEPTocPkt.strNotreceivedExpData = "Tester yet to send EPT/bf data packet, please adjust the coil!";
            updateMessagesElements.Add(StatusMessageEPTocPkt);
            return new StatusMessage(updateMessagesElements);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            // Always false; PreExecutionCheck above is empty.
            return false;
        }
    }
}
