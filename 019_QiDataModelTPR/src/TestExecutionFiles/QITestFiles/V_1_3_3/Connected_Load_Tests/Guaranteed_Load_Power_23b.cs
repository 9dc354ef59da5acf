/*
 * Drives a connected-load test in which the tester is asked to start charging, the message stream
 * is captured while the load steps from 16 ohms to 8.7 ohms, and the capture is then graded.
 * ExecuteTestcase starts the service, issues the test start and charging interactions, waits for
 * the milestones built by AddStatusMsgs_B, and stores the captured messages as one validation
 * helper. ValidateTest passes that helper to ValidateSubTest, which records sub-results for
 * communication, each load switch, the control error sequences and the rectified voltage Vr.
 * GetGarenteedpowerCEpakets and Getindexofmsgaftertime choose the control error packets after
 * which Vr is sampled. ExecuteTestcase has to run before ValidateTest, because qIvalidationhelpers
 * is filled only there.
 */
using AppFrameWork;
using WelriNo;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
	/// <summary>
	/// ObjComm, testCase and qIvalidationhelpers are not declared in this class and are reached
	/// through the TCExecutionAbstract base, so every method here shares their state.
	/// </summary>
	public class Guaranteed_Load_Power_23b : TCExecutionAbstract
	{
		public override void PreExecutionCheck()
		{
		}

		/// <summary>
		/// Returning true means no precondition here can stop validation.
		/// </summary>
		public override bool PreValidationCheck()
		{
			return true;
		}

		public override bool ExecuteTestcase()
		{
            bool result = false;
            // The service is started for this test's id and is stopped again at the end of the
            // method whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false,223);
            // Only a selected test runs the interactions and captures messages; otherwise
            // qIvalidationhelpers stays empty and ValidateTest reports UT.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(8, CoilType.RX, SectionID.Section_3_6_4_PingResponseAnalysis_V_1_3, false, true, null, false, -1, true, 0, false);
                // Charging is stopped on the TX side before the user is asked to start charging on
                // the RX side.
                ObjComm.Pol_UserInteractions(TestAction.StopCharging_V_1_3, CoilType.TX, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.StartCharging_V_1_3, CoilType.RX, true, true, false);

                // Waits for the three milestones from AddStatusMsgs_B (communication, 16 ohm load,
                // 8.7 ohm load), bounded by ObjComm's five-minute timing parameter.
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs_B());
                // The captured messages are stored as Subtest1 for RX; ValidateTest reads only the
                // first helper in the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, CoilType.RX));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
		
            return result;
        }
             

		public override bool ValidateTest()
		{
            bool result = false;
            // An empty helper list means nothing was captured, so the result becomes UT rather
            // than FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's own TestResult after ValidateSubTest has added its
                // sub-results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.UT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun",-1);
            }
            return result;
        }

        /// <summary>
        /// Builds seven numbered sub-results and adds them to testobj in the order StubTest1,
        /// StubTest2, StubTest3, Test6, Test7, Test5 and Test8, with Test5 added only when at least
        /// ten suitable control error packets follow the 8.7 ohm switch. Test5 carries number 4 and
        /// Test8 carries number 7, so numbers and variable names differ.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            QITestResult StubTest1 =   new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Establish_Communication_with_BSUT_and_Regulate_Vr(7V) ", 1);
			QITestResult StubTest2 =   new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Set TPR to 16 ohms Load ",2);
            QITestResult StubTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Set TPR to 8.7ohms Load", 3);
			QITestResult Test5 =   new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure rectified voltage Vr", 4);
			QITestResult Test6 =   new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify control error packets", 5);
			QITestResult Test7 =   new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify control error packets",6);
			QITestResult Test8 =   new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify control error packets after applying 8.7 ohms Load", 7);

            // Communication is checked against the phase control data with 7, matching the 7V in
            // StubTest1's title; on failure only StubTest1 is added, as UT.
            if (ObjComm.objhelper.ValidateBSUT_PTC(StubTest1, QiPktData.QIPhaseControl, 7, 2))
            {
                testobj.AddTest(StubTest1);
                // Messages for the phase are fetched with 8.7 and 120 as arguments; when none come
                // back, only StubTest1 is recorded.
                List<iMsg> qigarenteedpowermsgs = ObjComm.objhelper.GetAppropiatePhasepackets(testobj, QiPktData, 8.7, 120);

                if (qigarenteedpowermsgs.Count > 0)
                {
                   
                    // The phase messages are split into QI packets, used for control error checks,
                    // and assertion messages, in which the load switches are looked up.
                    List<QIMsg> Sptmsgs = new List<QIMsg>();
                    foreach (iMsg msg in qigarenteedpowermsgs)
                     if (msg.msgCategory == MsgCategory.QIMsg)   
                         Sptmsgs.Add((QIMsg) msg);

                    List<AssersionMsg> qiloadmsgs = qigarenteedpowermsgs.FindAll((x) => x.msgCategory == MsgCategory.Assertion).Cast<AssersionMsg>().ToList();

                    // A null result means no 16 ohm switch was found, which gives UT for StubTest2
                    // and Test6 instead of FAIL.
                    var asr16ohms = ObjComm.objhelper.GetloadMessage(qiloadmsgs, 16, EloadMode.LOAD_8);

                    if (asr16ohms != null)
                    {
                        StubTest2.UpdateTestResult(TestResult.PASS);
                        StubTest2.UpdateTestDesc("TPR_1B Switched its load to 16ohms at: " + StaticHelpers.FormatTime(asr16ohms.dStartTime, Units.SECONDS), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(StubTest2, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStopTime);  
                    }
                    else
                    {
                        StubTest2.UpdateTestResult(TestResult.UT);
                        StubTest2.UpdateTestDesc("TPR_1B could not switched its load to 16ohms.verify setup and re-run.", -1);
                    }                 

                    testobj.AddTest(StubTest2);

                    // verify 16 ohms load Control errors
                    if (asr16ohms != null)
                    {
                        
                        // Only control error packets that start strictly before the 16 ohm switch
                        // count toward Test6.
                        var premsgs16ohms = Sptmsgs.FindAll((x) => x.msgType == MsgType.Control_Error && x.dStartTime < asr16ohms.dStartTime);
                        // Looks for a run of at least 10 consecutive control error values drawn
                        // from -1, 0 and +1; a null result and a shorter run both give UT.
                        var cevaluesreq16ohms = ObjComm.objhelper.GetMaxConsitiveCEVal(premsgs16ohms, 10, new List<double> { -1, 0, 1 });

                        if (cevaluesreq16ohms != null)
                        {
                            if (cevaluesreq16ohms.Count >= 10)
                            {
                                Test6.UpdateTestDesc("Sequence of Control Error packets with -1, 0, +1 sent before " + asr16ohms.MsgDesc, -1);
                                Test6.UpdateTestResult(TestResult.PASS);
                                // The timing spans from the first packet's start to the last
                                // packet's stop of the run found.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Test6, cevaluesreq16ohms.First().GlobalPktIndex, cevaluesreq16ohms.First().dStartTime, cevaluesreq16ohms.Last().dStopTime);
                            }
                            else
                            {
                                Test6.UpdateTestDesc("Control Error packets with -1, 0, +1 count before " + asr16ohms.MsgDesc + " load is less than 10", -1);
                                Test6.UpdateTestResult(TestResult.UT);
                                // Without a full run, the timing is pinned to the 16 ohm switch
                                // start as a zero-length span.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Test6, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                            }
                        }

                        else
                        {
                            Test6.UpdateTestDesc("10 Control Error packets with -1, 0, +1 was not found before " + asr16ohms.MsgDesc, -1);
                            Test6.UpdateTestResult(TestResult.UT);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Test6, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                        }

                    }
                    else
                    {
                        Test6.UpdateTestDesc("Load 16ohms was not applied", -1);
                        Test6.UpdateTestResult(TestResult.UT);
                    }

                    // The 8.7 ohm switch is looked up with 16 passed as an extra argument after
                    // the load mode.
                    var asr87ohms = ObjComm.objhelper.GetloadMessage(qiloadmsgs, 8.7, EloadMode.LOAD_8, 16);

                    if (asr87ohms != null)
                    {
                        StubTest3.UpdateTestResult(TestResult.PASS);
                        StubTest3.UpdateTestDesc("TPR_1B Switched its load to 8.7ohms at:" + StaticHelpers.FormatTime(asr87ohms.dStartTime, Units.SECONDS), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(StubTest3, asr87ohms.GlobalPktIndex, asr87ohms.dStartTime, asr87ohms.dStopTime);
                    }
                    else
                    {
                        StubTest3.UpdateTestResult(TestResult.UT);
                        StubTest3.UpdateTestDesc("TPR_1B could not switched its load to 8.7ohms.verify setup and re-run.", -1);
                    }

                    testobj.AddTest(StubTest3);

                    // Test7 is graded by ValidateCEbetweenLoad only when both load switches were
                    // found; otherwise it is UT and names the missing load.
                    if (asr16ohms != null)
                    {
                        if (asr87ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(Test7, Sptmsgs, asr16ohms, asr87ohms);
                        }
                        else
                        {
                            Test7.UpdateTestDesc("Load 8.7ohms was not applied", -1);
                            Test7.UpdateTestResult(TestResult.UT);
                        }
                    }
                    else
                    {
                        Test7.UpdateTestDesc("Load 16ohms was not applied", -1);
                        Test7.UpdateTestResult(TestResult.UT);
                    }

                    testobj.AddTest(Test6);
                    testobj.AddTest(Test7);

                    // Stays 0 when no voltage sample is taken, and later code treats 0 as "unable
                    // to measure".
                    double dMeasuredvoltage = 0;

                    if (asr87ohms != null)
                    {

                        // QI packets that start after the 8.7 ohm switch and before the stop time
                        // of the last phase message.
                        var Postsptmsgs = qigarenteedpowermsgs.FindAll((x) => x.msgCategory == MsgCategory.QIMsg && x.dStartTime > asr87ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList();
                        var postcevaluesreq = Postsptmsgs.FindAll((x) => x.msgType == MsgType.Control_Error);


                        // Fewer than 10 control error packets after the switch gives FAIL for
                        // Test8; all three FAIL branches here use the same text.
                        if (postcevaluesreq.Count >= 10)
                        {

                            var cevaluesreq = ObjComm.objhelper.GetMaxConsitiveCEVal(postcevaluesreq, 10, new List<double> { -1, 0, 1 });

                            if (cevaluesreq != null)
                            {
                                if (cevaluesreq.Count >= 10)
                                {

                                    // Unlike Test6, the packet index mapped here is the last
                                    // packet's index, while the timing still spans the whole run.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test8, cevaluesreq.Last().GlobalPktIndex, cevaluesreq.First().dStartTime, cevaluesreq.Last().dStopTime);
                                    Test8.UpdateTestDesc("Tester sent Sequence of Control Error packets with 0, -1, +1 sent after applying 8.7ohms", -1);
                                    Test8.UpdateTestResult(TestResult.PASS);

                                    // Scanning starts at the first message that starts at or after
                                    // the run's last packet; when none does, the start index
                                    // equals the list count and no packets are returned.
                                    var postobjcepkts = GetGarenteedpowerCEpakets(qigarenteedpowermsgs, Getindexofmsgaftertime(qigarenteedpowermsgs, cevaluesreq.Last().dStartTime));
                                    QIMsg lastvrmeasurementmsg = null;
                                    for (int i = 0; i < postobjcepkts.Count; i++)
                                    {
                                        // Vr is averaged from data channel 2 at 0.1 seconds after
                                        // each packet's stop, with 0.02 as the averaging argument;
                                        // the loop stops at the first sample inside 6.86V to 7.14V
                                        // (7V plus or minus 2 percent), so 6.90 is accepted and
                                        // 7.20 is not.
                                        dMeasuredvoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, postobjcepkts[i].dStopTime + 0.1, 0.02);
                                        if (dMeasuredvoltage >= 6.86 && dMeasuredvoltage <= 7.14)
                                        {
                                            lastvrmeasurementmsg = postobjcepkts[i];
                                            break;
                                        }
                                    }

                                    // With no candidate packets, Test5 gets no result or
                                    // description here but is still added to testobj below.
                                    if (postobjcepkts?.Count > 0)
                                    {

                                        if (lastvrmeasurementmsg == null)
                                        {
                                            // When no sample was in range, dMeasuredvoltage holds
                                            // the last packet's sample; a nonzero value gives
                                            // FAIL, and 0 gives UT.
                                            if (dMeasuredvoltage != 0)
                                            {
                                                Test5.UpdateTestResult(TestResult.FAIL);
                                                Test5.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 7V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(dMeasuredvoltage, Units.SECONDS, 3) + " Limits [6.86V ~7.14V]", -1);
                                                // The failing measurement is recorded against the
                                                // start time of the last candidate packet.
                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TPR_Vr, postobjcepkts?.Last()?.dStartTime.ToString(), dMeasuredvoltage, Measurement_Unit.Volt,
                           Measurement_Unit_Prefix.None));
                                            }
                                            else
                                            {
                                                Test5.UpdateTestResult(TestResult.UT);
                                                Test5.UpdateTestDesc("Tester unable to measure rectified voltage", -1);

                                            }
                                        }
                                        else
                                        {
                                            Test5.UpdateTestResult(TestResult.PASS);
                                            Test5.UpdateTestDesc("TPR regulated Rectified voltage Vr to 7V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(dMeasuredvoltage, Units.SECONDS, 3) + " Limits [6.86V ~7.14V], Measured time is: " + StaticHelpers.FormatTime(lastvrmeasurementmsg.dStopTime + 0.1, Units.SECONDS), -1);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Test5, lastvrmeasurementmsg.GlobalPktIndex, lastvrmeasurementmsg.dStartTime, lastvrmeasurementmsg.dStopTime);
                                            // The passing measurement is recorded against the
                                            // start time of the packet whose sample fell in range.
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TPR_Vr, lastvrmeasurementmsg?.dStartTime.ToString(), dMeasuredvoltage, Measurement_Unit.Volt,
                           Measurement_Unit_Prefix.None));
                                        }



                                    }

                                    testobj.AddTest(Test5);
                                }
                                else
                                {

                                    Test8.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[6.86V ~ 7.14V]", -1);
                                    Test8.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {

                                Test8.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[6.86V ~ 7.14V]", -1);
                                Test8.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {

                            Test8.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[6.86V ~ 7.14V]", -1);
                            Test8.UpdateTestResult(TestResult.FAIL);
                        }



                    }
                    else
                    {
                        // Test8 is UT when no 8.7 ohm switch was found, and FAIL when the switch
                        // was found but the control error sequence was not.
                        Test8.UpdateTestDesc("Tester failed to apply 8.7ohms", -1);
                        Test8.UpdateTestResult(TestResult.UT);
                    }
                    testobj.AddTest(Test8);

                }



            }
            else
            {
                StubTest1.UpdateTestResult(TestResult.UT);
                StubTest1.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 7V ", -1);
                testobj.AddTest(StubTest1);
            }
          


        
            return result;
        }

        /// <summary>
        /// Returns the QI control error packets from istartind onward whose decoded value, read as
        /// a two's complement byte, is -1, 0 or +1; for example 0xFF reads as -1 and is kept, while
        /// 0x02 reads as 2 and is dropped. Any exception ends the scan early, and the packets
        /// gathered until then are returned.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            List<QIMsg> qicepkts = new List<QIMsg>();
            try
            {

                // An istartind equal to the list count skips the loop, so the result is an empty
                // list.
                for (int j = istartind ; j < msgs.Count; j++)
                {
                    QIMsg currentqimsg = null;

                    if (msgs[j].msgCategory == MsgCategory.QIMsg)
                    {
                        currentqimsg = (QIMsg)msgs[j];
                        if (currentqimsg.msgType == MsgType.Control_Error)
                        {
                            // Packets without a decoded control error value are skipped.
                            var elements = ObjComm.objhelper.GetQIdecodedElement(currentqimsg.iMsgElements, MsgDecodedEnum.Control_Error_Value);
                            if (elements != null)
                            {
                                // ParamValue is cast to byte and then read as a signed value.
                                int controlerrval = StaticHelpers.ConvertTwosComplementByteToInteger((byte)elements.ParamValue);
                                if (controlerrval == 0 || controlerrval == 1 || controlerrval == -1)
                                {                  
                                    qicepkts.Add(currentqimsg);                              
                                }
                            }

                        }
                    }

                }

             
            }
            catch (Exception)
            {

            }

            return qicepkts;
        }


        /// <summary>
        /// Returns the index of the first message whose start time is at or after dtime, the list
        /// count when none is, and 0 for an empty list. With start times 1.0, 2.5 and 4.0, a dtime
        /// of 2.5 gives 1 and a dtime of 5 gives 3.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            int iindex = 0;
            if (msgs.Count > 0)
            {
                bool bIndexChanged = false;
                // The scan runs from the front and stops at the first match, so the list is
                // expected to be ordered by start time.
                for (int i = 0; i < msgs.Count; i++)
                {
                    if (msgs[i].dStartTime >= dtime)
                    {
                        iindex = i;
                        bIndexChanged = true;
                        break;
                    }
                }
                if (!bIndexChanged)
                    iindex = msgs.Count;
            }
            return iindex;
        }

        /// <summary>
        /// Lists the three milestones that waitforvalidMsgs watches for, numbered 1 to 3: a control
        /// error packet for communication, then interaction bit mask packets carrying a 16 ohm and
        /// an 8.7 ohm load.
        /// </summary>
        public StatusMessage AddStatusMsgs_B()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement objst1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Interaction_Bits);
            objst1.strReceivedExpData = "Tester established Communication with BSUT.";
            // Only the communication milestone has a not-received message, which asks the user to
            // adjust the coil.
            objst1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(objst1);
            StatusMessageElement objst2 = new StatusMessageElement(MsgType.MSG_INTERACTION_BIT_MASK, true, 2, MsgDecodedEnum.Interaction_Bits);
            objst2.EloadinOhms = 16;
            objst2.strReceivedExpData = "Tester draws Load of 16 ohms.";
            statusMessageElements.Add(objst2);
            StatusMessageElement objst3 = new StatusMessageElement(MsgType.MSG_INTERACTION_BIT_MASK, true, 3, MsgDecodedEnum.Interaction_Bits);
            objst3.EloadinOhms = 8.7;
            objst3.strReceivedExpData = "Tester draws Load of 8.7 ohms.";
            statusMessageElements.Add(objst3);
            // The count of 3 matches the three elements added above.
            StatusMessage status = new StatusMessage(statusMessageElements, 3);
            return status;
        }





    }
}
