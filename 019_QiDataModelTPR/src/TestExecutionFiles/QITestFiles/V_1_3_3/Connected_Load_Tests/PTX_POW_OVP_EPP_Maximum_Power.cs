/*
 * Drives one connected-load test on the tester and then grades the captured Qi traffic.
 * ExecuteTestcase calls RUN_6_2_19, which starts a named capture service and sets up the
 * EPP_TPR_TX1 coil with slow fixed control error increments. It then has the user remove and
 * replace the coil, waits on the tester with the status steps from AddStatusMsgs, and stores the
 * capture as a validation helper, rerunning itself when the wait returns true. The shared icount
 * names each run's capture service, so ExecuteTestcase stops the latest run's service and
 * ValidateTest renames the latest capture. ValidateTest then hands a stored helper to
 * ValidateSubTest, which checks power transfer, the 820 ohm load switch, rectified voltage limits
 * of 15 V and 20 V, and the count of positive control error packets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using SQLiteORM;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    class PTX_POW_OVP_EPP_Maximum_Power : TCExecutionAbstract
    {
        /// <summary>
        /// Counts calls to RUN_6_2_19, reruns included; the test ID plus this count names the
        /// capture service, so Start_Service, Stop_Service and ChangeLastSignalCapturename meet on
        /// the same name. It is not reset in this class, so numbering carries on if the same
        /// instance executes again.
        /// </summary>
        private int icount = 0;

        //------------------------------------------------------------------------------------------------------------------
        ///<summary> This method is called at the start of testcase execution</summary>  
        public override void PreExecutionCheck() 
        {
        }
        //------------------------------------------------------------------------------------------------------------------
        ///<summary> This method is called at the Pre validation start of qi testcase execution which is 
        /// at end of testcase execution</summary>  
        // Returns      : bool- True or False 
        public override bool PreValidationCheck()
        {
            return true;
        }

        //------------------------------------------------------------------------------------------------------------------
        ///<summary> This method is used to execute qi testcase</summary>  
        // Returns      : bool- True or False 
        public override bool ExecuteTestcase()
        {
            bool bRet = false;
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Runs the capture, possibly several times through its own recursion; on return
                // icount holds the number of the last run.
                RUN_6_2_19();

                // When the user skipped, the slow control error increment enabled in RUN_6_2_19 is
                // switched off again and the saving flag is cleared.
                if (CommonHelper.IsSkip_testCase == true)
                {
                    ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(false, false);
                    CommonHelper.IsTestcasesavin = false;
                }

                // Stops the service of the latest run, using the same test-ID-plus-count name it
                // was started with.
                ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null);
            }
            return bRet;
        }
        //-----------------------------------------------------------------------------------------------
        ///<summary>This method validates main test messages and The validation data for
        /// the testcases with multiple capturing phases are stored in to a qivalidationhelper object list</summary>
        // Returns         : bool - True or False  
        public override bool ValidateTest()
        {
            bool bRet = false;
            // Renames the last capture from its run-specific name back to the bare test ID.
            ObjComm.ChangeLastSignalCapturename(testCase.TestId + icount.ToString(), testCase.TestId);
            // With no stored capture nothing is graded and no result is added.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult testobj = testCase.TestResultObject;
                // A result already marked skipped is re-stamped with a skip description instead of
                // being graded.
                if (testobj.TestResult == TestResult.SKIPPED)
                {
                    testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("User Skipped the Testcase.");
                }
                else
                    ValidateSubTest(testobj, qIvalidationhelpers[0]);
            }
            return bRet;
        }

        //---------------------------------------------------------------------------------------------------
        ///<summary> This method validates the testcase sub step and add the Qitestresult object to main 
        ///testcase qitestresult object</summary>
        // Input Param  : QITestResult testobj - main testcase Qitestresult object
        // Input Param  : QIvalidationhelper QiPktData - captured validation data
        // Returns      : bool - True or False
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRet = false;
            // The five sub-results are numbered 1 to 5 in report order; which are added depends on
            // the branch below, e.g. a missing 820 ohm load message adds only result and result1.
            QITestResult result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
            QITestResult result1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 820_Ohms Load", 2);
            QITestResult result2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Vr while applying 820Ohm load", 3);
            QITestResult result3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error Packets", 4);
            QITestResult result4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Monitor Vr while adjusting coil", 5);

            // With a power transfer phase in the capture the detailed checks run; otherwise the
            // else branch retries the lookup with a load condition and judges only the final
            // voltage.
            QIPhaseControl powerTransfer = ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            if (powerTransfer != null)
            {
                result.UpdateTestResult(AppFrameWork.TestResult.PASS);
                testobj.AddTest(result, true);

                // The assertion message for the 820 ohm load marks the switch; its start time and
                // message index split the phase into before and after the load change.
                AssersionMsg loadmsg = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, 820);
                if (loadmsg != null)
                {
                    double actedloadVout = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)iSignalType.VOUT, loadmsg.dStartTime + 1, 0.5);
                    double Vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)iSignalType.VRECT, loadmsg.dStartTime + 1, 0.5);
                    // Links result1 to the load message's packet index and time span; it passes as
                    // soon as the load message exists.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(result1, loadmsg.GlobalPktIndex, loadmsg.dStartTime, loadmsg.dStopTime);
                    result1.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    testobj.AddTest(result1, true);

                    double Vr_15_value = 0;
                    // Scratch result passed to GetNextMsg; it is not added to the test result
                    // tree.
                    QITestResult dummy = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : dummy", 6);
                    
                    // The 24-bit received power message found after the phase's first message sets
                    // the lower time bound for the 15 V check.
                    QIMsg cetimeout = ObjComm.objhelper.GetNextMsg(dummy, powerTransfer.qIMsgs, powerTransfer.qIMsgs.First(), MsgType._24_bit_Received_Power, MsgDecodedEnum.RP_Val, 2, 
                        new List<MsgType> { MsgType.ACK }, false);
                    var PCHmsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(powerTransfer.qIMsgs, MsgType.Control_Error);
                    foreach (QIMsg msg in PCHmsgs)
                    {
                        // Only control error packets between that received power message and the
                        // load switch are checked. If none was found, cetimeout?.dStartTime is
                        // null, the lifted comparison is false for every packet, and result2
                        // passes by default.
                        if (msg.dStartTime < loadmsg.dStartTime && msg.dStartTime > cetimeout?.dStartTime)
                        {
                            // VRECT is averaged with a 0.010 window placed 0.1 after the packet
                            // ends; e.g. a packet ending at 12.30 is sampled at 12.40.
                            Vr_15_value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)iSignalType.VRECT, msg.dStopTime + 0.1, 0.010);
                            // The first packet above 15 fails result2, records the measurement and
                            // ends the scan, so at most one failure is reported.
                            if ( Vr_15_value> 15)
                            {
                                
                                result2.UpdateTestDesc($"BSUT exceeded 15V measured Vr is {StaticHelpers.FormatVolt(Vr_15_value)} at {StaticHelpers.FormatTime(msg.dStartTime +0.010)}");
                                result2.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                
                                ModuleHelperTPR.Map_TestResult_Index_Timing(result2, msg.GlobalPktIndex, msg.dStopTime + 0.10, msg.dStopTime + 0.10);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Meas1, msg?.dStartTime.ToString(), Vr_15_value));
                                testobj.AddTest(result2, true);
                                break;
                            }
                        }
                    }

                    // result2 is added only once: here only if the loop above did not fail it.
                    if(result2.TestResult != AppFrameWork.TestResult.FAIL)
                    {
                        result2.UpdateTestResult(AppFrameWork.TestResult.PASS);
                        result2.UpdateTestDesc("BSUT doesnot exceeded 15V while switching to 820Ohm.");
                        testobj.AddTest(result2, true);
                    }

                    // FindAll builds its list before the removal below, so this count may still
                    // include the phase's final message.
                    var msgs = powerTransfer.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error);
                    var errorpkts = new List<QIMsg>();
                    var powercontrolmsgs = powerTransfer.qIMsgs;
                    // Drops the phase's last message from the list walked by the 20 V check.
                    powercontrolmsgs.RemoveAt(powercontrolmsgs.Count - 1);
                    foreach (QIMsg msg in msgs)
                    {
                        // Counts only packets after the load message by message index whose
                        // decoded control error value is above zero; zero and negative values are
                        // ignored.
                        if (msg.iMsgInd > loadmsg.iMsgInd)
                        {
                            var item = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.CE_Val);
                            if (item != null && item.DecodedVal > 0)
                                errorpkts.Add(msg);
                        }
                    }

                    // At least 240 such packets pass result3; e.g. 239 fails.
                    if (errorpkts.Count >= 240)
                        result3.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    else
                        result3.UpdateTestResult(AppFrameWork.TestResult.FAIL);

                    result3.UpdateTestDesc($"Tester sent {errorpkts.Count()} Positive valued Control error packets");
                    testobj.AddTest(result3, true);

                    double Vr_value = 0;
                    // Walks every remaining phase message that starts after the load switch, not
                    // only control error packets.
                    foreach (QIMsg msg in powercontrolmsgs)
                    {
                        if (msg.dStartTime > loadmsg.dStartTime)
                        {
                            Vr_value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)iSignalType.VRECT, msg.dStopTime + 0.1, 0.010);
                            // Rounding to two decimals before comparing means 20.004 becomes 20.00
                            // and stays within the limit, while 20.01 exceeds it.
                            Vr_value = Math.Round(Vr_value, 2);
                            if (Vr_value > 20)
                            {
                                result4.UpdateTestDesc($"BSUT exceeded 20V measured Vr is {StaticHelpers.FormatVolt(Vr_value)} at {StaticHelpers.FormatTime(msg.dStartTime + 0.010)}");
                                // Marked FailContinue rather than FAIL, and the check after the
                                // loop relies on that exact status to decide whether to add a
                                // pass.
                                result4.UpdateTestResult(AppFrameWork.TestResult.FailContinue);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(result4, msg.GlobalPktIndex, msg.dStopTime + 0.10, msg.dStopTime + 0.11);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Meas1, msg?.dStartTime.ToString(), Vr_value));
                                testobj.AddTest(result4, true);
                                break;
                            }
                        }
                    }

                    if (result4.TestResult != AppFrameWork.TestResult.FailContinue)
                    {
                        result4.UpdateTestResult(AppFrameWork.TestResult.PASS);
                        result4.UpdateTestDesc("BSUT doesnot exceeded 20V through out the test.");
                        testobj.AddTest(result4, true);
                    }
                }
                else
                {
                    // Without the load message result1 fails and the voltage and packet checks are
                    // skipped, so result2 to result4 are never added.
                    result1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                    result1.UpdateTestDesc("TPR_MP1B could not switched its load to 820 ohms.verify setup and re-run.");
                    testobj.AddTest(result1, true);
                }
            }
            else
            {
                powerTransfer = ObjComm.objhelper.GetExpectedQIphaseWithLoad(QiPktData, Phase_Type.Power_transfer_Phase, 10, 820);
                if (powerTransfer != null)
                {
                    // VRECT is averaged with a 0.010 window placed 0.020 before the start of the
                    // phase's last message; the reported time is 0.010 before that start.
                    var vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)iSignalType.VRECT, powerTransfer.qIMsgs.Last().dStartTime - 0.020, 0.010);
                    vr = Math.Round(vr, 2);
                    // Only the final voltage is judged here: above 20 gives FailContinue with a
                    // measurement, otherwise the result fails with the 240 packet description.
                    if (vr > 20)
                    {
                        result.UpdateTestDesc($"BSUT exceeded 20V measured Vr is {StaticHelpers.FormatVolt(vr)} at {StaticHelpers.FormatTime(powerTransfer.qIMsgs.Last().dStartTime - 0.010)}");
                        result.UpdateTestResult(AppFrameWork.TestResult.FailContinue);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Meas1, (powerTransfer?.qIMsgs?.Last()?.dStartTime - 0.020).ToString(), vr));
                    }
                    else
                    {
                        result.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                        result.UpdateTestDesc($"Tester unable to send 240 Control error packets in final step");
                    }
                }
                else
                {
                    // Two descriptions are written in a row; what the second does to the first
                    // depends on UpdateTestDesc.
                    result.UpdateTestDesc($"BSUT couldnot enter into Power Transfer Phase with 240 Control error packets");
                    result.UpdateTestDesc($"TPR failed to switch 820 Ohm");
                    result.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                }
                // In this branch only result, number 1, is added.
                testobj.AddTest(result, true);
            }
            return bRet;
        }

        //---------------------------------------------------------------------------------------------
        ///<summary>Qi Testcase Statues detection steps Returns StatusMessage class object
        ///This method add all the Status message portion to List of StatusMessageElement</summary> 
        /// Returns      :StatusMessage - object added with all statemessageelements in respective testcase
        public StatusMessage AddStatusMsgs()
        {
            // Builds the status steps the wait in RUN_6_2_19 reports on: first a control error
            // packet, then a hardware peripheral control packet for an 820 ohm load, each with the
            // text shown to the user.
            List<StatusMessageElement> _statusele = new List<StatusMessageElement>();
            StatusMessageElement obj1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Ping_Mode);
            obj1.strReceivedExpData = "Tester established Communication with BSUT.";
            obj1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            _statusele.Add(obj1);

            StatusMessageElement obj2 = new StatusMessageElement(MsgType.HW_Peripheral_Control, true, 2, MsgDecodedEnum.Ping_Mode);
            obj2.EloadinOhms = 820;
            obj2.strReceivedExpData = "Tester draws Load of 820 ohms.";
            _statusele.Add(obj2);

            StatusMessage status = new StatusMessage(_statusele, 3);
            return status;
        }
        //---------------------------------------------------------------------------------------------
        ///<summary> This Method Executed the testcase 6.2.19 main steps</summary>
        // Returns        : bool - True or False 
        public bool RUN_6_2_19()
        {
            bool bRet = false;
            // Incremented before the service starts so each run, reruns included, gets its own
            // service name.
            icount++;
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), null, false, 223);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.EPP_TPR_TX1);
            // Enables the slow fixed control error increment; ExecuteTestcase turns it off again
            // when the user skips.
            ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true);
            ObjComm.StartTestCase_V_1_3(19, CoilType.EPP_TPR_TX1, SectionID.BSection1_5W_EPP, true, false);
            // The user removes and then replaces the coil before the wait begins.
            ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.Default, true, true);
            ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.EPP_TPR_TX1, true, true);

            // Waits with the five-minute delay constant, 240 and the status steps; a true result
            // restarts the whole sequence recursively with a new count, and every level, this one
            // included, still adds its own validation helper afterward.
            if (ObjComm.waitforvalidMsgs_5_4_10(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, 240, AddStatusMsgs(), testCase.TestId, icount))
            {
                RUN_6_2_19();
            }
            // Stores the capture from Getupdatedmsgs, tagged with the EPP_TPR_TX1 coil, for
            // ValidateTest.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.EPP_TPR_TX1));
            return bRet;
        }
    }
}
