/*
 * Runs and grades one test case in which the tester loops a single Illegal_54H packet with a
 * random payload. ExecuteTestcase configures and starts the tester, waits for the status messages
 * built by AddStatusMsgs, and stores the captured messages as one QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest() then passes the first stored helper to the two-argument
 * overload. The overload finds a Type_A phase, checks for a CE_03H packet, checks when the illegal
 * packet started relative to it and how its repeats were spaced, and then grades termination. It
 * adds up to three numbered sub-results to the test case's result object. ExecuteTestcase must run
 * before ValidateTest, because with an empty list ValidateTest records only a setup FAIL.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using static AppFrameWork.EnumHelper;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{   //Condition Control Error(CCE):TD_8_4_5
        /// <summary>
        /// Implements iTestCase. Execution and validation share state only through
        /// qIvalidationhelpers and the TestResultObject held by testCase.
        /// </summary>
        internal class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_019 : iTestCase
        {
            #region PROPERTIES
            /// <summary>
            /// Filled by the constructor from GetTesterCommCfgObject; every tester, helper and
            /// measurement call in this class goes through it.
            /// </summary>
            private QI_TesterCommCfg m_ObjComm = null;
            public QiDataResultsModel.TestCaseDetails testCase
            {
                get { return testObj; }
                set { testObj = value; }
            }
            public QI_TesterCommCfg ObjComm
            {
                get { return m_ObjComm; }
                set { m_ObjComm = value; }
            }
            private TestCaseDetails testObj = null;
            #endregion
            public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_019()
            {
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
                // Creating the list here means ValidateTest's Count check works on a fresh
                // instance, unless the public setter later replaces the list.
                _qivalidation = new List<QIvalidationhelper>();
            }
            #region PrivateVariables
            private List<QIvalidationhelper> _qivalidation = null;
            #endregion
            #region PublicVariables
            public List<QIvalidationhelper> qIvalidationhelpers
            {
                get { return _qivalidation; }
                set { _qivalidation = value; }
            }

            #endregion
            public bool ExecuteTestcase()
            {
                bool bStatus = false;
                // Paired with the Stop_Service call after the selected block, so the service is
                // stopped whether or not the case is selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                #region TESTCASE CHG EXECUTION
                // When the case is not selected, nothing is captured, and ValidateTest falls into
                // its empty-list FAIL unless helpers were added through the setter.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<QiPacket> _packets = new List<QiPacket>();
                    QiPacket _Pkt = new QiPacket(5, 0x00, (byte)MsgType.Illegal_54H, 0x00, false, false);
                    _Pkt.payload = new List<byte>();
                    // The payload comes from UpdatePayload for the same message type that goes
                    // into the packet header, so both describe an Illegal_54H packet.
                    _Pkt.payload.AddRange(ObjComm.objhelper.UpdatePayload(MsgType.Illegal_54H));
                    _Pkt.PreambleCount = 0;
                    _Pkt.enableRandomPayload = true;
                    _packets.Add(_Pkt);
                    // Previous test-case state is cleared first, then the one-packet list is
                    // loaded in static mode, and only then does StartTestCase_V_1_3 start the run.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.StaticMode, _packets);
                    ObjComm.StartTestCase_V_1_3(5, CoilType.QI, SectionID.TX75);
                    ObjComm.Pol_UserInteractions(TestAction.ViewReport, CoilType.QI, true);
                    ObjComm.Pol_UserInteractions(TestAction.Initialize, CoilType.QI, true);
                    // Getupdatedmsgs is read only after this call returns, so the stored helper
                    // holds whatever had been captured by then, complete or not.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Each run appends a new helper, but ValidateTest reads only index 0. A second
                    // run on the same instance is therefore graded against the first capture.
                    qIvalidationhelpers.Add(
                        new QIvalidationhelper(
                            ObjComm.Getupdatedmsgs(),
                            ComplianceSubtestEnum.NONE,
                            CoilType.QI
                            ));
                }
                #endregion
                ObjComm.Stop_Service(testCase.TestId, null, false);
                return bStatus;
            }

            public bool ValidateTest()
            {
                bool bStatus = false;
                if (qIvalidationhelpers.Count > 0)
                {
                    bStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // After the overload adds its sub-results, the object's own current TestResult
                    // is passed back to UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // With no capture there is nothing to grade, so the whole test is failed and
                    // given a setup hint instead.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
                return bStatus;
            }


            /// <summary>
            /// Every check is nested inside the one before it. The first missing item records a
            /// FAIL on the earliest sub-result that can report it, and no later sub-result is
            /// added.
            /// </summary>
            public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
            {
                bool bStatus = false;

                try
                {

                    QITestResult CEmsg = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                    QITestResult Illegalmsg = new QITestResult("TD_8_4_5 : Verify ADT/3e packet", 2);
                    QITestResult Timterm = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);
                    double dPrevPingDuration = 0;
                    // Looks for a Type_A phase using the arguments 0 and 20. If none is found,
                    // only the CE sub-result is added, as a FAIL.
                    QIPhaseControl QIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Type_A, 0, 20);
                    if (QIphase != null)
                    {
                        QIMsg nextQIP = ObjComm.objhelper.GetExpectedPacketfromPhase(QIphase, MsgType.CE_03H);
                        if (nextQIP != null)
                        {
                            // The CE packet's start time is used as both the start and the end of
                            // the mapped timing.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(CEmsg, nextQIP.GlobalPktIndex, nextQIP.dStartTime, nextQIP.dStartTime);
                            CEmsg.UpdateTestResult(TestResult.PASS);
                            qITest.AddTest(CEmsg);
                            QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(QIphase, MsgType.Illegal_54H);
                            if (Illegal_pkt != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Illegalmsg, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                                // Both bounds are strict, measured from the CE start. For example,
                                // with CE at 100 the window is 102 to 108: a start of 105 passes,
                                // while 102 or 108 fails.
                                if ((Illegal_pkt.dStartTime < (nextQIP.dStartTime + 8)) && (Illegal_pkt.dStartTime > (nextQIP.dStartTime + 2)))
                                {
                                    Illegalmsg.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    Illegalmsg.UpdateTestResult(TestResult.FAIL);
                                }
                                // Shows the actual start time and both limits, formatted in mS.
                                Illegalmsg.UpdateTestDesc("Tester sent ADT/3e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.mS) + " Limits[ " + StaticHelpers.FormatTime((nextQIP.dStartTime + 2), Units.mS) + "~" + StaticHelpers.FormatTime((nextQIP.dStartTime + 8), Units.mS) + " ]");
                                // Every Illegal_54H packet in the phase is gathered, and
                                // Illegal_pkt is moved to the last one. For example, with copies
                                // at 105, 110 and 115, termination is measured from 115, not from
                                // 105.
                                List<QIMsg> msgsil = QIphase.qIMsgs.FindAll(x => x.msgType == MsgType.Illegal_54H);
                                if (msgsil.Count > 0)
                                    Illegal_pkt = msgsil.Last();
                                else Illegal_pkt = null;
                                // Adds a second description line giving how many illegal packets
                                // were found in the phase.
                                Illegalmsg.UpdateTestDesc("Tester sent " + msgsil.Count + " consecutive ADT/3e packets.");
                                // The repeat spacing of the gathered packets is checked with the
                                // arguments 5*1000 and 3000, and the outcome is recorded on
                                // Illegalmsg.
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(Illegalmsg, msgsil, 5 * 1000, 3000);
                                qITest.AddTest(Illegalmsg);
                                // Searches the whole capture, not just the phase, for the first
                                // MSG_01H packet and the first assertion message of type 0x1009
                                // that start after the last illegal packet.
                                QIMsg nextPacket = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.MSG_01H && x.dStartTime > Illegal_pkt.dStartTime);
                                AssersionMsg asserionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 && x.dStartTime > Illegal_pkt.dStartTime);
                                if (nextPacket != null)
                                {
                                    // When both exist, the assertion message is used to grade
                                    // T-terminate. Otherwise the next MSG_01H packet is used.
                                    if (asserionMsg != null)
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(Timterm, asserionMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                        ObjComm.objhelper.GetT_terminate(Timterm, nextPacket, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    // Finds the CFG_51H PRx message before the next MSG_01H
                                    // packet's index. It serves as the starting point for the
                                    // time-to-next-packet check.
                                    QIMsg prevPing = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_51H, MsgCategory.PRx, 0, nextPacket.iMsgInd);
                                    // If no CFG packet is found, the null-conditional makes T_term
                                    // null. The comparison below is then false, so this check
                                    // cannot fail.
                                    double? T_term = (nextPacket.dStartTime - (prevPing?.dStartTime));
                                    // Example: CFG at 10 and next MSG_01H at 75 gives 65, which is
                                    // over 60, so T-terminate is failed even if the earlier
                                    // grading passed it.
                                    if (T_term > 60)
                                    {
                                        Timterm.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        Timterm.UpdateTestResult(TestResult.FAIL);
                                        if (prevPing != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Timterm, nextPacket.GlobalPktIndex, nextPacket.dStartTime, prevPing.dStartTime);
                                    }
                                    qITest.AddTest(Timterm);
                                }
                                else
                                {
                                    // No MSG_01H packet after the illegal packets means power was
                                    // never removed, so T-terminate fails.
                                    Timterm.UpdateTestDesc("BSUT didn't removed power signal");
                                    Timterm.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(Timterm);
                                }
                            }
                            else
                            {
                                // When no illegal packet is in the phase, the phase's last message
                                // becomes the reference. A Type_E phase is then searched for using
                                // this phase's index and 1.
                                QIMsg lastQIP = QIphase.qIMsgs.Last();
                                QIPhaseControl PTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Type_E, QIphase.index, 1);
                                if (PTPhase != null)
                                {
                                    QIMsg pingPack = ObjComm.objhelper.GetExpectedPacketfromPhase(PTPhase, MsgType.MSG_01H);
                                    // The expected length of an Illegal_54H message is passed so
                                    // that termination can be judged against that packet size.
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Timterm, lastQIP, pingPack, EnumHelper.GetMsgLengthfromEnum(MsgType.Illegal_54H));
                                }
                                else
                                {
                                    Timterm.UpdateTestDesc("BSUT didn't removed power signal");
                                    Timterm.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(Timterm);
                            }

                        }
                        else
                        {
                            // Without a CE packet, neither the illegal-packet check nor the
                            // termination check is run.
                            CEmsg.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                            CEmsg.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(CEmsg);
                        }
                    }
                    else
                    {
                        CEmsg.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/3e,Verify the setup and re run");
                        CEmsg.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(CEmsg);
                    }

                }
                catch (Exception e)
                {
                    // Any exception is only logged. Sub-results added before it remain in qITest,
                    // and the method still returns bStatus.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + e);
                }
                return bStatus;
            }

            /// <summary>
            /// Lists what waitforvalidMsgs should watch for, in order: a CE_03H packet as item 1,
            /// then Illegal_54H as item 2. Each item has a text for the received case and a text
            /// for the not-yet-received case. The count argument 2 matches the number of elements
            /// added.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {
                List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();
                StatusMessageElement staTusMsg1 = new StatusMessageElement(MsgType.CE_03H, false, 1, MsgDecodedEnum.NONE);
                staTusMsg1.strReceivedExpData = "Tester establishes Communication with BSUT.";
                staTusMsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
                StatusMessageElements.Add(staTusMsg1);
                StatusMessageElement staTusMsg3 = new StatusMessageElement(MsgType.Illegal_54H, false, 2, MsgDecodedEnum.NONE);
                staTusMsg3.strReceivedExpData = "Tester sent ADT/3e data packet.";
                staTusMsg3.strNotreceivedExpData = "Tester yet to send ADT/3e data packet, please adjust the coil!";
                StatusMessageElements.Add(staTusMsg3);
                return new StatusMessage(StatusMessageElements, 2);

            }

        }
}
