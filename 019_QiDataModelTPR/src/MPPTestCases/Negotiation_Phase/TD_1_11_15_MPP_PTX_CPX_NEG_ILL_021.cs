/*
 * Tests one MPP negotiation-phase case: the tester is started with a two-byte parameter list and
 * the POWER_STD_30W load, and the transmitter's response to an illegal data packet is graded from
 * the capture. ExecuteTestcase starts the service, prompts the operator to remove and then apply
 * the load, waits for messages and keeps one QIvalidationhelper snapshot; ValidateTest sends the
 * first snapshot to ValidateSubtest. ValidateSubtest follows the negotiation phase, SRQ/Freq_sel,
 * illegal packet, shutdown timing and Re_Ping in order, stopping at the first lookup that fails.
 * The first parameter byte and the illegal packet type searched for are what set it apart from
 * _020.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// testCase must be set before ExecuteTestcase or ValidateTest runs, because both use its
    /// TestId and TestResultObject.
    /// </summary>
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_021 : iTestCase
    {
        #region private variables
        /// <summary>
        /// Tester object used for service control, operator prompts, capture and the obj_MPPhelper
        /// searches.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase, whose TestResultObject receives the subtests.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Snapshots captured by ExecuteTestcase, one per selected run.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region constructor
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_021()
        {
            // Comes from QI_TesterCommCfg's factory method and can be swapped through the ObjComm
            // setter.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
             // Created empty so ValidateTest can read a zero count as no capture.
             _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region public variables

        /// <summary>
        /// TestCaseObj Item
        /// </summary>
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

        /// <summary>
        /// Test Communication Config Property
        /// </summary>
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
        /// User Interaction details
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Execute test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bReturn = false;
            // The service runs for this test id from here until Stop_Service, which is reached
            // whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // An unselected case stores no snapshot, and ValidateTest then marks the case
            // INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType LOADInitail = CoilType.POWER_STD_30W;
                List<byte> lstParam = new List<byte>();
                // The two bytes are passed unchanged to startTestCase_MPP; only the first differs
                // from _019 and _020.
                lstParam.Add(38);
                lstParam.Add(0);
                ObjComm.startTestCase_MPP(QI_FWCommands.CMDSET_9_DEMO, LOADInitail, MPP_TestCase_Phase.Negotiation_Phase, true, true, lstParam, 1, 0, false);
                // Removing and then applying the load makes the operator's placement come after
                // the test case has been started.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Load, CoilType.Noload, true, true);
                //Apply load to Tx
                ObjComm.Pol_UserInteractions(TestAction.Apply_Load, LOADInitail, true, true);
                // Blocks until messages arrive past the current iFWmsupdateCount, so the snapshot
                // includes the session.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Wraps the captured messages and phases with the load for ValidateSubtest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, LOADInitail));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            // The return stays false; results are read from testCase.TestResultObject.
            return bReturn;
        }
        /// <summary>
        /// Validate test case result
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bResult = false;
            // Grades only snapshot 0, even if several runs were stored.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the aggregate's current result back into UpdateTestResult after the
                // subtests have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With nothing captured, the subtests are skipped and the whole case is
                // INCOMPLETE.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return bResult;
        }
        #endregion

        #region private methods
        /// <summary>
        /// This method should contain all validations
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QIPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Subtests added to testobj hold the outcome; this flag stays false. Each failed
            // lookup below adds a single INCOMPLETE subtest and ends the chain.
            bool bResult = false;

            try
            {
                // Of the four subtests built here, obj1Status and obj2Status appear only on early
                // failures.
                QITestResult obj1Status = new QITestResult("TD_1_11_15 : Verify PRx Requesting 360khz in SRQ/Freq sel", 1);
                /// Verify PTx entering negotiation phase
                
                
                QITestResult obj2Status = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 2);
                QITestResult obj3Pholdoff = new QITestResult("TD_1_11_15 : Verify illegal packet", 3);
                QITestResult obj4Pholdoff = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 4);
                 // Finds the negotiation phase containing SRQ/Freq_sel; null stops validation at
                 // the first check.
                 QIPhaseControl NegoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ExpectedmsginPhase: MsgType.SRQFreq_sel_mppRD1_3);
               

                    if (NegoPhase != null)
                    {
                        // Checks the last SRQ/Freq_sel in the phase, so a later request wins over
                        // an earlier one.
                        QIMsg srqFreqSel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegoPhase.qIMsgs, MsgType.SRQFreq_sel_mppRD1_3, MsgDecodedEnum.MSG_SRQFREQ240_DR2B, 240);
                        
                        if (srqFreqSel != null)
                        {
                            QIMsgElement FREQ_SEL = srqFreqSel.iMsgElements.GetMsgElement(MsgDecodedEnum.MSG_SRQFREQ360_FREQ_SEL);
                            // A value other than 1 is reported as the preferred frequency not
                            // being 360.
                            if (FREQ_SEL.ParamValue == 1)
                            {
                                // Second search, for the negotiation phase holding this class's
                                // illegal data packet type.
                                QIPhaseControl negotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ExpectedmsginPhase: MsgType.Illegal_Data_Pkt_d38_all_0_mppRD1_3);

                                if (negotiationPhase != null)
                                {
                                    /// Verify illegal packet 
                                    QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(negotiationPhase, MsgType.Illegal_Data_Pkt_d38_all_0_mppRD1_3, 1);
                                    // Passes once the phase is found; the packet from the phase
                                    // provides the start time and mapping.
                                    obj3Pholdoff.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(obj3Pholdoff, Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime));
                                    testobj.AddTest(obj3Pholdoff);

                                    /// verify timing of voltage drop from Illegal to shutdown packet
                                    QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.Shutdown_0xfe2_mppRD1_3);
                                    // The shutdown is the first message, in list order, with an
                                    // index past the illegal packet's.
                                    if (MsgShutdown != null)
                                    {
                                       
                                        // Seconds from the illegal packet's stop to the shutdown's
                                        // start; 3.400 to 3.410 gives 0.010.
                                        double TimetoDetach = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;
                                        
                                        // A renegotiation phase with a Reping message blocks
                                        // timing grading and leads to INCOMPLETE below.
                                        QIPhaseControl renegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Renegotiation_phase, ExpectedmsginPhase: MsgType.Reping_0xff19_mppRD1_3);

                                        if (renegPhase == null)
                                        {

                                            if (MsgShutdown.msgType == MsgType.Shutdown_0xfe2_mppRD1_3)
                                            {
                                                // The Re_Ping may be any later message, not
                                                // necessarily the next one.
                                                QIMsg RepingAfterDetach = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.Re_Ping_Pkt_d26_mppRD1_3);
                                                // With 0.010, a Re_Ping gives PASS and no Re_Ping
                                                // gives FAIL with a description. A gap of 0 or above
                                                // 0.028, such as 0.035, takes the plain FAIL branch.
                                                if (TimetoDetach > 0.000 && TimetoDetach <= 0.028 && RepingAfterDetach != null)
                                                {
                                                    obj4Pholdoff.UpdateTestDesc("PTX reinitiated Re_Ping after Detach", -1);
                                                    obj4Pholdoff.UpdateTestResult(TestResult.PASS);
                                                }
                                                else if (TimetoDetach > 0.000 && TimetoDetach <= 0.028 && RepingAfterDetach == null)
                                                {
                                                    obj4Pholdoff.UpdateTestResult(TestResult.FAIL);
                                                    obj4Pholdoff.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach", -1);
                                                }
                                                else
                                                    obj4Pholdoff.UpdateTestResult(TestResult.FAIL);

                                                // Always maps the interval from illegal packet stop
                                                // to shutdown start, with the measured gap,
                                                // whichever verdict was set.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(obj4Pholdoff, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(TimetoDetach, Units.SECONDS));
                                            }
                                            else
                                            {
                                                // Sets FAIL with the power-signal description.
                                                obj4Pholdoff.UpdateTestResult(TestResult.FAIL);
                                                obj4Pholdoff.UpdateTestDesc("BSUT failed to remove Power Signal", -1);
                                            }
                                            // Added once, after the verdict above is set.
                                            testobj.AddTest(obj4Pholdoff);
                                        }
                                        else
                                        {
                                            // With renegotiation seen, the timing is not graded
                                            // and the subtest is INCOMPLETE.
                                            obj4Pholdoff.UpdateTestResult(TestResult.INCOMPLETE);
                                            obj4Pholdoff.UpdateTestDesc("Shutdown message not observed immediate after illegal packet", -1);
                                            // The measured gap is still mapped so the report shows
                                            // it.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(obj4Pholdoff, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(TimetoDetach, Units.SECONDS));
                                            testobj.AddTest(obj4Pholdoff);
                                        }
                                    }
                                    else
                                    {
                                        // No shutdown after the illegal packet, so the timing
                                        // subtest is INCOMPLETE.
                                        obj4Pholdoff.UpdateTestResult(TestResult.INCOMPLETE);
                                        obj4Pholdoff.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun", -1);
                                        testobj.AddTest(obj4Pholdoff);
                                    }
                                }
                                else
                                {
                                    // A missing illegal-packet phase is reported as INCOMPLETE on
                                    // subtest 2.
                                    obj2Status.UpdateTestResult(TestResult.INCOMPLETE);
                                    obj2Status.UpdateTestDesc("Illegal data packet was not found, verify & rerun", -1);
                                    testobj.AddTest(obj2Status);
                                }
                            }
                            else
                            {
                                // The frequency selection check failed, so the later subtests are
                                // never added.
                                obj1Status.UpdateTestResult(TestResult.INCOMPLETE);
                                obj1Status.UpdateTestDesc("Preferred frequeency not set to 360 in SRQ/Freq_sel packet", -1);
                                testobj.AddTest(obj1Status);
                            }
                        }
                        else
                        {
                            // Negotiation phase present, but no matching SRQ/Freq_sel message
                            // inside it.
                            obj1Status.UpdateTestResult(TestResult.INCOMPLETE);
                            obj1Status.UpdateTestDesc("SRQ/Freq_sel packet not found, verify & rerun", -1);
                            testobj.AddTest(obj1Status);
                        }
                    }

                else
                {
                    // The capture holds no negotiation phase with SRQ/Freq_sel.
                    obj1Status.UpdateTestResult(TestResult.INCOMPLETE);
                    obj1Status.UpdateTestDesc("Negotiation Phase sequence was not found, verify & rerun", -1);
                    testobj.AddTest(obj1Status);
                }


            }
            catch (Exception _ex)
            {
                // Logs any exception with the test id; subtests added before it stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + _ex);
            }
            // Not changed anywhere, so false is returned.
            return bResult;
        }

        #endregion


    }
}
