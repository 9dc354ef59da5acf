/*
 * Builds the JSON outputs of a Qi compliance test run: the full signed test report, a signed eSDF
 * (DUT capability) report and a per-test-case results array, plus a routine that re-signs a sample
 * report. GenerateJsonReport and GetValuesforESDFReport each start from a new TestReport, null the
 * sections their report leaves out, and fill the rest through a fixed series of Update* helpers.
 * UpdateDUTInfo is shared by both; it copies eSDF configuration values into the DUT section,
 * taking the PTx or PRx branch from the host's application mode. Several QIHelper static lists are
 * refreshed along the way, so they hold the latest configuration values after any report is built.
 * Every public method catches its own exceptions and logs them rather than throwing.
 */
using AppFrameWork;
using LordeLix;
using TelbeTix;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
namespace QiDataResultsModel
{
    public partial class BRIVATRA_Report_Module
    {
        /// <summary>
        /// Brief :: 
        /// Helper function that returns the current appmode and DUT profile
        /// </summary>
        /// <param name="tempAppmode"></param>
        /// <param name="DUTprofile"></param>
        private static void GetCurrentApplicationArtifacts(out QIAppMode tempAppmode, out string DUTprofile)
        {
            // Both branches below overwrite these values; they are set first because out
            // parameters must be assigned on every path.
            tempAppmode = QIAppMode.NoPower;
            DUTprofile = string.Empty;
            // The two transmitter-tester modes read the live QIHelper state; any other mode,
            // including the receiver tester, falls back to the separate TPT fields kept in
            // ElteNor.QIHelper.
            if ((FWAppObj.FWHost.AppMode == AppModule.QiGRLTPR)|| (FWAppObj.FWHost.AppMode == AppModule.QiGRLTPT))
            {
                tempAppmode = QIHelper.QIAppmode;
                DUTprofile = QIHelper._dutProfile.ToString();
            }
            else
            {
                tempAppmode = ElteNor.QIHelper.QIAppmodeTPT;
                DUTprofile = ElteNor.QIHelper._dutProfileTPT.ToString();
            }
        }
        #region Report Generation

        /// <summary>
        /// Brief :: Helper function that fills in the DUT information of the report based on the current application mode
        /// </summary>
        /// <param name="standardTestReportFormat"></param>
        private void UpdateDUTInfo(TestReport standardTestReportFormat, GetDutCap getDut = null)
        {
            // Any exception here stops the fill partway, so fields already set keep their values
            // and the rest stay at whatever the new TestReport held; the error is only logged.
            try
            {
                /**Update the DUT information here based on the application mode**/

                QIAppMode tempAppmode;
                string DUTprofile;
                GetCurrentApplicationArtifacts(out tempAppmode, out DUTprofile);
                // The enum's description text, not its name, becomes the base of
                // SpecificationSupported further down.
                string frameWorkText = EnumHelper.GetEnumDescription(tempAppmode, true);

                //for partial power cap
                bool partialPowerCasCapability = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.SupportedOptionalProtocols, SupportedProtocols.DPA);
                #region ESDF Updates for EPT
                //Get test case wise optional get request
                AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.ChargeStatus, out bool OptionalGetReqSupport, ESDFComboBoxEntries.OptionalGetReqMandatory);
                #endregion

                standardTestReportFormat.DutInfo.BrandName = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.BrandName);
                standardTestReportFormat.DutInfo.ProductName = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.ProductName);
                standardTestReportFormat.DutInfo.QiId = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.ModelNumber);
                standardTestReportFormat.DutInfo.SerialNumber = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.SerialNumber);
                standardTestReportFormat.DutInfo.PartNumber = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.PartNumber);
                standardTestReportFormat.DutInfo.MemberCode = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.ManufacturerName);
                standardTestReportFormat.DutInfo.PowerProfile = DUTprofile;
                // Read in every mode, because the PTx branch below reports this list whatever the
                // mode.
                QIHelper.supportedSRQProps = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.SupportedSRQ_PROPDataPackets);
                string designCategoryText = EnumHelper.GetEnumDescription(CommonHelper.transmitterType, true);
                AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.SupportedPowerMode, out string supportedPowerModes, null);
                // A missing or blank power-mode entry is reported as "None"; for example, "  "
                // becomes "None" while "BPP" stays as it is.
                supportedPowerModes = string.IsNullOrWhiteSpace(supportedPowerModes) ? "None" : supportedPowerModes;

                // The ADC and PTx proprietary packet lists are only refreshed in the QiGRLTPR
                // mode; in QiGRLTPT the PTx branch reports whatever those static lists already
                // hold.
                if (FWAppObj.FWHost.AppMode == AppModule.QiGRLTPR)
                {
                    QIHelper.supportedADCProps = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.SupportedADC_PROPDataPackets);
                    QIHelper.supportedPTxProps = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.SupportedPTxPROPDataPackets);

                    standardTestReportFormat.DutInfo.PTx.PTxDesign = designCategoryText;
                }
                else
                {
                    standardTestReportFormat.DutInfo.PTx.PTxDesign = null;
                }

				// The regex strips one leading run of letters and its underscore, so a description
				// like "Abc_Def" becomes "Def". This happens in QiGRLTPR mode or when the TPT
				// profile passes the BPP certification check; otherwise the full description is
				// kept.
				standardTestReportFormat.DutInfo.SpecificationSupported = (FWAppObj.FWHost.AppMode == AppModule.QiGRLTPR || StaticHelpers.VerifyBPPEPPCertification(ElteNor.QIHelper._dutProfileTPT, QIAppMode.NoPower, DutProfile.BPP, QIAppMode.NoPower, MagneticCoverType.Undefined)) ? Regex.Replace(frameWorkText, $"^[A-Za-z]+_", "") : frameWorkText;
                
                // Both transmitter-tester modes describe a PTx device, so the PRx section is
                // cleared at the end of this block.
                if (FWAppObj.FWHost.AppMode == AppModule.QiGRLTPR || FWAppObj.FWHost.AppMode == AppModule.QiGRLTPT)
                {
                    QIHelper.supportedProps = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.SupportedProps);
                    QIHelper.unpopulatedSlotnumbers = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.UnPopulatedSlotNoList);
                    List<string> tempSupportedOPTGetReq = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.SupportedOptionalGetReq);
                    standardTestReportFormat.DutInfo.DutType = "PTx";
                    standardTestReportFormat.DutInfo.PTx.PotentialLoadPower = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<double>(ESDFElement.PotentialLoadPower);
                    standardTestReportFormat.DutInfo.PTx.WPIDSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.WPIDSupport);
                    standardTestReportFormat.DutInfo.PTx.AuthenticationSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthSupport);
                    standardTestReportFormat.DutInfo.PTx.USBPowerSupplySupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.USBPowerSupplySupport);
                    standardTestReportFormat.DutInfo.PTx.NFCTagProtectionSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.NFCTagProtectionSupport);
                    // An empty list becomes a one-item array holding defaultStringValue, so the
                    // report never carries an empty array here; a null list would throw and end
                    // the fill at this point.
                    standardTestReportFormat.DutInfo.PTx.SupportedOptionalGRQRequests = tempSupportedOPTGetReq.Count > 0 ? tempSupportedOPTGetReq.ToArray() : new string[] { defaultStringValue };
                    standardTestReportFormat.DutInfo.PTx.SupportedOptionalProtocols = ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.SupportedOptionalProtocols));
                    // Slot numbers are stored as strings, so they are parsed and sorted ascending;
                    // for example, ["4","1","3"] gives [1,3,4]. A non-numeric entry throws a
                    // FormatException, which ends the fill here.
                    standardTestReportFormat.DutInfo.PTx.UnpopulatedSlotNumbers = QIHelper.unpopulatedSlotnumbers.Select(int.Parse).OrderBy(x => x).ToArray();
                    // The same empty-to-placeholder rule applies to each proprietary packet list
                    // below.
                    standardTestReportFormat.DutInfo.PTx.SupportedPRxPROPDataPackets = QIHelper.supportedProps.Count > 0 ? QIHelper.supportedProps.ToArray() : new string[] { defaultStringValue };
                    standardTestReportFormat.DutInfo.PTx.SupportedADCPROPDataPackets = QIHelper.supportedADCProps.Count > 0 ? QIHelper.supportedADCProps.ToArray() : new string[] { defaultStringValue };
                    standardTestReportFormat.DutInfo.PTx.SupportedPTxPROPDataPackets = QIHelper.supportedPTxProps.Count > 0 ? QIHelper.supportedPTxProps.ToArray() : new string[] { defaultStringValue };
                    standardTestReportFormat.DutInfo.PTx.SupportedSRQPROPDataPackets = QIHelper.supportedSRQProps.Count > 0 ? QIHelper.supportedSRQProps.ToArray() : new string[] { defaultStringValue };
                    standardTestReportFormat.DutInfo.PTx.SupportedOptionalGetRequests = OptionalGetReqSupport ? new string[] { ChargeStatus } : new string[] { defaultStringValue };
                    standardTestReportFormat.DutInfo.PTx.PTxInitiatedCloakSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PTx_Init_Cloak_Support);
                    standardTestReportFormat.DutInfo.PTx.UniqueIdentifierSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.UniqueIdentifierSupport);
                    standardTestReportFormat.DutInfo.PTx.IncreasedCoverThickness = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.Increased_Cover_Thinkness);
                    standardTestReportFormat.DutInfo.PTx.SupportedPowerModes = supportedPowerModes;
                    standardTestReportFormat.DutInfo.PTx._128HPMDigitalPingSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.HPMCpabilities);
                    standardTestReportFormat.DutInfo.PTx._5VoltInputVoltageSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.Support_5V_Input_Voltage);
                    standardTestReportFormat.DutInfo.PTx._9VoltInputVoltageSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.Support_9V_Input_Voltage);
                    standardTestReportFormat.DutInfo.PTx.DPLOSSCalibrationSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.DPLOSSCalibrationSupport);
                    standardTestReportFormat.DutInfo.PRx = null;
                }
                // The EP potential load power is only reported by the QiGRLTPR mode; the QiGRLTPT
                // mode always clears it.
                if(FWAppObj.FWHost.AppMode == AppModule.QiGRLTPR)
                {
                    // The EP value is only read when DPA is a supported optional protocol and the
                    // DUT profile is none of the three 5 W BPP transmitter profiles; for example,
                    // a 5 W 9 VDC profile gets null even when DPA is supported.
                    if (partialPowerCasCapability && (QIHelper._dutProfile != DutProfile.Profile_BPP_PTx_5W_BC && QIHelper._dutProfile != DutProfile.PTx5w && QIHelper._dutProfile != DutProfile.Profile_BPP_PTx_5W_9VDC))
                    {
                        standardTestReportFormat.DutInfo.PTx.PotentialLoadPowerEP = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<double>(ESDFElement.EPT_PotentialLoadPower);
                    }
                    else
                    {
                        standardTestReportFormat.DutInfo.PTx.PotentialLoadPowerEP = null;
                    }
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.QiGRLTPT)
                {

                    standardTestReportFormat.DutInfo.PTx.PotentialLoadPowerEP = null;
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.QiGRLTPRx)
                {
                    // The receiver-tester mode describes a PRx device, so the PTx section is
                    // dropped and only the PRx fields are filled.
                    standardTestReportFormat.DutInfo.DutType = "PRx";
                    standardTestReportFormat.DutInfo.PTx = null;
                    List<string> reportingptxProps = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.SupportedPTxPROPDataPackets);
                    standardTestReportFormat.DutInfo.PRx.SupportedCloakReasons = ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.SupportedTestModes));
                    // The guaranteed power is also kept in QIHelper so that other code can read
                    // it.
                    QIHelper.mppGuranteedPower = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.MPP_Guranteed_Power);
                    standardTestReportFormat.DutInfo.PRx.NegotiationSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.DigitalPingSupport);
                    standardTestReportFormat.DutInfo.PRx.AuthenticationSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthSupport);
                    standardTestReportFormat.DutInfo.PRx.OBSupport= AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.VIOSupport);
                    standardTestReportFormat.DutInfo.PRx.DupSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.DupSupport);
                    standardTestReportFormat.DutInfo.PRx.WPIDSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.WPIDSupport);
                    standardTestReportFormat.DutInfo.PRx.SupportedPTxPROPDataPackets = ConvertListToArrayWithDefault(reportingptxProps);
                    standardTestReportFormat.DutInfo.PRx.XIDDataPacketSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.XidPacketSupport);
                    standardTestReportFormat.DutInfo.PRx.PCHDataPacketSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PchPacketSupport);
                    standardTestReportFormat.DutInfo.PRx.SupportedOptionalProtocols = ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.SupportedOptionalProtocols));
                    // A guaranteed power of zero or less is reported as 0.1 instead; for example,
                    // 0 becomes 0.1 and 15 stays 15.
                    standardTestReportFormat.DutInfo.PRx.GuaranteedLoadPower = QIHelper.mppGuranteedPower > 0 ? QIHelper.mppGuranteedPower : 0.1;
                    standardTestReportFormat.DutInfo.PRx.RestrictedModeSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.RestrictedModeSupport);
                    standardTestReportFormat.DutInfo.PRx.RestrictedToFullMode = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.RestrictedToFullMode);
                    standardTestReportFormat.DutInfo.PRx.CloakSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.CloakSupport);
                    // SupportedCloakReasons was already filled above; this step swaps an empty
                    // array for the one-item default placeholder.
                    standardTestReportFormat.DutInfo.PRx.SupportedCloakReasons = standardTestReportFormat.DutInfo.PRx.SupportedCloakReasons.Length > 0 ? standardTestReportFormat.DutInfo.PRx.SupportedCloakReasons : new string[] { defaultStringValue };
                    // The retry count is raised to at least 1; a configured 0 becomes 1, while 3
                    // stays 3.
                    standardTestReportFormat.DutInfo.PRx.CloakRetryCount = Math.Max(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.Normal_Cloak_Retry_Count), 1);
                    standardTestReportFormat.DutInfo.PRx.DetectPingSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.DetectPingSupport);
                    standardTestReportFormat.DutInfo.PRx.SupportedOptionalGetRequests = OptionalGetReqSupport ? new string[] { ChargeStatus } : new string[] { defaultStringValue };
                    standardTestReportFormat.DutInfo.PRx.DPLOSSCalibrationSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.DPLOSSCalibrationSupport);
                    standardTestReportFormat.DutInfo.PRx.SRQVerSelSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.SRQVerSelSupport);
                    standardTestReportFormat.DutInfo.PRx.SupportedPowerModes = supportedPowerModes;
                    // The magnetic cover type is reported by its enum description text rather than
                    // its numeric value.
                    standardTestReportFormat.DutInfo.PRx.MagneticCoverType = EnumHelper.GetEnumDescription(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<MagneticCoverType>(ESDFElement.MagneticCoverType), true);
                }
            }
            catch (Exception ex)
            {
                // The log entry is prefixed with the current method's signature, taken through
                // reflection.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod()}- {ex}");
            }
        }

        /// <summary>
        /// Writes one JSON array file per test case, named from the test's short name. The given
        /// test comes first and any extra details follow in list order.
        /// </summary>
        public void GenerateJsonReportIndividaul(string folderLocation, TestCaseDetails Testinfo, List<TestCaseDetails> details = null)
        {
            try
            {
                // CreateDirectory also creates any missing parent folders, so a nested path works
                // on the first run.
                if (!Directory.Exists(folderLocation)) Directory.CreateDirectory(folderLocation);

                // The enum member is found by matching the display name against each member's
                // TESTCASE_ID attribute; the resolved member then gives the short name used in the
                // file name.
                ComplianceTestEnum details1 = EnumHelper.GetEnumBasedOnAttribute<ComplianceTestEnum>(Testinfo.DisplayName.ToString(), TestCaseAttributes.TESTCASE_ID);
                string TestName = EnumHelper.GetTestCaseShortNameFromEnum(details1);
                // For a short name "ABC" the file is "<folder>\ABC_Results.json"; StreamWriter
                // overwrites an existing file of that name.
                string activeReportFilePathJSON = Path.Combine(folderLocation, TestName + "_Results.json");
                List<TestCaseDetails> AllTests = new List<TestCaseDetails>();
                AllTests.Add(Testinfo);

                if (details != null && details.Count > 0)
                {
                    AllTests.AddRange(details);
                }

                // The array is built by hand: "[" first, then each serialized test on its own line
                // with a comma between entries. Two tests give "[{...}" newline ",{...}" newline
                // "]", which is still valid JSON because the newlines are only whitespace.
                using (StreamWriter sw = new StreamWriter(activeReportFilePathJSON))
                {
                    sw.Write("[");
                   for (int i = 0; i < AllTests.Count; i++)
                    {
                        TestCaseDetails aTest = AllTests[i];
                        sw.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(aTest));

                        if (i < AllTests.Count - 1)
                            sw.Write(',');
                    }
                    sw.Write("]");
                }
            }
            catch (Exception ex)
            {
                // Failures, including a display name that matches no enum member, are logged and
                // no file is written, or a partial file if writing had already begun.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"GenerateJsonReportIndividaul : {ex}");
            }


        }

        /// <summary>
        /// This Method is used to generate the Signed ESDF report
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <param name="folderLocation"></param>
        public void GenerateESDFReport(string timeStamp, string folderLocation)
        {
            // Writes the eSDF report to "<folder>\<mode short name>eSDF_Report.json" and records
            // that path in the project configuration, so that later steps can find the signed
            // file.
            try
            {
                string resultsJSON = "";
                // The eSDF report always asks GetApplicationReportArtifacts for parent-level
                // artifacts; only getDut from its outputs is used here.
                bool isPARENT = true;
                QIAppMode tempAppmode = QIAppMode.NoPower;
                string authString = "";
                GetDutCap getDut = null;
                GetApplicationReportArtifacts(isPARENT, folderLocation, out tempAppmode, out authString, out getDut, out resultsJSON);
                // The file name prefix comes from QIHelper.QIAppmode directly, not from the mode
                // that GetApplicationReportArtifacts returns.
                CommonHelper.SignedESDFFilePath = folderLocation + "\\" + AppController.getShotNameForAppMode(QIHelper.QIAppmode) + "eSDF_Report.json";
                AppController.projectConfiguration.SetSignedESDFFilePath(CommonHelper.SignedESDFFilePath);
                // In a compliance project whose loaded eSDF passed signature checking, the loaded
                // text is written back unchanged. A pre-compliance project, a null configuration
                // model (null == false is false), or an unverified signature all build a new
                // report through GetValuesforESDFReport.
                var stdESDFFormat = (AppController.projectConfiguration.ProjectConfigurationModel?.projectModePreCompliance == false && CommonHelper.isESDFSignatureVerified) ? CommonHelper.LoadedESDFData : GetValuesforESDFReport(getDut);
               
                // WriteAllText replaces any earlier eSDF report at the same path.
                File.WriteAllText(CommonHelper.SignedESDFFilePath, stdESDFFormat);
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Exception, "BRIVATRA_Report_Module : GenerateJSON_Report() - ", ex);
            }
        }

        /// <summary>
        /// Builds the eSDF report as a JSON string: schema version, DUT information and signature
        /// info, with the lab, execution, remark, tool, scope, vendor and test-report signature
        /// sections left null.
        /// </summary>
        public string GetValuesforESDFReport(GetDutCap getDut = null)
        {
            TestReport standardTestReportFormat = new TestReport();
            // Refreshes the special-character-stripped copies of the manufacturer, model and
            // serial text before the Update* helpers run.
            splStrManufactureTxt = StaticHelpers.RemoveSpecialCharacters(StrManufactureTxt);
            splStrModalNoTxt = StaticHelpers.RemoveSpecialCharacters(StrModalNoTxt);
            splStrSerialNoTxt = StaticHelpers.RemoveSpecialCharacters(StrSerialNoTxt);

            standardTestReportFormat.TestLab = null;
            standardTestReportFormat.TestExecutionDetails = null;
            standardTestReportFormat.ReportRemark = null;
            standardTestReportFormat.TestToolInfo = null;
            standardTestReportFormat.TestingScope = null;
            standardTestReportFormat.VendorSpecificInformation = null;
            standardTestReportFormat.DigitalSignatureInfo = null;
            UpdateSchemaVersion(standardTestReportFormat ,"3.0");
            UpdateDUTInfo(standardTestReportFormat, getDut);
            // The true flag selects the eSDF form of the signature section, while
            // GenerateJsonReport passes false for the test-report form; the call comes after
            // UpdateDUTInfo, so the DUT fields are already in place when it runs.
            UpdateDigitalSignatureInfoTestReport(standardTestReportFormat, true);
            string serializedString = JsonConvert.SerializeObject(standardTestReportFormat);
            return serializedString;
        }

     
        /// <summary>
        /// Returns the public key to report: the one stored in a verified loaded eSDF, or else the
        /// test tool's own key in SPKI form. Any failure gives an empty string.
        /// </summary>
        private string GetESDFPublicKeyForExecutionInfo()
        {
            try
            {
                // Unlike GenerateESDFReport, this also requires the loaded eSDF text to be
                // non-blank before it is parsed.
                if (AppController.projectConfiguration.ProjectConfigurationModel?.projectModePreCompliance == false && CommonHelper.isESDFSignatureVerified && !string.IsNullOrWhiteSpace(CommonHelper.LoadedESDFData))
                {    // ESDF based flow
                    var rawJSONText = CommonHelper.LoadedESDFData;
                    var esdfRepord = JsonConvert.DeserializeObject<ESDFReport>(rawJSONText);
                    // A report without a signature section or key yields an empty string rather
                    // than null.
                    return esdfRepord?.DigitalSignatureInfoESDF?.ESDFPublicKey??string.Empty;
                }
                else // default case using in-house test tool flow
                {
                    return JSONAuthentication.GetTesterPublicKeySPKI();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod()}- {ex}");
                return string.Empty;
            }
        }
        #endregion

        #region QI TOOL_v1.1 Updates
        /// <summary>
        /// Generates the JSON test report
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <param name="folderLocation"></param>
        /// <param name="isParentJSON"></param>
        public void GenerateJsonReport(string timeStamp, string folderLocation, bool isParentJSON = false)
        {
            // Any failure, including an empty or invalid results path from
            // GetApplicationReportArtifacts, is logged and leaves no report written.
            try
            {
                string resultsJSON = "";
                QIAppMode tempAppmode = QIAppMode.NoPower;
                string authString = "";
                GetDutCap getDut = null;
                // GetApplicationReportArtifacts supplies the app mode for the execution info, the
                // getDut handle for the DUT info, and resultsJSON, the output file path.
                GetApplicationReportArtifacts(isParentJSON, folderLocation, out tempAppmode, out authString, out getDut, out resultsJSON);
                TestReport standardTestReportFormat = new TestReport();
                // The same three stripped copies are refreshed here as in the eSDF path, ahead of
                // the Update* calls.
                splStrManufactureTxt = StaticHelpers.RemoveSpecialCharacters(StrManufactureTxt);
                splStrModalNoTxt = StaticHelpers.RemoveSpecialCharacters(StrModalNoTxt);
                splStrSerialNoTxt = StaticHelpers.RemoveSpecialCharacters(StrSerialNoTxt);

                // The eSDF signature section is the only section dropped; all the others are
                // filled by the calls below, in this order.
                standardTestReportFormat.DigitalSignatureInfoESDF = null;
                UpdateSchemaVersion(standardTestReportFormat, "3.0");
                UpdateTestLabInfo(standardTestReportFormat);
                // isParentJSON is passed on here and to UpdateTestingScope, so parent and child
                // reports differ in execution info and scope.
                UpdateTestExecutionInfo(standardTestReportFormat, tempAppmode, isParentJSON);
                UpdateTestToolInfo(standardTestReportFormat);
                UpdateRemarkInfo(standardTestReportFormat);
                UpdateDUTInfo(standardTestReportFormat, getDut);
                UpdateTestingScope(standardTestReportFormat, isParentJSON);
                // The false flag selects the test-report form of the signature section;
                // vendor-specific information is added after it.
                UpdateDigitalSignatureInfoTestReport(standardTestReportFormat, false);
                UpdateVendorSpecificInformation(standardTestReportFormat);
                // The whole report is written as one serialized line to the results path,
                // replacing any existing file.
                using (StreamWriter sw = new StreamWriter(resultsJSON))
                {
                    sw.WriteLine(JsonConvert.SerializeObject(standardTestReportFormat));
                }
            }

            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger(DebugModeType.Exception, "BRIVATRA_Report_Module : GenerateJSON_Report() - ", ex);
            }

        }
        /// <summary>
        /// Test case can be called to test the JSON file serialization and authentication 
        /// To be used in unit testing.
        /// </summary>
        public void VerifyJSONFIle()
        {
            // Loads a sample report from the app data folder, signs it again and writes the result
            // beside it as a second file; any exception is dropped silently, with no log entry.
            try
            {
                TestReport standardTestReportFormat = new TestReport();
                string strJSON = "";
                using (StreamReader sr = new StreamReader(FWAppObj.FWHost.AppDataFolder + "\\SampleFiles\\__BRIVATRA_C3_Report.json"))
                {
                    strJSON = sr.ReadToEnd();
                }
                standardTestReportFormat = Newtonsoft.Json.JsonConvert.DeserializeObject<TestReport>(strJSON);
                // The signature is computed over this serialization, taken before the hash and
                // public key fields below are filled in.
                var currentJsonstri = JSONSerializer.Serialize(standardTestReportFormat);
                JSONAuthentication signobj = new JSONAuthentication();
                // A sample file with no signature section leaves DigitalSignatureInfo null, so
                // this line throws and nothing is written.
                standardTestReportFormat.DigitalSignatureInfo.EncryptedHash256Bits = signobj.SignJSONFile(currentJsonstri);
                standardTestReportFormat.DigitalSignatureInfo.TestToolPublicKey = JSONAuthentication._TesterPublicKey;

                // The output is serialized with JSONSerializer, the same serializer that produced
                // the text that was signed, and not with JsonConvert.
                using (StreamWriter sw = new StreamWriter(FWAppObj.FWHost.AppDataFolder + "\\SampleFiles\\__BRIVATRA_C3_Report2.json"))
                {
                    sw.WriteLine(JSONSerializer.Serialize(standardTestReportFormat));
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
