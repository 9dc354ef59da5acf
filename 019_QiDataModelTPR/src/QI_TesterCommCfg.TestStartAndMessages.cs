/*
 * Stops a test's streaming session, starts test cases in several protocol variants, and pulls out
 * the messages that belong to the latest test case. Each start method first takes a snapshot of
 * the streamer's message counts (QImsgCount, FWassertionsCount, AllmsgCount). The Get... methods
 * later use these counts as the index where the search for the test case's START marker begins, so
 * a start method must run before its matching getter. Force_Stop_Service ends the run by stopping
 * the streamer, saving traces and logs, and clearing the per-test QIHelper flags.
 * CommonHelper.ForceStoptestCase makes the start methods and most getters return at once.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;



namespace QiDataModelTPR
{
    public sealed partial class QI_TesterCommCfg
    {
        /// <summary>
        /// StopService - Stops the Stream Manager
        /// </summary>
        public void Force_Stop_Service(string testName, TestCaseDetails testObj = null, bool IOPDeatchHandle = false)
        {
            try
            {
                // The flag is set before any wait or hardware call, so it stays set even if a
                // later step throws.
                IsStreamerStopped = true;

                // Outside C3_TPR mode this block is skipped, and the stop continues without the
                // first wait.
                if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.C3_TPR)
                {
                    // The 2 s wait applies only in C3_TPR mode outside simple mode.
                    if (!FWAppObj.FWHost.isSimpleMode)
                        System.Threading.Thread.Sleep(2000);
                }
                // The host status text is cleared before any clear command is sent.
                FWAppObj.FWHost.StatusMessage = "";
                // The call runs only when QIHelper.isNegotiateGpBasedOnPp is set, and it is always
                // passed false.
                if (QIHelper.isNegotiateGpBasedOnPp)
                {
                    objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(false);

                }
                // Find returns null when no Test_End assertion has been received. Only then is a
                // clear command sent, followed by the log line and a further 2 s wait. When
                // Test_End is present, the clear command and its wait are skipped.
                if (m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == AppFrameWork.TestStatus.Test_End) == null)
                {
                    // The 25W clear is used only in MPP_TPR mode with the authentication or MPP 25W
                    // decoded mode; every other case uses the 15W clear.
                    if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.MPP_TPR && (DecodeHelper.DecodedAppmode == AppFrameWork.QIAppMode.AUTHENTICATION_25W || DecodeHelper.DecodedAppmode == AppFrameWork.QIAppMode.MPP_25W))
                        objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(true);
                    else
                        objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase_15W();
                    FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Protocol, "01 01 00 at Stop Service");
                    System.Threading.Thread.Sleep(2000);
                }
                // The streamer is stopped with m_StopServiceDelay, the caller's detach flag and
                // the current test ID. HwCoilAction(false) is then called on the same tester
                // object.
                m_StrmSrv.StopStreamer(m_StopServiceDelay, IOPDeatchHandle, false, QIHelper.CurrentTestID);
                m_StrmSrv.m_objTester.m_CommonAPIcontroller.HwCoilAction(false);

                // m_testID keeps the first test name it receives. Later calls with another
                // testName leave it unchanged.
                if (m_testID == "") // First Time enter m_testID = test name
                    m_testID = testName;
                // Traces are saved only while IsTestcasesavin is clear. The trace location is
                // built by plain concatenation (DirSignalPath + testName + ".grltrace"), so the
                // file sits inside that folder only if DirSignalPath ends with a separator.
                // testObj gets the location even when GRLplot is null and nothing was saved.
                if (!CommonHelper.IsTestcasesavin)
                {
                    if (CommonHelper.GRLplot != null)
                        CommonHelper.GRLplot.SaveTrace(FWAppObj.FWHost.DirSignalPath, testName);
                    if (testObj != null)
                        testObj.BRIVATRAPlotTraceLoc = FWAppObj.FWHost.DirSignalPath + testName + ".grltrace";
                }

                // Packet logging depends on the Enable_PacketLog configuration item and writes
                // every message in AllQImsgs under testName.
                if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(AppFrameWork.ConfigurationItem.Enable_PacketLog) == true)
                    ModuleHelperTPR.LogpacketData(m_StrmSrv.AllQImsgs, testName);
                // fWApiResets runs after the traces and logs are written and before the task
                // status is reported.
                fWApiResets();
                // "STOPPED" is reported only when all three DMA tasks are null. A task that
                // exists, even one that has completed, reports "STARTED", and its Status is logged
                // beside it.
                var curstreamsrv = "STARTED";
                if ((m_StrmSrv.Dma0Task == null) && (m_StrmSrv.Dma1Task == null) && (m_StrmSrv.Dma2Task == null))
                    curstreamsrv = "STOPPED";
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AlertMessage, String.Format("####  STREAMER: {0}, QIMsgTask: {1}, CoilADC Task: {2}, RectifiedADC Task: {3}  ####", curstreamsrv,
                          m_StrmSrv.Dma0Task?.Status, m_StrmSrv.Dma1Task?.Status, m_StrmSrv.Dma2Task?.Status));

            }
            catch (Exception ex)
            {
                // The exception is logged together with the task statuses and is not rethrown, so
                // callers see a normal return.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AlertMessage,
                                String.Format("####  STREAMER: EXCEPTION, QIMsgTask: {0}, CoilADC Task: {1}, RectifiedADC Task: {2}  ####",
                                m_StrmSrv.Dma0Task?.Status, m_StrmSrv.Dma1Task?.Status, m_StrmSrv.Dma2Task?.Status));
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AlertMessage, this.GetType().Name + "-> Stop_Service()" + ex?.ToString());
            }
            finally
            {
                // The finally block clears these four per-test flags whether the stop succeeded or
                // threw.
                QIHelper.enableFop256CyclesAssertion = false;
                QIHelper.isRectifiedAndReceivePower = false;
                QIHelper.isCoilpkpkEnabled = false;
                QIHelper.isASKPktErrorEnabled = false;
            }

        }
        /// <summary>
        /// Sets the power profile for the DUT and coil, snapshots the streamer's counts, resets the
        /// subtest message counter and then starts the test through the tester API. Nothing is
        /// returned, so callers cannot see whether the start succeeded.
        /// </summary>
        public void StartTestCase(int itestId, int iSubtestId = 1, AppFrameWork.CoilType coilType = AppFrameWork.CoilType.ExitingCoil, bool SetPotentialPowerVal = false, bool ClearTestBeforeStart = true, bool enableCoilSelection = true)
        {
            // With a forced stop pending, nothing is configured and no count is snapshotted.
            if (CommonHelper.ForceStoptestCase)
                return;
            bool profileup = false;
            // Here profileup is true only for the _25W_ profile.
            if (QIHelper._dutProfile == AppFrameWork.DutProfile._25W_) profileup = true;
            // Because && binds tighter than ||, this reads as (coil between MP_A6 and MP_05, but
            // not MP_A11) or BP_LP. The range test depends on the numeric order of CoilType. For
            // example, MP_A11 keeps a 25W profile, while BP_LP always forces it off.
            if ((coilType >= AppFrameWork.CoilType.MP_A6) && (coilType <= AppFrameWork.CoilType.MP_05) && coilType != AppFrameWork.CoilType.MP_A11 || coilType == AppFrameWork.CoilType.BP_LP)
            {
                profileup = false;
            }
            // The cable length is configured with false before the profile update.
            objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureCableLength(false);
            objTester.ObjTesterAPI.ObjCommonAPILib.UpdatepowerProfile(profileup);
            // These counts are the starting indices for the later searches in GetupdatedQImsgs,
            // Getupdatedmsgs, GetUpdatedMsgs_DRX002 and GetupdatedmsgsforPre_Inpow. Taking them
            // here means only messages that arrive after this point are searched.
            QImsgCount = m_StrmSrv.QiMsgList.Count;
            FWassertionsCount = m_StrmSrv.FWAserMsgList.Count;
            AllmsgCount = m_StrmSrv.AllQImsgs.Count;
            m_StrmSrv.m_objStreamerData.objProtocolDecode.ResetSubtestCaseMsgCount();
            objTester.ObjTesterAPI.StartTestCase(itestId, iSubtestId, coilType, SetPotentialPowerVal, ClearTestBeforeStart, enableCoilSelection);
        }

        /// <summary>
        /// Returns false on a forced stop. Otherwise it returns the tester API's result, after it
        /// has decided whether the SSV check is enabled and with what target and tolerance.
        /// </summary>
        public bool StartTestCase_V_1_3(int itestId = 0, AppFrameWork.CoilType coilType = default, AppFrameWork.SectionID ID = default, bool SetPotentialPowerVal = false, bool ClearTestBeforeStart = true
            , List<Byte> AdditionalBytes = null, bool ISconfigmorethan1packet = false, int packetcount = -1, bool enableCoilSelection = true, int testStopTimer = 0, bool enableRandomDataPayload = false, bool FastFSK = false, int subTestID = -1, QISpecVersion SpecVer = QISpecVersion.V_1_3)
        {
            if (CommonHelper.ForceStoptestCase)
                return false;
            bool profileup = false;
            // Unlike StartTestCase, any profile other than _15W_ raises the profile, not only
            // _25W_.
            if (QIHelper._dutProfile != AppFrameWork.DutProfile._15W_) profileup = true;
            if ((coilType >= AppFrameWork.CoilType.MP_A6) && (coilType <= AppFrameWork.CoilType.MP_05) && coilType != AppFrameWork.CoilType.MP_A11 || coilType == AppFrameWork.CoilType.BP_LP)
            {
                profileup = false;
            }
            // A random PRMC code is configured before every start in this path.
            objTester.ObjTesterAPI.ObjCommonAPILib.ConfigurePRMCCode(ModuleHelperTPR.GetRandomPRMC());
            // With profileup false, an extra false is passed to UpdatepowerProfile. With profileup
            // true, the single-argument form is used.
            if (profileup)
                objTester.ObjTesterAPI.ObjCommonAPILib.UpdatepowerProfile(profileup);
            else
                objTester.ObjTesterAPI.ObjCommonAPILib.UpdatepowerProfile(profileup, false);

            QImsgCount = m_StrmSrv.QiMsgList.Count;
            FWassertionsCount = m_StrmSrv.FWAserMsgList.Count;
            AllmsgCount = m_StrmSrv.AllQImsgs.Count;
            m_StrmSrv.m_objStreamerData.objProtocolDecode.ResetSubtestCaseMsgCount();
            // These defaults (disabled, 0, 10) are what the tester receives unless the
            // optimum-coil branch below enables the check.
            bool isSSVMAX_Enable = false;
            double SSV_optimal_Value = 0;
            int SSV_percent = 10;
            // The configured isOptimumCoilEnable is only a starting value. The mode checks below
            // can turn it off for this call without changing the configuration.
            bool isOptimumCoilEnable = AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable;
            AppFrameWork.Notals valmedexInfo = default(AppFrameWork.Notals);
            // The >= test depends on the numeric order of QIAppMode: MPP_15W and every mode
            // declared after it skip the SSV check.
            if (QIHelper.QIAppmode >= AppFrameWork.QIAppMode.MPP_15W)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AlertMessage, "skipping SSV data check for FW to initiate test case sequence - spec ver > 2.3");
                isOptimumCoilEnable = false;
            }
            else if (QIHelper.QIAppmode == AppFrameWork.QIAppMode.EPP_V2_0 || QIHelper.QIAppmode == AppFrameWork.QIAppMode.BPP_V1_3 || QIHelper.QIAppmode == AppFrameWork.QIAppMode.EPP_V1_3 || QIHelper.QIAppmode == AppFrameWork.QIAppMode.EPP_15W)
            {
                // When the valmedex map is null or has no entry, the check stays enabled. A found
                // entry disables it only while isActive is set.
                if ((AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.valmedex?.TryGetValue(AppFrameWork.ValmedexNumber.Valmedex_240627_1, out valmedexInfo) ?? false) && valmedexInfo.isActive)
                {
                    // Only the listed EPP/BPP modes reach this check. Any other mode below MPP_15W
                    // keeps the configured setting.
                    isOptimumCoilEnable = false;
                    FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AlertMessage, "As per Valmedex 240627-1 skipping SSV data check for FW to initiate test case sequence");
                }
            }

            // The current test enum decides, through GetSSCheckfromEnum, whether this test wants
            // the SSV check.
            ComplianceTestEnum z = CommonHelper.PresentExecuTestEnum;
            if (isOptimumCoilEnable)
            {
                // The SSV target comes from the current test's OCP value, or 0 when that is null.
                // The tolerance here is 10, whereas PrerequisitesForStartTestCase uses 7.
                if (AppFrameWork.EnumHelper.GetSSCheckfromEnum(z))
                {
                    isSSVMAX_Enable = true;
                    SSV_optimal_Value = AppFrameWork.AppController.currentTestcaseOCP?.value ?? 0;
                    SSV_percent = 10;
                }
            }

            return objTester.ObjTesterAPI.StartTestCase_V_1_3(itestId, coilType, ID, SetPotentialPowerVal, ClearTestBeforeStart, AdditionalBytes, ISconfigmorethan1packet, packetcount, enableCoilSelection, testStopTimer, enableRandomDataPayload, FastFSK, subTestID, isSSVMAX_Enable, SSV_optimal_Value, SSV_percent, SpecVer);
        }
        /// <summary>
        /// Raises the profile only for _25W_ and has no coil-type exclusion. It skips the
        /// cable-length and PRMC setup and uses no SSV settings, then starts a PPDE 1.0 section
        /// test.
        /// </summary>
        public void startTestCaseQuavilorPpdeV110(int itestId, AppFrameWork.CoilType coilType, AppFrameWork.SectionID_PPDE_1_0 ID, bool SetPotentialPowerVal = false, bool ClearTestBeforeStart = true, bool enableCoilSelection = true)
        {
            if (CommonHelper.ForceStoptestCase)
                return;
            bool profileup = false;
            if (QIHelper._dutProfile == AppFrameWork.DutProfile._25W_) profileup = true;
            else profileup = false;
            if (profileup)
                objTester.ObjTesterAPI.ObjCommonAPILib.UpdatepowerProfile(profileup);
            else
                objTester.ObjTesterAPI.ObjCommonAPILib.UpdatepowerProfile(profileup, false);

            QImsgCount = m_StrmSrv.QiMsgList.Count;
            FWassertionsCount = m_StrmSrv.FWAserMsgList.Count;
            AllmsgCount = m_StrmSrv.AllQImsgs.Count;
            m_StrmSrv.m_objStreamerData.objProtocolDecode.ResetSubtestCaseMsgCount();
            objTester.ObjTesterAPI.startTestCaseQuavilorPpdeV110(
                itestId, coilType, ID, SetPotentialPowerVal, ClearTestBeforeStart, enableCoilSelection);
        }

        /// <summary>
        /// Sets the profile like startTestCaseQuavilorPpdeV110 and snapshots the counts. It then
        /// passes the PPDE 2.0 section ID along with the optional extra bytes and packet settings.
        /// </summary>
        public void startTestCaseZaldeTec(int itestId, AppFrameWork.CoilType coilType, AppFrameWork.SectionID_PPDE_2_0 ID, bool SetPotentialPowerVal = false, bool ClearTestBeforeStart = true, bool enableCoilSelection = true,
            List<byte> AdditionalTestBytes = null, bool Configmorethan1packet = false, int PacketCount = -1)
        {
            if (CommonHelper.ForceStoptestCase)
                return;
            bool profileup = false;
            if (QIHelper._dutProfile == AppFrameWork.DutProfile._25W_) profileup = true;
            else profileup = false;
            if (profileup)
                objTester.ObjTesterAPI.ObjCommonAPILib.UpdatepowerProfile(profileup);
            else
                objTester.ObjTesterAPI.ObjCommonAPILib.UpdatepowerProfile(profileup, false);

            QImsgCount = m_StrmSrv.QiMsgList.Count;
            FWassertionsCount = m_StrmSrv.FWAserMsgList.Count;
            AllmsgCount = m_StrmSrv.AllQImsgs.Count;
            m_StrmSrv.m_objStreamerData.objProtocolDecode.ResetSubtestCaseMsgCount();
            objTester.ObjTesterAPI.startTestCaseZaldeTec(
                itestId, coilType, ID, SetPotentialPowerVal, ClearTestBeforeStart, enableCoilSelection, AdditionalTestBytes, Configmorethan1packet, PacketCount);
        }

        /// <summary>
        /// Leaves all count snapshots, the PRMC setup and the SSV decision to
        /// PrerequisitesForStartTestCase. It then returns the tester's result for the MPP start, or
        /// false on a forced stop.
        /// </summary>
        public bool startTestCase_MPP(int itestId, AppFrameWork.CoilType coilType, AppFrameWork.MPP_TestCase_Phase enPhase = AppFrameWork.MPP_TestCase_Phase.PlugFest_Tests, bool ClearTestBeforeStart = true,
                                        bool enableCoilSelection = true, List<byte> AdditionalTestBytes = null, int SubTestID = 0, int testStopTimer = 0,
                                        bool enableRandomData = false, bool enableRetry = true, int pingTimeout = -1)
        {
            if (CommonHelper.ForceStoptestCase)
                return false;
            bool isSSVMAX_Enable;
            double SSV_optimal_Value;
            int SSV_percent;
            // If PrerequisitesForStartTestCase throws inside, it logs the error and the SSV values
            // stay disabled with 0 and 0. Any counts already taken by then stay recorded.
            PrerequisitesForStartTestCase(out isSSVMAX_Enable, out SSV_optimal_Value, out SSV_percent);
            return objTester.ObjTesterAPI.startTestCaseMPP(itestId, coilType, enPhase, ClearTestBeforeStart, enableCoilSelection, AdditionalTestBytes,
                SubTestID, testStopTimer, enableRandomData, enableRetry, pingTimeout, isSSVMAX_Enable, SSV_optimal_Value, SSV_percent);
        }
        /// <summary>
        /// Same flow as startTestCase_MPP, using the 25W phase enum and passing isConfigBReq
        /// through.
        /// </summary>
        public bool startTestCase_MPP_25W(int itestId, AppFrameWork.CoilType coilType, AppFrameWork.MPP_TestCase_Phase_25W enPhase, bool ClearTestBeforeStart = true,
                                        bool enableCoilSelection = true, List<byte> AdditionalTestBytes = null, int SubTestID = 0, int testStopTimer = 0,
                                        bool enableRandomData = false, bool enableRetry = true, int pingTimeout = -1, bool isConfigBReq = false)
        {
            if (CommonHelper.ForceStoptestCase)
                return false;
            bool isSSVMAX_Enable;
            double SSV_optimal_Value;
            int SSV_percent;
            PrerequisitesForStartTestCase(out isSSVMAX_Enable, out SSV_optimal_Value, out SSV_percent);
            return objTester.ObjTesterAPI.startTestCaseMPP_25W(itestId, coilType, enPhase, ClearTestBeforeStart, enableCoilSelection, AdditionalTestBytes,
                SubTestID, testStopTimer, enableRandomData, enableRetry, pingTimeout, isSSVMAX_Enable,SSV_optimal_Value, SSV_percent,isConfigBReq);
            
        }

        /// <summary>
        /// Prepares the state shared by the MPP start methods. It sets every out value to disabled
        /// or 0 first, so callers always get defined values. It then snapshots the counts and
        /// resets the subtest counter, sets a random PRMC code, and only then decides on the SSV
        /// check.
        /// </summary>
        private void PrerequisitesForStartTestCase(out bool isSSVMAX_Enable, out double SSV_optimal_Value, out int SSV_percent)
        {
            isSSVMAX_Enable = false;
            SSV_optimal_Value = 0;
            SSV_percent = 0;
            try
            {
                QImsgCount = m_StrmSrv.QiMsgList.Count;
                FWassertionsCount = m_StrmSrv.FWAserMsgList.Count;
                AllmsgCount = m_StrmSrv.AllQImsgs.Count;
                m_StrmSrv.m_objStreamerData.objProtocolDecode.ResetSubtestCaseMsgCount();
                objTester.ObjTesterAPI.ObjCommonAPILib.ConfigurePRMCCode(ModuleHelperTPR.GetRandomPRMC());
                if (AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable)
                {
                    // Enum.Parse throws when CurrentTestID does not match the text of a
                    // ComplianceTestEnum member. The catch below then logs it, and the SSV check
                    // stays disabled.
                    ComplianceTestEnum testEnum = (ComplianceTestEnum)Enum.Parse(typeof(ComplianceTestEnum), QIHelper.CurrentTestID);
                    string coilPosition = AppFrameWork.EnumHelper.GetCoilPositionFromEnum(testEnum);
                    AppFrameWork.CoilType testCoilType = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testEnum, AppFrameWork.TestCaseAttributes.COIL_TYPE);
                    // The check is enabled only for a Center coil position, and only when no entry
                    // of _TestNotreqSSCheck appears as a substring of the test name or its group
                    // name. For example, an entry "ABC" excludes every test whose name contains
                    // "ABC".
                    if (coilPosition == AppFrameWork.EnumHelper.GetEnumDescription(AppFrameWork.CoilPositionField.Center, true)
                        && !QIHelper.brivatraTestDev_TPR._TestNotreqSSCheck.Any(x => testEnum.ToString().Contains(x))
                        && !QIHelper.brivatraTestDev_TPR._TestNotreqSSCheck.Any(y => AppFrameWork.EnumHelper.GetTestGroupEnum(testEnum).ToString().Contains(y)))
                    {
                        isSSVMAX_Enable = true;
                        // When currentTestcaseOCP is null, the ?? keeps the value set above, 0.
                        SSV_optimal_Value = AppFrameWork.AppController.currentTestcaseOCP?.value ?? SSV_optimal_Value;
                        // The MPP tolerance is 7, not the 10 used by StartTestCase_V_1_3.
                        SSV_percent = 7;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AlertMessage, System.Reflection.MethodBase.GetCurrentMethod().Name.ToString() + ex?.ToString());
            }
        }

        /// <summary>
        /// Turns an enum value into big-endian bytes, with leading zero bytes trimmed unless a
        /// count is given. BitConverter gives 8 bytes in machine order; on a little-endian machine,
        /// B[0] is the least significant byte.
        /// </summary>
        public List<byte> EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3 enumvar, int expectedbytes = -1)
        {
            List<byte> TotalData = new List<byte>();
            List<Byte> B = System.BitConverter.GetBytes((long)enumvar).ToList<Byte>();
            int i = 0;
            int MaxbyteNeed = 0;
            if (expectedbytes < 0)
            {
                // The scan stops at index 1, so at least one byte is always kept. For example,
                // 0x0102 gives B = [02,01,0,...]; the scan finds i = 1, takes [02,01] and reverses
                // it to [01,02]. A value of 0x05 gives [05].
                for (i = 7; i > 0; i--)
                {
                    if (B[i] == 0)
                        continue;
                    else
                    {
                        MaxbyteNeed = i;
                        break;
                    }
                }
            }
            else MaxbyteNeed = expectedbytes;
            TotalData.AddRange(B.GetRange(0, MaxbyteNeed + 1));
            TotalData.Reverse();
            return TotalData;
        }

        /// <summary>
        /// Maps a message header to a small code by ranges of MsgHeaderEnum_V_1_3, so it depends on
        /// the order in which that enum is declared. For example, Get_Status through
        /// Response_Status give 3, Send_B_Data gives 12, and any header outside the listed ranges
        /// falls back to 1.
        /// </summary>
        private int GetpayloadSize(MsgHeaderEnum_V_1_3 iheader)
        {
            int returnEnum = 0;
            if (iheader >= MsgHeaderEnum_V_1_3.Get_Identification && iheader <= MsgHeaderEnum_V_1_3.Response_Identification)
                returnEnum = 1;
            else if (iheader >= MsgHeaderEnum_V_1_3.Get_Configuration_1 && iheader <= MsgHeaderEnum_V_1_3.Response_Configuration_3)
                returnEnum = 2;
            else if (iheader >= MsgHeaderEnum_V_1_3.Get_Status && iheader <= MsgHeaderEnum_V_1_3.Response_Status)
                returnEnum = 3;
            else if (iheader >= MsgHeaderEnum_V_1_3.Get_Control_Error_16 && iheader <= MsgHeaderEnum_V_1_3.Set_Control_Error_18)
                returnEnum = 4;
            else if (iheader >= MsgHeaderEnum_V_1_3.Get_Control_Result && iheader <= MsgHeaderEnum_V_1_3.ResponseAndSetControl_Result)
                returnEnum = 5;
            else if (iheader >= MsgHeaderEnum_V_1_3.Get_Proprietary_Capability_Request_1 && iheader <= MsgHeaderEnum_V_1_3.Response_Proprietary_Capability_Request_3)
                returnEnum = 6;
            else if (iheader >= MsgHeaderEnum_V_1_3.Get_Proprietary_Data_Request && iheader <= MsgHeaderEnum_V_1_3.Response_Proprietary_Data_Request)
                returnEnum = 7;
            else if (iheader >= MsgHeaderEnum_V_1_3.Get_Basic_Authentication_Request && iheader <= MsgHeaderEnum_V_1_3.Basic_Authentication_Request_Change)
                returnEnum = 8;
            else if (iheader == MsgHeaderEnum_V_1_3.Send_B_Data)
                returnEnum = 12;
            else if (iheader == MsgHeaderEnum_V_1_3.Send_NB_Data)
                returnEnum = 16;
            else if (iheader == MsgHeaderEnum_V_1_3.Write_SS_with_Acknowledgement)
                returnEnum = 20;
            else returnEnum = 1;
            return returnEnum;
        }

        /// <summary>
        /// Counts StartUpConfigMsg entries in the given list, returning 0 for an empty list. A null
        /// list throws.
        /// </summary>
        public int GetValidPingcount(List<QIMsg> qIMsgs)
        {
            int PingCount = 0;
            for (int i = 0; i < qIMsgs.Count; i++)
            {
                if (qIMsgs[i].msgType == MsgType.StartUpConfigMsg)//StartUp config Msg
                {
                    PingCount++;
                }
            }
            return PingCount;
        }
        /// <summary>
        /// Same as GetValidPingcount, but counts SignalPingMsg entries.
        /// </summary>
        public int GetValidSSPingcount(List<QIMsg> qIMsgs)
        {
            int PingCount = 0;
            for (int i = 0; i < qIMsgs.Count; i++)
            {
                if (qIMsgs[i].msgType == MsgType.SignalPingMsg)//signal ping
                {
                    PingCount++;
                }
            }
            return PingCount;
        }
        /// <summary>
        /// Returns the QI messages from the test case's START assertion onward. The search for that
        /// assertion begins at FWassertionsCount, which the start methods snapshot. When no slice
        /// applies, it returns m_StrmSrv.QiMsgList itself rather than a copy, so changing the
        /// result changes the streamer's list; a GetRange slice is a separate list.
        /// </summary>
        public List<QIMsg> GetupdatedQImsgs()
        {
            List<QIMsg> tmpMsgList = new List<QIMsg>();
            int endIndex = 0;
            try
            {
                int assertionIndex = -1;
                // FindIndex throws when FWassertionsCount is larger than the list count. The catch
                // then returns the empty list created above.
                if (m_StrmSrv.FWAserMsgList.Count > 0)
                    assertionIndex = m_StrmSrv.FWAserMsgList.FindIndex(FWassertionsCount, x => x.msgCategory == AppFrameWork.MsgCategory.TestStatus && x.testStatus == AppFrameWork.TestStatus.START);

                if ((assertionIndex >= 0) && (assertionIndex < m_StrmSrv.FWAserMsgList.Count))
                {
                    var qimsgTemp = m_StrmSrv.FWAserMsgList[assertionIndex];
                    if (qimsgTemp.testStatus == AppFrameWork.TestStatus.START)
                    {
                        endIndex = m_StrmSrv.QiMsgList.Count;
                        // QImsgCount is reused to hold the first QI message whose GlobalPktIndex
                        // is at or after the START assertion's, or -1 when there is none. Its
                        // start-method snapshot is replaced.
                        QImsgCount = m_StrmSrv.QiMsgList.FindIndex(x => x.GlobalPktIndex >= qimsgTemp.GlobalPktIndex);
                        // The slice is used only when a start was found past index 0 and within
                        // the list. Otherwise the whole list is returned. With 100 messages and a
                        // start at 30, messages 30 to 99 are returned. With a start at 60,
                        // messages 60 to 99 are returned.
                        if ((QImsgCount > 0) && (QImsgCount < endIndex))
                            tmpMsgList = m_StrmSrv.QiMsgList.GetRange(QImsgCount, endIndex - QImsgCount);
                        else
                            tmpMsgList = m_StrmSrv.QiMsgList;
                    }
                    else
                        tmpMsgList = m_StrmSrv.QiMsgList;
                }
                else
                    tmpMsgList = m_StrmSrv.QiMsgList;
            }
            catch (Exception ex)
            {
                // After an exception, the result is whatever tmpMsgList held when it was thrown,
                // usually the empty new list.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AlertMessage, this.GetType().Name + "-> GetupdatedQImsgs()" + ex?.ToString());
            }

            return tmpMsgList;
        }

        /// <summary>
        /// MPP_TPR and C3_TPR are the only modes that fill the list; any other mode returns it empty.
        /// </summary>
        public List<AppFrameWork.iMsg> Getupdatedmsgs()// only new msg between start testcase end testcase
        {
            List<AppFrameWork.iMsg> tmpMsgList = new List<AppFrameWork.iMsg>();
            try
            {
                // A forced stop returns at once, without updating iFWmsupdateCount or clearing
                // IsSkip_testCase.
                if (CommonHelper.ForceStoptestCase)
                {
                    return tmpMsgList;
                }
                if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.MPP_TPR) //mpptesting
                {
                    tmpMsgList = mppTPR_FilterQimsgs();
                }
                else if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.C3_TPR)
                {
                    // In C3_TPR mode the optimum-coil setting picks the filter, and the empty list
                    // is handed to it as the starting value.
                    if (AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable)
                        tmpMsgList = UpdatedMessagesWhenActiveReferenceEnabled(tmpMsgList);
                    else
                        tmpMsgList = UpdatedMessagesWhenActiveReferenceDisabled(tmpMsgList); //legacy 
                }
                // iFWmsupdateCount records the assertion count after each completed call, and the
                // skip flag is cleared. An exception skips both steps.
                iFWmsupdateCount = m_StrmSrv.FWAserMsgList.Count;
                CommonHelper.IsSkip_testCase = false;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AlertMessage, this.GetType().Name + "-> Getupdatedmsgs()" + ex?.ToString());
            }
            return tmpMsgList;//Return appended msg list
        }
        /// <summary>
        /// Returns the messages from the first TestStatus START (matched by MsgDesc text, at or
        /// after AllmsgCount) up to and including Test_End. If no end is found, it returns
        /// everything to the end of the list. If no START is found, it returns an empty list.
        /// </summary>
        public List<AppFrameWork.iMsg> GetUpdatedMsgs_DRX002()
        {
            List<AppFrameWork.iMsg> tmpMsgList = new List<AppFrameWork.iMsg>();
            try
            {
                if (CommonHelper.ForceStoptestCase)
                {
                    return tmpMsgList;
                }
                int testcaseStartindex = m_StrmSrv.AllQImsgs.FindIndex(AllmsgCount, x => x.msgCategory == AppFrameWork.MsgCategory.TestStatus && x.MsgDesc == AppFrameWork.TestStatus.START.ToString());
                if (testcaseStartindex < 0)
                {
                    return tmpMsgList;
                }

                int endofthetestcase = m_StrmSrv.AllQImsgs.FindIndex(testcaseStartindex, x => x.msgCategory == AppFrameWork.MsgCategory.TestStatus && x.MsgDesc == AppFrameWork.TestStatus.Test_End.ToString());
                // The end is inclusive. For example, a start at 40 and an end at 55 give
                // GetRange(40, 16), which is messages 40 to 55. A start at 40 with no end, in a
                // list of 60, gives messages 40 to 59.
                tmpMsgList = (endofthetestcase > 0) ? m_StrmSrv.AllQImsgs.GetRange(testcaseStartindex, (endofthetestcase - testcaseStartindex) + 1) : m_StrmSrv.AllQImsgs.GetRange(testcaseStartindex, (m_StrmSrv.AllQImsgs.Count - testcaseStartindex));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AlertMessage, System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            return tmpMsgList;
        }

        /// <summary>
        /// Looks for a TestAction START marker first, then a TestStatus START marker, both searched
        /// from AllmsgCount. Unlike GetUpdatedMsgs_DRX002, it returns every message from
        /// AllmsgCount onward when no start is found, instead of an empty list.
        /// </summary>
        public List<AppFrameWork.iMsg> GetupdatedmsgsforPre_Inpow()// only new msg between start testcase end testcase
        {
            List<AppFrameWork.iMsg> tmpMsgList = new List<AppFrameWork.iMsg>();
            try
            {
                int endofthetestcase = -1;
                int testcaseStartindex = m_StrmSrv.AllQImsgs.FindIndex(AllmsgCount, x => x.msgCategory == AppFrameWork.MsgCategory.TestStatus && x.MsgDesc == AppFrameWork.TestAction.START.ToString()); //find testcase start 
                if (testcaseStartindex < 0)
                    testcaseStartindex = m_StrmSrv.AllQImsgs.FindIndex(AllmsgCount, x => x.msgCategory == AppFrameWork.MsgCategory.TestStatus && x.MsgDesc == AppFrameWork.TestStatus.START.ToString());
                // The start-to-end range is inclusive, as in GetUpdatedMsgs_DRX002. A missing end
                // takes the rest of the list.
                if ((testcaseStartindex >= 0) && (testcaseStartindex < m_StrmSrv.AllQImsgs.Count))
                {
                    endofthetestcase = m_StrmSrv.AllQImsgs.FindIndex(testcaseStartindex, x => x.msgCategory == AppFrameWork.MsgCategory.TestStatus && x.MsgDesc == AppFrameWork.TestStatus.Test_End.ToString());
                    if ((endofthetestcase > 0) && (endofthetestcase < m_StrmSrv.AllQImsgs.Count))
                    { tmpMsgList = m_StrmSrv.AllQImsgs.GetRange(testcaseStartindex, (endofthetestcase - testcaseStartindex) + 1); } //get new messages
                    else
                        tmpMsgList = m_StrmSrv.AllQImsgs.GetRange(testcaseStartindex, (m_StrmSrv.AllQImsgs.Count - testcaseStartindex)); //get new messages
                }
                else
                    tmpMsgList = m_StrmSrv.AllQImsgs.GetRange(AllmsgCount, (m_StrmSrv.AllQImsgs.Count - AllmsgCount)); //get new messages
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AlertMessage, System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            return tmpMsgList;//Return appended msg list
        }
        #region MPP_TxTests

        /// <summary>
        /// Function to get the QiMsgList between the test case start and TestStatus:End.
        /// </summary>
        /// <returns> iMsgList between the test case start and TestStatus:End.Otherwise returns all new messages</returns>
        private List<AppFrameWork.iMsg> mppTPR_FilterQimsgs()// only new msg between start testcase end testcase
        {
            List<AppFrameWork.iMsg> updateiMsgs;
            int endofthetestcase = -1;
            int testcaseStartindex = m_StrmSrv.AllQImsgs.FindIndex(AllmsgCount, x => x.msgCategory == AppFrameWork.MsgCategory.TestStatus && x.MsgDesc == AppFrameWork.TestAction.STARTTESTCASE.ToString()); //find testcase start 
            if (testcaseStartindex < 0)
                testcaseStartindex = m_StrmSrv.AllQImsgs.FindIndex(AllmsgCount, x => x.msgCategory == AppFrameWork.MsgCategory.TestStatus && x.MsgDesc == AppFrameWork.TestStatus.STREAMCOMPLETE.ToString());  //find streamcomplete
            if (testcaseStartindex < 0)
                testcaseStartindex = m_StrmSrv.AllQImsgs.FindIndex(AllmsgCount, x => x.msgCategory == AppFrameWork.MsgCategory.TestStatus && x.MsgDesc == AppFrameWork.TestAction.START.ToString()); //find testcase start, overlapping timer case handle
            if (testcaseStartindex < 0)
                testcaseStartindex = m_StrmSrv.AllQImsgs.FindIndex(AllmsgCount, x => x.msgCategory == AppFrameWork.MsgCategory.TestStatus && x.MsgDesc == AppFrameWork.TestStatus.START.ToString());  //find testcase start, overlapping timer case handle
            if ((testcaseStartindex >= 0) && (testcaseStartindex < m_StrmSrv.AllQImsgs.Count))
            {
                endofthetestcase = m_StrmSrv.AllQImsgs.FindIndex(testcaseStartindex, x => x.msgCategory == AppFrameWork.MsgCategory.TestStatus && x.MsgDesc == AppFrameWork.TestStatus.Test_End.ToString());//find testcase End
                // For example, a STARTTESTCASE at 10 with Test_End at 25 returns messages 10 to
                // 25. With no marker at all and AllmsgCount = 8 in a list of 30, it returns
                // messages 8 to 29.
                if ((endofthetestcase > 0) && (endofthetestcase < m_StrmSrv.AllQImsgs.Count))
                    updateiMsgs = m_StrmSrv.AllQImsgs.GetRange(testcaseStartindex, (endofthetestcase - testcaseStartindex) + 1); //get new messages
                else
                    updateiMsgs = m_StrmSrv.AllQImsgs.GetRange(testcaseStartindex, (m_StrmSrv.AllQImsgs.Count - testcaseStartindex)); //get new messages
            }
            else
                updateiMsgs = m_StrmSrv.AllQImsgs.GetRange(AllmsgCount, (m_StrmSrv.AllQImsgs.Count - AllmsgCount)); // (or) get new messages
            return updateiMsgs;
        }

        #endregion MPP_TxTests
    }
}
