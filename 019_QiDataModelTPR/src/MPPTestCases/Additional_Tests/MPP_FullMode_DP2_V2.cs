/*
 * Runs one captured Qi message sequence on the CoilType.INTERFENCE_BPP coil and grades it field by
 * field. ExecuteTestcase drives the tester through the run and stores the captured messages as a
 * QIvalidationhelper. ValidateTest passes the first stored helper to ValidateSubtest.
 * ValidateSubtest walks the captured phases in order: a 128kHz full-mode ping and its follow-up
 * ping, ID/configuration, negotiation and power transfer, then a 360kHz full-mode ping with its
 * own ID/configuration, negotiation and power transfer, each lookup anchored to the index of an
 * earlier phase. Each checked item goes into the static QIHelper.MppReportDataFields dictionary as
 * "value,Pass" or "value,Fail", a missing packet sets the test result to Error, and a missing
 * phase ends validation early.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests
{
    /// <summary>
    /// Both run methods dereference testCase and its TestResultObject, so the caller must assign
    /// testCase before calling ExecuteTestcase or ValidateTest.
    /// </summary>
    public class MPP_FullMode_DP2_V2 : iTestCase
    {
        /// <summary>
        /// Tester communication object used for every tester call and for the phase and packet
        /// lookups in ValidateSubtest; the constructor fills it and the ObjComm property can
        /// replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets, one appended per selected run of ExecuteTestcase; ValidateTest
        /// only ever reads index 0, so a second run on the same instance adds a helper that is
        /// never validated.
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
        /// <summary>
        /// Exposes the same list object as _qivalidation; ExecuteTestcase appends through this
        /// property while ValidateTest reads Count through the field, so they agree only as long as
        /// the setter does not swap the list in between.
        /// </summary>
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
        /// <summary>
        /// Fills both fields so the instance is usable before any property is set; the helper list
        /// starts empty, which ValidateTest treats as "nothing captured".
        /// </summary>
        public MPP_FullMode_DP2_V2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the test is selected; only
        /// a selected test configures the tester, waits for messages and stores a helper, so an
        /// unselected test leaves the list empty and ValidateTest later reports Error.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ReturnVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false, (int)QIMessageType.QIMSG_TYPE_DATA_REQ);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _bpp_Coil = CoilType.INTERFENCE_BPP;
                // Mode and coil are set on the tester library before startTestCase_MPP, which
                // receives the same coil value, so the tester is configured for the coil the test
                // then starts on.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Spec_Version(QIAppMode.MPP, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(_bpp_Coil);
                ObjComm.startTestCase_MPP(2, _bpp_Coil, MPP_TestCase_Phase.IDLE);
                // Two interactions in order: a general message shown against the primary coil,
                // then the start-test action against the BPP coil chosen above.
                ObjComm.Pol_UserInteractions(TestAction.GeneralMessage, CoilType.PRIMARY, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, _bpp_Coil, true, true, false);
                // Waits on the tester with the current firmware message update count and a
                // StatusMessage carrying ResponseSequenceCompleted; the numeric arguments 10 and
                // 180 are passed through as given.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)QICommunicationMessages.ResponseSequenceCompleted));
                // Whatever messages were gathered are stored, complete or not, tagged with
                // ComplianceSubtestEnum.NA and the coil; the empty-list check in ValidateTest
                // therefore only catches runs that never reached this line.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, _bpp_Coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // ReturnVal is never changed, so this method returns false on every path; the outcome
            // of the run lives in the stored helper and later in the test result object.
            return ReturnVal;
        }
        /// <summary>
        /// Also returns false on every path; the verdict is written into testCase.TestResultObject
        /// instead.
        /// </summary>
        public bool ValidateTest()
        {
            bool ReturnVal = false;
            if (_qivalidation.Count > 0)
            {
                // The bool returned by ValidateSubtest is ignored here; only the state it leaves
                // in TestResultObject and in QIHelper.MppReportDataFields matters.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies the result ValidateSubtest left behind: Warning when every expected
                // item was found, Error when any was missing. Out-of-range measurements only
                // produce Fail strings in the report fields and never change this result.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored no helper, for example when the test was not
                // selected; the -1 argument is passed through to UpdateTestDesc as in every other
                // error description in this file.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return ReturnVal;
        }
        /// <summary>
        /// Grades one captured run by locating phases through ObjComm.obj_MPPhelper and writing one
        /// report entry per checked item. Missing individual packets set Error and move on; a
        /// missing phase sets Error and returns at once. Every return path, including the exception
        /// path, yields false.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ReturnValue = false;

            try
            {
                #region Initialize variables
                bool CheckRxConfiguration = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.LEGACY_DECODE_OF_MEASURED_RX_IOUT);
                // A new dictionary per call means each pass starts with no fields. Dictionary.Add
                // throws on a repeated key, so each key may be written only once per pass; a
                // repeat would jump to the catch block and skip every later check.
                QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();
                #endregion

                // Warning is the starting verdict; the code below only ever lowers it to Error,
                // never raises it to Pass.
                testobj.UpdateTestResult(TestResult.Warning);

                #region Full mode
                QIPhaseControl _fullmode = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FULLMODE);
                // Declared outside the full-mode block because the information response found
                // after the 128kHz follow-up ping is reused later as the ID/CFG phase start
                // frequency.
                AssersionMsg recount_digitalping = null;
                // Suffixes start with a comma, so a duty cycle of 30 becomes "30%,Pass" and a
                // rejected one "60%,Fail" in the report.
                string Pass = ",Pass";
                string Fail = ",Fail";
                double RepingDelay = 0;
                if (_fullmode != null)
                {
                    #region Full mode - DP1 128kHz
                    // Find returns the earliest announce-ping marker in the phase, so when the
                    // phase contains several pings the first one is the one measured.
                    QIMsg _announce_128kHz_Ping = _fullmode.qIMsgs.Find(x => (int)x.msgType == (int)QIDEmsgType.QIDE_MSG_ANNOUNCE_PING_Detected);
                    if (_announce_128kHz_Ping != null)
                    {
                        // Averages the rectified-voltage trace over a 0.002 window starting 0.03
                        // after the ping marker starts. Example: a reading of 4.6 fails the 5 to
                        // 20.4 range, but with the legacy flag set it becomes 5.2 and passes.
                        double Measured_DuationPing = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTVDisplayMode.RectifiedVoltageWithDecimal, _announce_128kHz_Ping.dStartTime + 0.03, 0.002);
                        if (CheckRxConfiguration) Measured_DuationPing = Measured_DuationPing + 0.6;
                        if (Measured_DuationPing >= 5 && Measured_DuationPing <= 20.4)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Fullmode_DP1_Ping_Duration, StaticHelpers.FormatVolt(Measured_DuationPing).ToString() + Pass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Fullmode_DP1_Ping_Duration, StaticHelpers.FormatVolt(Measured_DuationPing).ToString() + Fail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Ping at 128kHz Sequence was not found, verify setup and rerun", -1);
                    }

                    #endregion

                    #region Full mode - Phase Start Duty Cycle
                    // The first information response that comes after the ping marker in message
                    // order and whose description lacks "Depth"; its dutyCycle and
                    // F_operatingFreq_kHz feed the duty and frequency checks below.
                    AssersionMsg recount_fullmode = QIPktData.FWassersionMsgs.Find(x => (int)x.msgType == (int)QIMessageType.QIMSG_TYPE_INFORMATION_RESP && !x.MsgDesc.Contains("Depth") && x.iMsgInd > _announce_128kHz_Ping.iMsgInd);
                    if (recount_fullmode != null)
                    {
                        double DutyCycle = recount_fullmode.dutyCycle;
                        // Zero is excluded and 50 is included, so 0 reports "0%,Fail" and 50
                        // reports "50%,Pass".
                        if (DutyCycle > 0 && DutyCycle <= 50)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Fullmode_Duty_start, DutyCycle.ToString() + "%" + Pass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Fullmode_Duty_start, DutyCycle.ToString() + "%" + Fail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Start phase duty estimate was not found, Verify setup and rerun", -1);
                    }
                    #endregion

                    #region Full mode 128kHz - Frequency Measurement
                    // The "###.##" format rounds to two decimals and drops a trailing decimal
                    // point: 127.456 reports "127.46kHz,Pass", while 129.004 reports "129kHz,Fail"
                    // because the unrounded value is above 129.
                    if (recount_fullmode != null)
                    {
                        if (recount_fullmode.F_operatingFreq_kHz >= 126 && recount_fullmode.F_operatingFreq_kHz <= 129)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Fullmode_128kHz_Phase_Start_Frequency, recount_fullmode.F_operatingFreq_kHz.ToString("###.##") + "kHz" + Pass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Fullmode_128kHz_Phase_Start_Frequency, recount_fullmode.F_operatingFreq_kHz.ToString("###.##") + "kHz" + Fail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Frequency measurment for 128kHz Sequence was not found, verify setup and rerun", -1);
                    }
                    // The DP1 signal strength field is always written as "NA" in this test,
                    // regardless of the capture.
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Fullmode_DP1_Signal_Strength, "NA");
                    #endregion

                    #region Fullmode -128kHz Digital PingDP2 Ping
                    // The follow-up ping is a second full-mode phase searched from the first one's
                    // index with the data-request message type; if it is missing, the retuning
                    // field is still written as "N,Fail" so the report has a value for it.
                    QIPhaseControl _fullmode_digitalping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FULLMODE, _fullmode.index, 0, MsgType.QIMSG_TYPE_DATA_REQ, 0);
                    if (_fullmode_digitalping != null)
                    {
                        QIMsg _announce_Digitalping_128kHz = _fullmode_digitalping.qIMsgs.Find(x => (int)x.msgType == (int)QIDEmsgType.QIDE_MSG_ANNOUNCE_PING_Detected);
                        if (_announce_Digitalping_128kHz != null)
                        {
                            // Uses a shorter window than the first ping: offset 0.003 and width
                            // 0.001 instead of 0.03 and 0.002, with the same 5 to 20.4 range and
                            // legacy adjustment.
                            double Measured_DuationDigitalPing = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTVDisplayMode.RectifiedVoltageWithDecimal, _announce_Digitalping_128kHz.dStartTime + 0.003, 0.001);
                            if (CheckRxConfiguration) Measured_DuationDigitalPing = Measured_DuationDigitalPing + 0.6;
                            if (Measured_DuationDigitalPing >= 5 && Measured_DuationDigitalPing <= 20.4)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Fullmode_Digitalping_Duration, StaticHelpers.FormatVolt(Measured_DuationDigitalPing).ToString() + Pass);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Fullmode_Digitalping_Duration, StaticHelpers.FormatVolt(Measured_DuationDigitalPing).ToString() + Fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Ping at 128kHz Sequence was not found, verify setup and rerun", -1);
                        }

                        recount_digitalping = QIPktData.FWassersionMsgs.Find(x => (int)x.msgType == (int)QIMessageType.QIMSG_TYPE_INFORMATION_RESP && !x.MsgDesc.Contains("Depth") && x.iMsgInd > _announce_Digitalping_128kHz.iMsgInd);
                        if (recount_digitalping != null)
                        {
                            if (recount_digitalping.F_operatingFreq_kHz >= 126 && recount_digitalping.F_operatingFreq_kHz <= 129)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Fullmode_Digitalping_Frequency, recount_digitalping.F_operatingFreq_kHz.ToString("###.##") + "kHz" + Pass);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Fullmode_Digitalping_Frequency, recount_digitalping.F_operatingFreq_kHz.ToString("###.##") + "kHz" + Fail);

                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Frequency measurment for 128kHz Sequence was not found, verify setup and rerun", -1);
                        }

                        // Retuning counts as detected when the helper finds a data-request packet
                        // in the follow-up ping phase for the value 1; presence alone decides
                        // "Y,Pass" or "N,Fail".
                        QIMsg _ID = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(_fullmode_digitalping, MsgType.QIMSG_TYPE_DATA_REQ, 1);
                        if (_ID != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Full_Mode_128kHz_Retuning_Detected, "Y" + Pass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Full_Mode_128kHz_Retuning_Detected, "N" + Fail);
                    }
                    else
                    {
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Full_Mode_128kHz_Retuning_Detected, "N" + Fail);
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("DP2 Sequence was not found, verify setup and rerun", -1);
                    }
                    #endregion
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("Full Mode Sequence not found, Verify Setup rerun", -1);
                    return false;
                }
                #endregion

                #region  Configuration - ID CFG phase
                QIPhaseControl _FM_CFG_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FM_CFG, 0, 0, MsgType.QIMSG_TYPE_CONFIGURE, 0);
                if (_FM_CFG_1 != null)
                {
                    // Takes the first information response after the last message of the
                    // configuration phase; Last() requires the phase's message list to be
                    // non-empty. Duty passes from 45 to 55 inclusive, so 44.9 fails and 55 passes.
                    AssersionMsg recount_cfg = QIPktData.FWassersionMsgs.Find(x => (int)x.msgType == (int)QIMessageType.QIMSG_TYPE_INFORMATION_RESP && !x.MsgDesc.Contains("Depth") && x.iMsgInd > _FM_CFG_1.qIMsgs.Last().iMsgInd);
                    if (recount_cfg != null)
                    {
                        double DutyCycle = recount_cfg.dutyCycle;
                        if (DutyCycle >= 45 && DutyCycle <= 55)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_CFG_phase_start_DutyCycle, DutyCycle.ToString() + "%" + Pass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_CFG_phase_start_DutyCycle, DutyCycle.ToString() + "%" + Fail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Final duty estimate was not found, Verify setup and rerun", -1);
                    }

                    // The identification packet is located by its ExtBit element with the value 1;
                    // the manufacturer code, basic ID and ext-bit elements are then read from that
                    // one packet.
                    QIMsg XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_FM_CFG_1.qIMsgs, MsgType.QIMSG_TYPE_IDENTIFICATION, MsgDecodedEnum.ExtBit, 1);
                    if (XID != null)
                    {
                        QIMsgElement Manufacturercode = XID.iMsgElements.GetMsgElement(MsgDecodedEnum.Manufacturer_Code);
                        QIMsgElement BasicID = XID.iMsgElements.GetMsgElement(MsgDecodedEnum.BasicID);
                        // The ext-bit element is reported under PrimaryPingFrequency and passes
                        // only when its value is exactly 1. Unlike the two fields above, which
                        // write a bare ",Fail" when absent, a missing element here writes no key
                        // at all.
                        QIMsgElement PrimaryPingFrequency = XID.iMsgElements.GetMsgElement(MsgDecodedEnum.ExtBit);
                        if (Manufacturercode != null) QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_Mfg_Code, Manufacturercode.ParamValue.ToString() + Pass); else QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_Mfg_Code, Fail);
                        if (BasicID != null) QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.BasicID, BasicID.ParamValue.ToString() + Pass); else QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.BasicID, Fail);
                        if (PrimaryPingFrequency != null)
                        {
                            if (PrimaryPingFrequency.ParamValue == 1)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PrimaryPingFrequency, PrimaryPingFrequency.ParamValue.ToString() + Pass);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PrimaryPingFrequency, PrimaryPingFrequency.ParamValue.ToString() + Fail);
                        }
                            
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("ID packet in 128kHz Sequence was not found, verify setup and rerun", -1);
                    }

                    //XID
                    QIMsg _XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_FM_CFG_1.qIMsgs, MsgType.QIMSG_TYPE_XID, MsgDecodedEnum.XID_Capability, -1);
                    // Each XID element found is written with ",Pass" whatever its value, and a
                    // missing element writes no key, so the report can lack some of these fields.
                    // Enhanced_Retune_Available uses DecodedVal while the others use ParamValue.
                    if (_XID != null)
                    {
                        QIMsgElement _decodedXIDValue = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_Capability);
                        if (_decodedXIDValue != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Trip_Point, _decodedXIDValue.ParamValue.ToString() + Pass);
                        QIMsgElement _decodedAntidterm = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.Anti_TamperEnabled);
                        if (_decodedAntidterm != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Anti_Tamper, _decodedAntidterm.ParamValue.ToString() + Pass);

                        QIMsgElement _decodedDigitalPingWait = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.Headroom_Available_);
                        if (_decodedDigitalPingWait != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Enhanced_Retune_Available, _decodedDigitalPingWait.DecodedVal.ToString() + Pass);

                        QIMsgElement _decodedBaseIDProtocol = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.BasePowerProfileVersion);
                        if (_decodedBaseIDProtocol != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Base_ID_Protocol, _decodedBaseIDProtocol.ParamValue.ToString() + Pass);

                        QIMsgElement _decodedPowerClass = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.Multicoil_Support);
                        if (_decodedPowerClass != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Power_Class, _decodedPowerClass.ParamValue.ToString() + Pass);

                        QIMsgElement _decodedPowerClass2 = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.X_LinearPoundDpowerVarianceauthenticated);
                        if (_decodedPowerClass2 != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Power_Class2, _decodedPowerClass2.ParamValue.ToString() + Pass);

                        QIMsgElement _decodedDigitalPingCode = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.X_ProprietaryNote);
                        if (_decodedDigitalPingCode != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DigitalPingCode, _decodedDigitalPingCode.ParamValue.ToString() + Pass);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("XID packet in 128kHz Sequence was not found, verify setup and rerun", -1);
                    }

                    //ID CFG phase start time
                    QIMsg phase_start_message = _FM_CFG_1.qIMsgs.First();
                    // First() needs at least one message in the phase and throws on an empty list,
                    // ending validation in the catch block; the reading is averaged over 0.002
                    // starting 0.002 before the first message begins.
                    if (phase_start_message != null)
                    {
                        double ID_Pktduration = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTVDisplayMode.RectifiedVoltageWithDecimal, phase_start_message.dStartTime - 0.002, 0.002);
                        if (CheckRxConfiguration) ID_Pktduration = ID_Pktduration + 0.6;
                        if (ID_Pktduration >= 5 && ID_Pktduration <= 20.4)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_CFG_phase_start_Duration, StaticHelpers.FormatVolt(ID_Pktduration).ToString() + Pass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_CFG_phase_start_Duration, StaticHelpers.FormatVolt(ID_Pktduration).ToString() + Fail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Configuration phase Start message was not found, Verify setup and Rerun.", -1);
                    }

                    //ID CFG phase start frequency
                    if (recount_digitalping != null)
                    {
                        // Reuses the information response found after the 128kHz follow-up ping,
                        // so this field carries the same number as Fullmode_Digitalping_Frequency;
                        // it is Error whenever that phase or response was missing.
                        if (recount_digitalping.F_operatingFreq_kHz >= 126 && recount_digitalping.F_operatingFreq_kHz <= 129)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_CFG_phase_start_Frequency, recount_digitalping.F_operatingFreq_kHz.ToString("###.##") + "kHz" + Pass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_CFG_phase_start_Frequency, recount_digitalping.F_operatingFreq_kHz.ToString("###.##") + "kHz" + Fail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Frequency measurment for 128kHz Sequence was not found, verify setup and rerun", -1);
                    }

                    //ID CFG phase stop time
                    QIMsg phase_Stop_message = _FM_CFG_1.qIMsgs.Last();
                    // Mirror of the start reading: averaged over 0.002 starting 0.002 after the
                    // last message of the phase stops, with the same legacy adjustment and 5 to
                    // 20.4 range.
                    if (phase_Stop_message != null)
                    {
                        double ID_Pktduration = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTVDisplayMode.RectifiedVoltageWithDecimal, phase_Stop_message.dStopTime + 0.002, 0.002);
                        if (CheckRxConfiguration) ID_Pktduration = ID_Pktduration + 0.6;
                        if (ID_Pktduration >= 5 && ID_Pktduration <= 20.4)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_CFG_phase_stop_Duration, StaticHelpers.FormatVolt(ID_Pktduration).ToString() + Pass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_CFG_phase_stop_Duration, StaticHelpers.FormatVolt(ID_Pktduration).ToString() + Fail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Configuration phase Stop message was not found, Verify setup and Rerun.", -1);
                    }

                    // The configure packet is located with the value 0; only an MPP-specific ACK
                    // counts as "Y,Pass", while any other response type, or no response, writes
                    // "N,Fail" without setting Error.
                    QIMsg ProprietoryPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_FM_CFG_1.qIMsgs, MsgType.QIMSG_TYPE_CONFIGURE, MsgDecodedEnum.QIDE_MSG_Configure_EXT2_ProprietaryNote, 0);
                    if (ProprietoryPacket != null)
                    {
                        QIMsg ACK = ObjComm.obj_MPPhelper.GetQImessageResponse(_FM_CFG_1.qIMsgs, ProprietoryPacket, MsgDecodedEnum.ResponseType);
                        if (ACK != null)
                        {
                            if (ACK.msgType == QIMessageType.QIMSG_TYPE_MPP_ACK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ProprietoryNote, "Y" + Pass);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ProprietoryNote, "N" + Fail);
                        }
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ProprietoryNote, "N" + Fail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Configuration packet was not found, Verify setup and Rerun.", -1);
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("Configuration Phase sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }

                #endregion

                #region Negotiation Phase
                QIPhaseControl _negotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.QIMSG_TYPE_GET_REQ, 0);
                if (_negotiation != null)
                {
                    //SRQ-freqSel
                    QIMsg neg_freqSel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(_negotiation.qIMsgs, MsgType.QIMSG_TYPE_SET_REQ, MsgDecodedEnum.FreqSel, 240);
                    // The three set-request lookups in this phase differ only by the value handed
                    // to the helper (240, 5 and 0), and each is graded by the response that
                    // follows it.
                    if (neg_freqSel != null)
                    {
                        QIMsg freqSelResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(_negotiation.qIMsgs, neg_freqSel, MsgDecodedEnum.ResponseType);
                        if (freqSelResponse != null)
                        {
                            // A response that is neither ACK nor NAK writes no key and sets no
                            // error, so the field is simply absent from the report.
                            if (freqSelResponse.msgType == QIMessageType.QIMSG_TYPE_ACK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ACK_response_for_freqSel, "ACK" + Pass);
                            else if (freqSelResponse.msgType == QIMessageType.QIMSG_TYPE_NAK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ACK_response_for_freqSel, "NAK" + Fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Response message for SRQ/freqSel packet was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("SRQ/freqSel packet was not found, Verify setup and Rerun.", -1);
                    }
                    //SRQ-rep
                    QIMsg neg_rep = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(_negotiation.qIMsgs, MsgType.QIMSG_TYPE_SET_REQ, MsgDecodedEnum.FreqSel, 5);
                    if (neg_rep != null)
                    {
                        QIMsgElement _repingDelay = neg_rep.iMsgElements.GetMsgElement(MsgDecodedEnum.Reping_Delay);
                        if (_repingDelay != null)
                        {
                            // The delay is stored before the range check, so an out-of-range value
                            // still drives the reping timing check later. The range is 0 to 12.6
                            // inclusive.
                            RepingDelay = _repingDelay.ParamValue;
                            if (_repingDelay.ParamValue >= 0 && _repingDelay.ParamValue <= 12.6)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Reping_Delay, _repingDelay.ParamValue.ToString() + Pass);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Reping_Delay, _repingDelay.ParamValue.ToString() + Fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("reping delay value was not found, Verify setup and Rerun.", -1);
                        }
                        QIMsg repResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(_negotiation.qIMsgs, neg_rep, MsgDecodedEnum.ResponseType);
                        if (repResponse != null)
                        {
                            if (repResponse.msgType == QIMessageType.QIMSG_TYPE_ACK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ACK_response_for_rep, "ACK" + Pass);
                            else if (repResponse.msgType == QIMessageType.QIMSG_TYPE_NAK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ACK_response_for_rep, "NAK" + Fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Response message for SRQ/rep packet was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("SRQ/rep packet was not found, Verify setup and Rerun.", -1);
                    }
                    //SRQ-en
                    QIMsg neg_en = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(_negotiation.qIMsgs, MsgType.QIMSG_TYPE_SET_REQ, MsgDecodedEnum.FreqSel, 0);
                    if (neg_en != null)
                    {
                        QIMsg enResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(_negotiation.qIMsgs, neg_en, MsgDecodedEnum.ResponseType);
                        if (enResponse != null)
                        {
                            if (enResponse.msgType == QIMessageType.QIMSG_TYPE_ACK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ACK_response_for_en, "ACK" + Pass);
                            else if (enResponse.msgType == QIMessageType.QIMSG_TYPE_NAK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ACK_response_for_en, "NAK" + Fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Response message for SRQ/en packet was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("SRQ/en packet was not found, Verify setup and Rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("Negotiation Phase sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
                #endregion

                #region PT Phase
                QIPhaseControl _PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.QIMSG_TYPE_DATA_RESP, 0);
                QIMsg PTstartmessage = null;
                if (_PT_Phase_1 != null)
                {
                    PTstartmessage = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_PT_Phase_1.qIMsgs, MsgType.QIMSG_TYPE_DATA_RESP, MsgDecodedEnum.rectifierdutychange, 12);
                    if (PTstartmessage != null)
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RectifierDutyChange, "Y" + Pass);
                    else
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RectifierDutyChange, "N" + Fail);
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("PT Phase sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
                #endregion

                #region Full mode - 360kHz
                // The 360kHz ping is the next full-mode phase after the power-transfer phase,
                // found by passing that phase's index and the data-request type.
                QIPhaseControl _PT_Phase_2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FULLMODE, _PT_Phase_1.index, 0, MsgType.QIMSG_TYPE_DATA_REQ, 0);
                if (_PT_Phase_2 != null)
                {
                    // Only the presence of a signal-strength data request matters here; its value
                    // is not read.
                    QIMsg _SignalStrength = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_PT_Phase_2.qIMsgs, MsgType.QIMSG_TYPE_DATA_REQ, MsgDecodedEnum.SignalStrength, -1);
                    if (_SignalStrength != null)
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DP1_363kHz_Signal_Strength, "Y" + Pass);
                    else
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DP1_363kHz_Signal_Strength, "N" + Fail);

                    QIMsg _announce_Digital_363_Ping = _PT_Phase_2.qIMsgs.Find(x => (int)x.msgType == (int)QIDEmsgType.QIDE_MSG_ANNOUNCE_PING_Detected);
                    if (_announce_Digital_363_Ping != null)
                    {
                        if (PTstartmessage != null)
                        {
                            // Expected interval is RepingDelay times 0.2, with a tolerance of 5%
                            // of that. Example: RepingDelay 10 gives 2.0 with tolerance 0.1, so a
                            // measured 2.05 between the power-transfer packet's stop and the
                            // ping's start passes and 2.2 fails.
                            double givenRepPingms = RepingDelay * (double)0.200;
                            double twopercent = (givenRepPingms * (double)05.000 / 100);
                            double mesrdRepPing = _announce_Digital_363_Ping.dStartTime - PTstartmessage.dStopTime;
                            if (mesrdRepPing >= (givenRepPingms - twopercent) && mesrdRepPing <= (givenRepPingms + twopercent))
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Repping_timing, StaticHelpers.FormatTime(mesrdRepPing).ToString() + Pass);
                            else
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Repping_timing, StaticHelpers.FormatTime(mesrdRepPing).ToString() + Fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Reping timing calculation data was not found in sequence, Verify setup and Rerun.", -1);
                        }

                        // Same offset and window as the first 128kHz ping, but without the 0.6
                        // legacy adjustment applied to the other readings.
                        double Measured_DuationPing = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTVDisplayMode.RectifiedVoltageWithDecimal, _announce_Digital_363_Ping.dStartTime + 0.03, 0.002);
                        if (Measured_DuationPing >= 5 && Measured_DuationPing <= 20.4)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DP1_363kHz_Ping_Duration, StaticHelpers.FormatVolt(Measured_DuationPing).ToString() + Pass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DP1_363kHz_Ping_Duration, StaticHelpers.FormatVolt(Measured_DuationPing).ToString() + Fail);

                        // The frequency is accepted from 358 to 362 inclusive, and the same
                        // formatted string goes into both DP1_339kHz_Ping_Frequency and
                        // Digital_Ping_Operating_Frequency.
                        AssersionMsg recount_363 = QIPktData.FWassersionMsgs.Find(x => (int)x.msgType == (int)QIMessageType.QIMSG_TYPE_INFORMATION_RESP && !x.MsgDesc.Contains("Depth") && x.iMsgInd > _announce_Digital_363_Ping.iMsgInd);
                        if (recount_363 != null)
                        {
                            if (recount_363.F_operatingFreq_kHz >= 358 && recount_363.F_operatingFreq_kHz <= 362)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DP1_339kHz_Ping_Frequency, recount_363.F_operatingFreq_kHz.ToString("###.##") + "kHz" + Pass);
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Digital_Ping_Operating_Frequency, recount_363.F_operatingFreq_kHz.ToString("###.##") + "kHz" + Pass);
                            }
                            else
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DP1_339kHz_Ping_Frequency, recount_363.F_operatingFreq_kHz.ToString("###.##") + "kHz" + Fail);
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Digital_Ping_Operating_Frequency, recount_363.F_operatingFreq_kHz.ToString("###.##") + "kHz" + Fail);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("DP1_360kHz Freq measurement data was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("DP1_360kHz VRect measurement data was not found, Verify setup and Rerun.", -1);
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("DP1 at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
                #endregion

                #region ID&CFG phase - 360kHz
                QIPhaseControl _IDCFG_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FM_CFG, _PT_Phase_2.index, 0, MsgType.QIMSG_TYPE_IDENTIFICATION, 0);
                if (_IDCFG_phase != null)
                {
                    QIMsg Getmfgcode = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_IDCFG_phase.qIMsgs, MsgType.QIMSG_TYPE_CONFIGURE, MsgDecodedEnum.ID_MFG_code, -1);
                    if (Getmfgcode != null)
                    {
                        // The reading is averaged over 0.001 starting 0.002 before the configure
                        // packet begins; FormatVolt's result is joined to the suffix by string
                        // concatenation instead of an explicit ToString, which gives the same
                        // text.
                        double ID_Pktduration = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTVDisplayMode.RectifiedVoltageWithDecimal, Getmfgcode.dStartTime - 0.002, 0.001);
                        if (CheckRxConfiguration) ID_Pktduration = ID_Pktduration + 0.6;
                        if (ID_Pktduration >= 5 && ID_Pktduration <= 20.4)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_CFG_363kHz_Ping_phase_start_Duration, StaticHelpers.FormatVolt(ID_Pktduration) + Pass);
                        else
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ID_CFG_363kHz_Ping_phase_start_Duration, StaticHelpers.FormatVolt(ID_Pktduration) + Fail);

                        QIMsg ID_Pkt = ObjComm.obj_MPPhelper.GetQImessageResponse(_IDCFG_phase.qIMsgs, Getmfgcode, MsgDecodedEnum.ResponseType);
                        if (ID_Pkt != null)
                        {
                            if (ID_Pkt.msgType == QIMessageType.QIMSG_TYPE_MPP_ACK) QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Fullmode_DP1_MFGCode_Response, "Y" + Pass);
                            else QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Fullmode_DP1_MFGCode_Response, "N" + Fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("MPP ACK response not observed in 360kHz sequence, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Configuration packet in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    }

                    //XID
                    QIMsg _XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_IDCFG_phase.qIMsgs, MsgType.QIMSG_TYPE_XID, MsgDecodedEnum.XID_Capability, -1);
                    // Same element reads and rules as the 128kHz XID block, written to the "_399"
                    // keys so the two frequencies' values stay separate in the report.
                    if (_XID != null)
                    {
                        QIMsgElement _decodedXIDValue = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_Capability);
                        if (_decodedXIDValue != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Trip_Point_399, _decodedXIDValue.ParamValue.ToString() + Pass);
                        QIMsgElement _decodedAntidterm = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.Anti_TamperEnabled);
                        if (_decodedAntidterm != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Anti_Tamper_399, _decodedAntidterm.ParamValue.ToString() + Pass);

                        QIMsgElement _decodedDigitalPingWait = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.Headroom_Available_);
                        if (_decodedDigitalPingWait != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Enhanced_Retune_Available_399, _decodedDigitalPingWait.DecodedVal.ToString() + Pass);

                        QIMsgElement _decodedBaseIDProtocol = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.BasePowerProfileVersion);
                        if (_decodedBaseIDProtocol != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Base_ID_Protocol_399, _decodedBaseIDProtocol.ParamValue.ToString() + Pass);

                        QIMsgElement _decodedPowerClass = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.Multicoil_Support);
                        if (_decodedPowerClass != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Power_Class_399, _decodedPowerClass.ParamValue.ToString() + Pass);

                        QIMsgElement _decodedPowerClass2 = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.X_LinearPoundDpowerVarianceauthenticated);
                        if (_decodedPowerClass2 != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Power_Class2_399, _decodedPowerClass2.ParamValue.ToString() + Pass);

                        QIMsgElement _decodedDigitalPingCode = _XID.iMsgElements.GetMsgElement(MsgDecodedEnum.X_ProprietaryNote);
                        if (_decodedDigitalPingCode != null)
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.DigitalPingCode_399, _decodedDigitalPingCode.ParamValue.ToString() + Pass);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("XID packet in 360kHz Sequence was not found, verify setup and rerun", -1);
                    }

                    QIMsg _Getaccesspermission = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_IDCFG_phase.qIMsgs, MsgType.QIMSG_TYPE_ALLOW_HP_ACCESS, MsgDecodedEnum.QIDE_MSG_ElementID_EXT46_HP_ACCESS_DP2_DPING_REQUIRED, -1);
                    // The only check in this phase that writes a report field and sets Error when
                    // the packet is missing.
                    if (_Getaccesspermission != null)
                    {
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HP_Access_for_Digital_Ping, "Y" + Pass);
                    }
                    else
                    {
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.HP_Access_for_Digital_Ping, "N" + Fail);
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("PCH packet in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("ID&CFG phase at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
                #endregion

                #region Negotiation Phase - 360kHz
                // This negotiation lookup passes only the type and the ID/CFG phase index, without
                // the message-type and value arguments the earlier phase lookups use.
                QIPhaseControl _negotiation_363 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, _IDCFG_phase.index);
                if (_negotiation_363 != null)
                {
                    #region Negotiation Phase 360kHz- XCAP
                    // The XCAP packet is graded by its response type in the same way as the other
                    // ACK/NAK checks.
                    QIMsg _neg_XCAP = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_negotiation_363.qIMsgs, MsgType.QIMSG_TYPE_XCAP, MsgDecodedEnum.XCAP, -1);
                    if (_neg_XCAP != null)
                    {
                        QIMsg neg_XCAPresponse = ObjComm.obj_MPPhelper.GetQImessageResponse(_negotiation_363.qIMsgs, _neg_XCAP, MsgDecodedEnum.ResponseType);
                        if (neg_XCAPresponse != null)
                        {
                            if (neg_XCAPresponse.msgType == QIMessageType.QIMSG_TYPE_ACK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XCAP_response, "ACK" + Pass);
                            else if (neg_XCAPresponse.msgType == QIMessageType.QIMSG_TYPE_NAK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XCAP_response, "NAK" + Fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("XCAP response in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("XCAP in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    }
                    #endregion

                    #region Negotiation Phase 360kHz- GETRESPONSE of PLAPabsMax
                    // The get request located with the value 3 is answered by a packet whose
                    // PLAP_Avail element passes from 5000 to 15000 inclusive; a response without
                    // that element writes nothing and sets no error.
                    QIMsg _neg_GetPLAP = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_negotiation_363.qIMsgs, MsgType.QIMSG_TYPE_GET_REQ, MsgDecodedEnum.RequestedPacketType, 3);
                    if (_neg_GetPLAP != null)
                    {
                        QIMsg neg_PLAPresponse = ObjComm.obj_MPPhelper.GetQImessageResponse(_negotiation_363.qIMsgs, _neg_GetPLAP, MsgDecodedEnum.ResponseType);
                        if (neg_PLAPresponse != null)
                        {
                            QIMsgElement PLAPavailable = neg_PLAPresponse.iMsgElements.GetMsgElement(MsgDecodedEnum.PLAP_Avail);
                            if (PLAPavailable != null)
                            {
                                if (PLAPavailable.ParamValue >= 5000 && PLAPavailable.ParamValue <= 15000)
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NegPhase_363kHz_GetResponseOf_XCAP_PLAPavail, PLAPavailable.ParamValue.ToString() + Pass);
                                else
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NegPhase_363kHz_GetResponseOf_XCAP_PLAPavail, PLAPavailable.ParamValue.ToString() + Fail);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("GetRequest/PLAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("GetRequest/PLAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    #endregion

                    #region Negotiation Phase 360kHz- PLAPX-ACK
                    // Graded by the type of the response to the PLAPX packet, following the same
                    // ACK/NAK rules as the negotiation checks above.
                    QIMsg _neg_PLAPX = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_negotiation_363.qIMsgs, MsgType.QIMSG_TYPE_PLAPX, MsgDecodedEnum.PLAPX, -1);
                    if (_neg_PLAPX != null)
                    {
                        QIMsg _neg_PLAPXresp = ObjComm.obj_MPPhelper.GetQImessageResponse(_negotiation_363.qIMsgs, _neg_PLAPX, MsgDecodedEnum.ResponseType);
                        if (_neg_PLAPXresp != null)
                        {
                            if (_neg_PLAPXresp.msgType == QIMessageType.QIMSG_TYPE_ACK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAPX_response, "ACK" + Pass);
                            else if (_neg_PLAPXresp.msgType == QIMessageType.QIMSG_TYPE_NAK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAPX_response, "NAK" + Fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc(" Response for PLAPX packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("PLAPX packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }
                    #endregion

                    #region Negotiation Phase 360kHz- GETRESPONSE of XCAP
                    // The get request located with the value 4 is answered by a packet carrying
                    // two decoded load values, each accepted from 10 to 20 inclusive; each missing
                    // element sets Error on its own.
                    QIMsg _neg_GetXCAP = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_negotiation_363.qIMsgs, MsgType.QIMSG_TYPE_GET_REQ, MsgDecodedEnum.RequestedPacketType, 4);
                    if (_neg_GetXCAP != null)
                    {
                        QIMsg _neg_GetXCAPresp = ObjComm.obj_MPPhelper.GetQImessageResponse(_negotiation_363.qIMsgs, _neg_GetXCAP, MsgDecodedEnum.ResponseType);
                        if (_neg_GetXCAPresp != null)
                        {
                            QIMsgElement _pp_potLoad = _neg_GetXCAPresp.iMsgElements.GetMsgElement(MsgDecodedEnum.Potential_Load_Power);
                            QIMsgElement _pp_negLoad = _neg_GetXCAPresp.iMsgElements.GetMsgElement(MsgDecodedEnum.NegotiablePowerlevel);
                            if (_pp_potLoad != null)
                            {
                                if (_pp_potLoad.DecodedVal >= 10 && _pp_potLoad.DecodedVal <= 20)
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAPX_DislayPotLoad, _pp_potLoad.DecodedVal.ToString() + Pass);
                                else
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAPX_DislayPotLoad, _pp_potLoad.DecodedVal.ToString() + Fail);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Potential Load power value was not found 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                            }
                            if (_pp_negLoad != null)
                            {
                                if (_pp_negLoad.DecodedVal >= 10 && _pp_negLoad.DecodedVal <= 20)
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAPX_DislayNeg_Load, _pp_negLoad.DecodedVal.ToString() + Pass);
                                else
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAPX_DislayNeg_Load, _pp_negLoad.DecodedVal.ToString() + Fail);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Negotiable Load power value was not found 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Response for GetRequest/XCAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("GetRequest/XCAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }
                    #endregion

                    #region Negotiation Phase 360kHz- SRQ-rp
                    // The value is given as 4.0, a double, where the other set-request lookups
                    // pass integers.
                    QIMsg _neg_Srq_rp = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_negotiation_363.qIMsgs, MsgType.QIMSG_TYPE_SET_REQ, MsgDecodedEnum.FreqSel, 4.0);
                    if (_neg_Srq_rp != null)
                    {
                        QIMsg _neg_Srq_rp_Response = ObjComm.obj_MPPhelper.GetQImessageResponse(_negotiation_363.qIMsgs, _neg_Srq_rp, MsgDecodedEnum.ResponseType);
                        if (_neg_Srq_rp_Response != null)
                        {
                            if (_neg_Srq_rp_Response.msgType == QIMessageType.QIMSG_TYPE_ACK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields._363kHz_Neg_SRQ_rp, "ACK" + Pass);
                            else if (_neg_Srq_rp_Response.msgType == QIMessageType.QIMSG_TYPE_NAK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields._363kHz_Neg_SRQ_rp, "NAK" + Fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Response message for SRQ/rp packet at 360kHz was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("SRQ/rp packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }
                    #endregion

                    #region Negotiation Phase 360kHz- SRQ-egpl
                    QIMsg _neg_Srq_egpl = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_negotiation_363.qIMsgs, MsgType.QIMSG_TYPE_SET_REQ, MsgDecodedEnum.FreqSel, 243);
                    // The predicted power loss field is written as "NA" before the lookup, so it
                    // is present even when the set-request packet is missing.
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Predicted_Power_Loss_Qual_Method_363kHz, "NA");
                    if (_neg_Srq_egpl != null)
                    {
                        QIMsg _Srq_egpl_Response = ObjComm.obj_MPPhelper.GetQImessageResponse(_negotiation_363.qIMsgs, _neg_Srq_egpl, MsgDecodedEnum.ResponseType);
                        if (_Srq_egpl_Response != null)
                        {
                            if (_Srq_egpl_Response.msgType == QIMessageType.QIMSG_TYPE_ACK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.egpl_363kHz_Neg_SRQ_egpl, "ACK" + Pass);
                            else if (_Srq_egpl_Response.msgType == QIMessageType.QIMSG_TYPE_NAK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.egpl_363kHz_Neg_SRQ_egpl, "NAK" + Fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Response message for SRQ/egpl packet at 360kHz was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("SRQ/egpl packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }
                    #endregion

                    #region Negotiation Phase 360kHz- SRQ-en
                    QIMsg _neg_Srq_en = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_negotiation_363.qIMsgs, MsgType.QIMSG_TYPE_SET_REQ, MsgDecodedEnum.FreqSel, 0);
                    if (_neg_Srq_en != null)
                    {
                        QIMsg _Neg_Srq_en_Response = ObjComm.obj_MPPhelper.GetQImessageResponse(_negotiation_363.qIMsgs, _neg_Srq_en, MsgDecodedEnum.ResponseType);
                        if (_Neg_Srq_en_Response != null)
                        {
                            if (_Neg_Srq_en_Response.msgType == QIMessageType.QIMSG_TYPE_ACK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.neg363_SRQ_en_response, "ACK" + Pass);
                            else if (_Neg_Srq_en_Response.msgType == QIMessageType.QIMSG_TYPE_NAK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.neg363_SRQ_en_response, "NAK" + Fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Response message for SRQ/en packet at 360kHz was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("SRQ/en packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }
                    #endregion
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("Negotiation phase at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
                #endregion

                #region PT Phase - 360kHz
                QIPhaseControl _PT_363 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, _negotiation_363.index);
                if (_PT_363 != null)
                {
                    // In this phase a missing response writes a bare ",Fail" without setting
                    // Error, while a missing request packet sets Error.
                    QIMsg _PT_XCE = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_PT_363.qIMsgs, MsgType.QIMSG_TYPE_XCE, MsgDecodedEnum.ReceivedPowerMessage, -1);
                    if (_PT_XCE != null)
                    {
                        QIMsg _PT_XCE_Response = ObjComm.obj_MPPhelper.GetQImessageResponse(_PT_363.qIMsgs, _PT_XCE, MsgDecodedEnum.ResponseType);
                        if (_PT_XCE_Response != null)
                        {
                            if (_PT_XCE_Response.msgType == QIMessageType.QIMSG_TYPE_ACK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Response, "ACK" + Pass);
                            else if (_PT_XCE_Response.msgType == QIMessageType.QIMSG_TYPE_NAK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Response, "NAK" + Fail);
                        }
                        else
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Response, Fail);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("XCE packet was not found in 360kHz PTphase, Verify setup and Rerun.", -1);
                    }

                    // The power-transmitter-control packet is found by its
                    // optional_AddAvailablePower_Request element, and its response sets
                    // PLAX_1C_response under the same rules as above.
                    QIMsg _PT_PLAX = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_PT_363.qIMsgs, MsgType.QIMSG_TYPE_Power_Transmitter_Control, MsgDecodedEnum.optional_AddAvailablePower_Request, -1);
                    if (_PT_PLAX != null)
                    {
                        QIMsg _PT_PLAX_Response = ObjComm.obj_MPPhelper.GetQImessageResponse(_PT_363.qIMsgs, _PT_PLAX, MsgDecodedEnum.ResponseType);
                        if (_PT_PLAX_Response != null)
                        {
                            if (_PT_PLAX_Response.msgType == QIMessageType.QIMSG_TYPE_ACK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_1C_response, "ACK" + Pass);
                            else if (_PT_PLAX_Response.msgType == QIMessageType.QIMSG_TYPE_NAK)
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_1C_response, "NAK" + Fail);
                        }
                        else
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_1C_response, Fail);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("PLAX packet was not found in 360kHz PTphase, Verify setup and Rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("PT phase at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
                // Reached only when every phase was found and no exception occurred, so an early
                // return or an exception leaves all 21 plugfest keys out of the report.
                Update_Plugfest2Fields_NA();
                #endregion
            }
            catch (Exception exceptnm)
            {
                // Logs the test id and the exception text; fields added before the failure stay in
                // the dictionary, and the test result keeps whatever was last set, Warning or
                // Error.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + exceptnm);
            }
            return ReturnValue;
        }
        /// <summary>
        /// Writes "NA" for 21 keys, three per frequency for seven frequencies. It uses Add, so
        /// calling it twice without resetting the dictionary throws on the first repeated key.
        /// </summary>
        public void Update_Plugfest2Fields_NA()
        {
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_363kHz_PTX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_363kHz_PRX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_363kHz_PRX_out_Regulated, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_358kHz_PTX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_358kHz_PRX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_358kHz_PRX_out_Regulated, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_157kHz_PTX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_157kHz_PRX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_157kHz_PRX_out_Regulated, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_139kHz_PTX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_139kHz_PRX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_139kHz_PRX_out_Regulated, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_121kHz_PTX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_121kHz_PRX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_121kHz_PRX_out_Regulated, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_383kHz_PTX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_383kHz_PRX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_383kHz_PRX_out_Regulated, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_403kHz_PTX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_403kHz_PRX_out_Potential, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2_403kHz_PRX_out_Regulated, "NA");
        }
    }
}
