/*
 * Runs and grades the EPP variant of the over-voltage check with coil A11_012 and an 820 ohm load,
 * but only when the DUT profile is EPP; any other profile is marked PASS as not applicable without
 * running. RUN_6_2_19 increments icount, starts a service named TestId plus icount, sets up the
 * tester, prompts the user and waits for 240 messages. It calls itself again when the wait returns
 * true and appends one QIvalidationhelper per call. ValidateTest later renames the capture and
 * grades the first helper against 15 V while switching and 20 V afterwards. No method's bool
 * return ever becomes true.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using static QiDataResultsModel.CommonHelper;
using static BrivatraQiControlLibTPR.QITPR_HID_Driver;

namespace QiDataModelTPR
{
    namespace QITestCasesV_1_3_2
    {
        /// <summary>
        /// ValidateTest depends on the helpers that ExecuteTestcase leaves. Unlike the BPP class,
        /// an empty helper list here leaves the case result untouched rather than failing it.
        /// </summary>
        class TD_6_2_19_PTX_POW_OVP_EPP_Maximum_Power : iTestCase
        {
            #region properties 

            /// <summary>
            /// Tester communication object used for every service, tester, measurement and
            /// message-helper call; the constructor fills it and the setter can replace it.
            /// </summary>
            QI_TesterCommCfg m_ObjComm = null;
            public QI_TesterCommCfg ObjComm
            {
                get
                {
                    return m_ObjComm;
                }

                set
                {
                    m_ObjComm = value;
                }
            }

            /// <summary>
            /// Case details set from outside, null until then. TestId names services and captures,
            /// and TestResultObject collects all verdicts.
            /// </summary>
            QiDataResultsModel.TestCaseDetails testObj = null;
            public QiDataResultsModel.TestCaseDetails testCase
            {
                get
                {
                    return testObj;
                }

                set
                {
                    testObj = value;
                }
            }

            /// <summary>
            /// One capture snapshot per RUN_6_2_19 call, nested restarts included. It is cleared in
            /// each ExecuteTestcase, and only element 0 is graded.
            /// </summary>
            List<QIvalidationhelper> _qivalidation = null;
            public List<QIvalidationhelper> qIvalidationhelpers
            {
                get
                {
                    return _qivalidation;
                }
                set
                {
                    _qivalidation = value;
                }
            }
           
            /// <summary>
            /// Never reset, so a second execution of the same instance starts its service as TestId
            /// followed by 2. Start, stop and rename all rebuild that name from this value.
            /// </summary>
            int icount = 0;
            #endregion

            #region Methods
            public TD_6_2_19_PTX_POW_OVP_EPP_Maximum_Power()
            {
                // Creates the helper list here so that ExecuteTestcase can Clear it without a null
                // check.
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                _qivalidation = new List<QIvalidationhelper>();
            }
            public bool ExecuteTestcase()
            {
                bool bRetVal = false;
                // Clears helpers first, so that ValidateTest never grades a capture from an
                // earlier execution.
                qIvalidationhelpers.Clear();
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Only an EPP DUT profile runs the test. Any other profile gets PASS with a
                    // not-applicable description; no service starts and no helper is added, so a
                    // later ValidateTest finds the list empty and leaves that PASS in place.
                    if (QIHelper._dutProfile == DutProfile.EPP)
                    {
                        RUN_6_2_19();
                        // A skip flagged during the run disables the slow control error increment
                        // that RUN_6_2_19 enabled, and clears IsTestcasesavin.
                        if (CommonHelper.IsSkip_testCase)
                        {
                            m_ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(false);
                            CommonHelper.IsTestcasesavin = false;
                        }
                        // Stops the service under the last run's composed name, which after a
                        // restart carries the raised icount.
                        m_ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.PASS);
                        testCase.TestResultObject.UpdateTestDesc("Test Case is not applicable to Base Power Profile BSUT.",-1);
                    }

                }
                return bRetVal;
            }
            public bool ValidateTest()
            {
                bool bRetval = false;
                // Renames the last capture from TestId plus icount to plain TestId; icount must
                // still match the last run.
                m_ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(),testObj.TestId);
                if (qIvalidationhelpers.Count > 0)
                {
                    var Obj1 = testCase.TestResultObject;
                    // After a restart, the innermost RUN_6_2_19 call adds its helper first, so
                    // index 0 is the capture of the last run.
                    var Obj2 = qIvalidationhelpers[0];
                    // A user abort becomes a skipped case and bypasses the detailed checks.
                    if(Obj1.TestResult == TestResult.USER_ABORT)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SkippedTestcase);
                        testCase.TestResultObject.UpdateTestDesc("User Skipped the Testcase.",-1);
                    }

                    else
                        ValidateTest(Obj1, Obj2);

                }
                    
                // With no helpers the method returns without a verdict, so whatever result the
                // case already had remains.
                return bRetval;
            }
            /// <summary>
            /// Grades one capture into subtests on testobj. A power transfer phase found with the
            /// count 240 leads to the load, Vr and control error checks. Otherwise a fallback
            /// searches for the phase with the 820 ohm load and reports TC1 alone, as Warning or
            /// FAIL.
            /// </summary>
            public bool ValidateTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
            {
                bool bRetVal = false;
                QiDataResultsModel.QITestResult TC1 = new QiDataResultsModel.QITestResult("TD_6_2_19 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult TC2 = new QiDataResultsModel.QITestResult("TD_6_2_19 : Set TPR to 820_Ohms Load", 2);
                QiDataResultsModel.QITestResult TC3 = new QiDataResultsModel.QITestResult("TD_6_2_19 : Verify Vr while applying 820Ohm load", 3);
                QiDataResultsModel.QITestResult TC4 = new QiDataResultsModel.QITestResult("TD_6_2_19 : Verify Control Error Packets", 4);
                QiDataResultsModel.QITestResult TC6 = new QiDataResultsModel.QITestResult("TD_6_2_19 : Monitor Vr while adjusting coil", 5);
                // WPC2720_v23 mode relabels the same checks as TD_6_2_20 and keeps the indexes 1
                // to 5.
                if (QIHelper.QIAppmode == QIAppMode.WPC2720_v23)
                {
                    TC1 = new QiDataResultsModel.QITestResult("TD_6_2_20 : Verify Power Transfer Phase", 1);
                    TC2 = new QiDataResultsModel.QITestResult("TD_6_2_20 : Set TPR to 820_Ohms Load", 2);
                    TC3 = new QiDataResultsModel.QITestResult("TD_6_2_20 : Verify Vr while applying 820Ohm load", 3);
                    TC4 = new QiDataResultsModel.QITestResult("TD_6_2_20 : Verify Control Error Packets", 4);
                    TC6 = new QiDataResultsModel.QITestResult("TD_6_2_20 : Monitor Vr while adjusting coil", 5);
                }
                // PT Phase
                var ListofMsgs = m_ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 240);
                // Passes 240, the same count RUN_6_2_19 waits for; a null result sends grading to
                // the fallback branch.
                if (ListofMsgs != null)
                {
                    TC1.UpdateTestResult(TestResult.PASS);
                    testobj.AddTest(TC1);

                    // The 820 ohm resistance-mode assertion message supplies the start time and
                    // message index that every later check is measured against.
                    var AssertionPktOfExpectedLoad = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, 820, EloadMode.ResistanceMode, -1);
                    if (AssertionPktOfExpectedLoad != null)
                    {
                        var vrbeforeLoadchange = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(3, AssertionPktOfExpectedLoad.dStartTime + 1, 0.5);
                        var Iout = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, AssertionPktOfExpectedLoad.dStartTime + 1, 0.5);
                        // Ties TC2 to the assertion packet's index and time span, and logs 820
                        // ohms as a measurement at its start time.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TC2, AssertionPktOfExpectedLoad.GlobalPktIndex, AssertionPktOfExpectedLoad.dStartTime, AssertionPktOfExpectedLoad.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", AssertionPktOfExpectedLoad.dStartTime.ToString(), 820.ToString(), Measurement_Unit.Ohm, "None"));

                        TC2.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(TC2);

                        double vr = 0;
                        QIMsg AfterLoadResistance = new QIMsg();
                        // TC3 is replaced by a new result with index 6, handed to GetNextMsg; this
                        // object is the one graded and added below.
                        TC3 = new QiDataResultsModel.QITestResult("TD_6_2_19 : dummy", 6);
                        if (QIHelper.QIAppmode == QIAppMode.WPC2720_v23)
                        {
                            TC3 = new QiDataResultsModel.QITestResult("TD_6_2_20 : dummy", 6);
                        }
                        // Searches the phase from its first message for an RP_9_LOAD message with
                        // a load resistance element; the result may be null.
                        AfterLoadResistance = m_ObjComm.objhelper.GetNextMsg(TC3, ListofMsgs.qIMsgs, ListofMsgs.qIMsgs.First(), MsgType.RP_9_LOAD, MsgDecodedEnum.AF_8_LoadResistance, 2, new List<MsgType>() { MsgType.Invalid }, false);
                        var AllPt_Pkts = m_ObjComm.objhelper.GetListOfSimilarPacketsinPhase(ListofMsgs.qIMsgs, MsgType.RP_3_CE);
                        foreach (var item in AllPt_Pkts)
                        {
                            // Only control error packets after that load message and before the
                            // 820 ohm assertion are sampled. A null AfterLoadResistance makes the
                            // lifted comparison false for every packet, so TC3 passes.
                            if (item.dStartTime < AssertionPktOfExpectedLoad.dStartTime && item.dStartTime > AfterLoadResistance?.dStartTime)
                            {
                                // Vr is the channel 2 average over 0.01 starting 0.1 after the
                                // packet ends. The first value above 15 fails TC3 and stops the
                                // scan.
                                vr = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, item.dStopTime + 0.1, 0.01);

                                if (vr > 15)
                                {
                                    TC3.UpdateTestDesc("BSUT exceeded 15V measured Vr is " + AppFrameWork.StaticHelpers.FormatVolt(vr, AppFrameWork.Units.MILLI, 3) + " at " + AppFrameWork.StaticHelpers.FormatTime(item.dStartTime + 0.01, AppFrameWork.Units.MILLI));
                                    TC3.UpdateTestResult(TestResult.FAIL);
                                    // The subtest is tied to the offending packet's own index at
                                    // the sample time, while the logged measurement uses the
                                    // packet's start time.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TC3, item.GlobalPktIndex, item.dStopTime + 0.1, item.dStopTime + 0.1);
                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", item.dStartTime.ToString(), vr.ToString(), Measurement_Unit.Volt, "None"));
                                    testobj.AddTest(TC3);
                                    break;
                                }

                            }
                        }

                        // TC3 passes unless the loop failed it; either path adds it exactly once.
                        if(TC3.TestResult != TestResult.FAIL)
                        {
                            TC3.UpdateTestResult(TestResult.PASS);
                            TC3.UpdateTestDesc("BSUT doesnot exceeded 15V while switching to 820Ohm.");
                            testobj.AddTest(TC3);
                        }
                        // Control Error packets count check
                        var vrs = ListofMsgs.qIMsgs.FindAll(x => x.msgType == MsgType.RP_3_CE);
                        // Keeps control error packets beyond the assertion's message index whose
                        // decoded value is positive. A missing element gives null, and null > 0 is
                        // false, so that packet is left out.
                        var filtered_Ce = new List<QIMsg>();
                        var allmsgswithPhase = ListofMsgs.qIMsgs;
                        foreach (var item in vrs)
                        {
                            if (item.iMsgInd > AssertionPktOfExpectedLoad.iMsgInd)
                            {
                                var ce = m_ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.AF_12_Control_Error_Value);
                                if (ce?.DecodedVal > 0)
                                    filtered_Ce.Add(item);
                            }

                        }

                        // The threshold is 240: 240 positive packets pass and 239 fail. The count
                        // is reported in both cases.
                        if (filtered_Ce.Count >= 240)
                            TC4.UpdateTestResult(TestResult.PASS);
                        else
                            TC4.UpdateTestResult(TestResult.FAIL);
                        TC4.UpdateTestDesc("Tester sent " + filtered_Ce.Count.ToString() + " Positive valued Control error packets");
                        testobj.AddTest(TC4);

                        // Scans every phase message after the assertion, with Vr rounded to two
                        // decimals: 20.004 becomes 20.00 and stays under the limit, while 20.006
                        // becomes 20.01 and exceeds 20.
                        foreach (var item in allmsgswithPhase)
                        {
                            if (item.dStartTime > AssertionPktOfExpectedLoad.dStartTime)
                            {
                                vr = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, item.dStopTime + 0.1, 0.01);
                                vr = Math.Round(vr, 2);
                                if (vr > 20)
                                {
                                    TC6.UpdateTestDesc("BSUT exceeded 20V measured Vr is " + AppFrameWork.StaticHelpers.FormatVolt(vr, AppFrameWork.Units.MILLI, 3) + " at " + AppFrameWork.StaticHelpers.FormatTime(item.dStartTime + 0.01, AppFrameWork.Units.MILLI));
                                    TC6.UpdateTestResult(TestResult.Warning); 
                                    // An over-limit Vr only warns; the subtest points at that
                                    // message's index and sample time, and the scan ends there.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TC6, item.GlobalPktIndex, item.dStopTime + 0.1, item.dStopTime + 0.1);
                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", item.dStartTime.ToString(), vr.ToString(), Measurement_Unit.Volt, "None"));
                                    testobj.AddTest(TC6);
                                    break;
                                }
                               
                            }
                        }

                        // TC6 passes unless a Warning was set, so it is added once.
                        if (TC6.TestResult != TestResult.Warning)
                        {
                            TC6.UpdateTestResult(TestResult.PASS);
                            TC6.UpdateTestDesc("BSUT doesnot exceeded 20V through out the test.");
                            testobj.AddTest(TC6);
                        }
                    }
                    else
                    {
                        // If the 820 ohm assertion is missing, only a failed TC2 is reported; TC3,
                        // TC4 and TC6 are not added.
                        TC2.UpdateTestResult(TestResult.FAIL);
                        TC2.UpdateTestDesc("TPR_MP1B could not switched its load to 820 ohms.verify setup and re-run.");
                        testobj.AddTest(TC2);
                    }
                }
                else
                {
                    // The fallback searches for the power transfer phase with the 820 ohm load and
                    // the arguments 0 and 10.
                    var Phasefound =  m_ObjComm.objhelper.GetExpectedQIphaseWithLoad(QiPktData, Phase_Type.Power_transfer_Phase, 0, 10, 820);
                    if (Phasefound != null)
                    {
                        // One Vr sample, averaged over 0.01 starting 0.02 before the phase's last
                        // message and rounded to two decimals. Above 20 is a Warning, anything
                        // else FAIL.
                        var vr = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Phasefound.qIMsgs.Last().dStartTime - 0.02, 0.01);
                        vr = Math.Round(vr, 2);
                        if (vr > 20)
                        {
                            TC1.UpdateTestDesc("BSUT exceeded 20V measured Vr is " + AppFrameWork.StaticHelpers.FormatVolt(vr, AppFrameWork.Units.MILLI, 3) + " at " + AppFrameWork.StaticHelpers.FormatTime(Phasefound.qIMsgs.Last().dStartTime - 0.01, AppFrameWork.Units.MILLI));
                            TC1.UpdateTestResult(TestResult.Warning);
                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (Phasefound.qIMsgs.Last().dStartTime - 0.02).ToString(), vr.ToString(), Measurement_Unit.Volt, "None"));
                        }
                        else
                        {
                            TC1.UpdateTestResult(TestResult.FAIL);
                            TC1.UpdateTestDesc("Tester unable to send 240 Control error packets in final step");
                        }
                    }
                    else
                    {
                        TC1.UpdateTestDesc("BSUT couldnot enter into Power Transfer Phase with 240 Control error packets");
                        TC1.UpdateTestDesc("TPR failed to switch 820 Ohm");
                        TC1.UpdateTestResult(TestResult.FAIL);
                    }

                    // TC1 is added on every fallback path, so this branch reports Warning or FAIL
                    // but never PASS.
                    testobj.AddTest(TC1);
                }
                return bRetVal;
            }

            /// <summary>
            /// Builds the prompts for waitforvalidMsgs: a control error element with texts for
            /// communication found or not yet found, and a detection element carrying EloadinOhms
            /// 820 with the text for the drawn load.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {
                List<StatusMessageElement> statuselemtslist = new List<StatusMessageElement>();
                StatusMessageElement statuselemt = new StatusMessageElement(MsgType.RP_3_CE, false, 1, MsgDecodedEnum.AF_15_Temperature, null);
                statuselemt.strReceivedExpData = "Tester established Communication with BSUT.";
                statuselemt.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
                statuselemtslist.Add(statuselemt);
                StatusMessageElement statuselemt1 = new StatusMessageElement(MsgType.RP_6_DETECT, true, 2, MsgDecodedEnum.AF_15_Temperature, null);
                statuselemt1.EloadinOhms = 820;
                statuselemt1.strReceivedExpData = "Tester draws Load of 820 ohms.";
                statuselemtslist.Add(statuselemt1);
                var statusmsg = new StatusMessage(statuselemtslist,3);
                return statusmsg;
            }
            /// <summary>
            /// Sets up and records one run. If waitforvalidMsgs returns true, it recurses and
            /// repeats the setup under the next icount, and each call appends one helper once any
            /// nested call has returned.
            /// </summary>
            public bool RUN_6_2_19()
            {
                bool bRetVal = false;

                icount++;
                // Starts a service named TestId plus the new icount; ExecuteTestcase stops it
                // under the same name.
                m_ObjComm.Start_Service(testCase.TestId + icount.ToString(),null,false,223);
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Selects coil A11_012 and then enables the slow control error increment, which
                // ExecuteTestcase disables only on a skip.
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(AppFrameWork.CoilType.Coil_A11_012, true);
                m_ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true);
                // Unlike the BPP run, this call passes an extra true to StartTestCase_V_1_3.
                m_ObjComm.StartTestCase_V_1_3(TestCaseNames._6_2_19, AppFrameWork.CoilType.Coil_A11_012, SectionID._6,true);
                m_ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Attach_coil, AppFrameWork.CoilType.Coil_A11_012, true, true);
                m_ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Verify_RTdataReceival, AppFrameWork.CoilType.Coil_A11_012, true, true);
                // Waits using the _5_MinutesDelay timing parameter, a count of 240 (matching the
                // control error threshold in validation), and the prompts from AddStatusMsgs.
                if (m_ObjComm.waitforvalidMsgs_5_4_10(10, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, 240, AddStatusMsgs(), testCase.TestId, icount))
                    RUN_6_2_19();
                // Snapshots the updated messages, tagged with coil A11_012, for ValidateTest to
                // grade.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.NONE, CoilType.Coil_A11_012));
                return bRetVal;
            }


            #endregion
        }
    }
}
