/*
 * Handles the tester side of manual FOD test control and capability reading for the configuration
 * page. It stops the FOD service and resets shared flags, copies execution-button states to and
 * from ModuleHelperTPR.btnClickHelper, and reads ThermoMux temperatures for the channels marked as
 * selected. It also formats probe multiplication factors and saves screen captures.
 * GetCapabilities and GetCapabilitiesMPP share one shape: reset shared decode and data state, set
 * HostState to BUSY, start the ReadCapabilities service, configure tester packet sequences, wait
 * for decoded messages, fill a GetCapabilitiesModel, and stop the service only if the host is
 * still BUSY. Most state lives in static helpers (QIHelper, CommonHelper, DecodeHelper,
 * FWAppObj.FWHost), so each capability read replaces QIHelper.objgetCap and clears
 * CommonHelper.AllMoiTestList for every other caller.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataModelTPR.Helpers;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel.Models;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using Newtonsoft.Json;
namespace QiDataModelTPR
{
    /// <summary>
    /// Module of the Configuration Tested is software Module.
    /// Configuration Tested module app page.
    /// </summary>
    public partial class TestConfigurationTPR : iUITestConfiguration
    {
        /// <summary>
        /// Stops the manual FOD test execution and restores the tester defaults
        /// </summary>
        public void GetFodTestExecutionStop()
        {
            // The assertion message, guaranteed-power negotiation and both SRQ configurations are
            // switched off before the service is stopped; the same value 15 goes to both SRQ
            // calls.
            testerAPI.ObjTesterAPI.ObjCommonAPILib.Set_FOD_STOP_AssertionMessage(false);
            testerAPI.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(false);
            testerAPI.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, 15);
            testerAPI.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, 15);
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Stop_Service("FODtestCaseManualExecution", null, false);
            // Shared flags go back to their idle values after the stop: the ThermoMux is required
            // again, the host is READY, load handling and temperature streaming are off, and the
            // coil and test case return to IEC_SPEC and TestCase3_6_1.
            CommonHelper.IsThermomuxEnableReq = true;
            FWAppObj.FWHost.HostState = HostState.READY;
            QIHelper.IsLoadHandleEnabled = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            QIHelper.FODtestCoilSelect = CoilType.IEC_SPEC;
            QIHelper.FODtestCaseDecode = DutProfile.TestCase3_6_1;
            QIHelper.IsFODTestEnabled = false;
            // The electronic load is put back into FODTestMode only when the CleanfoodPower
            // property is set; otherwise the load is left as it is.
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CleanfoodPower))
                testerAPI.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.FODTestMode);
        }
        /// <summary>
        /// Copies seven in-progress flags from the caller's model onto the shared btnClickHelper.
        /// Each flag lands on a differently named helper field, for example
        /// FodStartCaptureInProgress goes to StartCapture, so a new flag needs a line here as well
        /// as in the ExecutionButtonStatus constructor used below.
        /// </summary>
        public void PutExecutionButtonStatus(ExecutionButtonStatus buttonStatus)
        {
            ModuleHelperTPR.btnClickHelper.FODStartTestCase = buttonStatus.FodStartTestCaseInProgress;
            ModuleHelperTPR.btnClickHelper.StartCapture = buttonStatus.FodStartCaptureInProgress;
            ModuleHelperTPR.btnClickHelper.GetCoilOptimumPosition = buttonStatus.OptimumCoilInProgress;
            ModuleHelperTPR.btnClickHelper.LoadRamp = buttonStatus.LoadRampInProgress;
            ModuleHelperTPR.btnClickHelper.enableGetTestStatus = buttonStatus.testStatusInProgress;
            ModuleHelperTPR.btnClickHelper.readcaps = buttonStatus.readCapsInProgress;
            ModuleHelperTPR.btnClickHelper.readCertificate = buttonStatus.readCertificate;
        }
        public ExecutionButtonStatus GetExecutionButtonStatus()
        {
            // The ExecutionButtonStatus constructor reads the same btnClickHelper that
            // PutExecutionButtonStatus writes, so the two methods form a round trip.
            return new ExecutionButtonStatus(ModuleHelperTPR.btnClickHelper);
        }
        /// <summary>
        /// Returns one entry per selected channel, mapped to its current reading. Channels the
        /// caller marks with any value other than 1 are left out of the result.
        /// </summary>
        public Dictionary<ThermoMuxChannel, float> PutCurrentTemperatureReadings(Dictionary<ThermoMuxChannel, int> selChannel)
        {
            // The selection is written to the property bag and then read back, so the channel list
            // comes from what the bag holds after the update.
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.SelectedThermoChannels, selChannel);
            Dictionary<ThermoMuxChannel, int> channelDict = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.SelectedThermoChannels);
            List<float> tempValueList = new List<float>();
            List<int> selChannelsList = new List<int>();
            // Keeps the keys whose value is exactly 1, in dictionary enumeration order; for three
            // channels marked 1, 0, 1 the list holds the first and third.
            foreach (var channel in channelDict)
            {
                if (channel.Value == 1)
                {
                    selChannelsList.Add((int)channel.Key);
                }
            }
            Dictionary<ThermoMuxChannel, float> thermoTempDict = new Dictionary<ThermoMuxChannel, float>();
            // The return value of ConfigureThermoMux picks the branch: live readings when it
            // reports a connection, -1 per channel when it does not.
            bool isConnected = testerAPI.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            if (isConnected)
            {
                // Readings are paired with selected channels by position, so the i-th value from
                // GetCurrentTempValues goes to the i-th selected channel. An empty reading list
                // gives an empty dictionary.
                tempValueList = testerAPI.ObjTesterAPI.ObjCommonAPILib.GetCurrentTempValues();
                if (tempValueList.Count > 0)
                {
                    for (int i = 0; i < selChannelsList.Count; i++)
                    {
                        thermoTempDict.Add((ThermoMuxChannel)selChannelsList[i], tempValueList[i]);
                    }
                }
            }
            else
            {
                // With no connection, every selected channel is still reported with the value -1,
                // so callers get the same set of keys either way.
                for (int i = 0; i < selChannelsList.Count; i++)
                {
                    thermoTempDict.Add((ThermoMuxChannel)selChannelsList[i], -1);

                }
            }
            return thermoTempDict;

        }
        public FODTestExecustionModel GetAmbientandCoilTemperatures()
        {
            // Delegates to the controller helper, which builds the model.
            return ModuleHelperTPR.m_controllerHelper.GetAmbientandCoilTemperatures();
        }
        public double GetFODcurrentLoad()
        {
            // Returns the shared QIHelper._dCurrentLoad field as it stands, set by whichever code
            // last wrote it.
            return QIHelper._dCurrentLoad;
        }
        /// <summary>
        /// Builds a display formula per probing channel from QIHelper.MultipliedFactor_V. When that
        /// dictionary is null the result is empty.
        /// </summary>
        public Dictionary<ProbingChannels, string> GetMultiplicationfactors()
        {
            Dictionary<ProbingChannels, string> multFactors = new Dictionary<ProbingChannels, string>();
            if (QIHelper.MultipliedFactor_V != null)
            {
                foreach (KeyValuePair<ProbingChannels, double> pair in QIHelper.MultipliedFactor_V)
                {
                    if (pair.Key == ProbingChannels.CRRT_I)
                    {
                        // Only CRRT_I gets an offset term. The stored offset is divided by 1000
                        // and rounded to 4 places: an offset of 1234 with factor 2 gives "(Meas
                        // Val - 1.234) * 2", and a zero offset gives "Meas Val * 2".
                        if (ModuleHelperTPR.RectifiedCurrentOffsetVal != 0)
                        {
                            multFactors.Add(pair.Key, "(Meas Val - " + Math.Round(((double)ModuleHelperTPR.RectifiedCurrentOffsetVal) / 1000, 4) + ") * " + pair.Value);
                        }
                        else
                            multFactors.Add(pair.Key, "Meas Val * " + pair.Value);
                    }
                    else
                        multFactors.Add(pair.Key, "Meas Val * " + pair.Value);

                }
            }
            return multFactors;
        }
        public Dictionary<PolingBucketEnum, object> GetPolingBucketData()
        {
            return ModuleHelperTPR.m_controllerHelper.UpdateBucket();
        }
        /// <summary>
        /// Saves the capture image under a folder name built from the first five characters of the
        /// test case name.
        /// </summary>
        public bool SaveFODTestData(FODScreenCapture saveFodDataImg)
        {
            string img = saveFodDataImg.img;
            string testCaseName = saveFodDataImg.testCaseName;
            if (testCaseName.Length > 4)
                testCaseName = testCaseName.Substring(0, 5);
            else
            {
                testCaseName = testCaseName.Substring(0, testCaseName.Length);
                testCaseName += "_";
            }
            return ModuleHelperTPR.m_controllerHelper.UpdateFODTestDatatoFolder(img, "TC_" + testCaseName);
        }
        /// <summary>
        /// Reads ID and configuration capabilities over the TPR_7L coil. Any exception is
        /// swallowed, and the model is returned with whatever fields were set before it.
        /// </summary>
        public GetCapabilitiesModel GetCapabilities()
        {
            GetCapabilitiesModel modal = new GetCapabilitiesModel();
            try
            {
                // A fresh GetDutCap and an empty AllMoiTestList replace the shared ones, and the
                // current test ID and real-time data are cleared before the read starts.
                QIHelper.objgetCap = new GetDutCap();
                CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
                DecodeHelper.DecodedAppmode = QIHelper.QIAppmode;
                QIHelper.CurrentTestID = "";
                FWAppObj.FWHost.RTDataManager.ResetDataManager();
                List<MeasurementChannels> measurementChannels = new List<MeasurementChannels>();
                measurementChannels.Add(MeasurementChannels.RealPower_V);
                measurementChannels.Add(MeasurementChannels.RealPower_mW);
                // The plot is reset with the two real-power channels only.
                CommonHelper.GRLplot.ResetPlot(measurementChannels);
                // BUSY is set before the service starts. The check near the end of the method
                // stops the service only while this state still holds.
                FWAppObj.FWHost.HostState = HostState.BUSY;
                ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.UpdateCoilMismatchPopup(CoilType.TPR_7L, true);
                // Here the ReadCapabilities service is started before the tester is configured;
                // GetCapabilitiesMPP configures first and starts the service afterwards.
                ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Start_Service("ReadCapabilities", null, false, 223);
                FWAppObj.FWHost.ShowMessage("Please remove TPR#1F coil and place the Coil in case of BSUT shutdown's.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                // The skip and force-stop flags are cleared before the tester is set up and the
                // wait below runs.
                CommonHelper.IsSkip_testCase = false;
                CommonHelper.ForceStoptestCase = false;
                // Custom mode is entered only when it is not already enabled, but
                // SetDefaultCustomModeState runs in both cases.
                if (!QIHelper.EnabledCustomMode)
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetDefaultCustomModeState();
                testerAPI.ObjTesterAPI.ObjCommonAPILib.UpdatepowerProfile(true, true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_7L, true, true);
                HelperMethods_TPR Rchelper = new HelperMethods_TPR();
                CustomAPIConfigurationTPR helper = new CustomAPIConfigurationTPR();
                // A 100 ms pause comes before the payload and checksum calls.
                System.Threading.Thread.Sleep(100);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Payload();
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Preamble_Checksum(true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Preamble_Checksum(false);
                // The registered list takes the ID packets at indices 1 and 2 and the negotiation
                // packets at indices 0 to 5. The helpers must therefore return at least 3 and 6
                // packets; otherwise the indexing throws and the outer catch returns an empty
                // model.
                List<QiPacket> IDPakets = Rchelper.GetDefaultIDandCFGpackets(CoilType.TPR_7L);
                List<QiPacket> CFGpackets = Rchelper.GetNegopacketsforReadcaps(CoilType.TPR_7L);
                List<QiPacket> IDCFGpackets = new List<QiPacket>();
                IDCFGpackets.Add(IDPakets[1]);
                IDCFGpackets.Add(IDPakets[2]);
                IDCFGpackets.Add(CFGpackets[0]);
                IDCFGpackets.Add(CFGpackets[1]);
                IDCFGpackets.Add(CFGpackets[2]);
                IDCFGpackets.Add(CFGpackets[3]);
                IDCFGpackets.Add(CFGpackets[4]);
                IDCFGpackets.Add(CFGpackets[5]);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.PacketConfiguration(true, IDCFGpackets);
                // The full ID list, including index 0, is the ping/ID/CFG phase sequence, and the
                // negotiation packets form the negotiation phase sequence.
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomPacketSequenceConfiguration(true, Phase_Type.Phase_PingPhaseIDCFG, IDPakets);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.NegPhasePacketSeqConfiguration(CFGpackets);
                QIMsg IdMsg = null;
                QIMsg CFGMsg = null;
                QISpecVersion specialSpecVersion = QISpecVersion.TPR1_2;
                // Waits with the values 10 and 90. The out parameters overwrite the starting
                // values above, and either message may come back null.
                Rchelper.waitforexpectedMsginReadcap(10, 90, out IdMsg, out CFGMsg, out specialSpecVersion);
                DecodeHelper.DecodedAppmode = QIHelper.QIAppmode;
                if (IdMsg != null)
                {
                    // Major version, minor version and manufacturer code are read from the ID
                    // message's decoded elements.
                    QIMsgElement majorVesionMsgElem = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objhelper.GetQIdecodedElement(IdMsg.iMsgElements, MsgDecodedEnum.ID_MAJOR_VERSION);
                    QIMsgElement MinorVesionMsgElem = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objhelper.GetQIdecodedElement(IdMsg.iMsgElements, MsgDecodedEnum.ID_MINOR_VERSION);
                    QIMsgElement ManufactCodeMsgElem = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objhelper.GetQIdecodedElement(IdMsg.iMsgElements, MsgDecodedEnum.ID_MANFACTURER_CODE);
                    modal.MajorVersion = (int)majorVesionMsgElem.DecodedVal;
                    modal.MinorVersion = (int)MinorVesionMsgElem.DecodedVal;
                    // The code is uppercase hex padded to four digits: a decoded value of 42 gives
                    // "0x002A". Longer values keep all their digits.
                    modal.ManufacturerCode = "0x" + ((int)ManufactCodeMsgElem.DecodedVal).ToString("X").ToUpper().PadLeft(4, '0');
                }
                // Guaranteed power, potential power and WPID are read for every version. AI, OB,
                // duplex support, new-receiver support and buffer size are read only when the wait
                // reports TPR1_3.
                if (CFGMsg != null)
                {
                    QIMsgElement GuaranteePwrMsgElem = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objhelper.GetQIdecodedElement(CFGMsg.iMsgElements, MsgDecodedEnum.GUARANTEED_POWER);
                    QIMsgElement PotentialPwrMsgElem = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objhelper.GetQIdecodedElement(CFGMsg.iMsgElements, MsgDecodedEnum.POTENTIAL_POWER);
                    QIMsgElement WPIDMsgElem = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objhelper.GetQIdecodedElement(CFGMsg.iMsgElements, MsgDecodedEnum.WPID);
                    QIMsgElement AIMsgElem = null;
                    QIMsgElement OBMsgElem = null;
                    QIMsgElement DupSupportMsgElem = null;
                    QIMsgElement NRSMsgElem = null;
                    QIMsgElement BufferSizeMsgElem = null;

                    if (specialSpecVersion == QISpecVersion.TPR1_3)
                    {
                        AIMsgElem = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objhelper.GetQIdecodedElement(CFGMsg.iMsgElements, MsgDecodedEnum.AI);
                        OBMsgElem = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objhelper.GetQIdecodedElement(CFGMsg.iMsgElements, MsgDecodedEnum.OB);
                        DupSupportMsgElem = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objhelper.GetQIdecodedElement(CFGMsg.iMsgElements, MsgDecodedEnum.DUP_SUPPORT);
                        NRSMsgElem = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objhelper.GetQIdecodedElement(CFGMsg.iMsgElements, MsgDecodedEnum.NEW_RECEIVER_SUPPORT);
                        BufferSizeMsgElem = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.objhelper.GetQIdecodedElement(CFGMsg.iMsgElements, MsgDecodedEnum.RX_FIFO_SIZE);
                    }
                    modal.GuaranteedPower = GuaranteePwrMsgElem.DecodedVal;
                    modal.PotentialPower = PotentialPwrMsgElem.DecodedVal;
                    // WPID counts as set only when its decoded value is exactly 1.0.
                    if (WPIDMsgElem.DecodedVal == 1.0)
                        modal.Wpid = true;
                    else
                        modal.Wpid = false;

                    // For versions other than TPR1_3 these model fields are not assigned and keep
                    // the GetCapabilitiesModel defaults. For TPR1_3 a missing element reads as
                    // false.
                    if (specialSpecVersion == QISpecVersion.TPR1_3)
                    {
                        if (AIMsgElem != null && AIMsgElem.DecodedVal == 1)
                            modal.AI = true;
                        else
                            modal.AI = false;

                        if (OBMsgElem != null && OBMsgElem.DecodedVal == 1)
                            modal.OB = true;
                        else
                            modal.OB = false;

                        if (DupSupportMsgElem != null && DupSupportMsgElem.DecodedVal == 1)
                            modal.DupSupport = true;
                        else
                            modal.DupSupport = false;

                        if (NRSMsgElem != null && NRSMsgElem.DecodedVal == 1)
                            modal.NRS = true;
                        else
                            modal.NRS = false;
                        if(BufferSizeMsgElem != null)
                            modal.BufferSize = 16 * (int)Math.Pow(2, BufferSizeMsgElem.ParamValue);
                    }
                    // The shared capability object is filled only when a configuration message
                    // arrived. bsutName is copied here first and replaced below if the metadata
                    // file has a match.
                    QIHelper.objgetCap.bsutName = modal.bsutName;
                    QIHelper.objgetCap.majorVersion = modal.MajorVersion;
                    QIHelper.objgetCap.minorVersion = modal.MinorVersion;
                    QIHelper.objgetCap.manufacturerCode = modal.ManufacturerCode;
                    QIHelper.objgetCap.guaranteedPower = modal.GuaranteedPower;
                    QIHelper.objgetCap.potentialPower = modal.PotentialPower;
                    QIHelper.objgetCap.wpid = modal.Wpid;
                    QIHelper.objgetCap.AI = modal.AI;
                    QIHelper.objgetCap.OB = modal.OB;
                    QIHelper.objgetCap.dupSupport = modal.DupSupport;
                    QIHelper.objgetCap.NRS = modal.NRS;
                    QIHelper.objgetCap.BufferSize = modal.BufferSize;
                    // reading bsut name
                    string file = Path.Combine(FWAppObj.FWHost.PropertyBag.AppRoot, "ReadCapsMetaData.json");
                    if (File.Exists(file))
                    {
                        using (StreamReader r = new StreamReader(file))
                        {
                            string json = r.ReadToEnd();
                            Dictionary<string, string> keyValuePairs = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                            if (keyValuePairs.ContainsValue(modal.ManufacturerCode))
                            {
                                modal.bsutName = AppController.KeyByValue<string, string>(keyValuePairs, modal.ManufacturerCode); // get key by value from dict
                                QIHelper.objgetCap.bsutName = modal.bsutName;
                            }
                        }
                    }
                }
                // The service is stopped and READY restored only while the host is still BUSY.
                if (FWAppObj.FWHost.HostState == HostState.BUSY)
                {
                    ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Stop_Service("ReadCapabilities", null, false);
                    FWAppObj.FWHost.HostState = HostState.READY;
                }
            }
            catch (Exception) { }
            return modal;
        }
        /// <summary>
        /// Reads capabilities over the MPP_MAX coil using two packet configurations, "128" and
        /// "360". The current QIAppmode is saved first so DecodedAppmode can be set to
        /// MPP_INSTDISTANCE during the read and restored afterwards.
        /// </summary>
        public GetCapabilitiesModel GetCapabilitiesMPP()
        {
            GetCapabilitiesModel modal = new GetCapabilitiesModel();
            try
            {
                QIAppMode QIMAPPmode = QIHelper.QIAppmode;
                QIHelper.objgetCap = new GetDutCap();
                CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
                DecodeHelper.DecodedAppmode = global::AppFrameWork.QIAppMode.MPP_INSTDISTANCE;
                QIHelper.CurrentTestID = "";
                FWAppObj.FWHost.RTDataManager.ResetDataManager();
                CommonHelper.GRLplot.ResetPlot(new List<MeasurementChannels> { MeasurementChannels.RealPower_V, MeasurementChannels.RealPower_mW });
                FWAppObj.FWHost.HostState = HostState.BUSY;
                // Custom mode is entered here unconditionally, unlike GetCapabilities.
                // SimulateDetach sits between two SetDefaultCustomModeState calls.
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MPP_MAX, true, true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Spec_Version(QIHelper.QIAppmode, true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetDefaultCustomModeState();
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SimulateDetach();
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetDefaultCustomModeState();

                HelperMethods_TPR Rchelper = new HelperMethods_TPR();
                CustomAPIConfigurationTPR helper = new CustomAPIConfigurationTPR();
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Payload();
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Preamble_Checksum(true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Preamble_Checksum(false);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomChecksum(false, new List<QiPacket>());
                List<QiPacket> idSeq = Rchelper.GetMppIdSequence(CoilType.MPP_MAX, "128");
                List<QiPacket> cfgSeq = Rchelper.GetMppNegSequence(CoilType.MPP_MAX, "128");
                // This list stays empty, so the "128" configuration's power transfer phase gets an
                // empty custom sequence below.
                List<QiPacket> pingidcfgseq = new List<QiPacket>();
                List<QiPacket> IDCFGpackets = new List<QiPacket>();
                IDCFGpackets.AddRange(idSeq);
                IDCFGpackets.AddRange(cfgSeq);


                // One extra power-transfer-phase packet with a one-byte payload is added to the
                // registered list now and to the negotiation sequence after the ID sequence is
                // configured.
                QiPacket reserved0p17 = new QiPacket(0x0F, 0x00, 0x02, 0x01);
                reserved0p17.packetInd = 0;
                reserved0p17.Phase_Type = Phase_Type.Power_transfer_Phase;
                reserved0p17.payload = new List<byte>() { 12 };
                IDCFGpackets.Add(reserved0p17);

                testerAPI.ObjTesterAPI.ObjCommonAPILib.PacketConfiguration(true, IDCFGpackets);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomPreamble(false, new List<QiPacket>());
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomPacketSequenceConfiguration(true, Phase_Type.Phase_PingPhaseIDCFG, idSeq);

                // IDCFGpackets already holds this packet from the earlier Add; AddRange copied the
                // list's entries, so this Add changes only the negotiation sequence.
                cfgSeq.Add(reserved0p17);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.NegPhasePacketSeqConfiguration(cfgSeq);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.AutoUpdate_SRQ_EndNeg_Cnt(true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomPacketSequenceConfiguration(true, Phase_Type.Power_transfer_Phase, pingidcfgseq);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SimulateDetach();
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Preamble_Checksum(true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Preamble_Checksum(false);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomChecksum(false, new List<QiPacket>());
                testerAPI.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 1500);

                // The "360" pass repeats the set-up with its own ID, negotiation and power
                // transfer sequences. The "360" argument is passed only to PacketConfiguration and
                // NegPhasePacketSeqConfiguration.
                List<QiPacket> idSeq360 = Rchelper.GetMppIdSequence(CoilType.MPP_MAX, "360");
                List<QiPacket> cfgSeq360 = Rchelper.GetMppNegSequence(CoilType.MPP_MAX, "360");
                List<QiPacket> PtSeq360 = Rchelper.GetMppPtSequence(CoilType.MPP_MAX, "360");
                List<QiPacket> negpacket360 = new List<QiPacket>();
                negpacket360.AddRange(idSeq360);
                negpacket360.AddRange(cfgSeq360);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.PacketConfiguration(true, negpacket360, "360");
                testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomPreamble(false, new List<QiPacket>());
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomPacketSequenceConfiguration(true, Phase_Type.Phase_PingPhaseIDCFG, idSeq360);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.NegPhasePacketSeqConfiguration(cfgSeq360, "360");
                testerAPI.ObjTesterAPI.ObjCommonAPILib.AutoUpdate_SRQ_EndNeg_Cnt(true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomPacketSequenceConfiguration(true, Phase_Type.Power_transfer_Phase, PtSeq360);
                testerAPI.ObjTesterAPI.PRECT_Offset(500);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SimulateDetach();

                QIMsg IdMsg = null;
                QIMsg CFGMsg = null;
                QIMsg PTMsg = null;
                QIMsg EPTMsg = null;

                // The service starts only after both packet configurations are in place, and the
                // skip and force-stop flags are cleared before the wait.
                ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Start_Service("ReadCapabilities", null, false, 223);
                FWAppObj.FWHost.ShowMessage("Please remove and place the Coil in case of BSUT shutdown's.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                CommonHelper.IsSkip_testCase = false;
                CommonHelper.ForceStoptestCase = false;
                QISpecVersion speCialSpecVersion = QISpecVersion.MPP;
                // Waits with the values 10 and 120 for four messages; any of them may come back
                // null.
                Rchelper.waitforexpectedMsginReadcap_MPP(10, 120, out IdMsg, out CFGMsg, out PTMsg,out EPTMsg, out speCialSpecVersion);
                if (IdMsg != null)
                {
                    // This code is written without padding, so 42 gives "0x2A" rather than the
                    // four-digit form GetCapabilities produces.
                    modal.ManufacturerCode = "0x" + IdMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.MPP_Manfacturer_Code).ParamValue.ToString("X");
                }
                if (CFGMsg != null)
                {
                    // Buffer size here is the decoded FIFO depth used directly, not the 16 times a
                    // power of two form used for TPR.
                    modal.PotentialPower = CFGMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.MPP_POTENTIAL_POWER).DecodedVal;
                    modal.negotiablePower = CFGMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.MPP_NEGOTIABLE_POWER).DecodedVal;
                    modal.BufferSize = (int)CFGMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.MPP_RX_FIFO_DEPTH).DecodedVal;
                    modal.concurrentDataStreams = (int)CFGMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.MPP_CONCURRENT_DATA_STREAMS).DecodedVal;
                }
                if (PTMsg != null)
                {
                    modal.g_coil_Rx = (int)PTMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.MPP_COIL_RX).DecodedVal;
                }
                if(EPTMsg != null)
                {
                    modal.estimatedK = (int)EPTMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.MPP_ESTIMATED_K).DecodedVal;
                }
                // These version and AI values are set whatever messages arrived, after the decoded
                // fields.
                modal.MajorVersion = 2; modal.MinorVersion = 0; modal.AI = true;
                // The decode mode saved at the start is restored before the service is stopped.
                DecodeHelper.DecodedAppmode = QIMAPPmode;
                if (FWAppObj.FWHost.HostState == HostState.BUSY)
                {
                    ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Stop_Service("ReadCapabilities", null, false);
                    FWAppObj.FWHost.HostState = HostState.READY;
                }
            }
            catch (Exception) { }
            return modal;
        }
        /// <summary>
        /// Performs the same BUSY-guarded stop as the end of both capability reads.
        /// </summary>
        public void Stopreadingcapabilities()
        {
            if(FWAppObj.FWHost.HostState == HostState.BUSY)
            {
                ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Stop_Service("ReadCapabilities", null, false);
                FWAppObj.FWHost.HostState = HostState.READY;
            }
        }
        /// <summary>
        /// The flag is stored, and the decode mode is set to QI_INBAND when it is true and to
        /// QI_OUTBAND when it is false.
        /// </summary>
        public void PutSelectedFODSpecMode(bool IsFOD_1_3Enabled)
        {
            QIHelper.IsFOD_1_3Enabled = IsFOD_1_3Enabled;
            if (IsFOD_1_3Enabled)
                DecodeHelper.DecodedAppmode = QIAppMode.QI_INBAND;
            else
                DecodeHelper.DecodedAppmode = QIAppMode.QI_OUTBAND;
        }
        /// <summary>
        /// Scans the whole stream-service authentication list. Each CDMsgCertRead entry replaces
        /// the previous one, so the last match is used. When there is no match, an empty path is
        /// returned and no certificate is created.
        /// </summary>
        public string GetSaveCertificate()
        {
            string completePath = "";
            CertificateEngine certificateEngine = new CertificateEngine();
            AuthMsg ReceivedAuthMsg = null;
            for (int i = 0; i < ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList.Count; i++)
            {
                if (ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i].AuthMsgType == AuthenticationMsgType.CDMsgCertRead)
                    ReceivedAuthMsg = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AuthMsgList[i];
            }
            if (ReceivedAuthMsg != null)
                completePath = certificateEngine.CreateCertificates(ReceivedAuthMsg, CertificateEngine.DUTName,true);
            return completePath;
        }
    }
}
