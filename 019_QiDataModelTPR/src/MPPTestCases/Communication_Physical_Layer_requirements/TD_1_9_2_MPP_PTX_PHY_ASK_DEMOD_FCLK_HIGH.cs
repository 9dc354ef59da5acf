/*
 * Runs and scores one MPP compliance case for a power transmitter. ExecuteTestcase drives the
 * tester through a power-transfer session under profile pt12c and stores the captured messages,
 * and ValidateTest later grades them. Both stages share the tester object fetched in the
 * constructor and the list of captured message sets, so ExecuteTestcase must run before
 * ValidateTest or validation does nothing. Grading looks for a load ramp-end assertion after a
 * load assertion, a decoded packet carrying the clock setting, and a stable power-transfer point.
 * It then judges the averaged rectified voltage and power measured at that point against fixed
 * limits, adding each check to the case's result object as a numbered subresult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements
{
    public class TD_1_9_2_MPP_PTX_PHY_ASK_DEMOD_FCLK_HIGH : iTestCase
    {
        #region Properties
        /// <summary>
        /// Tester connection used by both execution and validation; it is set in the constructor
        /// and can be replaced through ObjComm.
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
        /// Backing field for testCase; it must be assigned before ExecuteTestcase or ValidateTest,
        /// since both read TestId and TestResultObject from it.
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
        /// Message sets captured by ExecuteTestcase, one for each run of the selected branch;
        /// ValidateTest reads only the first entry.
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
        /// Starting with an empty capture list means ValidateTest sees a count of zero and skips
        /// grading until ExecuteTestcase has added data.
        /// </summary>
        public TD_1_9_2_MPP_PTX_PHY_ASK_DEMOD_FCLK_HIGH()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Runs the session on the tester and records its messages; the return value is false on
        /// every path, so outcomes come only from the result object filled in by ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retval = false;

            // Service start here and Stop_Service below bracket the run even when the case is not
            // selected, in which case nothing is captured.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType CurCoilResp = CoilType.Default;
                // Configures the tester for power profile pt12c and a power-transfer-phase default
                // load, asserted at start, with communication type 1, no preset configuration, no
                // forced transmit power, the frequency generator enabled and a sync wait of -1.
                ObjComm.startTestCase_MPP(
                                            (ushort)PowerProfileId.pt12c,
                                            SetLoadType: CoilType.Default, 
                                            SetLoadPhase: MPP_TestCase_Phase.PTphase,
                                            loadAssert: true,
                                            PTPhase_Start: true,
                                            ptPhase_ConfigType: null,
                                            ptphase_CommType: 1,
                                            ptPhase_ConfigVal: 0,
                                            _SetTxPower_nP: false,
                                            Afg_Freq_Enable: true,
                                            Wait_for_sync_sec: -1
                                            );

                // The prompts run in this order so that the pad is cleared before the initial load
                // is placed.
                ObjComm.Pol_UserInteractions(TestAction.RemoveAllDevice);

                ObjComm.Pol_UserInteractions(TestAction.ApplyInitialLoad, CurCoilResp, true, true);

                // Waits for messages with the arguments 10 and 180, using the tester's current
                // firmware message count as the baseline and an empty status message.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Stores a snapshot of the updated messages with no compliance subtest and the
                // default coil type; ValidateSubtest later searches this snapshot.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CurCoilResp));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return retval;
        }

        /// <summary>
        /// Grades only the first captured message set, then passes the result object's current
        /// overall TestResult back through UpdateTestResult once the subresults are in; returns
        /// false on every path.
        /// </summary>
        public bool ValidateTest()
        {
            bool retval = false;

            if (this._qivalidation.Count > 0)
            {
                this.ValidateSubtest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            return retval;
        }

        /// <summary>
        /// Builds numbered subresults from one captured message set and adds them to testobj.
        /// Nothing beyond subresult 1 is graded unless a power-transfer phase is found, and later
        /// checks depend on earlier finds, so a missing ramp end or start marker leaves Vrect and
        /// Prect unreported. Exceptions are logged and swallowed, and subresults already added are
        /// kept.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {

            bool retval = false;

            try
            {
                // Six subresults with ids 1 to 6 are created up front; only the ones reached by
                // the branches below are added to testobj.
                QITestResult Result_TD_1_9_2_Is_not_selected = new QITestResult("TD_1_9_2 : Establish communication with BSUT", 1),
                    Result_TD_1_9_2_Vout_15V_5mA = new QITestResult("TD_1_9_2 : Verify power level 15W", 2), 
                    Result_TD_1_9_2_Verify_Fclk_set_to_2p1KHz = new QITestResult("TD_1_9_2 : Verify ASK modulation clock rate Fclk of 2.1KHz", 3),
                    Result_TD_1_9_2_Power_level_stable_operating_point = new QITestResult("TD_1_9_2 : Verify power transfer reaches stable operating point", 4),
                    Result_TD_1_9_2_Vrect = new QITestResult("TD_1_9_2 : Verify Vrect", 5),
                    Result_TD_1_9_2_Prect = new QITestResult("TD_1_9_2 : Verify Prect", 6);

                // Looks up, from index 0, the power-transfer phase expected to contain a
                // received-power packet; its messages are searched again later for the
                // stable-point packet.
                QIPhaseControl PTPhaseControls = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerTransfer_P2, 0x00, ExpectedmsginPhase: MsgType.ReceivedPower_P1);
                if (PTPhaseControls != null)
                {
                    // Finds the load assertion for the value 15000 in extended load mode; its
                    // message index is the lower bound for the ramp-end search.
                    AssersionMsg Irect = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 15000, EloadMode.LoadMode_Extended);
                    // Declared outside the branch because the stable-point check below also starts
                    // from this ramp end; it stays null when no load assertion was found.
                    AssersionMsg laodRampEnd = null;

                    if (Irect != null)
                    {
                        // Takes the first ramp-end assertion whose message index is strictly
                        // greater than the load assertion's, so an earlier ramp end is ignored.
                        laodRampEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == (int)LoadModeState.LoadMode_RampEnd && x.iMsgInd > Irect.iMsgInd);
                        if (laodRampEnd != null)
                        {
                            Result_TD_1_9_2_Vout_15V_5mA.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Result_TD_1_9_2_Vout_15V_5mA, laodRampEnd.GlobalPktIndex, laodRampEnd.dStartTime, laodRampEnd.dStopTime, "Load current changed 1071mA at " + StaticHelpers.FormatTime(laodRampEnd.dStartTime, Units.mSecs));
                            testobj.AddTest(Result_TD_1_9_2_Vout_15V_5mA);
                        }
                        else
                        {
                            // A missing ramp end and a missing load assertion both give a Warning
                            // with the same description, not a FAIL.
                            Result_TD_1_9_2_Vout_15V_5mA.UpdateTestResult(TestResult.Warning);
                            Result_TD_1_9_2_Vout_15V_5mA.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun", -1);
                            testobj.AddTest(Result_TD_1_9_2_Vout_15V_5mA);
                        }
                    }
                    else
                    {
                        Result_TD_1_9_2_Vout_15V_5mA.UpdateTestResult(TestResult.Warning);
                        Result_TD_1_9_2_Vout_15V_5mA.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun", -1);
                        testobj.AddTest(Result_TD_1_9_2_Vout_15V_5mA);
                    }

                    // Keeps only messages in the transmitter packet-data category and casts them
                    // to AssersionMsg; when none exist the clock check is only a Warning.
                    List<AssersionMsg> packetdetails = QIPktData.allmgs.FindAll(x => x.msgCategory == MsgCategory.PTX_PacketData).Cast<AssersionMsg>().ToList();
                    if (packetdetails.Count > 0)
                    {
                        // Only the first decoded message of this type is used; later ones are not
                        // checked.
                        AssersionMsg modclk = packetdetails.Find(x => (int)x.msgType == (int)MsgType.PTX_DecodedMsg6);
                        if (modclk != null)
                        {
                            // Only the field value 2 counts as a pass; any other value is a FAIL,
                            // while a missing message gives only a Warning.
                            if (modclk.MPP_FCLR == 2)
                            {
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Result_TD_1_9_2_Verify_Fclk_set_to_2p1KHz, modclk, "Configured Fclk to 2.1 KHz");
                                Result_TD_1_9_2_Verify_Fclk_set_to_2p1KHz.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                Result_TD_1_9_2_Verify_Fclk_set_to_2p1KHz.UpdateTestDesc("Fclk 2.1 KHz configuration was not found", -1);
                                Result_TD_1_9_2_Verify_Fclk_set_to_2p1KHz.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            Result_TD_1_9_2_Verify_Fclk_set_to_2p1KHz.UpdateTestDesc("Tester unable to measure Fclk", -1);
                            Result_TD_1_9_2_Verify_Fclk_set_to_2p1KHz.UpdateTestResult(TestResult.Warning);
                        }
                    }
                    else
                    {
                        Result_TD_1_9_2_Verify_Fclk_set_to_2p1KHz.UpdateTestDesc("Tester unable to measure Fclk", -1);
                        Result_TD_1_9_2_Verify_Fclk_set_to_2p1KHz.UpdateTestResult(TestResult.Warning);
                    }
                    testobj.AddTest(Result_TD_1_9_2_Verify_Fclk_set_to_2p1KHz);

                    if (PTPhaseControls != null)
                    {
                        // Without a ramp end the stable-point check is a Warning, and Vrect and
                        // Prect are not added.
                        if (laodRampEnd != null)
                        {
                            // The first transfer start marker after the ramp end anchors the
                            // search for the stable operating point.
                            AssersionMsg PtStart = QIPktData.FWassersionMsgs.Find(x => x.msgType == (int)QIPhaseType.XCE_BEGIN && x.iMsgInd > laodRampEnd.iMsgInd);
                            if (PtStart != null)
                            {
                                // Searches the power-transfer phase's messages for the packet
                                // before that marker; if none is found the result is a FAIL rather
                                // than a Warning.
                                QIMsg XCEOfPT = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(PTPhaseControls.qIMsgs, PtStart);
                                if (XCEOfPT != null)
                                {
                                    Result_TD_1_9_2_Power_level_stable_operating_point.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Result_TD_1_9_2_Power_level_stable_operating_point, XCEOfPT.GlobalPktIndex, XCEOfPT.dStartTime, XCEOfPT.dStopTime, "Power level stable operating point found at " + StaticHelpers.FormatTime(XCEOfPT.dStartTime, Units.mSecs));
                                    testobj.AddTest(Result_TD_1_9_2_Power_level_stable_operating_point);

                                    double VoldAvg = 0, IoldAvg = 0, Iold = 0, Vadv = 0, PowerTransferDurationToCheck = 0;
                                    // Fills the five out values for the packet's start time:
                                    // VoldAvg is judged as Vrect, Iold is judged as power, and
                                    // Vadv with PowerTransferDurationToCheck bounds the mapped
                                    // time span.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XCEOfPT.dStartTime, out VoldAvg, out IoldAvg, out Iold, out Vadv, out PowerTransferDurationToCheck);
                                    // The limit is inclusive, so an average of 13.7 passes and
                                    // 13.69 fails.
                                    Result_TD_1_9_2_Vrect.UpdateTestResult(VoldAvg >= 13.7 ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Result_TD_1_9_2_Vrect, 
                                                                                                XCEOfPT.GlobalPktIndex, 
                                                                                                Vadv, Vadv + PowerTransferDurationToCheck,
                                                                                                "Measured Vrect is " + VoldAvg.ToString("##.###") +"V, Limit[>=13.7V]");
                                    testobj.AddTest(Result_TD_1_9_2_Vrect);

                                    // Iold is reported in watts and compared inclusively, so 14.6
                                    // passes and 14.59 fails.
                                    Result_TD_1_9_2_Prect.UpdateTestResult(Iold >= 14.6 ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Result_TD_1_9_2_Prect, 
                                                                                                XCEOfPT.GlobalPktIndex,
                                                                                                Vadv, Vadv + PowerTransferDurationToCheck,
                                                                                                "Measured Prect is" + StaticHelpers.FormatPower(Iold, Units.WATT) + ", Limit[>=14.6W]");                                    
                                    testobj.AddTest(Result_TD_1_9_2_Prect);
                                }
                                else
                                {
                                    Result_TD_1_9_2_Power_level_stable_operating_point.UpdateTestResult(TestResult.FAIL);
                                    Result_TD_1_9_2_Power_level_stable_operating_point.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun", -1);
                                    testobj.AddTest(Result_TD_1_9_2_Power_level_stable_operating_point);
                                }
                            }
                            else
                            {
                                Result_TD_1_9_2_Power_level_stable_operating_point.UpdateTestResult(TestResult.FAIL);
                                Result_TD_1_9_2_Power_level_stable_operating_point.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun", -1);
                                testobj.AddTest(Result_TD_1_9_2_Power_level_stable_operating_point);
                            }
                        }
                        else
                        {
                            Result_TD_1_9_2_Power_level_stable_operating_point.UpdateTestResult(TestResult.Warning);
                            Result_TD_1_9_2_Power_level_stable_operating_point.UpdateTestDesc("Load ramp was not complete, Verify setup and rerun", -1);
                            testobj.AddTest(Result_TD_1_9_2_Power_level_stable_operating_point);
                        }
                    }
                    else
                    {
                        Result_TD_1_9_2_Power_level_stable_operating_point.UpdateTestResult(TestResult.Warning);
                        Result_TD_1_9_2_Power_level_stable_operating_point.UpdateTestDesc("360KHz PTPhase packet sequence was not found, Verify setup and rerun", -1);
                        testobj.AddTest(Result_TD_1_9_2_Power_level_stable_operating_point);
                    }
                }
                else
                {
                    // Without a power-transfer phase only subresult 1 is added, as a Warning, and
                    // no other check runs.
                    Result_TD_1_9_2_Is_not_selected.UpdateTestResult(TestResult.Warning);
                    Result_TD_1_9_2_Is_not_selected.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun", -1);
                    testobj.AddTest(Result_TD_1_9_2_Is_not_selected);
                }
            }
            catch (Exception ex)
            {
                // An error from any helper ends grading here; the trace is written to the debug
                // log with the test id, and subresults added so far remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return retval;
        }

        #endregion
    }
}
