/*
 * Runs the same PTx negotiation flow for the EPT/rst variant of the test. The bytes passed to
 * StartTestCase_V_1_3 are decoded from TESTCASES_TD8_3_3_PTX_S07_EPT_2_1_10. During validation the
 * first PkA packet must decode to trans type 11. ExecuteTestcase fills qIvalidationhelpers and
 * ValidateTest then reads its first entry, so the two must be called in that order. Results go to
 * TestResultObject, and both methods return false.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_010 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Holds the capture from ExecuteTestcase; only element 0 is ever validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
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

        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_010()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool Result = false;
            // Start_Service and Stop_Service run whether or not the case is selected; only the
            // capture depends on m_IsSelected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> enumData = new List<Byte>();
                enumData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TESTCASES_TD8_3_3_PTX_S07_EPT_2_1_10);
                ObjComm.StartTestCase_V_1_3(3, CoilType.PTx,
                      SectionID.Negotiation_Phase, false, true, enumData);
                // The CPX coil is locked and the PTx coil unlocked before waiting, so the capture
                // is taken in that coil state.
                ObjComm.Pol_UserInteractions(TestAction.Lock, CoilType.CPX);
                ObjComm.Pol_UserInteractions(TestAction.Unlock, CoilType.PTx);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // When the case is not selected this line is skipped, the list stays empty and
                // ValidateTest falls back to NA.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return Result;
        }
        /// <summary>
        /// Validates the messages captured for the test case and
        /// updates the result of the test case.
        /// </summary>
        /// <returns>The result of the validation.</returns>
        public bool ValidateTest()
        {
            bool Result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                Result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the aggregate result that the overload built up through AddTest.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return Result;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Result = false;
            QITestResult QITest = null;
            QITestResult Ttestset = null;
            QITestResult EPTConFestSet = null;
            try
            {
                QITest = new QITestResult("TD_8_3_3 : Verify EPT/rst packet", (Int32)CRITERIA_8_3_3.EPT_TX);
                Ttestset = new QITestResult("TD_8_3_3 : Verify T-terminate", (Int32)CRITERIA_8_3_3.TTerminate);
                EPTConFestSet = new QITestResult("TD_8_3_3 : Verify consecutive EPT packets", (Int32)CRITERIA_8_3_3.EPT_TX_5_PACKETS);

                // The CPX_COMM_TX phase is found relative to the first Data_TX phase when there is
                // one, and by the lookup with argument 1 when there is not.
                QIPhaseControl QIPhase_Data_2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Data_TX, 0, 0);
                if (QIPhase_Data_2 == null)
                    QIPhase_Data_2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CPX_COMM_TX, 1, 0);
                else
                    QIPhase_Data_2 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.CPX_COMM_TX, QIPhase_Data_2.index);
                if (QIPhase_Data_2 != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(QIPhase_Data_2, MsgType.PkA, 0);
                    if (Illegal_pkt != null)
                    {
                        QIMsgElement MsgElex11 = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.QI_TRANS_TYPE);
                        // Trans type 11 is the only value that passes here. A mismatch is marked
                        // NA and validation continues.
                        if (MsgElex11.ParamValue == 11)
                        {
                            QITest.UpdateTestResult(TestResult.PASS);
                            QITest.UpdateTestDesc("Tester sent EPT/rst data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        }
                        else
                        {
                            QITest.UpdateTestResult(TestResult.NA);
                            QITest.UpdateTestDesc("Tester unable to send EPT/rst data packet.");
                        }
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(QITest, true);

                        // The list feeds the consecutive-packet sub-result. Its last element is
                        // the start point for both the detach search and the T-terminate
                        // measurement.
                        List<QIMsg> QiPkttoValidate = QIPhase_Data_2.qIMsgs.FindAll(x => x.msgType == MsgType.PkA);
                        if (QiPkttoValidate.Count > 0)
                        {
                            Illegal_pkt = QiPkttoValidate.Last();
                        }
                        else
                            Illegal_pkt = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(EPTConFestSet, QiPkttoValidate);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(EPTConFestSet, QiPkttoValidate, 60.0, 20.0);
                        qITest.AddTest(EPTConFestSet, true);

                        // A firmware assertion of type 4105 after the last packet is preferred. A
                        // decoded message of type 4066 is used only if no such assertion exists.
                        AssersionMsg detachMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (Int32)(x.msgType) == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                        if (detachMsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Ttestset, detachMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            QIMsg Is_BPPDetach = qIvalidationhelper.qIMsgs.Find(x => (Int32)(x.msgType) == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (Is_BPPDetach != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Ttestset, Is_BPPDetach, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // With no detach message after the last packet, T-terminate fails.
                                Ttestset.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Ttestset.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(Ttestset, true);
                    }
                    else
                    {
                        // No PkA packet in the chosen phase: the trans-type sub-result alone is
                        // added, as NA.
                        QITest.UpdateTestResult(TestResult.NA);
                        QITest.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                        qITest.AddTest(QITest, true);
                    }
                }
                else
                {
                    QITest.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                    QITest.UpdateTestResult(TestResult.NA);
                    qITest.AddTest(QITest, true);
                }
                
            }
            catch (Exception e)
            {
                // Logged and swallowed; the sub-results added before the failure remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId.ToString() + " --> ValidateTest()" + e);
            }
            return (Result);
        }
        /// <summary>
        /// Supplies waitforvalidMsgs with one awaited PkA packet, checked on its Op_Freq field,
        /// plus the texts shown before and after it arrives. The status message is built with a
        /// count of 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lStatus = new List<StatusMessageElement>();

            StatusMessageElement QiStatus1 = new StatusMessageElement(MsgType.PkA, false, 1, MsgDecodedEnum.Op_Freq);
            QiStatus1.strReceivedExpData = "Tester sent EPT data packet.";
            QiStatus1.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            lStatus.Add(QiStatus1);

            StatusMessage Status = new StatusMessage(lStatus, 1);
            return Status;
        }
    }
}
