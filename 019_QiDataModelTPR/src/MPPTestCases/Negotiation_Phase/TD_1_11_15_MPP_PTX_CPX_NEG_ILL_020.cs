/*
 * Drives one MPP negotiation-phase case in which the tester is started with its own two-byte
 * parameter list and the POWER_STD_30W load, then grades the captured messages. ExecuteTestcase
 * runs the service, prompts the operator to remove and reapply the load, waits for messages and
 * stores one QIvalidationhelper snapshot; ValidateTest grades the first snapshot through
 * ValidateSubtest. ValidateSubtest checks, in order, the negotiation phase, the SRQ/Freq_sel
 * packet, the illegal data packet, the following shutdown and its timing, and a Re_Ping
 * afterwards. Unlike _019, the phase-entry subtest here is added only when the illegal packet's
 * phase is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// The caller must assign testCase before ExecuteTestcase or ValidateTest, since both read its
    /// TestId and TestResultObject.
    /// </summary>
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_020 : iTestCase
    {
        #region private variables
        /// <summary>
        /// Tester object behind service control, operator prompts, capture and the obj_MPPhelper
        /// searches.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase, whose TestResultObject collects the subtests.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One snapshot is appended per selected run of ExecuteTestcase.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region constructor
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_020()
        {
            // Obtained through QI_TesterCommCfg's factory method; the ObjComm setter may replace
            // it later.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // An empty list is what ValidateTest reads as no capture.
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
            // Start_Service comes first, and Stop_Service below runs even when the case is not
            // selected.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // Skipping capture leaves the list empty, which ValidateTest reports as INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType LOADInitail = CoilType.POWER_STD_30W;
                List<byte> lstParam = new List<byte>();
                // The first parameter byte is the setup difference from _019 and _021; both bytes
                // go unchanged to startTestCase_MPP.
                lstParam.Add(56);
                lstParam.Add(0);
                ObjComm.startTestCase_MPP(QI_FWCommands.CMDSET_9_DEMO, LOADInitail, MPP_TestCase_Phase.Negotiation_Phase, true, true, lstParam, 1, 0, false);
                // The operator removes the load and then applies it again, both after the test
                // case has been started.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Load, CoilType.Noload, true, true);
                //Apply load to Tx
                ObjComm.Pol_UserInteractions(TestAction.Apply_Load, LOADInitail, true, true);
                // Waits for messages counted from the current iFWmsupdateCount, so the snapshot
                // below is taken after they arrive.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Stores the captured messages and phases with the load for ValidateSubtest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, LOADInitail));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            // Never true; the verdict is written to testCase.TestResultObject during ValidateTest.
            return bReturn;
        }
        /// <summary>
        /// Validate test case result
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bResult = false;
            // Only index 0 is graded; later snapshots from repeated runs are ignored.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the aggregate's own current result once ValidateSubtest has added its
                // subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Nothing was captured, so the whole case is INCOMPLETE without running the
                // subtests.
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
            // Subtests added to testobj carry the verdict, and this flag is not changed. The first
            // lookup that fails adds one INCOMPLETE subtest and ends the chain.
            bool bResult = false;

            try
            {
                // Four subtests are prepared; obj1Status and obj2Status are added only on early
                // failures, never as PASS.
                QITestResult obj1Status = new QITestResult("TD_1_11_15 : Verify PRx Requesting 360khz in SRQ/Freq sel", 1);
                /// Verify PTx entering negotiation phase

                QITestResult obj2Status = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 2);
                QITestResult obj3Pholdoff = new QITestResult("TD_1_11_15 : Verify illegal packet", 3);
                QITestResult obj4Pholdoff = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 4);
                // Searches the captured phases for a negotiation phase containing SRQ/Freq_sel.
                QIPhaseControl NegoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ExpectedmsginPhase: MsgType.SRQFreq_sel_mppRD1_3);


                if (NegoPhase != null)
                {
                    // The last matching SRQ/Freq_sel in the phase is the one checked.
                    QIMsg srqFreqSel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegoPhase.qIMsgs, MsgType.SRQFreq_sel_mppRD1_3, MsgDecodedEnum.MSG_SRQFREQ240_DR2B, 240);

                    if (srqFreqSel != null)
                    {
                        QIMsgElement FREQ_SEL = srqFreqSel.iMsgElements.GetMsgElement(MsgDecodedEnum.MSG_SRQFREQ360_FREQ_SEL);
                        // Only a FREQ_SEL value of 1 continues; anything else is reported as 360
                        // not being the preferred frequency.
                        if (FREQ_SEL.ParamValue == 1)
                        {
                            // Searches again, this time for the negotiation phase holding the
                            // illegal data packet this class looks for.
                            QIPhaseControl negotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ExpectedmsginPhase: MsgType.Illegal_Data_Pkt_d56_all_0_mppRD1_3);

                            if (negotiationPhase != null)
                            {
                                /// Verify illegal packet 
                                QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(negotiationPhase, MsgType.Illegal_Data_Pkt_d56_all_0_mppRD1_3, 1);
                                // This subtest passes as soon as the phase is found; the packet
                                // pulled from it supplies the time and mapping.
                                obj3Pholdoff.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(obj3Pholdoff, Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime));
                                testobj.AddTest(obj3Pholdoff);

                                /// verify timing of voltage drop from Illegal to shutdown packet
                                QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.Shutdown_0xfe2_mppRD1_3);
                                // The shutdown is the first message in list order whose index is
                                // after the illegal packet's.
                                if (MsgShutdown != null)
                                {

                                    // In seconds; an illegal packet ending at 5.000 and a shutdown
                                    // starting at 5.027 give 0.027, inside the window.
                                    double TimetoDetach = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;

                                    // Only the absence of a renegotiation phase with a Reping
                                    // message lets the timing be graded.
                                    QIPhaseControl renegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Renegotiation_phase, ExpectedmsginPhase: MsgType.Reping_0xff19_mppRD1_3);

                                    if (renegPhase == null)
                                    {

                                        if (MsgShutdown.msgType == MsgType.Shutdown_0xfe2_mppRD1_3)
                                        {
                                            // Any later Re_Ping packet counts, not just the next
                                            // message.
                                            QIMsg RepingAfterDetach = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.Re_Ping_Pkt_d26_mppRD1_3);
                                            // Pass needs a gap above 0 and at most 0.028 s plus a
                                            // Re_Ping: 0.027 with a Re_Ping passes, 0.027 without
                                            // one fails with a description, and 0.029 fails below.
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

                                            // The measured gap and the interval from illegal
                                            // packet stop to shutdown start are mapped whatever
                                            // the verdict.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(obj4Pholdoff, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is  " + StaticHelpers.FormatTime(TimetoDetach, Units.SECONDS));
                                        }
                                        else
                                        {
                                            // Sets FAIL with the power-signal description.
                                            obj4Pholdoff.UpdateTestResult(TestResult.FAIL);
                                            obj4Pholdoff.UpdateTestDesc("BSUT failed to remove Power Signal", -1);
                                        }
                                        // Added once, after whichever verdict was set above.
                                        testobj.AddTest(obj4Pholdoff);
                                    }
                                    else
                                    {
                                        // With a renegotiation phase present the timing is not
                                        // judged, so the subtest is INCOMPLETE.
                                        obj4Pholdoff.UpdateTestResult(TestResult.INCOMPLETE);
                                        obj4Pholdoff.UpdateTestDesc("Shutdown message not observed immediate after illegal packet", -1);
                                        // Even in this case the measured gap is mapped for the
                                        // report.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(obj4Pholdoff, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(TimetoDetach, Units.SECONDS));
                                        testobj.AddTest(obj4Pholdoff);
                                    }
                                }
                                else
                                {
                                    // No shutdown followed the illegal packet, so no timing can be
                                    // measured.
                                    obj4Pholdoff.UpdateTestResult(TestResult.INCOMPLETE);
                                    obj4Pholdoff.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun", -1);
                                    testobj.AddTest(obj4Pholdoff);
                                }
                            }
                            else
                            {
                                // When the illegal-packet phase is missing, subtest 2 is added as
                                // INCOMPLETE.
                                obj2Status.UpdateTestResult(TestResult.INCOMPLETE);
                                obj2Status.UpdateTestDesc("Illegal data packet was not found, verify & rerun", -1);
                                testobj.AddTest(obj2Status);
                            }
                        }
                        else
                        {
                            // The SRQ/Freq_sel selection is not 1, so the illegal-packet checks
                            // are not reached.
                            obj1Status.UpdateTestResult(TestResult.INCOMPLETE);
                            obj1Status.UpdateTestDesc("Preferred frequeency not set to 360 in SRQ/Freq_sel packet", -1);
                            testobj.AddTest(obj1Status);
                        }
                    }
                    else
                    {
                        // Negotiation phase found, but the SRQ/Freq_sel lookup inside it returned
                        // nothing.
                        obj1Status.UpdateTestResult(TestResult.INCOMPLETE);
                        obj1Status.UpdateTestDesc("SRQ/Freq_sel packet not found, verify & rerun", -1);
                        testobj.AddTest(obj1Status);
                    }
                }

                else
                {
                    // No negotiation phase with SRQ/Freq_sel exists in the capture.
                    obj1Status.UpdateTestResult(TestResult.INCOMPLETE);
                    obj1Status.UpdateTestDesc("Negotiation Phase sequence was not found, verify & rerun", -1);
                    testobj.AddTest(obj1Status);
                }


            }
            catch (Exception _ex)
            {
                // Exceptions are logged with the test id; subtests added before the throw remain
                // in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + _ex);
            }
            // Returned as false on every path.
            return bResult;
        }

        #endregion


    }
}
