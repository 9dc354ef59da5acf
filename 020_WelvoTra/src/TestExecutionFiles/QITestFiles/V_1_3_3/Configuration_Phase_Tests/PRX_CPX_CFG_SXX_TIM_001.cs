/*
 * Measures the gaps between consecutive TPT Tx packets from the first Signal_Strength through the
 * first CFG/ep, taken from the first attach/detach group that contains a CFG/ep. Two timings are
 * graded: Tstart, from a packet's stop to the next packet's header start, within 11.5–19 ms; and
 * Tsilent, from a stop to the next packet's start, at least 6 ms. ExecuteTestcase waits on a
 * status list built by AddStatusMsgs and stores the capture, and ValidateTest hands the first
 * stored helper to ValidateSubtest. Each checked gap is also recorded as a measurement. When the
 * IsV2 property is set, both series are written to a CSV under the temp report's ReferenceData
 * folder.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WelvoTra;
using System.Reflection;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    public class PRX_CPX_CFG_SXX_TIM_001 : TCExecutionAbstract
    {
        public PRX_CPX_CFG_SXX_TIM_001()
        {
            // Sets the configuration-phase check on ModuleHelperTPT at construction, before
            // execution.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {

            bool retVal = false;
            // On the normal path this start is matched by the Stop_Service call below, selected or
            // not.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // An unselected test case adds no helper, which leaves validation with nothing to
            // grade.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Configuration_Phase, 13, 1, CoilType.TPT_2);
                // Unlike a bare wait, this one tracks the three packets listed by AddStatusMsgs,
                // each with its own received and not-yet-received text.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is read after the wait and stored as one helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retVal;
        }

        public override bool ValidateTest()
        {
           bool retVal = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first helper is graded.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes the object's current TestResult back after the subtests are added.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            catch (Exception exp)
            {
                // The exception is logged with the method name and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, $"{MethodBase.GetCurrentMethod().Name} {exp}");
            }
            return retVal;
            


        }

        /// <summary>
        /// Builds the packet window first, then checks Tstart and Tsilent over it in two passes.
        /// Each pass adds its subtest once, either at the first failing gap or as a PASS after the
        /// loop. A missing group or an empty window sets INCOMPLETE on testobj itself instead of
        /// adding subtests.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            QITestResult testTstart = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Tstart for the packets", 1);
            QITestResult testTsilent = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Tsilent for the packets", 1);

            try
            {
                // This value only decides whether the CSV is written at the end.
                bool is_v2 = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsV2);
                //Arranging all  the packets in a list variable as per their order and attach detach pair
                List<List<iMsg>> finaliMsgs = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                List<QIMsg> allPkts = new List<QIMsg>();
                // An empty grouping is reported as the TPT not sending the Digital Ping.
                if (finaliMsgs.Count > 0)
                {
                    for (int i = 0; i < finaliMsgs.Count; i++)
                    {
                        // Only the first group that contains a CFG/ep is used; its Tx packets are
                        // copied in order and the search stops.
                        if (finaliMsgs[i].Find(x => x.msgType == MsgType.CFG__ep) != null)
                        {
                            allPkts.AddRange(finaliMsgs[i].FindAll(x => x.msgCategory == MsgCategory.Tx).Cast<QIMsg>());
                            break;
                        }

                    }


                    //From all packets filtering the packets by from Signal strength packet to CFG packet which is required as per the spec
                    List<QIMsg> finalPktsList = new List<QIMsg>();
                    // The flag opens the window at a Signal_Strength and closes it at the first
                    // CFG/ep. For example, Tx packets [X, Signal_Strength, Identification, CFG/ep,
                    // Y] give [Signal_Strength, Identification, CFG/ep]. Without a Signal_Strength
                    // the window stays empty; without a later CFG/ep it runs to the end of the
                    // list.
                    bool iscapturedSig = false;
                    foreach (QIMsg pkt in allPkts)
                    {
                        if (pkt.msgType == MsgType.Signal_Strength) iscapturedSig = true;
                        if (iscapturedSig)
                        {
                            finalPktsList.Add(pkt);
                            if (pkt.msgType == MsgType.CFG__ep)
                            {
                                iscapturedSig = false;
                                break;
                            }
                        }
                    }
                    //Verifying Tstart and Tsilent for the packets coming in filtered packet list
                    if (finalPktsList.Count > 0)
                    {
                        // A one-packet window runs neither loop, so both subtests pass with no
                        // time mapping.
                        double t_start = 0.0;
                        double t_silent = 0.0;
                        StringBuilder Tstart_measures = new StringBuilder();
                        // With n packets there are n-1 adjacent gaps, pairing index i with i+1.
                        for (int i = 0; i < finalPktsList.Count - 1; i++)
                        {
                            // Tstart uses the next packet's header start. For example, a stop at
                            // 1.000 and a next header start at 1.012 give 0.012, which lies within
                            // [0.0115, 0.019].
                            t_start = finalPktsList[i + 1].dStartheaderTime - finalPktsList[i].dStopTime; //11.5 ms ≤ tstart ≤ 19 ms and tsilent > 6 ms
                            // The first out-of-range gap marks FAIL, adds the subtest and ends the
                            // loop. That gap's measurement is never recorded, because the break
                            // comes before the add, and later gaps go unchecked.
                            if ((t_start < 0.0115 || t_start > 0.019))
                            {
                                testTstart.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(testTstart, finalPktsList[i].dStopTime, finalPktsList[i + 1].dStartheaderTime, "Measured Tstart is " + StaticHelpers.FormatTime(t_start, Units.mS) + " expected limit is [11.5ms - 19ms]");
                                testobj.AddTest(testTstart);
                                break;
                            }
                            else
                                Tstart_measures.Append($"{finalPktsList[i + 1].dStartheaderTime},{finalPktsList[i].dStopTime},{t_start}\n");

                            // Stored in milliseconds (seconds × 1000) with the m prefix, keyed by
                            // the earlier packet's stop time.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tStart, finalPktsList[i].dStopTime,
                                t_start * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                        }
                        // Unless a gap failed and was already added, the subtest passes and is
                        // mapped to the first gap.
                        if (testTstart.TestResult != TestResult.FAIL)
                        {
                            testTstart.UpdateTestResult(TestResult.PASS);
                            if (finalPktsList.Count > 1)
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(testTstart, finalPktsList[0].dStopTime, finalPktsList[1].dStartheaderTime);
                            testTstart.UpdateTestDesc("All measured time intervals Tstart satisfy 11.5 ms ≤ tstart ≤ 19 ms");
                            testobj.AddTest(testTstart);
                        }


                        //Logic for Tsilent
                        StringBuilder tsilent_measures = new StringBuilder();
                        for (int i = 0; i < finalPktsList.Count - 1; i++)
                        {
                            // Tsilent uses the next packet's dStartTime instead of
                            // dStartheaderTime. For example, a stop at 1.000 and a start at 1.005
                            // give 0.005, which fails.
                            t_silent = finalPktsList[i + 1].dStartTime - finalPktsList[i].dStopTime;  //tsilent > 6 ms
                            // Only values below 0.006 fail, so exactly 6 ms passes.
                            if (t_silent < 0.006)
                            {
                                testTsilent.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(testTsilent, finalPktsList[i].dStopTime, finalPktsList[i + 1].dStartTime, "Measured Tsilent is " + StaticHelpers.FormatTime(t_silent, Units.mS));
                                testobj.AddTest(testTsilent);
                                break;
                            }
                            else
                                tsilent_measures.Append($"{finalPktsList[i + 1].dStartTime},{finalPktsList[i].dStopTime},{t_silent}\n");

                            // Recorded in milliseconds, but only for gaps that passed, since a
                            // failing gap breaks out first.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tSilent, finalPktsList[i].dStopTime, t_silent * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                        }
                        // A pass is added only when no gap failed in the loop above.
                        if (testTsilent.TestResult != TestResult.FAIL)
                        {
                            testTsilent.UpdateTestResult(TestResult.PASS);
                            if (finalPktsList.Count > 1)
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(testTsilent, finalPktsList[0].dStopTime, finalPktsList[1].dStartTime);
                            testTsilent.UpdateTestDesc("All measured time intervals tsilent satisfy tsilent > 6 ms");
                            testobj.AddTest(testTsilent);
                        }

                        // The CSV is written only for V2; StreamWriter on a path overwrites any
                        // existing file there.
                        if(is_v2)
                        {
                            //creating the temp file for t_start measurements
                            string fileloc = FWAppObj.FWHost.DirTempreport + @"\ReferenceData" + @"\" + EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) + @"_Tstart_Tsilent.csv";
                            using (StreamWriter  dataWrite = new StreamWriter(fileloc))
                            {
                                dataWrite.WriteLine("Tstart (sec)");
                                dataWrite.WriteLine("Data Packet stop time (sec),Next Data Packet Header start time (sec), Tstart (sec)");
                                // Each StringBuilder holds one row per passing gap only, so a
                                // failed gap and every gap after it are absent from the file.
                                dataWrite.WriteLine(Tstart_measures);
                                dataWrite.WriteLine("\n");
                                //writing the temp file for t_silent measurements
                                dataWrite.WriteLine("Tsilent (sec)");
                                dataWrite.WriteLine("Data Packet stop time (sec),Next Data Packet start time (sec),Tsilent (sec)");
                                dataWrite.WriteLine(tsilent_measures);
                            }
                        }
                    }
                    else
                    {
                        // Sets INCOMPLETE on the overall object, not on a subtest, when no
                        // Signal_Strength starts the window.
                        testobj.UpdateTestResult(TestResult.INCOMPLETE);
                        testobj.UpdateTestDesc("TPT didn't logged Configuration packet");
                    }
                }
                else
                {
                    // Also set on the overall object, for a capture with no attach/detach group.
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, $"{MethodBase.GetCurrentMethod().Name} {exp}");
            }

            return retVal;
        }

        /// <summary>
        /// Builds the wait list for ExecuteTestcase: Signal_Strength, Identification and CFG/ep,
        /// numbered 1 to 3 in that order, each with its operator text. The 3 passed to
        /// StatusMessage equals the number of elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> inStatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement SigstatusMsg = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.TPT_Log_Status);
            SigstatusMsg.strReceivedExpData = @"TPT logged Signal strength packet.";
            SigstatusMsg.strNotreceivedExpData = @"TPT yet to log Signal strength packet, please wait until PRx sends Signal strength packet!";
            inStatusMessageElements.Add(SigstatusMsg);

            StatusMessageElement IdentstatusMsg = new StatusMessageElement(MsgType.Identification, false, 2, MsgDecodedEnum.TPT_Log_Status);
            IdentstatusMsg.strReceivedExpData = @"TPT logged Identification packet.";
            IdentstatusMsg.strNotreceivedExpData = @"TPT yet to log Identification packet, please wait until PRx sends Identification packet!";
            inStatusMessageElements.Add(IdentstatusMsg);

            StatusMessageElement CFGstatusMsg = new StatusMessageElement(MsgType.CFG__ep, false, 3, MsgDecodedEnum.TPT_Log_Status);
            CFGstatusMsg.strReceivedExpData = @"TPT logged Configuration packet.";
            CFGstatusMsg.strNotreceivedExpData = @"TPT yet to log Configuration packet, please wait until PRx sends Configuration packet!";
            inStatusMessageElements.Add(CFGstatusMsg);

            return new StatusMessage(inStatusMessageElements, 3);
        }
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
         return true;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

    }
}
