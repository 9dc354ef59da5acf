/*
 * Runs one power transfer compliance case on the medium coil and then grades what was captured.
 * ExecuteTestcase starts the tester service, runs case 6 with a load applied and waits for
 * messages. It stores one capture in qIvalidationhelpers, then stops the service. ValidateTest
 * later hands that first capture to ValidateSubtest. ValidateSubtest walks a chain of
 * prerequisites (phase, load ramp, XCE_IDEAL, XCE packet) and then grades target load, the applied
 * offset, and a voltage difference around each Power Loss Accounting packet. ExecuteTestcase must
 * run before ValidateTest, or ValidateTest finds no capture and reports Error.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{ 
    /// <summary>
    /// One test case driven through the iTestCase interface: ExecuteTestcase collects data and
    /// ValidateTest grades it, with results written into testCase.TestResultObject.
    /// </summary>
    public class TD_1_10_4_6_MPP_PTX_CPX_POW_PLA_HANDLING_TC2 : iTestCase
    {
        /// <summary>
        /// Comes from QI_TesterCommCfg.GetTesterCommCfgObject(false) in the constructor. All
        /// hardware steps and all helper analysis (obj_MPPhelper) go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with at most one capture per run; ValidateTest reads only
        /// element 0.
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
        public TD_1_10_4_6_MPP_PTX_CPX_POW_PLA_HANDLING_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Returns false on every path; the outcome is read from testCase.TestResultObject instead.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetStatus = false;
            //Initialize service
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When the case is not selected, no capture is stored, but Stop_Service below still
            // runs. ValidateTest then reports Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Excecute test Step
                ObjComm.startTestCase_MPP(6, CoilType.Medium, MPP_TestCase_Phase.Power_Transfer_Phase, true, true);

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
        /// Grades only the first stored capture. With an empty list, the whole case is marked Error
        /// with a rerun hint.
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
        /// Each missing prerequisite adds one Error subtest and ends the chain, so later subtests
        /// are never added. Results reach testobj through AddTest.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetStatus = false;
            // Subtest ids 1, 2, 3 and 5 are fixed here. Id 4 is created fresh inside the per-PLA
            // loop, once per packet.
            QITestResult testResult_Voltageapplied = new QITestResult("TD_1_10_4_6 : Verify Power Transfer Phase", 1);
            QITestResult testResult_designLoadReached = new QITestResult("TD_1_10_4_6 : Verify Target load", 2);
            QITestResult testResult_controlError = new QITestResult("TD_1_10_4_6 : Verify PLA Packet", 3);
            QITestResult testResult_offsetPacket = new QITestResult("TD_1_10_4_6 : Verify Preceived application after Control is stabilized", 5);
            
            try
            {

                // Null means no power transfer phase was found in the capture, which is reported
                // on subtest 1.
                QIPhaseControl pt_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                
                if (pt_phase != null)
                {
                    // Takes the first Load_Ramp_Complete event whose message index is after the
                    // phase's first message. First() throws on an empty phase list, and the catch
                    // below logs that.
                    AssersionMsg LoadRamp = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > pt_phase.qIMsgs.First().iMsgInd && x.msgType == EventType.Load_Ramp_Complete);
                    if (LoadRamp != null)
                    {
                        // XCE_IDEAL is searched only after the load ramp, so stabilization before
                        // the load was applied does not count.
                        AssersionMsg xceIdeal = QiPktData.FWassersionMsgs.Find(x => x.msgType == EventType.XCE_IDEAL && x.iMsgInd > LoadRamp.iMsgInd);
                        if (xceIdeal != null)
                        {
                             // Finds the XCE packet that precedes the XCE_IDEAL assertion; its
                             // start time anchors the power measurement.
                             QIMsg pkt_beforextentStart = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(pt_phase.qIMsgs, xceIdeal);
                            if (pkt_beforextentStart != null)
                            {
                                double pwer = 0; double iip = 0; double ew, ew2, duration;
                                // Reads stable values from the XCE start time. pwer is the power
                                // that is graded, iip is used as a start time, and duration sets
                                // the length of the mapped window.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(pkt_beforextentStart.dStartTime, out ew, out ew2, out pwer, out iip, out duration);
                                 double mind, maxd;
                                // Only the lower bound mind decides the result. The power must be
                                // strictly greater than it, and anything else is Error rather than
                                // FAIL.
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(10, 5, out mind, out maxd);
                                testResult_designLoadReached.UpdateTestResult(pwer > mind ? TestResult.PASS : TestResult.Error);
                                // Maps the result to the XCE packet over the window iip to iip +
                                // duration. The message text follows the PASS/Error outcome.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_designLoadReached, pkt_beforextentStart.GlobalPktIndex, iip, iip + duration, (testResult_designLoadReached.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(iip, Units.MILLI));
                                testobj.AddTest(testResult_designLoadReached, true);
                                List<AssersionMsg> MppFod = new List<AssersionMsg>();
                                AssersionMsg xceldeal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > LoadRamp.iMsgInd && x.msgType == EventType.XCE_IDEAL);
                                if (xceldeal != null)
                                {
                                    // Selects MppDetection events by start time, not message
                                    // index, that occur after the XCE_IDEAL assertion.
                                    MppFod = QiPktData.FWassersionMsgs.FindAll(x => x.dStartTime > xceldeal.dStartTime && x.msgType == EventType.MppDetection);
                                    List<QIMsg> plaPktsMpp = new List<QIMsg>();
                                    if (MppFod.Count > 0)
                                        plaPktsMpp = pt_phase.qIMsgs.FindAll(x => x.dStartTime > MppFod.First().dStartTime && x.msgType == MsgType.Power_Loss_Accounting);
                                    double expectedOffsetValue = -669;
                                    if (MppFod.Count > 0)
                                    {
                                        // Exact double equality: the subtest passes only if some
                                        // detection event reports an offset of exactly -669.
                                        var assersion = MppFod.Find(x => x.offsetApplied == expectedOffsetValue);
                                        testResult_offsetPacket.UpdateTestResult(assersion != null ? TestResult.PASS : TestResult.FAIL);
                                        if (assersion != null)
                                        {
                                            testResult_offsetPacket.UpdateTestDesc(string.Format("TPR sent PLA Received power {0}mw offset, expected offset {1}mw", assersion.offsetApplied, expectedOffsetValue));
                                            // Maps the result to the first message of the whole
                                            // capture whose index follows the matching detection
                                            // event. It is skipped when no such message exists.
                                            var pla = QiPktData.qIMsgs.Find(x => x.iMsgInd > assersion.iMsgInd);
                                            if (pla != null) ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_offsetPacket, pla);
                                        }
                                        else
                                            testResult_offsetPacket.UpdateTestDesc(string.Format("TPR not applied {0} mw offset", expectedOffsetValue));
                                    }
                                    else
                                    {
                                        testResult_offsetPacket.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_offsetPacket, plaPktsMpp.FirstOrDefault(), "TPR offset not applied after target load");
                                    }
                                    testobj.AddTest(testResult_offsetPacket, true);
                                   
                                    // Without PLA packets after detection, subtest 3 gets an Error
                                    // instead of the per-PLA subtests.
                                    if (plaPktsMpp.Count > 0)
                                    {
                                        double ppp = 0; double ssp = 0;
                                        QIMsg rmsPkt = null;


                                        double gdgf = 0;
                                        QITestResult testResult_gdgf = null;

                                        int gdgf3 = 0;
                                        // Judges every PLA packet in the list, so a single PLA
                                        // still yields a voltage subtest.
                                        for (int i = 0; i < plaPktsMpp.Count; i++)
                                        {
                                            // Each PLA gets its own result, all with id 4 and
                                            // numbered from 1. For example, three packets give
                                            // "for 1 PLA", "for 2 PLA" and "for 3 PLA".
                                            testResult_gdgf = new QITestResult("TD_1_10_4_6 : Verify Uro3 - Uro4 for " + (i + 1) + " PLA", 4);
                                            var pla = plaPktsMpp[i];
                                            // The first message after the PLA that is not NAK, ND
                                            // or ACK is taken as the data packet that follows it.
                                            var uro5 =
                                         QiPktData.qIMsgs.Find(x => x.iMsgInd > pla.iMsgInd &&
                                         x.msgType != MsgType.NAK &&
                                         x.msgType != MsgType.ND &&
                                         x.msgType != MsgType.ACK);
                                             if (uro5 != null)
                                             {
                                                 // The first RMS reading, taken around the following
                                                 // data packet, becomes ppp, rounded to 3 decimals.
                                                 var dibndgf = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, uro5, 0.016, 0.0011, true);

                                                 if (dibndgf != null)
                                                 {
                                                     ppp = (double)dibndgf.rmsVoltage;
                                                     ppp = Math.Round(ppp, 3);
                                                     // Looks up the response to this PLA. The branches
                                                     // below choose the outcome by whether that response
                                                     // is missing, a NAK, or another type.
                                                     rmsPkt = ObjComm.obj_MPPhelper.GetQImessageResponse(pt_phase.qIMsgs, pla, MsgDecodedEnum.NAK);
                                                     if (rmsPkt != null && rmsPkt.msgType != MsgType.NAK)
                                                     {
                                                         // The second RMS reading, taken around the PLA
                                                         // itself, becomes ssp. The check is the absolute
                                                         // difference of the two rounded values.
                                                         var tyuKNA = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, pla, 0.047, 0.0005, false);

                                                         if (tyuKNA != null)
                                                         {
                                                             ssp = tyuKNA.rmsVoltage;
                                                             ssp = Math.Round(ssp, 3);
                                                             // Worked example: ssp 230.4 and ppp 180.1 give gdgf
                                                             // 50.3, which is within the limit of 100 (reported
                                                             // as mV rms), so the result is PASS; 280.6 against
                                                             // 180.1 gives 100.5, which is FAIL.
                                                             gdgf = Math.Abs(ssp - ppp);
                                                             gdgf = Math.Round(gdgf, 3);
                                                             testResult_gdgf.UpdateTestResult(gdgf <= 100 ? TestResult.PASS : TestResult.FAIL);
                                                             // Maps from the end of the first RMS window to the
                                                             // start of the second. The explicit "0" is needed
                                                             // because "##.###" formats zero as an empty string.
                                                             ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_gdgf, pla.GlobalPktIndex,
                                                                 dibndgf.dStopTime,
                                                                 tyuKNA.dStartTime, "Measured Uro3- Uro4 is " + (gdgf != 0 ? gdgf.ToString("##.###") : "0") +  "mV, Limit [≤ 100 mV(rms)].");
                                                         }
                                                         else
                                                         {
                                                             testResult_gdgf.UpdateTestDesc("RMS data was not found at " + StaticHelpers.FormatTime(pla.dStopTime + 0.047, Units.MILLI) + " after NAK response packet");
                                                             testResult_gdgf.UpdateTestResult(TestResult.Error);
                                                         }
                                                     }
                                                     else if (rmsPkt != null && rmsPkt.msgType == MsgType.NAK)
                                                     {
                                                         ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_gdgf, rmsPkt, "NAK response is not observed for PLA Packet at " + StaticHelpers.FormatTime(rmsPkt.dStartTime, Units.MILLI));
                                                         testResult_gdgf.UpdateTestResult(TestResult.Error);
                                                     }
                                                     else if (rmsPkt == null)
                                                     {
                                                         // PASS is written only while the result still holds
                                                         // its initial state, so an earlier verdict is never
                                                         // overwritten here.
                                                         if (testResult_gdgf.TestResult == TestResult.NA)
                                                         {
                                                             testResult_gdgf.UpdateTestResult(TestResult.PASS);
                                                             ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_gdgf, rmsPkt, "Response is not observed for PLA Packet at " + StaticHelpers.FormatTime(pla.dStartTime, Units.MILLI));
                                                         }

                                                     }



                                                     gdgf3 = uro5.iMsgInd;

                                                 }
                                                 else
                                                 {
                                                     testResult_gdgf.UpdateTestDesc("RMS data was not found before the data packet, which is directly following the PLA packet.");
                                                     testResult_gdgf.UpdateTestResult(TestResult.Error);
                                                 }
                                             }
                                             else
                                             {
                                                 testResult_gdgf.UpdateTestDesc("Data packet directly following PLA packet not found");
                                                 testResult_gdgf.UpdateTestResult(TestResult.Error);
                                             }

                                            // Added on every path through the loop body, so each
                                            // PLA contributes exactly one id-4 subtest.
                                            testobj.AddTest(testResult_gdgf, true);
                                        }



                                    }
                                    else 
                                    {
                                        testResult_controlError.UpdateTestResult(TestResult.Error);
                                        testResult_controlError.UpdateTestDesc("PLA packet was not found after applying target load, Verify setup and rerun");
                                        testobj.AddTest(testResult_controlError, true);
                                        
                                    }


                                }
                                else 
                                {
                                    // Reached when the XCE_IDEAL lookup after the load ramp finds
                                    // nothing.
                                    testResult_controlError.UpdateTestResult(TestResult.Error);
                                    testResult_controlError.UpdateTestDesc("BSUT did not withstand target load before sending PLA packet, verify setup and rerun.");
                                    testobj.AddTest(testResult_controlError, true);
                                }
                            }
                            else 
                            {
                                // No XCE packet was found before the XCE_IDEAL assertion.
                                testResult_controlError.UpdateTestResult(TestResult.Error);
                                testResult_controlError.UpdateTestDesc("Power transfer not stabilized, Verify setup and rerun");
                                testobj.AddTest(testResult_controlError, true);
                            }
                        }
                        else 
                        {
                            testResult_controlError.UpdateTestResult(TestResult.Error);
                            testResult_controlError.UpdateTestDesc("Power transfer not stabilized, Verify setup and rerun");
                            testobj.AddTest(testResult_controlError, true);
                        }

                    }
                    else 
                    {
                        // Without Load_Ramp_Complete, nothing after the ramp can be located, so
                        // only subtest 2 is reported.
                        testResult_designLoadReached.UpdateTestDesc("Load ramp not complete, verify setup and rerun");
                        testResult_designLoadReached.UpdateTestResult(TestResult.Error);
                        testobj.AddTest(testResult_designLoadReached, true);
                    }
                    
                }
                else
                {
                    // The text names 360kHz; the code checks only that a power transfer phase
                    // exists.
                    testResult_Voltageapplied.UpdateTestResult(TestResult.Error);
                    testResult_Voltageapplied.UpdateTestDesc("BSUT did not enter Power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(testResult_Voltageapplied, true);
                }
                }
            catch (Exception ex)
            {
                // Any exception is logged with the test id. Subtests already added to testobj stay
                // in place, and later ones are simply not added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return bRetStatus;
        }
    }


}
