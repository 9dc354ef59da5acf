/*
 * Runs and scores an MPP compliance case that checks ASK packet preambles across the
 * identification, negotiation and power-transfer phases of a session under power profile pt15c2.
 * ExecuteTestcase drives the tester and stores the captured messages, and ValidateTest later
 * grades the first stored set, so the two must run in that order on the same instance. Grading
 * confirms that the load reached its ramp end and passes each phase's packets to the tester
 * helper's preamble check. It then repeats the identification and negotiation checks for phases
 * found after the end-power-transfer phase. Finally it judges rectified voltage and power at a
 * stable operating point against fixed limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using TelroTra;

namespace QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements
{
    public class TD_1_9_3_MPP_PTX_PHY_ASK_PREAMBLE_SHORT : iTestCase
    {
        #region Properties
        /// <summary>
        /// Tester connection shared by execution and validation; it is obtained in the constructor.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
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
        /// Set by the caller before either stage; it supplies TestId and the result object.
        /// </summary>
        private TestCaseDetails testObj = null;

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
        /// Captured message sets; ExecuteTestcase appends one when the case is selected, and
        /// ValidateTest reads only index 0.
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
        #endregion

        #region Methods
        /// <summary>
        /// An empty capture list keeps ValidateTest from grading anything until ExecuteTestcase has
        /// run.
        /// </summary>
        public TD_1_9_3_MPP_PTX_PHY_ASK_PREAMBLE_SHORT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Returns false on every path; results appear only after ValidateTest has run.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retval = false;

            // The service is started and stopped around the run whether or not the case is
            // selected.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType CurCoilResp = CoilType.Default;

                // Configures profile pt15c2 with communication type 0 and a power-transfer-phase
                // default load, asserted at start, with no preset configuration, no forced
                // transmit power, the frequency generator enabled and a sync wait of -1.
                ObjComm.startTestCase_MPP(
                                            (ushort)PowerProfileId.pt15c2, 
                                            SetLoadType: CoilType.Default,
                                            SetLoadPhase : MPP_TestCase_Phase.PTphase,
                                             loadAssert : true, 
                                             PTPhase_Start : true, 
                                             ptPhase_ConfigType : null,
                                             ptphase_CommType : 0,
                                             ptPhase_ConfigVal : 0,
                                             _SetTxPower_nP : false,
                                             Afg_Freq_Enable : true,
                                             Wait_for_sync_sec : -1
                                            );

                // The pad is cleared before the initial load is placed; the prompts must run in
                // this order.
                ObjComm.Pol_UserInteractions(TestAction.RemoveAllDevice);
                
                ObjComm.Pol_UserInteractions(TestAction.ApplyInitialLoad, CurCoilResp, true, true);

                // Waits with the arguments 10 and 180, using the tester's current firmware message
                // count as the starting point and an empty status message.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Prepare data for validation
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CurCoilResp));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return retval;
        }

        /// <summary>
        /// Grades the first captured set, then resubmits the result object's current overall
        /// TestResult once its subresults are in; returns false on every path.
        /// </summary>
        public bool ValidateTest()
        {
            bool retval = false;

            if (this._qivalidation.Count > 0)
            {
                this.ValidateSubTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            return retval;
        }

        /// <summary>
        /// Builds numbered subresults from one message set, with the checks nested so that a
        /// missing phase stops every check beneath it. Without the first power-transfer phase only
        /// subresult 1 is added. Without the phase that ends in an end-power-transfer packet, none
        /// of the second-round preamble, stable-point, Vrect or Prect results are added. Exceptions
        /// are logged and swallowed, and subresults added before the failure are kept.
        /// </summary>
        public bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retval = false;

            try
            {
                // Eleven subresults are built up front; only the ones reached by the branches
                // below are added to testobj.
                QITestResult Result_TD_1_9_3_Is_not_selected = new QITestResult("TD_1_9_3 : Establish communication with BSUT", 1),
                    Result_TD_1_9_3_Vout_15V_5mA = new QITestResult("TD_1_9_3 : Verify power level 15W", 2),
                    Result_TD_1_9_3_Preamble_Length_ID_phase = new QITestResult("TD_1_9_3 : Verify ASK packet preamble length: ID phase", 3),
                    Result_TD_1_9_3_Preamble_Length_NEG_phase = new QITestResult("TD_1_9_3 : Verify ASK packet preamble length: NEG phase", 4),
                    Result_TD_1_9_3_Preamble_Length_PT_phase = new QITestResult("TD_1_9_3 : Verify ASK packet preamble length: PT phase", 5),
                    Result_TD_1_9_3_Fclk_506KHz = new QITestResult("TD_1_9_3 : Verify ASK packet preamble length: ID phase", 6),
                    Result_TD_1_9_3_Fclk_128KHz = new QITestResult("TD_1_9_3 : Verify ASK packet preamble length: NEG phase", 7),
                    Result_TD_1_9_3_Fclk_360KHz = new QITestResult("TD_1_9_3 : Verify ASK packet preamble length: PT phase", 8),
                    Result_TD_1_9_3_Power_level_stable_operating_point = new QITestResult("TD_1_9_3 : Verify power transfer reaches stable operating point", 9),
                    Result_TD_1_9_3_Vrect = new QITestResult("TD_1_9_3 : Verify Vrect", 5),
                    Result_TD_1_9_3_Prect = new QITestResult("TD_1_9_3 : Verify Prect", 6);


                // The power-transfer phase is searched from index 0 and expected to hold a
                // received-power packet; it gates every later check and supplies the messages
                // searched for the stable-point packet.
                QIPhaseControl PTPhaseControls = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerTransfer_P2, 0x00, ExpectedmsginPhase: MsgType.ReceivedPower_P1);
                if (PTPhaseControls != null)
                {
                    // Load assertion for 15000 in extended mode; its index bounds the ramp-end
                    // search below.
                    AssersionMsg Irect_assertion = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 15000, EloadMode.LoadMode_Extended);

                    if (Irect_assertion != null)
                    {
                        // The ramp end must come after the load assertion in message order.
                        AssersionMsg LoadAssertionChange = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > Irect_assertion.iMsgInd && x.msgType == (int)LoadModeState.LoadMode_RampEnd);
                        if (LoadAssertionChange != null)
                        {
                            Result_TD_1_9_3_Vout_15V_5mA.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Result_TD_1_9_3_Vout_15V_5mA, LoadAssertionChange, "Load current changed 1071mA at " +  StaticHelpers.FormatTime(Irect_assertion.dStartTime, Units.mSecs));                            
                        }
                        else
                        {
                            Result_TD_1_9_3_Vout_15V_5mA.UpdateTestResult(TestResult.Warning);
                            Result_TD_1_9_3_Vout_15V_5mA.UpdateTestDesc("Load ramp not complete to 1071mA", -1);
                        }   
                    }
                    else
                    {
                        Result_TD_1_9_3_Vout_15V_5mA.UpdateTestResult(TestResult.Warning);
                        Result_TD_1_9_3_Vout_15V_5mA.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun", -1);
                    }
                    // Subresult 2 is added exactly once whichever branch ran: PASS when a ramp end
                    // was found, otherwise Warning.
                    testobj.AddTest(Result_TD_1_9_3_Vout_15V_5mA);


                    // Each phase here is looked up from index 0; the ID and negotiation lookups
                    // accept any message type, while the power-transfer lookup expects an
                    // end-power-transfer packet, unlike the lookup at the top of this method,
                    // which expects a received-power packet.
                    QIPhaseControl ID_config_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.IdentificationConfiguration_P0, 0x00, ExpectedmsginPhase: MsgType.Unknown);
                    QIPhaseControl NEG_config_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerTransferNegotiation_P1, 0x00, ExpectedmsginPhase: MsgType.Unknown);
                    QIPhaseControl PT_config_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerTransfer_P2, 0x00, ExpectedmsginPhase: MsgType.End_Power_Transfer);

                    // A missing ID or negotiation phase gives only a Warning, and the remaining
                    // checks still run.
                    if (ID_config_phase != null)
                    {
                        // Verify_ASKPreambleLength is left to set this subresult; this method only
                        // adds it.
                        ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(ID_config_phase.qIMsgs, Result_TD_1_9_3_Preamble_Length_ID_phase);
                        testobj.AddTest(Result_TD_1_9_3_Preamble_Length_ID_phase);
                    }
                    else
                    {
                        Result_TD_1_9_3_Preamble_Length_ID_phase.UpdateTestResult(TestResult.Warning);
                        Result_TD_1_9_3_Preamble_Length_ID_phase.UpdateTestDesc("ID&Config packet sequence was not found, Verify setup and rerun", -1);
                        testobj.AddTest(Result_TD_1_9_3_Preamble_Length_ID_phase);                      
                    }

                    if (NEG_config_phase != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(NEG_config_phase.qIMsgs, Result_TD_1_9_3_Preamble_Length_NEG_phase);
                        testobj.AddTest(Result_TD_1_9_3_Preamble_Length_NEG_phase);
                    }
                    else
                    {
                        Result_TD_1_9_3_Preamble_Length_NEG_phase.UpdateTestResult(TestResult.Warning);
                        Result_TD_1_9_3_Preamble_Length_NEG_phase.UpdateTestDesc("128KHz Negotiation packet sequence was not found, Verify setup and rerun", -1);
                        testobj.AddTest(Result_TD_1_9_3_Preamble_Length_NEG_phase);
                    }

                    if (PT_config_phase != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(PT_config_phase.qIMsgs, Result_TD_1_9_3_Preamble_Length_PT_phase);
                        testobj.AddTest(Result_TD_1_9_3_Preamble_Length_PT_phase);

                        // The second-round ID and negotiation lookups start at the index of the
                        // end-power-transfer phase, so only phases from that point on are
                        // considered.
                        QIPhaseControl ID_config_phase_360KHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.IdentificationConfiguration_P0, PT_config_phase.index, ExpectedmsginPhase: MsgType.Unknown);
                        QIPhaseControl NEG_config_phase_360KHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerTransferNegotiation_P1, PT_config_phase.index, ExpectedmsginPhase: MsgType.Unknown);
                        // Uses the same arguments as the first power-transfer lookup, starting
                        // again at index 0.
                        QIPhaseControl PTPhaseControls_360KHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerTransfer_P2, 0x00, ExpectedmsginPhase: MsgType.ReceivedPower_P1);

                        if (ID_config_phase_360KHz != null)
                        {
                            // Second-round preamble results go into subresults 6 to 8 through the
                            // same helper.
                            ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(ID_config_phase_360KHz.qIMsgs, Result_TD_1_9_3_Fclk_506KHz);
                            testobj.AddTest(Result_TD_1_9_3_Fclk_506KHz);
                        }
                        else
                        {
                            Result_TD_1_9_3_Fclk_506KHz.UpdateTestResult(TestResult.Warning);
                            Result_TD_1_9_3_Fclk_506KHz.UpdateTestDesc("ID&Config packet sequence was not found, Verify setup and rerun", -1);
                            testobj.AddTest(Result_TD_1_9_3_Fclk_506KHz);
                        }

                        if (NEG_config_phase_360KHz != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(NEG_config_phase_360KHz.qIMsgs, Result_TD_1_9_3_Fclk_128KHz);
                            testobj.AddTest(Result_TD_1_9_3_Fclk_128KHz);
                        }
                        else
                        {
                            Result_TD_1_9_3_Fclk_128KHz.UpdateTestResult(TestResult.Warning);
                            Result_TD_1_9_3_Fclk_128KHz.UpdateTestDesc("360KHz Neg phase packet sequence was not found, Verify setup and rerun", -1);
                            testobj.AddTest(Result_TD_1_9_3_Fclk_128KHz);
                        }

                        if (PTPhaseControls_360KHz != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(PTPhaseControls_360KHz.qIMsgs, Result_TD_1_9_3_Fclk_360KHz);
                            testobj.AddTest(Result_TD_1_9_3_Fclk_360KHz);

                            // Takes the first ramp-end assertion anywhere in the list, without the
                            // ordering against the load assertion that the earlier search applied.
                            AssersionMsg LoadAssertionChange = QIPktData.FWassersionMsgs.Find(x => x.msgType == (int)LoadModeState.LoadMode_RampEnd);
                            if (LoadAssertionChange != null)
                            {
                                // The start marker must follow that ramp end in message order.
                                AssersionMsg PtStart = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > LoadAssertionChange.iMsgInd && x.msgType == (int)QIPhaseType.XCE_BEGIN);

                                if (PtStart != null)
                                {
                                    // Searches the messages of the power-transfer phase found at
                                    // the top of this method, not those of the second-round
                                    // lookup.
                                    QIMsg XCEOfPT = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(PTPhaseControls.qIMsgs, PtStart);

                                    if (XCEOfPT != null)
                                    {
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Result_TD_1_9_3_Power_level_stable_operating_point, XCEOfPT, "Power level stable operating point found at " + StaticHelpers.FormatTime(XCEOfPT.dStartTime, Units.mSecs));
                                        Result_TD_1_9_3_Power_level_stable_operating_point.UpdateTestResult(TestResult.PASS);
                                        testobj.AddTest(Result_TD_1_9_3_Power_level_stable_operating_point);


                                        double VoldAvg = 0, IoldAvg = 0, Iold = 0, Vadv = 0, PowerTransferDurationToCheck = 0;
                                        // Fills the averaged figures for the packet's start time:
                                        // VoldAvg is judged as Vrect, Iold as power in watts, and
                                        // Vadv to Vadv plus PowerTransferDurationToCheck is the
                                        // mapped time span.
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XCEOfPT.dStartTime, out VoldAvg, out IoldAvg, out Iold, out Vadv, out PowerTransferDurationToCheck);                                           
                                        
                                        // The limit is inclusive, so 13.7 passes and 13.69 fails.
                                        Result_TD_1_9_3_Vrect.UpdateTestResult(VoldAvg >= 13.7 ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Result_TD_1_9_3_Vrect, XCEOfPT.GlobalPktIndex, Vadv, Vadv + PowerTransferDurationToCheck, "Measured Vrect is " + VoldAvg.ToString("##.###") + "V, Limit [Vrect ≥ 13.7V]");
                                        testobj.AddTest(Result_TD_1_9_3_Vrect);

                                        // The limit is inclusive, so 14.6 W passes and 14.59 W
                                        // fails.
                                        Result_TD_1_9_3_Prect.UpdateTestResult(Iold >= 14.6 ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Result_TD_1_9_3_Prect, XCEOfPT.GlobalPktIndex, Vadv, Vadv + PowerTransferDurationToCheck, "Measured Prect is " + StaticHelpers.FormatPower(Iold, Units.WATT) + ", Limit [Prect ≥ 14.6W]");                                            
                                        testobj.AddTest(Result_TD_1_9_3_Prect);
                                    }
                                    else
                                    {
                                        // A missing stable-point packet or start marker is a FAIL,
                                        // while a missing ramp end below is only a Warning.
                                        Result_TD_1_9_3_Power_level_stable_operating_point.UpdateTestResult(TestResult.FAIL);
                                        Result_TD_1_9_3_Power_level_stable_operating_point.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun", -1);
                                        testobj.AddTest(Result_TD_1_9_3_Power_level_stable_operating_point);
                                    }
                                }
                                else
                                {
                                    Result_TD_1_9_3_Power_level_stable_operating_point.UpdateTestResult(TestResult.FAIL);
                                    Result_TD_1_9_3_Power_level_stable_operating_point.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun", -1);
                                    testobj.AddTest(Result_TD_1_9_3_Power_level_stable_operating_point);
                                }
                            }
                            else
                            {
                                Result_TD_1_9_3_Power_level_stable_operating_point.UpdateTestResult(TestResult.Warning);
                                Result_TD_1_9_3_Power_level_stable_operating_point.UpdateTestDesc("1071mA configuration was failed, Verify setup and rerun", -1);
                                testobj.AddTest(Result_TD_1_9_3_Power_level_stable_operating_point);
                            }
                        }
                        else
                        {
                            // Without the second-round power-transfer phase the stable-point,
                            // Vrect and Prect results are not added.
                            Result_TD_1_9_3_Fclk_360KHz.UpdateTestResult(TestResult.Warning);
                            Result_TD_1_9_3_Fclk_360KHz.UpdateTestDesc("360KHz PTPhase packet sequence was not found, Verify setup and rerun", -1);
                            testobj.AddTest(Result_TD_1_9_3_Fclk_360KHz);
                        }
                    }
                    else
                    {
                        Result_TD_1_9_3_Preamble_Length_PT_phase.UpdateTestResult(TestResult.Warning);
                        Result_TD_1_9_3_Preamble_Length_PT_phase.UpdateTestDesc("128KHz PTphase packet sequence was not found, Verify setup and rerun", -1);
                        testobj.AddTest(Result_TD_1_9_3_Preamble_Length_PT_phase);
                    }
                }
                else
                {
                    // Without a power-transfer phase only subresult 1 is added, as a Warning.
                    Result_TD_1_9_3_Is_not_selected.UpdateTestResult(TestResult.Warning);
                    Result_TD_1_9_3_Is_not_selected.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun", -1);
                    testobj.AddTest(Result_TD_1_9_3_Is_not_selected);
                }

            }
            catch (Exception ex)
            {
                // An error from any helper ends grading here; the trace is logged with the test
                // id, and subresults already added remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return retval;
        }
        #endregion
    }
}
