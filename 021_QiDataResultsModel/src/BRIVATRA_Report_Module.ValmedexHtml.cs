using AppFrameWork;
using LordeLix;
using ElteNor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;


namespace QiDataResultsModel
{
    public partial class BRIVATRA_Report_Module
    {
        /// <summary>
        /// The ref parameters are overwritten here, so on return the caller sees the last table,
        /// row list and column that were built.
        /// </summary>
        private static void ValmedexHTMLReportUpdate(ReportHtml objHtmlWriter, ref HtmlTable objHtmlTable, ref List<HtmlColumn> listHtmlColumn, int iTab123Col1, int iTab123Col2, ref HtmlColumn objHtmlColumn)
        {
            // The table is added only when at least one VALMEDEX matches the current app mode; an
            // empty match adds nothing to the report.
            var (isApplicable, dictionaryValue) = AnyValmedexIsApplicable();
            if (isApplicable)
            {
                objHtmlTable = new HtmlTable("VALMEDEX's (Notice to all Labs)", 0, 1, 0, 2);
                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("VALMEDEX's List", iTab123Col1, 0, false, HorizontalAlign.Left);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn("Status", iTab123Col2, 0, false, HorizontalAlign.Left);
                listHtmlColumn.Add(objHtmlColumn);
                // The second argument marks this row as the header; data rows below omit it.
                objHtmlTable.AddTableRow(listHtmlColumn, true);

                // Each applicable VALMEDEX gets one row, in the dictionary's enumeration order,
                // whether it is active or not; inactive ones read "Not Included".
                foreach (var valmedex in dictionaryValue)
                {
                    listHtmlColumn = new List<HtmlColumn>();
                    objHtmlColumn = new HtmlColumn(valmedex.Value.displayString, iTab123Col1, 0, false, HorizontalAlign.Left);
                    listHtmlColumn.Add(objHtmlColumn);
                    if (valmedex.Value.isActive)
                        objHtmlColumn = new HtmlColumn("Included", iTab123Col2, 0, false, HorizontalAlign.Left);
                    else
                        objHtmlColumn = new HtmlColumn("Not Included", iTab123Col2, 0, false, HorizontalAlign.Left);
                    listHtmlColumn.Add(objHtmlColumn);
                    objHtmlTable.AddTableRow(listHtmlColumn);
                }
                objHtmlWriter.AddTable(objHtmlTable);
            }
        }
        private static void ReportRemarksHTMLReportUpdate(ReportHtml objHtmlWriter, ref HtmlTable objHtmlTable, ref List<HtmlColumn> listHtmlColumn, int iTab123Col1, int iTab123Col2, ref HtmlColumn objHtmlColumn)
        {
            var stringValue = CommonHelper.GetReportRemarksBasedonESDFSignatureVerification();
            // A null or empty remark from the signature check means no Report Remarks table is
            // written.
            if (!string.IsNullOrEmpty(stringValue))
            {
                objHtmlTable = new HtmlTable("Report Remarks", 0, 1, 0, 2);
                listHtmlColumn = new List<HtmlColumn>();
                objHtmlColumn = new HtmlColumn("Remarks", iTab123Col1, 0, false, HorizontalAlign.Left);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(stringValue, iTab123Col2, 0, false, HorizontalAlign.Left);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlTable.AddTableRow(listHtmlColumn);
                objHtmlWriter.AddTable(objHtmlTable);
            }
        }
        /// <summary>
        /// Returns whether any VALMEDEX applies, together with the filtered NOTALs keyed by number.
        /// </summary>
        private static (bool, Dictionary<ValmedexNumber, Notals>) AnyValmedexIsApplicable()
        {
            bool isValmedexApplicable = false;
            Dictionary<ValmedexNumber, Notals> keyValuePairs = new Dictionary<ValmedexNumber, Notals>();
            try
            {
                // Any app mode other than these three leaves the dictionary empty, so no VALMEDEX
                // section is written.
                if (FWAppObj.FWHost.AppMode == AppModule.QIxx)
                {
                    // QIxx and QIx_TPR use the same TPR app mode filter.
                    keyValuePairs = AppController.projectConfiguration.TesterConfigurationModel.valmedex
.Where(x => x.Value.appModeDescription.Contains(EnumHelper.GetEnumDescription(LordeLix.QIHelper.QIAppmode))).
ToDictionary(x => x.Key, x => x.Value);
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.QIxx_TPT)
                {
                    // TPT mode also requires the device profile to match; the other two modes
                    // filter on the app mode description alone.
                    keyValuePairs = AppController.projectConfiguration.TesterConfigurationModel.valmedex
.Where(x => x.Value.appModeDescription.Contains(EnumHelper.GetEnumDescription(ElteNor.QIHelper.QIAppmodeTPT)) && x.Value.dutProfile.Contains(ElteNor.QIHelper._dutProfileTPT)).
ToDictionary(x => x.Key, x => x.Value);
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.QIx_TPR)
                {
                    keyValuePairs = AppController.projectConfiguration.TesterConfigurationModel.valmedex
.Where(x => x.Value.appModeDescription.Contains(EnumHelper.GetEnumDescription(LordeLix.QIHelper.QIAppmode))).
ToDictionary(x => x.Key, x => x.Value);
                }
                // Set only after the filter succeeds; if it throws, the flag stays false and the
                // VALMEDEX table is skipped, so a broken configuration leaves the section out of the
                // report.
                isValmedexApplicable = keyValuePairs.Any();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return (isValmedexApplicable, keyValuePairs);
        }
    }
}
