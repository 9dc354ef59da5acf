/*
 * Works out which available test cases were never executed, and writes TPT-related ESDF
 * configuration values into a PDF as label/value rows. CalculateNotRunTests collects the IDs of
 * passed, failed and inconclusive tests, then walks every app-mode list in
 * CommonHelper.AllAvailableTestList and appends each case whose ID is missing to the caller's
 * list. SDFField_TPT_PDF reads values from the project's ESDF configuration model and hands them
 * to the PDF writer in a fixed order. Boolean flags go through GetYesNoStringFromEsdf and string
 * lists through ConvertListToArrayWithDefault. Both methods log exceptions instead of throwing
 * them.
 */
using AppFrameWork;
using TelbeTix;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.Eventing.Reader;
using System.IO.Packaging;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Windows.Interop;
using static System.Net.WebRequestMethods;
using static QiDataResultsModel.CommonHelper;
using Newtonsoft.Json.Converters;
using System.Web.UI.WebControls;
using System.Diagnostics.Contracts;
using System.Web.Security;

namespace QiDataResultsModel
{
    /// <summary>
    /// Class based PDF Report generation based on dynamic MigraDoc
    /// This BRIVATRA_Report_Module is generic module which supports all medium & high end products.
    /// It support TPR,TPT,LPT protocal.
    /// </summary>
    public partial class BRIVATRA_Report_Module
    {
        #region Not-Run Test Calculations

        /// <summary>
        /// Fills notRunTests in place and never clears it, so entries the caller already put there
        /// stay. A test ID is matched against every app-mode list separately. For example, with
        /// executed IDs {A, B} and mode lists [A, C] and [C], C is added twice.
        /// </summary>
        public void CalculateNotRunTests(List<TestCaseDetails> passTests, List<TestCaseDetails> failTests, List<TestCaseDetails> inconclusiveTests, List<TestCaseDetails> notRunTests)
        {
            try
            {
                // Create a HashSet of all executed Test IDs for quick lookup
                HashSet<string> executedTestIds = new HashSet<string>();
                // Concat throws if any of the three lists is null; the catch below then logs it
                // and notRunTests stays unchanged.
                foreach (var test in passTests.Concat(failTests).Concat(inconclusiveTests))
                {
                    // The HashSet ignores repeats, so a test that was executed several times
                    // counts once. It also makes each lookup below a constant-time check.
                    executedTestIds.Add(test.TestId);
                }

                // Iterate through AllAvailableTestList and check if TestId exists in executedTestIds
                foreach (KeyValuePair<QIAppMode, List<TestCaseDetails>> kvpAvailableExecutedTestCaseForAppMode in CommonHelper.AllAvailableTestList)
                {
                    // Tests are compared only by TestId; any other field of TestCaseDetails plays
                    // no part.
                    foreach (TestCaseDetails testcase in kvpAvailableExecutedTestCaseForAppMode.Value)
                    {
                        // If the test id is not found in executed test ids then add the test case to the not run
                        if (!executedTestIds.Contains(testcase.TestId))
                        {
                            notRunTests.Add(testcase);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // If an exception occurs partway through, cases already appended remain in
                // notRunTests.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : CalculateNotRunTests - ", ex);
            }
        }

        #endregion
        /// <summary>
        /// Writes one PDF row per ESDF item, and the rows appear in the order of these calls. An
        /// exception stops the remaining rows, while rows already written stay in the document.
        /// </summary>
        private static void SDFField_TPT_PDF(ReportModule_PDF objPdfWriter)
        {
            try
            {
                // The out value is used only for the last row, SUPPORTED POWER MODES. A missing or
                // blank mode is shown as "None".
                AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.E_15_currentMode, out string currentMode);
                currentMode = string.IsNullOrWhiteSpace(currentMode) ? "None" : currentMode;

                string appModeDesc = EnumHelper.GetEnumDescription(ElteNor.QIHelper.QIAppmodeTPT);

                // ESDF Values
                objPdfWriter.Add_ParameterValuePair("MAGNETIC COVER TYPE", MagneticCoverHelper.Description(MagneticCoverHelper.Current), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("AUTHENTICATION", GetYesNoStringFromEsdf(ESDFElement.E_9_SupportAuthentication), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("OUT OF BAND COMMUNICATION", GetYesNoStringFromEsdf(ESDFElement.E_32_OutOfBand), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("DUPLEX SUPPORT", GetYesNoStringFromEsdf(ESDFElement.E_33_supportDuplex), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("NEGOTIATION", GetYesNoStringFromEsdf(ESDFElement.E_34_supportNegotiated), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("WPID", GetYesNoStringFromEsdf(ESDFElement.E_10_SupportWPID), Colors.Black);
                // List values are joined with ", ", so ["A", "B"] prints "A, B". A null or empty
                // list prints "None".
                objPdfWriter.Add_ParameterValuePair("SUPPORTED PTx PROP DATA PACKETS",
                    string.Join(", ", ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.E_12_MgmtProtocolGetPackets))),
                   MigraDocCore.DocumentObjectModel.Colors.Black);
                objPdfWriter.Add_ParameterValuePair("XID DATA PACKET", GetYesNoStringFromEsdf(ESDFElement.E_35_SupportXIDDataPacket), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("PCH DATA PACKET", GetYesNoStringFromEsdf(ESDFElement.E_36_SupportPCHDataPacket), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("SUPPORTED OPTIONAL PROTOCOLS",
                    string.Join(", ", ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.E_11_Optionalprotocol))),
                    MigraDocCore.DocumentObjectModel.Colors.Black);
                // The int is printed as returned by the extraction, with no clamping.
                objPdfWriter.Add_ParameterValuePair("GUARANTEED LOAD POWER", AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.E_37_GuaranteePowerLoad).ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("RESTRICTED MODE", GetYesNoStringFromEsdf(ESDFElement.E_38_supportRestricted), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("RESTRICTED TO-FULL MODE", GetYesNoStringFromEsdf(ESDFElement.E_39_SupportRestrictedToMode), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("CLOAK", GetYesNoStringFromEsdf(ESDFElement.E_40_SupportCloakTest), Colors.Black);
                // The ToString call on the joined string returns the same text.
                objPdfWriter.Add_ParameterValuePair("SUPPORTED CLOAK REASONS",
                    string.Join(", ", ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel
                        .TryExtractEsdfValue<List<string>>(ESDFElement.E_41_CloakTestReason)))
                        .ToString(), Colors.Black);
                // Math.Max keeps the printed retry count at 1 or more, so a stored 0 or -3 prints
                // "1".
                objPdfWriter.Add_ParameterValuePair("CLOAK RETRY COUNT", Math.Max(
                    AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.E_42_CloakRetryCount)
                    , 1).ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("DETECT PING", GetYesNoStringFromEsdf(ESDFElement.E_43_DetectPingReason), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("SUPPORTED OPTIONAL GET REQUESTS",
                    string.Join(", ",
                    ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.E_13_OptionalGetAPIRequest))).ToString(), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("SRQ VERSION SELECT", GetYesNoStringFromEsdf(ESDFElement.E_44_SRQVersionSelect), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("DPLOSS CALIBRATION", GetYesNoStringFromEsdf(ESDFElement.E_14_DPlossCalibration), Colors.Black);
                objPdfWriter.Add_ParameterValuePair("SUPPORTED POWER MODES", currentMode.ToString(), Colors.Black);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Gives "Yes" only when the extraction succeeds and the value is true. A missing element
        /// or a false value gives "No".
        /// </summary>
        private static string GetYesNoStringFromEsdf(ESDFElement element)
        {
            return AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(element, out bool value) && value ? "Yes" : "No";
        }
        /// <summary>
        /// Turns a null or empty list into the single-element array {"None"}, so string.Join never
        /// yields an empty cell. Otherwise it returns the list's items as a new array.
        /// </summary>
        public static string[] ConvertListToArrayWithDefault(List<string> collections)
        {
            return (collections != null && collections.Count > 0) ? collections.ToArray() : new[] { "None" };
        }

    }
}
