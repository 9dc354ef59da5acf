/*
 * Fills the parts of a JSON test compliance report: execution summary, remark, testing scope,
 * vendor information and digital signatures. Each Update method takes the shared TestReport and
 * writes its own section. For a parent JSON it reads test cases from CommonHelper.resultsKeeper,
 * and otherwise from the selected test case lists. Cases for which SaveNonComplianceResults
 * returns true are always left out, and NA results are left out of scope lists. The signature
 * methods serialize the report and sign that text, so any field changed after signing is not
 * covered. Most methods log exceptions instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using Newtonsoft.Json;
using static AppFrameWork.DataBaseInfo.DBHelper;

namespace QiDataResultsModel
{
    /// <summary>
    /// This BRIVATRA_Report_Module class helps in generation of the Test compliance report
    /// </summary>
    public partial class BRIVATRA_Report_Module
    {        
        #region "Json Report"
        /// <summary>
        /// Writes project name, run count, test scope, result counts, creation time, spec version
        /// and ESDF public key into TestExecutionDetails. If any step throws, the error is logged
        /// and the fields already set keep their new values.
        /// </summary>
        private void UpdateTestExecutionInfo(TestReport standardTestReportFormat, QIAppMode tempAppmode, bool isParentJson)
        {
            try
            {
                standardTestReportFormat.TestExecutionDetails.ProjectId = AppController.projectConfiguration.ProjectConfigurationModel.projectName;
                standardTestReportFormat.TestExecutionDetails.ReportSequence = CommonHelper.RunCount;
                //update test scope and test results

                List<string> updateTestScope = new List<string>();
                // The scope list drops NA results and non-compliance-only cases, so it can be
                // shorter than the counted collection built further down.
                if (isParentJson)
                {
                    var nonNASelectedTestCaseCollection = CommonHelper.resultsKeeper.Where(
                        testCaseObj => !CheckTestResult_NA(testCaseObj.updatedTestCaseDetails.TestResultObject.TestResult) && !SaveNonComplianceResults(testCaseObj.updatedTestCaseDetails.m_TestCaseEnum))
                        .ToList();
                    foreach (var resultKeeperInfo in nonNASelectedTestCaseCollection)
                    {
                        var sectionNoPlusTestName = GetTestCaseScopeData(resultKeeperInfo.updatedTestCaseDetails.TestCaseEnum);
                        var testcaseId = CommonHelper.GetTestCaseID(resultKeeperInfo.updatedTestCaseDetails.m_TestCaseEnum);
                        // Removes the test case ID from the scope text and trims it. For example,
                        // a scope of "TC01 4.2 Power transfer" with ID "TC01" becomes "4.2 Power
                        // transfer". Replace removes every occurrence of the ID, not just a
                        // leading one.
                        sectionNoPlusTestName = sectionNoPlusTestName.Replace(testcaseId, "").Trim();
                        updateTestScope.Add(sectionNoPlusTestName);
                    }
                }
                else
                {
                    var nonNASelectedTestCaseCollection = CommonHelper.AllSelectedTestCases.Where(
                        testCaseObj => !CheckTestResult_NA(testCaseObj.m_TestResults.TestResult) && !SaveNonComplianceResults(testCaseObj.m_TestCaseEnum))
                        .ToList();
                    foreach (var testCase in nonNASelectedTestCaseCollection)
                    {
                        var sectionNoPlusTestName = GetTestCaseScopeData(testCase.m_TestCaseEnum);
                        var testcaseId = CommonHelper.GetTestCaseID(testCase.m_TestCaseEnum);
                        sectionNoPlusTestName = sectionNoPlusTestName.Replace(testcaseId, "").Trim();
                        updateTestScope.Add(sectionNoPlusTestName);
                    }
                }

                standardTestReportFormat.TestExecutionDetails.TestScope = updateTestScope.ToArray();
                var updateTestResult = "";
                // If the null checks below fail, these zero counts and the empty result string are
                // what get written to the report.
                var testResultCount = new TestResultsData(0, 0, 0, 0, 0, 0, 0);
                if (isParentJson)
                {
                    if (CommonHelper.SelectedTestCaseList is not null)
                    {
                        var nonNASelectedTestCaseCollection = new List<TestCaseDetails>();
                        for (int i = 0; i < CommonHelper.resultsKeeper.Count; i++)
                        {
                            // Unlike the scope list, only non-compliance-only cases are skipped
                            // here, so NA results still go into the counts.
                            if (SaveNonComplianceResults(CommonHelper.resultsKeeper[i].updatedTestCaseDetails.m_TestCaseEnum))
                                continue;
                            nonNASelectedTestCaseCollection.Add(CommonHelper.resultsKeeper[i].updatedTestCaseDetails);
                        }
                        testResultCount = TestResultsData.GetTestResultCount(nonNASelectedTestCaseCollection);
                        // Produces text such as "Total: 10, Selected: 8, Pass: 6, Fail: 1,
                        // Inconclusive: 0, NotRun: 1", built from the same counts as the numeric
                        // fields below.
                        updateTestResult = $"Total: {testResultCount.Total}, Selected: {testResultCount.Selected}, Pass: {testResultCount.Pass}, Fail: {testResultCount.Fail}, " +
                                           $"Inconclusive: {testResultCount.Inconclusive}, NotRun: {testResultCount.NotRun}";
                    }
                }
                else
                {
                    if (CommonHelper.AllSelectedTestCases is not null)
                    {
                        var nonNASelectedTestCaseCollection = new List<TestCaseDetails>();
                        for (int i = 0; i < CommonHelper.AllSelectedTestCases.Count; i++)
                        {
                            if (SaveNonComplianceResults(CommonHelper.AllSelectedTestCases[i].m_TestCaseEnum))
                                continue;

                            nonNASelectedTestCaseCollection.Add(CommonHelper.AllSelectedTestCases[i]);
                        }
                        testResultCount = TestResultsData.GetTestResultCount(nonNASelectedTestCaseCollection);
                        updateTestResult = $"Total: {testResultCount.Total}, Selected: {testResultCount.Selected}, Pass: {testResultCount.Pass}, Fail: {testResultCount.Fail}," +
                                           $" Inconclusive: {testResultCount.Inconclusive}, NotRun: {testResultCount.NotRun}";
                    }
                }

                standardTestReportFormat.TestExecutionDetails.TestResult = updateTestResult;
                standardTestReportFormat.TestExecutionDetails.Passed = testResultCount.Pass;
                standardTestReportFormat.TestExecutionDetails.Failed = testResultCount.Fail;
                standardTestReportFormat.TestExecutionDetails.Inconclusive = testResultCount.Inconclusive;
                standardTestReportFormat.TestExecutionDetails.NotRun = testResultCount.NotRun;
                standardTestReportFormat.TestExecutionDetails.CreationTime = CommonHelper.GetCurrentDateTimeInRFC3339Format();
                var descriptionEnum = EnumHelper.GetEnumDescription(tempAppmode, true);
                // Strips a leading run of letters plus an underscore from the enum description
                // when the host AppMode is 0 or the BPP/EPP certification check passes. For
                // example, "Abc_2.0" becomes "2.0". In every other case the full description is
                // kept.
                standardTestReportFormat.TestExecutionDetails.SpecVersion = FWAppObj.FWHost.AppMode == 0 || (StaticHelpers.VerifyBPPEPPCertification(ElteNor.QIHelper._dutProfileTPT, QIAppMode.WPC, DutProfile.TransmitterBPP)) ? Regex.Replace(descriptionEnum, @"^[A-Za-z]+_", "") : descriptionEnum;
                standardTestReportFormat.TestExecutionDetails.ESDFPublicKey = GetESDFPublicKeyForExecutionInfo();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DelegateError, $"{MethodBase.GetCurrentMethod()}- {ex}");
            }
        }

        /// <summary>
        /// Has no try/catch, so an exception from the remark helper reaches the caller.
        /// </summary>
        private void UpdateRemarkInfo(TestReport standardTestReportFormat)
        {
            standardTestReportFormat.ReportRemark = CommonHelper.GetReportRemarksBasedonESDFSignatureVerification();
            
        }

        /// <summary>
        /// An ESDF report is signed into DigitalSignatureInfoESDF. Any other report is signed over
        /// its indented JSON, and the result replaces DigitalSignatureInfo. The signed text
        /// therefore holds the DigitalSignatureInfo value that was present before this call.
        /// </summary>
        private static void UpdateDigitalSignatureInfoTestReport(TestReport standardTestReportFormat, bool isESDFReport)
        {
            try
            {
                if (isESDFReport)
                {
                    GetDigitalSignatureInfoESDF(standardTestReportFormat);
                    return;
                }

                // Indented formatting is part of the signed text, so a verifier must reproduce the
                // same serialization to match the hash.
                var tempString = JsonConvert.SerializeObject(standardTestReportFormat, Formatting.Indented);
                standardTestReportFormat.DigitalSignatureInfo = GetDigitalSignatureInfo(tempString);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppError, $"{MethodBase.GetCurrentMethod()}- ", ex);
            }
        }

        /// <summary>
        /// The hash field is cleared, and the public key and timestamp are set, before serializing.
        /// The signed JSON therefore contains an empty hash and the final key and timestamp.
        /// Changing this order changes what the signature covers.
        /// </summary>
        private static void GetDigitalSignatureInfoESDF(TestReport standardTestReportFormat)
        {
            var authenticate = new TelbeTix.JSONAuthentication();
            standardTestReportFormat.DigitalSignatureInfoESDF.EncryptedHash256Bits = string.Empty;
            standardTestReportFormat.DigitalSignatureInfoESDF.ESDFPublicKey = TelbeTix.JSONAuthentication.GetTesterPublicKeySPKI();
            // UTC time with second precision and a literal Z suffix.
            standardTestReportFormat.DigitalSignatureInfoESDF.TimeStamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            // Unlike the non-ESDF path, this serialization is not indented.
            var tempString = JsonConvert.SerializeObject(standardTestReportFormat);
            standardTestReportFormat.DigitalSignatureInfoESDF.EncryptedHash256Bits = authenticate.SignJSONFile(tempString);
        }

        /// <summary>
        /// Signs the given string and pairs the signature with the tester public key. There is no
        /// exception handling, so failures go to the caller.
        /// </summary>
        public static DigitalSignature GetDigitalSignatureInfo(string strdata)
        {
            var authenticate = new TelbeTix.JSONAuthentication();
            var digSignInfo = new DigitalSignature();
            digSignInfo.EncryptedHash256Bits = authenticate.SignJSONFile(strdata);
            digSignInfo.TestToolPublicKey = TelbeTix.JSONAuthentication._TesterPublicKey;
            return digSignInfo;
        }

        private static void UpdateVendorSpecificInformation(TestReport standardTestReportFormat)
        {
            try
            {
                standardTestReportFormat.VendorSpecificInformation = "";
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppError, $"{MethodBase.GetCurrentMethod()}- ", ex);
            }
        }

        /// <summary>
        /// Builds TestingScope from each included case's QiTestinfo. Only the non-parent path fills
        /// applied VALMEDEX numbers and blanks data for cases that did not run.
        /// </summary>
        private void UpdateTestingScope(TestReport standardTestReportFormat, bool isParentJSON)
        {
            try
            {
                //update testing scope object
                var testInfo = new List<Testinformation>();                
                if (isParentJSON)
                {
                    // The parent path copies QiTestinfo from resultsKeeper as it is, skipping NA
                    // and non-compliance-only cases.
                    for (int i = 0; i < CommonHelper.resultsKeeper.Count; i++)
                    {
                        if (CheckTestResult_NA(CommonHelper.resultsKeeper[i].updatedTestCaseDetails.TestResultObject.TestResult) ||
                           SaveNonComplianceResults(CommonHelper.resultsKeeper[i].updatedTestCaseDetails.m_TestCaseEnum))
                            continue;
                        testInfo.Add(CommonHelper.resultsKeeper[i].QiTestinfo);
                    }
                }
                else
                {
                    // Each selected case is matched to its resultsKeeper entry by DisplayName.
                    // Find returns the first match, and a case with no match is left out of the
                    // scope.
                    foreach (var item in CommonHelper.SelectedTestCaseList)
                    {

                        if (CheckTestResult_NA(item.m_TestResults.TestResult) || (SaveNonComplianceResults(item.m_TestCaseEnum)))
                            continue;

                        var tempinfo = CommonHelper.resultsKeeper.Find(x => x.updatedTestCaseDetails.DisplayName == item.DisplayName)?.QiTestinfo;
                        if (tempinfo is not null)
                        {
                            FetchAppliedNotalsWhenRunningTestCase(item.TestCaseEnum, tempinfo);
                            // For a case whose result is "NotRun", the logs are set to null and
                            // each plot gets an empty value array. Because tempinfo is the object
                            // held by resultsKeeper, these changes also show up there.
                            if (tempinfo.TestResult.Equals("NotRun"))
                            {
                                tempinfo.TestLogs = null;
                                List<PlotData> testData = tempinfo.PlotData.ToList();
                                foreach (var plot in testData)
                                {
                                    plot.Value = new double[] { };
                                }
                            }
                            testInfo.Add(tempinfo);
                        }
                    }
                }

                standardTestReportFormat.TestingScope = testInfo.ToArray();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppError, $"{MethodBase.GetCurrentMethod()}- ", ex);
            }
        }

        /// <summary>
        /// Sets AppliedNOTALs on tempinfo to the VALMEDEX numbers that both map to this test and
        /// are active for the current app mode.
        /// </summary>
        private void FetchAppliedNotalsWhenRunningTestCase(ComplianceTestEnum testEnum, Testinformation tempinfo)
        {
            try
            {
                // The default value is set first, so the field keeps it when no VALMEDEX applies or
                // when a step below throws.
                tempinfo.AppliedNOTALs = new string[1] {defaultStringValue};
                // Returns an empty list when the test has no mapping or the lookup fails, which
                // leaves the default value in place.
                var notalnumbers = GetValmedexNumbers(testEnum);

                if (notalnumbers is not null)
                {
                    if (notalnumbers.Count > 0)
                    {
                        List<string> valmedexToAdd = new List<string>();
                        // Configured VALMEDEX entries are kept only if they are active and their
                        // appModeDescription contains the current mode's description. Contains
                        // matches substrings, so a description that appears inside a longer one
                        // also matches.
                        var descEnum = EnumHelper.GetEnumDescription(LordeLix.QIHelper.QIAppmode, true);
                        
                        var notals = AppController.projectConfiguration.TesterConfigurationModel.valmedex
                            .Where(x => x.Value.isActive && x.Value.appModeDescription.Contains(descEnum))
                            .Select(x => x.Key)
                            .ToList();

                        if (notals is not null)
                        {
                            if (notals.Count > 0)
                            {
                                for (int i = 0; i < notals.Count; i++)
                                {
                                    // Takes the intersection of configured entries and the test's
                                    // mapped numbers. The result follows the order of the
                                    // configuration, not the mapping.
                                    if (notalnumbers.Contains(notals[i]))
                                    {
                                        var notaltoParse = EnumHelper.GetValmedexNumberFromENUM(notals[i]);
                                        valmedexToAdd.Add(notaltoParse);
                                    }
                                }                                
                            }
                        }
                        // If nothing matched, the single default value set above stays in place.
                        if (valmedexToAdd.Count > 0)
                        {
                            tempinfo.AppliedNOTALs = ConvertListToArrayWithDefault(valmedexToAdd);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppError, $"{MethodBase.GetCurrentMethod()}- ", ex);
            }
        }

        /// <summary>
        /// Maps a test case enum to VALMEDEX enum values in two steps. The test's sequence number
        /// looks up its applicability numbers, and each number is then looked up in the VALMEDEX
        /// view to get its notice number.
        /// </summary>
        private List<ValmedexNumber> GetValmedexNumbers(ComplianceTestEnum testEnum)
        {
            var resultnotalnumbers = new List<ValmedexNumber>();
            try
            {
                // The SequenceNumber attribute is the key used by the mapping dictionary.
                int test_id = DBHelper.GetDBInfoFromEnum(testEnum, TestCaseAttributes.SequenceNumber);
                var valmedexMapping = AppController.DatabaseQueriedData.GetValmedexMappingDB();
                var notalinfo = AppController.DatabaseQueriedData.GetValmedexViewInfoDB();

                if (valmedexMapping.TryGetValue(test_id, out var testid_ValmedexNumbers))
                {
                    // The HashSet drops duplicate applicability numbers, so each VALMEDEX is added
                    // at most once.
                    HashSet<int> valmedexApplicability = new HashSet<int>(testid_ValmedexNumbers.NOTALCOLLECTION.ValmedexApplicability);
                    foreach (var notalnumber in valmedexApplicability)
                    {
                        // Applicability numbers with no entry in the VALMEDEX view are skipped
                        // silently.
                        if (notalinfo.TryGetValue(notalnumber, out var valmedexDetails))
                        {
                            // Converts the view's notice number to the ValmedexNumber enum.
                            ValmedexNumber valmedexNumber_result = EnumHelper.GetEnumFromValmedexNumber<ValmedexNumber>(valmedexDetails.NOTICENUMBER);
                            resultnotalnumbers.Add(valmedexNumber_result);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, the numbers collected so far are still returned, so the caller
                // may get a partial list.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DelegateError, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return resultnotalnumbers;
        }
        #endregion
    }
}
