/*
 * Builds pieces of a test report: it appends optimum-coil rows to an HTML table, writes an HTML
 * table out as a packet CSV, and writes an error-status CSV that shows each message's error bytes
 * as hex plus text from three byte-lookup methods. A recursive walk turns a nested test-result
 * tree into a flat list of HTML line details, and packet references in descriptions become links.
 * Smaller helpers pad text with &nbsp, wrap a result in a coloured HTML label, and base64-encode
 * an image file. The CSV writers, the coil-row builder and the image encoder catch exceptions and
 * log them instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppFrameWork;

using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms.DataVisualization.Charting;
using System.Reflection;
using System.Drawing.Text;
using Newtonsoft.Json;
using System.IO;
using MigraDocCore.DocumentObjectModel;
using Section = MigraDocCore.DocumentObjectModel.Section;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using Image = System.Drawing.Image;
using Color = System.Drawing.Color;

namespace QiDataResultsModel
{

    public partial class BRIVATRA_Report_Module 
    {
        /// <summary>
        /// Adds two label/value rows, with labels in column iTab123Col1 and values in iTab123Col2;
        /// because listHtmlColumn and objHtmlColumn are passed by ref, the caller is left holding
        /// the second row's list and its last column.
        /// </summary>
        private void AddOptimalCoidAddToHtmlReport(HtmlTable objHtmlTable, ref List<HtmlColumn> listHtmlColumn, int iTab123Col1, int iTab123Col2, ref HtmlColumn objHtmlColumn)
        {
            try
            {
                // A new list is made for each row so the second row's columns are not appended to
                // the list already handed to the first AddTableRow call.
                listHtmlColumn = new List<HtmlColumn>(); // Reset main Col. List
                objHtmlColumn = new HtmlColumn("Is Optimum coil Position Enabled", iTab123Col1);
                listHtmlColumn.Add(objHtmlColumn);
                objHtmlColumn = new HtmlColumn(IsOptimumEnabled.ToString(), iTab123Col2);
                listHtmlColumn.Add(objHtmlColumn);

                // Adding Table Row to html Table...
                objHtmlTable.AddTableRow(listHtmlColumn);

                listHtmlColumn = new List<HtmlColumn>(); // Reset main Col. List
                objHtmlColumn = new HtmlColumn("Optimum Position Data", iTab123Col1);
                listHtmlColumn.Add(objHtmlColumn);

                // A null or empty OptimumCoilData still produces an empty cell, so the row always
                // has two columns.
                objHtmlColumn = (!String.IsNullOrEmpty(OptimumCoilData)) ?
                    new HtmlColumn(OptimumCoilData, iTab123Col2) :
                    new HtmlColumn("", iTab123Col2);

                listHtmlColumn.Add(objHtmlColumn);
                // Adding Table Row to html Table...
                objHtmlTable.AddTableRow(listHtmlColumn);
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so if the failure comes after the first row was
                // added, the table keeps that partial output.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Writes &lt;testShortName&gt;_packetinfo.csv; every header and every cell is followed by
        /// a comma, so headers "A","B" become the line "A,B," and each data line likewise ends with
        /// a trailing comma.
        /// </summary>
        public void GeneratePacketCSV(string folderPath, string testShortName, HtmlTable objHtmlTable)
        {
            try
            {
                string filePath = System.IO.Path.Combine(folderPath, testShortName + "_packetinfo.csv");
                // CreateDirectory does nothing if the folder already exists, so it is safe to call
                // before every write.
                System.IO.Directory.CreateDirectory(folderPath);
                if (File.Exists(filePath))
                    File.Delete(filePath);

                // UTF8Encoding(false) writes no byte order mark at the start of the file.
                using (StreamWriter writetext = new StreamWriter(filePath, false, new UTF8Encoding(false)))
                {
                    string strHeaderData = "";
                    foreach (var header in objHtmlTable.TableHeader)
                    {
                        strHeaderData += header + ",";
                    }
                    writetext.WriteLine(strHeaderData);

                    foreach (var dataRow in objHtmlTable.TableData)
                    {
                        string strRowData = "";
                        foreach (var dataColumn in dataRow.HtmlColumn)
                        {
                            strRowData += dataColumn.ColumnData + ",";
                        }
                        writetext.WriteLine(strRowData);
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, String.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }
        }

        /// <summary>
        /// The path is joined with a backslash, so the default empty fileName yields a file named
        /// just "_ErrorStatus.csv"; any existing file is deleted first, so append mode still starts
        /// empty.
        /// </summary>
        public void GenerateErrorStatusCsv(string folderPath, List<iMsg> allQImsgs, string fileName = "")
        {
            try
            {
                string filePath = folderPath + "\\" + fileName + "_ErrorStatus.csv";
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
                // Create a writer and open the file:
                using (System.IO.StreamWriter file = new System.IO.StreamWriter(filePath, true))
                {
                    // Nine header columns; each row fills index, start, stop and category, then
                    // four error-byte columns, then msgType under "Msg Desc".
                    file.WriteLine("Index, Start Time, Stop Time, Msg Category, ES:FSK_Tx_End_Status[BL28],  ES:Preamble_Count[BL29], ES:FSK_Tx_res_sts[BL30], ES:ASK_Rx_Error[BL31], Msg Desc");
                    // Add some text to the file:
                    for (int i = 0; i < allQImsgs.Count; i++)
                    {
                        var qimsg = allQImsgs[i];
                        String errDescStr = "";
                        // Decoding needs indices 0..3, and the bytes map in reverse order: byte 3
                        // goes to FSK_Tx_End_Status, byte 2 to Preamble_Count (hex only), byte 1
                        // to FSK_Tx_res_sts and byte 0 to ASK_Rx_Error. For example, byte 3 = 0x01
                        // gives "0x01-Transmission terminated", and 0x5 formats as "5" before
                        // PadLeft makes it "05".
                        if (qimsg.errordatabytes.Count > 3)
                        {
                            errDescStr += "0x" + qimsg.errordatabytes[3].ToString("X").ToUpper().PadLeft(2, '0') + "-" + getFSKTxEndStatusDesc(qimsg.errordatabytes[3]) + ",";
                            errDescStr += "0x" + qimsg.errordatabytes[2].ToString("X").ToUpper().PadLeft(2, '0') + ",";
                            errDescStr += "0x" + qimsg.errordatabytes[1].ToString("X").ToUpper().PadLeft(2, '0') + "-" + getFSKTxResStsDesc(qimsg.errordatabytes[1]) + ",";
                            errDescStr += "0x" + qimsg.errordatabytes[0].ToString("X").ToUpper().PadLeft(2, '0') + "-" + getASKRxErrorDesc(qimsg.errordatabytes[0]);
                        }
                        else
                        {
                            // With fewer than four error bytes, four dashes keep the row at the
                            // header's column count.
                            errDescStr = "-,-,-,-";
                        }
                        // The ", " separators leave a leading space in the start-time and msgType
                        // cells.
                        file.WriteLine($"{i}, "
                            + $"{qimsg.dStartTime},{qimsg.dStopTime},{qimsg.msgCategory},"
                            + $"{errDescStr}, " + $"{qimsg.msgType}");
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, String.Format("{0}{1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }
        }

        /// <summary>
        /// Only 0x00 and 0x01 are named; any other byte returns an empty string, so its CSV cell
        /// reads like "0x05-".
        /// </summary>
        public string getFSKTxEndStatusDesc(Byte data)
        {
            string desc = "";
            switch (data)
            {
                case 0x00:
                    desc = "Successfully transmitted";
                    break;
                case 0x01:
                    desc = "Transmission terminated";
                    break;
                default:
                    break;
            }
            return desc;
        }
        /// <summary>
        /// Exact single-bit values only: a combined value such as 0x03, or any other byte, falls to
        /// "data".
        /// </summary>
        public string getFSKTxResStsDesc(Byte data)
        {
            string desc = "";
            switch (data)
            {
                case 0x01:
                    desc = "ACK";
                    break;
                case 0x02:
                    desc = "NACK";
                    break;
                case 0x04:
                    desc = "ND";
                    break;
                case 0x08:
                    desc = "ATTN";
                    break;
                default:
                    desc = "data";
                    break;

            }
            return desc;
        }
        /// <summary>
        /// Unmatched bytes, including combinations such as 0x03, return an empty string.
        /// </summary>
        public string getASKRxErrorDesc(Byte data)
        {
            string desc = "";
            switch (data)
            {
                case 0x01:
                    desc = "FPGA_Magnitude";
                    break;
                case 0x02:
                    desc = "FPGA_Phase";
                    break;
                case 0x04:
                    desc = "HW_Demod";
                    break;
                case 0x08:
                    desc = "ASK_Error";
                    break;

            }
            return desc;
        }
        /// <summary>
        /// Counts all leading and trailing whitespace and re-emits it as leading &amp;nbsp
        /// entities, then adds reqSpace more before the trimmed text; "  ab " (length 5, trimmed 2)
        /// with reqSpace 1 gives four &amp;nbsp followed by "ab".
        /// </summary>
        private string AddSpace(string strData, int reqSpace = 0)
        {
            string strLablFormat = strData;
            int nLablFormat = strLablFormat.Length;
            string strTrim = strData.Trim();
            int nTrim = strTrim.Length;
            int difference = nLablFormat - nTrim;
            string space = "";
            for (int i = 0; i < difference; i++)
                space = space + "&nbsp";
            for (int i = 0; i < reqSpace; i++)
                space = space + "&nbsp";
            space = space + strTrim;
            return space;
        }

        /// <summary>
        /// Depth-first, pre-order flattening: each node contributes a title line if it has a name
        /// and a description line if it has one, and then its children's lines follow in TestList
        /// order.
        /// </summary>
        List<HtmlLineDetail> GetPrimaryTestResultsHtml(QITestResult testResult, string TestID = "")
        {
            string _mString = "";
            var HtmlLines = new List<HtmlLineDetail>();

            if (testResult.TestName.ToString() != "")
                _mString = _mString + testResult.TestName.ToString() + ": ";

            if (_mString != "")
            {
                // The title line carries the node's own TestResult so the renderer can colour it.
                var objLineDetail = new HtmlLineDetail("null", 0, TestResult.NoStatus, "null", "null");
                objLineDetail.TestResultDetails = testResult.TestResult;
                objLineDetail.LineDetail = _mString;
                HtmlLines.Add(objLineDetail);
            }
            if (testResult.TestDesc != "")
            {
                var objLineDetail = TocheckLineIndex(testResult.TestDesc, testResult.ProtCaptureIndex);
                // Description lines are indented by the primary-test prefix and carry
                // TestResult.NONE, so they show no coloured result label.
                objLineDetail.NoOfSpaces = _mIPrimTestPrefix;
                objLineDetail.TestResultDetails = TestResult.NONE;
                HtmlLines.Add(objLineDetail);
            }
            foreach (var testQuantity in testResult.TestList)
            {
                // Recursion places every child's lines directly after its parent's, so nesting
                // survives only as order, not as structure.
                var HLines = GetPrimaryTestResultsHtml(testQuantity, TestID);
                foreach (var detail in HLines)
                {
                    HtmlLines.Add(detail);
                }
            }
            return HtmlLines;
        }
        /// <summary>
        /// If the text contains '#', only the part before the first '#' is kept, and a packet link
        /// is attached whose display text is 1-based and whose data is 0-based; pktIndex 4 gives
        /// "#5" and "Packet4".
        /// </summary>
        private static HtmlLineDetail TocheckLineIndex(string lineDetail, int pktIndex)
        {
            var objLineDetail = new HtmlLineDetail("null", 0, TestResult.NoStatus, "null", "null");
            string[] split = Regex.Split(lineDetail, "#");
            if (split.Length >= 2)
            {
                objLineDetail.LineDetail = split[0];
                objLineDetail.LinkDisplayString = "#" + (pktIndex + 1).ToString();
                objLineDetail.LinkDataValue = "Packet" + pktIndex.ToString();
            }
            else
            {
                // Without '#', multi-line text is converted to HTML: every line ends with <br>,
                // and each line after the first is indented by ten &nbsp, so "a\nb" becomes
                // "a<br>" plus the indent, "b<br>".
                if (lineDetail.Contains("\n"))
                {
                    string[] tmpStr = lineDetail.Split('\n');
                    lineDetail = "";
                    for (int i = 0; i < tmpStr.Length; i++)
                    {
                        if (i == 0)
                            lineDetail += tmpStr[i] + "<br>";
                        else
                            lineDetail += "&nbsp&nbsp&nbsp&nbsp&nbsp&nbsp&nbsp&nbsp&nbsp&nbsp" + tmpStr[i] + "<br>";
                    }
                }
                objLineDetail.LineDetail = lineDetail;
            }
            return objLineDetail;
        }

        /// <summary>
        /// PASS, FAIL, InformativeResults and NoStatus get their own colour and show their enum
        /// name; every other value is DarkSlateGray with no text.
        /// </summary>
        private string AddColorToResult(TestResult resultdetail)
        {
            Color colour;
            string strResult;
            if (resultdetail == TestResult.PASS)
            {
                colour = Color.Green;
                strResult = resultdetail.ToString();
            }
            else if (resultdetail == TestResult.FAIL)
            {
                colour = Color.Red;
                strResult = resultdetail.ToString();
            }
            else if (resultdetail == TestResult.InformativeResults)
            {
                colour = Color.DarkBlue;
                strResult = resultdetail.ToString();
            }
            else if (resultdetail == TestResult.NoStatus)
            {
                colour = Color.DarkGoldenrod;
                strResult = resultdetail.ToString();
            }
            else
            {
                colour = Color.DarkSlateGray;
                strResult = "";
            }

            // Color.Name supplies a known colour name, so PASS renders as a <d> element styled
            // "Color:Green" in bold 10pt containing "PASS  ".
            string htmlResult = " <d style=\"Color:" + colour.Name + ";FONT-SIZE: 10pt;FONT-WEIGHT: bold;\">" + strResult + "  </d>";
            return htmlResult;
        }

        // Used to convert Image to base64string, passing the image file path.
        private string ImageToBase64(string path)
        {
            try
            {
                // Image.FromFile keeps the file open until the image is disposed; the using block
                // releases it once the bytes are taken.
                using (Image image = Image.FromFile(path))
                {
                    using (MemoryStream m = new MemoryStream())
                    {
                        // Saving with RawFormat re-encodes the image in the format it was loaded
                        // from, so the base64 matches that format.
                        image.Save(m, image.RawFormat);
                        byte[] imageBytes = m.ToArray();

                        // Convert byte[] to Base64 String
                        _base64String = Convert.ToBase64String(imageBytes);
                        // The result is also stored in _base64String; a failed call leaves that
                        // field holding the previous successful value.
                        return _base64String;
                    }
                }
            }
            catch (Exception ex)
            {
                HostRef.WriteToDebugLogger (DebugModeType.Error, "BRIVATRA_Report_Module : ImageToBase64() - ", ex);
                // Failures are logged and return an empty string, so callers get no image data
                // instead of an exception.
                return "";
            }
        }
    }
}
