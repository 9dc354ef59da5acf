/*
 * Builds the final test-session PDF with MigraDocCore through ReportModule_PDF and saves it to a
 * folder. GenerateParentPDF_Report first picks the device type, profile, spec version and app mode
 * from one of two QIHelper sets, depending on the host application mode. It then fills the report
 * page by page: session, facility and specification details and a result overview; device details
 * and the ValmedexPDFReportUpdate section; then test equipment, per-result tables and one detailed
 * block per test. The tests come either from CommonHelper.resultsKeeper (parent report) or from
 * the selected entries of CommonHelper.AllMoiTestList. As side effects it sets the mFileName,
 * propTable and splStr* fields.
 */
using AppFrameWork;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace QiDataResultsModel
{
    public partial class BRIVATRA_Report_Module
    {


        /// <summary>
        /// folderLocation is joined to the file name with a backslash, so it should not end in one.
        /// isParentPDF chooses the test source and drops the manufacturer/model suffix from the
        /// file name. Returns false only when an exception is caught inside.
        /// </summary>
        public bool GenerateParentPDF_Report(string timeStamp, string folderLocation, bool isParentPDF = false)
        {
            // Only the catch block sets this to false, so the method returns true whenever no
            // exception is thrown, whatever SaveReportToFile returns.
            var isSuccess = true;
            try
            {
                #region Declaration
                QIAppMode qiAppMode = QIAppMode.NONE;
                QISpecVersion qiSpecVersion = QISpecVersion.QI_SPEC_NONE;
                String strDUTProfile = string.Empty;
                GetDutCap objGetCap = null;
                string strDUTType = string.Empty;
                // These ESDF values are read once here and used later in the "Details on Device
                // Under Test" section.
                string strIndProductPn = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.strPN);
                string strFWVer = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.uiDevMajFwVer);
                string strHWVer = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.DevMajHwVer);
                // This overload reports the value through an out parameter, so powermodes may come
                // back null or empty and is normalised on the next line.
                AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.MaxModeForSignalStr, out string powermodes);
                // Null, empty or whitespace-only power modes print as "None", so the "SUPPORTED
                // POWER MODES" row is never blank.
                powermodes = string.IsNullOrWhiteSpace(powermodes) ? "None" : powermodes;
                #endregion Declaration

                // Only these two modes count as PTx and read from LordeLix.QIHelper; every other
                // mode, including modes other than QI_PRX_ANALYSIS1, is treated as PRx and reads
                // from ElteNor.QIHelper.
                if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.QI_PTX_STATIC || FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.QI_PTX_BACKUPANALYSIS)
                {
                    strDUTType = "PTx";
                    qiAppMode = LordeLix.QIHelper.QIAppmode;
                    strDUTProfile = LordeLix.QIHelper._dutProfile.ToString();
                    qiSpecVersion = LordeLix.QIHelper.QI_Spec_Version;
                    objGetCap = LordeLix.QIHelper.objgetCap;
                }
                else
                {
                    strDUTType = "PRx";
                    qiAppMode = ElteNor.QIHelper.QIAppmodeTPT;
                    strDUTProfile = ElteNor.QIHelper._dutProfileTPT.ToString();
                    qiSpecVersion = ElteNor.QIHelper.QI_Spec_VersionTPT;
                    objGetCap = ElteNor.QIHelper.objgetCap;

                }
                // Stores the "PropertyListAfterTestRun" table from the results keeper in the
                // propTable field before the report is built.
                propTable = HostRef.ResultsKeeper.GetTable("PropertyListAfterTestRun");

                // Special characters are stripped from the manufacturer, model and serial texts.
                // The stripped manufacturer and model feed the file-name suffix below.
                splStrManufactureTxt = StaticHelpers.RemoveSpecialCharacters(StrManufactureTxt);
                splStrModalNoTxt = StaticHelpers.RemoveSpecialCharacters(StrModalNoTxt);
                splStrSerialNoTxt = StaticHelpers.RemoveSpecialCharacters(StrSerialNoTxt);
                string manufacturerAndModelNameSuffix = "";
                // The suffix is added only for non-parent reports, so a parent report's name
                // depends only on the folder and the app mode's short name.
                if (!isParentPDF)
                    manufacturerAndModelNameSuffix = StaticHelpers.getManufacturerAndModelNameSuffix(splStrManufactureTxt, splStrModalNoTxt);

                // Example: folder "C:\Out" and short name "X" on a parent report give
                // "C:\Out\X_BRIVATRA_C3_FinalReport.pdf".
                string pdfFileName = folderLocation + "\\" + AppController.getShotNameForAppMode(qiAppMode)
                                            + manufacturerAndModelNameSuffix + "_BRIVATRA_C3_FinalReport.pdf";

                // Keeps the chosen path on the instance so it stays available after this call.
                mFileName = pdfFileName;

                // Ensures the "Report" folder under AppDataFolder exists. The target
                // folderLocation is a separate path and is not created by this method.
                if (!Directory.Exists(HostRef.AppDataFolder + "Report\\"))
                {
                    Directory.CreateDirectory(HostRef.AppDataFolder + "Report\\");
                }
                // Collects the result counts and the pie-chart flag; it is passed to
                // SaveReportToFile at the very end.
                pdfInfoClass objpdfInfoClass = new pdfInfoClass();



                ReportModule_PDF report = new ReportModule_PDF(HostRef, MigraDocCore.DocumentObjectModel.Orientation.Portrait);

                // Font sizes are set before any content is added, ahead of the header and every
                // section below.
                report.SetTextFontSize(8);
                report.SetTableHeaderFontSize(15);
                report.SetTitleFontSize(15);
                report.SetSubTitleFontSize(12);


                HeaderInfo objHeaderInfo = new HeaderInfo(FWAppObj.FWHost.AppDisplayName,
                    true);
                // If GetParent returns null, the null-conditional yields an empty prefix and the
                // logo path becomes just "\AppLogo.png".
                objHeaderInfo.ImagePathLeft = Directory.GetParent(Assembly.GetExecutingAssembly().Location)?.ToString() + "\\AppLogo.png";
                objHeaderInfo.FooterText = "This report is generated using " + StaticHelpers.AppName + " ( Version: " + FWAppObj.FWHost.SWVersion + ")";
                // The header date uses the current culture's long date and time formats, unlike
                // the fixed yyyy-MM-dd date in the session section.
                objHeaderInfo.Date = DateTime.Now.ToLongDateString() + " : " + DateTime.Now.ToLongTimeString();
                report.AddHeaderInfo(objHeaderInfo);


                // This format is used only for the centred, bold, underlined application-name
                // title that follows.
                ParagraphFormat paragraph = new ParagraphFormat();
                paragraph.Font.Underline = Underline.Single;
                paragraph.Font.Bold = true;
                paragraph.Font.Size = 17;
                paragraph.Alignment = ParagraphAlignment.Center;

                report.AddEmptyLine();
                report.Add_SubTitle(FWAppObj.FWHost.AppDisplayName, paragraph);
                report.AddEmptyLine();


                PropertyBag objProp = HostRef.PropertyBag;


                report.Add_SubTitle("Test session information");

                report.Add_ParameterValuePair("PROJECT NAME", AppController.projectConfiguration.ProjectConfigurationModel.projectName, Colors.Black);
                report.Add_ParameterValuePair("TEST SESSION ID", CommonHelper.RunCount.ToString(), Colors.Black);
                report.Add_ParameterValuePair("REPORT GENERATION DATE", DateTime.Now.ToString("yyyy-MM-dd"), Colors.Black);
                // The playlist label comes from the pre-compliance flag: true prints
                // "Pre-Compliance", false prints "Compliance".
                report.Add_ParameterValuePair("PLAYLIST", AppController.projectConfiguration.ProjectConfigurationModel.projectModePreCompliance ? "Pre-Compliance" : "Compliance", Colors.Black);
                var randomSeed = AppController.projectConfiguration.TesterConfigurationModel.randomSeed;
                report.Add_ParameterValuePair("RANDOMIZATION SEED", randomSeed.ToString(), Colors.Black);
                if (AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable)
                    report.Add_ParameterValuePair("OPTIMAL POSITION REQUIREMENT", "Enabled", Colors.Black);
                else
                    report.Add_ParameterValuePair("OPTIMAL POSITION REQUIREMENT", "Disabled", Colors.Black);

                report.AddEmptyLine();
                report.Add_SubTitle("Test facility & operator");
                report.Add_ParameterValuePair("LABORATORY NAME", StrTestLabTxt, Colors.Black);
                report.Add_ParameterValuePair("LABORATORY LOCATION", AppController.projectConfiguration.ReportConfigurationModel.testlablocation, Colors.Black);
                report.Add_ParameterValuePair("LABORATORY MANAGER", AppController.projectConfiguration.ReportConfigurationModel.testlabmanager, Colors.Black);
                report.Add_ParameterValuePair("TEST ENGINEER", StrTestEngTxt, Colors.Black);
                report.Add_ParameterValuePair("PHONE NUMBER", StrphoneNumber, Colors.Black);
                report.Add_ParameterValuePair("E-MAIL", StrEmail, Colors.Black);
                report.Add_ParameterValuePair("NOTES", StrRemarksTxt, Colors.Black);

                report.AddEmptyLine();
                report.Add_SubTitle("Specifications tested");
                // Prints the description of the app mode chosen in the PTx/PRx branch above, not
                // the raw enum name.
                report.Add_ParameterValuePair("SPECIFICATION", EnumHelper.GetEnumDescription(qiAppMode, true), Colors.Black);
                report.AddEmptyLine();

                // The test list and counters are filled by one of the two branches below and
                // reused for the overview, the summary tables and the detailed results.
                List<TestCaseDetails> testCaseDetailsList = new List<TestCaseDetails>();
                int totalTestCount = 0;
                int passTestCount = 0;
                int failTestCount = 0;
                int inconclusiveTestCount = 0;
                int notRunTestCount = 0;
                int otherTestCount = 0;

                double passPerc = 0;
                double failPerc = 0;
                double incPerc = 0;
                double notTestedPerc = 0;

                // Parent report: one entry is taken from each results-keeper item, including
                // duplicates, with no selection filter.
                if (isParentPDF)
                {
                    // Each item contributes its updatedTestCaseDetails, so the report shows the
                    // state stored in the results keeper.
                    for (int i = 0; i < CommonHelper.resultsKeeper.Count; i++)
                    {
                        testCaseDetailsList.Add(CommonHelper.resultsKeeper[i].updatedTestCaseDetails);
                    }
                    GetTestResultCount(testCaseDetailsList, out totalTestCount, out passTestCount, out failTestCount, out inconclusiveTestCount, out notRunTestCount, out otherTestCount);
                    // Guards against dividing by zero. With no tests the denominator is 1 and
                    // every percentage is 0, printed as "00.00%".
                    int denominator = totalTestCount > 0 ? totalTestCount : 1;
                    passPerc = (passTestCount / (double)denominator) * 100;
                    failPerc = (failTestCount / (double)denominator) * 100;
                    incPerc = (inconclusiveTestCount / (double)denominator) * 100;
                    // Not-run and "other" results are merged into one figure. Example: 2 not run
                    // and 1 other out of 12 tests gives 3/12*100 = 25.
                    notTestedPerc = ((notRunTestCount + otherTestCount) / (double)denominator) * 100;

                    objpdfInfoClass.passCount = passTestCount;
                    objpdfInfoClass.failCount = failTestCount;
                    objpdfInfoClass.inconclusiveCount = inconclusiveTestCount;
                    // The not-run count sent to the PDF info also includes the "other" results,
                    // matching the NOT RUN percentage.
                    objpdfInfoClass.notRunCount = notRunTestCount + otherTestCount;
                    objpdfInfoClass.totalTests = totalTestCount;
                }
                else
                {
                    // Non-parent report: only tests whose IsSelected flag is set, from every group
                    // in AllMoiTestList, are reported.
                    foreach (var item in CommonHelper.AllMoiTestList)
                    {
                        for (int i = 0; i < item.Value.Count; i++)
                        {
                            if (item.Value[i].IsSelected)
                                testCaseDetailsList.Add(item.Value[i]);
                        }
                    }
                    GetTestResultCount(testCaseDetailsList, out totalTestCount, out passTestCount, out failTestCount, out inconclusiveTestCount, out notRunTestCount, out otherTestCount);
                    int denominator = totalTestCount > 0 ? totalTestCount : 1;
                    passPerc = (passTestCount / (double)denominator) * 100;
                    failPerc = (failTestCount / (double)denominator) * 100;
                    incPerc = (inconclusiveTestCount / (double)denominator) * 100;
                    notTestedPerc = ((notRunTestCount + otherTestCount) / (double)denominator) * 100;

                    objpdfInfoClass.passCount = passTestCount;
                    objpdfInfoClass.failCount = failTestCount;
                    objpdfInfoClass.inconclusiveCount = inconclusiveTestCount;
                    objpdfInfoClass.notRunCount = notRunTestCount + otherTestCount;
                    // otherCount is zeroed because the "other" results are already added into
                    // notRunCount above.
                    objpdfInfoClass.otherCount = 0;
                    objpdfInfoClass.totalTests = totalTestCount;
                }

                report.Add_SubTitle("Overview");
                report.Add_ParameterValuePair("STARTED", CommonHelper.executionStartTime.ToString("yyyy-MM-dd HH:mm:ss.fff"), Colors.Black);
                report.Add_ParameterValuePair("FINISHED", CommonHelper.executionStopTime.ToString("yyyy-MM-dd HH:mm:ss.fff"), Colors.Black);
                report.Add_ParameterValuePair("TOTAL NUMBER OF TESTS", totalTestCount.ToString(), Colors.Black);
                // The "00.00" format pads to two integer digits. Example: 7 passed of 8 gives
                // 87.5, shown as "87.50%"; 1 of 20 gives 5, shown as "05.00%"; 100 stays
                // "100.00%".
                report.Add_ParameterValuePair("PASSED", passPerc.ToString("00.00") + "%", Colors.Black);
                report.Add_ParameterValuePair("FAILED", failPerc.ToString("00.00") + "%", Colors.Black);
                report.Add_ParameterValuePair("INCONCLUSIVE", incPerc.ToString("00.00") + "%", Colors.Black);
                report.Add_ParameterValuePair("NOT RUN", notTestedPerc.ToString("00.00") + "%", Colors.Black);
                report.AddEmptyLine();


                // Page two starts with the device-under-test details.
                report.StartNewPage();
                report.AddEmptyLine();

                report.Add_SubTitle("Details on Device Under Test");
                report.Add_ParameterValuePair("BRAND", CommonHelper.strDUTname, Colors.Black);
                report.Add_ParameterValuePair("PRODUCT NAME", strHWVer, Colors.Black);
                report.Add_ParameterValuePair("MANUFACTURER PART NUMBER", strIndProductPn, Colors.Black);
                report.Add_ParameterValuePair("QI ID", StrQiID, Colors.Black);
                report.Add_ParameterValuePair("SERIAL NUMBER", StrModalNoTxt, Colors.Black);
                report.Add_ParameterValuePair("MEMBER CODE", strFWVer, Colors.Black);
                report.Add_ParameterValuePair("DUT TYPE", strDUTType, Colors.Black);
                // The row values come from the ESDF values and the profile read at the top of the
                // method.
                report.Add_ParameterValuePair("POWER PROFILE", strDUTProfile.ToString(), Colors.Black);
                // Called for every mode; isAdvance decides whether the extended-protocol load
                // power is printed in the PTx block.
                var eppPotentialLoadProfile = CommonHelper.UpdatePotentialLoadPower(out bool isAdvance);
                if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.QI_PTX_STATIC || FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.QI_PTX_BACKUPANALYSIS)
                {
                    var potentialLoadPower = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<double>(ESDFElement.ii_PotLdPwr);
                    report.Add_ParameterValuePair("POTENTIAL LOAD POWER", potentialLoadPower + "W", Colors.Black);
                    // The transmitter type is printed only in QI_PTX_STATIC mode; backup analysis
                    // shows "N/A".
                    report.Add_ParameterValuePair("PTX DESIGN", FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.QI_PTX_STATIC ? StrTrasnmitterType : "N/A", Colors.Black);
                    report.Add_ParameterValuePair("USB POWER SUPPLY", GetYesNoStringFromEsdf(ESDFElement.PtxUsbPwerSup), Colors.Black);
                    report.Add_ParameterValuePair("NFC TAG PROTECTION", GetYesNoStringFromEsdf(ESDFElement.PtxUsbPwerSup), Colors.Black);
                    // List-valued ESDF fields are turned into arrays with
                    // ConvertListToArrayWithDefault and joined with ", " into a single row value.
                    report.Add_ParameterValuePair("SUPPORTED OPTIONAL PROTOCOLS", string.Join(", ", ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.hw_Sup_Op_Protocol))), Colors.Black);
                    // When isAdvance is false the row is still added, with an empty value.
                    report.Add_ParameterValuePair("POTENTIAL LOAD POWER IN EXTENDED PROTOCOL", isAdvance ? (eppPotentialLoadProfile + "W") : "", Colors.Black);
                    report.Add_ParameterValuePair("SUPPORTED OPTIONAL GRQ REQUESTS", string.Join(", ", ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.ETS_Sup_GRQ_Request))), Colors.Black);
                    report.Add_ParameterValuePair("AUTHENTICATION", GetYesNoStringFromEsdf(ESDFElement.authRequired), Colors.Black);
                    report.Add_ParameterValuePair("WPID", GetYesNoStringFromEsdf(ESDFElement.wpidRequired), Colors.Black);
                    // The row holds the joined slot numbers only when the extraction returns true
                    // and the list has at least one entry; otherwise the value is empty.
                    report.Add_ParameterValuePair("UNPOPULATED SLOT NUMBERS", AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.ETS_Sup_Unnptd_slt_number, out List<string> unptd_slt_number) is true && unptd_slt_number?.Count > 0 ? string.Join(", ", unptd_slt_number) : "", Colors.Black);
                }
                // Same PTx test as the block above, so for PTx both blocks run in order. The
                // else-if below belongs to this second block.
                if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.QI_PTX_STATIC || FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.QI_PTX_BACKUPANALYSIS)
                {
                    report.Add_ParameterValuePair("SUPPORTED PRX PROP DATA PACKETS", string.Join(", ", ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.ETS_Sup_PRX_Prop_Data_Pkts))), Colors.Black);
                    report.Add_ParameterValuePair("SUPPORTED PTX PROP DATA PACKETS", string.Join(", ", ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.mfg_Sup_Prp_Data_ProPktId_PRX))), Colors.Black);
                    report.Add_ParameterValuePair("SUPPORTED SRQ PROP DATA PACKETS", string.Join(", ", ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.hw_Sup_Prop_Data_Pkts))), Colors.Black);
                    report.Add_ParameterValuePair("SUPPORTED ADC PROP DATA PACKETS", string.Join(", ", ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.ETS_Sup_ADC_PropDataPackets))), Colors.Black);
                    report.Add_ParameterValuePair("SUPPORTED OPTIONAL GET REQUESTS", string.Join(", ", ConvertListToArrayWithDefault(AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.GetReqIdsSupport))), Colors.Black);
                    report.Add_ParameterValuePair("PTX-INITIATED CLOAK", GetYesNoStringFromEsdf(ESDFElement.shallSupportCloakOrNotforPTU), Colors.Black);
                    report.Add_ParameterValuePair("UNIQUE IDENTIFIER", GetYesNoStringFromEsdf(ESDFElement.shallSupportUnIdPrefix), Colors.Black);
                    report.Add_ParameterValuePair("INCREASED COVER THICKNESS", GetYesNoStringFromEsdf(ESDFElement.shallSupportIncrCoverThickness), Colors.Black);
                    report.Add_ParameterValuePair("SUPPORTED POWER MODES", powermodes, Colors.Black);
                    report.Add_ParameterValuePair("128 HPM DIGITAL PING", GetYesNoStringFromEsdf(ESDFElement.hw_Sup_Full_Rsnce), Colors.Black);
                    report.Add_ParameterValuePair("5V INPUT VOLTAGE", GetYesNoStringFromEsdf(ESDFElement.mfg_Sup_5vInpVolt), Colors.Black);
                    report.Add_ParameterValuePair("9V INPUT VOLTAGE", GetYesNoStringFromEsdf(ESDFElement.mfg_Sup_9vInpVolt), Colors.Black);
                    report.Add_ParameterValuePair("DPLOSS CALIBRATION", GetYesNoStringFromEsdf(ESDFElement.hw_Sup_DPLoss_Calib), Colors.Black);
                    report.Add_ParameterValuePair("MULTIPLE TX PTX", AppController.projectConfiguration.TesterConfigurationModel.isPtxSupportsMultiPings ? "Yes" : "No", Colors.Black);
                }
                else if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.QI_PRX_ANALYSIS1)
                {
                    // Only QI_PRX_ANALYSIS1 adds the TPT fields; other PRx modes stop after the
                    // power profile row.
                    SDFField_TPT_PDF(report);
                }


                report.AddEmptyLine();

                // Adds its own section to the same report object, after the device details and
                // before the equipment page.
                ValmedexPDFReportUpdate(report);

                report.AddEmptyLine();
                // Test equipment and the result tables start on their own page, after the notes
                // section from ValmedexPDFReportUpdate.
                report.StartNewPage();
                // Describes the test system itself from host and property-bag values, not the
                // device under test.
                report.Add_SubTitle("Test Equipment");
                report.Add_ParameterValuePair("BRAND", FWAppObj.FWHost.AppDisplayName, Colors.Black);
                report.Add_ParameterValuePair("MODEL", FWAppObj.FWHost.ApplicationLoc, Colors.Black);
                report.Add_ParameterValuePair("SOFTWARE VERSION", FWAppObj.FWHost.SWVersion, Colors.Black);
                // Every ASCII letter is removed from the firmware version string. Example: "V1.2a"
                // prints as "1.2".
                report.Add_ParameterValuePair("FIRMWARE VERSION", System.Text.RegularExpressions.Regex.Replace(WelriNo.EthernetEngine.FwVersion, "[A-Za-z]", ""), Colors.Black);
                // The value is formatted with "#.0" and prefixed with "E-". Example: 2 prints as
                // "E-2.0", 0.5 as "E-.5".
                report.Add_ParameterValuePair("HARDWARE VERSION", "E-" + FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ELoadandPPSVersion).ToString("#.0"), Colors.Black);
                report.Add_ParameterValuePair("SERIAL NUMBER", FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_SerialNumber), Colors.Black);
                // Both dates are read as strings. ToString with a culture returns the string
                // unchanged, then GetRFCfrom_TolongDatatype converts it for display.
                string calibrationDate = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C3_CalibrationData);
                string calibrationExpiryDate = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C3_CalibrationDueData);
                report.Add_ParameterValuePair("CALIBRATION DATE", StaticHelpers.GetRFCfrom_TolongDatatype(calibrationDate.ToString(new CultureInfo("en-US"))), Colors.Black);
                report.Add_ParameterValuePair("CALIBRATION EXPIRATION DATE", StaticHelpers.GetRFCfrom_TolongDatatype(calibrationExpiryDate.ToString(new CultureInfo("en-US"))), Colors.Black);

                report.AddEmptyLine();
                report.Add_SubTitle("Testing scope and result summary");

                // Splits the tests into four result buckets. Each bucket feeds one summary table
                // and one part of the detailed results section.
                var passTestCaseDetailsList = new List<TestCaseDetails>();
                var failTestCaseDetailsList = new List<TestCaseDetails>();
                var incTestCaseDetailsList = new List<TestCaseDetails>();
                var notRunTestCaseDetailsList = new List<TestCaseDetails>();

                for (int i = 0; i < testCaseDetailsList.Count; i++)
                {
                    // A result other than these four lands in no bucket, so that test appears in
                    // no table and no detailed block.
                    if (testCaseDetailsList[i].TestResultObject.TestResult == TestResult.PASS)
                        passTestCaseDetailsList.Add(testCaseDetailsList[i]);
                    else if (testCaseDetailsList[i].TestResultObject.TestResult == TestResult.FAIL)
                        failTestCaseDetailsList.Add(testCaseDetailsList[i]);
                    else if (testCaseDetailsList[i].TestResultObject.TestResult == TestResult.INCONCLUSIVE)
                        incTestCaseDetailsList.Add(testCaseDetailsList[i]);
                    else if (testCaseDetailsList[i].TestResultObject.TestResult == TestResult.NOT_RUN)
                        notRunTestCaseDetailsList.Add(testCaseDetailsList[i]);
                }

                // One tableInfo, with the row bottom border hidden, is shared by every summary
                // table below.
                tableInfo tblInfo = new tableInfo();
                tblInfo.row.Borders.Bottom.Visible = false;
                // The remarks table is added only when signature verification produces a non-empty
                // remark, which fills the wider 70 column.
                string reportRemarks = CommonHelper.GetReportRemarksBasedonESDFSignatureVerification();
                if (!string.IsNullOrEmpty(reportRemarks))
                {
                    ReportTable rptTableRemark = new ReportTable();
                    rptTableRemark.AddHeader("REPORT REMARKS", 30);
                    rptTableRemark.AddHeader(reportRemarks, 70);                
                    report.AddReportTable(rptTableRemark, true, tblInfo);
                }

                // Each summary table has a 30/70 two-column header. The second header cell reads
                // "NONE" when the bucket is empty and is blank otherwise.
                ReportTable rptTable1 = new ReportTable();
                rptTable1.AddHeader("PASSED TESTS", 30);
                if (passTestCaseDetailsList.Count < 1)
                    rptTable1.AddHeader("NONE", 70);
                else
                    rptTable1.AddHeader("", 70);

                // Each row uses a fresh list with an empty first cell, so the test name lands in
                // the wider second column under the header.
                List<string> list = new List<string>();
                for (int i = 0; i < passTestCaseDetailsList.Count; i++)
                {
                    list = new List<string>();
                    list.Add("");
                    list.Add(passTestCaseDetailsList[i].DisplayName);
                    rptTable1.AddTableRow(list);
                }
                report.AddReportTable(rptTable1, true, tblInfo);

                ReportTable rptTable2 = new ReportTable();
                rptTable2.AddHeader("FAILED TESTS", 30);
                if (failTestCaseDetailsList.Count < 1)
                    rptTable2.AddHeader("NONE", 70);
                else
                    rptTable2.AddHeader("", 70);

                for (int i = 0; i < failTestCaseDetailsList.Count; i++)
                {
                    list = new List<string>();
                    list.Add("");
                    list.Add(failTestCaseDetailsList[i].DisplayName);
                    rptTable2.AddTableRow(list);
                }
                report.AddReportTable(rptTable2, true, tblInfo);

                ReportTable rptTable3 = new ReportTable();
                rptTable3.AddHeader("INCONCLUSIVE TESTS", 30);
                if (incTestCaseDetailsList.Count < 1)
                    rptTable3.AddHeader("NONE", 70);
                else
                    rptTable3.AddHeader("", 70);

                for (int i = 0; i < incTestCaseDetailsList.Count; i++)
                {
                    list = new List<string>();
                    list.Add("");
                    list.Add(incTestCaseDetailsList[i].DisplayName);
                    rptTable3.AddTableRow(list);
                }
                report.AddReportTable(rptTable3, true, tblInfo);

                ReportTable rptTable4 = new ReportTable();
                rptTable4.AddHeader("TESTS NOT RUN", 30);
                if (notRunTestCaseDetailsList.Count < 1)
                    rptTable4.AddHeader("NONE", 70);
                else
                    rptTable4.AddHeader("", 70);

                for (int i = 0; i < notRunTestCaseDetailsList.Count; i++)
                {
                    list = new List<string>();
                    list.Add("");
                    list.Add(notRunTestCaseDetailsList[i].DisplayName);
                    rptTable4.AddTableRow(list);
                }
                report.AddReportTable(rptTable4, true, tblInfo);

                // Detailed results follow in fixed order: all passed, then failed, inconclusive
                // and not run, not in execution order.
                report.Add_SubTitle("Test Results Summary");

                foreach (var passedTest in passTestCaseDetailsList)
                {
                    var testName = passedTest.DisplayName;
                    // Beta tests get " (Beta)" added to their name in the detailed section only;
                    // the summary tables show the plain DisplayName.
                    if (passedTest.TestResultObject.Testnotification == TestNotification.BetaVersion)
                        testName = passedTest.DisplayName + " (Beta)";

                    // Title row with the status colour, the "Passed" label and size 11. The other
                    // buckets use the same layout with their own colour and label.
                    report.Add_SingleLineTable(testName, MigraDocCore.DocumentObjectModel.Color.Parse("0xff198754"), "Passed", 11, false);

                    string formattedTestResult = "";
                    // IterateTestList fills formattedTestResult by reference from the test's
                    // result object; it is printed in black at size 7.
                    IterateTestList(passedTest.TestResultObject, ref formattedTestResult);
                    report.Add_SingleLineTable(formattedTestResult, MigraDocCore.DocumentObjectModel.Color.Parse("Black"), "", 7, false);

                    // A test image is added only when the test has a short name and
                    // "<DirSignalPath>TestImage\<short name>.png" exists.
                    var testCaseShortNameFromEnum = EnumHelper.GetTestCaseShortNameFromEnum(passedTest.TestCaseEnum);
                    if (!string.IsNullOrEmpty(testCaseShortNameFromEnum))
                    {
                        // CommonHelper.reportImage is one shared object; its ImagePath is
                        // overwritten for each test before AddSavedImages is called.
                        CommonHelper.reportImage.ImagePath = FWAppObj.FWHost.DirSignalPath + "TestImage\\" + testCaseShortNameFromEnum + ".png";
                        if (File.Exists(CommonHelper.reportImage.ImagePath))
                            report.AddSavedImages(CommonHelper.reportImage);
                    }

                    // A divider line separates each test's block from the next.
                    report.AddDivLine();
                }
                // Failed tests use the same block layout: title, details, optional image and
                // divider.
                foreach (var failedTest in failTestCaseDetailsList)
                {
                    var testName = failedTest.DisplayName;
                    if (failedTest.TestResultObject.Testnotification == TestNotification.BetaVersion)
                        testName = failedTest.DisplayName + " (Beta)";

                    report.Add_SingleLineTable(testName, MigraDocCore.DocumentObjectModel.Color.Parse("0xfff44336"), "Failed", 11, false);

                    string formattedTestResult = "";
                    IterateTestList(failedTest.TestResultObject, ref formattedTestResult);
                    report.Add_SingleLineTable(formattedTestResult, MigraDocCore.DocumentObjectModel.Color.Parse("Black"), "", 7, false);

                    var testCaseShortNameFromEnum = EnumHelper.GetTestCaseShortNameFromEnum(failedTest.TestCaseEnum);
                    if (!string.IsNullOrEmpty(testCaseShortNameFromEnum))
                    {
                        CommonHelper.reportImage.ImagePath = FWAppObj.FWHost.DirSignalPath + "TestImage\\" + testCaseShortNameFromEnum + ".png";
                        if (File.Exists(CommonHelper.reportImage.ImagePath))
                            report.AddSavedImages(CommonHelper.reportImage);
                    }

                    report.AddDivLine();
                }
                // Inconclusive tests use the same block layout with their own colour and label.
                foreach (var incTest in incTestCaseDetailsList)
                {
                    var testName = incTest.DisplayName;
                    if (incTest.TestResultObject.Testnotification == TestNotification.BetaVersion)
                        testName = incTest.DisplayName + " (Beta)";

                    report.Add_SingleLineTable(testName, MigraDocCore.DocumentObjectModel.Color.Parse("0xfff16a0f"), "Inconclusive", 11, false);

                    string formattedTestResult = "";
                    IterateTestList(incTest.TestResultObject, ref formattedTestResult);
                    report.Add_SingleLineTable(formattedTestResult, MigraDocCore.DocumentObjectModel.Color.Parse("Black"), "", 7, false);

                    var testCaseShortNameFromEnum = EnumHelper.GetTestCaseShortNameFromEnum(incTest.TestCaseEnum);
                    if (!string.IsNullOrEmpty(testCaseShortNameFromEnum))
                    {
                        CommonHelper.reportImage.ImagePath = FWAppObj.FWHost.DirSignalPath + "TestImage\\" + testCaseShortNameFromEnum + ".png";
                        if (File.Exists(CommonHelper.reportImage.ImagePath))
                            report.AddSavedImages(CommonHelper.reportImage);
                    }

                    report.AddDivLine();
                }
                // Not-run tests get a title and details but no image lookup.
                foreach (var notRunTest in notRunTestCaseDetailsList)
                {
                    // Skips a not-run entry whose TestCaseEnum matches no entry in
                    // testCaseDetailsList.
                    if (!testCaseDetailsList.Any(tc => tc.TestCaseEnum == notRunTest.TestCaseEnum)) continue;
                    var testName = notRunTest.DisplayName;
                    if (notRunTest.TestResultObject.Testnotification == TestNotification.BetaVersion)
                        testName = notRunTest.DisplayName + " (Beta)";

                    report.Add_SingleLineTable(testName, MigraDocCore.DocumentObjectModel.Color.Parse("0xffffc107"), "Not Run", 11, false);

                    string formattedTestResult = "";
                    IterateTestList(notRunTest.TestResultObject, ref formattedTestResult);
                    report.Add_SingleLineTable(formattedTestResult, MigraDocCore.DocumentObjectModel.Color.Parse("Black"), "", 7, false);
                    report.AddDivLine();
                }


                // Asks SaveReportToFile to include the pie chart of the counts stored in
                // objpdfInfoClass.
                objpdfInfoClass.isPieResultReq = true;

                objpdfInfoClass.isPieResultReq = true;
                // Writes the PDF to the path built earlier. The returned bool does not affect
                // isSuccess.
                if (report.SaveReportToFile(pdfFileName, objpdfInfoClass))
                {

                }
            }
            catch (Exception ex)
            {
                // Any exception while building or saving is logged with the method name. The
                // partly built report is not saved, and the method returns false.
                HostRef.WriteToDebugLogger(DebugModeType.Error, "BRIVATRA_Report_Module : GenerateParentPDF_Report - ", ex);
                isSuccess = false;
            }
            // True means no exception reached the catch block.
            return isSuccess;
        }
    }
}
