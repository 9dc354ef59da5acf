/*
 * Runs and grades a test case in which the tester repeatedly sends one Illegal_55H packet with a
 * random payload. ExecuteTestcase loads and starts the tester, waits on the status list from
 * AddStatusMsgs, and stores the capture in qIvalidationhelpers. ValidateTest() grades the first
 * stored capture through its two-argument overload. That overload checks in order for a Type_A
 * phase, a CE_03H packet, an illegal packet within a window after the CE packet and the spacing of
 * its repeats, and finally how power transfer ended. Sub-results 1 to 3 go into the test case's
 * result object, so execution must come first.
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
    internal class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_020 : iTestCase
    {
        #region PROPERTIES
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
        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_020()
        {
            // Takes the shared tester configuration from GetTesterCommCfgObject; the ObjComm
            // setter can replace it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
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
            // Paired with the Stop_Service call after the selected block, which runs even when the
            // case is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            #region TESTCASE CHG EXECUTION
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> _packets = new List<QiPacket>();
                QiPacket _Pkt = new QiPacket(5, 0x00, (byte)MsgType.Illegal_55H, 0x00, false, false);
                _Pkt.payload = new List<byte>();
                // The payload is built by UpdatePayload for Illegal_55H, the same type that is
                // written into the packet header.
                _Pkt.payload.AddRange(ObjComm.objhelper.UpdatePayload(MsgType.Illegal_55H));
                _Pkt.PreambleCount = 0;
                _Pkt.enableRandomPayload = true;
                _packets.Add(_Pkt);
                // The order matters: old test-case state is cleared, then the single packet is
                // looped in static mode, and then StartTestCase_V_1_3 begins the run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.StaticMode, _packets);
                ObjComm.StartTestCase_V_1_3(5, CoilType.QI, SectionID.TX75);
                ObjComm.Pol_UserInteractions(TestAction.ViewReport, CoilType.QI, true);
                ObjComm.Pol_UserInteractions(TestAction.Initialize, CoilType.QI, true);
                // The capture is read by Getupdatedmsgs only after this wait returns, whether or
                // not every status item was seen.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // A helper is appended on every run, but validation uses only the first one in the
                // list.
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
                // The current TestResult of the result object is passed back to UpdateTestResult
                // once its sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list fails the whole test with a hint to check the setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bStatus;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bStatus = false;
            try
            {
                QITestResult CEmsg = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                QITestResult Illegalmsg = new QITestResult("TD_8_4_5 : Verify ADT/3o packet", 2);
                QITestResult Timterm = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);
                double dPrevPingDuration = 0;
                // Searches for a Type_A phase with the arguments 0 and 20. If none is found, only
                // a failing CE sub-result is recorded.
                QIPhaseControl QIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Type_A, 0, 20);
                if (QIphase != null)
                {
                    QIMsg nextQIP = ObjComm.objhelper.GetExpectedPacketfromPhase(QIphase, MsgType.CE_03H);
                    if (nextQIP != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(CEmsg, nextQIP.GlobalPktIndex, nextQIP.dStartTime, nextQIP.dStartTime);
                        CEmsg.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(CEmsg);
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(QIphase, MsgType.Illegal_55H);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Illegalmsg, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // Both bounds are strict. For example, with CE at 50 the illegal
                            // packet must start after 52 and before 58, so a start at 53 passes
                            // and one at 58 fails.
                            if ((Illegal_pkt.dStartTime < (nextQIP.dStartTime + 8)) && (Illegal_pkt.dStartTime > (nextQIP.dStartTime + 2)))
                            {
                                Illegalmsg.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                Illegalmsg.UpdateTestResult(TestResult.FAIL);
                            }
                            Illegalmsg.UpdateTestDesc("Tester sent ADT/3o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.mS) + " Limits[ " + StaticHelpers.FormatTime((nextQIP.dStartTime + 2), Units.mS) + "~" + StaticHelpers.FormatTime((nextQIP.dStartTime + 8), Units.mS) + " ]");
                            // Illegal_pkt is moved to the last Illegal_55H packet in the phase, so
                            // termination is timed from the final copy.
                            List<QIMsg> msgsil = QIphase.qIMsgs.FindAll(x => x.msgType == MsgType.Illegal_55H);
                            if (msgsil.Count > 0)
                                Illegal_pkt = msgsil.Last();
                            else Illegal_pkt = null;
                            Illegalmsg.UpdateTestDesc("Tester sent " + msgsil.Count + " consecutive ADT/3o packets.");
                            // The spacing between the gathered copies is checked with the
                            // arguments 5*1000 and 3000, and the result is recorded on Illegalmsg.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(Illegalmsg, msgsil, 5 * 1000, 3000);
                            qITest.AddTest(Illegalmsg);
                            // Both searches cover the whole capture and keep only items that start
                            // after the last illegal packet.
                            QIMsg nextPacket = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.MSG_01H && x.dStartTime > Illegal_pkt.dStartTime);
                            AssersionMsg asserionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (nextPacket != null)
                            {
                                // An assertion message of type 0x1009 takes priority. Without one,
                                // the next MSG_01H packet is used to grade T-terminate.
                                if (asserionMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Timterm, asserionMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                    ObjComm.objhelper.GetT_terminate(Timterm, nextPacket, Illegal_pkt, ObjComm.m_MeasurementObj);
                                QIMsg prevPing = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_51H, MsgCategory.PRx, 0, nextPacket.iMsgInd);
                                // With no earlier CFG_51H message, T_term is null and the
                                // comparison below is false, so no FAIL comes from it.
                                double? T_term = (nextPacket.dStartTime - (prevPing?.dStartTime));
                                // Example: CFG at 20 and next MSG_01H at 90 gives 70, which is
                                // over 60, so T-terminate is failed.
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
                                // No MSG_01H packet after the illegal packets is treated as power
                                // never being removed.
                                Timterm.UpdateTestDesc("BSUT didn't removed power signal");
                                Timterm.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Timterm);
                            }
                        }
                        else
                        {
                            // With no Illegal_55H packet in the phase, the phase's last message is
                            // the reference. A Type_E phase is looked up from this phase's index
                            // with 1.
                            QIMsg lastQIP = QIphase.qIMsgs.Last();
                            QIPhaseControl PTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Type_E, QIphase.index, 1);
                            if (PTPhase != null)
                            {
                                QIMsg pingPack = ObjComm.objhelper.GetExpectedPacketfromPhase(PTPhase, MsgType.MSG_01H);
                                // The expected length of an Illegal_55H message is given to the
                                // termination check.
                                ObjComm.objhelper.ValidateIllegalPacketsTermination(Timterm, lastQIP, pingPack, EnumHelper.GetMsgLengthfromEnum(MsgType.Illegal_55H));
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
                        // A missing CE packet stops grading before the illegal-packet and
                        // termination sub-results are created.
                        CEmsg.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        CEmsg.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(CEmsg);
                    }
                }
                else
                {
                    CEmsg.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/3o,Verify the setup and re run");
                    CEmsg.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(CEmsg);
                }

            }
            catch (Exception e)
            {
                // Exceptions are only logged. Sub-results added before the exception stay on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + e);
            }
            return bStatus;
        }
        /// <summary>
        /// Builds the wait list for waitforvalidMsgs: CE_03H first, then Illegal_55H, each with a
        /// received text and a not-yet-received text. The count argument 2 equals the number of
        /// elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement staTusMsg1 = new StatusMessageElement(MsgType.CE_03H, false, 1, MsgDecodedEnum.NONE);
            staTusMsg1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            staTusMsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessageElements.Add(staTusMsg1);
            StatusMessageElement staTusMsg3 = new StatusMessageElement(MsgType.Illegal_55H, false, 2, MsgDecodedEnum.NONE);
            staTusMsg3.strReceivedExpData = "Tester sent ADT/3o data packet.";
            staTusMsg3.strNotreceivedExpData = "Tester yet to send ADT/3o data packet, please adjust the coil!";
            StatusMessageElements.Add(staTusMsg3);
            return new StatusMessage(StatusMessageElements, 2);

        }
    }
}
