/*
 * Builds a PDF quality report for a finished test run and returns whether it was written without
 * an exception. The run mode from FWAppObj.FWHost.AppMode picks the source of the DUT settings
 * (LordeLix.QIHelper for FULL and TPR, ElteNor.QIHelper otherwise) and decides which sections the
 * report shows. The method reads shared state from CommonHelper,
 * AppController.projectConfiguration and fields of this partial class, filters the stored test
 * results, and counts and groups them. It then writes session info, tested specifications, tester
 * settings, an overview, a self-declaration form and per-result test lists into one
 * ReportModule_PDF object. The file is saved only as the last step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using AppFrameWork;
using MigraDocCore.DocumentObjectModel;
using TelbeTix;
using System.Reflection;
using LordeLix;


namespace QiDataResultsModel {
    public partial class BRIVATRA_Report_Module {


        /// <summary>
        /// Returns true only if every step, including the final save, finishes without throwing;
        /// any exception is logged and turns the result into false. The timeStamp argument is not
        /// read here, and the file name comes from AppController.GetFinalReportFileName.
        /// </summary>
        public bool GenerateParentPDF_Report_NOK9(string timeStamp, string folderLocation) {
            bool success = true;
            try {
                // These defaults remain for any field the mode branch below does not set. The SRQ
                // and ADC lists stay empty outside FULL and TPR, but they are only printed in FULL
                // mode.
                QIAppMode Qiappmode = QIAppMode.QIAppMode_INVALID;
                QISpecVersion Qispecversion = QISpecVersion.QI_EXTENDED;
                string dutProfile = "";
                GetDutCap objgetCap = null;
                List<string> propStrings = new List<string>();
                List<string> supportedSRQPropsPDF = new List<string>();
                List<string> supportedADCProps = new List<string>();

                // FULL and TPR read the app mode, DUT profile, spec version, capability object and
                // supported lists from LordeLix.QIHelper, and the PROP list from the
                // PropDataPackets ESDF element. Every other mode (MP, ProtocolTesting and the
                // rest) takes the TPT values from ElteNor.QIHelper, so later code that switches on
                // Qiappmode sees the TPT mode in MP runs.
                if (FWAppObj.FWHost.AppMode == AppModule.FULL || FWAppObj.FWHost.AppMode == AppModule.TPR) {
                    Qiappmode = LordeLix.QIHelper.QIAppmode;
                    dutProfile = LordeLix.QIHelper._dutProfile.ToString();
                    Qispecversion = LordeLix.QIHelper.QI_Spec_Version;
                    objgetCap = LordeLix.QIHelper.objgetCap;
                    propStrings = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.PropDataPackets);
                    supportedSRQPropsPDF = LordeLix.QIHelper.supportedSRQProps;
                    supportedADCProps = LordeLix.QIHelper.supportedADCProps;

                } else {
                    Qiappmode = ElteNor.QIHelper.QIAppmodeTPT;
                    dutProfile = ElteNor.QIHelper._dutProfileTPT.ToString();
                    Qispecversion = ElteNor.QIHelper.QI_Spec_VersionTPT;
                    objgetCap = ElteNor.QIHelper.objgetCap;
                    propStrings = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.PropDataPacketTPT);

                }
                // One colour per result category, used in the overview rows and the test lists:
                // LColor for passed, SColor for failed, YColor for inconclusive, OColor for not
                // run and PColor for others.
                Color LColor = Color.Parse("0xFF28A745");
                Color SColor = Color.Parse("0xFFDC3545");
                Color YColor = Color.Parse("0xFFF16A0F");
                Color OColor = Color.Parse("0xFFFFC107");
                Color PColor = Color.Parse("0xFF87CEEB");

                // These assignments go to class fields, not locals, so the values remain after
                // this call. This method does not read them again.
                propTable = HostRef.ResultsKeeper.GetTable("PropertyListAfterTestRun");
                splStrManufactureTxt = AppFrameWork.StaticHelpers.RemoveSpecialCharacters(StrManufactureTxt);
                splStrModalNoTxt = StaticHelpers.RemoveSpecialCharacters(StrModalNoTxt);
                splStrSerialNoTxt = StaticHelpers.RemoveSpecialCharacters(StrSerialNoTxt);

                // The path is the folder, a backslash, the mode-dependent report name and ".pdf".
                // For example, folder "D:\Out" and name "R1" give "D:\Out\R1.pdf". mFileName keeps
                // this path even if generation later fails.
                string fileName = folderLocation + "\\" + AppController.GetFinalReportFileName(Qiappmode) + ".pdf";
                mFileName = fileName;

                // Makes sure the Report folder exists under the app data folder. The PDF itself is
                // written to folderLocation, not to this folder.
                if (!Directory.Exists(HostRef.AppDataFolder + "Report\\")) {
                    Directory.CreateDirectory(HostRef.AppDataFolder + "Report\\");
                }

                // pdfInfo collects the result counts that SaveReportToFile receives at the end.
                // The layout settings on pdfObj are applied before any content is added.
                pdfInfoClass pdfInfo = new pdfInfoClass();
                ReportModule_PDF pdfObj = new ReportModule_PDF(HostRef, Orientation.Portrait);
                pdfObj.SetLinespacing(1);
                pdfObj.SetTextFontSize(8);
                pdfObj.SetTableHeaderFontSize(35);
                pdfObj.SetTitleFontSize(25);
                pdfObj.SetSubTitleFontSize(12);

                // The left logo is looked up next to the executing assembly. If the parent
                // directory is null, the null-conditional produces an empty prefix and the path
                // becomes just "\AppLogo.png". The date string reads DateTime.Now twice, once for
                // the date and once for the time.
                HeaderInfo objheader = new HeaderInfo(ApplicationDisplayName + " Reference Tester Quality Report", true);
                objheader.ImagePathLeft = Directory.GetParent(Assembly.GetExecutingAssembly().Location)?.ToString() + "\\AppLogo.png";
                objheader.ImagePathRight = HostRef.TempFilePath + "GRL_Logo.png";
                objheader.FooterText = "This report is generated using " + FWAppObj.FWHost.AppDisplayName + " ( Version: " + FWAppObj.FWHost.SWVersion + ")";
                objheader.Date = DateTime.Now.ToLongDateString() + " : " + DateTime.Now.ToLongTimeString();

                pdfObj.AddHeaderInfo(objheader);
                ParagraphFormat encolorparaobj = new ParagraphFormat();
                encolorparaobj.Font.Underline = Underline.None;
                encolorparaobj.Font.Bold = false;
                encolorparaobj.Font.Size = Unit.FromPoint(15);

                PropertyBag SessionInformation = HostRef.PropertyBag;
                pdfObj.AddEmptyLine();
                pdfObj.Add_SubTitle("Test Session Information");
                pdfObj.Add_ParameterValuePairNOk9("Name", FWAppObj.FWHost.AppDisplayName, Colors.Black);
                pdfObj.Add_ParameterValuePairNOk9("PlayList", "Compliance Testing", Colors.Black);
                TelbeTix.OpenSSLLibrary HashValue = new TelbeTix.OpenSSLLibrary();
                // A null PRMC or PTMC list makes the lifted comparison "?.Count > 0" false, so
                // that branch is skipped. The PRMC hash row appears only in TPR or FULL mode, the
                // PTMC rows only in MP or ProtocolTesting mode, and neither appears in any other
                // case.
                if (CommonHelper.PRMCcode?.Count > 0 && (FWAppObj.FWHost.AppMode == AppModule.TPR || FWAppObj.FWHost.AppMode == AppModule.FULL))
                    pdfObj.Add_ParameterValuePairNOk9("Test Tool PRMC Pool Identifier", HashValue.CreateMCListHash(AppController.projectConfiguration.TesterConfigurationModel.prmcCode), Colors.Black);
                else if (CommonHelper.PTMCcode?.Count > 0 && (FWAppObj.FWHost.AppMode == AppModule.MP || FWAppObj.FWHost.AppMode == AppModule.ProtocolTesting)) {
                    // Each PTMC code is printed as uppercase hex padded to at least four digits
                    // with a 0x prefix. For example, 26 becomes "1A", then "001A", then "0x001A".
                    // Values wider than four hex digits are not cut.
                    string PTMCCodeString = string.Join(", ", CommonHelper.PTMCcode?.ConvertAll(x => "0x" + x.ToString("X").PadLeft(4, '0')));
                    pdfObj.Add_ParameterValuePairNOk9("Test Tool PTMC Code", PTMCCodeString, Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Test Tool PTMC Pool Identifier", HashValue.CreateMCListHash(AppController.projectConfiguration.TesterConfigurationModel.ptmcCode), Colors.Black);
                }
                // A new value is drawn on every call from 10000000 up to, but not including,
                // 1000000000. It is only printed in the report.
                Random random = new Random();
                long randomization_seed = random.Next(10000000, 1000000000);
                pdfObj.Add_ParameterValuePairNOk9("Randomization Seed", randomization_seed.ToString(), Colors.Black);
                pdfObj.Add_ParameterValuePairNOk9("Operator", StrTestEngTxt, Colors.Black);


                pdfObj.Add_ParameterValuePairNOk9("Phone", StrphoneNumber, Colors.Black);
                pdfObj.Add_ParameterValuePairNOk9("Mail", StrEmail, Colors.Black);
                pdfObj.Add_ParameterValuePairNOk9("Note", StrRemarksTxt, Colors.Black);

                pdfObj.AddEmptyLine();

                // In FULL mode every spec row is printed, and at most one row is marked "Selected"
                // according to Qiappmode. If the mode matches no case, all rows are printed blank.
                if (FWAppObj.FWHost.AppMode == AppModule.FULL) {

                    pdfObj.Add_SubTitle("Specifications/standards tested");
                    string result_Qi124 = "";
                    string result_Qi130 = "";
                    string result_Qi133 = "";
                    string result_QiSE110 = "";
                    string result_QiSE20 = "";
                    string result_Qi200 = "";
                    string result_Qi21 = "";
                    string result_Qi221 = "";
                    string result_QiSE30 = "";


                    // The variable names do not line up with the printed labels. For example,
                    // result_QiSE110 fills the "Qi 2.0.0" row and result_QiSE20 fills "Quavilor
                    // Proprietary Extension 1.1.0". Go by the Add calls below when changing a
                    // mapping.
                    switch (Qiappmode) {
                        case QIAppMode.QIAppMode_BPP:
                            result_Qi124 = "Selected";
                            break;
                        case QIAppMode.QIAppMode_EPP10W:
                            result_Qi130 = "Selected";
                            break;
                        case QIAppMode.QIAppMode_EPP15WFull:
                            result_Qi133 = "Selected";
                            break;
                        case QIAppMode.QIAppMode_EPP15WLite:
                            result_QiSE20 = "Selected";
                            break;
                        case QIAppMode.QIAppMode_EPP15W:
                            result_QiSE30 = "Selected";
                            break;
                        case QIAppMode.QIAppMode_Google_Pixel_Protocol_Extensions: //31
                            result_QiSE110 = "Selected";
                            break;
                        case QIAppMode.MPP: //25
                            result_Qi200 = "Selected";
                            break;
                        case QIAppMode.QIAppMode_Quavilor_Protocol_Extensions: //30
                            result_Qi21 = "Selected";
                            break;
                        case QIAppMode.QIAppMode_Power_10W: //33
                            result_Qi221 = "Selected";
                            break;
                    }

                    pdfObj.Add_ParameterValuePairNOk9("Qi 1.2.4", result_Qi124, Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Qi 1.3", result_Qi130, Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Qi 1.3.3", result_Qi133, Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Qi 2.0.0", result_QiSE110, Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Qi 2.0.1", result_Qi200, Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Qi 2.1", result_Qi21, Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Qi 2.2.1", result_Qi221, Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Quavilor Proprietary Extension 1.1.0", result_QiSE20, Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Quavilor Proprietary Extension 2.0", result_QiSE30, Colors.Black);
                    pdfObj.AddEmptyLine();
                } else if (FWAppObj.FWHost.AppMode == AppModule.MP) {

                    pdfObj.Add_SubTitle("Specifications/standards tested");
                    string resultmpp_Qi133 = "";
                    string resultmpp_Qi200 = "";
                    string resultmpp_Qi21 = "";
                    string resultmpp_Qi221 = "";
                    string resultmpp_Qi231 = "";

                    // The first check uses the TPT profile and mode. If it passes, all four result
                    // strings are set, but only one row is printed: the first of the following
                    // checks that succeeds, in the order written. If none of them succeeds, no
                    // spec row is printed at all.
                    if (StaticHelpers.VerifyMPPCertification(ElteNor.QIHelper._dutProfileTPT, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.MPP, QIAppMode.QIAppMode_INVALID, CoilType.MP, CoilType.MP, MagneticCoverType.None)) {
                        resultmpp_Qi200 = "Selected";
                        resultmpp_Qi21 = "Selected";
                        resultmpp_Qi221 = "Selected";
                        resultmpp_Qi231 = "Selected";
                        if (StaticHelpers.VerifyMPPCertification(DutProfile.MPP, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.MPP, QIAppMode.QIAppMode_Quavilor_Power_Profile_2, CoilType.MP, CoilType.MP, MagneticCoverType.None)) {
                            pdfObj.Add_ParameterValuePairNOk9("Qi 2.0.1", resultmpp_Qi200, Colors.Black);
                        } else if (StaticHelpers.VerifyMPPCertification(DutProfile.MPP, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.MPP, QIAppMode.QIAppMode_A10_5W, CoilType.MP, CoilType.MP, MagneticCoverType.None)) {
                            pdfObj.Add_ParameterValuePairNOk9("Qi 2.1", resultmpp_Qi21, Colors.Black);
                        } else if (StaticHelpers.VerifyMPPCertification(DutProfile.MPP, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.MPP, QIAppMode.QIAppMode_Quavilor_Extended_Power, CoilType.MP, CoilType.MP, MagneticCoverType.None)) {
                            pdfObj.Add_ParameterValuePairNOk9("Qi 2.2.1", resultmpp_Qi221, Colors.Black);
                        } else if (StaticHelpers.VerifyMPPCertification(DutProfile.MPP, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.MPP, QIAppMode.QIAPPMODE_EXTPPV4, CoilType.MP, CoilType.MP, MagneticCoverType.None)) {
                            pdfObj.Add_ParameterValuePairNOk9("Qi 2.3.1", resultmpp_Qi231, Colors.Black);
                        }
                    } else {
                        // This fallback prints all five rows and marks at most one of them
                        // "Selected". Qiappmode here holds ElteNor.QIHelper.QIAppmodeTPT, because
                        // MP mode takes the else branch at the top.
                        switch (Qiappmode) {
                            case QIAppMode.QIAppMode_EPP15WFull:
                                resultmpp_Qi133 = "Selected";
                                break;
                            case QIAppMode.MPP: //25
                                resultmpp_Qi200 = "Selected";
                                break;
                            case QIAppMode.QIAppMode_Quavilor_Protocol_Extensions: //30
                                resultmpp_Qi21 = "Selected";
                                break;
                            case QIAppMode.QIAppMode_Power_10W: //33
                                resultmpp_Qi221 = "Selected";
                                break;
                            case QIAppMode.QIAppMode_EPP15WALIGNMATDEMO: //37
                                resultmpp_Qi231 = "Selected";
                                break;
                        }
                        pdfObj.Add_ParameterValuePairNOk9("Qi 1.3.3", resultmpp_Qi133, Colors.Black);
                        pdfObj.Add_ParameterValuePairNOk9("Qi 2.0.1", resultmpp_Qi200, Colors.Black);
                        pdfObj.Add_ParameterValuePairNOk9("Qi 2.1", resultmpp_Qi21, Colors.Black);
                        pdfObj.Add_ParameterValuePairNOk9("Qi 2.2.1", resultmpp_Qi221, Colors.Black);
                        pdfObj.Add_ParameterValuePairNOk9("Qi 2.3.1", resultmpp_Qi231, Colors.Black);
                    }
                    pdfObj.AddEmptyLine();
                }

                pdfObj.Add_SubTitle("Tester Configurations");
                // These rows are printed in every mode. The two rows after them appear in FULL
                // mode only.
                pdfObj.Add_ParameterValuePairNOk9("Testing Mode", (FWAppObj.FWHost.isSimpleMode) ? "Simple Mode" : "CTS Mode", Colors.Black);

                pdfObj.Add_ParameterValuePairNOk9("Is Optimum coil position Enabled", AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable ? "True" : "False", Colors.Black);
                pdfObj.Add_ParameterValuePairNOk9("Optimum position Data", OptimumCoilData, Colors.Black);
                if (FWAppObj.FWHost.AppMode == AppModule.FULL) {
                    pdfObj.Add_ParameterValuePairNOk9("Check for SSVMAX", AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable ? "True" : "False", Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Enable Pop-ups", AppController.projectConfiguration.TesterConfigurationModel.isCoilPlacePopupEnabled ? "True" : "False", Colors.Black);
                }
                pdfObj.AddEmptyLine();

                // Any test case for which SaveNonComplianceResults returns true is left out. Both
                // the counts and all the lists below use only tempResultsKeeper, so an excluded
                // case appears nowhere in the report.
                List<TestCaseDetails> tempResultsKeeper = new List<TestCaseDetails>();
                for (int i = 0; i < CommonHelper.resultsKeeper.Count; i++) {
                    if (SaveNonComplianceResults(CommonHelper.resultsKeeper[i].updatedTestCaseDetails.m_TestCaseEnum)) {
                        continue;
                    }
                    tempResultsKeeper.Add(CommonHelper.resultsKeeper[i].updatedTestCaseDetails);
                }

                TestResultsData results = TestResultsData.GetTestResultCount(tempResultsKeeper);
                // Each percentage is the category count divided by the selected count, and it is 0
                // when nothing was selected so there is no division by zero. For example, 3 passed
                // of 4 selected gives 75, printed as "75.00%". The "00.00" format keeps at least
                // two integer digits, so 5 prints as "05.00" and 100 as "100.00".
                double passPercentage = (results.Selected != 0) ? ((double)results.Pass / results.Selected) * 100 : 0;
                double failPercentage = (results.Selected != 0) ? ((double)results.Fail / results.Selected) * 100 : 0;
                double inconclusivePercentage = (results.Selected != 0) ? ((double)results.Inconclusive / results.Selected) * 100 : 0;
                double notRunPercentage = (results.Selected != 0) ? ((double)results.NotRun / results.Selected) * 100 : 0;
                double otherPercentage = (results.Selected != 0) ? ((double)results.Other / results.Selected) * 100 : 0;

                // These counts travel to SaveReportToFile inside pdfInfo together with
                // isPieResultReq.
                pdfInfo.passCount = results.Pass;
                pdfInfo.failCount = results.Fail;
                pdfInfo.inconclusiveCount = results.Inconclusive;
                pdfInfo.notRunCount = results.NotRun;
                pdfInfo.otherCount = results.Other;
                pdfInfo.totalTests = results.Selected;

                pdfObj.Add_SubTitle("Overview");
                pdfObj.Add_ParameterValuePairNOk9("Started", CommonHelper.executionStartTime.ToString("yyyy-MM-dd HH:mm:ss.fff"), Colors.Black);
                pdfObj.Add_ParameterValuePairNOk9("Finished", CommonHelper.executionStopTime.ToString("yyyy-MM-dd HH:mm:ss.fff"), Colors.Black);
                // Total and Selected both come from GetTestResultCount, and the percentages above
                // are relative to Selected, not Total.
                pdfObj.Add_ParameterValuePairNOk9("Total Testcases", results.Total.ToString(), Colors.Black);
                pdfObj.Add_ParameterValuePairNOk9("Selected Testcases", results.Selected.ToString(), Colors.Black);
                pdfObj.Add_ParameterValuePairNOk9("Passed", passPercentage.ToString("00.00") + "%", LColor);
                pdfObj.Add_ParameterValuePairNOk9("Failed", failPercentage.ToString("00.00") + "%", SColor);
                pdfObj.Add_ParameterValuePairNOk9("Inconclusive", inconclusivePercentage.ToString("00.00") + "%", YColor);
                pdfObj.Add_ParameterValuePairNOk9("NotRun", notRunPercentage.ToString("00.00") + "%", OColor);
                pdfObj.Add_ParameterValuePairNOk9("Others", otherPercentage.ToString("00.00") + "%", PColor);


                // The self-declaration form always starts on a new page. Brand, product, model,
                // registration id and serial rows are printed in every mode.
                pdfObj.StartNewPage();
                pdfObj.AddEmptyLine();
                pdfObj.Add_SubTitle("Self Declaration Form");
                pdfObj.Add_ParameterValuePairNOk9("Brand", CommonHelper.strDUTname, Colors.Black);
                pdfObj.Add_ParameterValuePairNOk9("Product Name", StrProductName, Colors.Black);

                pdfObj.Add_ParameterValuePairNOk9("Model Number", StrModalNoTxt, Colors.Black);
                pdfObj.Add_ParameterValuePairNOk9("Qi Registration id", StrQiID, Colors.Black);
                pdfObj.Add_ParameterValuePairNOk9("Serial Number", StrSerialNoTxt, Colors.Black);

                // In FULL and TPR mode the capability rows read objgetCap directly. If it is null,
                // the exception is caught below and the method returns false without saving a
                // file.
                if (FWAppObj.FWHost.AppMode == AppModule.FULL) {
                    pdfObj.Add_ParameterValuePairNOk9("Manufacturer Code", objgetCap.manufacturerCode, Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Power Profile", dutProfile, Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Transmitter Design", EnumHelper.GetEnumDescription(CommonHelper.transmitterType), Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Potential Load Power", ((int)CommonHelper.PotentialPowerValue).ToString() + "W", Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Is Authentication Support", objgetCap.AI.ToString(), Colors.Black);
                }
                if (FWAppObj.FWHost.AppMode == AppModule.FULL) {

                    // The slot list is read here but only printed at the end of this FULL block.
                    AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.EmptySlotNumberPropData, out var emptySlotNumber);
                    pdfObj.Add_ParameterValuePairNOk9("Is Not Resonance Sensitive", objgetCap.NRS.ToString(), Colors.Black);

                    string result1 = "";
                    // The items are joined with ", " and the last one ends with ". ". For example,
                    // ["A", "B"] gives "A, B. " and an empty list gives "". The two loops below
                    // build their strings the same way.
                    for (int i = 0; i < propStrings.Count; i++) {
                        if (i == propStrings.Count - 1)
                            result1 = result1 + propStrings[i] + ". ";
                        else
                            result1 = result1 + propStrings[i] + ", ";
                    }

                    pdfObj.Add_ParameterValuePairNOk9("Implemented PROP Data Packets", result1, Colors.Black);


                    string result2 = "";
                    for (int i = 0; i < supportedSRQPropsPDF.Count; i++) {
                        if (i == supportedSRQPropsPDF.Count - 1)
                            result2 = result2 + supportedSRQPropsPDF[i] + ". ";
                        else
                            result2 = result2 + supportedSRQPropsPDF[i] + ", ";
                    }

                    pdfObj.Add_ParameterValuePairNOk9("Implemented SRQ/PROP Requests", result2, Colors.Black);

                    string result3 = "";
                    for (int i = 0; i < supportedADCProps.Count; i++) {
                        if (i == supportedADCProps.Count - 1)
                            result3 = result3 + supportedADCProps[i] + ". ";
                        else
                            result3 = result3 + supportedADCProps[i] + ", ";
                    }

                    pdfObj.Add_ParameterValuePairNOk9("Implemented ADC/PROP Requests", result3, Colors.Black);

                    // The && short-circuit means the row prints "YES" only when the extraction
                    // succeeds and the value is true. Otherwise it prints "NO".
                    if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.is_2_5W_Supply_Needed, out bool final2_5WSupply) && final2_5WSupply)
                        pdfObj.Add_ParameterValuePairNOk9("2.5W USB Power Supply", "YES", Colors.Black);
                    else
                        pdfObj.Add_ParameterValuePairNOk9("2.5W USB Power Supply", "NO", Colors.Black);

                    pdfObj.Add_ParameterValuePairNOk9("Is WPID Support", objgetCap.wpid.ToString(), Colors.Black);

                    // The return value of the extraction is ignored, and only the out value
                    // decides whether the row prints "True" or "False". The next two reads work
                    // the same way.
                    AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.is_NFC_Support_Needed, out bool final_nfcSupport);
                    pdfObj.Add_ParameterValuePairNOk9("NFC Supported", final_nfcSupport ? "True" : "False", Colors.Black);

                    AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.is_Non_Qi_Object_Dection_Needed, out bool final_xcapSupport);
                    pdfObj.Add_ParameterValuePairNOk9("GRQ/XCAP supported", final_xcapSupport ? "True" : "False", Colors.Black);

                    AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.is_ExtendedProtocol_Support_Needed, out bool final_extProtocolSupport, ESDFComboBoxEntries.Communication);
                    pdfObj.Add_ParameterValuePairNOk9("Extended Protocol supported", final_extProtocolSupport ? "True" : "False", Colors.Black);

                    // The empty-slot numbers are printed joined with ", ", with no trailing
                    // period, unlike the lists above.
                    pdfObj.Add_ParameterValuePairNOk9("Unpopulated Slot Number", String.Join(", ", emptySlotNumber), Colors.Black);

                } else if (FWAppObj.FWHost.AppMode == AppModule.TPR) {
                    pdfObj.Add_ParameterValuePairNOk9("Manufacturer Code", objgetCap.manufacturerCode, Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Selected Power Profile", LordeLix.QIHelper._dutProfile.ToString(), Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("BSUT Profile", LordeLix.QIHelper.QIAppmode.GetEnumDescription(), Colors.Black);
                    // TPR mode uses the overload that returns the ESDF value directly instead of
                    // through an out parameter.
                    pdfObj.Add_ParameterValuePairNOk9("PTxInitiatedCloakSupport", AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.is_Remove_Cloak_Support_Needed) ? "True" : "False", Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("PTxInitiatedCloakExitSupport", AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.is_Remove_Cloak_Exit_Support_Needed) ? "True" : "False", Colors.Black);
                    pdfObj.Add_ParameterValuePairNOk9("Negotiable Load Power", AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.EPL_Cap_Val) + " W", Colors.Black);
                    // PotentialPowerValue is converted to int before "W" is appended, the same as
                    // in the FULL block.
                    pdfObj.Add_ParameterValuePairNOk9("Potential Load Power", ((int)CommonHelper.PotentialPowerValue).ToString() + "W", Colors.Black);
                } else if (FWAppObj.FWHost.AppMode == AppModule.MP) {
                    // MP mode delegates its self-declaration rows to SDFFieldInfoTPT_PDF. Other
                    // modes such as ProtocolTesting add nothing past the serial number.
                    SDFFieldInfoTPT_PDF(pdfObj);
                }
                pdfObj.AddEmptyLine();

                // ValmedexPDFReportUpdate writes into the same document at this point, so its
                // content lands after the self-declaration form and before the test lists.
                ValmedexPDFReportUpdate(pdfObj);

                var pass = new List<TestCaseDetails>();
                var fail = new List<TestCaseDetails>();
                var inconclusive = new List<TestCaseDetails>();
                var notRun = new List<TestCaseDetails>();
                // Tests are grouped by TestResult. Results outside these four values count toward
                // "Others" in the overview, but they are not listed in any section below.
                for (int i = 0; i < tempResultsKeeper.Count; i++) {
                    if (tempResultsKeeper[i].TestResultObject.TestResult == TestResult.PASS) {
                        pass.Add(tempResultsKeeper[i]);
                    }
                    if (tempResultsKeeper[i].TestResultObject.TestResult == TestResult.FAIL) {
                        fail.Add(tempResultsKeeper[i]);

                    }
                    if (tempResultsKeeper[i].TestResultObject.TestResult == TestResult.INCONCLUSIVE) {
                        inconclusive.Add(tempResultsKeeper[i]);

                    }
                    if (tempResultsKeeper[i].TestResultObject.TestResult == TestResult.NOT_RUN) {
                        notRun.Add(tempResultsKeeper[i]);

                    }
                }

                // Each section heading is printed even when its list is empty. Each row shows the
                // test ID and creation time, and a null time becomes an empty string.
                pdfObj.StartNewPage();
                pdfObj.AddEmptyLine();
                pdfObj.Add_SubTitle("Passed Tests");
                string CreationTime = "";

                foreach (var singleTest in pass) {
                    CreationTime = singleTest.m_CreationTime ?? "";
                    pdfObj.Add_SingleLineTable(singleTest.TestId, LColor, CreationTime, 7);
                }
                pdfObj.Add_SubTitle("Failed Tests");
                foreach (var singleTest in fail) {
                    CreationTime = singleTest.m_CreationTime ?? "";
                    pdfObj.Add_SingleLineTable(singleTest.TestId, SColor, CreationTime, 7);

                }
                pdfObj.Add_SubTitle("Inconclusive Tests");
                foreach (var singleTest in inconclusive) {
                    CreationTime = singleTest.m_CreationTime ?? "";
                    pdfObj.Add_SingleLineTable(singleTest.TestId, YColor, CreationTime, 7);

                }
                pdfObj.Add_SubTitle("NotRun Tests");
                foreach (var singleTest in notRun) {
                    CreationTime = singleTest.m_CreationTime ?? "";
                    pdfObj.Add_SingleLineTable(singleTest.TestId, OColor, CreationTime, 7);

                }

                pdfObj.AddEmptyLine();
                // The detailed summary repeats the groups in the same order: passed, failed,
                // inconclusive, not run. Each test gets a header row, a detail row built by
                // IterateTestList into strData, an optional result image and a divider.
                pdfObj.Add_SubTitle("Test Results Summary");
                foreach (var singleTest in pass) {
                    string testName = singleTest.DisplayName;
                    // Experimental tests get " (Beta)" appended to the displayed name only.
                    // DisplayName itself is not changed.
                    if (singleTest.TestResultObject.Testnotification == TestNotification.Experimental)
                        testName = singleTest.DisplayName + " (Beta)";
                    // The header colour is parsed here for every test instead of reusing the
                    // colour fields above. The detail row below is black at size 7.
                    pdfObj.Add_SingleLineTable(testName, Color.Parse("0xff198754"), "Passed");
                    string strData = "";
                    IterateTestList(singleTest.TestResultObject, ref strData);
                    pdfObj.Add_SingleLineTable(strData, Color.Parse("Black"), "", 7);
                    // The image path is the signal folder plus "TestImage\", the test's short name
                    // and ".png". An empty short name or a missing file skips the image. The same
                    // CommonHelper.reportImage object has its ImagePath overwritten for each test
                    // before it is passed to AddSavedImages.
                    string resultImageName = singleTest.TestCaseEnum.GetTestCaseShortNameFromEnum();
                    if (!string.IsNullOrEmpty(resultImageName)) {
                        CommonHelper.reportImage.ImagePath = FWAppObj.FWHost.DirSignalPath + @"TestImage\" + resultImageName + ".png";
                        if (File.Exists(CommonHelper.reportImage.ImagePath ?? "")) {

                            pdfObj.AddSavedImages(CommonHelper.reportImage);
                        }
                    }
                    pdfObj.AddDivLine();
                }
                // Failed tests are written the same way as passed ones, with their own header
                // colour and the label "Failed".
                foreach (var singleTest in fail) {
                    string testName = singleTest.DisplayName;

                    if (singleTest.TestResultObject.Testnotification == TestNotification.Experimental)
                        testName = singleTest.DisplayName + " (Beta)";
                    pdfObj.Add_SingleLineTable(testName, Color.Parse("0xfff44336"), "Failed");
                    string strData = "";
                    IterateTestList(singleTest.TestResultObject, ref strData);

                    pdfObj.Add_SingleLineTable(strData, Color.Parse("Black"), "", 7);
                    string resultImageName = singleTest.TestCaseEnum.GetTestCaseShortNameFromEnum();

                    if (!string.IsNullOrEmpty(resultImageName)) {
                        CommonHelper.reportImage.ImagePath = FWAppObj.FWHost.DirSignalPath + @"TestImage\" + resultImageName + ".png";
                        if (File.Exists(CommonHelper.reportImage.ImagePath ?? "")) {

                            pdfObj.AddSavedImages(CommonHelper.reportImage);
                        }
                    }
                    pdfObj.AddDivLine();
                }
                // Inconclusive tests use the same layout, including the image lookup.
                foreach (var singleTest in inconclusive) {
                    string testName = singleTest.DisplayName;

                    if (singleTest.TestResultObject.Testnotification == TestNotification.Experimental)
                        testName = singleTest.DisplayName + " (Beta)";
                    pdfObj.Add_SingleLineTable(testName, Color.Parse("0xfff16a0f"), "Inconclusive");
                    string strData = "";
                    IterateTestList(singleTest.TestResultObject, ref strData);
                    pdfObj.Add_SingleLineTable(strData, Color.Parse("Black"), "", 7);
                    string resultImageName = singleTest.TestCaseEnum.GetTestCaseShortNameFromEnum();

                    if (!string.IsNullOrEmpty(resultImageName)) {
                        CommonHelper.reportImage.ImagePath = FWAppObj.FWHost.DirSignalPath + @"TestImage\" + resultImageName + ".png";
                        if (File.Exists(CommonHelper.reportImage.ImagePath ?? "")) {

                            pdfObj.AddSavedImages(CommonHelper.reportImage);
                        }
                    }
                    pdfObj.AddDivLine();
                }
                // Not-run tests get the header and detail rows only, with no image lookup.
                foreach (var singleTest in notRun) {
                    string testName = singleTest.DisplayName;
                    if (singleTest.TestResultObject.Testnotification == TestNotification.Experimental)
                        testName = singleTest.DisplayName + " (Beta)";
                    pdfObj.Add_SingleLineTable(testName, Color.Parse("0xffffc107"), "Not Run");
                    string strData = "";

                    IterateTestList(singleTest.TestResultObject, ref strData);

                    pdfObj.Add_SingleLineTable(strData, Color.Parse("Black"), "", 7);

                    pdfObj.AddDivLine();
                }


                // The flag and the counts gathered earlier go to SaveReportToFile with the path
                // built at the start. Nothing is written to disk before this call.
                pdfInfo.isPieResultReq = true;

                pdfObj.SaveReportToFile(fileName, pdfInfo);
            } catch (Exception exp) {
                // Any failure in any section ends up here. It is logged with the exception, and
                // the method returns false instead of throwing.
                HostRef.WriteToDebugLogger(DebugModeType.Error, "GRL_Report_Module : GeneratePDF_Report() - ", exp);
                success = false;
            }
            return success;
        }


    }
}
