/*
 * Runs an authentication-related check during the power transfer phase and grades the captured
 * traffic. The constructor reads whether the receiver declares authentication support and raises a
 * shared phase-check flag. ExecuteTestcase then either drives the tester through a capture or
 * records a not-applicable row. ValidateTest passes the first captured snapshot to
 * ValidateSubtest, which grades the packet count, where authentication starts, which ADT packets
 * went unanswered, and whether those packets were repeated identically. The capture list filled by
 * ExecuteTestcase is the only link between the two calls, so ExecuteTestcase must run first.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_4_PRX_CPX_POW_S11_ADT_003 : iTestCase
    {
        /// <summary>
        /// Decides whether both the capture and the validation run; when false, the test is only
        /// marked not applicable.
        /// </summary>
        private bool isAuthSup;
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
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
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }
        public TD_8_4_4_PRX_CPX_POW_S11_ADT_003()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a static flag on ModuleHelperTPT that any test setting it shares; it is raised
            // as soon as the object is built, before any capture.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            // Fills isAuthSup from the ESDF authentication-receiver entry; both later methods
            // branch on it.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.WPT_AUTH_RECEIVER, out isAuthSup, null);
        }
        /// <summary>
        /// Start_Service and Stop_Service bracket the run even when the result object is not
        /// selected. In that case nothing is captured, and ValidateTest reports a capture failure.
        /// The flag is never set, so the method returns false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            if (isAuthSup)
            {
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 11, 1, CoilType.FullSizeCoil);
                    // Waits up to the ten-minute timing parameter; AddStatusMsgs contributes no
                    // status entries here.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The message snapshot becomes the single entry that ValidateTest later reads
                    // at index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // Without authentication support nothing is captured, and this not-applicable row
                // is the only result added.
                QiDataResultsModel.QITestResult table = new QiDataResultsModel.QITestResult("Testcase is applicable to PRx's supporting Authentication", 1);
                table.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.AddTest(table);
            }
            return flag;
        }
        /// <summary>
        /// Does anything only for authentication-capable receivers; an exception during validation
        /// is logged, and the unset false flag is still returned.
        /// </summary>
        public bool ValidateTest()
        {
            bool flag = false;
            try
            {
                if (isAuthSup)
                {
                    // An empty list means ExecuteTestcase stored nothing, for example because the
                    // result object was not selected.
                    if (qIvalidationhelpers.Count > 0)
                    {
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                        // Re-applies the result object's current TestResult after the subtest rows
                        // have been added to it.
                        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }
        /// <summary>
        /// Builds four rows and adds each to testobj only when its check is reached. Row 1 is added
        /// whenever host-bound packets exist. Row 4 is added only when more than 250 such packets
        /// remain after the cap. Rows 2 and 3 depend on the ADT pairing below.
        /// </summary>
        public void ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QiDataResultsModel.QITestResult table = new QiDataResultsModel.QITestResult("TD_8_4_4 : Verify PRx sent 1000 data packets", 1);
            QiDataResultsModel.QITestResult table2 = new QiDataResultsModel.QITestResult("TD_8_4_4 : Verify no response for every second ADT packet", 2);
            QiDataResultsModel.QITestResult table3 = new QiDataResultsModel.QITestResult("TD_8_4_4 : Verify two identical ADT data packets", 3);
            QiDataResultsModel.QITestResult table4 = new QiDataResultsModel.QITestResult("TD_8_4_4 : PRx to initiate Authentication within 250 data packet", 4);
            try
            {
                // Works on the message set returned by GetAttachDetachPairMaxMsgs; an empty result
                // fails the whole test with the digital ping description.
                List<iMsg> attachDetachPairMaxMsgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (attachDetachPairMaxMsgs.Count > 0)
                {
                    List<QIMsg> list = attachDetachPairMaxMsgs.FindAll((iMsg x) => x.msgCategory == MsgCategory.DEVICE_TO_HOST).Cast<QIMsg>().ToList();
                    if (list?.Count > 0)
                    {
                        // Caps the analysis at the first 1000 packets: 1200 logged gives 1000
                        // here, while 800 logged keeps all 800.
                        List<QIMsg> list2 = (list.Count > 1000) ? list.GetRange(0, 1000) : list;
                        // Passing needs strictly more than 1000 packets. 1200 passes; exactly 1000
                        // or 800 fails, and the description then reports 1000 or 800.
                        table.UpdateTestResult((list.Count > 1000) ? TestResult.PASS : TestResult.FAIL);
                        ObjComm.objhelper.UpdateTestResultswithMapping(table, list2.First().GlobalPktIndex, list2.First().dStartTime, list2.Last().dStopTime, $"TPT logged {list2.Count} data packets");
                        testobj.AddTest(table);

                      
                        // With 250 or fewer packets, the authentication window is not checked and
                        // row 4 never appears.
                        if (list2.Count > 250)
                        {
                            List<QIMsg> range = list2.GetRange(0, 250);
                            // A PROP packet whose first decoded element equals 2, found within the
                            // first 250 packets, counts as the receiver starting authentication.
                            QIMsg qImsg = range.Find((QIMsg x) => x.msgType == MsgType.PROP && x.iMsgElements[0].DecodedVal == 2.0);
                            if (qImsg != null)
                            {
                                table4.UpdateTestResult(TestResult.PASS);
                                ObjComm.objhelper.UpdateTestResultswithMapping(table4, qImsg,"PRx initiated Authentication in the first 250 data packets");
                            }
                            else
                            {
                                table4.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(table4, qImsg, "PRx failed to initiate Authentication in the first 250 data packets");
                            }
                            testobj.AddTest(table4);
                        }
                        // Takes the ADT packets from the capped list, in logged order, using the
                        // shared set of ADT message types.
                        List<QIMsg> list3 = list2.Where((QIMsg x) => QiDataResultsModel.CommonHelper.allADTpackets.Contains(x.msgType)).ToList();
                        List<List<QIMsg>> list4 = new List<List<QIMsg>>();
                        // Pairs each unanswered ADT packet with the one right after it and skips
                        // past the partner, so a packet sits in at most one pair. Example: if A0
                        // is unanswered, (A0, A1) is paired and the loop resumes at A2. If A2 is
                        // answered, no pair forms. If A3 is unanswered but last, it has no partner
                        // and no pair forms.
                        for (int i = 0; i < list3.Count; i++)
                        {
                            QIMsg item = list3[i];
                            // A null result from looking up this packet's firmware response value
                            // in the full message set means the tester did not respond.
                            QIMsg qImessageResponse = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, item, MsgDecodedEnum.FW_RESPONSE_VALUE);
                            if (qImessageResponse == null)
                            {
                                // Row 2 becomes PASS as soon as any ADT packet goes unanswered,
                                // including a final one with no partner; the loop never sets it to
                                // anything else.
                                table2.UpdateTestResult(TestResult.PASS);
                                if (i + 1 < list3.Count)
                                {
                                    QIMsg item2 = list3[i + 1];
                                    List<QIMsg> item3 = new List<QIMsg>
                                    {
                                        item,
                                        item2
                                    };
                                    list4.Add(item3);
                                    i++;
                                }
                            }
                        }
                        if (list4.Count > 0)
                        {
                            QIMsg qImsg2 = null;
                            QIMsg qImsg3 = null;
                            foreach (List<QIMsg> item4 in list4)
                            {
                                qImsg2 = item4[0];
                                qImsg3 = item4[1];
                                // A pair matches only if both the message type and the full raw
                                // byte list are equal.
                                if (qImsg2.msgType == qImsg3.msgType && qImsg2.PktByteList.SequenceEqual(qImsg3.PktByteList))
                                {
                                    table3.UpdateTestResult(TestResult.PASS);
                                    continue;
                                }
                                // The first mismatching pair marks row 3 for debugging, maps it to
                                // both packets' start times, adds it, and stops checking further
                                // pairs.
                                table3.UpdateTestResult(TestResult.NEETODEBUG);
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(table3, qImsg2.dStartTime, qImsg3.dStartTime, "Logged data pair consists of different data packets (header and/or data content)");
                                testobj.AddTest(table3);
                                break;
                            }
                            // A pair is formed only in the same step that set row 2 to PASS, so
                            // row 2 enters this branch as PASS whenever pairs exist.
                            if (table2.TestResult == TestResult.PASS)
                            {
                                table2.UpdateTestDesc("TPT didn't respond to every second ADT data packet");
                            }
                            else
                            {
                                table2.UpdateTestResult(TestResult.FAIL);
                                table2.UpdateTestDesc("TPT transmitted response to every second ADT data packet");
                            }
                            testobj.AddTest(table2);
                            // Row 3 is PASS here only when every pair matched; its time mapping
                            // uses the last pair examined, still held in qImsg2 and qImsg3 after
                            // the loop.
                            if (table3.TestResult == TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(table3, qImsg2.dStartTime, qImsg3.dStartTime, "All logged data packet pairs consist of two identical ADT data packets (both header and Data content)");
                                testobj.AddTest(table3);
                            }
                        }
                        else
                        {
                            // With no pairs, row 2 passes and row 3 is never added.
                            table2.UpdateTestResult(TestResult.PASS);
                            table2.UpdateTestDesc("TPT has not logged a pair of ADT data packets");
                            testobj.AddTest(table2);
                        }
                    }
                    else
                    {
                        // Reached when the capture had messages but none of them travelled
                        // device-to-host.
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("TPT unable to log Data packets");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }
            }
            catch (Exception ex)
            {
                // An exception is logged here; rows already added to testobj stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }
        /// <summary>
        /// Returns a StatusMessage with no entries for waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statmsgs = new List<StatusMessageElement>();
            StatusMessage result = new StatusMessage(statmsgs);
            return result;
        }
        
    }
}
