/*
 * Runs one connected-load test case: the operator applies a load and regulates Vr, the tester
 * steps the load through 16, 8 and 5 ohms, and the captured packets are checked in nine numbered
 * subtests. ExecuteTestcase starts the service, waits for messages that match the status sequence
 * built by AddStatusMsgs_E, and stores the captured messages in qIvalidationhelpers. ValidateTest
 * later reads the first entry of that list, so it must run after ExecuteTestcase. ValidateSubTest
 * finds the load-switch assertions and Control Error packets and measures Vr, using
 * GetGarenteedpowerCEpakets and Getindexofmsgaftertime to choose the packets it samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    /// <summary>
    /// Test-case driver built on TCExecutionAbstract; it shares ObjComm, testCase and
    /// qIvalidationhelpers with the framework that calls its overrides.
    /// </summary>
    class Guaranteed_Load_Power_23e : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Always returns true, so nothing here stops validation from running.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// The returned flag stays false on every path; the outcome reaches ValidateTest only
        /// through the entries added to qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;


            // Stop_Service at the end is reached whether or not the case is selected, so each
            // start is paired with a stop.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // Data is collected only for a selected case; otherwise qIvalidationhelpers stays
            // empty and ValidateTest reports Aborted.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the case on the TX1 coil and section under spec v1.3.3; the remaining
                // positional arguments are passed to ObjComm unchanged.
                ObjComm.StartTestCase_V_1_3(12, CoilType.TX1, SectionID.TX1, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.v1_3_3);
                // The operator is asked to apply the load on RX1 first and then to regulate Vr on
                // TX1, in that order.
                ObjComm.Pol_UserInteractions(TestAction.ApplyLoad, CoilType.RX1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.RegulateVr, CoilType.TX1, true, true, false);

                //Data Collect
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_E());

                //Validation
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.TX1));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;
        }

        /// <summary>
        /// Only the first validation helper is used, even if more than one was added.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {

                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own TestResult back through UpdateTestResult after
                // ValidateSubTest has added its subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list means no messages were captured, so the case is Aborted
                // with a setup hint rather than failed.
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }

            return retVal;
        }
        /// <summary>
        /// Subtests t1 to t9 carry indexes 1 to 9, but they are added to testobj in the order t1,
        /// t2, t3, t4, t6, t7, t8, t5, t9. t5 is added only when ten acceptable Control Error
        /// packets follow the 5-ohm switch.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;

            QITestResult t1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish Communication with BSUT and Regulate Vr(5V) ", 1);
            QITestResult t2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 16ohms Load ", 2);
            QITestResult t3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 8ohms Load", 3);
            QITestResult t4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 5ohms Load", 4);
            QITestResult t5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage Vr", 5);
            QITestResult t6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets", 6);
            QITestResult t7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets", 7);
            QITestResult t8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets", 8);
            QITestResult t9 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets after applying 5 ohms Load", 9);



            // This check gates everything else: if it fails, only t1 is recorded, marked Aborted.
            if (ObjComm.objhelper.ValidateBSUT_PTC(t1, QiPktData.QIPhaseControl, 5, 2))
            {

                testobj.AddTest(t1, true);

                // If no packets come back for this phase, no subtest after t1 is added at all.
                List<iMsg> qigarenteedpowermsgs = ObjComm.objhelper.GetAppropiatePhasepackets(testobj, QiPktData, 5, 120);
                if (qigarenteedpowermsgs.Count > 0)
                {

                    // The phase messages are split into QI packets, used for the Control Error
                    // checks, and assertion messages, which mark the load switches.
                    List<QIMsg> Listmsgs = new List<QIMsg>();
                    foreach (iMsg msg in qigarenteedpowermsgs)
                        if (msg.msgCategory == MsgCategory.QIPacket)
                            Listmsgs.Add((QIMsg)msg);

                    List<AssersionMsg> qiAssertionMsgs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.Assertion).Cast<AssersionMsg>().ToList();

                    // The fourth argument follows the load sequence in AddStatusMsgs_E: -1 for the
                    // first step, then 16 for the 8-ohm lookup and 8 for the 5-ohm lookup.
                    AssersionMsg asr16ohms = ObjComm.objhelper.GetloadMessage(qiAssertionMsgs, 16, EloadMode.Loadwatts, -1);
                    if (asr16ohms != null)
                    {

                        t2.UpdateTestResult(TestResult.Complied);
                        t2.UpdateTestDesc("TPR_1E Switched its load to 16ohms at: " + StaticHelpers.FormatTime(asr16ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(t2, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStopTime);

                    }
                    else
                    {
                        t2.UpdateTestResult(TestResult.Aborted);
                        t2.UpdateTestDesc("TPR_1E could not switched its load to 16ohms.verify setup and re-run.");
                    }

                    testobj.AddTest(t2, true);

                    if (asr16ohms != null)
                    {
                        // Only Control Error packets that start strictly before the 16-ohm switch
                        // count toward t6.
                        List<QIMsg> listcepktsbefore16ohmsload = Listmsgs.FindAll(x => x.msgType == MsgType.Control_Error && x.dStartTime < asr16ohms.dStartTime);
                        // Asks for a run of 10 consecutive Control Error packets whose values are
                        // all -1, 0 or +1.
                        List<QIMsg> _10consecutivecepackets = ObjComm.objhelper.GetMaxConsitiveCEVal(listcepktsbefore16ohmsload, 10, new List<double> { -1, 0, 1 });

                        if (_10consecutivecepackets != null)
                        {
                            // A null result and a run shorter than 10 both abort t6, with
                            // zero-length timing placed at the 16-ohm switch time.
                            if (_10consecutivecepackets.Count >= 10)
                            {
                                t6.UpdateTestDesc("Sequence of Control Error packets with -1, 0, +1 sent before " + asr16ohms.MsgDesc);
                                t6.UpdateTestResult(TestResult.Complied);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(t6, _10consecutivecepackets.First().GlobalPktIndex, _10consecutivecepackets.First().dStartTime, _10consecutivecepackets.Last().dStopTime);

                            }
                            else
                            {
                                t6.UpdateTestDesc("Control Error packets with -1, 0, +1 count before " + asr16ohms.MsgDesc + " load is less than 10");
                                t6.UpdateTestResult(TestResult.Aborted);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(t6, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                            }


                        }
                        else
                        {
                            t6.UpdateTestDesc("10 Control Error packets with -1, 0, +1  was not found before " + asr16ohms.MsgDesc);
                            t6.UpdateTestResult(TestResult.Aborted);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(t6, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                        }
                    }
                    else
                    {
                        t6.UpdateTestDesc("Load 16ohms was not applied");
                        t6.UpdateTestResult(TestResult.Aborted);

                    }

                    AssersionMsg asr8ohms = ObjComm.objhelper.GetloadMessage(qiAssertionMsgs, 8, EloadMode.Loadwatts, 16);
                    if (asr8ohms != null)
                    {

                        t3.UpdateTestResult(TestResult.Complied);
                        t3.UpdateTestDesc("TPR_1E Switched its load to 8ohms at:" + StaticHelpers.FormatTime(asr8ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(t3, asr8ohms.GlobalPktIndex, asr8ohms.dStartTime, asr8ohms.dStopTime);

                    }
                    else
                    {
                        t3.UpdateTestResult(TestResult.Aborted);
                        t3.UpdateTestDesc("TPR_1E could not switched its load to 8ohms.verify setup and re-run.");
                    }

                    testobj.AddTest(t3, true);

                    // t7 checks the Control Error packets between the 16-ohm and 8-ohm switches,
                    // so both assertions must exist.
                    if (asr16ohms != null)
                    {
                        if (asr8ohms != null)
                        {

                            // ValidateCEbetweenLoad sets t7's result and description itself.
                            ObjComm.objhelper.ValidateCEbetweenLoad(t7, Listmsgs, asr16ohms, asr8ohms);

                        }
                        else
                        {
                            t7.UpdateTestDesc("Load 8ohms was not applied");
                            t7.UpdateTestResult(TestResult.Aborted);

                        }
                    }
                    else
                    {
                        t7.UpdateTestDesc("Load 16ohms was not applied");
                        t7.UpdateTestResult(TestResult.Aborted);

                    }



                    AssersionMsg asr5ohms = ObjComm.objhelper.GetloadMessage(qiAssertionMsgs, 5, EloadMode.Loadwatts, 8);
                    if (asr5ohms != null)
                    {

                        t4.UpdateTestResult(TestResult.Complied);
                        t4.UpdateTestDesc("TPR_1E Switched its load to 5ohms at:" + StaticHelpers.FormatTime(asr5ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(t4, asr5ohms.GlobalPktIndex, asr5ohms.dStartTime, asr5ohms.dStopTime);

                    }
                    else
                    {
                        t4.UpdateTestResult(TestResult.Aborted);
                        t4.UpdateTestDesc("TPR_1E could not switched its load to 5ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(t4, true);

                    // t8 does the same for the interval between the 8-ohm and 5-ohm switches.
                    if (asr8ohms != null)
                    {

                        if (asr5ohms != null)
                        {

                            ObjComm.objhelper.ValidateCEbetweenLoad(t8, Listmsgs, asr8ohms, asr5ohms);

                        }
                        else
                        {
                            t8.UpdateTestDesc("Load 5ohms was not applied");
                            t8.UpdateTestResult(TestResult.Aborted);

                        }
                    }
                    else
                    {
                        t8.UpdateTestDesc("Load 8ohms was not applied");
                        t8.UpdateTestResult(TestResult.Aborted);

                    }


                    // t6 to t8 are added only after t2 to t4, so the report lists the load
                    // switches before the Control Error checks.
                    testobj.AddTest(t6, true);
                    testobj.AddTest(t7, true);
                    testobj.AddTest(t8, true);

                    double MeasuredVr = 0;
                    if (asr5ohms != null)
                    {


                        // Keeps the Control Error packets that start after the 5-ohm switch and
                        // before the stop time of the last collected message.
                        List<QIMsg> qigarenteedpowermsgs5ohmsonly = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QIPacket && x.dStartTime > asr5ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.Control_Error);
                        // With fewer than 10 such packets, t9 is NotComplied and t5 is never
                        // added.
                        if (qigarenteedpowermsgs5ohmsonly.Count >= 10)
                        {
                            List<QIMsg> _10consecutivecepackets = ObjComm.objhelper.GetMaxConsitiveCEVal(qigarenteedpowermsgs5ohmsonly, 10, new List<double> { -1, 0, 1 });

                            if (_10consecutivecepackets != null && _10consecutivecepackets.Count >= 10)
                            {
                                // The index comes from the last packet of the run, while the time
                                // span runs from the first packet's start to the last packet's
                                // stop.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(t9, _10consecutivecepackets.Last().GlobalPktIndex, _10consecutivecepackets.First().dStartTime, _10consecutivecepackets.Last().dStopTime);
                                t9.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1  sent after applying 5ohms");
                                t9.UpdateTestResult(TestResult.Complied);


                                // The index is found in the full message list by the start time of
                                // the tenth packet. If that packet starts at 12.4 s and index 41
                                // is the first message starting at or after 12.4 s, the scan
                                // begins at 41, so the tenth packet itself is included.
                                List<QIMsg> garenteedpowerCEpkts5ohms = GetGarenteedpowerCEpakets(qigarenteedpowermsgs, Getindexofmsgaftertime(qigarenteedpowermsgs, _10consecutivecepackets.Last().dStartTime));

                                double Rectvoltage = 0;
                                QIMsg vrmsg = null;
                                for (int i = 0; i < garenteedpowerCEpkts5ohms.Count; i++)
                                {
                                    // Averages the rectified voltage over a 0.020 window placed
                                    // 0.100 s after each packet's stop; a packet stopping at 12.45
                                    // s is sampled at 12.55 s. The first reading inside 4.9 to 5.1
                                    // V ends the search.
                                    Rectvoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, (garenteedpowerCEpkts5ohms[i].dStopTime + 0.100), 0.020);

                                    if (Rectvoltage >= 4.9 && Rectvoltage <= 5.1)
                                    {
                                        vrmsg = garenteedpowerCEpkts5ohms[i];
                                        break;
                                    }
                                }

                                // If no acceptable packets follow, t5 is still added below, but
                                // its result and description are never updated.
                                if (garenteedpowerCEpkts5ohms?.Count > 0)
                                {
                                    if (vrmsg == null)
                                    {
                                        // With no reading in range, Rectvoltage holds the reading
                                        // for the last packet: readings of 4.7 then 4.8 give
                                        // NotComplied reporting 4.8. A reading of exactly 0 is
                                        // taken as no measurement and aborts t5.
                                        if (Rectvoltage != 0)
                                        {
                                            t5.UpdateTestResult(TestResult.NotComplied);
                                            t5.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 5V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(Rectvoltage, Units.None) + " Limits [4.9V ~ 5.1V]");
                                            // The out-of-range voltage is logged under the
                                            // Standy_Power_Loss measurement type, stamped with the
                                            // start time of the last packet.
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Standy_Power_Loss, garenteedpowerCEpkts5ohms?.Last()?.dStartTime.ToString(), Rectvoltage, Measurement_Unit.Volt));

                                        }
                                        else
                                        {
                                            t5.UpdateTestResult(TestResult.Aborted);
                                            t5.UpdateTestDesc("Tester unable to measure rectified");
                                        }


                                    }
                                    else
                                    {
                                        t5.UpdateTestResult(TestResult.Complied);
                                        // The reported time is the sample point, 0.100 s after the
                                        // chosen packet's stop, not the packet's own time.
                                        t5.UpdateTestDesc("TPR regulated Rectified voltage Vr to 5V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(Rectvoltage, Units.None) + " Limits [4.9V ~ 5.1V], Measured time is: " + StaticHelpers.FormatTime(vrmsg.dStopTime + 0.100));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(t5, vrmsg.GlobalPktIndex, vrmsg.dStartTime, vrmsg.dStopTime);

                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Standy_Power_Loss, vrmsg?.dStartTime.ToString(), Rectvoltage, Measurement_Unit.Volt));
                                    }

                                }

                                testobj.AddTest(t5, true);
                            }
                            else
                            {
                                // This branch is reached when no run of 10 acceptable packets is
                                // found among the packets after the 5-ohm switch.
                                t9.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.9V ~ 5.1V]");
                                t9.UpdateTestResult(TestResult.NotComplied);
                            }

                        }
                        else
                        {

                            t9.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.9V ~ 5.1V]");
                            t9.UpdateTestResult(TestResult.NotComplied);

                        }


                    }
                    else
                    {
                        // Without the 5-ohm assertion, neither the Vr measurement nor t5 is
                        // produced.
                        t9.UpdateTestDesc("Tester failed to apply 5ohms");
                        t9.UpdateTestResult(TestResult.Aborted);
                    }


                    testobj.AddTest(t9, true);

                }
            }
            else
            {
                t1.UpdateTestResult(TestResult.Aborted);
                t1.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 5V ");
                testobj.AddTest(t1, true);
            }


            return retVal;



        }


        /// <summary>
        /// Scans from istartind to the end and keeps each QI Control Error packet whose decoded
        /// error value, read as a two's complement byte, is -1, 0 or +1; for example 0xFF decodes
        /// to -1. A start index at or past the end gives an empty list.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            List<QIMsg> mstoreport = new List<QIMsg>();
            // Any exception is swallowed, so the caller receives the packets gathered before the
            // failure and no error.
            try
            {
                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg qiMsg = null;

                    if (msgs[i].msgCategory == MsgCategory.QIPacket)
                    {
                        qiMsg = (QIMsg)msgs[i];
                        if (qiMsg.msgType == MsgType.Control_Error)
                        {
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qiMsg.iMsgElements, MsgDecodedEnum.Control_Error_Error_Value);
                            if (qIMsgElement != null)
                            {
                                // The cast keeps only the low byte of ParamValue before the sign
                                // conversion.
                                int v = StaticHelpers.ConvertTwosComplementByteToInteger((Byte)qIMsgElement.ParamValue);
                                if (v == 0 || v == 1 || v == -1)
                                {
                                    mstoreport.Add(qiMsg);
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return mstoreport;
        }
        /// <summary>
        /// Returns the index of the first message whose start time is at or after dtime, scanning
        /// from the front.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            int Retvalue = 0;
            if (msgs.Count > 0)
            {
                bool msgfoundatexp = false;
                for (int i = 0; i < msgs.Count; i++)
                {
                    if (msgs[i].dStartTime >= dtime)
                    {
                        Retvalue = i;
                        msgfoundatexp = true;
                        break;
                    }
                }
                // When no message qualifies, returning Count makes a scan that starts from this
                // index find nothing; an empty list returns 0.
                if (!msgfoundatexp)
                    Retvalue = msgs.Count;
            }

            return Retvalue;
        }
        /// <summary>
        /// Builds the four-step status sequence that waitforvalidMsgs watches for: a Control Error
        /// packet showing communication is up, then measured-load messages for 16, 8 and 5 ohms,
        /// numbered 1 to 4.
        /// </summary>
        public StatusMessage AddStatusMsgs_E()
        {
            List<StatusMessageElement> lstatusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement qIMsg1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.UserComment_UserComment);
            qIMsg1.strReceivedExpData = "Tester established Communication with BSUT.";
            // Only the first step has a not-received prompt; it tells the operator to adjust the
            // coil while waiting for communication.
            qIMsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstatusMessageElements.Add(qIMsg1);

            StatusMessageElement myVarE1 = new StatusMessageElement(MsgType.ACE_Measured_Load, true, 2, MsgDecodedEnum.UserComment_UserComment);
            // The ohm values on steps 2 to 4 match the loads that ValidateSubTest looks up with
            // GetloadMessage.
            myVarE1.EloadinOhms = 16;
            myVarE1.strReceivedExpData = "Tester draws Load of 16 ohms.";


            lstatusMessageElements.Add(myVarE1);
            StatusMessageElement myVarE2 = new StatusMessageElement(MsgType.ACE_Measured_Load, true, 3, MsgDecodedEnum.UserComment_UserComment);
            myVarE2.EloadinOhms = 8;
            myVarE2.strReceivedExpData = "Tester draws Load of 8 ohms.";


            lstatusMessageElements.Add(myVarE2);
            StatusMessageElement myVarE3 = new StatusMessageElement(MsgType.ACE_Measured_Load, true, 4, MsgDecodedEnum.UserComment_UserComment);
            myVarE3.EloadinOhms = 5;
            myVarE3.strReceivedExpData = "Tester draws Load of 5 ohms.";


            lstatusMessageElements.Add(myVarE3);

            // The count passed here matches the four elements added above.
            return new StatusMessage(lstatusMessageElements, 4);
        }
    }
}
