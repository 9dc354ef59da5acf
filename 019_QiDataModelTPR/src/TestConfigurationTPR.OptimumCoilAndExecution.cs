/*
 * Exposes the entry points the UI calls for a TPR tester: counting and launching tests, listing
 * and saving the certification mode, reading and writing coil optimum positions, running the coil
 * optimum search, editing capabilities data and starting an FOD test. It keeps no state of its
 * own: everything passes through static holders such as QIHelper, CommonHelper, AppController,
 * StatusWindow and FWAppObj.FWHost, so the methods affect each other through those. PutOptimum
 * sets the host BUSY and starts the coil optimum service, and StopOptimumCoilPositionExecution
 * records the result and sets it READY again. PutCertificationFilter sets QIHelper.QIAppmode,
 * which PostTestListToExecute switches on to choose the test catalog. PostTestListToExecute does
 * nothing unless the host is READY, and StopTestExecution is what returns both host states to
 * READY after a run.
 */
using AppFrameWork;
using AppFrameWork.MOIConfiguration;
using TelroTraTPR;
using LordeLix;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using QiDataModelTPR.Helpers;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR
{
    public partial class TestConfigurationTPR : iUITestConfiguration
    {
        
        /// <summary>
        /// Returns how many test cases pass the default filter, or 0 when the filtered list is null
        /// or when anything throws; an exception is logged to the console with its class and method
        /// name and is not rethrown.
        /// </summary>
        public static int GetAllTestCount_TPR()
        {
            int Count = 0;
            try
            {
                TestCaseFilterInfo mqp = ModuleHelperTPR.GetDefaultTestCaseFilterInfo();
                Count = mqp.GetFilteredTestCases()?.Count ?? 0;
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CONSOLE, Ex.GetCurrentClassMethodName());
            }
            return Count;
        }

        /// <summary>
        /// Builds the description texts of the modes the user may pick, by casting each integer
        /// from 1 to 31 to QIAppMode and keeping a subset, so the list comes out in ascending enum
        /// value.
        /// </summary>
        public List<string> GetAppModeList()
        {           
            List<string> mylist = new List<string>();
            if(FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
            { 
                for (int i = 1; i <= 31; i++)
                {
                    // With Only_ThermomuxDevMode set, only value 1 is added, so the list has a
                    // single entry whatever the configuration file says.
                    if (FWAppObj.FWHost?.PropertyBag.GetPropertyValue(PropertyItem.Only_ThermomuxDevMode))
                    {
                        if (i == 1)
                        {
                            mylist.Add(EnumHelper.GetEnumDescription((QIAppMode)i, true));
                        }
                    }
                    else
                    {
                        // EnableQI_1_3_Mode is read with a default of false; when it is true,
                        // seven values are offered (1, 13, 14, 15, 25, 30, 31), otherwise only
                        // four (13, 25, 30, 31).
                        if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableQI_1_3_Mode, false))
                        {
                            if (i == 1 || i == 13 || i == 14 || i == 15 || i == 25 || i == 30 ||  i == 31)
                                mylist.Add(EnumHelper.GetEnumDescription((QIAppMode)i, true));
                        }
                        else
                        {
                            if (i == 13 || i == 25 || i == 30 || i == 31)
                                mylist.Add(EnumHelper.GetEnumDescription((QIAppMode)i, true));
                        }
                    }
                }
            }
            else
            {
                // Outside C3_TPR mode the list is fixed to the same four modes that
                // GetCertificationFilter accepts in FOD mode.
                mylist.Add(EnumHelper.GetEnumDescription(QIAppMode.FOD_2_0_PA, true));
                mylist.Add(EnumHelper.GetEnumDescription(QIAppMode.FOD_2_0_CA, true));
                mylist.Add(EnumHelper.GetEnumDescription(QIAppMode.FOD_1_3, true));
                mylist.Add(EnumHelper.GetEnumDescription(QIAppMode.ThermomuxStandAlone, true));
            }
            
            return mylist;
        }

        /// <summary>
        /// Returns copies of the stored coil optimum entries: each one is rebuilt as a new
        /// CoilOptimumModel with its four fields copied, so the returned items are separate objects
        /// from those in AppController.CoilOptimumPosition.
        /// </summary>
        public OptimumCoilValuesModel GetOptimumCoilValues()
        {
            OptimumCoilValuesModel values = new OptimumCoilValuesModel();
            foreach (CoilOptimumModel CoilOpt in AppController.CoilOptimumPosition)
            {
                CoilOptimumModel tempvalues = new CoilOptimumModel();
                tempvalues.coilType = CoilOpt.coilType;
                tempvalues.value = CoilOpt.value;
                tempvalues.max_SS_obtained_position = CoilOpt.max_SS_obtained_position;
                tempvalues.position = CoilOpt.position;
                values.CoilOptData.Add(tempvalues);
            }
            return values;
        }

        /// <summary>
        /// Clears the optimum position on the tester first, then replaces the local list with an
        /// empty one, and returns an empty model so the caller sees no coil data.
        /// </summary>
        public OptimumCoilValuesModel GetClearOptimumCoilValues()
        {
            testerAPI.ObjTesterAPI.ClearOptimumCoilPOsition();
            AppController.CoilOptimumPosition = new List<CoilOptimumModel>();
            OptimumCoilValuesModel values = new OptimumCoilValuesModel();
            return values;
        }

        /// <summary>
        /// Starts a coil optimum search for the given coil type. The Ethernet check comes before
        /// any reset, so a disconnected tester only shows a message and leaves all state as it was.
        /// Otherwise the host stays BUSY until StopOptimumCoilPositionExecution sets it READY.
        /// </summary>
        public void PutOptimum(CoilOptimumModel coilOptimum)
        {
            if(FWAppObj.FWHost.EthernetConnectionStatus==EthernetConnectionState.NOT_CONNECTED)
            {
                FWAppObj.FWHost.ShowMessage(@"Tester failed to establish Communication!. please check ethernet connection and re-run again.");
                return;
            }
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            FWAppObj.FWHost.HostState = HostState.BUSY;
            // Reset all the baselines
            QIHelper.SSvaluevalidation.Clear();
            StatusWindow.Clearresults();
            QIHelper.SignalStrengthvalue = 0;
            QIHelper.SignalStrengthVoltage = 0;
            // Logs the StatusWindow signal values as they stand after Clearresults and the
            // QIHelper resets above.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VERBOSE,
                $"signalStrengthValue : {StatusWindow.signalStrengthValue}\n" +
                $"SignalStrengthVoltage:{StatusWindow.SignalStrengthVoltage}\n" +
                $"MaxSignalStrengthValue:{StatusWindow.MaxSignalStrengthValue}\n" +
                $"MaxSignalStrengthVoltage:{StatusWindow.MaxSignalStrengthVoltage}\n");

            // For TPR
            CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            // Clears the test list and passes zero for all five result counts, so no earlier run's
            // figures remain during the search.
            CommonHelper.TestResultSummary.AddTestResultsCount(0, 0, 0, 0, 0);

            // The mismatch popup is updated for the requested coil before the engine is asked for
            // the optimum position of that same coil.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.UpdateCoilMismatchPopup(coilOptimum.coilType, true);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.GetCoilOptimumPosition(coilOptimum.coilType);
        }

        /// <summary>
        /// This method adds or updates information about caoil optimum position and baseline value
        /// </summary>
        /// <param name="coilValue"></param>
        public void PutOptimumCoilValues(OptimumCoilValuesModel coilValue)
        {            
            // The list is replaced, not merged, so any coil missing from coilValue is dropped.
            // Entries go in through AddOrUpdate keyed by coil type, and an empty or null position
            // is stored as AppController.defaultOptimumCoilPosition.
            AppController.CoilOptimumPosition = new List<CoilOptimumModel>();
            for (int i = 0; i < coilValue.CoilOptData.Count; i++)
            {
                AppController.CoilOptimumPosition.AddOrUpdate(coilValue.CoilOptData[i].coilType, coilValue.CoilOptData[i].value, coilValue.CoilOptData[i].max_SS_obtained_position, !string.IsNullOrEmpty(coilValue.CoilOptData[i].position) ? coilValue.CoilOptData[i].position : AppController.defaultOptimumCoilPosition);
            }
        }

        /// <summary>
        /// Ends the coil optimum search. MaxSignalStrengthValue must be stored for the selected
        /// coil before it is zeroed on the next line, or the recorded optimum would be 0. The
        /// method then stops the GetCoilOptimumPosition service, lifts the RX packet restriction,
        /// clears the previous test case and sets the host READY.
        /// </summary>
        public void StopOptimumCoilPositionExecution()
        {
            QIHelper.EnableCoiloptimumPositionbtn = false;
            StatusWindow.DontOverwritestatus = false;
            //Update the Coil Optimum data to static instance, so it can be used for cert testing.
            AppController.CoilOptimumPosition.AddOrUpdate(QIHelper.SelectedcoilTypeinFW, StatusWindow.MaxSignalStrengthValue, string.Empty, AppController.defaultOptimumCoilPosition);
            StatusWindow.MaxSignalStrengthValue = 0;
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Stop_Service("GetCoilOptimumPosition", null, false);
            QIHelper.SignalStrengthvalue = 0;
            QIHelper.SignalStrengthVoltage = 0;
            testerAPI.ObjTesterAPI.ObjCommonAPILib.RestrictPacketfromFlow(false, MsgType.RX);
            testerAPI.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            FWAppObj.FWHost.HostState = HostState.READY;
        }

        /// <summary>
        /// Hands the project configuration straight to CommonHelper.
        /// </summary>
        public void PutProjectFolder(ProjectConfiguration projFolder)
        {
            CommonHelper.PutProjectFolder(projFolder);
        }

        /// <summary>
        /// Builds the run list from the selected test names and starts execution. When HostState is
        /// not READY the call is ignored with no log or message. TestExecutionState is set BUSY
        /// here, separate from HostState.
        /// </summary>
        public void PostTestListToExecute(Int32 RerunCount, Boolean isTestConfigRun, List<string> selectedTestIds)
        {
            if (FWAppObj.FWHost.HostState == HostState.READY)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VERBOSE, $"At start - TC count {selectedTestIds.Count}");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VERBOSE, "Starttime at PostTestListToExecute" + DateTime.Now);
                FWAppObj.FWHost.TestExecutionState = HostState.BUSY;
                CommonHelper.RepeatCount = RerunCount;
                // Clearing IsProjFileloaded makes the project file be loaded again for a run
                // started from the test configuration.
                if (isTestConfigRun) // Setting this flag to reload project file. This helps when user gets CRL and clear results.
                {
                    CommonHelper.IsProjFileloaded = false;
                }
                // Flag for tests taken from AppController test case data
                CommonHelper.isTestConfigExecution = isTestConfigRun;

                // Reset the current test execution.
                CommonHelper.AllMoiTestList.Clear();
                // Both collections are emptied in place before being replaced below, so any other
                // reference to the old dictionaries also sees them empty.
                CommonHelper.AllAvailableTestList.Clear();

                // Reset the BRIVATRAPlot
                CommonHelper.GRLplot.ResetPlot(new List<MeasurementChannels>() { MeasurementChannels.ThermomuxAmbientTemeprature, MeasurementChannels.ThermomuxThermistorCold });
                FWAppObj.FWHost.PropertyBag.SavePropertyFile();

                Dictionary<QIAppMode, List<TestCaseDetails>> MoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
                Dictionary<QIAppMode, List<TestCaseDetails>> AllTestList = null;
                // Picks the test catalog for the mode last set by PutCertificationFilter. Any mode
                // not listed falls back to Get_All_C3Tests, the same as V_1_2_4.
                switch (QIHelper.QIAppmode)
                {
                    case QIAppMode.V_1_2_4:
                        AllTestList = ModuleHelperTPR.Get_All_C3Tests(true);
                        break;
                    case QIAppMode.V_1_3:
                        AllTestList = ModuleHelperTPR.Get_All_C3Tests_V1_3(true);
                        break;
                    case QIAppMode.V_1_3_3:
                    case QIAppMode.FOD_1_3:
                    case QIAppMode.FOD_2_0_PA:
                    case QIAppMode.FOD_2_0_CA:
                    case QIAppMode.V_2_0_1:
                    case QIAppMode.V_2_0_0:
                    case QIAppMode.V_2_1:
                    case QIAppMode.ThermomuxStandAlone:
                    case QIAppMode.ThermomuxLab:
                    case QIAppMode.ThermomuxStandAloneZ4:
                        AllTestList = ModuleHelperTPR.GetAllTestList(true, QIHelper.QIAppmode);
                        break;
                    case QIAppMode.Quavilor_PPDE:
                        AllTestList = ModuleHelperTPR.Get_All_PpdeTests(true);
                        break;
                    case QIAppMode.Quavilor_PPDE_2_0:
                        AllTestList = ModuleHelperTPR.Get_All_Ppde_2_0Tests(true);
                        break;
                    default:
                        AllTestList = ModuleHelperTPR.Get_All_C3Tests(true);
                        break;
                }
                CommonHelper.AllAvailableTestList = AllTestList;
                // For each mode, keeps only the tests whose TestName is in selectedTestIds and
                // sets both selection flags on them; modes with no match are left out. For
                // example, with selectedTestIds {"A"}, mode X holding A and B and mode Y holding
                // C, MoiTestList is {X: [A]}. Flags on tests that are not selected are not cleared
                // here.
                foreach (QIAppMode qIApp in AllTestList.Keys)
                {
                    List<TestCaseDetails> tmpList = new List<TestCaseDetails>();
                    foreach (var t in AllTestList[qIApp])
                    {
                        bool isAdded = false;
                        if (selectedTestIds.Contains(t.TestResultObject.TestName))
                        {
                            t.TestResultObject.m_IsSelected = true;
                            t.IsSelected = true;
                            isAdded = true;
                        }
                        if (isAdded)
                            tmpList.Add(t);
                    }
                    if (tmpList.Count > 0)
                        MoiTestList.Add(qIApp, tmpList);
                }
                CommonHelper.AllMoiTestList = MoiTestList;
                // RerunCount is passed to the engine as well as stored in CommonHelper.RepeatCount
                // above.
                ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.ExecuteTestCases(RerunCount);
            }
        }

        /// <summary>
        /// Only logs and sets the two skip flags; no call to the engine is made from here.
        /// </summary>
        public void PutSkipTestCase()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CONSOLE, $"{DateTime.Now} : ***************  USER CLICKED SKIP *****************");
            CommonHelper.IsSkip_testCase = true;
            CommonHelper.IsCfgSkipTest = true;
        }

        /// <summary>
        /// Maps the description text back to a QIAppMode through its TEST_DESCRIPTION attribute and
        /// records in changeOfAppMode whether it differs from the current mode. The mode is then
        /// set in DecodeHelper and QIHelper and saved in the property bag, where
        /// GetCertificationFilter and GetCertificationFilterToggle read it back.
        /// </summary>
        public void PutCertificationFilter(string Certification)
        {
            QIAppMode appMode = Certification.GetEnumBasedOnAttribute<QIAppMode>(TestCaseAttributes.TEST_DESCRIPTION);
            if (QIHelper.QIAppmode == appMode)
                QIHelper.changeOfAppMode = false;
            else
                QIHelper.changeOfAppMode = true;
            DecodeHelper.DecodedAppmode = appMode;
            QIHelper.QIAppmode = appMode;
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.TC_MOI_Certification, appMode);
        }

        public void PutQIConfiguration(QIConfiguration Qiconfig)
        {
        }

        /// <summary>
        /// A null argument is ignored. IsGetCapsValUpdated is set to true only when the input
        /// differs from the defaults, and GetCapabilitiesData relies on it to keep the stored
        /// values.
        /// </summary>
        public void PutGetCapabilitiesData(GetCapabilitiesModel GetCaps)
        {
            if (GetCaps != null)
            {
                HelperMethods_TPR help = new HelperMethods_TPR();
                GetCapabilitiesModel defaultmodelVal = help.GetDefaultgetCapsValue();
                if (help.Compare_GetCaps_DefaultValues(defaultmodelVal, GetCaps))
                    QIHelper.IsGetCapsValUpdated = false;
                else
                    QIHelper.IsGetCapsValUpdated = true;

                // An empty bsutName keeps the previously stored name; every other field is taken
                // from the input as given.
                QIHelper.objgetCap.bsutName = (GetCaps.bsutName != "") ? GetCaps.bsutName : QIHelper.objgetCap.bsutName;
                QIHelper.objgetCap.AI = GetCaps.AI;
                QIHelper.objgetCap.majorVersion = GetCaps.MajorVersion;        // Std Major Version
                QIHelper.objgetCap.minorVersion = GetCaps.MinorVersion;        // Std Minor Version
                QIHelper.objgetCap.manufacturerCode = GetCaps.ManufacturerCode;    // Manufacturer Code
                QIHelper.objgetCap.potentialPower = GetCaps.PotentialPower;        // Potencial Power [W]
                QIHelper.objgetCap.guaranteedPower = GetCaps.GuaranteedPower;      // Guaranteed Power [W]
                QIHelper.objgetCap.dupSupport = GetCaps.DupSupport ;          // DUP support
                QIHelper.objgetCap.OB = GetCaps.OB;		          // Out Band Support
                QIHelper.objgetCap.wpid = GetCaps.Wpid;		          // Proprietary ID
                QIHelper.objgetCap.NRS = GetCaps.NRS;		          // NRS
                QIHelper.objgetCap.BufferSize = GetCaps.BufferSize;       // Bsize - indicates size of buffer available in PRU
                //new added params
                QIHelper.objgetCap.negotiablePower = 5;
                QIHelper.objgetCap.concurrentDataStreams = 0;
                QIHelper.objgetCap.g_coil_Rx = 0;
                QIHelper.objgetCap.estimatedK = 0;
                QIHelper.objgetCap.negotiablePower = GetCaps.negotiablePower;
            }
        }

        /// <summary>
        /// When no non-default capabilities have been saved, objgetCap is rebuilt from the default
        /// model first. Either way, the stored object is converted back to a GetCapabilitiesModel
        /// for the caller.
        /// </summary>
        public GetCapabilitiesModel GetCapabilitiesData()
        {
            HelperMethods_TPR help = new HelperMethods_TPR();
            if (!QIHelper.IsGetCapsValUpdated)
                QIHelper.objgetCap = help.GetDutCaplFromModel(help.GetDefaultgetCapsValue());
            GetCapabilitiesModel GetCaps = help.GetDutModelFromCap(QIHelper.objgetCap);
           return GetCaps;
        }

        /// <summary>
        /// Sets ForceStoptestCase before telling the engine to stop, then resets the FOD, retry and
        /// button flags and the popup defaults. It finally returns both HostState and
        /// TestExecutionState to READY, which PostTestListToExecute needs before it accepts a new
        /// run.
        /// </summary>
        public void StopTestExecution()
        {
            CommonHelper.ForceStoptestCase = true;            
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CONSOLE, $"***************  USER CLICKED FORCE STOP *****************");
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.StopTestExecution();
            CommonHelper.IsThermomuxEnableReq = true;
            ModuleHelperTPR.fodReachedMaxTemp = false;
            CommonHelper.DigitalPingMaxRetry = false;            
            ModuleHelperTPR.btnClickHelper.FODStartTestCase = false;
            ModuleHelperTPR.btnClickHelper.GetCoilOptimumPosition = false;
            ModuleHelperTPR.btnClickHelper.StartCapture = false;
            ModuleHelperTPR.btnClickHelper.LoadRamp = false;
            FWAppObj.FWHost.HostState = HostState.READY;
            CommonHelper.DefaultValuesforPoPUp();
            FWAppObj.FWHost.TestExecutionState = HostState.READY;
        }


        /// <summary>
        /// Returns a new default QIConfiguration; the first call also marks the application as
        /// started.
        /// </summary>
        public QIConfiguration GetQIConfiguration()
        {
            
            QIConfiguration CustConfig = new QIConfiguration();
           

            if (!CommonHelper.IsApplicationStarted)
            {
                CommonHelper.IsApplicationStarted = true;
            }

            return CustConfig;
        }

        /// <summary>
        /// The MOI_V_3_0 start value is overwritten in both branches. In FOD app mode the saved
        /// mode is kept only if it is one of the four FOD modes, otherwise FOD_2_0_PA is used.
        /// </summary>
        public string GetCertificationFilter()
        {
            QIAppMode QIAppmode = QIAppMode.MOI_V_3_0;
            if (FWAppObj.FWHost.AppMode == AppModule.FOD)
            {
                QIAppmode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TC_MOI_Certification);
                if (QIAppmode != QIAppMode.FOD_2_0_PA && QIAppmode != QIAppMode.FOD_2_0_CA && QIAppmode != QIAppMode.FOD_1_3 && QIAppmode != QIAppMode.ThermomuxStandAlone)
                    QIAppmode = QIAppMode.FOD_2_0_PA;
            }
            else
            {
                QIAppmode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TC_MOI_Certification);
                // Thermomux-only development mode always forces V_1_2_4, whatever mode was
                // saved last.
                if (FWAppObj.FWHost?.PropertyBag.GetPropertyValue(PropertyItem.Only_ThermomuxDevMode))
                    QIAppmode = QIAppMode.V_1_2_4;

            }
            
            string value = EnumHelper.GetEnumDescription(QIAppmode, true);
            // this will remove unwanted characters fetching from API where Description V_ means vesion.
            value = value.Replace("V_", "");
            value.Trim();
            return value;
        }
        /// <summary>
        /// Returns the saved mode's description as it is, without the FOD check, the Thermomux
        /// override or the "V_" removal done by GetCertificationFilter.
        /// </summary>
        public string GetCertificationFilterToggle()
        {
            QIAppMode QIAppmode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TC_MOI_Certification);
            string value = EnumHelper.GetEnumDescription(QIAppmode, true);
            return value;
        }


         /// <summary>
         /// Enum.TryParse is case-sensitive here; when the text does not parse, value holds
         /// default(CoilType) and that value is passed to CoilSelection.
         /// </summary>
         public void PutSelectcoil(string coil)
        {
            CoilType value;
            Enum.TryParse(coil, out value);
            testerAPI.ObjTesterAPI.ObjCommonAPILib.CoilSelection(value, true, true);
        }
         /// <summary>
         /// Starts an FOD test from the form values. The temperature stream is enabled and the
         /// results are cleared before the Ethernet check, so those steps happen even when the
         /// method returns early. Each numeric field that does not parse becomes 0.
         /// </summary>
         public void PutFodTestExecutionStart(FodStartExecutionModel fodTestExecution)
        {
            CoilType value;
            Enum.TryParse(fodTestExecution.selectedCoil, out value);
            //Enabling the TempStream.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            //Reset all previous values
            StatusWindow.Clearresults();
            FWAppObj.FWHost.PacketDataManager.MaxTemp = 0;
            FWAppObj.FWHost.PacketDataManager._Coiltemp = 0;
            QIHelper._dCurrentLoad = 0;
            if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.NOT_CONNECTED)
            {
                FWAppObj.FWHost.ShowMessage(@"Tester failed to establish Communication!. please check ethernet connection and re-run again.");
                return;
            }
            // ThermoMux is configured only when temperature data is not already enabled.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            
            CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            int MaxLoad;
            int.TryParse(fodTestExecution.MaxLoad, out MaxLoad);
            int MinLoad;
            int.TryParse(fodTestExecution.MinLoad, out MinLoad);
            // The starting load is fixed at 1000 and is not taken from the form.
            int CurrentLoad = 1000; // default
            CommonHelper.IsThermomuxEnableReq = false;
            // Reset the BrivatraQI data manager
            FWAppObj.FWHost.RTDataManager.ResetDataManager();

            // Reset the BRIVATRAPlot
            CommonHelper.GRLplot.ResetPlot(new List<MeasurementChannels>() { MeasurementChannels.ThermomuxAmbientTemeprature, MeasurementChannels.ThermomuxThermistorCold, MeasurementChannels.ThermomuxTRx0, MeasurementChannels.ThermomuxBQlLR });
            // HostState is set BUSY here and is not set back to READY in this method.
            FWAppObj.FWHost.HostState = HostState.BUSY;

            int TestDuration;
            int.TryParse(fodTestExecution.TestDuration, out TestDuration);
            // RampLoad is parsed straight into the static step size, so an unparsable value leaves
            // it at 0 for the FODtestCase call below.
            int.TryParse(fodTestExecution.RampLoad, out C3APILib_TPR.mFODStepSize_mA);
            int DeltaP;
            int.TryParse(fodTestExecution.deltaP, out DeltaP);
            int DeltaP5W;
            int.TryParse(fodTestExecution.deltaP5W, out DeltaP5W);
            int DeltaP10W;
            int.TryParse(fodTestExecution.deltaP10W, out DeltaP10W);
            int DeltaQ;
            int.TryParse(fodTestExecution.deltaQ, out DeltaQ);
            double PEst;
            double.TryParse(fodTestExecution.PEst, out PEst);
            int ResonanceFreq = 0;
            // The resonance frequency is read only when FOD 1.3 is enabled; otherwise 0 is passed.
            if (QIHelper.IsFOD_1_3Enabled)
                int.TryParse(fodTestExecution.ResFreq, out ResonanceFreq);
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CTS_Mode();
            ModuleHelperTPR.FODtestCase(true, MaxLoad, MinLoad, CurrentLoad, true, TestDuration, false, value, fodTestExecution.selectedTestCaseKey, DeltaP, DeltaP5W, DeltaP10W, DeltaQ, false, ResonanceFreq, fodTestExecution.selectedTestcaseLabel, PEst);
            // The step size is set to 10 after FODtestCase returns, so the ramp value from the
            // form applies only during that call.
            C3APILib_TPR.mFODStepSize_mA = 10;
        }
    }
}
