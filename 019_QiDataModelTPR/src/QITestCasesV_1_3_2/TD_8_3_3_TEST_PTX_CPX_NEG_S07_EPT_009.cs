/*
 * Drives and checks one PTx negotiation-phase case in which the tester sends EPT data packets and
 * the unit under test must then detach. ExecuteTestcase wraps the run in Start_Service and
 * Stop_Service. It starts the case from the bytes EnumDecodeV_1_3 returns, locks the CPX coil,
 * unlocks the PTx coil, waits for the status messages from AddStatusMsgs and stores the capture as
 * one QIvalidationhelper. ValidateTest must run after that: it reads the first stored helper and
 * adds up to three sub-results to the case's TestResultObject. Every path of both methods returns
 * false, so callers read the verdict from TestResultObject.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_009 : iTestCase
    {
        /// <summary>
        /// Set in the constructor from GetTesterCommCfgObject(false); every start, capture, stop
        /// and helper call in this class goes through it.
        /// </summary>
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
        /// Filled only by ExecuteTestcase, one entry per selected run; ValidateTest looks only at
        /// index 0, so entries from later runs are ignored.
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

        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_009()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool Result = false;
            // Start_Service is called before the selection check and Stop_Service after it, so the
            // service is opened and closed even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> enumData = new List<Byte>();
                // The byte list identifies this case's EPT variant to StartTestCase_V_1_3; the
                // empty list built on the line above is replaced straight away.
                enumData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TESTCASES_TD8_3_3_PTX_S07_EPT_2_1_9);
                ObjComm.StartTestCase_V_1_3(3, CoilType.PTx,
                      SectionID.Negotiation_Phase, false, true, enumData);
                ObjComm.Pol_UserInteractions(TestAction.Lock, CoilType.CPX);
                ObjComm.Pol_UserInteractions(TestAction.Unlock, CoilType.PTx);
                // Blocks until the awaited messages arrive or the one-minute delay runs out; the
                // status list tells the user which packet is still missing.
                ObjComm.waitforvalidMsgs(10 , ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is tagged with the default ComplianceSubtestEnum and the PTx coil.
                // If the case was not selected, nothing is added and ValidateTest reports NA.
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
                // Writes back the result that the AddTest calls in the overload collected on the
                // same object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return Result;
        }
        /// <summary>
        /// Builds three sub-results (trans type, consecutive packets, T-terminate) and attaches
        /// each to qITest with AddTest. If no EPT phase or packet is found, only the trans-type
        /// sub-result is attached, as NA.
        /// </summary>
        public bool ValidateTest(QITestResult qITest,QIvalidationhelper qIvalidationhelper)
        {
            bool Result = false;
            QITestResult QITest = null;
            QITestResult Ttestset = null;
            QITestResult EPTConFestSet = null;
            try
            {
                QITest = new QITestResult("TD_8_3_3 : Verify EPT/an packet", (Int32)CRITERIA_8_3_3.EPT_TX);
                Ttestset = new QITestResult("TD_8_3_3 : Verify T-terminate", (Int32)CRITERIA_8_3_3.TTerminate);
                EPTConFestSet = new QITestResult("TD_8_3_3 : Verify consecutive EPT packets", (Int32)CRITERIA_8_3_3.EPT_TX_5_PACKETS);
            
                // Phase choice: if a Data_TX phase exists, the CPX_COMM_TX phase before its index
                // is used. Otherwise the CPX_COMM_TX lookup with argument 1 is tried. A null from
                // either lookup leads to the NA branch at the end.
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
                        // Only a decoded QI_TRANS_TYPE of 10 gives PASS. Any other value gives NA,
                        // not FAIL, and the steps below still run.
                        if (MsgElex11.ParamValue == 10)
                        {
                            QITest.UpdateTestResult(TestResult.PASS);
                            QITest.UpdateTestDesc("Tester sent EPT/an data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        }
                        else
                        {
                            QITest.UpdateTestResult(TestResult.NA);
                            QITest.UpdateTestDesc("Tester unable to send EPT/an data packet.");
                        }
                        // Links the sub-result to the first packet's global index and its start
                        // and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(QITest, true);

                        // Every PkA packet in the phase feeds the consecutive-packet check. The
                        // last one becomes the reference time for the detach search below.
                        List<QIMsg> QiPkttoValidate = QIPhase_Data_2.qIMsgs.FindAll(x => x.msgType == MsgType.PkA);
                        if (QiPkttoValidate.Count > 0)
                        {
                            Illegal_pkt = QiPkttoValidate.Last();
                        }
                        else
                            Illegal_pkt = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(EPTConFestSet, QiPkttoValidate);
                        // The description is filled before the timing check runs over the same
                        // list of packets.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(EPTConFestSet, QiPkttoValidate, 60.0, 20.0);
                        qITest.AddTest(EPTConFestSet, true);

                        // A detach is searched for among firmware assertion messages of type 4105
                        // that start after the last packet. If none is found, decoded messages of
                        // type 4066 are tried next.
                        AssersionMsg detachMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (Int32)(x.msgType) == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                        if (detachMsg != null)
                        {
                            // T-terminate is measured from the coil voltage, using the last packet
                            // and the assertion message as end points.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Ttestset, detachMsg, Illegal_pkt , ObjComm.m_MeasurementObj);                            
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
                                // Neither detach message arrived after the last packet, so
                                // T-terminate is marked FAIL.
                                Ttestset.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Ttestset.UpdateTestResult(TestResult.FAIL);
                            }
                        }                                                
                        qITest.AddTest(Ttestset, true);
                    }
                    else
                    {
                        // The phase was found but it holds no PkA packet, so the case is marked NA
                        // rather than FAIL.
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
                // The exception is only logged and not rethrown. Sub-results already added to
                // qITest stay there, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId.ToString()+ " --> ValidateTest()" + e);
            }
            return (Result);
        }
        /// <summary>
        /// Adds the messages to be displayed in the confirmation
        /// page during test case execution. Status messages should be
        /// populated in the order of execution of packets.
        /// </summary>
        /// <returns>StatusMessage with the status messages to be
        /// displayed in the confirmation page.</returns>
        public StatusMessage AddStatusMsgs()
        {
            // Returns one element that watches for a PkA packet by its Op_Freq field, with the
            // texts shown while it is missing and once it arrives. The status message is built
            // with a count of 1.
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
