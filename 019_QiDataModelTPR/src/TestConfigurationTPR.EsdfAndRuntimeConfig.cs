/*
 * Reads ESDF and tester configuration into static fields of shared helper classes, checks an
 * edited ESDF against the current test list, runs a single named test case for its result, and
 * formats PRMC and nonce byte lists as hex text. PutEsdfData and UpdateProjectConfigStaticFields
 * copy values out of AppController.projectConfiguration into fields that other classes read later,
 * so the values those classes see depend on which of these ran last. PutVerifyEsdfData runs the
 * test-change check only for edited ESDF data. That check prunes removed tests and their results
 * only when the user answers Yes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork;
using QiDataResultsModel;
using QiDataResultsModel.UIModels;
using MOIConfiguration = AppFrameWork.MOIConfiguration;

namespace QiDataModelTPR
{
    public partial class TestConfigurationTPR : iUITestConfiguration
    {
        /// <summary>
        /// Finds a class in the QiDataModel assembly whose simple name equals testName, gives it
        /// the tester comms and a validation helper over all stored Qi messages, then validates it
        /// against the matching test case of the chosen version. It returns "name  -  result" and
        /// writes the validated case as JSON. An empty name, no matching type, no matching case, or
        /// a version other than V_1_3 or V_1_2_4 returns retval unchanged.
        /// </summary>
        private static string GetTestResult(string testName, string retval, CustomModeVersion ver)
        {
            if (testName != "")
            {
                var asm = Assembly.Load("QiDataModel");
                // Matching uses only the short type name, so the first type with that name in any
                // namespace is taken.
                Type type = asm.GetTypes().FirstOrDefault(t => t.Name == testName);

                var TestLogFolderPath = AppFrameWork.FWAppObj.FWHost.AppDataFolder + "Report\\UnitTestFiles\\EMUnitTestOutFiles\\";
                if (type != null)
                {
                    // Create an instance of the class
                    iTestCase testExample = (iTestCase)Activator.CreateInstance(type);
                    if (testExample != null)
                    {
                        testExample.ObjComm = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm;
                        var validationhelper = new QIvalidationhelper(ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.AllQImsgs, ComplianceSubtestEnum.UNKNOWN, CoilType.RX);
                        testExample.qIvalidationhelpers.Add(validationhelper);
                        TestCaseDetails rval = null;
                        // The version selects which static case list is searched. Every other
                        // version leaves rval null, so nothing is validated or written.
                        if (ver == CustomModeVersion.V_1_3) rval = QiDataResultsModel.CommonHelper.TestCaseListv1_3.Find(x => x.TestCaseEnum.ToString() == testName);
                        else if(ver == CustomModeVersion.V_1_2_4) rval = QiDataResultsModel.CommonHelper.TestCaseListv124.Find(x => x.TestCaseEnum.ToString() == testName);
                        if (rval != null)
                        {
                            // Validation runs on a deep copy, so results are not written into the
                            // shared case list.
                            testExample.testCase = rval.DeepCopy();
                            testExample.ValidateTest();
                            var name = testExample.testCase.TestCaseEnum.ToString();
                            // Only the display and file name lose the prefix: TD_Foo becomes "Foo"
                            // and is written to Foo_EC.json.
                            if (name.Contains("TD_")) name = name.Replace("TD_", "");
                            retval = name +"  -  "+ testExample.testCase.TestResultObject.TestResult.ToString();
                            var outData = JSONMapperEngine.JSONSerializer.Serialize(typeof(TestCaseDetails), testExample.testCase);
                            if(!Directory.Exists(TestLogFolderPath)) Directory.CreateDirectory(TestLogFolderPath);
                            // An existing file with the same name is overwritten on each run.
                            using (StreamWriter testFile = new StreamWriter(TestLogFolderPath + name + "_EC.json")) {
                                testFile.WriteLine(outData.ToString());
                            }
                        }
                    }
                }
            }
            return retval;
        }

        public void CTSorSimpleMode(bool selectedMode)
        {
            AppFrameWork.FWAppObj.FWHost.isSimpleMode = selectedMode;
        }

        public void PutEsdfData(MOIConfiguration.ESDFModel obj)
        {
            // The app mode and DUT profile below are read from the project's ESDF model, not from
            // obj directly. The decoded mode is then published as the CUSTOM_MODE_VER property.
            obj.MapEsdfElements();
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<QIAppMode>(ESDFElement.APP_MODE, out DecodeHelper.DecodedAppmode);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<DutProfile>(ESDFElement.PowerProfile, out LordeLix.QIHelper._dutProfile);
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CUSTOM_MODE_VER, DecodeHelper.DecodedAppmode);
        }

        public MOIConfiguration.HelperMethods.EsdfDataResponse PutVerifyEsdfData(MOIConfiguration.ESDFModel eSDFdata)
        {
            var response = new MOIConfiguration.HelperMethods.EsdfDataResponse();
            // Only edited ESDF data is checked against the test list. A fresh load always reports
            // success.
            if (eSDFdata.isFromEdit)
            {
                // Runs before the change check, which filters test cases from eSDFdata's ESDF
                // fields.
                eSDFdata.eSDFHelper.ConvertClientESDFToDictModel(eSDFdata);
                if (IntelligenceToIdentifyTestCaseChanges(eSDFdata))
                {
                    response.status = true;
                    response.statusMessage = "Loaded Successfully";
                }
                else
                {
                    response.status = false;
                    response.statusMessage = "Not Loaded Successfully";
                }
            }
            else
            {
                response.status = true;
                response.statusMessage = "Loaded Successfully";
            }
            return response;
        }

        public void UpdateProjectConfigStaticFields()
        {
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<TransmitterType>(ESDFElement.TRANSMITTER_TYPE, out QiDataResultsModel.CommonHelper.transmitterType);
            // The same GUARANTEED_POWER value fills both the UI field and the MPP field.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.GUARANTEED_POWER, out LordeLix.QIHelper.Guaranteedpower_UI);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.GUARANTEED_POWER, out LordeLix.QIHelper.mppGuranteedPower);
            LordeLix.QIHelper.supportedSRQProps = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.SUPPORTED_SRQ_PROPERTIES);
            LordeLix.QIHelper.supportedProps = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.SUPPORTED_PROPERTIES);
            LordeLix.QIHelper.supportedPTxProps = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.SUPPORTED_PTX_PROPERTIES);
            LordeLix.QIHelper.supportedADCProps = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.THERMISTOR_SELECTION_VECTOR);
            LordeLix.QIHelper.unpopulatedSlotnumbers = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.UNPOPULATED_SLOTS);
            QiDataResultsModel.CommonHelper.Enable_Popup = AppController.projectConfiguration.TesterConfigurationModel.isCoilPlacePopupEnabled;
            QiDataResultsModel.CommonHelper.RepeatCount = AppController.projectConfiguration.TesterConfigurationModel.repCount;
            // A non-empty bdiValue is parsed as hex, so "1A" gives 26. An empty one falls back to
            // the fixed default on the else branch. A text that is not valid hex throws here, and
            // nothing in this method catches it.
            if (AppController.projectConfiguration.TesterConfigurationModel.bdiValue != "" ) QiDataResultsModel.CommonHelper.BdiValue = Convert.ToUInt32(AppController.projectConfiguration.TesterConfigurationModel.bdiValue, 16);
            if (AppController.projectConfiguration.TesterConfigurationModel.bdiValue != string.Empty) QiDataResultsModel.CommonHelper.BdiValue = Convert.ToUInt32(AppController.projectConfiguration.TesterConfigurationModel.bdiValue, 16);
            else QiDataResultsModel.CommonHelper.BdiValue = 0x30313233;
            FWAppObj.FWHost.isSimpleMode = AppController.projectConfiguration.TesterConfigurationModel.isSimpleMode;
            // nonceValue is split on commas and each piece is parsed as hex: "0A,FF" gives [10,
            // 255]. An empty text gives an empty list.
            if (AppController.projectConfiguration.TesterConfigurationModel.nonceValue.Length > 0)
            {
                QiDataResultsModel.CommonHelper.NonceData = AppController.projectConfiguration.TesterConfigurationModel.nonceValue.Split(',').Select(x => Convert.ToByte(x, 16)).ToList();
            }
            else
            {
                QiDataResultsModel.CommonHelper.NonceData = new List<byte>();
            }
            // When no valmedex entries are stored, defaults are created and written back through
            // SetTesterConfig so the stored configuration also holds them.
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex == null || AppController.projectConfiguration.TesterConfigurationModel.valmedex.Count == 0)
            {
                MOIConfiguration.TesterInputConfiguration nc = AppController.projectConfiguration.TesterConfigurationModel;
                nc.valmedex = nc.GetValmedexDefaultInitialization("Active");
                AppController.projectConfiguration.SetTesterConfig(nc);
            }
        }

        /// <summary>
        /// Compares tests filtered by the current decoded app mode with tests filtered by obj's
        /// ESDF fields. It returns false only when changes were found and the user did not answer
        /// Yes. In every other case it returns true.
        /// </summary>
        public static bool IntelligenceToIdentifyTestCaseChanges(MOIConfiguration.ESDFModel obj)
        {
            bool boolValue = true;
            var oldFilteredTestcases = ModuleHelperTPR.FilterAllTestCases(DecodeHelper.DecodedAppmode);
            TestCaseFilterInfo fetchFilteredTestCases = ModuleHelperTPR.GetDefaultTestCaseFilterInfo();
            fetchFilteredTestCases.IsEsdfFilterRequired = true;
            fetchFilteredTestCases.requiredESDFValues = obj.AllESDFFields;
            var currentFilteredTestcases = fetchFilteredTestCases.GetFilteredTestCases();
            // res tells whether the new ESDF removes tests, dr holds the user's answer, and the
            // names of the removed tests come back through the out parameter.
            var (res, dr) = QiDataResultsModel.CommonHelper.IntelligenceToIdentifyTestCaseChanges(obj, oldFilteredTestcases, currentFilteredTestcases, out var filteredRemovedTestNames);
            if (res && dr == DialogResult.Yes)
            {
                // Every entry of the MOI test list dictionary is pruned (an empty one leaves nothing
                // to prune); results for the removed tests are dropped as well, so no result
                // survives without its test.
                foreach (var moiTests in QiDataResultsModel.CommonHelper.AllMoiTestList.Values)
                    moiTests.RemoveAll(x => filteredRemovedTestNames.Contains(x.TestCaseEnum));
                QiDataResultsModel.CommonHelper.resultsKeeper.RemoveAll(x => filteredRemovedTestNames.Contains(x.updatedTestCaseDetails.TestCaseEnum));
                // The previous ESDF is kept so it can be restored. The new one is applied only
                // while the report's parent values are updated.
                var prevESDF = AppController.projectConfiguration.EsdfConfigurationModel.DeepClone();
                // Cloned from the saved copy so that members other than the two fields set below
                // stay as they were.
                var newEsdf = prevESDF.DeepClone();
                try
                {
                    newEsdf.AllESDFFields = obj.AllESDFFields;
                    newEsdf.Esdf_Elements = obj.Esdf_Elements;
                    AppController.projectConfiguration.SetEsdfConfig(newEsdf);
                    ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.UpdateParentValuestoReport(FWAppObj.FWHost.ParentReprtFolder);
                }
                finally
                {
                    // Runs even if the report update throws, so the project configuration always
                    // ends with its previous ESDF.
                    AppController.projectConfiguration.SetEsdfConfig(prevESDF);
                }
            }
            else
            {
                // Changes found but declined: the caller reports "Not Loaded Successfully".
                if (res)
                    boolValue = false;
            }
            return boolValue;
        }

        public string GetDefaultPrmcPoolData()
        {
            string res = "";
            try
            {
                // Each code becomes "0x" plus upper-case hex padded to four digits: 26 gives
                // "0x001A". PadLeft never truncates, so 0x12345 stays "0x12345". A null list makes
                // string.Join throw, and the catch returns an empty string.
                res = string.Join(",", AppController.DefaultMCcode?.ConvertAll<string>(x => "0x" + x.ToString("X").PadLeft(4, '0')));
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HOST, MethodBase.GetCurrentMethod().Name + e.Message);
                return res = string.Empty;
            }
            return res;
        }

        public string GetRandomConfigurableData()
        {
            string res = "";
            try
            {
                // The random PRMC values use the same "0x" four-digit format, and a null result
                // likewise ends in an empty string.
                var val = ModuleHelperTPR.ConfigureRandomPRMC();
                res = string.Join(",", val?.ConvertAll<string>(x => "0x" + x.ToString("X").PadLeft(4, '0')));
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HOST, MethodBase.GetCurrentMethod().Name + e.Message);
                return res = string.Empty;
            }
            return res;
        }

        public string PutNonceData(string nonceData)
        {
            string res = "";
            try
            {
                // Each nonce entry of at most two hex characters is read as hex, and any longer
                // entry as a decimal byte. So "10" gives 16, while "200" gives 200. An entry that
                // fits neither rule, or any exception, yields an empty string.
                NonceDataModel responseData = Newtonsoft.Json.JsonConvert.DeserializeObject<NonceDataModel>(nonceData);
                List<byte> val1 = new List<byte>();
                foreach (string val in responseData.nonce_data)
                {
                    if (val.All(c => Uri.IsHexDigit(c)) && val.Length <= 2)
                    {
                        val1.Add(Convert.ToByte(val, 16));
                    }
                    else if (byte.TryParse(val, out byte bytevaal))
                    {
                        val1.Add(bytevaal);
                    }
                    else
                    {
                        return res = string.Empty;
                    }
                }
                // Bytes are written back as unpadded upper-case hex: 200 gives "C8" and 5 gives
                // "5". The result is only returned and is not stored in the configuration.
                res = string.Join(",", val1?.ConvertAll<string>(x => x.ToString("X")));
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HOST, MethodBase.GetCurrentMethod().Name + " : " + e.Message);
                return res = string.Empty;
            }
            return res;
        }
        public void RuntimeConfiguraitons(MOIConfiguration.RuntimeConfiguration runtimeConfiguration)
        {
            // Convert.ToInt32 throws when RandomSeed cannot be converted or does not fit in an
            // int, and nothing here catches it.
            AppController.projectConfiguration.TesterConfigurationModel.randomSeed = Convert.ToInt32(runtimeConfiguration.RandomSeed);
        }
    }
}
