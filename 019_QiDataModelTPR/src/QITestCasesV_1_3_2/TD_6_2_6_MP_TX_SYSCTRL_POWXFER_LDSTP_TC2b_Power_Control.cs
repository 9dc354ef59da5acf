/*
 * Runs a power-control check of a transmitter for receivers whose potential power is EPP 15W, then
 * grades the captured packets and rectified-voltage samples. ExecuteTestcase drives the tester
 * through power-up and ping, waits for status messages, and stores a snapshot of captured messages
 * in qIvalidationhelpers. ValidateTest must run afterwards: it reads the first stored snapshot and
 * hands it to the overload. The overload finds a power transfer phase holding a CE -60 packet and
 * checks the low-power and identification phases before it. It then picks a CE -60 packet whose
 * neighbouring CE packets are 0 and measures rectified voltage after it.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase; its three properties wrap the tester communication object, the test
    /// case details and the list of captured message snapshots.
    /// </summary>
    class TD_6_2_6_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b_Power_Control : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return this.m_ObjComm; } set { this.m_ObjComm = value; } }
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest reads only element 0, so any later additions are
        /// ignored.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { this._qivalidation = value; } }

        /// <summary>
		/// Constructor
		/// </summary>
		public TD_6_2_6_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b_Power_Control()
        {
            // Fetches the communication object once per instance; the ObjComm setter can replace
            // it later.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Returns false on every path, because _retvalue is never reassigned; the outcome is
        /// recorded on testCase.TestResultObject instead.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _retvalue = false;
            // Start_Service and Stop_Service bracket the whole run, so Stop_Service is reached
            // even when the test is deselected or marked NA.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Only EPP15W runs the sequence; every other potential power marks the test NA,
                // and ValidateTest keeps that NA instead of failing.
                if (CommonHelper.potentialPower == PotentialPower.EPP15W) // For EPP 15W
                {
                    CoilType _coiltynefortwo = CoilType.LowPower_145;
                    //Establish communication with BSUT to rectified voltage Vr =12V.
                    ObjComm.StartTestCase_V_1_3(6, _coiltynefortwo, SectionID.Power_Transfer_Phase, false, true);
                    // Power is applied with the Near_HighPower_50 coil before the ping with the
                    // low-power coil; the ping is issued with the tester already powered.
                    ObjComm.Pol_UserInteractions(TestAction.Power, CoilType.Near_HighPower_50, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Ping, _coiltynefortwo, true, true);
                    ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Wraps the messages captured so far with the LowPower subtest and the coil
                    // used, for later grading in ValidateTest.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.LowPower, _coiltynefortwo));
                }
                else
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    this.testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP devices having Potential Load Power value >= 15W", -1);
                }
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return _retvalue;
        }

        /// <summary>
        /// With a snapshot, grading is delegated to the overload and the resulting TestResult is
        /// written back through UpdateTestResult; without one, the test fails unless it was already
        /// NA.
        /// </summary>
        public bool ValidateTest()
        {
            bool _retvalue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestResult);
            }
            else
            {
                // An NA set by ExecuteTestcase for non-EPP15W devices leaves the list empty, and
                // this check stops it being overwritten with FAIL.
                if (testObj.TestResultObject.TestResult != TestResult.NA)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testObj.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return _retvalue;
        }

        /// <summary>
        /// Builds sub-results 1 to 12 and adds to testobj only those whose checks were reached, so
        /// the number of sub-results reported depends on how far the capture got.
        /// </summary>
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool _retvalue = false;
            QITestResult _pTx9_2Passed = new QITestResult("TD_6_2_6 : Establish communication with BSUT to a rectified voltage Vr=12V.", 1);
            QITestResult _signalstrength = new QITestResult("TD_6_2_6 : Verify Signal strength packet", 2);
            QITestResult _ident = new QITestResult("TD_6_2_6 : Verify Identification packet", 3);
            QITestResult _powerctrl = new QITestResult("TD_6_2_6 : Verify Power control hold off Packet", 4);
            QITestResult _config = new QITestResult("TD_6_2_6 : Verify Configuration Packet", 5);
            QITestResult _Tstart = new QITestResult("TD_6_2_6 : Verify Tstart = 15ms", 6);
            QITestResult _minmax1 = new QITestResult("TD_6_2_6 : Measure rectified voltage V1", 7);
            QITestResult _minmax2 = new QITestResult("TD_6_2_6 : Measure rectified voltage V2", 8);
            QITestResult _minmax3 = new QITestResult("TD_6_2_6 : Measure rectified voltage V3", 9);
            QITestResult _minmax4 = new QITestResult("TD_6_2_6 : Measure rectified voltage Vmin", 10);
            QITestResult _minmax5 = new QITestResult("TD_6_2_6 : Measure rectified voltage Vmax", 11);
            QITestResult _ctrlerr = new QITestResult("TD_6_2_6 : Verify CE -60 packet", 12);
            QIMsg cePacket60 = null; QIMsg primsg = null; QIMsg IDMsg = null; QIMsg cfgMsg = null;
            // Looks for a power transfer phase containing a CE packet of -60; when none exists,
            // only sub-result 1 is reported, as FAIL.
            QIPhaseControl _PT = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Control_Error, -60);//power tranfer having CE - 60
            if (_PT != null)
            {
                // The low-power phase is searched before _PT.index, and the signal strength packet
                // is taken from it.
                QIPhaseControl _phasebeforepower = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.LowPowerPhase, _PT.index); // Get low power phase index
                primsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(_phasebeforepower, MsgType.Signal_Strength); // signalstrength packet 
                // Passes 12 together with the full message capture, in line with the Vr = 12V
                // wording of this sub-result.
                if (m_ObjComm.objhelper.ValidateBSUT_PTC(_pTx9_2Passed, QipktData.QIPhaseControl, 12, 0, true))
                    _pTx9_2Passed.UpdateTestResult(TestResult.PASS);
                else
                    _pTx9_2Passed.UpdateTestResult(TestResult.FAIL);
                testobj.AddTest(_pTx9_2Passed);

                if (primsg != null)
                {
                    _signalstrength.UpdateTestResult(TestResult.PASS);
                    Map_TestResult_Index_Timing(_signalstrength, primsg.GlobalPktIndex, primsg.dStartTime, primsg.dStopTime);
                }
                else
                {
                    _signalstrength.UpdateTestResult(TestResult.FAIL);
                    _signalstrength.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                }
                testobj.AddTest(_signalstrength);

                // Searches for the identification phase starting after the low-power phase index
                // found above.
                QIPhaseControl _phaseafterLPphase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.IDphase, _phasebeforepower.index, 0, MsgType.AnyMsgtype);
                List<MsgType> _types = new List<MsgType> { MsgType.Identification, MsgType.Power_Control_Hold_off, MsgType.Configuration };
                // If this phase check fails, the identification, hold-off and configuration
                // sub-results are never added, while the Tstart sub-result is added either way.
                if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(_Tstart, _phaseafterLPphase, _types, 15, false, 0.25))  // _QITestResult, QIPhaseControl , expected'ID' ,'CFG' packets start time
                {
                    IDMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(_phaseafterLPphase, MsgType.Identification);// id packet
                    cfgMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(_phaseafterLPphase, MsgType.Configuration);// cfg packet
                    // primsg is reused here, so after this line it holds the power control
                    // hold-off packet, not the signal strength packet.
                    primsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(_phaseafterLPphase, MsgType.Power_Control_Hold_off);// PCH packet

                    m_ObjComm.objhelper.VerifyIdentificationPacket(_ident, IDMsg, 0);
                    m_ObjComm.objhelper.VerifyConfigurationPacket(_config, cfgMsg, 1);
                    m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(_powerctrl, primsg, 50);

                    testobj.AddTest(_ident);
                    testobj.AddTest(_powerctrl);
                    testobj.AddTest(_config);
                }
                testobj.AddTest(_Tstart);

                QIMsg _fopt_ten_Packet = null;
                QIMsg _sopt_ten_Packet = null;
                // Scans the power transfer phase for the first CE -60 packet that is not directly
                // preceded by an actuator pulse, pulse train or ampere-control message. Both the
                // previous and the next CE data packets must carry value 0. The first match ends
                // the loop. If none qualifies, _fopt_ten_Packet stays null and sub-result 12
                // fails.
                for (int i = 0; i < _PT.qIMsgs.Count; i++)
                {
                    if (_PT.qIMsgs[i].msgType == MsgType.Control_Error)
                    {
                        QIMsgElement _CTlrError = m_ObjComm.objhelper.GetQIdecodedElement(_PT.qIMsgs[i].iMsgElements, MsgDecodedEnum.Control_Error);

                        if (_CTlrError != null && _CTlrError.ParamValue == -60)
                        {
                            QIMsg _prevCEmsg = m_ObjComm.objhelper.GetPrevQImessage(_PT.qIMsgs, false, MsgType.Control_Error, MsgCategory.DataPacket, 0, _PT.qIMsgs[i].iMsgInd);

                            QIMsg _preampType = m_ObjComm.objhelper.GetImmediateQImsg(_PT.qIMsgs, _PT.qIMsgs[i], false, MsgDecodedEnum.Power_Control_Ampere_Control);
                            if (_preampType != null && (_preampType.msgType == MsgType.Actuator_Close_Pulse || _preampType.msgType == MsgType.Actuator_Close_Pulse_Train || _preampType.msgType == MsgType.Power_Control_Ampere))
                                continue;
                            else
                            {
                                // Guards the index so a CE -60 packet that is the last message in
                                // the phase is skipped instead of reading past the list.
                                if (i + 1 < _PT.qIMsgs.Count)
                                {
                                    // The next CE search starts from the index of the message
                                    // after the CE -60 packet, so the packet itself is not found
                                    // again.
                                    QIMsg _nextCEmsg = m_ObjComm.objhelper.GetNextQImessage(_PT.qIMsgs, false, MsgType.Control_Error, MsgCategory.DataPacket, 0, _PT.qIMsgs[i + 1].iMsgInd);
                                    if (_prevCEmsg != null && _nextCEmsg != null)
                                    {
                                        if (m_ObjComm.objhelper.VerifyControlErrorExpectedValue(_prevCEmsg, 0) && m_ObjComm.objhelper.VerifyControlErrorExpectedValue(_nextCEmsg, 0))
                                        {
                                            _sopt_ten_Packet = _nextCEmsg;
                                            _fopt_ten_Packet = _PT.qIMsgs[i];
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (_fopt_ten_Packet != null)
                {
                    _ctrlerr.UpdateTestResult(TestResult.PASS);
                    // The description text is fixed; the search above checks only the CE packet
                    // directly before and directly after the -60 packet.
                    _ctrlerr.UpdateTestDesc("TPR send ten CE/0 data packets, one CE/-60 data packet, and ten CE/0 data packets at " + StaticHelpers.FormatTime(_fopt_ten_Packet.dStartTime, Units.SECONDS), -1);
                    testobj.AddTest(_ctrlerr);

                    double _min1 = 0;
                    double _max1 = 0;
                    double _mintime = _fopt_ten_Packet.dStopTime;         //min voltage for -60 CE data packet
                    double _maxtime = _fopt_ten_Packet.dStopTime;         //mAx voltage for -60 CE data packet
                    // Each value is an average over a 0.002 window on channel 2 taken at a fixed
                    // delay after the CE -60 packet ends. For a stop time of 5.000 s the samples
                    // are taken at 5.044, 5.074 and 5.104 s.
                    double _Average_rectv1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, _fopt_ten_Packet.dStopTime + 0.044, 0.002);
                    double _Average_rectv2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, _fopt_ten_Packet.dStopTime + 0.074, 0.002);
                    double _Average_rectv3 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, _fopt_ten_Packet.dStopTime + 0.104, 0.002);
                    // Scans a 0.03 window starting at the first sample point, e.g. 5.044 to 5.074
                    // s, returning its extremes and their times; the dStopTime initial values of
                    // _mintime and _maxtime are overwritten by the out parameters.
                    FWAppObj.FWHost.RTDataManager.GetAverageValue(2, _fopt_ten_Packet.dStopTime + 0.044, 0.03, out _min1, out _max1, out _mintime, out _maxtime);

                    _Average_rectv1 = Math.Round(_Average_rectv1, 2, MidpointRounding.AwayFromZero);
                    _Average_rectv2 = Math.Round(_Average_rectv2, 2, MidpointRounding.AwayFromZero);
                    _Average_rectv3 = Math.Round(_Average_rectv3, 2, MidpointRounding.AwayFromZero);
                    // V3 must stay within 2% of V2. With V2 = 9.00 the band is 8.82 to 9.18.
                    double _limit1 = Math.Round((_Average_rectv2 - _Average_rectv2 * 0.02), 2, MidpointRounding.AwayFromZero);
                    double _limit2 = Math.Round((_Average_rectv2 + _Average_rectv2 * 0.02), 2, MidpointRounding.AwayFromZero);
                    _min1 = Math.Round(_min1, 2, MidpointRounding.AwayFromZero);
                    _max1 = Math.Round(_max1, 2, MidpointRounding.AwayFromZero);
                    // Vmin may dip below V2 by at most a quarter of the V1-to-V2 drop. With V1 =
                    // 12.00 and V2 = 9.00, _limit3 = 9.00 - 0.75 = 8.25, and _limit4 = 12.00 *
                    // 1.02 = 12.24 caps Vmax.
                    double _limit3 = Math.Round((_Average_rectv2 - ((_Average_rectv1 - _Average_rectv2) / 4)), 2, MidpointRounding.AwayFromZero);
                    double _limit4 = Math.Round((_Average_rectv1 + _Average_rectv1 * 0.02), 2, MidpointRounding.AwayFromZero);
                    // V1 must lie within 12V plus or minus 2%; both bounds are inclusive because
                    // only strictly outside values fail.
                    if (_Average_rectv1 < 11.76 || _Average_rectv1 > 12.24)
                    {
                        _minmax1.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                        _minmax1.UpdateTestResult(TestResult.PASS);
                    // V2 passes anywhere from 7V to 11V inclusive.
                    if (_Average_rectv2 < 7 || _Average_rectv2 > 11)
                    {
                        _minmax2.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                        _minmax2.UpdateTestResult(TestResult.PASS);
                    if (_Average_rectv3 < _limit1 || _Average_rectv3 > _limit2)
                    {
                        _minmax3.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                        _minmax3.UpdateTestResult(TestResult.PASS);
                    // Vmin must lie between _limit3 and V2, and Vmax between V2 and _limit4, so
                    // each extreme is judged against the settled V2 level.
                    if (_min1 < _limit3 || _min1 > _Average_rectv2)
                    {
                        _minmax4.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                        _minmax4.UpdateTestResult(TestResult.PASS);
                    if (_max1 < _Average_rectv2 || _max1 > _limit4)
                    {
                        _minmax5.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                        _minmax5.UpdateTestResult(TestResult.PASS);

                    // V1 to V3 times are shown with up to five decimals and the min/max times with
                    // up to four; all voltages were already rounded to two decimals.
                    _minmax1.UpdateTestDesc(string.Format("Measured Rectified Voltage V1 is {0}V at {1}S , Limits: [11.76V ~ 12.24V]", _Average_rectv1, (_fopt_ten_Packet.dStopTime + 0.044).ToString("##.#####")), -1);
                    _minmax2.UpdateTestDesc(string.Format("Measured Rectified Voltage V2 is {0}V at {1}S , Limits: [7V ~ 11V]", _Average_rectv2, (_fopt_ten_Packet.dStopTime + 0.074).ToString("##.#####")), -1);
                    _minmax3.UpdateTestDesc(string.Format("Measured Rectified Voltage V3 is {0}V at {1}S , Limits: [{2}V ~ {3}V]", _Average_rectv3, (_fopt_ten_Packet.dStopTime + 0.104).ToString("##.#####"), _limit1, _limit2), -1);
                    _minmax4.UpdateTestDesc(string.Format("Measured Rectified Voltage Vmin is {0}V at {1}S , Limits: [{2}V ~ {3}V]", _min1, _mintime.ToString("##.####"), _limit3, _Average_rectv2), -1);
                    _minmax5.UpdateTestDesc(string.Format("Measured Rectified Voltage Vmax is {0}V at {1}S , Limits: [{2}V ~ {3}V]", _max1, _maxtime.ToString("##.####"), _Average_rectv2, _limit4), -1);
                    // Appends the five readings to the communication object's measurement list,
                    // with the time and value converted to strings.
                    m_ObjComm.m_MeasurementObj.Add(UpdateMeasurementObj("Rectified voltage V1", (_fopt_ten_Packet.dStopTime + 0.044).ToString(), _Average_rectv1.ToString(), Measurement_Unit.Volt));
                    m_ObjComm.m_MeasurementObj.Add(UpdateMeasurementObj("Rectified voltage V2", (_fopt_ten_Packet.dStopTime + 0.074).ToString(), _Average_rectv2.ToString(), Measurement_Unit.Volt));
                    m_ObjComm.m_MeasurementObj.Add(UpdateMeasurementObj("Rectified voltage V3", (_fopt_ten_Packet.dStopTime + 0.104).ToString(), _Average_rectv3.ToString(), Measurement_Unit.Volt));
                    m_ObjComm.m_MeasurementObj.Add(UpdateMeasurementObj("Rectified voltage Vmin", _mintime.ToString(), _min1.ToString(), Measurement_Unit.Volt));
                    m_ObjComm.m_MeasurementObj.Add(UpdateMeasurementObj("Rectified voltage Vmax", _maxtime.ToString(), _max1.ToString(), Measurement_Unit.Volt));

                    // Each voltage sub-result is tied to the CE -60 packet index, with start and
                    // end both set to the single instant it was sampled.
                    Map_TestResult_Index_Timing(_minmax1, _fopt_ten_Packet.GlobalPktIndex, _fopt_ten_Packet.dStopTime + 0.044, _fopt_ten_Packet.dStopTime + 0.044);
                    Map_TestResult_Index_Timing(_minmax2, _fopt_ten_Packet.GlobalPktIndex, _fopt_ten_Packet.dStopTime + 0.074, _fopt_ten_Packet.dStopTime + 0.074);
                    Map_TestResult_Index_Timing(_minmax3, _fopt_ten_Packet.GlobalPktIndex, _fopt_ten_Packet.dStopTime + 0.104, _fopt_ten_Packet.dStopTime + 0.104);
                    Map_TestResult_Index_Timing(_minmax4, _fopt_ten_Packet.GlobalPktIndex, _mintime, _mintime);
                    Map_TestResult_Index_Timing(_minmax5, _fopt_ten_Packet.GlobalPktIndex, _maxtime, _maxtime);

                    testobj.AddTest(_minmax1);
                    testobj.AddTest(_minmax2);
                    testobj.AddTest(_minmax3);
                    testobj.AddTest(_minmax4);
                    testobj.AddTest(_minmax5);
                }
                else
                {
                    // On this path the five voltage sub-results are never created in the report,
                    // because no reference CE -60 packet was found.
                    _ctrlerr.UpdateTestResult(TestResult.FAIL);
                    _ctrlerr.UpdateTestDesc("Tester unable to send Control Error Message with Control Error value -60.", -1);
                    testobj.AddTest(_ctrlerr);
                }
            }
            else
            {
                // Reuses sub-result 1 to report that no power transfer phase with CE -60 was
                // found; nothing else is added on this path.
                _pTx9_2Passed.UpdateTestResult(TestResult.FAIL);
                _pTx9_2Passed.UpdateTestDesc("Power Transmitter not entered into power transfer phase with Control Error value -60.", -1);
                testobj.AddTest(_pTx9_2Passed);
            }
            return _retvalue;
        }

        /// <summary>
        /// Builds the status message passed to waitforvalidMsgs: a single Control_Error element,
        /// paired with the texts shown when power transfer has or has not been reached.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _list = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Control_Error, false, 3, MsgDecodedEnum.Power_Control_Ampere_Control, null)
            {
                strReceivedExpData = "Tester entered Power Transfer Phase",
                strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !"
            };

            _list.Add(statusMessageElement1);
            return new StatusMessage(_list, 4);
        }

    }
}
