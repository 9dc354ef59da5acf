/*
 * Runs and grades one Qi transmitter over-voltage check that uses coil 143 and an 820 ohm load.
 * ExecuteTestcase drives RUN_6_2_18, which increments icount, starts a capture service named
 * TestId plus icount, sets up the tester, prompts the user and waits for 600 messages. When that
 * wait returns true the method calls itself again, and each call appends one QIvalidationhelper
 * built from the captured messages. ValidateTest is called afterwards: it renames the capture,
 * grades only the first helper into subtests on the case's TestResultObject, and covers power
 * transfer, the load switch, rectified voltage limits and the positive control error count.
 * Neither entry point ever returns true; the outcome lives in the result object.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using static BrivatraQiControlLibTPR.QITPR_HID_Driver;
using static QiDataResultsModel.CommonHelper;

namespace QiDataModelTPR
{
    namespace QITestCasesV_1_3_2
    {
        /// <summary>
        /// ValidateTest reads the helpers that ExecuteTestcase leaves behind, so both must run on
        /// the same instance and in that order. Called first, ValidateTest finds no helpers and
        /// marks the case FAIL unless it was already skipped.
        /// </summary>
        class TD_6_2_18_PTX_POW_OVP_BPP_Maximum_Power : iTestCase
        {
            #region properties 

            /// <summary>
            /// Tester communication object. Every service, tester, measurement and message-helper
            /// call in this class goes through it; the constructor fills it and the setter can
            /// replace it.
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
            /// Case details set from outside; the constructor leaves this null. Its TestId names
            /// services and captures, and its TestResultObject receives every verdict, so it must
            /// be set before ExecuteTestcase or ValidateTest runs.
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
            /// Capture snapshots, one per RUN_6_2_18 call including nested restarts. It is cleared
            /// at the start of each ExecuteTestcase, and ValidateTest grades only element 0.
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
            /// Run counter that is never reset, so it keeps rising across repeated executions of
            /// one instance. TestId followed by its current value is the name that RUN_6_2_18
            /// starts, ExecuteTestcase stops and ValidateTest renames, so all three must see the
            /// same value; the first run uses TestId followed by 1.
            /// </summary>
            int icount = 0;
            #endregion

            #region Methods
            public TD_6_2_18_PTX_POW_OVP_BPP_Maximum_Power()
            {
                // Creates the helper list up front, so ExecuteTestcase can Clear it without a null
                // check.
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                _qivalidation = new List<QIvalidationhelper>();
            }
            public bool ExecuteTestcase()
            {
                bool bRetVal = false;
                // Drops helpers from an earlier execution so that ValidateTest cannot grade a
                // stale capture.
                qIvalidationhelpers.Clear();
                // An unselected case does nothing here and leaves its result object untouched.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    RUN_6_2_18();
                   
                    // A skip flagged during the run turns off the slow control error increment
                    // that RUN_6_2_18 enabled, and clears IsTestcasesavin.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        CommonHelper.IsTestcasesavin = false;
                        m_ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(false);
                    }

                    // Stops the service under the last run's name; after one restart icount is 2,
                    // so this is TestId followed by 2, not the first service's name.
                    m_ObjComm.Stop_Service(testCase.TestId + icount.ToString());
                   
                }
                       return bRetVal;
            }
            public bool ValidateTest()
            {
                bool bRetval = false;
                // Renames the last signal capture from the run-specific name to the plain TestId,
                // which relies on icount still holding the value from the last run.
                m_ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(),testObj.TestId);
                if (qIvalidationhelpers.Count > 0)
                {
                    var Obj1 = testCase.TestResultObject;
                    // Only the first helper is graded. After a restart, the nested RUN_6_2_18 call
                    // adds its helper before the outer call adds its own, so index 0 holds the
                    // capture of the last run.
                    var Obj2 = qIvalidationhelpers[0];
                    // A user abort is reported as a skipped case, and the detailed checks do not
                    // run.
                    if(Obj1.TestResult == TestResult.USER_ABORT)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SkippedTestcase);
                        testCase.TestResultObject.UpdateTestDesc("User Skipped the Testcase.");
                    }
                    else
                        ValidateTest(Obj1, Obj2);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.SkippedTestcase)
                {
                    // No capture at all fails the case, unless it was already marked as skipped.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

                }
                return bRetval;
            }
            /// <summary>
            /// Grades one capture into subtests added to testobj. If a power transfer phase is
            /// found with the count 600, the code checks the load switch, Vr before and after it,
            /// and the control error count. Otherwise a fallback looks for the phase with the 820
            /// ohm load and reports only TC1, based on one Vr sample.
            /// </summary>
            public bool ValidateTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
            {
                bool bRetVal = false;
                QiDataResultsModel.QITestResult TC1 = new QiDataResultsModel.QITestResult("TD_6_2_18 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult TC2 = new QiDataResultsModel.QITestResult("TD_6_2_18 : Set TPR to 820_Ohms Load", 2);
                QiDataResultsModel.QITestResult TC3 = new QiDataResultsModel.QITestResult("TD_6_2_18 : Verify Vr while applying 820Ohm load", 3);
                QiDataResultsModel.QITestResult TC4 = new QiDataResultsModel.QITestResult("TD_6_2_18 : Verify Control Error Packets", 4);
                QiDataResultsModel.QITestResult TC6 = new QiDataResultsModel.QITestResult("TD_6_2_18 : Monitor Vr while adjusting coil", 5);
                // In WPC2720_v23 mode the same checks carry TD_6_2_19 labels; the subtest indexes
                // stay 1 to 5.
                if (QIHelper.QIAppmode == QIAppMode.WPC2720_v23)
                {
                    TC1 = new QiDataResultsModel.QITestResult("TD_6_2_19 : Verify Power Transfer Phase", 1);
                    TC2 = new QiDataResultsModel.QITestResult("TD_6_2_19 : Set TPR to 820_Ohms Load", 2);
                    TC3 = new QiDataResultsModel.QITestResult("TD_6_2_19 : Verify Vr while applying 820Ohm load", 3);
                    TC4 = new QiDataResultsModel.QITestResult("TD_6_2_19 : Verify Control Error Packets", 4);
                    TC6 = new QiDataResultsModel.QITestResult("TD_6_2_19 : Monitor Vr while adjusting coil", 5);
                }
                // PT Phase
               var ListofMsgs = m_ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 600);
                // A non-null result means the capture reached power transfer under the arguments
                // given, including 600, which is also the wait count in RUN_6_2_18.
                if(ListofMsgs != null)
                {
                    TC1.UpdateTestResult(TestResult.PASS);
                    testobj.AddTest(TC1);

                    // Finds the firmware assertion message for the 820 ohm resistance-mode load.
                    // Its start time and message index split the capture into before and after the
                    // load switch for every later check.
                    var AssertionPktOfExpectedLoad = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, 820, EloadMode.ResistanceMode, -1);
                    if (AssertionPktOfExpectedLoad != null)
                    {
                        var vrbeforeLoadchange = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(3, AssertionPktOfExpectedLoad.dStartTime + 1, 0.5);
                        var Iout = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, AssertionPktOfExpectedLoad.dStartTime + 1, 0.5);
                        // Links TC2 to the assertion packet's index and time span, and logs 820
                        // ohms as a measurement at the packet's start time.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TC2, AssertionPktOfExpectedLoad.GlobalPktIndex, AssertionPktOfExpectedLoad.dStartTime, AssertionPktOfExpectedLoad.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", AssertionPktOfExpectedLoad.dStartTime.ToString(), 820.ToString(), Measurement_Unit.Ohm, "None"));

                        TC2.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(TC2);

                        var vr = 0.0;
                        QIMsg AfterLoadResistance = new QIMsg();
                        // TC3 is replaced by a new result with index 6, and GetNextMsg receives
                        // it. This object, not the one built at the top, is the one graded and
                        // added below.
                        TC3 = new QiDataResultsModel.QITestResult("TD_6_2_18 : dummy", 6);
                        if (QIHelper.QIAppmode == QIAppMode.WPC2720_v23)
                        {
                            TC3 = new QiDataResultsModel.QITestResult("TD_6_2_19 : dummy", 6);
                        }
                        // Looks for an RP_9_LOAD message with a load resistance element, searching
                        // from the first message of the phase; the result can be null.
                        AfterLoadResistance = m_ObjComm.objhelper.GetNextMsg(TC3, ListofMsgs.qIMsgs, ListofMsgs.qIMsgs.First(), MsgType.RP_9_LOAD, MsgDecodedEnum.AF_8_LoadResistance, 2, new List<MsgType>() { MsgType.Invalid }, false);
                        var AllPt_Pkts = m_ObjComm.objhelper.GetListOfSimilarPacketsinPhase(ListofMsgs.qIMsgs, MsgType.RP_3_CE);
                        foreach (var item in AllPt_Pkts)
                        {
                            // Only control error packets between that load message and the 820 ohm
                            // assertion are checked. If AfterLoadResistance is null, the lifted
                            // comparison with null is false, so no packet qualifies and TC3
                            // passes.
                            if (item.dStartTime < AssertionPktOfExpectedLoad.dStartTime && item.dStartTime > AfterLoadResistance?.dStartTime)
                            {
                                // Vr is averaged on channel 2 over a 0.01 window that starts 0.1
                                // after the packet ends. The first value above 11 fails TC3, logs
                                // that value, and ends the scan.
                                vr = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, item.dStopTime + 0.1, 0.01);
                                if (vr > 11)
                                {
                                    TC3.UpdateTestDesc("BSUT exceeded 11V measured Vr is " + AppFrameWork.StaticHelpers.FormatVolt(vr, AppFrameWork.Units.MILLI, 3) + " at " + AppFrameWork.StaticHelpers.FormatTime(item.dStartTime + 0.01, AppFrameWork.Units.MILLI));
                                    TC3.UpdateTestResult(TestResult.FAIL);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TC3, AssertionPktOfExpectedLoad.GlobalPktIndex, item.dStartTime, item.dStartTime);
                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", item.dStartTime.ToString(), vr.ToString(), Measurement_Unit.Volt, "None"));
                                    testobj.AddTest(TC3);
                                    break;
                                }

                            }
                        }

                        // TC3 passes unless the loop failed it. The failure branch has already
                        // added it, so it is added to testobj exactly once either way.
                        if (TC3.TestResult != TestResult.FAIL)
                        {
                            TC3.UpdateTestResult(TestResult.PASS);
                            TC3.UpdateTestDesc("BSUT doesnot exceeded 11V while switching to 820Ohm.");
                            testobj.AddTest(TC3);
                        }
                        // Control Error packets count check
                        var vrs = ListofMsgs.qIMsgs.FindAll(x => x.msgType == MsgType.RP_3_CE);
                        // Counts control error packets whose message index is beyond the
                        // assertion's index and whose decoded value is above zero. A packet
                        // without that element gives null, and null > 0 is false, so such a packet
                        // is not counted.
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

                        // At least 600 positive packets are needed: 600 passes and 599 fails. The
                        // actual count goes into the description either way.
                        if (filtered_Ce.Count >= 600)
                            TC4.UpdateTestResult(TestResult.PASS);
                        else
                            TC4.UpdateTestResult(TestResult.FAIL);
                        TC4.UpdateTestDesc("Tester sent " + filtered_Ce.Count.ToString() + " Positive valued Control error packets");
                        testobj.AddTest(TC4);

                        // Scans every phase message of any type that starts after the assertion.
                        // Vr is rounded to two decimals before the test, so 14.004 becomes 14.00
                        // and does not exceed 14, while 14.006 becomes 14.01 and does.
                        foreach (var item in allmsgswithPhase)
                        {
                            if (item.dStartTime > AssertionPktOfExpectedLoad.dStartTime)
                            {
                                vr = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, item.dStopTime + 0.1, 0.01);
                                vr = Math.Round(vr, 2);
                                if (vr > 14)
                                {
                                    TC6.UpdateTestDesc("BSUT exceeded 14V measured Vr is " + AppFrameWork.StaticHelpers.FormatVolt(vr, AppFrameWork.Units.MILLI, 3) + " at " + AppFrameWork.StaticHelpers.FormatTime(item.dStartTime + 0.01, AppFrameWork.Units.MILLI));
                                    // Going over 14 gives only a Warning, not FAIL, and the scan
                                    // stops at the first such message.
                                    TC6.UpdateTestResult(TestResult.Warning);
                                    testobj.AddTest(TC6);
                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (item.dStopTime + 0.1).ToString(), vr.ToString(), Measurement_Unit.Volt, "None"));
                                    break;
                                }
                              
                            }
                        }

                        // TC6 passes unless the loop set Warning, so it too is added only once.
                        if (TC6.TestResult != TestResult.Warning)
                        {
                            TC6.UpdateTestResult(TestResult.PASS);
                            TC6.UpdateTestDesc("BSUT doesnot exceeded 14V through out the test.");
                            testobj.AddTest(TC6);
                        }
                    }
                    else
                    {
                        // Without the 820 ohm assertion, only TC2 is added, as FAIL; TC3, TC4 and
                        // TC6 are not reported at all.
                        TC2.UpdateTestResult(TestResult.FAIL);
                        TC2.UpdateTestDesc("TPR_1E could not switched its load to 820 ohms.verify setup and re-run.");
                        testobj.AddTest(TC2);
                    }
                }
                else
                {
                    // This is the fallback when no phase was found: it searches again with the 820
                    // ohm load and the arguments 0 and 10.
                    var Phasefound = m_ObjComm.objhelper.GetExpectedQIphaseWithLoad(QiPktData, Phase_Type.Power_transfer_Phase, 0, 10, 820);
                    if (Phasefound != null)
                    {
                        // Takes one Vr sample, averaged over 0.01 starting 0.02 before the last
                        // message of the found phase, and rounds it to two decimals. Above 14
                        // gives a Warning; anything else is FAIL.
                        var vr = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Phasefound.qIMsgs.Last().dStartTime - 0.02, 0.01);
                        vr = Math.Round(vr, 2);

                        if (vr > 14)
                        {
                            TC1.UpdateTestDesc("BSUT exceeded 14V measured Vr is " + AppFrameWork.StaticHelpers.FormatVolt(vr, AppFrameWork.Units.MILLI, 3) + " at " + AppFrameWork.StaticHelpers.FormatTime(Phasefound.qIMsgs.Last().dStartTime - 0.01, AppFrameWork.Units.MILLI));
                            TC1.UpdateTestResult(TestResult.Warning);
                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (Phasefound.qIMsgs.Last().dStartTime - 0.02).ToString(), vr.ToString(), Measurement_Unit.Volt, "None"));
                        }
                        else
                        {
                            TC1.UpdateTestResult(TestResult.FAIL);
                            TC1.UpdateTestDesc("Tester unable to send 600 Control error packets in final step");
                        }
                    }
                    else
                    {
                        TC1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with 600 Control error packets");
                        TC1.UpdateTestDesc("TPR failed to switch 820 Ohm");
                        TC1.UpdateTestResult(TestResult.FAIL);
                    }

                    // TC1 is added on every fallback path, as either Warning or FAIL, so this path
                    // never yields PASS.
                    testobj.AddTest(TC1);
                }
                return bRetVal;
            }

            /// <summary>
            /// Builds the status prompts that RUN_6_2_18 passes to waitforvalidMsgs. One element
            /// covers control error packets, with texts for communication found or not yet found;
            /// the other covers detection packets, carries EloadinOhms 820, and has the text for
            /// the drawn load.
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
            /// Sets up and records one run. When waitforvalidMsgs returns true, the method calls
            /// itself and repeats the whole setup under the next icount; every call, nested or not,
            /// adds one helper after any nested call returns.
            /// </summary>
            public bool RUN_6_2_18()
            {
                bool bRetVal = false;
                icount++;
                // Starts a service under TestId plus the new icount; ExecuteTestcase later stops
                // it under the same composed name.
                m_ObjComm.Start_Service(testCase.TestId + icount.ToString(),null,false,223);
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(AppFrameWork.CoilType.Coil_143, true);
                // Enables the slow control error increment; ExecuteTestcase turns it off again
                // only when the case is skipped.
                m_ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true);
                m_ObjComm.StartTestCase_V_1_3(TestCaseNames._6_2_18, AppFrameWork.CoilType.Coil_143, SectionID._6);
                m_ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Attach_coil, AppFrameWork.CoilType.Coil_143, true, true);
                m_ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Verify_RTdataReceival, AppFrameWork.CoilType.Coil_143, true, true);
                // Waits using the _5_MinutesDelay timing parameter, a count of 600 (the same count
                // that validation requires for control error packets), and the status prompts from
                // AddStatusMsgs.
                if (m_ObjComm.waitforvalidMsgs_5_4_10(10, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, 600, AddStatusMsgs(), testCase.TestId, icount))
                    RUN_6_2_18();
                // Snapshots the updated messages, tagged with coil 143, for ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Coil_143));
                
                return bRetVal;
            }


            #endregion
        }
    }
}
