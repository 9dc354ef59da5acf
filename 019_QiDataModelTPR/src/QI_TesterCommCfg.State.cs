using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using Newtonsoft.Json;
using QiDataResultsModel;
using TelroTra;
using TelroTraTPR;

namespace QiDataModelTPR
{
    /// <summary>
    /// The state of the tester-communication object that the other pieces of QI_TesterCommCfg use,
    /// its factory (one object shared by the engine and every test case), and the waits that test
    /// cases call after starting a test on the tester.
    /// </summary>
    public sealed partial class QI_TesterCommCfg
    {
        /// <summary>Sub-sample of the low-speed ADC in the FPGA that the streamer is started with.</summary>
        private const int LSADC_FPGA_SUB_SAMPLE = 223;
        private static QI_TesterCommCfg m_TesterCommCfg = null;
        private static readonly object m_InstanceLock = new object();

        public QI_Helper objhelper = null;
        public MPP_Helper obj_MPPhelper = null;
        public QiApiLib_TPR objTester = null;
        public DataStreamService m_StrmSrv = null;
        public QIProtocolTimeParams QITimingParameters = null;
        public ScopeControl ScopeObj = null;
        /// <summary>
        /// The measurement list of the running test (the list its report is made from); before a
        /// test has started, a list of this object's own.
        /// </summary>
        public List<Measurement> m_MeasurementObj
        {
            get { return m_RunningTest?.m_MeasurementObj ?? m_OwnMeasurementObj; }
        }
        private List<Measurement> m_OwnMeasurementObj = new List<Measurement>();
        private TestCaseDetails m_RunningTest = null;

        public Testinformation QiTestInfo = new Testinformation();
        public string m_testID = "";
        public int m_iProtCapStartInd = 0;
        /// <summary>Assertion count when the messages of the running test were last taken.</summary>
        public int iFWmsupdateCount = 0;
        /// <summary>List counts taken when the running test was started.</summary>
        public int AllmsgCount = 0;
        public int QImsgCount = 0;
        public int FWassertionsCount = 0;
        public bool IsStreamerStopped = true;
        public DateTime startStreamerTimeStart = DateTime.Now;
        public int m_StopServiceDelay = 500;
        public int iFinishedSteps = 0;
        public int itotalstepIDs = 0;
        public QIPktData QIlastpacket = null;
        /// <summary>Authentication sample files (name, bytes), read by ReadAuthenticationFiles.</summary>
        public Dictionary<string, List<byte>> AuthenticationFiles = null;
        public static int IPhaseIndex = 0;

        private CoilType m_ExpectedCoil = CoilType.ExitingCoil;
        private bool m_IsCoilMismatchPopupEnabled = false;

        /// <summary>The compliance mode the tester runs in.</summary>
        public QIAppMode QIappActiveCTS
        {
            get { return QIHelper.QIAppmode; }
        }

        private QI_TesterCommCfg()
        {
            m_StrmSrv = DataStreamService.getDatastreamerServiceObj();
            objTester = m_StrmSrv.m_objTester.qiApiLib_TPR;
            objhelper = new QI_Helper();
            obj_MPPhelper = new MPP_Helper();
            QITimingParameters = new QIProtocolTimeParams();
            ScopeObj = new ScopeControl();
        }

        /// <summary>
        /// Returns the one shared object; bReset replaces it with a new one (and a new stream
        /// service).
        /// </summary>
        public static QI_TesterCommCfg GetTesterCommCfgObject(bool bReset = false)
        {
            lock (m_InstanceLock)
            {
                if (m_TesterCommCfg == null || bReset)
                {
                    if (bReset)
                        DataStreamService.getDatastreamerServiceObj(true);
                    m_TesterCommCfg = new QI_TesterCommCfg();
                }
                return m_TesterCommCfg;
            }
        }

        /// <summary>
        /// Waits iInitTimeoutSecs, then polls the firmware assertions received after iPrevIndex
        /// until the test ends on the tester, the test case is skipped or stopped, or iEstTimeSecs
        /// have passed since the call. Returns true when the test ended on the tester.
        /// </summary>
        public bool waitforvalidMsgs(int iInitTimeoutSecs = 10, double iEstTimeSecs = 180, int iPrevIndex = 0, StatusMessage statusmsgdatalst = null)
        {
            bool bStatus = false;
            try
            {
                int iConvToSec = 1000;
                DateTime waitStart = DateTime.Now;
                List<AssersionMsg> ciptestmsgs = GetupdatedAssertionmsgs(iPrevIndex);
                WaitFor(iInitTimeoutSecs * iConvToSec, ciptestmsgs, true, iPrevIndex, statusmsgdatalst, true);
                bStatus = IsTestEnded(iPrevIndex);
                if (!bStatus && !CommonHelper.ForceStoptestCase && !CommonHelper.IsSkip_testCase)
                {
                    int remaining = (int)((iEstTimeSecs * iConvToSec) - (DateTime.Now - waitStart).TotalMilliseconds);
                    if (remaining > 0)
                        WaitFor(remaining, GetupdatedAssertionmsgs(iPrevIndex), true, iPrevIndex, statusmsgdatalst, true);
                    bStatus = IsTestEnded(iPrevIndex);
                }
                if (!bStatus)
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Progress, $"QI_TesterCommCfg -> waitforvalidMsgs(): test {QIHelper.CurrentTestID} did not end within {iEstTimeSecs} s");
            }
            catch (Exception ex)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_TesterCommCfg -> waitforvalidMsgs()" + ex);
            }
            return bStatus;
        }

        /// <summary>
        /// As waitforvalidMsgs, polling in slices of a second, and ending early once stopCondition
        /// holds. Returns true when the test ended on the tester.
        /// </summary>
        private bool waitforvalidMsgsUntil(int iInitTimeoutSecs, double iEstTimeSecs, int iPrevIndex, StatusMessage statusmsgdatalst, Func<bool> stopCondition)
        {
            try
            {
                DateTime waitStart = DateTime.Now;
                WaitFor(iInitTimeoutSecs * 1000, GetupdatedAssertionmsgs(iPrevIndex), true, iPrevIndex, statusmsgdatalst, true);
                while (!IsTestEnded(iPrevIndex) && !CommonHelper.ForceStoptestCase && !CommonHelper.IsSkip_testCase && !stopCondition())
                {
                    int remaining = (int)(iEstTimeSecs * 1000 - (DateTime.Now - waitStart).TotalMilliseconds);
                    if (remaining <= 0)
                        break;
                    WaitFor(Math.Min(remaining, 1000), GetupdatedAssertionmsgs(iPrevIndex), true, iPrevIndex, statusmsgdatalst, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_TesterCommCfg -> waitforvalidMsgs()" + ex);
            }
            return IsTestEnded(iPrevIndex);
        }

        /// <summary>
        /// True (and ModuleHelperTPR.fodReachedMaxTemp set) once the highest measured temperature
        /// reaches maxTemp; a maxTemp of 0 or less sets no limit.
        /// </summary>
        private bool IsMaxTempReached(double maxTemp)
        {
            if (maxTemp <= 0 || FWAppObj.FWHost.RTDataManager.MaxTemperatureValue < maxTemp)
                return false;
            ModuleHelperTPR.fodReachedMaxTemp = true;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Progress, $"QI_TesterCommCfg -> FOD: temperature {FWAppObj.FWHost.RTDataManager.MaxTemperatureValue} reached the limit {maxTemp}");
            return true;
        }

        /// <summary>True once a FOD status packet of this test was answered with a NAK.</summary>
        private bool IsFODStatusNaked()
        {
            List<QIMsg> Qimsgs = GetupdatedQImsgs(QImsgCount);
            return Qimsgs.FindAll(x => x.msgType == MsgType.FOD_Status).Exists(x => objhelper.GetQImessageResponse(Qimsgs, x, MsgDecodedEnum.Servicedata)?.msgType == MsgType.NAK);
        }

        /// <summary>
        /// FOD wait: as waitforvalidMsgs; it also ends when the temperature reaches maxTemp
        /// (when isMaxTempStop is set).
        /// </summary>
        public bool waitforvalidMsgsFOD(int iInitTimeoutSecs, double iEstTimeSecs, int iPrevIndex, StatusMessage statusmsgdatalst, double maxTemp = 0, bool isMaxTempStop = true)
        {
            return waitforvalidMsgsUntil(iInitTimeoutSecs, iEstTimeSecs, iPrevIndex, statusmsgdatalst, () => isMaxTempStop && IsMaxTempReached(maxTemp));
        }

        /// <summary>
        /// FOD wait of at most dFODTimeSecs that also ends at the temperature limit, or, skipping
        /// the rest of the wait, when the DUT NAKs a FOD status packet.
        /// </summary>
        public bool waitforvalidMsgsFOD_FOD_NAK_Skip(int iInitTimeoutSecs, double iEstTimeSecs, int iPrevIndex, StatusMessage statusmsgdatalst, double dFODTimeSecs = 600, double MaxTemp = 0)
        {
            return waitforvalidMsgsUntil(iInitTimeoutSecs, Math.Min(iEstTimeSecs, dFODTimeSecs), iPrevIndex, statusmsgdatalst, () => IsMaxTempReached(MaxTemp) || IsFODStatusNaked());
        }

        /// <summary>
        /// FOD wait of at most dFODTimeSecs that also ends at the temperature limit or when the DUT
        /// is detached (an end of power transfer in this test).
        /// </summary>
        public bool waitforvalidMsgsFOD_detach(int iInitTimeoutSecs, double iEstTimeSecs, int iPrevIndex, StatusMessage statusmsgdatalst, double dFODTimeSecs = 600, double MaxTemp = 0)
        {
            return waitforvalidMsgsUntil(iInitTimeoutSecs, Math.Min(iEstTimeSecs, dFODTimeSecs), iPrevIndex, statusmsgdatalst,
                () => IsMaxTempReached(MaxTemp) || GetupdatedQImsgs(QImsgCount).Exists(x => x.msgType == MsgType.End_Power_Transfer));
        }

        /// <summary>
        /// FOD wait before power transfer: as waitforvalidMsgsFOD_FOD_NAK_Skip without the NAK check.
        /// iPrevQIIndex, where the test's QI messages start, is not needed by this wait.
        /// </summary>
        public bool waitforvalidMsgsFOD_PrePower(int iInitTimeoutSecs, double iEstTimeSecs, int iPrevIndex, int iPrevQIIndex, StatusMessage statusmsgdatalst, double dFODTimeSecs = 600, double MaxTemp = 0)
        {
            return waitforvalidMsgsUntil(iInitTimeoutSecs, Math.Min(iEstTimeSecs, dFODTimeSecs), iPrevIndex, statusmsgdatalst, () => IsMaxTempReached(MaxTemp));
        }

        /// <summary>
        /// Thermal wait of the PPDE 2.0 tests: as waitforvalidMsgs; it also ends, setting
        /// isFailedDuetoChipSign, once the key response of the authentication sequence carries a
        /// chip signature that does not verify.
        /// </summary>
        public bool waitforvalidMsgsThermalTest_2_0(int iInitTimeoutSecs, double iEstTimeSecs, ref bool isFailedDuetoChipSign, int iPrevIndex = 0, StatusMessage statusmsgdatalst = null)
        {
            bool? chipSignValid = null;
            bool ended = waitforvalidMsgsUntil(iInitTimeoutSecs, iEstTimeSecs, iPrevIndex, statusmsgdatalst, () => (chipSignValid = chipSignValid ?? IsChipSignatureValid()) == false);
            isFailedDuetoChipSign = chipSignValid == false;
            return ended;
        }

        /// <summary>Null while no key response has arrived; else whether its chip signature verifies.</summary>
        private bool? IsChipSignatureValid()
        {
            AuthMsg chip = objhelper.ValidateAuthExpectedMsgs(new QITestResult(), m_StrmSrv.AuthMsgList, AuthenticationMsgType.Key_Resp_Quavilor_PPDE_2_0, 0, false);
            if (chip == null)
                return null;
            return chip.msgElements.Count > 0 && new CertificateEngine().VerifyQuavilorChipSignature(chip.msgElements.GetMsgElement(MsgDecodedEnum.QuavilorPPDE2_0_ChipPubKey_x).PayloadBytes,
                chip.msgElements.GetMsgElement(MsgDecodedEnum.QuavilorPPDE2_0_ChipPubKey_y).PayloadBytes, chip.msgElements.GetMsgElement(MsgDecodedEnum.QuavilorPPDE2_0_ChipKey_Signature).PayloadBytes);
        }

        /// <summary>
        /// PPDE 2.0 error-mode wait: as waitforvalidMsgs; once the tester has sent
        /// End_Power_Transfer/if, the operator is asked whether the PTx LED shows the error, and
        /// the answer comes back in resAfterEPT (None when no EPT was sent).
        /// </summary>
        public bool waitforvalidMsgs_PPDE_2_0_TC5_10(int iInitTimeoutSecs, double iEstTimeSecs, out DialogResult resAfterEPT, int iPrevIndex = 0, StatusMessage statusmsgdatalst = null)
        {
            bool ended = waitforvalidMsgsUntil(iInitTimeoutSecs, iEstTimeSecs, iPrevIndex, statusmsgdatalst,
                () => objhelper.GetExpectedQIMessage(GetupdatedQImsgs(QImsgCount), MsgType.Power_Transfer_Control_ID, MsgDecodedEnum.EPT_if, 2) != null);
            resAfterEPT = DialogResult.None;
            if (objhelper.GetExpectedQIMessage(GetupdatedQImsgs(QImsgCount), MsgType.Power_Transfer_Control_ID, MsgDecodedEnum.EPT_if, 2) != null)
                resAfterEPT = FWAppObj.FWHost.ShowMessage("Does the PTx LED indicate the error mode?", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            return ended;
        }

        private bool IsTestEnded(int iPrevIndex)
        {
            return GetupdatedAssertionmsgs(iPrevIndex).Exists(x => x.testStatus == TestStatus.Test_End);
        }

        /// <summary>
        /// As waitforvalidMsgs, but the wait also ends as soon as an ExpectedMsg packet has a
        /// Response reply. Returns whether it has.
        /// </summary>
        public bool waitforexpectedMsgandResponse(int iInitTimeoutSecs, double iEstTimeSecs, MsgType ExpectedMsg, MsgType Response, int iPrevIndex = 0, StatusMessage statusmsgdatalst = null)
        {
            waitforExpected(iInitTimeoutSecs, iEstTimeSecs, iPrevIndex, statusmsgdatalst, ExpectedMsg, Response, false);
            return IsResponseReceived(ExpectedMsg, Response);
        }

        /// <summary>
        /// As waitforvalidMsgs, but the wait also ends as soon as any ExpectedMsg packet is
        /// received. Returns whether one was; isResponseReceived tells whether one of them has a
        /// Response reply.
        /// </summary>
        public bool waitforexpectedMsgandResponse_multiple(int iInitTimeoutSecs, double iEstTimeSecs, out bool isResponseReceived, MsgType ExpectedMsg, MsgType Response, int iPrevIndex = 0, StatusMessage statusmsgdatalst = null)
        {
            waitforExpected(iInitTimeoutSecs, iEstTimeSecs, iPrevIndex, statusmsgdatalst, ExpectedMsg, Response, true);
            isResponseReceived = IsResponseReceived(ExpectedMsg, Response);
            return GetupdatedQImsgs(QImsgCount).Exists(x => x.msgType == ExpectedMsg);
        }

        private void waitforExpected(int iInitTimeoutSecs, double iEstTimeSecs, int iPrevIndex, StatusMessage statusmsgdatalst, MsgType ExpectedMsg, MsgType Response, bool multiple)
        {
            try
            {
                WaitFor(iInitTimeoutSecs * 1000, GetupdatedAssertionmsgs(iPrevIndex), true, iPrevIndex, statusmsgdatalst, true);
                int remaining = (int)((iEstTimeSecs - iInitTimeoutSecs) * 1000);
                if (remaining > 0 && !IsTestEnded(iPrevIndex))
                {
                    if (multiple)
                        WaitForSpecificMsg_multiple(remaining, ExpectedMsg, Response, null, true, iPrevIndex, statusmsgdatalst, true);
                    else
                        WaitForSpecificMsg(remaining, ExpectedMsg, Response, null, true, iPrevIndex, statusmsgdatalst, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_TesterCommCfg -> waitforexpectedMsgandResponse()" + ex);
            }
        }

        private bool IsResponseReceived(MsgType ExpectedMsg, MsgType Response)
        {
            List<QIMsg> Qimsgs = GetupdatedQImsgs(QImsgCount);
            foreach (QIMsg mesg in Qimsgs.FindAll(x => x.msgType == ExpectedMsg))
            {
                QIMsg ResponseMsg = objhelper.GetQImessageResponse(Qimsgs, mesg, MsgDecodedEnum.Servicedata);
                if (ResponseMsg != null && ResponseMsg.msgType == Response)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Turns the temperature stream on: the thermocouple mux of the tester (when no temperature
        /// data flows yet) and the temperature stream of the data manager.
        /// </summary>
        public void ConfigureTemperatureFlag()
        {
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
        }

        /// <summary>
        /// Waits, at most a minute, until the first RTD temperature reading has arrived (the data
        /// manager keeps -1 as its highest temperature until then).
        /// </summary>
        public void WaitForRTDTempCount()
        {
            DateTime waitStart = DateTime.Now;
            while (FWAppObj.FWHost.RTDataManager.MaxTemperatureValue < 0 && !CommonHelper.ForceStoptestCase && !CommonHelper.IsSkip_testCase
                && (DateTime.Now - waitStart).TotalSeconds < QITimingParameters._1_MinutesDelay)
                WaitFor(500, null, false);
        }

        /// <summary>
        /// Records the coil the operator is asked to use and whether a detected coil that differs
        /// from it is put to the operator.
        /// </summary>
        public void UpdateCoilMismatchPopup(CoilType coilType, bool isPopupEnabled)
        {
            m_ExpectedCoil = coilType;
            m_IsCoilMismatchPopupEnabled = isPopupEnabled;
            QIHelper.stopTestCase_CoilDetectionMismatch = false;
        }

        /// <summary>
        /// C3 (criteria test) user action: asks the operator to use the coil, checks the coil the
        /// tester detected, and acknowledges the user event so the tester goes on. Returns whether
        /// the expected coil is connected.
        /// </summary>
        private bool Pol_UserActions(CoilType coiltype, bool IsPopReq, bool EnableTrigger)
        {
            if (IsPopReq && CommonHelper.Enable_Popup && coiltype != CoilType.ExitingCoil)
                FWAppObj.FWHost.ShowMessage($"Use the {EnumHelper.GetEnumDescription(coiltype)} coil, then click OK",
                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            bool isConnected = CheckConnectedCoil(coiltype);
            if (isConnected && EnableTrigger)
                objTester.ObjTesterAPI.ObjCommonAPILib.TestControlUserEventhandled();
            return isConnected;
        }

        /// <summary>
        /// Multi-purpose-platform user action: as Pol_UserActions; skipPopUp leaves the operator
        /// prompt out.
        /// </summary>
        private bool Pol_UserActions_MPP(CoilType coiltype, bool IsPopReq, bool EnableTrigger, bool skipPopUp)
        {
            return Pol_UserActions(coiltype, IsPopReq && !skipPopUp, EnableTrigger);
        }

        private bool CheckConnectedCoil(CoilType coiltype)
        {
            CoilType expected = coiltype == CoilType.ExitingCoil ? m_ExpectedCoil : coiltype;
            if (!QIHelper.IsAutoCoilDetectionEnabled || expected == CoilType.ExitingCoil || QIHelper.SelectedcoilTypeinFW == expected)
                return true;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AlertMessage, $"Coil detected: {QIHelper.SelectedcoilTypeinFW}, coil expected: {expected}");
            if (m_IsCoilMismatchPopupEnabled)
            {
                DialogResult result = FWAppObj.FWHost.ShowMessage($"The connected coil ({QIHelper.SelectedcoilTypeinFW}) is not the selected coil ({expected}).\nContinue the test?",
                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                    return true;
            }
            QIHelper.stopTestCase_CoilDetectionMismatch = true;
            return false;
        }

        /// <summary>Writes the test information of the last test as JSON into the test's report folder.</summary>
        private void ExportJSONfile(string strDirTCName)
        {
            try
            {
                File.WriteAllText(strDirTCName + "\\" + m_testID + "_TestInformation.json", JsonConvert.SerializeObject(QiTestInfo, Formatting.Indented));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_TesterCommCfg -> ExportJSONfile()" + ex);
            }
        }
    }
}
