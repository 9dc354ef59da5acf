/*
 * Runs a selection-phase test on the PTX_POW coil. It first reads the Support25W ESDF flag; when
 * the flag is not set, it shows a message and records Error without driving the tester. Otherwise
 * ExecuteTestcase starts the service, sets the load, detaches the PRU and triggers
 * remove-and-replace, waits for the messages listed by AddStatusMsgs, and stores one validation
 * helper. ValidateTest passes that helper to ValidateSubTest. The checks run in order: regulation
 * of Vr near 4.2 V, the 16, 8 and 3.5 ohm load switches, an End Power Transfer packet carrying
 * 0x08, and a count of such packets that judges how often power transfer was entered. Exceptions
 * during validation are written to the debug log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using QiDataModelTPR;

using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    class Selection_Phase : TCExecutionAbstract
    {
        bool support25W = false;
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool blnStatus = false;
            bool blnSupport25W;
            // The extracted flag alone decides whether the tester is driven at all.
            AppFrameWork.AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.Support25W, out blnSupport25W);
            if (blnSupport25W == true)
            {
                //Step 1
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                //Step 2
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Starts the run on the PTX_POW coil in section 11, with the remaining
                    // arguments passed as given.
                    ObjComm.StartTestCase_V_1_3(1, CoilType.PTX_POW, SectionID.Section_11,
                        false,
                        true,
                        null,
                        false,
                        -1,
                        true);
                    // Order matters here: assign the load, detach the PRU, then trigger
                    // remove-and-replace, so each step acts on the state the previous one left.
                    ObjComm.Pol_UserInteractions(TestAction.SetAssignedLoad_V1p3, CoilType.PTX_POW, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.DetachPRU, CoilType.PTX_POW, false, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.TriggerRemove_and_Replace, CoilType.PTX_POW, true, true, false);
                    // Waits for packets against the five expected messages from AddStatusMsgs.
                    ObjComm.waitforvalidMsgs(600, 860, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Only this selected path adds the helper that validation reads from index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PTX_POW));
                }
                // Stop_Service runs only in the supported branch, because the unsupported branch
                // never started the service.
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                FWAppObj.FWHost.ShowMessage("Make sure to Connect 2.5W Power supply and Enable the checkbox in BSUT SDF.", FWAppObj.FWHost.AppDisplayName);
                // The unsupported case is recorded as Error, with a description telling the
                // operator what to connect and enable.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Connect 2.5W Power supply to the BSUT and Enable the checkbox in BSUT SDF.");
            }
            return blnStatus;
        }

        public override bool ValidateTest()
        {
            bool blnStatus = false;
            ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            return blnStatus;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper QiPktData)
        {
            bool retval = false;
            try
            {
                // With no captured helper, the overall result is set to UnKnown and no subtests
                // are added.
                if(qIvalidationhelpers.Count > 0)
                {
                    QIMsg pingMsg = null;
                    double MinLoadReg, MaxLoadReg;
                    MinLoadReg = 4.1; MaxLoadReg = 4.3;
                    QITestResult resLoadReg = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish Communication with BSUT and Regulate Vr(4.2V)", 2);
                    // Checks regulation against a 4.2 target with subtest number 2. On failure
                    // only resLoadReg is added, and every later step is skipped.
                    if(ObjComm.objhelper.ValidateBSUT_PTC(resLoadReg, qIvalidationhelpers[0].QIPhaseControl, 4.2, 2))
                    {
                        
                        qITest.AddTest(resLoadReg, true);

                        
                        QITestResult RECLoad16 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 16ohms Load", 3);
                        // The 16 ohm message's index is used to locate the follow-up control error
                        // packet.
                        AssersionMsg asr16ohms = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 16, EloadMode.OHM, -1);
                        if(ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 16, EloadMode.OHM, -1) !=null)
                        {
                            // A null result fails the 16 ohm step with a control error
                            // description.
                            pingMsg = ObjComm.objhelper.GetControlErrormsgwithvalue0(qIvalidationhelpers[0].allmgs, asr16ohms.iMsgInd);
                            if(pingMsg!=null)
                            {
                                // Averages channels 3 and 2 from 5 s after the packet stops, over
                                // a 1.0 span. For example, a stop at 20.0 s samples from 25.0 s.
                                double powerVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, pingMsg.dStopTime + 5.0, 1.0, "");
                                double voltVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, pingMsg.dStopTime + 5.0, 1.0, "");

                                ModuleHelperTPR.Map_TestResult_Index_Timing(RECLoad16, pingMsg.GlobalPktIndex, pingMsg.dStopTime + 5.0, pingMsg.dStopTime + 5.0);

                                // Above 0.2 on channel 3, the description reports the product of
                                // the two averages; for example, 0.5 and 4.2 print as 2.1.
                                // Otherwise only the result is set.
                                if (powerVal > 0.2)
                                {
                                    RECLoad16.UpdateTestResult(TestResult.PASS);
                                    RECLoad16.UpdateTestDesc("TPR Switched its load to 16ohms. Measured power is :"+ (powerVal*voltVal).ToString("#0.##")+"w ");
                                }
                                else
                                {
                                    RECLoad16.UpdateTestResult(TestResult.PASS);
                                }
                            }
                            else 
                            { 
                                RECLoad16.UpdateTestResult(TestResult.FAIL);
                                RECLoad16.UpdateTestDesc("Tester not received expected Voltage, Control Error value is neither 0 nor 1.");
                            }
                        }
                        else
                        {
                            RECLoad16.UpdateTestResult(TestResult.UnKnown);
                            RECLoad16.UpdateTestDesc("TPR could not switched its load to 16ohms.verify setup and re-run.");
                        }
                        qITest.AddTest(RECLoad16, true);

                        QITestResult RECLoad8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 8ohms Load", 4);
                        AssersionMsg asr8ohms = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 8, EloadMode.OHM, -1);
                        // For 8 ohms only the presence of the load message matters; its timing is
                        // mapped 5 s after the message stops.
                        if (asr8ohms != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(RECLoad8, asr8ohms.GlobalPktIndex, asr8ohms.dStopTime + 5.0, asr8ohms.dStopTime + 5.0);
                            RECLoad8.UpdateTestResult(TestResult.PASS);
                            RECLoad8.UpdateTestDesc("TPR Switched its load to 8ohms.");
                        }
                        else
                        {
                            RECLoad8.UpdateTestResult(TestResult.UnKnown);
                            RECLoad8.UpdateTestDesc("TPR could not switched its load to 8ohms.verify setup and re-run.");
                        }
                        qITest.AddTest(RECLoad8, true);

                        QITestResult RECLoad3p5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 3.5ohms Load", 4);
                        AssersionMsg asr3p5ohms = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 3.5, EloadMode.OHM, -1);
                        // For 3.5 ohms the same presence-only check is used, with timing mapped 5
                        // s after the message stops.
                        if (asr3p5ohms != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(RECLoad3p5, asr3p5ohms.GlobalPktIndex, asr3p5ohms.dStopTime + 5.0, asr3p5ohms.dStopTime + 5.0);
                            RECLoad3p5.UpdateTestResult(TestResult.PASS);
                            RECLoad3p5.UpdateTestDesc("TPR Switched its load to 3.5ohms.");
                        }
                        else
                        {
                            RECLoad3p5.UpdateTestResult(TestResult.UnKnown);
                            RECLoad3p5.UpdateTestDesc("TPR could not switched its load to 3.5ohms.verify setup and re-run.");
                        }
                        qITest.AddTest(RECLoad3p5, true);

                        QITestResult endpowerTESTpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify End Power Transfer Packet", 5);
                        // Takes the first End Power Transfer control packet from the captured
                        // messages.
                        QIMsg eptMsg = ObjComm.objhelper.GetQImessage(qIvalidationhelpers[0].qIMsgs, true, MsgType.End_Power_Transfer, MsgCategory.control, 0, 0);

                        if (eptMsg != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(endpowerTESTpkt, eptMsg.GlobalPktIndex, eptMsg.dStartTime, eptMsg.dStopTime);
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(eptMsg.iMsgElements, MsgDecodedEnum.ENDPOW_END_POWER_TRANSFER);
                            // The step passes only when the decoded end power transfer element
                            // exists and equals 0x08; any other value is UnKnown.
                            if (qIMsgElement != null && qIMsgElement.ParamValue == 0x08)
                            {
                                endpowerTESTpkt.UpdateTestResult(TestResult.PASS);
                                endpowerTESTpkt.UpdateTestDesc("TPR sent End Power transfer packet.");
                            }
                            else
                            {
                                endpowerTESTpkt.UpdateTestResult(TestResult.UnKnown);
                                endpowerTESTpkt.UpdateTestDesc("TPR Could not set 0x08(No Response) on End Power transfer packet.");
                            }
                        }
                        else
                        {
                            // Without any End Power Transfer packet, the method adds this result
                            // and returns early, so the count check is never added.
                            endpowerTESTpkt.UpdateTestResult(TestResult.UnKnown);
                            endpowerTESTpkt.UpdateTestDesc("TPR could not send End Power transfer packet.verify setup and re-run.");
                            qITest.AddTest(endpowerTESTpkt, true);
                            return retval;
                        }
                        qITest.AddTest(endpowerTESTpkt, true);

                        QITestResult atmostThreeEPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power transmitter refrain entering Power transfer Phase atmost three times", 5);
                        List<QIMsg> eptMsgs = new List<QIMsg>();
                        // Scans every captured message and collects each End Power Transfer packet
                        // whose decoded value is 0x08. After each match, the next message decides
                        // the result: LOST_POWER_SIGNAL passes, anything else fails, and later
                        // matches overwrite earlier ones. A match at the very end of the list
                        // leaves the result unchanged.
                        for (int msgCnt = 0; msgCnt < qIvalidationhelpers[0].qIMsgs.Count; msgCnt++)
                        {
                            if (qIvalidationhelpers[0].qIMsgs[msgCnt].msgType == MsgType.End_Power_Transfer)
                            {
                                double dVal = QiPktData.qIMsgs[msgCnt].iMsgElements.GetMsgElement(MsgDecodedEnum.ENDPOW_END_POWER_TRANSFER).DecodedVal;

                                if (dVal == 0x08)
                                {
                                    eptMsgs.Add(qIvalidationhelpers[0].qIMsgs[msgCnt]);
                                    if (msgCnt + 1 < qIvalidationhelpers[0].qIMsgs.Count)
                                    {
                                        if (qIvalidationhelpers[0].qIMsgs[msgCnt + 1].msgType != MsgType.LOST_POWER_SIGNAL)
                                        {
                                            atmostThreeEPT.UpdateTestResult(TestResult.FAIL);
                                            atmostThreeEPT.UpdateTestDesc("BSUT failed to detach after sending EPT/nr");
                                        }
                                        else
                                        {
                                            atmostThreeEPT.UpdateTestResult(TestResult.PASS);
                                            atmostThreeEPT.UpdateTestDesc("BSUT detached after sending EPT/nr at " + StaticHelpers.FormatTime(qIvalidationhelpers[0].qIMsgs[msgCnt + 1].dStartTime, Units.SECONDS));
                                        }
                                    }
                                }
                            }
                        }
                        // Fewer than three collected packets overrides the scan's result with
                        // UnKnown and reports the count; for example, two found yields Received:
                        // 2. Timing spans the first to the last packet when any exist.
                        if (eptMsgs.Count < 3)
                        {
                            atmostThreeEPT.UpdateTestResult(TestResult.UnKnown);
                            atmostThreeEPT.UpdateTestDesc("Insufficient number of EPT/nr received. Expected atmost 3, Received: "+ eptMsgs.Count);
                            if (eptMsgs.Count > 0)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(atmostThreeEPT, eptMsgs[0].GlobalPktIndex, eptMsgs.First().dStartTime, eptMsgs.Last().dStopTime);
                        }
                        else if (eptMsgs.Count == 3)
                        {
                            // With exactly three, any power-transfer-phase packet that starts
                            // after the third one's start fails the step; otherwise it passes.
                            double lastEPTTime = eptMsgs.Last().dStartTime;
                            QIMsg fourthPT = qIvalidationhelpers[0].qIMsgs.Find(msg => (msg.dStartTime > lastEPTTime) && msg.phaseType == Phase_Type.Power_transfer_Phase);
                            if (fourthPT != null)
                            {
                                atmostThreeEPT.UpdateTestResult(TestResult.FAIL);
                                atmostThreeEPT.UpdateTestDesc("BSUT entered the Power Transfer Phase more than three times");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(atmostThreeEPT, fourthPT.GlobalPktIndex, fourthPT.dStartTime, fourthPT.dStopTime);
                            }
                            else
                            {
                                atmostThreeEPT.UpdateTestResult(TestResult.PASS);
                                atmostThreeEPT.UpdateTestDesc("BSUT entered into Power transfer Phase at most three times");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(atmostThreeEPT, eptMsgs.Last().GlobalPktIndex, eptMsgs.Last().dStartTime, eptMsgs.Last().dStopTime);
                            }
                        }
                        else if (eptMsgs.Count > 3)
                        {
                            // More than three collected packets fails the step, and timing is
                            // mapped to the last one.
                            atmostThreeEPT.UpdateTestResult(TestResult.FAIL);
                            atmostThreeEPT.UpdateTestDesc("BSUT entered into Power transfer Phase more than three times");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(atmostThreeEPT, eptMsgs.Last().GlobalPktIndex, eptMsgs.Last().dStartTime, eptMsgs.Last().dStopTime);
                        }
                        qITest.AddTest(atmostThreeEPT, true);
                    }
                    else qITest.AddTest(resLoadReg, true);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.UnKnown);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch(Exception ex)
            {
                // Subtests added before an exception stay recorded, and the method still returns
                // normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_6_2_1_Selection_phase -> ValidateTest() " + ex);
            }
            return retval;
        }
        //Logs to generate End Message and Test Case Report after the execution.
        public StatusMessage AddStatusMsgs()
        {
            // Lists the expected messages in order: communication, three OUT_POW entries for the
            // 16, 8 and 3.5 ohm loads, then an End Power Transfer entry.
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement msgElement1 = new StatusMessageElement(MsgType.Configuration, false, 2);
            msgElement1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            msgElement1.strNotreceivedExpData = "Tester yet to establishes Communication with BSUT, please adjust the coil!";
            statusMsgElements.Add(msgElement1);

            StatusMessageElement msgElement2 = new StatusMessageElement(MsgType.OUT_POW, true, 3);
            // The 16, 8 and 3.5 ohm values here match the loads ValidateSubTest searches for.
            msgElement2.EloadinOhms = 16;
            msgElement2.strReceivedExpData = "Tester draws Load of 16 ohms.";
            statusMsgElements.Add(msgElement2);

            StatusMessageElement msgElement3 = new StatusMessageElement(MsgType.OUT_POW, true, 4);
            msgElement3.EloadinOhms = 8;
            msgElement3.strReceivedExpData = "Tester draws Load of 8 ohms.";
            statusMsgElements.Add(msgElement3);

            StatusMessageElement msgElement4 = new StatusMessageElement(MsgType.OUT_POW, true, 4);
            msgElement4.EloadinOhms = 3.5;
            msgElement4.strReceivedExpData = "Tester draws Load of 3.5 ohms.";
            statusMsgElements.Add(msgElement4);

            // The End Power Transfer entry is last, matching the final checks in ValidateSubTest.
            StatusMessageElement msgElement6 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 7);
            msgElement6.strReceivedExpData = "Tester Sent End of power message, Do not remove TPR#1A from BSUT atleast 10mins.";
            msgElement6.strNotreceivedExpData = "Tester yet to send End of power message!";
            statusMsgElements.Add(msgElement6);
            return new StatusMessage(statusMsgElements, 7);
        }


    }
}
