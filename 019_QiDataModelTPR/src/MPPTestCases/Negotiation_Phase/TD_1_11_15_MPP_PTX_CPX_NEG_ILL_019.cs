/*
 * Runs one MPP negotiation-phase test case on a transmitter and then grades the captured traffic.
 * ExecuteTestcase starts the service and passes a two-byte parameter list with the POWER_STD_30W
 * load to startTestCase_MPP. It then asks the operator to remove and reapply the load, waits for
 * messages and stores one QIvalidationhelper snapshot. ValidateTest later gives the first stored
 * snapshot to ValidateSubtest, which walks a chain of lookups: negotiation phase, SRQ/Freq_sel
 * packet, illegal data packet, the shutdown after it, absence of a renegotiation phase, and a
 * Re_Ping after the shutdown. ExecuteTestcase must run on the same instance first, or validation
 * reports INCOMPLETE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// Both ExecuteTestcase and ValidateTest read testCase.TestId and testCase.TestResultObject, so
    /// the caller must set testCase before calling either.
    /// </summary>
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_019 : iTestCase
    {
        #region private variables
        /// <summary>
        /// Tester communication object used for service start and stop, operator prompts, message
        /// capture and the obj_MPPhelper lookups.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase; holds the test id and the aggregate TestResultObject that
        /// subtests are added to.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message snapshots; each selected run of ExecuteTestcase appends one.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region constructor
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_019()
        {
            // The tester object comes from QI_TesterCommCfg's factory method, and the ObjComm
            // setter can replace it afterwards.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starting with an empty list lets ValidateTest treat a count of zero as nothing
            // captured.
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
            // The service is started for this test id first, and it is stopped at the end of the
            // method whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // An unselected case captures nothing, so a later ValidateTest finds the list empty
            // and reports INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType LOADInitail = CoilType.POWER_STD_30W;
                // Two parameter bytes are handed unchanged to startTestCase_MPP; the _020 and _021
                // classes use a different first byte here.
                List<byte> lstParam = new List<byte>();
                lstParam.Add(72);
                lstParam.Add(0);
                ObjComm.startTestCase_MPP(QI_FWCommands.CMDSET_9_DEMO, LOADInitail, MPP_TestCase_Phase.Negotiation_Phase, true, true, lstParam, 1, 0, false);
                // The load is removed before it is applied, so the operator's placement comes
                // after the test case has been started.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Load, CoilType.Noload, true, true);
                //Apply load to Tx
                ObjComm.Pol_UserInteractions(TestAction.Apply_Load, LOADInitail, true, true);
                // Waits on the tester for messages, counted from the current iFWmsupdateCount,
                // before the snapshot is taken.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The snapshot bundles the captured messages and phases with the load used, for
                // ValidateSubtest to search.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, LOADInitail));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            // This flag is false on every path; the outcome travels through
            // testCase.TestResultObject, which ValidateTest fills.
            return bReturn;
        }
        /// <summary>
        /// Validate test case result
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bResult = false;
            // Only the first snapshot is graded, even if ExecuteTestcase ran more than once on
            // this instance.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after ValidateSubtest has added its subtests and passes the aggregate's
                // current result back into UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list means ExecuteTestcase captured nothing, for example because the
                // case was not selected.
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
            // The verdict is recorded by adding subtests to testobj, and the returned flag stays
            // false. Each nested lookup below that comes back empty adds one INCOMPLETE subtest
            // and stops, so the subtests in the report show how far the capture got.
            bool bResult = false;
            
            try
            {
                // All four subtests are built up front, but only those whose step is reached are
                // added; obj1Status is added only when an early lookup fails.
                QITestResult obj1Status = new QITestResult("TD_1_11_15 : Verify PRx Requesting 360khz in SRQ/Freq sel", 1);
                /// Verify PTx entering negotiation phase

                QITestResult obj2Status = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 2);
                QITestResult obj3Pholdoff = new QITestResult("TD_1_11_15 : Verify illegal packet", 3);
                QITestResult obj4Pholdoff = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 4);
                // Finds the negotiation phase that holds an SRQ/Freq_sel message; null means the
                // capture never showed that request.
                QIPhaseControl NegoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ExpectedmsginPhase: MsgType.SRQFreq_sel_mppRD1_3);


                if (NegoPhase != null)
                {
                    // Takes the last matching SRQ/Freq_sel message of that phase, so when several
                    // were sent the latest one is checked.
                    QIMsg srqFreqSel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegoPhase.qIMsgs, MsgType.SRQFreq_sel_mppRD1_3, MsgDecodedEnum.MSG_SRQFREQ240_DR2B, 240);
                    
                    if (srqFreqSel != null)
                    {
                        QIMsgElement FREQ_SEL = srqFreqSel.iMsgElements.GetMsgElement(MsgDecodedEnum.MSG_SRQFREQ360_FREQ_SEL);
                        // A FREQ_SEL value other than 1 is reported as the preferred frequency not
                        // being set to 360 in the packet.
                        if (FREQ_SEL.ParamValue==1)
                        {
                            // A second phase lookup, this time for the negotiation phase that
                            // holds the illegal data packet.
                            QIPhaseControl negotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ExpectedmsginPhase: MsgType.Illegal_Data_Pkt_d72_all_0_mppRD1_3);

                            if (negotiationPhase != null)
                            {
                                /// TD_1_11_15 Verify PTx entering Negotiation Phase - Pass
                             
                                obj2Status.UpdateTestResult(TestResult.PASS);
                                // Reached only when both negotiation lookups succeed; of the three
                                // classes, only this one adds obj2Status with a PASS.
                                obj2Status.UpdateTestDesc("Tester entered Negotiation Phase", -1);
                                testobj.AddTest(obj2Status);

                                /// Verify illegal packet 
                                QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(negotiationPhase, MsgType.Illegal_Data_Pkt_d72_all_0_mppRD1_3, 1);
                                // Finding the phase is enough to pass this subtest; the packet
                                // taken from the phase supplies the start time and mapping shown.
                                obj3Pholdoff.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(obj3Pholdoff, Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime));
                                testobj.AddTest(obj3Pholdoff);

                                /// verify timing of voltage drop from Illegal to shutdown packet
                                QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.Shutdown_0xfe2_mppRD1_3);
                                // The shutdown is the first message in list order whose index is
                                // past the illegal packet's; null means no detach was captured
                                // after it.
                                if (MsgShutdown != null)
                                {
                                   
                                    // Gap from the end of the illegal packet to the start of the
                                    // shutdown, in seconds; a stop at 2.100 and a shutdown start
                                    // at 2.118 give 0.018.
                                    double TimetoDetach = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;
                                  
                                    // Timing is graded only when no renegotiation phase with a
                                    // Reping message exists; otherwise the subtest is INCOMPLETE,
                                    // but the measured gap is still mapped.
                                    QIPhaseControl renegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Renegotiation_phase, ExpectedmsginPhase: MsgType.Reping_0xff19_mppRD1_3);

                                    if (renegPhase == null)
                                    {

                                        if (MsgShutdown.msgType == MsgType.Shutdown_0xfe2_mppRD1_3)
                                        {
                                            // Looks for a Re_Ping packet anywhere after the
                                            // shutdown in list order, not only directly after it.
                                            QIMsg RepingAfterDetach = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.Re_Ping_Pkt_d26_mppRD1_3);
                                            // The window excludes zero and includes 0.028 s. A gap
                                            // of 0.018 with a Re_Ping passes, and 0.018 without
                                            // one fails with its own description. Gaps of 0.000 or
                                            // 0.030 fall to the bare FAIL below.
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

                                            // Maps the subtest to the illegal packet's global
                                            // index and to the interval from its stop to the
                                            // shutdown start, whatever the verdict.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(obj4Pholdoff, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(TimetoDetach, Units.SECONDS));
                                        }
                                        else
                                        {
                                            obj4Pholdoff.UpdateTestResult(TestResult.FAIL);
                                            obj4Pholdoff.UpdateTestDesc("BSUT failed to remove Power Signal", -1);
                                        }
                                        testobj.AddTest(obj4Pholdoff);
                                    }
                                    else
                                    {
                                        // A renegotiation phase was found, so the timing is left
                                        // ungraded and the subtest is INCOMPLETE.
                                        obj4Pholdoff.UpdateTestResult(TestResult.INCOMPLETE);
                                        obj4Pholdoff.UpdateTestDesc("Shutdown message not observed immediate after illegal packet", -1);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(obj4Pholdoff, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(TimetoDetach, Units.SECONDS));
                                        testobj.AddTest(obj4Pholdoff);
                                    }
                                }
                                else
                                {
                                    // Without a shutdown after the illegal packet there is nothing
                                    // to time.
                                    obj4Pholdoff.UpdateTestResult(TestResult.INCOMPLETE);
                                    obj4Pholdoff.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun", -1);
                                    testobj.AddTest(obj4Pholdoff);
                                }
                            }
                            else
                            {
                                // A missing illegal-packet phase is reported on subtest 2, the
                                // phase-entry subtest, not on the illegal-packet subtest.
                                obj2Status.UpdateTestResult(TestResult.INCOMPLETE);
                                obj2Status.UpdateTestDesc("Illegal data packet was not found, verify & rerun", -1);
                                testobj.AddTest(obj2Status);
                            }
                        }
                        else
                        {
                            // The packet exists but carries the wrong frequency selection, so the
                            // remaining checks are skipped.
                            obj1Status.UpdateTestResult(TestResult.INCOMPLETE);
                            obj1Status.UpdateTestDesc("Preferred frequeency not set to 360 in SRQ/Freq_sel packet", -1);
                            testobj.AddTest(obj1Status);
                        }
                    }
                    else
                    {
                        // A negotiation phase was found, but no SRQ/Freq_sel message matched in
                        // it.
                        obj1Status.UpdateTestResult(TestResult.INCOMPLETE);
                        obj1Status.UpdateTestDesc("SRQ/Freq_sel packet not found, verify & rerun", -1);
                        testobj.AddTest(obj1Status);
                    }
                }

                else
                {
                    // No negotiation phase with an SRQ/Freq_sel message was captured, so nothing
                    // further is checked.
                    obj1Status.UpdateTestResult(TestResult.INCOMPLETE);
                    obj1Status.UpdateTestDesc("Negotiation Phase sequence was not found, verify & rerun", -1);
                    testobj.AddTest(obj1Status);
                }


            }
            catch (Exception _ex)
            {
                // Any exception is logged with the test id and ends validation; subtests already
                // added to testobj stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + _ex);
            }
            // Always false; callers read the outcome from testobj.
            return bResult;
        }

        #endregion


    }
}
