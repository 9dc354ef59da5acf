/*
 * Builds a PDF quality report for a finished test run and saves it under the folder passed in. It
 * first reads the application mode, power profile, spec version, capability object and supported
 * property list from one of two helpers, depending on whether the host runs in Simple/Compliance
 * mode or a tester mode. It then builds a file name and configures a ReportModule_PDF document.
 * Sections are appended in a fixed order: session information, specifications, tester
 * configuration, overview percentages, self-declaration form, notes, per-outcome lists and a
 * detailed per-test summary. One filtered test-case list feeds the overview counts, the
 * categorising step and every later result section, and the counts are copied into a pdfInfoClass
 * that is handed to the save call.
 */
using AppFrameWork;
using TelbeTix;
using LordeLix;
using MigraDocCore.DocumentObjectModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using QITPTHelper = ElteNor.QIHelper;
namespace QiDataResultsModel
{
    public partial class BRIVATRA_Report_Module
    {


        #region Generate PDF FULL Report

        /// <summary>
        /// Returns true unless an exception is thrown anywhere in the body; in that case it logs
        /// the error and returns false. The boolean returned by SaveReportToFile is not folded into
        /// the result. The timeStamp argument is not read in this body; the file name gets its own
        /// timestamp from StaticHelpers.
        /// </summary>
        public bool GeneratePDF_Full_Report(string timeStamp, string folderLocation)
        {
            bool result = true;
            int passcount = 0;
            int faulcount = 0;
            // Both mode branches below assign all five of these values. The initial values only
            // satisfy definite assignment and never reach the report on a normal run.
            QIAppMode qIAppMode = QIAppMode.ExtendedCSC14A16QuavilorExt_1_1_0_WiFiDD_1_0_1;
            QISpecVersion specVersion = QISpecVersion.Qi_Spec_1_2_4;
            string pwrClassProfile = "";
            GetDutCap objgetCap = null;
            List<string> supportedProps = new List<string>();
            
            try
            {
                // Simple and Compliance modes read from QIHelper. Every other AppMode reads the
                // TPT-suffixed members of ElteNor.QIHelper (aliased as QITPTHelper at the top),
                // and in those modes the implemented property list comes from the ESDF
                // configuration instead.
                if (FWAppObj.FWHost.AppMode == AppModule.Simple || FWAppObj.FWHost.AppMode == AppModule.Complience)
                {
                    qIAppMode = QIHelper.QIAppmode;
                    pwrClassProfile = QIHelper._dutProfile.ToString();
                    specVersion = QIHelper.QI_Spec_Version;
                    objgetCap = QIHelper.objgetCap;
                    supportedProps = QIHelper.supportedProps;
                }
                else
                {
                    qIAppMode = QITPTHelper.QIAppmodeTPT;
                    pwrClassProfile = QITPTHelper._dutProfileTPT.ToString();
                    specVersion = QITPTHelper.QI_Spec_VersionTPT;
                    objgetCap = QITPTHelper.objgetCap;
                    // This overload of TryExtractEsdfValue takes no out parameter and returns the
                    // extracted list directly, so supportedProps may come back null or empty. The
                    // Simple-mode loop further down tolerates null through its ?.Count check.
                    supportedProps = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.ImplementedSRQRQPROP);
                }
                #region Update Modular Values
                // The five outcome colours are parsed once from ARGB hex strings and reused in
                // both the overview percentage rows and the per-outcome lists, so each outcome has
                // the same colour in both places. The detailed summary further down parses its own
                // colour literals instead.
                var selstrPass = MigraDocCore.DocumentObjectModel.Color.Parse("0xFF28A745");
                var selstrFail = MigraDocCore.DocumentObjectModel.Color.Parse("0xFFDC3545");
                var selstrInconclusive = MigraDocCore.DocumentObjectModel.Color.Parse("0xFFF16A0F");
                var selstrNotRun = MigraDocCore.DocumentObjectModel.Color.Parse("0xFFFFC107");
                var selstrOther = MigraDocCore.DocumentObjectModel.Color.Parse("0xFF87CEEB");
                    // Stores the PropertyListAfterTestRun table from the results keeper in the
                    // propTable field of this partial class.
                    propTable = HostRef.ResultsKeeper.GetTable("PropertyListAfterTestRun");


                #endregion
                // Only these sanitised copies go into the file name. The report body still prints
                // the raw StrModalNoTxt and StrSerialNoTxt values.
                splStrManufactureTxt = StaticHelpers.RemoveSpecialCharacters(StrManufactureTxt);
                splStrModalNoTxt = StaticHelpers.RemoveSpecialCharacters(StrModalNoTxt);
                splStrSerialNoTxt = StaticHelpers.RemoveSpecialCharacters(StrSerialNoTxt);
                Assembly assembly = Assembly.GetExecutingAssembly();
                // The path is built as folderLocation, a backslash, the short name for the current
                // mode, the manufacturer/model suffix, "_BRIVATRA_C3_Report_", the current time
                // formatted as ddMMyy_HHmmss (six date digits, an underscore, six time digits) and
                // ".pdf". Because of the seconds-level stamp, a second run in a later second gets
                // a different name.
                mFileName = folderLocation +"\\" +AppController.getShotNameForAppMode(qIAppMode)+ StaticHelpers.getManufacturerAndModelNameSuffix(splStrManufactureTxt, splStrModalNoTxt) + "_BRIVATRA_C3_Report_" + StaticHelpers.GetCurrentDateAndTime("ddMMyy_HHmmss") + ".pdf";
                // Creates the Report subfolder under the application data folder when it is
                // missing. Directory.CreateDirectory also creates any missing parent directories.
                if (!Directory.Exists(HostRef.AppDataFolder + "Report\\"))
                {
                    Directory.CreateDirectory(HostRef.AppDataFolder + "Report\\");
                }
                // pdfInfo collects the result counts and the chart flag that SaveReportToFile
                // receives at the end.
                pdfInfoClass pdfInfo = new pdfInfoClass();
                // All spacing and font-size setters are called before any content is appended to
                // the document.
                ReportModule_PDF reportDoc = new ReportModule_PDF(HostRef, Orientation.Portrait);
                reportDoc.SetLinespacing(1);
                reportDoc.SetTextFontSize(8);
                reportDoc.SetTableHeaderFontSize(35);
                reportDoc.SetTitleFontSize(25);
                reportDoc.SetSubTitleFontSize(12);


                // The header carries two logos and a footer. The left logo is AppLogo.png in the
                // directory of the executing assembly, and the right logo comes from the host's
                // temp path. The footer carries the application name and host software version.
                // The Date is the local time when the report is generated, not when the tests ran.
                HeaderInfo headerInfo = new HeaderInfo(ApplicationDisplayName + " Reference Tester Quality Report", true);
                headerInfo.ImagePathLeft = Directory.GetParent(assembly.Location)?.ToString() + "\\AppLogo.png";
                headerInfo.ImagePathRight = HostRef.TempFilePath + "BRIVATRA_Logo.png";
                headerInfo.FooterText = "This report is generated using " + StaticHelpers.AppName + " ( Version: " + FWAppObj.FWHost.SWVersion + ")";
                headerInfo.Date = DateTime.Now.ToLongDateString() + " : " + DateTime.Now.ToLongTimeString();
                reportDoc.AddHeaderInfo(headerInfo);
                ParagraphFormat headerformat = new ParagraphFormat();
                headerformat.Font.Underline = Underline.None;
                headerformat.Font.Bold = false;
                headerformat.Font.Size = 15;

                PropertyBag propertyBag = HostRef.PropertyBag;
                reportDoc.AddEmptyLine();


                #region Test session info

                // Session information rows are written for every mode. The two code blocks below
                // add extra rows only when their mode and code-list conditions hold.
                reportDoc.Add_SubTitle("Test Session Information");
                reportDoc.Add_ParameterValuePairNOk9("Name", StaticHelpers.AppName, Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("PlayList", "Compliance Testing", Colors.Black);

                OpenSSLLibrary openSSLLibrary  = new OpenSSLLibrary();
                // The PRMC row appears only in Compliance or Simple mode and only when
                // CommonHelper.PRMCcode is non-empty; a null list makes ?.Count > 0 false. The
                // hash is computed from the configuration's prmcCode, not from
                // CommonHelper.PRMCcode.
                if (CommonHelper.PRMCcode?.Count > 0 && (FWAppObj.FWHost.AppMode == AppModule.Complience || FWAppObj.FWHost.AppMode == AppModule.Simple))
                {
                    reportDoc.Add_ParameterValuePairNOk9("Test Tool PRMC Pool Identifier", openSSLLibrary.CreateMCListHash(AppController.projectConfiguration.TesterConfigurationModel.prmcCode), Colors.Black);
                }
                else if (CommonHelper.PTMCcode?.Count > 0 && (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT || FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR))
                {
                    // Each PTMC code becomes "0x" plus its uppercase hex digits, left-padded to
                    // four characters. For example, 26 becomes "0x001A" and 4660 becomes "0x1234",
                    // and the entries are joined as "0x001A, 0x1234".
                    var hexStrings = string.Join(", ", CommonHelper.PTMCcode?.ConvertAll(x => "0x" + x.ToString("X").PadLeft(4, '0')));
                    reportDoc.Add_ParameterValuePairNOk9("Test Tool PTMC Code", hexStrings, Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Test Tool PTMC Pool Identifier", openSSLLibrary.CreateMCListHash(AppController.projectConfiguration.TesterConfigurationModel.ptmcCode), Colors.Black);
                }
                // Random.Next excludes its upper bound, so the seed printed is between 10,000,000
                // and 999,999,999 inclusive. A new value is drawn on every call to this method.
                Random random = new Random();
                long randomSeed = random.Next(10000000, 1000000000);
                reportDoc.Add_ParameterValuePairNOk9("Randomization Seed", randomSeed.ToString(), Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("Operator", StrTestEngTxt, Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("Phone", StrphoneNumber, Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("Mail", StrEmail, Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("Note", StrRemarksTxt, Colors.Black);
                reportDoc.AddEmptyLine();
                #endregion

                #region Specs and Standards and Playlist 
                // In Simple mode nine specification rows are always printed, each showing
                // "Selected" or an empty string. The switch sets at most one of them, and a mode
                // matched by no case leaves every row blank. For example, Qi200QuavilorExt_1_1_0
                // sets specQi_201, so only the "Qi 2.0.1" row reads Selected.
                if(FWAppObj.FWHost.AppMode == AppModule.Simple)
                {
                    reportDoc.Add_SubTitle("Specifications/standards tested");
                    
                    string specQi_124 = "";
                    string specQi_13 = "";
                    string specQi_133 = "";
                    string specQi_200 = "";
                    string specQi_201 = "";
                    string specQi_21 = "";
                    string specQi_221 = "";
                    string specQuavilorExt_110 = "";
                    string specQuavilorExt_20 = "";
                    string specQuavilorExt_2 = "";
                    string specQi_Spec_1_2_4_WiFiDD_1_0_1 = "";


                    switch (qIAppMode)
                    {
                        case QIAppMode.SimpleNoQicomQi12:
                            specQi_124 = "Selected";
                            break;
                        case QIAppMode.SimpleNoQiComQi13:
                            specQi_13 = "Selected";
                            break;
                        case QIAppMode.ExtendedQi133QiComQuavilorExt_1_1_0:
                            specQi_133 = "Selected";
                            break;
                        case QIAppMode.ExtendedQi133QuavilorExt_1_1_0:
                            specQuavilorExt_110 = "Selected";
                            break;
                        case QIAppMode.Qi133QiComQuavilorExt_2_0:
                            specQuavilorExt_20 = "Selected";
                            break;
                        case QIAppMode.Qi200:
                            specQi_200 = "Selected";
                            break;
                        case QIAppMode.Qi200QuavilorExt_1_1_0:
                            specQi_201 = "Selected";
                            break;
                        case QIAppMode.Qi21:
                            specQi_21 = "Selected";
                            break;
                        case QIAppMode.Qi221:
                            specQi_221 = "Selected";
                            break;
                        case QIAppMode.Qi_Spec_1_2_4_WiFiDD_1_0_1:
                            specQi_Spec_1_2_4_WiFiDD_1_0_1 = "Selected";
                            break;
                        case QIAppMode.Qi200QuavilorExt_2_0:
                            specQuavilorExt_2 = "Selected";
                            break;
                        case QIAppMode.Qi133QuavilorExt_2_1_WiFiDD_1_0_1:
                            specQuavilorExt_2 = "Selected";
                            break;
                        case QIAppMode.ExtendedQi221QuavilorExt_2_1:
                            specQuavilorExt_2 = "Selected";
                            break;
                        case QIAppMode.Qi221WiFiDD_1_0_1:
                            specQuavilorExt_2 = "Selected";
                            break;
                    }

                    reportDoc.Add_ParameterValuePairNOk9("Qi 1.2.4", specQi_124, Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Qi 1.3", specQi_13, Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Qi 1.3.3", specQi_133, Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Qi 2.0.0", specQi_200, Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Qi 2.0.1", specQi_201, Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Qi 2.1", specQi_21, Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Qi 2.2.1", specQi_221, Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Quavilor Proprietary Extension 1.1.0", specQuavilorExt_110, Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Quavilor Proprietary Extension 2.0", specQuavilorExt_20, Colors.Black);

                    reportDoc.AddEmptyLine();
                }
                else if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
                {
                    // In the C3_TPT and MPP_TPT tester modes the section content depends on the
                    // outcome of VerifyMPPCertification. The C3_TPR and MPP_TPR modes match
                    // neither branch and get no specification section at all.
                    reportDoc.Add_SubTitle("Specifications/standards tested");
                    
                    string specQi_133 = "";
                    string specQi_201 = "";
                    string specQi_21 = "";
                    string specQi_221 = "";
                    string specQi_231 = "";


                    // When this first check passes, all four strings are set to "Selected", but
                    // the else-if chain prints only the first row whose own check passes. If none
                    // of the four inner checks passes, no rows are printed under the subtitle.
                    if(StaticHelpers.VerifyMPPCertification(QITPTHelper._dutProfileTPT,QITPTHelper.QIAppmodeTPT, DutProfile.BPP, QIAppMode.ExtendedCSC14A16QuavilorExt_1_1_0_WiFiDD_1_0_1,CoilType.InductiveBPP,CoilType.InductiveBPP, MagneticCoverType.None))
                    {
                        specQi_201 = "Selected";
                        specQi_21 = "Selected";
                        specQi_221 = "Selected";
                        specQi_231 = "Selected";
                        // The inner checks pass DutProfile.BPP as their first argument rather than
                        // the DUT's own profile. Their order decides which single row appears when
                        // more than one check would pass.
                        if(StaticHelpers.VerifyMPPCertification(DutProfile.BPP, QITPTHelper.QIAppmodeTPT, DutProfile.BPP, QIAppMode.Qi200QuavilorExt_2_0, CoilType.InductiveBPP, CoilType.InductiveBPP, MagneticCoverType.None))
                        {
                            reportDoc.Add_ParameterValuePairNOk9("Qi 2.0.1", specQi_201, Colors.Black);
                        }
                        else if(StaticHelpers.VerifyMPPCertification(DutProfile.BPP, QITPTHelper.QIAppmodeTPT, DutProfile.BPP, QIAppMode.Qi133QuavilorExt_2_1_WiFiDD_1_0_1, CoilType.InductiveBPP, CoilType.InductiveBPP, MagneticCoverType.None))
                        {
                            reportDoc.Add_ParameterValuePairNOk9("Qi 2.1", specQi_21, Colors.Black);
                        }
                        else if(StaticHelpers.VerifyMPPCertification(DutProfile.BPP, QITPTHelper.QIAppmodeTPT, DutProfile.BPP, QIAppMode.ExtendedQi221QuavilorExt_2_1, CoilType.InductiveBPP, CoilType.InductiveBPP, MagneticCoverType.None))
                        {
                            reportDoc.Add_ParameterValuePairNOk9("Qi 2.2.1", specQi_221, Colors.Black);
                        }
                        else if(StaticHelpers.VerifyMPPCertification(DutProfile.BPP, QITPTHelper.QIAppmodeTPT, DutProfile.BPP, QIAppMode.Qi221WiFiDD_1_0_1, CoilType.InductiveBPP, CoilType.InductiveBPP, MagneticCoverType.None))
                        {
                            reportDoc.Add_ParameterValuePairNOk9("Qi 2.3.1", specQi_231, Colors.Black);
                        }
                    }
                    else 
                    {
                        // The fallback prints all five rows with at most one marked Selected. For
                        // example, QIAppMode.Qi221 fills "Qi 2.2.1", and
                        // Qi_Spec_1_2_4_WiFiDD_1_0_1 fills the "Qi 2.3.1" row.
                        switch (qIAppMode)
                        {
                            case QIAppMode.ExtendedQi133QiComQuavilorExt_1_1_0:
                                specQi_133 = "Selected";
                                break;

                            case QIAppMode.Qi200QuavilorExt_1_1_0:
                                specQi_201 = "Selected";
                                break;
                            case QIAppMode.Qi21:
                                specQi_21 = "Selected";
                                break;
                            case QIAppMode.Qi221:
                                specQi_221 = "Selected";
                                break;
                            case QIAppMode.Qi_Spec_1_2_4_WiFiDD_1_0_1:
                                specQi_231 = "Selected";
                                break;
                        }
                        reportDoc.Add_ParameterValuePairNOk9("Qi 1.3.3", specQi_133, Colors.Black);
                        reportDoc.Add_ParameterValuePairNOk9("Qi 2.0.1", specQi_201, Colors.Black);
                        reportDoc.Add_ParameterValuePairNOk9("Qi 2.1", specQi_21, Colors.Black);
                        reportDoc.Add_ParameterValuePairNOk9("Qi 2.2.1", specQi_221, Colors.Black);
                        reportDoc.Add_ParameterValuePairNOk9("Qi 2.3.1", specQi_231, Colors.Black);
                    }
                    

                    reportDoc.AddEmptyLine();
                }
                #endregion

                #region Tester Configurations

                reportDoc.Add_SubTitle("Tester Configurations");
                // Testing Mode is taken from the host's isSimpleMode flag, which is separate from
                // the AppMode value used for the other branches.
                reportDoc.Add_ParameterValuePairNOk9("Testing Mode", FWAppObj.FWHost.isSimpleMode ? "Simple Mode" : "CTS Mode", Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("Is Optimum coil Position Enabled", AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable ? "True" : "False", Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("Optimum Position Data", OptimumCoilData, Colors.Black);
                // Only Simple mode adds these two extra configuration rows.
                if (FWAppObj.FWHost.AppMode == AppModule.Simple)
                {
                    reportDoc.Add_ParameterValuePairNOk9("Check for SSVMAX", AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable ? "True" : "False", Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Enable Pop-ups", AppController.projectConfiguration.TesterConfigurationModel.isCoilPlacePopupEnabled ? "True" : "False", Colors.Black);
                    


                }
                reportDoc.AddEmptyLine();              

                #endregion

                #region Overview
                // Test cases for which SaveNonComplianceResults returns true are left out. The
                // remaining list, kept in AllSelectedTestCases order, is the only source for the
                // counts, the categorised lists and the summary pages below.
                List<TestCaseDetails> filterListTestCases = new List<TestCaseDetails>();
                for (int cntr = 0; cntr < CommonHelper.AllSelectedTestCases.Count; cntr++)
                {
                    if (SaveNonComplianceResults(CommonHelper.AllSelectedTestCases[cntr].m_TestCaseEnum))
                    {
                        continue;
                    }
                    else
                        filterListTestCases.Add(CommonHelper.AllSelectedTestCases[cntr]);
                }
                // GetTestResultCount returns the Total, Selected, Pass, Fail, Inconclusive, NotRun
                // and Other counts for the filtered list.
                TestResultsData testResultsData = TestResultsData.GetTestResultCount(filterListTestCases);

                // Each percentage divides by Selected as a double. When Selected is zero the value
                // is forced to 0; otherwise a 0/0 division would give NaN. For example, 7 passes
                // out of 20 selected gives 35.00.
                double qiPassPercentage = (testResultsData.Selected == 0) ? 0 : ((testResultsData.Pass / (double)testResultsData.Selected) * 100);
                double qiFailPercentage = (testResultsData.Selected == 0) ? 0 : ((testResultsData.Fail / (double)testResultsData.Selected) * 100);
                double qiInconclusivePercentage = (testResultsData.Selected == 0) ? 0 : ((testResultsData.Inconclusive / (double)testResultsData.Selected) * 100);
                double qiNotRunPercentage = (testResultsData.Selected == 0) ? 0 : ((testResultsData.NotRun / (double)testResultsData.Selected) * 100);
                double qiOtherPercentage = (testResultsData.Selected == 0) ? 0 : ((testResultsData.Other / (double)testResultsData.Selected) * 100);

                // These counts go into pdfInfo for the saved file, together with the
                // isPieResultReq flag set just before saving.
                pdfInfo.passCount = testResultsData.Pass;
                pdfInfo.failCount = testResultsData.Fail;
                pdfInfo.inconclusiveCount = testResultsData.Inconclusive;
                pdfInfo.notRunCount = testResultsData.NotRun;
                pdfInfo.otherCount = testResultsData.Other;
                pdfInfo.totalTests = testResultsData.Selected;
                
                reportDoc.Add_SubTitle("Overview");
                // The start and stop times are printed to the millisecond in sortable
                // year-month-day order.
                reportDoc.Add_ParameterValuePairNOk9("Started", CommonHelper.executionStartTime.ToString("yyyy-MM-dd HH:mm:ss.fff"), Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("Finished", CommonHelper.executionStopTime.ToString("yyyy-MM-dd HH:mm:ss.fff"), Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("Total Testcases", testResultsData.Total.ToString(), Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("Selected Testcases", testResultsData.Selected.ToString(), Colors.Black);
                // The "00.00" format keeps at least two integer digits, so 5 prints as "05.00%"
                // and 100 prints as "100.00%".
                reportDoc.Add_ParameterValuePairNOk9("Passed", (qiPassPercentage).ToString("00.00") + "%", selstrPass);
                reportDoc.Add_ParameterValuePairNOk9("Failed", (qiFailPercentage).ToString("00.00") + "%", selstrFail);
                reportDoc.Add_ParameterValuePairNOk9("Inconclusive", (qiInconclusivePercentage).ToString("00.00") + "%", selstrInconclusive);
                reportDoc.Add_ParameterValuePairNOk9("NotRun", (qiNotRunPercentage).ToString("00.00") + "%", selstrNotRun);
                reportDoc.Add_ParameterValuePairNOk9("Others", (qiOtherPercentage).ToString("00.00") + "%", selstrOther);



                // The overview ends the first page, and the self-declaration form starts on a new
                // page.
                reportDoc.StartNewPage();
                reportDoc.AddEmptyLine();
                #endregion

                #region Self Declaration Form

                // Brand, product name, Qi ID and serial number are printed in every mode. The
                // mode-specific rows follow.
                reportDoc.Add_SubTitle("Self Declaration Form");
                reportDoc.Add_ParameterValuePairNOk9("Brand", CommonHelper.strDUTname, Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("Product Name", StrModalNoTxt, Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("Qi Registration id", StrQiID, Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("Serial Number", StrSerialNoTxt, Colors.Black);
                // These Simple-mode rows read members of objgetCap, so objgetCap must be non-null
                // here. If it is null, the exception lands in the catch block, the method returns
                // false and no file is saved.
                if (FWAppObj.FWHost.AppMode == AppModule.Simple)
                {
                
                reportDoc.Add_ParameterValuePairNOk9("Manufacturer Code", objgetCap.manufacturerCode, Colors.Black);
                reportDoc.Add_ParameterValuePairNOk9("Power Profile", pwrClassProfile, Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Transmitter Design", EnumHelper.GetEnumDescription(CommonHelper.transmitterType,true), Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Potential Load Power", ((int)CommonHelper.PotentialPowerValue) + "W", Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Is Authentication Support", objgetCap.AI.ToString(), Colors.Black);
                }
                if (FWAppObj.FWHost.AppMode == AppModule.Simple)
                {
                    // The return value is ignored here. The out list may be null, and the row
                    // further down substitutes an empty list, which prints as an empty string.
                    AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.TC_PROP_NRS_USplLslNFCVendorIDpID, out List<string> unpolatedslotNumbers);
                    reportDoc.Add_ParameterValuePairNOk9("Is Not Resonance Sensitive", objgetCap.NRS.ToString(), Colors.Black);
                    string properdata = "";
                    // When supportedProps is null, the lifted comparison i < null is false, so the
                    // loop does not run and the row is empty. For ["A", "B"] the result is "A B "
                    // with a trailing space.
                    for (int i = 0; i < supportedProps?.Count; i++)
                    {
                        properdata = properdata + supportedProps[i] + " ";
                    }
                    reportDoc.Add_ParameterValuePairNOk9("Implemented PROP Data Packets", properdata, Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Implemented SRQ/PROP Requests", "NO", Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Implemented ADC/PROP Requests", "NO", Colors.Black);
                    // The row reads YES only when the extraction succeeds and the stored value is
                    // true. A failed extraction prints NO.
                    if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.TC_ESDF_USPLN_USBpowerplus2_1, out bool isUSBPower) && isUSBPower)
                        reportDoc.Add_ParameterValuePairNOk9("2.5W USB Power Supply", "YES", Colors.Black);
                    else
                        reportDoc.Add_ParameterValuePairNOk9("2.5W USB Power Supply", "NO", Colors.Black);

                    reportDoc.Add_ParameterValuePairNOk9("Is WPID Support", objgetCap.wpid.ToString(), Colors.Black);
                    // The extraction's return value is ignored, so only the out value decides the
                    // True/False text of this row.
                    AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.TC_ESDF_USPLN_USBpowerplus2_2, out bool isNFCSupported);
                    reportDoc.Add_ParameterValuePairNOk9("NFC Supported", isNFCSupported ? "True" : "False", Colors.Black);
                    AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.TC_ESDF_USPLN_USBpowerplus2_3, out bool isXCAPsupported);
                    reportDoc.Add_ParameterValuePairNOk9("GRQ/XCAP supported", isXCAPsupported ? "True" : "False", Colors.Black);
                    AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.ExtendedProtocol, out bool isExtendedProtocol, ESDFComboBoxEntries.True);
                    reportDoc.Add_ParameterValuePairNOk9("Extended Protocol supported", isExtendedProtocol.ToString(), Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Unpopulated Slot Number", string.Join(", ", unpolatedslotNumbers ?? new List<string>()), Colors.Black);
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.Complience)
                {
                    reportDoc.Add_ParameterValuePairNOk9("Manufacturer Code", objgetCap.manufacturerCode, Colors.Black);

                    reportDoc.Add_ParameterValuePairNOk9("Selected Power Profile", QIHelper._dutProfile.ToString(), Colors.Black);

                    reportDoc.Add_ParameterValuePairNOk9("BSUT Profile", EnumHelper.GetEnumDescription(QIHelper.QIAppmode,true), Colors.Black);

                    reportDoc.Add_ParameterValuePairNOk9("PTxInitiatedCloakSupport", AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PTxInitiatedCloakSupport) ? "True" : "False", Colors.Black);

                    reportDoc.Add_ParameterValuePairNOk9("PTxInitiatedCloakExitSupport", AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PTxInitiatedCloakExitSupport) ? "True" : "False", Colors.Black);

                    // This loop joins the entries with a trailing space, as in the Simple branch.
                    // When the list is empty, the check below replaces the result with "Not
                    // Selected".
                    List<string> supportedPropData = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.TC_PROP_TESTINGproperties_PTX);
                    string propData = "";
                    for (int i = 0; i < supportedPropData.Count; i++)
                    {
                        propData = propData + supportedPropData[i] + " ";
                    }
                    if (supportedPropData?.Count == 0)
                    {
                        propData = "Not Selected";
                    }
                    reportDoc.Add_ParameterValuePairNOk9("Supported Props", propData, Colors.Black);

                    string implement = "";
                    // The "Authentication support" text comes from the
                    // TC_PROP_SUPPORTED_POWER_PROFILE_QI_2_x element. It reads Supported only when
                    // the extraction succeeds and the value is true.
                    if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.TC_PROP_SUPPORTED_POWER_PROFILE_QI_2_x, out bool isqi2xsupports) && isqi2xsupports)
                        implement = "Supported";
                    else
                        implement = "Not Supported";
                    reportDoc.Add_ParameterValuePairNOk9("Authentication support", implement, Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Negotiable Load Power", ((int)CommonHelper.NegotiablePowerValue) + "W", Colors.Black);
                    reportDoc.Add_ParameterValuePairNOk9("Potential Load Power", ((int)CommonHelper.PotentialPowerValue) + "W", Colors.Black);
                }
                else if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
                {
                    // The C3_TPT and MPP_TPT modes hand their declaration rows to
                    // SDFFieldInfoTPT_PDF. The TPR modes fall through every branch and keep only
                    // the four common rows.
                    SDFFieldInfoTPT_PDF(reportDoc);
                }

                #endregion
               
                reportDoc.AddEmptyLine();
                

                #region Notes
                // The notes section is written by ValmedexPDFReportUpdate on the same document,
                // after the declaration form and before the result pages.
                ValmedexPDFReportUpdate(reportDoc);
                

                #endregion


                #region Categorizing Results
                // Each filtered test case lands in at most one of the four lists, because the
                // checks compare against distinct TestResult values. Results counted as Other
                // match none of them, so they appear in the overview percentages but in no list or
                // summary below.
                string failQi12 = "";
                string passQi12 = "";
                string inconclusiveQi12 = "";
                string notrunQi12 = "";
                List<TestCaseDetails> lstPassQi12 = new List<TestCaseDetails>();
                List<TestCaseDetails> lstFailQi12 = new List<TestCaseDetails>();
                List<TestCaseDetails> lstInconclusiveQi12 = new List<TestCaseDetails>();
                List<TestCaseDetails> lstNotRunQi12 = new List<TestCaseDetails>();
                for (int i = 0; i < filterListTestCases.Count; i++)
                {
                    if (filterListTestCases[i].TestResultObject.TestResult == TestResult.PASS)
                    {
                        lstPassQi12.Add(filterListTestCases[i]);
                        passQi12 = passQi12 + filterListTestCases[i].TestId + "\n";
                    }
                    if (filterListTestCases[i].TestResultObject.TestResult == TestResult.FAIL)
                    {
                        lstFailQi12.Add(filterListTestCases[i]);
                        failQi12 = failQi12 + filterListTestCases[i].TestId + "\n";
                    }
                    if (filterListTestCases[i].TestResultObject.TestResult == TestResult.INCONCLUSIVE)
                    {
                        lstInconclusiveQi12.Add(filterListTestCases[i]);
                        inconclusiveQi12 = inconclusiveQi12 + filterListTestCases[i].TestId + "\n";
                    }
                    if (filterListTestCases[i].TestResultObject.TestResult == TestResult.NOT_RUN)
                    {
                        lstNotRunQi12.Add(filterListTestCases[i]);
                        notrunQi12 = notrunQi12 + filterListTestCases[i].TestId + "\n";
                    }
                }
                #endregion

                #region Summary

                // The per-outcome name lists start on a fresh page.
                reportDoc.StartNewPage();

                reportDoc.AddEmptyLine();
                reportDoc.Add_SubTitle("Passed Tests");
                
                // A null m_CreationTime prints as an empty cell. These lists use m_DisplayName,
                // while the detailed summary below uses DisplayName.
                string executiontime = "";
                foreach(var item in lstPassQi12)
                {
                     executiontime = item.m_CreationTime ?? "";
                    reportDoc.Add_SingleLineTable(item.m_DisplayName, selstrPass, executiontime, 7);
                }
                reportDoc.Add_SubTitle("Failed Tests");
                foreach (var item in lstFailQi12)
                {
                     executiontime = item.m_CreationTime ?? "";
                    reportDoc.Add_SingleLineTable(item.m_DisplayName, selstrFail, executiontime, 7);
                }

                reportDoc.Add_SubTitle("Inconclusive Tests");
                foreach (var item in lstInconclusiveQi12)
                {
                     executiontime = item.m_CreationTime ?? "";
                    reportDoc.Add_SingleLineTable(item.m_DisplayName, selstrInconclusive, executiontime, 7);
                }
                reportDoc.Add_SubTitle("NotRun Tests");
                foreach (var item in lstNotRunQi12)
                {
                     executiontime = item.m_CreationTime ?? "";
                    reportDoc.Add_SingleLineTable(item.m_DisplayName, selstrNotRun, executiontime, 7);
                }

                reportDoc.AddEmptyLine();
                // For each test, in pass, fail, inconclusive and not-run order, the summary writes
                // a header row with the outcome label, then the record text filled by
                // IterateTestList, then an optional image, then a divider line.
                reportDoc.Add_SubTitle("Test Results Summary");

                foreach (var item in lstPassQi12)
                {
                    string records = "";

                    reportDoc.Add_SingleLineTable(item.DisplayName, Color.Parse("0xff198754"), "Passed",11);

                    // IterateTestList builds the detail text into records through the ref
                    // argument. records is declared fresh for each test, so no text carries over
                    // from one test to the next.
                    IterateTestList(item.TestResultObject, ref records);
                    reportDoc.Add_SingleLineTable(records, Color.Parse("Black"),"", 7);
                    // The image path is DirSignalPath + "TestImage\" + short name + ".png". The
                    // image is added only when the short name is non-empty and the file exists.
                    // CommonHelper.reportImage is one shared object whose ImagePath is overwritten
                    // for each test before AddSavedImages reads it.
                    string imagepath = EnumHelper.GetTestCaseShortNameFromEnum(item.TestCaseEnum);
                    if (!string.IsNullOrEmpty(imagepath))
                    {
                        CommonHelper.reportImage.ImagePath = FWAppObj.FWHost.DirSignalPath + "TestImage\\" + imagepath + ".png";
                        if (File.Exists(CommonHelper.reportImage.ImagePath ?? ""))
                            reportDoc.AddSavedImages(CommonHelper.reportImage);
                    }
                    reportDoc.AddDivLine();

                }
                foreach (var item in lstFailQi12)
                {
                    string records = "";
                    reportDoc.Add_SingleLineTable(item.DisplayName, Color.Parse("0xfff44336"), "Failed",11);

                    IterateTestList(item.TestResultObject, ref records);
                    reportDoc.Add_SingleLineTable(records, Color.Parse("Black"), "", 7);
                    string imagepath = EnumHelper.GetTestCaseShortNameFromEnum(item.TestCaseEnum);
                    if (!string.IsNullOrEmpty(imagepath))
                    {
                        CommonHelper.reportImage.ImagePath = FWAppObj.FWHost.DirSignalPath + "TestImage\\" + imagepath + ".png";
                        if (File.Exists(CommonHelper.reportImage.ImagePath ?? ""))
                            reportDoc.AddSavedImages(CommonHelper.reportImage);
                    }
                    reportDoc.AddDivLine();
                }
                foreach (var item in lstInconclusiveQi12)
                {
                    string records = "";
                    
                    reportDoc.Add_SingleLineTable(item.DisplayName, Color.Parse("0xfff16a0f"), "Inconclusive",11);

                    IterateTestList(item.TestResultObject, ref records);
                    reportDoc.Add_SingleLineTable(records, Color.Parse("Black"), "", 7);
                    string imagepath = EnumHelper.GetTestCaseShortNameFromEnum(item.TestCaseEnum);
                    if (!string.IsNullOrEmpty(imagepath))
                    {
                        CommonHelper.reportImage.ImagePath = FWAppObj.FWHost.DirSignalPath + "TestImage\\" + imagepath + ".png";
                        if (File.Exists(CommonHelper.reportImage.ImagePath ?? ""))
                            reportDoc.AddSavedImages(CommonHelper.reportImage);
                    }
                    reportDoc.AddDivLine();
                }
                // Not-run entries get the header, records and divider, but no image step.
                foreach (var item in lstNotRunQi12)
                {
                    string records = "";
                    
                    reportDoc.Add_SingleLineTable(item.DisplayName, Color.Parse("0xffffc107"), "Not Run",11);

                    IterateTestList(item.TestResultObject, ref records);
                    reportDoc.Add_SingleLineTable(records, Color.Parse("Black"), "", 7);
                    
                    reportDoc.AddDivLine();
                }
                #endregion


                // The chart flag is set on pdfInfo just before the save, alongside the counts
                // copied earlier.
                pdfInfo.isPieResultReq = true;
                // The save call's boolean is tested, but the empty body means it has no effect on
                // the method's result.
                if (reportDoc.SaveReportToFile(mFileName, pdfInfo))
                {
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown before or during the save is logged with the label
                // "GeneratePDF_Report()" and makes the method return false. If it comes before
                // SaveReportToFile, nothing is saved.
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : GeneratePDF_Report() - ", ex);
                result = false;
            }
            return result;
        }

      

        #endregion

        
    }

}
