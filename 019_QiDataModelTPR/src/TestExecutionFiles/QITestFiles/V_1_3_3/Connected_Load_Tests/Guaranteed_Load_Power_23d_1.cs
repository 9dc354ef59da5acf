/*
 * Runs and grades a connected-load test against a TPR coil. When the test case is selected,
 * ExecuteTestcase drives the tester through detection and the subtest inside a
 * Start_Service/Stop_Service bracket. It waits for the messages listed by AddStatusMsgs_D and
 * stores the captured messages as one QIvalidationhelper. ValidateTest passes the first stored
 * helper to ValidateSubTest, or marks the test NotTested when nothing was captured.
 * ValidateSubTest splits the captured messages into Qi packets and assertion messages, finds the
 * 127 ohm and 75 ohm load switches, and grades seven numbered sub-results from the control error
 * packets around those switches and from rectified voltage readings taken after them, with
 * GetGarenteedpowerCEpakets and Getindexofmsgaftertime choosing the packets the readings are taken
 * against.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    /// <seealso cref="QiDataModelTPR.TestExecutionFiles.TCExecutionAbstract" />
    class Guaranteed_Load_Power_23d_1 : TCExecutionAbstract
    {
        /// <summary>
        /// Previous the execution check.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }


        /// <summary>
        /// Previous the validation check.
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            // Returns true unconditionally; this test sets no preconditions of its own.
            return true;
        }

        /// <summary>
        /// Executes the testcase.
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool OverallTcResult = false;
            // Start_Service and Stop_Service are called with the same test id and bracket the
            // whole run, so Stop_Service is reached whether or not the test case is selected.
            this.ObjComm.Start_Service(this.testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                this.ObjComm.StartTestCase_V_1_3(10, CoilType.TPR, SectionID.TestProcedureSectionID);
                this.ObjComm.Pol_UserInteractions(TestAction.WaitingForDetection, CoilType.T1, true, true);
                this.ObjComm.Pol_UserInteractions(TestAction.ProceedWithSubtest, CoilType.TPR, true, true, false);
                // Hands the three expected status messages from AddStatusMsgs_D to the wait,
                // together with the timing parameter and update count held by ObjComm.
                this.ObjComm.waitforvalidMsgs(60, this.ObjComm.QITimingParameters._5_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs_D());
                // Whatever messages were captured are wrapped in one helper with the default
                // ComplianceSubtestEnum; ValidateTest reads only the first entry of
                // qIvalidationhelpers.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.TPR));
            }          
            this.ObjComm.Stop_Service(this.testCase.TestId.ToString());
            return OverallTcResult;
        }

        /// <summary>
        /// Validates the test.
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool OverallTcResult = false;
            // An empty list means ExecuteTestcase did not run its subtest, for example when the
            // test case was not selected, so there is nothing to grade.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its sub-results to TestResultObject; only the first stored
                // helper is graded, even if several were stored.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return OverallTcResult;
        }

        /// <summary>
        /// Validates the sub test.
        /// </summary>
        /// <param name="testobj">The testobj.</param>
        /// <param name="QiPktData">The qi packet data.</param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool OverallTestResult = false;
            // Seven sub-results are created up front, numbered 1 to 7. When phase packets are
            // found, they are added to testobj in the order 1, 2, 3, 5, 6, then 4, then 7.
            // Sub-result 4 is added only if a run of ten matching control error packets follows
            // the 75 ohm switch.
            QITestResult test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish Communication with BSUT and Regulate Vr(7.5V) ", 1);
            QITestResult test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 127ohms Load ", 2);
            QITestResult test3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 75ohms Load", 3);
            QITestResult test4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage Vr", 4);

            QITestResult test5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets", 5);
            QITestResult test6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets", 6);
            QITestResult test7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets after applying 75 ohms Load", 7);

            // ValidateBSUT_PTC receives test1 and the phase control data; on false, only test1 is
            // added, marked NotTested, and no load checks run.
            if (this.ObjComm.objhelper.ValidateBSUT_PTC(test1, QiPktData.QIPhaseControl, 7.5, 2, false, true))
            {

                testobj.AddTest(test1);
                // If no packets come back for the phase, only sub-result 1 ends up recorded.
                List<iMsg> qigarenteedpowermsgs = this.ObjComm.objhelper.GetAppropiatePhasepackets(testobj, QiPktData, 75, 120);

                if (qigarenteedpowermsgs.Count> 0)
                {

                    var iQipackets = new List<QIMsg>();


                    // Qi packets and assertion messages are separated once, so the load searches
                    // and the control error searches each scan only their own kind.
                    foreach (var m in qigarenteedpowermsgs)
                        if (m.msgCategory == MsgCategory.QiPkt)
                            iQipackets.Add((QIMsg)m);

                    List<AssersionMsg> Asrmessages = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.AssertMsg).Cast<AssersionMsg>().ToList();

                   
                    // The 127 ohm switch is located first; its start time bounds the control error
                    // packets checked for sub-result 5.
                    AssersionMsg asr127ohms = ObjComm.objhelper.GetloadMessage(Asrmessages, 127, EloadMode.isResistLoad);
                    if (asr127ohms != null)
                    {
                        test2.UpdateTestResult(TestResult.PASS);
                        test2.UpdateTestDesc("TPR_1D Switched its load to 127ohms at: " + StaticHelpers.FormatTime(asr127ohms.dStartTime, Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test2, asr127ohms.GlobalPktIndex, asr127ohms.dStartTime, asr127ohms.dStopTime);
                    }
                    else
                    {
                        // A missing switch leaves sub-result 2 NotTested, while the dependent
                        // sub-results 5 and 6 are marked FAIL below.
                        test2.UpdateTestResult(TestResult.NotTested);
                        test2.UpdateTestDesc("TPR_1D could not switched its load to 127ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(test2);

                    if (asr127ohms != null)
                    {
                        // Only Control_Error packets that start strictly before the 127 ohm switch
                        // count; a packet starting at exactly the switch time is excluded.
                        var LstCEbefore127 = iQipackets.FindAll(x => x.msgType == MsgType.Control_Error && x.dStartTime< asr127ohms.dStartTime);
                        // Asks for a run of at least 10 consecutive packets whose value is -1, 0
                        // or +1; a null result or a shorter run fails sub-result 5.
                        var cEpacks = this.ObjComm.objhelper.GetMaxConsitiveCEVal(LstCEbefore127, 10, new List<double>() { -1, 0, 1 });
                        if (cEpacks != null)
                        {
                            if (10 <= cEpacks.Count)
                            {
                                test5.UpdateTestDesc("Sequence of Control Error packets with -1, 0, +1 sent before " + asr127ohms.MsgDesc);
                                test5.UpdateTestResult(TestResult.PASS);

                                // The recorded span runs from the first packet's start to the last
                                // packet's stop and is indexed by the first packet.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test5, cEpacks.First().GlobalPktIndex, cEpacks.First().dStartTime, cEpacks.Last().dStopTime);
                            }
                            else
                            {
                                test5.UpdateTestDesc("Control Error packets with -1, 0, +1 count before " + asr127ohms.MsgDesc + " load is less than 10");
                                test5.UpdateTestResult(TestResult.FAIL);
                                // With no qualifying run, the timing is pinned to the switch
                                // itself, using its start time as both start and stop.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test5, asr127ohms.GlobalPktIndex, asr127ohms.dStartTime, asr127ohms.dStartTime);
                            }
                        }
                        else
                        {
                            test5.UpdateTestDesc("10 Control Error packets with -1, 0, +1  was not found before " + asr127ohms.MsgDesc);
                            test5.UpdateTestResult(TestResult.FAIL);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test5, asr127ohms.GlobalPktIndex, asr127ohms.dStartTime, asr127ohms.dStartTime);
                        }
                    }
                    else
                    {
                        test5.UpdateTestDesc("Load 127ohms was not applied");
                        test5.UpdateTestResult(TestResult.FAIL);
                    }

                    AssersionMsg asr75ohms = ObjComm.objhelper.GetloadMessage(Asrmessages, 75, EloadMode.isResistLoad, 127);
                    if (asr75ohms != null)
                    {
                        // Sub-result 3 follows the same pattern as sub-result 2: NotTested rather
                        // than FAIL when the switch is not found.
                        test3.UpdateTestResult(TestResult.PASS);
                        test3.UpdateTestDesc("TPR_1D Switched its load to 75ohms at:" + StaticHelpers.FormatTime(asr75ohms.dStartTime, Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test3, asr75ohms.GlobalPktIndex, asr75ohms.dStartTime, asr75ohms.dStopTime);
                    }
                    else
                    {
                        test3.UpdateTestResult(TestResult.NotTested);
                        test3.UpdateTestDesc("TPR_1D could not switched its load to 75ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(test3);


               
                    // Validate the CE packets between 127 and 75 ohms as per CTS 1.0 requirement
                    if (asr127ohms != null)
                    {
                        if (asr75ohms != null)
                        {
                            // ValidateCEbetweenLoad receives test6 with all Qi packets and both
                            // switch messages; it is reached only when both switches were found.
                            ObjComm.objhelper.ValidateCEbetweenLoad(test6, iQipackets, asr127ohms, asr75ohms);

                        }
                        else
                        {
                            test6.UpdateTestDesc("Load 75ohms was not applied");
                            test6.UpdateTestResult(TestResult.FAIL);
                        }

                    }
                    else
                    {
                        test6.UpdateTestDesc("Load 127ohms was not applied");
                        test6.UpdateTestResult(TestResult.FAIL);
                    }

                    testobj.AddTest(test5);
                    testobj.AddTest(test6);

                    //After applying 75ohm load check 7.5V 
                    double mVr = 0;

                    // mVr keeps the latest reading taken; it stays 0 when no reading is taken,
                    // which later selects NotTested instead of FAIL.
                    if (asr75ohms!=null)
                    {
                        // Keeps Qi packets that start after the 75 ohm switch and before the last
                        // captured message stops; the Cast relies on QiPkt-category messages being
                        // QIMsg, as the loop above does.
                        var temp = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QiPkt 
                        && x.dStartTime > asr75ohms.dStartTime 
                        && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList();

                        var iQipackets2 = temp.FindAll(x=>x.msgType== MsgType.Control_Error);

                        // Ten packets are required before searching for a run of ten; below ten,
                        // sub-result 7 fails and sub-result 4 is not added.
                        if (10 <= iQipackets2.Count)
                        {
                            var cEpacks2 = this.ObjComm.objhelper.GetMaxConsitiveCEVal(iQipackets2, 10, new List<double>() { -1, 0, 1 });
                            if (cEpacks2 != null)
                            {
                                if (10 <= cEpacks2.Count)
                                {
                                    
                                    // Here the timing is indexed by the last packet of the run,
                                    // whereas sub-result 5 uses the first.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(test7, cEpacks2.Last().GlobalPktIndex, cEpacks2.First().dStartTime, cEpacks2.Last().dStopTime);
                                    
                                    test7.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 75ohms");
                                    test7.UpdateTestResult(TestResult.PASS);

                                    // Readings start from the first captured message whose start
                                    // time is at or after the last run packet's start, so that
                                    // packet itself is included. From there on, only -1, 0 and +1
                                    // control error packets are kept.
                                    var qigarenteedpowermsgsdata = GetGarenteedpowerCEpakets(qigarenteedpowermsgs, Getindexofmsgaftertime(qigarenteedpowermsgs,cEpacks2.Last().dStartTime));
                                    QIMsg issueelm = null;
                                    for (int index = 0; index < qigarenteedpowermsgsdata.Count; index++)
                                    {
                                        // For each candidate packet, its stop time plus 0.1 and
                                        // the value 0.02 are passed to GetAverageValue on the
                                        // rectified voltage channel.
                                        mVr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, qigarenteedpowermsgsdata[index].dStopTime+0.1, 0.02);

                                        // The accepted window is 7.35 to 7.65 V inclusive. For
                                        // example, 7.40 stops the search at this packet, while
                                        // 7.70 moves on to the next packet and leaves mVr holding
                                        // 7.70.
                                        if (mVr >= 7.35 && mVr <= 7.65)
                                        {
                                            issueelm = qigarenteedpowermsgsdata[index];
                                            break;
                                        }
                                    }

                                    // If no packets were collected, sub-result 4 is added below
                                    // without being updated.
                                    if (qigarenteedpowermsgsdata?.Count>0)
                                    {
                                        if (issueelm == null)
                                        {
                                            // After a failed search, mVr holds the reading for the
                                            // last packet; an exact 0 is read as no measurement,
                                            // so a last reading of 0 V gives NotTested.
                                            if (mVr != 0)
                                            {
                                                test4.UpdateTestResult(TestResult.FAIL);
                                                test4.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 7.5V, Measured regulated Voltage is "
                                                + StaticHelpers.FormatVolt(mVr, Units.VOLTS, 3) + " Limits [7.35V ~ 7.65V]");

                                                // The failure measurement is stamped with the last
                                                // collected packet's start time, the packet whose
                                                // reading mVr holds.
                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Vr, qigarenteedpowermsgsdata?.Last()?.dStartTime.ToString(), mVr, Measurement_Unit.Volt, Measurement_Unit_Prefix.PlainText));

                                            }
                                            else
                                            {
                                                test4.UpdateTestResult(TestResult.NotTested);
                                                test4.UpdateTestDesc("Tester unable to measure rectified voltage");
                                            }
                                        }
                                        else
                                        {
                                            test4.UpdateTestResult(TestResult.PASS);
                                            test4.UpdateTestDesc("TPR regulated Rectified voltage Vr to 7.5V, Measured regulated Voltage is "
                                            + StaticHelpers.FormatVolt(mVr, Units.VOLTS, 3) + " Limits [7.35V ~ 7.65V]"
                                            + ", Measured time is: " + StaticHelpers.FormatTime(issueelm.dStopTime + 0.1));

                                            // The recorded timing covers the packet whose reading
                                            // passed, while the reported measured time is that
                                            // packet's stop time plus 0.1.
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(test4, issueelm.GlobalPktIndex, issueelm.dStartTime, issueelm.dStopTime);
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Vr, issueelm?.dStartTime.ToString(), mVr, Measurement_Unit.Volt, Measurement_Unit_Prefix.PlainText));
                                        }
                                    }
                                    

                                    testobj.AddTest(test4);
                                }
                                else
                                {                                   

                                    test7.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[7.35V ~ 7.65V]");
                                    test7.UpdateTestResult(TestResult.FAIL);

                                }
                            }
                            else
                            {
                                test7.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[7.35V ~ 7.65V]");
                                test7.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            test7.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[7.35V ~ 7.65V]");
                            test7.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // When the 75 ohm switch is missing, sub-result 7 is NotTested rather than
                        // FAIL and sub-result 4 is never added.
                        test7.UpdateTestDesc("Tester failed to apply 75ohms");
                        test7.UpdateTestResult(TestResult.NotTested);

                    }

                    testobj.AddTest(test7);


                }
            }
            else
            {
                test1.UpdateTestResult(TestResult.NotTested);
                test1.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 7.5V ");
                testobj.AddTest(test1);
            }

            return OverallTestResult;
         }
         /// <summary>
        /// Gets the garenteedpowercepakets.
        /// </summary>
        /// <param name="msgs">The MSGS.</param>
        /// <param name="istartind">The istartind.</param>
        /// <returns></returns>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            // Scans msgs from istartind to the end and keeps, in order, Control_Error Qi packets
            // whose decoded value is -1, 0 or +1. An istartind equal to msgs.Count, which
            // Getindexofmsgaftertime returns when no message qualifies, yields an empty list.
            var ListQimsgs = new List<QIMsg>();

            // An exception during the scan returns the packets gathered before it.
            try
            {
                for (int index = istartind; index < msgs.Count; index++)
                {
                    QIMsg qimsg = null;
                    //Filter Qicategory messages
                    if (msgs[index].msgCategory == MsgCategory.QiPkt)
                    {
                        qimsg = (QIMsg)msgs[index];
                        if (qimsg.msgType == MsgType.Control_Error)
                        {
                            // Packets without a decoded control error element are skipped.
                            QIMsgElement elementCE1 = ObjComm.objhelper.GetQIdecodedElement(qimsg.iMsgElements, MsgDecodedEnum.ControlErrorVal);
                            if (elementCE1 != null)
                            {
                                // The raw value is read as a signed byte, so 0xFF becomes -1 and
                                // 0x01 becomes +1; any other value is dropped.
                                var cE1val = StaticHelpers.ConvertTwosComplementByteToInteger((byte)elementCE1.ParamValue);

                                if( cE1val == 0 ||cE1val == 1 || cE1val == -1)
                                {
                                    ListQimsgs.Add(qimsg);
                                }
                            }
                        }
                    }
                }

                if (ListQimsgs.Count > 0)
                {
                    return ListQimsgs;
                }
            }
            catch (Exception ex)
            {

            }
            return ListQimsgs;
        }
        /// <summary>
        /// Gets the indexofmsgaftertime.
        /// </summary>
        /// <param name="msgs">The MSGS.</param>
        /// <param name="dtime">The dtime.</param>
        /// <returns></returns>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            // Returns the index of the first message starting at or after dtime. With start times
            // 1.0, 2.0, 3.0, a dtime of 2.0 gives 1, 2.5 gives 2, and 4.0 gives 3, which is
            // msgs.Count. An empty list gives 0, which also equals msgs.Count.
            int istartind = 0;
            if (msgs.Count > 0)
            {
                bool icontains = false;
                for (int index = 0; index < msgs.Count; index++)
                {
                    if(msgs[index].dStartTime>=dtime)
                    {
                        istartind = index;
                        icontains = true;
                        break;
                    }
                }
                if(!icontains)
                    istartind = msgs.Count;

            }
            return istartind;
        }

        /// <summary>
        /// Adds the status MSGS.
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs_D()
        {
            // Three expected entries are listed with ids 1 to 3: a control error packet for
            // communication, then assertion messages for the 127 and 75 ohm loads that
            // ValidateSubTest later searches for.
            List<StatusMessageElement> SetupMessages = new List<StatusMessageElement>();
            var statusMsg1 = new StatusMessageElement(MsgType.Control_Error, false, 1) {strReceivedExpData = "Tester established Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" };
            SetupMessages.Add(statusMsg1);
            var statusMsg2 = new StatusMessageElement(MsgType.AssertMsg, true,2) { EloadinOhms = 127,  strReceivedExpData = "Tester draws Load of 127 ohms." };
            SetupMessages.Add(statusMsg2);
            var statusMsg3 = new StatusMessageElement(MsgType.AssertMsg, true, 3) { EloadinOhms = 75, strReceivedExpData = "Tester draws Load of 75 ohms." };
            SetupMessages.Add(statusMsg3);
            // The 3 passed to StatusMessage matches the number of entries in the list.
            return new StatusMessage(SetupMessages,3);
        }
    }
}
