/*
 * Runs and grades a connected-load test in which the tester steps its resistive load through 16, 8
 * and 5 ohms and checks how the transmitter under test responds. ExecuteTestcase drives the
 * capture: it starts the service, runs the load sequence while waiting on the four-step status
 * list built by AddStatusMsgs_6, and stores the captured messages in qIvalidationhelpers.
 * ValidateTest passes the first stored helper to ValidateSubTest. ValidateSubTest splits those
 * messages into data packets and assertion messages, finds each load switch, checks control error
 * values around each switch and then samples the rectified voltage after the 5-ohm step.
 * ValidateTest depends on qIvalidationhelpers being filled by ExecuteTestcase, so it must run
 * after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;
using JSONMapperEngine;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    class Guaranteed_Load_Power_23f : TCExecutionAbstract
    {
        #region Execute/PreExecution/PreValidation Functions
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetValue = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected test still opens and closes the service but captures nothing.
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(13);
                ObjComm.Pol_UserInteractions();
                ObjComm.Pol_UserInteractions(TestAction.SetTPRLoad);
                // Waits for messages that match the status list from AddStatusMsgs_6: a
                // communication step followed by the 16, 8 and 5 ohm load steps. Whatever
                // Getupdatedmsgs then returns is stored as the single helper that ValidateTest
                // reads.
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_6());
                // The stored helper is tagged ComplianceSubtestEnum.Unknown. Only index 0 is used
                // later, so repeated runs without clearing the list would keep validating the
                // first capture.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bRetValue;
        }

        public override bool ValidateTest()
        {
            bool bRetValue = false;
            //must in Execute
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its subtest results to the test result object. The
                // following line re-applies that object's current TestResult through
                // UpdateTestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list means ExecuteTestcase captured nothing, either because the
                // case was unselected or because no helper was added. The whole test is then
                // failed without running any subtests.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return bRetValue;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetValue = false;
            //Initilaise the variables
            QITestResult QIT_2all = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish Communication with BSUT and Regulate Vr(5V) ", 1);
            QITestResult QIT_16Ohms = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 16ohms Load ", 2);
            QITestResult QIT_8Ohms = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 8ohmsLoad", 3);
            QITestResult QIT_5Ohms = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 5ohmsLoad", 4);
            QITestResult QIT_Vrec = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage Vr", 5);
            QITestResult QIT_16Ohms_CE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets", 6);
            QITestResult QIT_8Ohms_CE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets", 7);
            QITestResult QIT_5Ohms_CE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets", 8);
            QITestResult QIT_5Ohms_2ndCE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets after applying 5 ohms Load", 9);
            // Subtest 1 gates everything else. If phase-control validation with arguments 5 and 2
            // fails, only QIT_2all is reported and no load or voltage subtests are added.
            if (ObjComm.objhelper.ValidateBSUT_PTC(QIT_2all, QiPktData.QIPhaseControl, 5, 2))
            {
                testobj.AddTest(QIT_2all, true);
                // The phase packets fetched here with arguments 5 and 120 feed every later step.
                // If none come back, only subtest 1 is reported.
                var qigarenteedpowermsgs = ObjComm.objhelper.GetAppropiatePhasepackets(testobj, QiPktData, 5, 120);
                if (qigarenteedpowermsgs.Count > 0)
                {
                    //Get all the data packets
                    List<QIMsg> qidatamsgs = new List<QIMsg>();
                    // Each data packet is cast to QIMsg so its msgType and decoded elements can be
                    // read later. Assertion messages are collected separately because the load
                    // switches are found among them.
                    foreach (iMsg msg in qigarenteedpowermsgs)
                        if (msg.msgCategory == MsgCategory.DataPacket)
                            qidatamsgs.Add((QIMsg)msg);
                    //Get all the assertion messages
                    List<AssersionMsg> asrmsg = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.AssertionMsg).Cast<AssersionMsg>().ToList();
                    // A null result means no 16-ohm resistive load assertion was found. Both the
                    // 16-ohm subtest and every control error check that uses it as a boundary then
                    // fail.
                    AssersionMsg asr16ohms = ObjComm.objhelper.GetloadMessage(asrmsg, 16, EloadMode.Resistance);
                    if (asr16ohms != null)
                    {
                        QIT_16Ohms.UpdateTestResult(TestResult.PASS);
                        QIT_16Ohms.UpdateTestDesc("TPR_6 Switched its load to 16ohms at: " + StaticHelpers.FormatTime(asr16ohms.dStartTime, Units.SECONDS), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QIT_16Ohms, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStopTime);
                    }
                    else
                    {
                        QIT_16Ohms.UpdateTestResult(TestResult.FAIL);
                        QIT_16Ohms.UpdateTestDesc("TPR_6 could not switched its load to 16ohms.verify setup and re-run.", -1);
                    }
                    testobj.AddTest(QIT_16Ohms, true);
                    if (asr16ohms != null)
                    {
                        // These are ID3 packets that start strictly before the 16-ohm switch
                        // begins, giving the control error window that precedes the first load
                        // change.
                        var ciel = qidatamsgs.FindAll(x => x.msgType == MsgType.ID3 && x.dStartTime < asr16ohms.dStartTime);
                        // Asks for at least 10 consecutive control error values drawn from -1, 0
                        // and +1. The returned list is either null or checked against 10 below, so
                        // both outcomes count as failure.
                        var ceto16 = ObjComm.objhelper.GetMaxConsitiveCEVal(ciel, 10, new List<double> { -1, 0, 1 });
                        if (ceto16 != null)
                        {
                            if (ceto16.Count >= 10)
                            {
                                QIT_16Ohms_CE.UpdateTestDesc("Sequence of Control Error packets with -1, 0, +1 sent before " + asr16ohms.MsgDesc, -1);
                                QIT_16Ohms_CE.UpdateTestResult(TestResult.PASS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QIT_16Ohms_CE, ceto16.First().GlobalPktIndex, ceto16.First().dStartTime, ceto16.Last().dStopTime);
                            }
                            else
                            {
                                QIT_16Ohms_CE.UpdateTestDesc("Control Error packets with -1, 0, +1 count before " + asr16ohms.MsgDesc + " load is less than 10", -1);
                                QIT_16Ohms_CE.UpdateTestResult(TestResult.FAIL);
                                // On failure the result is pinned to the 16-ohm assertion, with
                                // start and stop both set to its start time. This gives a
                                // zero-length marker instead of a packet range.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QIT_16Ohms_CE, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                            }
                        }
                        else
                        {
                            QIT_16Ohms_CE.UpdateTestDesc("10 Control Error packets with -1, 0, +1 was not found before " + asr16ohms.MsgDesc, -1);
                            QIT_16Ohms_CE.UpdateTestResult(TestResult.FAIL);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QIT_16Ohms_CE, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                        }
                    }
                    else
                    {
                        QIT_16Ohms_CE.UpdateTestDesc("Load 16ohms was not applied", -1);
                        QIT_16Ohms_CE.UpdateTestResult(TestResult.FAIL);
                    }
                    // The 8-ohm lookup is also given 16, the resistance of the step before it.
                    // Likewise the 5-ohm lookup below is given 8.
                    AssersionMsg asr8ohms = ObjComm.objhelper.GetloadMessage(asrmsg, 8, EloadMode.Resistance, 16);
                    if (asr8ohms != null)
                    {
                        QIT_8Ohms.UpdateTestResult(TestResult.PASS);
                        QIT_8Ohms.UpdateTestDesc("TPR_6 Switched its load to 8ohms at:" + StaticHelpers.FormatTime(asr8ohms.dStartTime), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QIT_8Ohms, asr8ohms.GlobalPktIndex, asr8ohms.dStartTime, asr8ohms.dStopTime);
                    }
                    else
                    {
                        QIT_8Ohms.UpdateTestResult(TestResult.FAIL);
                        QIT_8Ohms.UpdateTestDesc("TPR_6 could not switched its load to 8ohms.verify setup and re-run.", -1);
                    }
                    testobj.AddTest(QIT_8Ohms, true);
                    // The 8-ohm control error check needs both the 16-ohm and 8-ohm switches,
                    // because it validates the packets between those two assertions. The first
                    // missing boundary decides the failure text.
                    if (asr16ohms != null)
                    {
                        if (asr8ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(QIT_8Ohms_CE, qidatamsgs, asr16ohms, asr8ohms);
                        }
                        else
                        {
                            QIT_8Ohms_CE.UpdateTestDesc("Load 8ohms was not applied", -1);
                            QIT_8Ohms_CE.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        QIT_8Ohms_CE.UpdateTestDesc("Load 16ohms was not applied", -1);
                        QIT_8Ohms_CE.UpdateTestResult(TestResult.FAIL);
                    }
                    AssersionMsg asr5ohms = ObjComm.objhelper.GetloadMessage(asrmsg, 5, EloadMode.Resistance, 8);
                    if (asr5ohms != null)
                    {
                        QIT_5Ohms.UpdateTestResult(TestResult.PASS);
                        QIT_5Ohms.UpdateTestDesc("TPR_6 Switched its load to 5ohms at:" + StaticHelpers.FormatTime(asr5ohms.dStartTime), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QIT_5Ohms, asr5ohms.GlobalPktIndex, asr5ohms.dStartTime, asr5ohms.dStopTime);
                    }
                    else
                    {
                        QIT_5Ohms.UpdateTestResult(TestResult.FAIL);
                        QIT_5Ohms.UpdateTestDesc("TPR_6 could not switched its load to 5ohms.verify setup and re-run.", -1);
                    }
                    testobj.AddTest(QIT_5Ohms, true);

                    // The 5-ohm control error check depends only on the 8-ohm and 5-ohm switches.
                    // A missing 16-ohm switch alone does not fail it.
                    if (asr8ohms != null)
                    {
                        if (asr5ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(QIT_5Ohms_CE, qidatamsgs, asr8ohms, asr5ohms);
                        }
                        else
                        {
                            QIT_5Ohms_CE.UpdateTestDesc("Load 5ohms was not applied", -1);
                            QIT_5Ohms_CE.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        QIT_5Ohms_CE.UpdateTestDesc("Load 8ohms was not applied", -1);
                        QIT_5Ohms_CE.UpdateTestResult(TestResult.FAIL);
                    }
                    // The three control error subtests are added together here, after all three
                    // load subtests. Their results were decided above.
                    testobj.AddTest(QIT_16Ohms_CE, true);
                    testobj.AddTest(QIT_8Ohms_CE, true);
                    testobj.AddTest(QIT_5Ohms_CE, true);
                    #region agarenteed power measurements
                    // dvrect stays 0 unless a voltage is sampled. The else branch further down
                    // relies on 0 to mean "nothing measured".
                    double dvrect = 0;
                    if (asr5ohms != null)
                    {
                        // Keeps ID3 data packets that start after the 5-ohm switch begins and
                        // before the last phase message ends. These are the candidates for the
                        // post-load control error run.
                        var garenteedpackts = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.DataPacket && x.dStartTime > asr5ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.ID3);
                        // Fewer than 10 candidate packets fails subtest 9 without asking for a
                        // consecutive run.
                        if (garenteedpackts.Count >= 10)
                        {
                            var cetopowersave = ObjComm.objhelper.GetMaxConsitiveCEVal(garenteedpackts, 10, new List<double> { -1, 0, 1 });
                            if (cetopowersave != null)
                            {
                                if (cetopowersave.Count >= 10)
                                {
                                    // Subtest 9 is anchored to the last packet's index, but its
                                    // time span runs from the first to the last packet of the run.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(QIT_5Ohms_2ndCE, cetopowersave.Last().GlobalPktIndex, cetopowersave.First().dStartTime, cetopowersave.Last().dStopTime);
                                    QIT_5Ohms_2ndCE.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 5ohms", -1);
                                    QIT_5Ohms_2ndCE.UpdateTestResult(TestResult.PASS);
                                    // The start index is the first phase message whose start is
                                    // not earlier than the last run packet's start. If that packet
                                    // is in the list, it is itself included.
                                    // GetGarenteedpowerCEpakets then keeps only ID3 packets with
                                    // control error -1, 0 or +1 from that point onward.
                                    var cqinfos = GetGarenteedpowerCEpakets(qigarenteedpowermsgs, Getindexofmsgaftertime(qigarenteedpowermsgs, cetopowersave.Last().dStartTime));
                                    #region Measure and validate  rectified Voltage
                                    QIMsg qimsgrect = null;
                                    //Get the first valid rectified voltage
                                    for (int i = 0; i < cqinfos.Count; i++)
                                    {
                                        // Averages the rectified-voltage channel at the packet's
                                        // stop time plus 0.100, with 0.02 as the further time
                                        // argument. For example, a packet ending at 12.300 is
                                        // sampled at 12.400.
                                        dvrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, cqinfos[i].dStopTime + 0.100, 0.02, "");
                                        // The limits are inclusive. A reading of 4.9 or 5.1
                                        // passes, while 4.89 or 5.11 does not and the loop moves
                                        // on to the next packet.
                                        if (dvrect >= 4.9 && dvrect <= 5.1)
                                        {
                                            qimsgrect = cqinfos[i];
                                            break;
                                        }
                                    }
                                    // If cqinfos is empty, neither branch runs, and QIT_Vrec is
                                    // added with the result it was constructed with.
                                    if (cqinfos?.Count > 0)
                                    {
                                        if (qimsgrect != null)
                                        {
                                            QIT_Vrec.UpdateTestResult(TestResult.PASS);
                                            // The reported time repeats the 0.100 offset, so it is
                                            // the moment that was sampled rather than the packet
                                            // time.
                                            QIT_Vrec.UpdateTestDesc("TPR regulated Rectified voltage Vr to 5V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(dvrect) + " Limits [4.9V ~ 5.1V], Measured time is: " + StaticHelpers.FormatTime(qimsgrect.dStopTime + 0.100), -1);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(QIT_Vrec, qimsgrect.GlobalPktIndex, qimsgrect.dStartTime, qimsgrect.dStopTime);
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Vr_Measured, qimsgrect?.dStartTime.ToString(), dvrect));
                                        }
                                        else
                                        {
                                            // No packet reached the limits, so dvrect holds the
                                            // reading from the last packet tried. That reading is
                                            // still recorded, stamped with the last packet's start
                                            // time, but the result is the enum's default value
                                            // rather than PASS or FAIL.
                                            if (dvrect != 0)
                                            {
                                                QIT_Vrec.UpdateTestResult(default(TestResult));
                                                QIT_Vrec.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 5V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(dvrect) + " Limits [4.9V ~ 5.1V]", -1);
                                                //Add Measurement object
                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Vr_Measured, cqinfos.Last()?.dStartTime.ToString(), dvrect));
                                            }
                                            else
                                            {
                                                // A final reading of exactly 0 is treated as no
                                                // measurement at all.
                                                QIT_Vrec.UpdateTestResult(TestResult.FAIL);
                                                QIT_Vrec.UpdateTestDesc("Tester unable to measure rectified", -1);
                                            }
                                        }
                                    }
                                    #endregion

                                    // Subtest 5 is added only inside this branch. When the
                                    // post-5-ohm run of 10 is not found, the voltage subtest is
                                    // left out of the report.
                                    testobj.AddTest(QIT_Vrec, true);
                                }
                                else
                                {
                                    // The short-run, null-run and too-few-packet cases all set the
                                    // same text and the enum's default result. Only a missing
                                    // 5-ohm switch gives an explicit FAIL.
                                    QIT_5Ohms_2ndCE.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.9V ~ 5.1V]", -1);
                                    QIT_5Ohms_2ndCE.UpdateTestResult(default(TestResult));
                                }
                            }
                            else
                            {
                                QIT_5Ohms_2ndCE.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.9V ~ 5.1V]", -1);
                                QIT_5Ohms_2ndCE.UpdateTestResult(default(TestResult));
                            }
                        }
                        else
                        {
                            QIT_5Ohms_2ndCE.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.9V ~ 5.1V]", -1);
                            QIT_5Ohms_2ndCE.UpdateTestResult(default(TestResult));
                        }
                    }
                    else
                    {
                        QIT_5Ohms_2ndCE.UpdateTestDesc("Tester failed to apply 5ohms", -1);
                        QIT_5Ohms_2ndCE.UpdateTestResult(TestResult.FAIL);
                    }
                    #endregion
                    testobj.AddTest(QIT_5Ohms_2ndCE, true);
                }
            }
            else
            {
                QIT_2all.UpdateTestResult(TestResult.FAIL);
                QIT_2all.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 5V ", -1);
                testobj.AddTest(QIT_2all, true);
            }
            return bRetValue;
        }
        #region Helper
        /// <summary>
        /// Walks msgs from istartind to the end and keeps ID3 data packets whose decoded control
        /// error is -1, 0 or +1. An istartind equal to msgs.Count returns an empty list.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            List<QIMsg> qimsgs = new List<QIMsg>();
            try
            {
                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg qIMsg = null;
                    if (msgs[i].msgCategory == MsgCategory.DataPacket)
                    {
                        qIMsg = (QIMsg)msgs[i];
                        if (qIMsg.msgType == MsgType.ID3)
                        {
                            // Packets with no decoded control error element are skipped rather
                            // than failing the scan.
                            var cekval = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ControlError);
                            if (cekval != null)
                            {
                                // The raw value is read as a signed byte. For example, 0xFF
                                // becomes -1 and is kept, 0x01 becomes +1 and is kept, and 0x02
                                // becomes 2 and is dropped.
                                int cernum = StaticHelpers.ConvertTwosComplementByteToInteger((byte)cekval.ParamValue);
                                if (cernum == -1 || cernum == 0 || cernum == 1)
                                    qimsgs.Add(qIMsg);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return qimsgs;
        }

        /// <summary>
        /// Returns the index of the first message whose start time is at or after dtime, with a
        /// linear scan in list order. For start times [1.0, 2.0, 3.0], dtime 2.0 gives 1 and dtime
        /// 5.0 gives 3.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            int istrkvs = 0;
            if (msgs.Count > 0)
            {
                bool bktofind = false;
                for (int i = 0; i < msgs.Count; i++)
                {
                    if (msgs[i].dStartTime >= dtime)
                    {
                        istrkvs = i;
                        bktofind = true;
                        break;
                    }
                }
                // When no message qualifies, the result is msgs.Count. A loop that starts at that
                // index then does nothing. An empty list returns 0, which is also its count.
                if (!bktofind)
                    istrkvs = msgs.Count;
            }
            return istrkvs;
        }

        /// <summary>
        /// Builds the status list that ExecuteTestcase waits on. It has four steps with sequence
        /// numbers 1 to 4 and text shown when each step is or is not seen.
        /// </summary>
        public StatusMessage AddStatusMsgs_6()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // Step 1 watches ID3 packets with the flag false and has a message for both outcomes.
            // The three load steps watch TRequestIDsendID with the flag true and set only a
            // received message.
            StatusMessageElement statusMsgElementFirstMessage = new StatusMessageElement(MsgType.ID3, false, 1, MsgDecodedEnum.BSUTSendsEndPower);
            statusMsgElementFirstMessage.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMsgElementFirstMessage.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMsgElementFirstMessage);
            StatusMessageElement statusMsgElementSecondMessage = new StatusMessageElement(AppFrameWork.MsgType.TRequestIDsendID, true, 2, MsgDecodedEnum.BSUTSendsEndPower);
            // The load steps carry 16, 8 and 5 ohms in the same order that ValidateSubTest looks
            // them up.
            statusMsgElementSecondMessage.EloadinOhms = 16;
            statusMsgElementSecondMessage.strReceivedExpData = "Tester draws Load of 16 ohms.";
            statusMessageElements.Add(statusMsgElementSecondMessage);
            StatusMessageElement statusMsgElementThirdMessage = new StatusMessageElement(AppFrameWork.MsgType.TRequestIDsendID, true, 3, MsgDecodedEnum.BSUTSendsEndPower);
            statusMsgElementThirdMessage.EloadinOhms = 8;
            statusMsgElementThirdMessage.strReceivedExpData = "Tester draws Load of 8 ohms.";
            statusMessageElements.Add(statusMsgElementThirdMessage);
            StatusMessageElement statusMsgElementFourthMessage = new StatusMessageElement(AppFrameWork.MsgType.TRequestIDsendID, true, 4, MsgDecodedEnum.BSUTSendsEndPower);
            statusMsgElementFourthMessage.EloadinOhms = 5;
            statusMsgElementFourthMessage.strReceivedExpData = "Tester draws Load of 5 ohms.";
            statusMessageElements.Add(statusMsgElementFourthMessage);
            // The 4 passed alongside the list matches the number of elements added above.
            return new StatusMessage(statusMessageElements, 4);
        }
        #endregion
        #endregion
    }
}
