using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms.VisualStyles;
using AppFrameWork;

namespace QiDataResultsModel
{
    /// <summary>
    /// The HTML report writer: collects a title, tables and images, and writes them as one page
    /// with the report style sheet and the table filter script of HtmlStyle.
    /// </summary>
    public class ReportHtml
    {
        /// <summary>
        /// Title of the packet table; the table with id "multiSearch" gets the filter box.
        /// </summary>
        public static string PktListTableName = "Packet List ";

        private readonly HtmlStyle m_Style = new HtmlStyle();
        private readonly StringBuilder m_Body = new StringBuilder();
        private string m_Title = "";

        /// <summary>
        /// The report heading, with the logo from the temp folder embedded as base64 when it exists.
        /// </summary>
        public void AddTitleWithBrivatraLogo(string title)
        {
            m_Title = title;
            string logoPath = FWAppObj.FWHost.TempFilePath + "BRIVATRA_Logo.png";
            m_Body.AppendLine("<table width=100% border=0><tr>");
            if (File.Exists(logoPath))
                m_Body.AppendLine("<td width=200><img src=\"data:image/png;base64," + Convert.ToBase64String(File.ReadAllBytes(logoPath)) + "\" height=60></td>");
            m_Body.AppendLine("<td><h3>" + title + "</h3></td></tr></table>");
        }

        /// <summary>
        /// Writes the table under its header. A row's LinkIndex column links to its LinkDataValue
        /// anchor and its TargetIndex column is the anchor LinkTargetDataValue.
        /// </summary>
        public void AddTable(HtmlTable table)
        {
            m_Body.AppendLine("<h2>" + table.TableHeader + "</h2>");
            if (table.Id == "multiSearch")
                m_Body.AppendLine("<div class=\"multi-search-filter\"><input type=\"text\" onkeyup=\"multiSearch(this)\" placeholder=\"Filter\"></div>");
            m_Body.Append("<table");
            if (!string.IsNullOrEmpty(table.Id))
                m_Body.Append(" id=\"" + table.Id + "\"");
            if (table.Width > 0)
                m_Body.Append(" width=" + table.Width + "%");
            m_Body.AppendLine(" border=" + table.Border + " cellspacing=" + table.Cellspacing + " cellpadding=" + table.Cellpadding + ">");
            foreach (HtmlRow row in table.TableData)
            {
                m_Body.Append(row.IsHeader ? "<tr class=\"header\">" : "<tr>");
                string cellTag = row.IsHeader ? "th" : "td";
                for (int i = 0; i < row.HtmlColumn.Count; i++)
                {
                    HtmlColumn col = row.HtmlColumn[i];
                    string data = col.ColumnData ?? "";
                    // A title cell may end in an anchor left open ("name=... href=#"): close it.
                    if (data.EndsWith("href=#"))
                        data += "></a>";
                    if (col.IsColumnColor)
                        data = "<font color=\"" + ResultColour(data) + "\"><b>" + data + "</b></font>";
                    if (row.IsTitlePacket && !row.IsHeader)
                        data = "<b>" + data + "</b>";
                    if (i == row.LinkIndex && row.LinkDataValue != "null")
                        data = "<a href=#" + row.LinkDataValue + ">" + data + "</a>";
                    if (i == row.TargetIndex && row.LinkTargetDataValue != "null")
                        data = "<a name=" + row.LinkTargetDataValue + ">" + data + "</a>";

                    m_Body.Append("<" + cellTag + " width=" + col.ColumnWidth + " align=" + Align(col.HAlign));
                    if (row.ColSpan > 0)
                        m_Body.Append(" colspan=" + row.ColSpan);
                    m_Body.Append(">" + data + "</" + cellTag + ">");
                }
                m_Body.AppendLine("</tr>");
            }
            m_Body.AppendLine("</table><br>");
        }

        /// <summary>
        /// Adds an image under its title, embedded as base64 so the report stays one file.
        /// </summary>
        public void AddImage(string title, string imagePath)
        {
            m_Body.AppendLine("<h2>" + title + "</h2>");
            if (File.Exists(imagePath))
                m_Body.AppendLine("<img src=\"data:image/" + Path.GetExtension(imagePath).TrimStart('.').ToLower() + ";base64," + Convert.ToBase64String(File.ReadAllBytes(imagePath)) + "\"><br>");
            else
                m_Body.AppendLine("<p>" + imagePath + "</p>");
        }

        /// <summary>
        /// The whole page as text.
        /// </summary>
        public string GetHtmlAsString()
        {
            StringBuilder page = new StringBuilder();
            page.AppendLine("<!DOCTYPE html>");
            page.AppendLine("<html><head><meta charset=\"utf-8\">");
            page.AppendLine("<title>" + m_Title + "</title>");
            page.AppendLine("<style>" + m_Style.styleHTML + "</style>");
            page.AppendLine(m_Style.script);
            page.AppendLine("</head><body>");
            page.Append(m_Body);
            page.AppendLine("</body></html>");
            return page.ToString();
        }

        /// <summary>
        /// Writes the page to the file, replacing it.
        /// </summary>
        public void CreateHtmlDoc(string filePath)
        {
            File.WriteAllText(filePath, GetHtmlAsString(), Encoding.UTF8);
        }

        private static string Align(HorizontalAlign align)
        {
            return align == HorizontalAlign.Center ? "center" : align == HorizontalAlign.Right ? "right" : "left";
        }

        private static string ResultColour(string result)
        {
            string text = result.ToUpper();
            if (text.Contains("PASS")) return "#28A745";
            if (text.Contains("FAIL")) return "#DC3545";
            if (text.Contains("INCONCLUSIVE")) return "#F16A0F";
            if (text.Contains("NOTRUN") || text.Contains("NOT_RUN") || text.Contains("NOT RUN")) return "#FFC107";
            return "#000000";
        }
    }
}
