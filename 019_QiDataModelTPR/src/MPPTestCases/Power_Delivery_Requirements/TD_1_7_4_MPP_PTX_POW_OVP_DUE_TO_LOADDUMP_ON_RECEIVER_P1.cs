/*
 * Checks how the transmitter limits Vrect after the receiver load drops, at the position found by
 * the sweep test. ExecuteTestcase refuses to run until QIHelper.MaximumGainPosition has been set,
 * asks the operator to place the product there, then captures messages on the Nexus coil.
 * ValidateSubtest follows a fixed chain: MPP detection phase, a power-transfer phase tied to an
 * assertion, the 584 mA load, a stable packet, regulation near 12 V, the 80 mA switch, and finally
 * the voltage on extended packets near that switch. The first missing link records that step's
 * subtest as a Warning and stops the chain.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    /// <summary>
    /// Load-dump test: needs the position from the sweep test, drives a 584 mA load then an 80 mA
    /// step, and checks that the maximum Vrect figure reported by measureMinAndMaxVoltageLimit stays
    /// below 20.4 V.
    /// </summary>
    public class TD_1_7_4_MPP_PTX_POW_OVP_DUE_TO_LOADDUMP_ON_RECEIVER_P1 : iTestCase
    {
        #region "Public"
        #region Properities

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// The shared tester object, filled by the constructor. All capture and mapping helpers are
        /// reached through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Holds one capture per selected run. Validation reads only element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #region constructors
        public TD_1_7_4_MPP_PTX_POW_OVP_DUE_TO_LOADDUMP_ON_RECEIVER_P1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Methods

        public bool ExecuteTestcase()
        {
            bool BRetStatus = false;
            ComplianceTestEnum eTest = testCase.TestCaseEnum;
            // -1 is the value the sweep validation resets to. It is replaced only when a positive
            // peak was found. The field is static on QIHelper, so the value outlives individual
            // test instances.
            if (QIHelper.MaximumGainPosition != -1)
            {
                // The dialog offers only an OK button, and its result is not checked. The run
                // continues once the call returns.
                DialogResult enMessage = FWAppObj.FWHost.ShowMessage("Place the power transmitter product on TPR in the maximum gain position Zmax_gain " + QIHelper.MaximumGainPosition.ToString() + " mm derived from MPP.PTX.POW.MAX_GAIN_SWEEP test.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                // The service is opened only after the position check, so the refusal branch never
                // starts or stops it.
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType prime_coil = CoilType.Nexus;
                    // Unlike the sweep, this passes the subtest ID derived from the test enum.
                    ObjComm.startTestCase_MPP(7, prime_coil, MPP_TestCase_Phase.Normal, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0, false, true, -1);
                    // The common test coil is stopped before the prime coil starts, in the same
                    // order as the sweep.
                    ObjComm.Pol_UserInteractions(TestAction.STOP_DP_S, CoilType.CommonTestCoil, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.START_DP_S, prime_coil, true, true, false);
                    // Waits for valid messages and stores them with the prime coil. This is the
                    // capture that ValidateTest later hands to ValidateSubtest.
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, prime_coil));
                }
                ObjComm.Stop_Service(testCase.TestId);
                return BRetStatus;
            }
            else
            {
                // Returns without a capture, so a later ValidateTest finds the list empty and
                // reports a Warning.
                FWAppObj.FWHost.ShowMessage("Please run MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE before MPP_PTX_POW_OVP_DUE_TO_LOADDUMP_ON_RECEIVER_P1.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                return false;
            }
        }

        public bool ValidateTest()
        {
            bool BRetStatus = false;
            // The list is empty when the position was missing, the test was unselected, or it was
            // never executed.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return BRetStatus;
        }

        /// <summary>
        /// Each subtest is added to testobj only when its step is reached. A Warning at one step
        /// means the later subtests never appear. _qiTest_1 is added only on a failure path.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool BRetStatus = false;

            #region declarations

            QITestResult _qiTest_1 = new QITestResult("TD_1_7_4 : Verify power transfer phase", 1);
            QITestResult _qiTest_2 = new QITestResult("TD_1_7_4 : Verify initial load current", 2);
            QITestResult _qiTest_3 = new QITestResult("TD_1_7_4 : Verify control stability", 3);
            QITestResult _qiTest_4 = new QITestResult("TD_1_7_4 : Verify load current switching to 80mA", 4);
            QITestResult _qiTest_5 = new QITestResult("TD_1_7_4 : Verify and measure Vrect_max after change in load current", 4);

            string formatted_1 = "##.##0";

            #endregion

            try
            {
               // The negotiation anchor. Both assertion searches below start after the first
               // message of this phase.
               QIPhaseControl _NegMppPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Detection, 0, 0, MsgType.ASSERTION, 0);
                if (_NegMppPhase != null)
                {
                    // Find returns the first match in list order that lies after the phase start.
                    AssersionMsg _Power_Trans = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > _NegMppPhase.qIMsgs.First().iMsgInd && (int)x.msgType == (int)MsgType.XCE_VIDEAL_NOT_MET);
                    AssersionMsg _RS485ON_Assersion = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > _NegMppPhase.qIMsgs.First().iMsgInd && (int)x.msgType == (int)MsgType.STR8095_RS485_ON);

                    QIPhaseControl _RectParameterPhase = null;
                    // The load current in mA that the first assertion must match, and the voltage
                    // target used for the regulation limits.
                    double _RectLoadCurrent = 584;
                    double _XceVTarget = 12;

                    // Prefers a power-transfer phase anchored on the Vrect-ideal-not-met
                    // assertion. If that yields nothing, it falls back to the RS485-on assertion.
                    if (_Power_Trans != null)
                    _RectParameterPhase = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, _Power_Trans, Phase_Type.Power_transfer_Phase);
                    // or 
                    if (_RectParameterPhase == null && _RS485ON_Assersion != null)
                    _RectParameterPhase = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, _RS485ON_Assersion, Phase_Type.Power_transfer_Phase);

                    if (_RectParameterPhase != null)
                    {
                        // Searches all captured assertions for the exact 584 mA load, not only
                        // those inside the phase.
                        AssersionMsg Irect_assertion = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, _RectLoadCurrent);
                        if (Irect_assertion != null)
                        {
                            // An RS485-on assertion after the load assertion shows the load ramp
                            // finished. Without one, subtest 2 reports the ramp as incomplete.
                            AssersionMsg _assertionFile_ts = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.STR8095_RS485_ON && x.iMsgInd > Irect_assertion.iMsgInd);
                            if (_assertionFile_ts != null)
                            {
                                // This assertion must come after both the phase start and the 584
                                // mA load, so it reflects the loaded state.
                                AssersionMsg assertion_1_xcevIdeal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > _RectParameterPhase.qIMsgs.First().iMsgInd && x.iMsgInd > Irect_assertion.iMsgInd && (int)x.msgType == (int)MsgType.XCE_VIDEAL_NOT_MET);

                                if (assertion_1_xcevIdeal != null)
                                {
                                    // The packet just before that assertion inside the phase is
                                    // taken as the stable operating point.
                                    QIMsg _QiPkts = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(_RectParameterPhase.qIMsgs, assertion_1_xcevIdeal);
                                    if (_QiPkts != null)
                                    {
                                        _qiTest_2.UpdateTestResult(TestResult.PASS);
                                        // The mapped span starts 8 ms before the packet and lasts
                                        // 3 ms. Subtests 3 and 5 use the same offsets.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_qiTest_2, _QiPkts.GlobalPktIndex, (_QiPkts.dStartTime - 0.008), (_QiPkts.dStartTime - 0.008 + .003), "Initial load current " + StaticHelpers.FormatTime(_QiPkts.dStartTime - 0.008, Units.SECONDS) + ".");
                                        testobj.AddTest(_qiTest_2, true);

                                        double dVrect;
                                        double dIrect;
                                        double dVout = 0;
                                        double dIout = 0;
                                        double dPout;
                                        // Values are read at the start time of that packet. Only
                                        // dVrect is used in this method.
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(_QiPkts.dStartTime, out dVrect, out dIrect, out dVout, out dIout, out dPout, "");
                                        double dMinLimit;
                                        double dMaxLimit;
                                        ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(_XceVTarget, out dMinLimit, out dMaxLimit);
                                        // Both limits are inclusive and come from the 12 V target.
                                        // A dVrect exactly equal to either limit counts as
                                        // regulated.
                                        bool bIsRegulated = dVrect >= dMinLimit && dVrect <= dMaxLimit;
                                        if (bIsRegulated)
                                        {
                                            _qiTest_3.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_qiTest_3, _QiPkts.GlobalPktIndex, (_QiPkts.dStartTime - 0.008), (_QiPkts.dStartTime - 0.008 + .003), "Control is stabilized at " + StaticHelpers.FormatTime(_QiPkts.dStartTime - 0.008, Units.SECONDS) + ".");
                                            testobj.AddTest(_qiTest_3, true);

                                            // The 80 mA assertion is searched over all assertions.
                                            // Its position relative to the 584 mA assertion is not
                                            // checked.
                                            AssersionMsg Irect_1_assertion = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 80);
                                            if (Irect_1_assertion != null)
                                            {
                                                _qiTest_4.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_qiTest_4, Irect_1_assertion, "Target load current switched at " + StaticHelpers.FormatTime(Irect_1_assertion.dStartTime, Units.SECONDS));
                                                testobj.AddTest(_qiTest_4, true);

                                                // Takes only EXTENDED_XACT_1 packets strictly within
                                                // one second on either side of the 80 mA switch.
                                                List<QIMsg> _dataPktMsgList = QiPktData.qIMsgs.FindAll(x => x.dStartTime > (Irect_1_assertion.dStartTime - 1) && (int)x.msgType == (int)MsgType.EXTENDED_XACT_1 && x.dStartTime < (Irect_1_assertion.dStartTime + 1));
                                                if (_dataPktMsgList.Count > 0)
                                                {
                                                    double vRect_Max;
                                                    double vRectMax_Min;
                                                    QIMsg _MaxMsg;
                                                    QIMsg _Msg;
                                                    // The pass check and the mapping use the
                                                    // vRectMax_Min output and the _Msg packet returned
                                                    // by this call.
                                                    ObjComm.obj_MPPhelper.measureMinAndMaxVoltageLimit(_dataPktMsgList, out vRect_Max, out vRectMax_Min, out _MaxMsg, out _Msg);
                                                    // The limit is strict and is applied before
                                                    // rounding. 20.4 fails, while 20.3996 passes even
                                                    // though it is later displayed as 20.400.
                                                    if (vRectMax_Min < 20.4)
                                                        _qiTest_5.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        _qiTest_5.UpdateTestResult(TestResult.FAIL);

                                                    // Rounding affects only the text shown in the mapped
                                                    // description.
                                                    vRectMax_Min = Math.Round(vRectMax_Min, 3);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_qiTest_5, _Msg.GlobalPktIndex, _Msg.dStartTime - 0.008, _Msg.dStartTime - 0.008 + 0.003, "Measured Vrect_Max voltage is: " + vRectMax_Min.ToString(formatted_1) + "V, limit [<20.4V].");
                                                }
                                                else
                                                {
                                                    _qiTest_5.UpdateTestDesc("unable to measure Vrect max after 80mA load current");
                                                    _qiTest_5.UpdateTestResult(TestResult.Warning);
                                                }

                                                // Subtest 5 is added whether it was measured or
                                                // given a Warning.
                                                testobj.AddTest(_qiTest_5, true);

                                            }
                                            else
                                            {
                                                _qiTest_4.UpdateTestResult(TestResult.Warning);
                                                _qiTest_4.UpdateTestDesc("80mA load current configuration was not found. Verify setup and rerun.");
                                                testobj.AddTest(_qiTest_4, true);
                                            }
                                        }
                                        else
                                        {
                                            _qiTest_3.UpdateTestResult(TestResult.Warning);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_qiTest_3, _QiPkts.GlobalPktIndex, (_QiPkts.dStartTime - 0.008), (_QiPkts.dStartTime - 0.008 + .003), string.Format("Measured voltage {0}V not regulated to {1}V measured at {2}", Math.Round(dVrect, 4), _XceVTarget, StaticHelpers.FormatTime(_QiPkts.dStartTime - 0.008, Units.SECONDS)));
                                            testobj.AddTest(_qiTest_3, true);
                                        }
                                    }
                                    else
                                    {
                                        _qiTest_2.UpdateTestResult(TestResult.Warning);
                                        _qiTest_2.UpdateTestDesc("Stable operating point was not found. Verify setup and rerun.");
                                        testobj.AddTest(_qiTest_2, true);
                                    }
                                }
                                else
                                {
                                    _qiTest_2.UpdateTestResult(TestResult.Warning);
                                    // The message reports the configured 584 mA value, not a
                                    // measured current.
                                    _qiTest_2.UpdateTestDesc("Power transfer not stabilized after " + (_RectLoadCurrent) + "mA load configuration");
                                    testobj.AddTest(_qiTest_2, true);
                                }
                            }
                            else
                            {
                                _qiTest_2.UpdateTestDesc((_RectLoadCurrent) + "mA load ramp was not completed. Verify setup and rerun.");
                                _qiTest_2.UpdateTestResult(TestResult.Warning);
                                testobj.AddTest(_qiTest_2, true);
                            }

                        }
                        else
                        {
                            _qiTest_2.UpdateTestResult(TestResult.Warning);
                            _qiTest_2.UpdateTestDesc("Unable to measure the current. Verify setup and rerun.");
                            testobj.AddTest(_qiTest_2, true);
                        }

                    }
                    else
                    {
                        _qiTest_1.UpdateTestResult(TestResult.Warning);
                        _qiTest_1.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                        testobj.AddTest(_qiTest_1, true);
                    }
                }
                else
                {
                    _qiTest_1.UpdateTestResult(TestResult.Warning);
                    _qiTest_1.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                    testobj.AddTest(_qiTest_1, true);
                }
            }
            catch (Exception ex)
            {
                // Only logs. Subtests already added to testobj remain, later ones are never added,
                // and the overall result is whatever it was before the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Supplemental, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }
            return BRetStatus;
        }
        #endregion
        #endregion
    }
}
