/*
 * Runs power transfer case 7 on the medium coil and checks how the transmitter behaves after a
 * single Power Loss Accounting packet. Collection is the same as in the sibling case: start the
 * service, apply the load, wait for messages, store one capture, then stop the service. Validation
 * first requires the power transfer phase, a completed load ramp, XCE_IDEAL and its XCE packet,
 * and a target power above the lower tolerance. It then counts PLA packets after XCE_IDEAL. One
 * PLA followed by a new Progress phase means the power signal was removed, and the delay is timed
 * against 7.6 to 8.4. More than one PLA is a FAIL.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;


namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    /// <summary>
    /// Collection and grading are split between ExecuteTestcase and ValidateTest, and results are
    /// stored only in testCase.TestResultObject.
    /// </summary>
    public class TD_1_10_4_7_MPP_PTX_CPX_POW_PLA_TIMEOUT : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds at most one capture per run; only index 0 is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        public TD_1_10_4_7_MPP_PTX_CPX_POW_PLA_TIMEOUT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Same steps as case 6 except for case number 7. If the case is not selected, nothing is
        /// stored and ValidateTest reports Error.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetStatus = false;
            //Initialize service
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Excecute test Step
                ObjComm.startTestCase_MPP(7, CoilType.Medium, MPP_TestCase_Phase.Power_Transfer_Phase, true, true);

                //Load Tranceiver setup
                ObjComm.Pol_UserInteractions(TestAction.Vout, CoilType.Load, true, true);

                //Start Test
                ObjComm.Pol_UserInteractions(TestAction.StartIPC, CoilType.Medium, true, true);

                //validate the capture back status msg with filter conditions
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                //capture events and status msgs sent from library as part of message parsing and store to script for result validation
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Base, CoilType.Medium));
            }
            //Clear all stuff
            ObjComm.Stop_Service(testCase.TestId);
            return bRetStatus;
        }
        /// <summary>
        /// With no capture stored, the whole case becomes Error with a rerun hint; otherwise the
        /// first capture is graded.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetStatus = false;
            //read the capture event/status messages and store the test result
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");

            }
            return bRetStatus;
        }

        /// <summary>
        /// Each failed prerequisite records one Error subtest and stops. Subtest 3 carries the
        /// power-removal verdict and subtest 4 the timing.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetStatus = false;
            QITestResult testResult_acknowledgevalidation = new QITestResult("TD_1_10_4_7 : Verify power transfer phase", 1);
            QITestResult testResult_loadvalidation = new QITestResult("TD_1_10_4_7 : Verify target load", 2);
            QITestResult testResult_controlphase = new QITestResult("TD_1_10_4_7 : Verify that BSUT removes the power signal", 3);
            QITestResult testResult_ttimeout = new QITestResult("TD_1_10_4_7 : Verify Ttimeout", 4);
            try
            {


                QIPhaseControl qIPhase_360_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (qIPhase_360_PT != null)
                {
                    // Load_Ramp_Complete must come after the phase's first message by index. An
                    // empty phase message list makes First() throw, and the catch below swallows
                    // that.
                    AssersionMsg loadRampEndAssertion = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_360_PT.qIMsgs.First().iMsgInd && x.msgType == EventType.Load_Ramp_Complete);
                    if (loadRampEndAssertion != null)
                    {
                        AssersionMsg xceIdeal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEndAssertion.iMsgInd && x.msgType == EventType.XCE_IDEAL);
                        if (xceIdeal != null)
                        {
                            // The XCE packet just before XCE_IDEAL anchors the stable power
                            // reading that follows.
                            QIMsg xcepkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_360_PT.qIMsgs, xceIdeal);
                            if (xcepkt != null)
                            {
                                double iisp = 0; double oosp = 0;
                                double pwer = 0; double iip = 0; double ew;
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xcepkt.dStartTime, out iisp, out oosp, out pwer, out iip, out ew);
                                double mind, maxd;
                                // Tolerance arguments are 5 and 5 here, unlike 10 and 5 in case 6.
                                // Only mind is used, and power must strictly exceed it or the
                                // result is Error.
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out mind, out maxd);
                                testResult_loadvalidation.UpdateTestResult(pwer > mind ? TestResult.PASS : TestResult.Error);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_loadvalidation, xcepkt.GlobalPktIndex, iip, iip + ew, (testResult_loadvalidation.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(iip, Units.MILLI));
                                testobj.AddTest(testResult_loadvalidation, true);

                                // Selects PLA packets by message index after XCE_IDEAL; their
                                // count picks the branch below.
                                var PLanatper = qIPhase_360_PT.qIMsgs.FindAll(x => x.iMsgInd > xceIdeal.iMsgInd && x.msgType == MsgType.Power_Loss_Accounting);
                                if (PLanatper.Count > 0)
                                {
                                    double rgp = 0;
                                    if (PLanatper.Count == 1)
                                    {

                                        // Searches for a Progress phase relative to the power
                                        // transfer phase index that contains Power_Transfer_Start.
                                        // Finding it is taken as the power signal having been
                                        // removed.
                                        QIPhaseControl qIPhase_Progress = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Progress, qIPhase_360_PT.index, 0, MsgType.Power_Transfer_Start);

                                        if (qIPhase_Progress != null)
                                        {
                                            testResult_controlphase.UpdateTestResult(TestResult.PASS);

                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_controlphase, qIPhase_Progress.qIMsgs.First());

                                            testobj.AddTest(testResult_controlphase, true);

                                            var Progress_pkt = qIPhase_Progress.qIMsgs.Find(x => x.msgType == MsgType.Power_Transfer_Start);
                                              // Time runs from the header start of the only PLA to
                                              // the end of the Power_Transfer_Start packet, in
                                              // seconds, which FormatTime shows in milliseconds.
                                              rgp = Progress_pkt.dStopTime - PLanatper[0].dStartheaderTime;

                                            
                                            
                                            // Inclusive window: for example, a PLA header at 4.2
                                            // and a packet end at 12.3 give 8.1, which is PASS;
                                            // 8.5 or 7.5 would be FAIL.
                                            testResult_ttimeout.UpdateTestResult((rgp >= 7.6 && rgp <= 8.4) ? TestResult.PASS : TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_ttimeout, PLanatper[0].GlobalPktIndex, PLanatper[0].dStartheaderTime, Progress_pkt.dStopTime, "Measured pla_timeout is " + StaticHelpers.FormatTime(rgp, Units.MILLI) + ", Limit [7600 ≤ tpla_timeout ≤ 8400]ms");
                                            testobj.AddTest(testResult_ttimeout, true);
                                        }
                                        else 
                                        {
                                            testResult_controlphase.UpdateTestDesc("BSUT did not remove power signal, verify setup and rerun.");
                                            testResult_controlphase.UpdateTestResult(TestResult.Error);
                                            testobj.AddTest(testResult_controlphase, true);
                                        }
                                    }
                                    else if (PLanatper.Count > 1)
                                    {
                                        // A second PLA means power kept flowing. The spacing
                                        // between the two start times is only reported, and the
                                        // verdict is FAIL regardless of its value.
                                        rgp = PLanatper[1].dStartTime - PLanatper[0].dStartTime;
                                         testResult_controlphase.UpdateTestDesc("BSUT failed to remove Power Signal within Ttimeout");
                                        testResult_controlphase.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_controlphase, PLanatper[0].GlobalPktIndex, PLanatper[0].dStartheaderTime, PLanatper[1].dStartTime, "Measured timing between PLA packets is " + StaticHelpers.FormatTime(rgp, Units.MILLI) + ",Limit [7600ms ≤ tpla_timeout ≤ 8400ms]");
                                        testobj.AddTest(testResult_controlphase, true);
                                    }

                                }
                                else 
                                {
                                    // No PLA after XCE_IDEAL is treated as the load not being
                                    // held, and reported as Error on subtest 3.
                                    testResult_controlphase.UpdateTestResult(TestResult.Error);
                                    testResult_controlphase.UpdateTestDesc("BSUT did not withstand target load before sending PLA packet, verify setup and rerun.");
                                    testobj.AddTest(testResult_controlphase, true);
                                }
                            }
                            else
                            {
                                // The XCE packet lookup failed, so no power reading can be taken.
                                testResult_loadvalidation.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                testResult_loadvalidation.UpdateTestResult(TestResult.Error);
                                testobj.AddTest(testResult_loadvalidation, true);
                            }
                        }
                        else 
                        {
                            testResult_loadvalidation.UpdateTestDesc("Power transfer did not stabilize, verify setup and rerun.");
                            testResult_loadvalidation.UpdateTestResult(TestResult.Error);
                            testobj.AddTest(testResult_loadvalidation, true);
                        }
                    }
                    else 
                    {
                        // Without a completed load ramp, the later events cannot be located.
                        testResult_loadvalidation.UpdateTestDesc("Load ramp was not complete, Verify setup and rerun");
                        testResult_loadvalidation.UpdateTestResult(TestResult.Error);
                        testobj.AddTest(testResult_loadvalidation, true);
                    }
                }
                else
                {
                    // The text names 360kHz; the code checks only that a power transfer phase
                    // exists.
                    testResult_acknowledgevalidation.UpdateTestResult(TestResult.Error);
                    testResult_acknowledgevalidation.UpdateTestDesc("BSUT did not enter power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(testResult_acknowledgevalidation, true);
                }
            }
            catch (Exception)
            {
                 
            }
            return bRetStatus;
        }
    }
}
