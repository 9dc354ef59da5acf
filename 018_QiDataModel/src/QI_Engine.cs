/*
 * Builds and holds the application's engine: the constructor creates the framework host, prepares
 * configuration and property files, and fills the panel-model interfaces with either TPT or TPR
 * implementations depending on the host's AppMode. Later calls use the shared host
 * (FWAppObj.FWHost), its PropertyBag and the API engine obtained at startup, so the constructor
 * must run before any other member. InitializeC3HWComm opens tester communication and publishes
 * status, serial number, firmware and calibration details to the PropertyBag; on MPP_TPR it also
 * verifies the short fixture. Other members run or stop optimum coil positioning, prepare a test
 * run, load or save signal-capture files, and restore calibration memory-bank data from a binary
 * file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using AppFrameWork;
using CalibLibrary;
using CalibLibrary.SysData.Data.BaseClass;
using TelroTra;
using QiDataResultsModel;
using System.Collections.Generic;
using QiDataResultsModel.UIModels;
using System.Threading.Tasks;
using LordeLix;
using QiDataModelTPR;
using WelvoTra;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using DorvoNor;
using TelroTraTPR;
using WelriNo;
using Helper = CalibLibrary.Helper;
using MOIConfiguration = AppFrameWork.MOIConfiguration;


namespace QiDataModel
{
    /// <summary>
    /// Represents the QI Data Model layer
    /// </summary>
    public class QI_Engine
    {
        /// <summary>
        /// Set in the constructor from QIAPIEngine.GetQIAPIEngine(false); every hardware call in
        /// this class goes through it, so it must be non-null before InitializeC3HWComm or the
        /// coil-position methods run.
        /// </summary>
        public QIAPIEngine qIAPIEngine = null;
        /// <summary>
        /// Copied from the static m_controllerHelper of ModuleHelperTPT or ModuleHelperTPR, and
        /// read only after that helper has been constructed; InitializeC3HWComm uses its _engine in
        /// the TPR modes.
        /// </summary>
        public IcontrollerHelper _ControllerEngine = null;
        /// <summary>
        /// These nine panel models are all assigned together in one branch of the constructor, TPT
        /// or TPR, matching the AppMode; any that come after a constructor exception stay null.
        /// </summary>
        public iUIAppPanel _AppPanelModel = null;
        public iUIAuthenticationPanel _AuthenticationModel = null;
        public iUIConnectionSetup _ConnectionSetupModel = null;
        public iUICustomAPIConfiguration _CustomAPIConfigurtionModel = null;
        public iUIPlotController _PlotControllerModel = null;
        public iUIReportGeneration _ReportGenerationModel = null;
        public iUIReportViewer _ReportsViewerModel = null;
        public iUIResultsController _ResultsControllerModel = null;
        public iUITestConfiguration _TestConfigurationModel = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="QI_Engine"/> class.
        /// </summary>
        /// <param name="AppMode">Application mode.</param>
        public QI_Engine(string AppMode = "")
        {

            // Any exception is caught and logged, so construction never throws; fields assigned
            // after the failing step keep their null defaults.
            try
            {


                // Host object Creation.
                Host FWNativeAppobj = new Host(AppMode);
                // The host is published to the shared FWAppObj before StaticHelpers.Initialize and
                // every later step, because all of them read FWAppObj.FWHost.
                FWAppObj.FWHost = FWNativeAppobj;

                //Initialize static helpers
                StaticHelpers.Initialize(FWNativeAppobj);

                // The configuration file is created first so that LoadCfgProperty below has a file
                // to read the QI_LOG_PATH item from.
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();

                FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.QI_LOG_PATH, false);

                qIAPIEngine = QIAPIEngine.GetQIAPIEngine(false);

                CommonHelper.GRLplot.ShowPlot(null, "");

                StaticHelpers.DeleteAppTempFiles();

                // Only C3_TPT and MPP_TPT take the TPT branch; every other mode, including C3_TPR
                // and MPP_TPR, gets the TPR models.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                {
                    ModuleHelperTPT TPTModuleHelper = new ModuleHelperTPT(AppMode);

                    // The static m_controllerHelper is read after ModuleHelperTPT is constructed;
                    // the local variable itself is not used again.
                    _ControllerEngine = ModuleHelperTPT.m_controllerHelper;
                    _AppPanelModel = new AppPanelTPT(); //?tpr can share common model for some panels
                    _AuthenticationModel = new AuthenticationPanelTPT();
                    _ConnectionSetupModel = new ConnectionSetupTPT();
                    _CustomAPIConfigurtionModel = new CustomAPIConfigurationTPT();
                    _PlotControllerModel = new PlotControlTPT();
                    _ReportGenerationModel = new ReportsGenerationTPT();
                    _ReportsViewerModel = new ReportsViewerTPT();
                    _ResultsControllerModel = new ResultsControllerTPT();
                    _TestConfigurationModel = new TestConfigurationTPT();
                }
                else
                {

                    ModuleHelperTPR TPTModuleHelper = new ModuleHelperTPR(AppMode);

                    // Same pattern as the TPT branch: the static controller helper of
                    // ModuleHelperTPR is read after the helper is constructed.
                    _ControllerEngine = ModuleHelperTPR.m_controllerHelper;
                    _AppPanelModel = new AppPanelTPR(); //?tpr can share common model for some panels
                    _AuthenticationModel = new AuthenticationPanelTPR();
                    _ConnectionSetupModel = new ConnectionSetupTPR();
                    _CustomAPIConfigurtionModel = new CustomAPIConfigurationTPR();
                    _PlotControllerModel = new PlotControlTPR();
                    _ReportGenerationModel = new ReportsGenerationTPR();
                    _ReportsViewerModel = new ReportsViewerTPR();
                    _ResultsControllerModel = new ResultsControllerTPR();
                    _TestConfigurationModel = new TestConfigurationTPR();


                    // The notice is shown on a thread-pool task so that the message box does not
                    // block construction; its exceptions are caught inside the task and logged,
                    // because nothing awaits the task.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        Task.Run(() =>
                        {
                            try
                            {
                                ShowImportantNotice();
                            }
                            catch (Exception ex)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.V0, "Failed to show important notice on startup.", ex);
                            }
                        });
                    }
                }

                // The property file is loaded and then written straight back, so the saved file
                // reflects the current PropertyBag contents before the model values below are
                // assigned.
                FWAppObj.FWHost.PropertyBag._LoadProperyFile();
                FWAppObj.FWHost.PropertyBag.SavePropertyFile();


                AssignQIConfigValuesWhenAppLoaded();
                // Debug logging is read from the DEBUG_LOG property only for C3_TPT and MPP_TPR;
                // when it is on, decoded BMC packet logging is turned on too.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    FWAppObj.FWHost.enableDebugLog =
                        FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DEBUG_LOG);

                    if (FWAppObj.FWHost.enableDebugLog)
                        FWAppObj.FWHost.PacketDataManager.m_LogBMCDecoded = true;
                }
            }
            catch (Exception ex)
            {
                // *** log Error
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.V0, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Assigns the qi configuration values when application loaded.
        /// </summary>
        private void AssignQIConfigValuesWhenAppLoaded()
        {

            // Only MPP_TPR stores a new ExerciserRetainValueModel under RetainValues; in every
            // other mode the method does nothing.
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.RetainValues, new ExerciserRetainValueModel());

        }

        /// <summary>
        /// Initializes the qi comm.
        /// </summary>
        public void InitializeC3HWComm(string C3IpAddress, bool IsResetNeeded)
        {
            // Opens hardware communication first; the connection state it leaves on the host
            // decides whether any tester commands are sent below.
            ModuleHelper.InitHWCommunication(C3IpAddress);


            // Stays false unless the Ethernet link is CONNECTED and ReadControllerVersion
            // succeeds, so a dropped link and a failed version read both end in the disconnected
            // branch at the bottom.
            bool controllerVersion = false;

            if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.CONNECTED)
            {
                // A system reset is sent only when the caller asks for it, and before the buffer
                // size and configuration calls so that those apply to the reset tester.
                if (IsResetNeeded)
                    qIAPIEngine.m_CommonAPIcontroller.System_Reset();

                qIAPIEngine.m_CommonAPIcontroller.SetStreamerBufferSize(STREAMER_BUFFER_SIZE.MAX);
                // The TPR modes reset their configuration APIs through the controller engine built
                // in the constructor.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    _ControllerEngine._engine.ResetconfiguraitonAPIs();
                controllerVersion = qIAPIEngine.m_CommonAPIcontroller.ReadControllerVersion();
            }
            C3HWConnStatus C3HWStatus = C3HWConnStatus.DISCONNECTED;
            if (controllerVersion)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.V1, "Connected Tester Ethernet port. SW version- " + FWAppObj.FWHost.SWVersion + "; FW version- " + EthernetEngine.FwVersion);

                C3HWStatus = C3HWConnStatus.Connected;
                String C3FWversion = EthernetEngine.FwVersion;
                String C3SerialNo = qIAPIEngine.m_CommonAPIcontroller.GetControllerSerialNo();

                // An empty serial number is treated as a failed connection: the else branch writes
                // the same placeholder values as a failed link.
                if (C3SerialNo != "")
                {
                    qIAPIEngine.m_CommonAPIcontroller.SetStreamerBufferSize(STREAMER_BUFFER_SIZE.MAX);
                    if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        qIAPIEngine.qiApiLib_TPR.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();
                    }

                    // Only MPP_TPR checks the short fixture, and it sets custom mode again
                    // afterwards because the fixture check can run firmware-update commands.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        // as per TUV req (IEC 62368 needs short fixture connection within QI app)
                        FWAppObj.FWHost.IsShortFixtureConnected = CheckShortFixtureStatus();

                        qIAPIEngine.qiApiLib_TPR.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();// re-enabling after eload update

                        //EE Thermal Stress Test
                        if (DecodeHelper.DecodedAppmode == QIAppMode.CUSTOM_MPP_1_05_MATRIX_MODE ||
                            DecodeHelper.DecodedAppmode == QIAppMode.CUSTOM_MPP_2_05_MULTI_COIL_MODE)
                            qIAPIEngine.qiApiLib_TPR.ObjTesterAPI.PutDeltaPLoss(true, 1);
                    }

                    // Publishes the license list held by AppController.LicenseInfo once the tester
                    // is confirmed.
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_LicenseList,
                        AppController.LicenseInfo.C3LicenseList);

                    // Stays DateTime.Now unless valid calibration data was read; C3_TPR reads the
                    // board calibration data and every other mode reads the _Mpp calibration data.
                    DateTime manufactureDate = DateTime.Now;
                    if (FWAppObj.FWHost.RTDataManager.IsValidCalibrationDataRead)
                    {
                        if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                        {
                            manufactureDate = TelroTra.CommonAPILib.BoardCaliData.Systemdata.Manufacturing_Date;
                        }
                        else
                        {
                            manufactureDate = TelroTra.CommonAPILib.BoardCaliData_Mpp.Systemdata.Manufacturing_Date;
                        }
                    }

                    // The part before the first dot is the numeric serial, e.g. "123.4" gives
                    // "123"; a string without a dot gives the whole string.
                    string[] splitarrSerialNo = C3SerialNo.Split('.');

                    // A non-numeric part makes TryParse fail and leaves 0, which lands in the
                    // fallback branch like an actual zero.
                    int.TryParse(splitarrSerialNo[0], out int testerserialNumber);
                    // Example: "123.4" with manufacture year Y becomes the fixed prefix followed
                    // by Y and 123, with a C3_TPR-specific prefix and an "-MP-" prefix for the
                    // other modes; "0.4" or "AB.4" becomes "000-000-000-0" or "000-000-000-AB".
                    if (testerserialNumber > 0)
                    {
                        if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                        {
                            C3SerialNo = "QTL-C3-" + manufactureDate.Year.ToString() + splitarrSerialNo[0];
                        }
                        else
                        {
                            C3SerialNo = "QTL-C3-MP-" + manufactureDate.Year.ToString() + splitarrSerialNo[0];
                        }
                    }
                    else
                        C3SerialNo = "000-000-000-" + splitarrSerialNo[0];

                    string EloadFWversion = qIAPIEngine.m_CommonAPIcontroller.ReadEloadVersion();
                    // The short-circuit board version is the value last stored on the host; on
                    // MPP_TPR it comes from the fixture check above.
                    string StringShortcircuitFWversion = FWAppObj.FWHost.ReadShortcircuitBoardFWVersion.ToString();

                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_TesterStatus, C3HWStatus);

                    // Written as "controller / eload" first and then replaced on MPP_TPR with a
                    // third part, the short-circuit board version.
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_FirmwareVersion, C3FWversion + " / " + EloadFWversion);

                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                        FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_FirmwareVersion, C3FWversion + " / " + EloadFWversion + " / " + StringShortcircuitFWversion);

                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_SerialNumber, C3SerialNo);

                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C3_DATA_AVAILABILE, FWAppObj.FWHost.RTDataManager.IsValidCalibrationDataRead);
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_C3IpAddress, C3IpAddress);
                    // The port is always published as the fixed string "5002", whatever port
                    // InitHWCommunication used.
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_C3PortNumber, "5002");

                    // Unlike the manufacture date, these are read without checking
                    // IsValidCalibrationDataRead; a mode not listed below keeps DateTime.Now for
                    // both.
                    DateTime CalibrationDate = DateTime.Now;
                    DateTime CalibrationDue = DateTime.Now;
                    if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                    {
                        CalibrationDate = TelroTra.CommonAPILib.BoardCaliData.Systemdata.Calibration_Date.Date;
                        CalibrationDue = TelroTra.CommonAPILib.BoardCaliData.Systemdata.Calibration_Due.Date;
                    }
                    else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR ||
                             FWAppObj.FWHost.AppMode == AppModule.C3_TPT ||
                             FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                    {
                        CalibrationDate = TelroTra.CommonAPILib.BoardCaliData_Mpp.Systemdata.Calibration_Date.Date;
                        CalibrationDue = TelroTra.CommonAPILib.BoardCaliData_Mpp.Systemdata.Calibration_Due.Date;
                    }

                    // The calibration date is formatted by CommonHelper.convertcalibdate, while
                    // the due date uses the current culture's long date pattern.
                    string CalibrationDateString = CommonHelper.convertcalibdate(CalibrationDate);
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C3_CalibrationData, CalibrationDateString);
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C3_CalibrationDueData,
                        CalibrationDue.ToLongDateString());

                    // TryParse sets the value to 0 when the eload version text is not a number in
                    // the current culture, e.g. "1.25" gives 1.25 and "-" gives 0.
                    double EloadFWversiond;
                    double.TryParse(EloadFWversion, out EloadFWversiond);
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C3_BB_FW_VERSION, EloadFWversiond);
                }
                else
                {
                    // Connected but no serial number: the placeholders below mark the tester as
                    // disconnected for the UI.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.V1, "Ethernet port Initialization Failed.");
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_TesterStatus, C3HWConnStatus.DISCONNECTED);
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_FirmwareVersion, "- / -");
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_SerialNumber, "-");
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C3_DATA_AVAILABILE, FWAppObj.FWHost.RTDataManager.IsValidCalibrationDataRead);
                }
            }
            else
            {
                // Link not connected or controller version not read: same placeholders as above,
                // and no tester command is sent.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.V1, "Ethernet port Initialization Failed.");
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_TesterStatus, C3HWConnStatus.DISCONNECTED);
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_FirmwareVersion, "- / -");
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_SerialNumber, "-");
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C3_DATA_AVAILABILE, FWAppObj.FWHost.RTDataManager.IsValidCalibrationDataRead);
            }
        }

        /// <summary>
        /// Returns true when the short fixture answers with a firmware version above 0, or when the
        /// fallback SSBL check matches; any exception gives false.
        /// </summary>
        private bool CheckShortFixtureStatus()
        {
            bool result = false;
            try
            {

                // For the duration of the check the expected SSBL version is "1_0_0" and
                // IsNotEloadUpdate is set; CheckShortFixtureSSBLVersion compares against this
                // value.
                FWAppObj.FWHost.SSBL_ShortFixtureVersion = "1_0_0";  // Based on sprint1 discussions we early the SSBL version
                FWAppObj.FWHost.IsNotEloadUpdate = true;  // Based on sprint1 discussions we early the SSBL version
                ReadShortFixtureVersion();

                // A version above 0.0 means ReadShortFixtureVersion got an answer in one of its
                // two attempts.
                if (FWAppObj.FWHost.ReadShortcircuitBoardFWVersion > 0.0)
                {
                    result =
                    true;
                }
                else
                {
                    // Waits one second before falling back to the SSBL mode check.
                    Helper.HelperModule.Sleep(1000);
                    result = CheckShortFixtureSSBLVersion();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.V1, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                // Runs on success, failure and exception, so the host always leaves this method
                // with "E_4_0" and IsNotEloadUpdate false.
                FWAppObj.FWHost.SSBL_ShortFixtureVersion = "E_4_0";
                FWAppObj.FWHost.IsNotEloadUpdate = false;
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the version read in SSBL mode equals the host's current
        /// SSBL_ShortFixtureVersion; exceptions are logged and give false.
        /// </summary>
        private bool CheckShortFixtureSSBLVersion()
        {
            bool result = false;
            try
            {
                Get_Mode getMode = qIAPIEngine.m_CommonAPIcontroller.GeneralGETAPI(
                    GetStatusOperation.FW_MODE);

                // Continues only when the firmware mode is SSBLMODE or UNKNOWN; any other reported
                // mode returns false without sending firmware commands.
                if (getMode != Get_Mode.SSBLMODE && getMode != Get_Mode.UNKNOWN) return false;

                // Two firmware-mode commands without a file, then a two-second pause, come before
                // the version request; the same pair with FMBL for both follows it.
                qIAPIEngine.m_CommonAPIcontroller.General_FirmwareUpdate(null, Firmware_Mode_Selection.ESBL,
                    Program_Mode_Selection.SMBL);
                qIAPIEngine.m_CommonAPIcontroller.General_FirmwareUpdate(null, Firmware_Mode_Selection.SMFW_C1,
                    Program_Mode_Selection.FMBL);
                Helper.HelperModule.Sleep(2000);

                string SSBLVersion = qIAPIEngine.m_CommonAPIcontroller.InitiateSSBLVersion();

                qIAPIEngine.m_CommonAPIcontroller.General_FirmwareUpdate(null, Firmware_Mode_Selection.ESBL,
                    Program_Mode_Selection.FMBL);
                qIAPIEngine.m_CommonAPIcontroller.General_FirmwareUpdate(null, Firmware_Mode_Selection.SMFW_C1,
                    Program_Mode_Selection.FMBL);
                Helper.HelperModule.Sleep(2000);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.V1,
                    "SSBL Version read :  " + SSBLVersion + " and ShortFixture Version : " +
                    FWAppObj.FWHost.SSBL_ShortFixtureVersion);
                // Plain string equality, so "1_0_0" matches only that exact text.
                result = SSBLVersion == FWAppObj.FWHost.SSBL_ShortFixtureVersion;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.V1,
                    $"Compared value : {result}");

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.V1, StaticHelpers.GetCurrentClassMethodName(ex));

            }

            return result;
        }

        /// <summary>
        /// Makes at most two read attempts and stops at the first version above 0.0; that version
        /// is then also published to the PropertyBag.
        /// </summary>
        private void ReadShortFixtureVersion()
        {
            try
            {
                for (int retryCount = 0; retryCount < 2; retryCount++)
                {
                    // Each attempt overwrites the host value, so after two failures it holds the
                    // last attempt's result.
                    FWAppObj.FWHost.ReadShortcircuitBoardFWVersion =
                        qIAPIEngine.qiApiLib_TPR.ObjTesterAPI.readShortFixtureFWVersionToSW();

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.V1,
                        $"Short Fixture Board FW Version - attempt : {retryCount} - " +
                        FWAppObj.FWHost.ReadShortcircuitBoardFWVersion);

                    if (FWAppObj.FWHost.ReadShortcircuitBoardFWVersion > 0.0)
                    {
                        FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.READ_SHORT_FIXTURE_FW_VERSION,
                            FWAppObj.FWHost.ReadShortcircuitBoardFWVersion);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the attempts at once; the host keeps whatever value was last
                // stored.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.V1, StaticHelpers.GetCurrentClassMethodName(ex));

            }
        }



        /// <summary>
        /// Deserializes the meta data offline.
        /// </summary>
        public void DeserializeMetaDataOffline()
        {
            // Reads from a fixed path; when the file is absent m_MemBank_MPP is left as it was.
            string path = @"C:\QTL\AppData\MemBankData.bin";
            IFormatter formatter = new BinaryFormatter();

            if (File.Exists(path))
            {
                using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // The cast throws InvalidCastException if the file holds another type, and the
                    // exception reaches the caller because nothing here catches it.
                    FWAppObj.FWHost.RTDataManager.m_MemBank_MPP =
                        (List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>>)formatter.Deserialize(stream);
                }
            }

        }

        /// <summary>
        /// Clears the previous run's data, status, test list and counts, runs coil positioning
        /// synchronously and marks the host READY; there is no try/finally, so an exception leaves
        /// HostState BUSY.
        /// </summary>
        public void PutOptimumCoilPosition(MOIConfiguration.CoilOptimumModel coilOptimum)
        {
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            FWAppObj.FWHost.HostState = HostState.BUSY;
            StatusWindow.Clearresults();
            CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            //clear previous result status
            CommonHelper.TestResultSummary.AddTestResultsCount(0, 0, 0, 0, 0);

            // The TPR branch is taken only for MPP_TPR in an MPP TPR QI mode; every other case
            // clears the previous TPT test case first.
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR && QIHelper.isMPPTPRQIAPPMode())
            {
                OptimumCoilPosition objmoistrengthtpr =
                    new OptimumCoilPosition(coilOptimum);
                objmoistrengthtpr.GetoptimumPosition(coilOptimum);
            }
            else
            {
                OptimumCoilPosition objmoistrengthtpt =
                    new OptimumCoilPosition(coilOptimum);
                qIAPIEngine.qiApiLib_TPT.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                objmoistrengthtpt.GetoptimumPosition(coilOptimum);
            }
            FWAppObj.FWHost.HostState = HostState.READY;
        }
        /// <summary>
        /// Stops coil positioning and returns the host to READY; only C3_TPT uses the TPT library,
        /// and every other mode, MPP_TPT included, takes the TPR calls.
        /// </summary>
        public void StopOptimumCoilPosition()
        {
            StatusWindow.DontOverwritestatus = false;
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
            {
                qIAPIEngine.qiApiLib_TPT.ObjTesterAPI.ObjCommonAPILib.OptimunmCoilPosistion(false, 0);
                ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.objtesterComm.Stop_Service("GetCoilOptimumPosition");
                qIAPIEngine.qiApiLib_TPT.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
            }
            else
            {
                // Packets of type RESPONSE_OPERATING are released back into the flow, then the
                // tester is returned to CTS mode.
                qIAPIEngine.qiApiLib_TPR.ObjTesterAPI.ObjCommonAPILib.RestrictPacketfromFlow(false,
                    MsgType.RESPONSE_OPERATING);
                qIAPIEngine.qiApiLib_TPR.ObjTesterAPI.ObjCommonAPILib.SetTester_CTS_Mode();
                // The GetCoilOptimumPosition service is stopped on the TPR controller only in
                // MPP_TPR.
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Stop_Service("GetCoilOptimumPosition");
                }
                qIAPIEngine.qiApiLib_TPR.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                qIAPIEngine.qiApiLib_TPR.ObjTesterAPI.ObjCommonAPILib.Set_FOD_STOP_AssertionMessage(false);
            }
            FWAppObj.FWHost.HostState = HostState.READY;
            StatusWindow.DontOverwritestatus = false;
        }
        /// <summary>
        /// Executes the test cases.
        /// </summary>


        public void ExecuteTestCases(int rerunCount = 1)
        {
            try
            {
                CommonHelper.ForceStoptestCase = false;
                FWAppObj.FWHost.isTekScopeFile = false;
                FWAppObj.FWHost.isADCTextFile = false;

                CommonHelper.PresentExecuTestEnum = ComplianceTestEnum.NONE;

                if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.DISCONNECTED)
                {
                    FWAppObj.FWHost.ShowMessage("Tester failed to establish Communication!. please check ethernet connection and re-run again.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                    return;
                }

                FWAppObj.FWHost.RTDataManager.ResetDataManager();
                FWAppObj.FWHost.HostState = HostState.BUSY;
                StatusWindow.Clearresults();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.V1, "QIengine : ExecuteTestCases() -> ", ex);
            }

        }

        /// <summary>
        /// Reloads a saved trace into the plot, then takes the first JSON file in the temp signal
        /// folder as the waveform test case, or sets it to null when there is none; always returns
        /// true.
        /// </summary>
        public bool LoadSignalCaptureFile(string strFilepath)
        {

            CommonHelper.GRLplot.reloadSavedTrace(strFilepath, false, false); //use spare plot control to reload
            // AppDataFolder is joined by plain concatenation, so it must end with a path separator
            // for the folder to be found.
            string QI_SavedJson_Path = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\Temp";

            // Directory.GetFiles throws if the folder is missing; the pattern "*.json*" also
            // matches names such as "a.json.bak", and the order of the returned files is not
            // guaranteed.
            string[] arrQiFiles = Directory.GetFiles(QI_SavedJson_Path, "*.json*");
            if (arrQiFiles.Length > 0)
            {
                if (File.Exists(arrQiFiles[0]))
                {
                    var tempString = File.ReadAllText(arrQiFiles[0]);
                    CommonHelper.TestObj_Waveform =
                       (TestCaseDetails)JSONSerializer.Deserialize(typeof(TestCaseDetails), tempString);
                }
            }
            else
                CommonHelper.TestObj_Waveform = null;

            return true;
        }

        /// <summary>
        /// Passes the directory, file name and copy-files text to the plot's SaveTrace and always
        /// returns true.
        /// </summary>
        public bool SaveCaptureFile(string strDir, string strflename, string strCopyfiles)
        {
            CommonHelper.GRLplot.SaveTrace(strDir, strflename, strCopyfiles);
            return true;
        }

        /// <summary>
        /// Shows a fixed two-part warning about design power and rectified-voltage limits; it runs
        /// on the background task started by the constructor for MPP_TPR.
        /// </summary>
        private void ShowImportantNotice()
        {
            string importantNoticeText =
                "For evaluation of > 25W designs (including future 50W), please contact the QTL team at support@qtl.example.\n" +
                "Note: Current support is limited with V-RECT ≤ 24V (Qi 2.2| Qi 2.3 compliance). Operation outside this range may result in inaccurate results or hardware damage.";
            FWAppObj.FWHost.ShowMessage(importantNoticeText,"Important Notice", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");

        }


    }
}
