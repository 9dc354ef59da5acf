/*
 * Builds a PDF report with MigraDocCore and PdfSharpCore. A caller creates one instance,
 * optionally adjusts fonts and spacing through the setters, then appends content in call order to
 * the current section of an in-memory document: subtitles, parameter/value rows, line tables, data
 * tables, images, header and footer, and section breaks. Each Add method reads the formatting
 * fields when it runs, so a setter affects only content added after it. Nothing is laid out until
 * SaveReportToFile or GenerateReportAsBytes renders the whole document. Those two methods then
 * draw an optional result pie chart on the first page and, when the logo file exists, a logo on
 * each page directly onto the rendered PDF pages before saving.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.Rendering;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using System.Reflection;
using System.Linq;

namespace AppFrameWork
{
    /// <summary>
    /// Holds one document under construction plus the formatting state used for the next element
    /// added. Column widths throughout are fractions of A4_WIDTH, which the constructor shrinks
    /// below a full A4 width.
    /// </summary>
    public class ReportModule_PDF
    {

        /// <summary>
        /// The MigraDoc document model that every Add method fills; it is only turned into PDF
        /// pages when one of the two output methods renders it.
        /// </summary>
        private Document m_PdfDoc;
        /// <summary>
        /// The section that receives all new content. StartNewPage replaces it, so any element
        /// added afterwards, and any header or footer set afterwards, belongs to the new section.
        /// </summary>
        private Section m_DocSection;
        /// <summary>
        /// Font family name copied into each paragraph, table or header column as it is created;
        /// "Arial" until SetTextFont is called.
        /// </summary>
        private string m_TextFont;
        /// <summary>
        /// Passed as the paragraph or table LineSpacing of subtitles and text tables when they are
        /// created.
        /// </summary>
        private int m_lineSpacing;
        /// <summary>
        /// Font sizes in points for the four kinds of text; the constructors set 15, 13, 12 and 11,
        /// and the setters take effect only for content added later.
        /// </summary>
        private int m_FontSize_Title;
        private int m_FontSize_SubTitle;
        private int m_FontSize_TableHead;
        private int m_FontSize_Text;
        /// <summary>
        /// Exposes the current section so a caller can add MigraDoc objects directly; after
        /// StartNewPage it returns the new section, not the first one.
        /// </summary>
        public Section ReportSection { get { return m_DocSection; } }

        /// <summary>
        /// Sets the Font size of report Title.
        /// </summary>
        /// <param name="iSize">font size for title</param>

        public void SetTitleFontSize(int iSize)
        {
            m_FontSize_Title = iSize;
        }

        /// <summary>
        /// Sets the Font size of Report's report sub title's.
        /// </summary>
        /// <param name="iSize">Font size for sub title</param>

        public void SetSubTitleFontSize(int iSize)
        {
            m_FontSize_SubTitle = iSize;
        }
        /// <summary>
        /// Sets the Font size of report Table's Header.
        /// </summary>
        /// <param name="iSize">Font size for header</param>

        public void SetTableHeaderFontSize(int iSize)
        {
            m_FontSize_TableHead = iSize;
        }
        /// <summary>
        /// Sets the Font size of report's text
        /// </summary>
        /// <param name="iSize">Font size for text</param>

        public void SetTextFontSize(int iSize)
        {
            m_FontSize_Text = iSize;
        }

        /// <summary>
        /// Sets whether the SubTitle has to be underlined or note
        /// </summary>
        /// <param name="bUnderLine">true if under line, false if no under line</param>

        public void SetSubTitleUnderLine(bool bUnderLine)
        {
            m_bSubTitleUnderLine = bUnderLine;
        }

        /// <summary>
        /// Sets the text to bold or normal
        /// </summary>
        /// <param name="bBold">true if text is bold</param>

        public void SetBold(bool bBold)
        {
            m_bold = bBold;
        }
        /// <summary>
        /// linespacing for the documents
        /// </summary>
        /// <param name="iSize">linespacing value f or the documents</param>

        public void SetLinespacing(int iSize)
        {
            m_lineSpacing = iSize;
        }

        /// <summary>
        /// Sets the text font for all the contents
        /// </summary>
        /// <param name="font">Text Font like Arial, Calibri</param>
        public void SetTextFont(string font)
        {
            m_TextFont = font;
        }

        /// <summary>
        /// This variable contains the function to the class host that conatins the BASE class
        /// </summary>
        private Host m_Host = null;
        /// <summary>
        /// A4_WIDTH contains the return the width of A 4 paper in points(Value type is double)
        /// </summary>
        private double A4_WIDTH = XUnit.FromCentimeter(21).Point;
        /// <summary>
        /// A4_HEIGHT contains the return the height of A 4 paper in points(Value type is double)
        /// </summary>
        private double A4_HEIGHT = XUnit.FromCentimeter(29.7).Point;
        /// <summary>
        /// variable to tell whether contents have to be bolded or to be kept normal
        /// </summary>
        private bool m_bold = false;
        /// <summary>
        /// variable to keep the Subtitle to be underlined or not
        /// </summary>
        private bool m_bSubTitleUnderLine = false;
        /// <summary>
        /// Set to the renderer's page count each time the document is rendered for output.
        /// </summary>
        private int noOfPagesInPdf = 0;
        /// <summary>
        /// Line-length threshold in characters that Add_SingleLineTable checks each line against.
        /// </summary>
        private int maxCharInCell0 = 48;

        /// <summary>
        /// MigraDocCore loads image files through the ImageSharp reader, set once for all reports.
        /// </summary>
        static ReportModule_PDF()
        {
            // The static constructor runs once, before the first instance is used. It installs the
            // ImageSharp-based loader only if no image source is registered yet, so one already
            // set elsewhere is kept.
            if (ImageSource.ImageSourceImpl == null)
                ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
        }

        /// <summary>
        /// Constructor with parameters page orientaion.
        /// </summary>
        /// <param name="host">Host class logger and error handler </param>
        /// <param name="pageOrientation"> Orientation page orienatation</param>
        public ReportModule_PDF(Host host, MigraDocCore.DocumentObjectModel.Orientation pageOrientation = MigraDocCore.DocumentObjectModel.Orientation.Portrait)
        {
            // The host receives exception details from the catch blocks in the Add and output
            // methods.
            m_Host = host;
            m_PdfDoc = new Document();
            m_DocSection = m_PdfDoc.AddSection();
            m_TextFont = "Arial";
            m_lineSpacing = 1;

            // Default sizes in points for title, subtitle, table heading and body text.
            m_FontSize_Title = 15;
            m_FontSize_SubTitle = 13;
            m_FontSize_TableHead = 12;
            m_FontSize_Text = 11;

            // A4_WIDTH and A4_HEIGHT start as full A4 in points, about 595.28 by 841.89, and are
            // scaled here to the area the tables and images are sized against.
            if (pageOrientation == Orientation.Portrait)
            {
                // Portrait: about 595.28 × 0.8 = 476.2 points wide and 841.89 × 0.95 = 799.8
                // points high.
                A4_WIDTH *= 0.8;
                A4_HEIGHT *= 0.95;
            }
            else
            {
                // Only the landscape branch changes the page setup; portrait relies on the
                // MigraDoc default.
                m_PdfDoc.DefaultPageSetup.Orientation = pageOrientation;
                // Traced with the field values at this point: the width becomes 841.89 × 0.8 ≈
                // 673.5 points.
                A4_WIDTH = A4_HEIGHT * 0.8;
                // This line reads the width just assigned, so the height becomes 673.5 × 0.8 ≈
                // 538.8 points.
                A4_HEIGHT = A4_WIDTH * 0.8;
            }

        }

        /// <summary>
        /// Without a host, m_Host stays null, so the catch blocks that call
        /// m_Host.WriteToDebugLogger would themselves throw. GenerateReportAsBytes is the only
        /// method that uses a null-conditional call here, together with Add_ParameterValuePair.
        /// </summary>
        public ReportModule_PDF()
        {
            m_PdfDoc = new Document();
            m_DocSection = m_PdfDoc.AddSection();
            m_TextFont = "Arial";
            m_lineSpacing = 1;

            m_FontSize_Title = 15;
            m_FontSize_SubTitle = 13;
            m_FontSize_TableHead = 12;
            m_FontSize_Text = 11;
            // Same portrait scaling as the other constructor: about 476.2 by 799.8 points.
            A4_WIDTH *= 0.8;
            A4_HEIGHT *= 0.95;
        }

        /// <summary>
        /// Adds a sub title to the document
        /// </summary>
        /// <param name="subTitleText">  Sub Title Text</param>
        /// <returns>True if Success. False if Exception or Fail</returns>
        public bool Add_SubTitle(string subTitleText)
        {

            // Adds one left-aligned paragraph that uses the current font name, the subtitle size,
            // the bold flag and the underline flag. A call with only a string binds to this
            // overload, because C# prefers the candidate that needs no default argument.
            bool success = true;
            try
            {
                Paragraph paragraph = m_DocSection.AddParagraph();
                paragraph.AddText(subTitleText);
                // LineSpacing is taken from m_lineSpacing, which defaults to 1.
                paragraph.Format.LineSpacing = m_lineSpacing;
                paragraph.Format.Font.Name = m_TextFont;
                paragraph.Format.Font.Size = m_FontSize_SubTitle;
                paragraph.Format.Font.Bold = m_bold;
                // Underline is set explicitly in both branches, so the paragraph never falls back
                // to an inherited underline style.
                if (m_bSubTitleUnderLine)
                {
                    paragraph.Format.Font.Underline = MigraDocCore.DocumentObjectModel.Underline.Single;
                }
                else
                {
                    paragraph.Format.Font.Underline = MigraDocCore.DocumentObjectModel.Underline.None;
                }
                paragraph.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left;
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : Add_SubTitle() ", ex);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Adds a sub title to the document
        /// </summary>
        /// <param name="subTitleText"> Sub Title Text</param>
        /// <param name="format"> format object</param>
        /// <returns>True if Success. False if Exception or Fail</returns>

        public bool Add_SubTitle(string subTitleText, ParagraphFormat format = null)
        {

            bool success = true;
            try
            {
                // The paragraph is added to the section before its format is decided, so a failure
                // below still leaves the text in the document.
                Paragraph paragraph = m_DocSection.AddParagraph();
                paragraph.AddText(subTitleText);
                // The caller's format is cloned, so later changes the caller makes to that
                // ParagraphFormat object do not alter this paragraph. The font and size fields of
                // this class are not applied on this path.
                if (format != null)
                    paragraph.Format = format.Clone();
                else
                    paragraph.Format = null;

            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : Add_SubTitle() ", ex);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Adds a parameter and it's value as a table to the document
        /// </summary>
        /// <param name="parameter">Parameter name</param>
        /// <param name="value">Value for the parameter</param>
        /// <param name="colour">color of the value to be diplayed with</param>
        /// <returns></returns>
        public bool Add_ParameterValuePair(string parameter, string value, MigraDocCore.DocumentObjectModel.Color colour)
        {
            bool success = true;
            try
            {
                // A null parameter returns false before anything is added to the section. The
                // null-conditional call lets this method run on an instance built without a host.
                if (parameter == null)
                {
                    m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : " + MethodBase.GetCurrentMethod().Name + "() - CRITICAL ERROR: parameter is null");
                    return false;
                }

                // A null value is logged and turned into an empty string, so the row is still
                // written with an empty value cell.
                if (value == null)
                {
                    m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : " + MethodBase.GetCurrentMethod().Name + "() - CRITICAL ERROR: value is null, setting to empty string");
                    value = "";
                }

                // Each call creates its own one-row table, so consecutive pairs appear as separate
                // tables stacked in the section.
                Table table = m_DocSection.AddTable();

                table.Format.LineSpacing = m_lineSpacing;
                table.Format.Font.Name = m_TextFont;
                table.Format.Font.Size = m_FontSize_Text;
                // Five points of padding above and below give each pair row some vertical spacing;
                // Add_SingleLineTable uses zero padding instead.
                table.TopPadding = 5;
                table.BottomPadding = 5;

                // Borders are hidden, so the table only aligns its three cells and draws no grid.
                table.Borders.Color = MigraDocCore.DocumentObjectModel.Colors.Transparent;
                table.Borders.Visible = false;

                // Columns take 35 %, 3 % and 60 % of A4_WIDTH; in portrait that is about 166.7,
                // 14.3 and 285.7 points. The narrow middle column holds only the colon separator.
                table.AddColumn(A4_WIDTH * 0.35);
                table.AddColumn(A4_WIDTH * 0.03);
                table.AddColumn(A4_WIDTH * 0.6);

                Row row = table.AddRow();
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;

                // Only the parameter name follows the bold flag; the colon and the value cell use
                // the table font as it is.
                Paragraph para = row.Cells[0].AddParagraph(parameter);
                para.Format.Font.Bold = m_bold;

                para = row.Cells[1].AddParagraph(":");

                // The colour is set on the value cell's format, so it applies to the value
                // paragraph added to that cell.
                row.Cells[2].Format.Font.Color = colour;
                para = row.Cells[2].AddParagraph(value);
            }
            catch (Exception ex)
            {
                string currentMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : " + MethodBase.GetCurrentMethod().Name + "() ", ex);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Adds Parameter and Value table with separate iteam for whever resut is ok and other columns
        /// </summary>
        /// <param name="parameter">Parameter name</param>
        /// <param name="value">Value for the parameter</param>
        /// <param name="colour">Colour of the value cell</param>
        /// <returns></returns>
        public bool Add_ParameterValuePairNOk9(string parameter, string value, MigraDocCore.DocumentObjectModel.Color colour)
        {
            bool success = true;
            try
            {
                if (parameter == null)
                {
                    m_Host.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : " + MethodBase.GetCurrentMethod().Name + "() - CRITICAL ERROR: parameter is null");
                    return false;
                }

                if (value == null)
                {
                    m_Host.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : " + MethodBase.GetCurrentMethod().Name + "() - CRITICAL ERROR: value is null, setting to empty string");
                    value = "";
                }

                Table table = m_DocSection.AddTable();

                table.Format.LineSpacing = m_lineSpacing;
                table.Format.Font.Name = m_TextFont;
                table.Format.Font.Size = m_FontSize_Text;
                table.TopPadding = 5;
                table.BottomPadding = 5;

                table.Borders.Color = MigraDocCore.DocumentObjectModel.Colors.Transparent;
                table.Borders.Visible = false;

                // Two columns, 45 % and 55 % of A4_WIDTH, with no separator column; in portrait
                // about 214.3 and 261.9 points.
                table.AddColumn((A4_WIDTH * 0.45));
                table.AddColumn((A4_WIDTH * 0.55));

                Row row = table.AddRow();
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;

                Paragraph para = row.Cells[0].AddParagraph(parameter);
                para.Format.Font.Bold = m_bold;

                row.Cells[1].Format.Font.Color = colour;
                // An empty value, including one that was null and replaced above, is shown as a
                // dash so the cell is never blank.
                if (value == "")
                    value = "-";
                para = row.Cells[1].AddParagraph(value);
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : " + MethodBase.GetCurrentMethod().Name + "() ", ex);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Adds a single line table in a row
        /// </summary>
        /// <param name="value">Singleline string</param>
        /// <param name="colour">Colour of the row content</param>
        /// <returns></returns>
        public bool Add_SingleLineTable(string value, MigraDocCore.DocumentObjectModel.Color colour, string resultOfTest = "",
            int TextSize = 11, bool divline = false)
        {
            bool success = true;
            try
            {
                // A null text or result string is logged and replaced with an empty string before
                // the split below.
                if (value == null)
                {
                    m_Host.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : " + MethodBase.GetCurrentMethod().Name + "() - CRITICAL ERROR: value is null, setting to empty string");
                    value = "";
                }

                if (resultOfTest == null)
                {
                    m_Host.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : " + MethodBase.GetCurrentMethod().Name + "() - CRITICAL ERROR: resultOfTest is null, setting to empty string");
                    resultOfTest = "";
                }




                // One table per call. Every text line becomes one row, and the same result string
                // is repeated in the second column of each row.
                Table table = m_DocSection.AddTable();

                table.Format.LineSpacing = m_lineSpacing;
                table.Format.Font.Name = m_TextFont;
                // TextSize overrides m_FontSize_Text for this table only; its default of 11
                // matches the constructor's text size.
                table.Format.Font.Size = TextSize;
                // Zero padding keeps the rows of one multi-line text tight, like consecutive lines
                // of a paragraph.
                table.TopPadding = 0;
                table.BottomPadding = 0;

                table.Borders.Color = MigraDocCore.DocumentObjectModel.Colors.Transparent;
                table.Borders.Visible = false;

                // An 80 % text column and a 20 % result column of A4_WIDTH; in portrait about
                // 381.0 and 95.2 points.
                table.AddColumn((A4_WIDTH * 0.80));
                table.AddColumn((A4_WIDTH * 0.20));


                // Splits only on '\n'. With "\r\n" line endings each row keeps its trailing '\r'.
                var lstRows = value.Split('\n');
                foreach (string rows in lstRows)
                {
                    // Empty lines are skipped, so "a\n\nb" produces two rows, not three.
                    if (rows != "")
                    {
                        Row row = table.AddRow();
                        string testText = "";
                        if (rows.Length > maxCharInCell0)
                        {

                            for (int i = 0; i < rows.Length; i++)
                            {
                                testText += rows[i].ToString();

                            }
                        }
                        else
                        {
                            testText = rows;
                        }

                        // Both cells take the same colour, so a coloured call colours the text and
                        // its result alike.
                        row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                        row.Cells[0].Format.Font.Color = colour;
                        Paragraph para = row.Cells[0].AddParagraph(testText);
                        para.Format.Font.Bold = m_bold;

                        row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                        row.Cells[1].Format.Font.Color = colour;
                        para = row.Cells[1].AddParagraph(resultOfTest);
                    }


                }

            }
            catch (Exception ex)
            {

                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "Reportmodule_PDF : Add_ParameterValuePair() ", ex);
                success = false;
            }
            return success;
        }

        /// <summary>
        ///  To add line in document
        /// </summary>
        /// <returns></returns>

        public bool AddDivLine()
        {
            bool success = false;
            // The separator is an empty paragraph whose bottom border is a one-point light gray
            // line.
            Paragraph para_line = m_DocSection.AddParagraph();
            para_line.Format.Borders.Bottom = new Border() { Width = Unit.FromPoint(1), Color = Colors.LightGray };
            // A one-point font keeps the paragraph's own line height close to zero, so the
            // separator adds almost no vertical space.
            para_line.Format.Font.Size = Unit.FromPoint(1);

            para_line.Format.Borders.Visible = false;

            return success;

        }

        /// <summary>
        /// To Add the Header information at the top of every page of of the document.
        /// Also adds the Footer information at the bottom of every page of the document.
        /// </summary>        
        /// <param name="headerInfo"></param>
        /// <returns></returns>

        public bool AddHeaderInfo(HeaderInfo headerInfo)
        {
            bool success = true;
            try
            {
                // Header and footer are attached to the Primary header and footer of the section
                // current at call time, so the call order relative to StartNewPage decides which
                // section receives them.
                HeaderFooter header = m_DocSection.Headers.Primary;
                CreateHeader(header.AddTable(), headerInfo);

                // FooterText is passed into the footer's versionNumber parameter, and Date is
                // printed after a "Date: " prefix.
                HeaderFooter footer = m_DocSection.Footers.Primary;
                CreateFooter(footer.AddTable(), headerInfo.FooterText, headerInfo.Date);
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "ReportModule: AddHeaderInfo() ", ex);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// To Add white space to the document
        /// </summary>

        public void AddEmptyLine()
        {
            Paragraph paragraph = m_DocSection.AddParagraph();
        }

        /// <summary>
        ///  Adding images to the document. Based on Resultid by q outside ImageManager
        /// </summary>
        /// <param name="objImage">Report Image</param>
        /// <returns> created with the image path</returns>
        public bool AddSavedImages(ReportImage objImage)
        {
            bool success = true;
            try
            {
                // An empty paragraph before the table separates the image block from the previous
                // content.
                m_DocSection.AddParagraph();

                Table table = m_DocSection.AddTable();
                table.Format.Alignment = ParagraphAlignment.Left;
                table.BottomPadding = 5;
                // A single full-width column whose one cell holds, top to bottom: the title, the
                // image or placeholder, and the description.
                Column column = table.AddColumn(A4_WIDTH);
                Row row = table.AddRow();
                row.BottomPadding = 5;

                row.Cells[0].Format.Font.Name = m_TextFont;
                row.Cells[0].Format.Font.Size = m_FontSize_SubTitle;
                row.Cells[0].Format.Font.Color = MigraDocCore.DocumentObjectModel.Colors.Black;
                row.Cells[0].Format.Font.Bold = true;

                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                // A null title or description is written as an empty string, so the paragraph
                // count stays the same either way.
                row.Cells[0].AddParagraph(objImage.ImageTitle ?? String.Empty);
                row.Cells[0].AddParagraph("");

                double colWidth = A4_WIDTH;

                // The path is checked before loading; a missing file or a null path takes the
                // placeholder branch instead of throwing.
                if (File.Exists(objImage.ImagePath))
                {
                    MigraDocCore.DocumentObjectModel.Shapes.Image image = row.Cells[0].AddImage(ImageSource.FromFile(objImage.ImagePath)); //create image                    
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].Format.Alignment = ParagraphAlignment.Left;

                    // With AutoSize true the image is only scaled to the column width, and
                    // MigraDoc derives the height.
                    image.Width = colWidth;
                    // With AutoSize false the caller's pixel numbers are used as point sizes,
                    // after clamping to the page area.
                    if (objImage.AutoSize == false)
                    {

                        // The clamped values are written back into the caller's ReportImage
                        // object. Example in portrait: ImgWidth 600 > 476.2 becomes 476.
                        if (objImage.ImgWidth > A4_WIDTH)
                        {
                            objImage.ImgWidth = (int)A4_WIDTH;
                        }

                        // A height above A4_HEIGHT is cut to 150 points below it. Example in
                        // portrait: 900 > 799.8 becomes (int)(799.8 − 150) = 649.
                        if (objImage.ImgHeight > A4_HEIGHT)
                        {
                            objImage.ImgHeight = (int)(A4_HEIGHT - 150);
                        }
                        image.Width = objImage.ImgWidth;
                        image.Height = objImage.ImgHeight;
                    }

                }
                else
                {
                    row.Cells[0].AddParagraph("");
                    // These settings go to the cell's format, not to one paragraph, so they apply
                    // to every paragraph in the cell that does not set its own font, including the
                    // title already added.
                    row.Cells[0].Format.Font.Name = "Arial";
                    row.Cells[0].Format.Font.Size = 10;
                    row.Cells[0].Format.Font.Color = MigraDocCore.DocumentObjectModel.Colors.Gray;
                    row.Cells[0].Format.Font.Bold = true;

                    row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                    row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
                    row.Cells[0].AddParagraph(" ------  No Image  ------");
                    row.Cells[0].AddParagraph("");
                }

                //write image description
                row.Cells[0].AddParagraph("");
                // The description always goes at the bottom of the cell, whether or not the image
                // was found.
                row.Cells[0].AddParagraph(objImage.ImageDescription ?? String.Empty);
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "ReportModule: AddReportedImages() ", ex);
                success = false;
            }
            return success;

        }

        /// <summary>
        /// Start a new page   or To add a new page to the document in which content will be added hereafter.
        /// used when the page is full, this method will create a new page to add to the document
        /// </summary>
        public void StartNewPage()
        {
            try
            {
                // MigraDoc begins each section on a new page by default. Later content goes to the
                // new section through m_DocSection, while the old section keeps its header and
                // footer.
                m_DocSection = m_PdfDoc.AddSection();
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "ReportModule_PDF : StartNewPage() ", ex);
            }
        }

        /// <summary>
        /// Create Header for the document.
        /// </summary>
        /// <param name="objTable">Table object for the header</param>
        /// <param name="headerInfo">Header Info</param>
        private void CreateHeader(Table objTable, HeaderInfo headerInfo)
        {
            objTable.Borders.Color = Colors.Transparent;

            // Three header columns: 20 %, 60 % and 20 % of A4_WIDTH. In portrait that is about
            // 95.2, 285.7 and 95.2 points, so the three add up to A4_WIDTH.
            double colWidth = A4_WIDTH * 20 / 100;

            Column column = objTable.AddColumn(colWidth);
            column.Format.Alignment = ParagraphAlignment.Left;

            // The middle width is the remainder after the two side columns, which keeps the total
            // equal to A4_WIDTH for any page width.
            column = objTable.AddColumn(A4_WIDTH - (colWidth * 2));
            column.Format.Alignment = ParagraphAlignment.Center;
            column.Format.Font.Name = m_TextFont;
            column = objTable.AddColumn(colWidth);
            column.Format.Alignment = ParagraphAlignment.Right;

            Row row = objTable.AddRow();
            ParagraphFormat format = new ParagraphFormat();


            // Each logo is optional; if its path does not exist, that cell stays empty apart from
            // the spacer paragraph added at the end.
            if (File.Exists(headerInfo.ImagePathLeft))
            {
                MigraDocCore.DocumentObjectModel.Shapes.Image image = row.Cells[0].AddImage(ImageSource.FromFile(headerInfo.ImagePathLeft)); //create image
                row.Cells[0].VerticalAlignment = VerticalAlignment.Top;
                row.Cells[0].Format.Alignment = ParagraphAlignment.Left;
                // The left logo is fixed at 30 points high and is narrower than its column; in
                // portrait 95.2 − 39.75 ≈ 55.5 points wide.
                image.Width = (colWidth - 39.75);
                image.Height = 30;
            }

            Paragraph paragraph = row.Cells[1].AddParagraph();
            // The title uses the body text size and is gray; an empty trailing paragraph follows
            // it in the middle cell.
            paragraph.AddFormattedText(headerInfo.Title, new Font(m_TextFont, m_FontSize_Text));
            paragraph.Format.Font.Color = MigraDocCore.DocumentObjectModel.Colors.Gray;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[1].AddParagraph();

            // The right logo gets only a width, about 90.2 points in portrait, so MigraDoc derives
            // its height from the image.
            if (File.Exists(headerInfo.ImagePathRight))
            {
                MigraDocCore.DocumentObjectModel.Shapes.Image image = row.Cells[2].AddImage(ImageSource.FromFile(headerInfo.ImagePathRight)); //create image
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
                row.Cells[2].VerticalAlignment = VerticalAlignment.Center;
                image.Width = (colWidth - 5);
            }

            // Each of the three cells gets a one-point gray bottom border, which together draw a
            // single rule under the whole header row.
            for (int i = 0; i < 3; i++)
            {

                row.Cells[i].Borders.Bottom.Visible = true;
                row.Cells[i].Borders.Bottom.Color = Colors.Gray;
                Unit unitLineWidth = (Unit)1;
                row.Cells[i].Borders.Bottom.Width = unitLineWidth;



                // A 3-point empty paragraph after each cell's content leaves a small gap between
                // the content and the rule.
                Paragraph para = row.Cells[i].AddParagraph();
                para.Format.Font = new Font(m_TextFont, 3);


            }
        }

        /// <summary>
        /// Create Footer for the document.
        /// </summary>
        /// <param name="objTable">Table object for the footer</param>
        /// <param name="versionNumber">Version string</param>
        /// <param name="date">Date</param>
        private void CreateFooter(Table objTable, string versionNumber, string date)
        {
            // Footer columns take 90 % and 10 % of A4_WIDTH: the footer text and date on the left,
            // the page number on the right.
            Column column = objTable.AddColumn(A4_WIDTH * 0.9);
            column.Borders.Color = Colors.Transparent;
            column.Format.Shading.Color = Colors.Transparent;
            column.Format.Font.Name = "Arial";
            column.Format.Font.Size = 8;
            column.Format.Font.Color = Colors.Gray;

            column = objTable.AddColumn(A4_WIDTH * 0.1);
            column.Borders.Color = Colors.Transparent;
            column.Format.Shading.Color = Colors.Transparent;
            column.Format.Font.Name = "Arial";
            column.Format.Font.Size = 8;
            column.Format.Font.Color = Colors.Gray;

            Row row = objTable.AddRow();
            // A tiny 3-point paragraph sits above the text as a spacer under the top border line.
            Paragraph para = row.Cells[0].AddParagraph();
            para.Format.Font = new Font(m_TextFont, 3);

            // The footer text and date are centered in the wide cell, one paragraph each; the
            // repeated size and alignment settings apply to the whole cell.
            row.Cells[0].AddParagraph(versionNumber);
            row.Cells[0].Format.Font.Size = 8;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[0].AddParagraph("Date: " + date);
            row.Cells[0].Format.Font.Size = 8;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
            row.Cells[0].Borders.Top.Visible = true;
            row.Cells[0].Borders.Top.Color = Colors.Gray;


            // The page number is a field that the renderer fills in for each page, so every page
            // shows its own number after "Page:".
            Paragraph paragraph = row.Cells[1].AddParagraph("Page:    ");
            // The page field is appended to the same paragraph, so it prints on the same line as
            // the label.
            paragraph.AddPageField();
            row.Cells[1].Format.Font.Size = 8;
            row.Cells[1].Format.Alignment = ParagraphAlignment.Right;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[1].Borders.Top.Visible = true;
            row.Cells[1].Borders.Top.Color = Colors.Gray;


        }

        /// <summary>
        /// To add Report table data to the pdf document
        /// </summary>
        /// <param name="reportTable">Data to be printed in the form of table</param>        
        /// <param name="isColorColumnAdded">True if last column is colour else false</param>
        /// <returns></returns>

        public bool AddReportTable(ReportTable reportTable, bool isColorColumnAdded = false, tableInfo tableInfo = null)
        {
            try
            {
                // ReportTable supplies an optional heading, the header cells, the rows and the
                // column widths as whole percentages of A4_WIDTH.
                string heading = reportTable.TableHeader;
                List<string> header = reportTable.HeaderRow;
                List<List<string>> data = reportTable.TableData;
                List<int> sizes = reportTable.Size;

                // An empty paragraph always precedes the table. The heading and the table itself
                // are added before the checks below, so both stay in the section even when the
                // method returns false.
                m_DocSection.AddParagraph();
                // The heading, when required, is bold, underlined and left-aligned at the table
                // heading size, with one empty paragraph below it.
                if (reportTable.TableHeadingRequired)
                {
                    Paragraph Tableheading = m_DocSection.AddParagraph(heading);
                    Tableheading.Format.Font.Name = m_TextFont;
                    Tableheading.Format.Font.Size = m_FontSize_TableHead;
                    Tableheading.Format.Font.Bold = true;
                    Tableheading.Format.Font.Underline = Underline.Single;
                    Tableheading.Format.Alignment = ParagraphAlignment.Left;

                    m_DocSection.AddParagraph();
                }


                Table table = m_DocSection.AddTable();

                table.Borders.Visible = true;
                table.Format.Font.Name = m_TextFont;
                table.Format.Font.Size = m_FontSize_Text;

                // A table needs at least one header cell; without one the method returns false and
                // the table added above has no columns.
                if (header.Count == 0)
                    return false;
                double totalLength = 0;
                // Sums only the widths actually given, not the default widths of columns beyond
                // the sizes list.
                for (int i = 0; i < sizes.Count; i++)
                {
                    totalLength += sizes[i];
                }
                // centering the table if the given sizes are less than 100%
                bool centering = false;
                double extraBlankSpace = 0;
                // Widths summing to less than 100 get a borderless spacer column on the left that
                // holds half the unused space. Example: sizes 30 and 30 sum to 60, so the spacer
                // is 20 % of A4_WIDTH, about 95.2 points in portrait, followed by two 142.9-point
                // columns. A sum of exactly 100 gets no spacer here.
                if (totalLength < 100)
                {
                    centering = true;
                    extraBlankSpace = (100 - totalLength) / 2;
                    // The spacer column's borders and shading are turned off, so only the data
                    // columns show a grid.
                    Column columnB = table.AddColumn(extraBlankSpace * A4_WIDTH / 100);

                    columnB.Borders.Top.Visible = false;
                    columnB.Borders.Bottom.Visible = false;
                    columnB.Borders.Left.Visible = false;
                    columnB.Shading.Visible = false;
                }


                for (int i = 0; i < header.Count; i++)
                {
                    // This default is an equal share in percent, like the entries in sizes.
                    // Each entry in sizes is a percent of A4_WIDTH.
                    double size = 100.0 / header.Count;
                    if (i < sizes.Count)
                    {
                        size = sizes[i];
                    }
                    // Percent is converted to points. Example in portrait: 25 → 25 × 476.2 / 100 ≈
                    // 119.1 points.
                    Column column = table.AddColumn(size * A4_WIDTH / 100);
                }

                Row row = table.AddRow();
                // HeadingFormat makes MigraDoc repeat this row at the top of each page when the
                // table breaks across pages.
                row.HeadingFormat = true;
                row.Shading.Color = MigraDocCore.DocumentObjectModel.Colors.Lavender;
                row.Shading.Visible = true;
                row.Format.Font.Bold = true;
                int rowSet = 0;
                // With a spacer column, cell 0 of each row belongs to the spacer, so header and
                // data cells start at index 1 and its shading is turned off.
                if (centering)
                {
                    row.Cells[rowSet].Shading.Visible = false;
                    rowSet++;
                }
                for (int i = 0; i < header.Count; i++, rowSet++)
                {
                    row.Cells[rowSet].AddParagraph(header[i]);
                }

                // One table row per data list. A row with more values than the table has columns
                // makes the Cells index throw, and the method then returns false from the catch
                // block.
                for (int i = 0; i < data.Count; i++)
                {
                    row = table.AddRow();
                    rowSet = 0;
                    if (centering)
                        rowSet++;
                    List<string> temp = data[i];
                    int count = temp.Count;
                    MigraDocCore.DocumentObjectModel.Color col = Colors.Black;

                    // With the colour flag, a row of three or more values uses its last value as a
                    // flag and does not print it. Example: "A", "B", "1" prints A and B in red;
                    // any other last value prints black. Rows of two or fewer values print every
                    // value in black.
                    if (isColorColumnAdded)
                    {
                        if (temp.Count > 2)
                        {
                            count = temp.Count - 1;
                            if (temp[count] == "1")
                            {
                                col = Colors.Red;
                            }
                        }
                    }

                    for (int j = 0; j < count; j++, rowSet++)
                    {
                        // Null values are replaced with "Invalid" inside the caller's list, so the
                        // caller's data is changed as well.
                        if (temp[j] == null)
                        {
                            temp[j] = "Invalid";
                        }


                        row.Cells[rowSet].AddParagraph(temp[j]);

                        //To add line in between rows
                        if (tableInfo != null)

                            if (!(i == (data.Count - 1)))
                            {
                                // When tableInfo is given, every row except the last gets its
                                // bottom border visibility from tableInfo, which controls the line
                                // between rows.
                                row.Cells[rowSet].Borders.Bottom.Visible = tableInfo.row.Borders.Visible;
                            }

                        // The colour is set on the row's font, so the whole row takes the colour
                        // chosen from the flag.
                        row.Format.Font.Color = col;

                    }
                }
                // Returns true once every row is added. Layout problems such as widths wider than
                // the page only show up later, when the document is rendered.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a null ReportTable or list, is logged and reported as
                // false.
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "ReportModule : CreateReportTable() ", ex);
                return false;
            }
        }

        /// <summary>
        /// To save report to location
        /// </summary>
        /// <param name="fileName">File name or absolute file path</param>
        /// <returns>True if generated else false</returns>
        public bool SaveReportToFile(string fileName, pdfInfoClass pdfInfoClass)
        {
            try
            {
                // The true argument asks the renderer for Unicode text encoding. Rendering lays
                // out the whole document model at this point, so every Add call must come before
                // this method.
                MigraDocCore.Rendering.PdfDocumentRenderer documentRenderer = new MigraDocCore.Rendering.PdfDocumentRenderer(true);
                documentRenderer.Document = m_PdfDoc;
                // The pie chart and watermark are drawn after rendering, because they write onto
                // the finished PdfPages rather than into the document model.
                documentRenderer.RenderDocument();
                // The page count of this rendering is stored in noOfPagesInPdf.
                noOfPagesInPdf = documentRenderer.PageCount;
                if (documentRenderer.PdfDocument != null)
                {
                    // pie-chart
                    if(pdfInfoClass.isPieResultReq)
                        AddTestResultsPieDiagram(documentRenderer,pdfInfoClass);

                    // The logo is drawn after the pie chart, so on the first page it lies on top
                    // of the chart where the two overlap.
                    AddBRIVATRAWatermark(documentRenderer);
                    // One-column page layout and a 10-point left trim margin are set on the
                    // rendered PdfDocument just before saving.
                    documentRenderer.PdfDocument.PageLayout = PdfPageLayout.OneColumn;
                    documentRenderer.PdfDocument.Settings.TrimMargins.Left = 10;

                    // The renderer's PdfDocument is written to the given path; the logo and chart
                    // become part of the saved file.
                    documentRenderer.PdfDocument.Save(fileName);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Failures in rendering, drawing or saving, including a null pdfInfoClass, are
                // logged and turn into false.
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "ReportModulePDF : SaveReportToFile(string fileName)", ex);
                return false;
            }
        }

        /// <summary>
        /// Generates the PDF report and returns it as a byte array
        /// </summary>
        /// <returns>Byte array containing the PDF or null if failed</returns>
        public byte[] GenerateReportAsBytes(pdfInfoClass pdfInfoClass)
        {
            try
            {
                // Same render-then-draw steps as SaveReportToFile, but the result goes to memory
                // instead of a file. Each call renders the document model afresh with a new
                // renderer.
                MigraDocCore.Rendering.PdfDocumentRenderer documentRenderer = new MigraDocCore.Rendering.PdfDocumentRenderer(true);
                documentRenderer.Document = m_PdfDoc;
                documentRenderer.RenderDocument();
                noOfPagesInPdf = documentRenderer.PageCount;
                if (documentRenderer.PdfDocument != null)
                {
                    // pie-chart
                    if (pdfInfoClass.isPieResultReq)
                        AddTestResultsPieDiagram(documentRenderer, pdfInfoClass);

                    AddBRIVATRAWatermark(documentRenderer);
                    documentRenderer.PdfDocument.PageLayout = PdfPageLayout.OneColumn;
                    documentRenderer.PdfDocument.Settings.TrimMargins.Left = 10;

                    // The stream only lives for this call; ToArray copies its contents out before
                    // the using block disposes it.
                    using (MemoryStream stream = new MemoryStream())
                    {
                        // The false argument keeps the stream open after saving, so ToArray can
                        // still read it.
                        documentRenderer.PdfDocument.Save(stream, false);
                        return stream.ToArray();
                    }
                }
                // Returns null when the renderer produced no PdfDocument.
                return null;
            }
            catch (Exception ex)
            {
                // Exceptions are logged through the null-conditional call and answered with null,
                // the same value as the no-document case.
                m_Host?.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name, ex);
                return null;
            }
        }

        /// <summary>
        /// To add watermark image in the document
        /// </summary>
        /// <param name="pdfDocument">Object of the current pdf instance</param>
        public void AddBRIVATRAWatermark(MigraDocCore.Rendering.PdfDocumentRenderer pdfDocument)
        {
            // Draws on each rendered page in turn; it needs the document to be rendered first, as
            // both output methods do.
            for(int i=0;i< pdfDocument.PdfDocument.PageCount;i++)
            {
                // Append mode draws on top of the page's existing content, so the logo overlays
                // the report text.
                XGraphics gfx = XGraphics.FromPdfPage(pdfDocument.PdfDocument.Pages[i],XGraphicsPdfPageOptions.Append);
                XBrush brush = new XSolidBrush(XColor.FromArgb(50, 255, 255, 255));
                gfx.DrawRectangle(brush, new XRect());


                // The logo is AppLogo.png in the folder of the executing assembly; the file is
                // checked on every page, and pages get no logo when it is absent.
                if (File.Exists(Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\AppLogo.png"))
                {
                    XImage image = XImage.FromFile(Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\AppLogo.png");
                    // Fixed position and size in points: 300 × 165 with its top-left corner at
                    // (150, 350). These coordinates do not depend on the page size or orientation.
                    gfx.DrawImage(image, 150, 350, 300, 165);
                }

                // Each XGraphics object is disposed before the next page is opened and before the
                // document is saved.
                gfx.Dispose();

                
            }
           
        }

        /// <summary>
        /// To add piechart in the document
        /// </summary>
        /// <param name="pdfDocument">Object of the current pdf instance</param>
        public void AddTestResultsPieDiagram(MigraDocCore.Rendering.PdfDocumentRenderer pdfDocument,pdfInfoClass pdfData)
        {
            // The four counts come from pdfInfoClass and are each drawn as a ring with a filled
            // sector, followed by a percentage label.
            int noOfTest = pdfData.totalTests; // Total no. of tests to be conducted 
            // A total of zero or less is treated as one test, so none of the divisions below
            // divides by zero.
            if (noOfTest <= 0) noOfTest = 1; // To avoid any zero devision exception change it to one
            // Integer degrees are computed as 360 × count / total, with values of zero or below
            // raised to 1. Example: 30 passes out of 40 give 270°. One pass out of 400 gives 0,
            // which becomes 1°, so a very small share still shows as a sliver.
            int PassPersentAngle = ((360 * (pdfData.passCount)) / noOfTest) <= 0 ? 1 :((360 * (pdfData.passCount)) / noOfTest); // create atleast some angle for a bit of reprentation
            int FailPersentAngle = ((360*pdfData.failCount)/ noOfTest) <= 0? 1: ((360 * pdfData.failCount) / noOfTest); // create atleast some angle for a bit of reprentation
            int IncoPersentAngle = ((360 * pdfData.inconclusiveCount) / noOfTest) <= 0 ? 1 : ((360 * pdfData.inconclusiveCount) / noOfTest); // create atleast some angle for a bit of reprentation
            int NotRunPersentAngle = ((360 * pdfData.notRunCount) / noOfTest) <= 0 ? 1 : ((360 * pdfData.notRunCount) / noOfTest); // create atleast some angle for a bit of reprentation
       
            
            // The charts are drawn on the first rendered page only, at a fixed distance above the bottom edge.
            // They need the document to be rendered first, and they overlay whatever content
            // already sits near the bottom of that page.
            XGraphics gfx = XGraphics.FromPdfPage(pdfDocument.PdfDocument.Pages[0]);
            
            XBrush passBrush = new XSolidBrush(XColor.FromArgb(255,25,135,84));
            XBrush failBrush = new XSolidBrush(XColor.FromArgb(255,220,53,69));
            XBrush incoBrush = new XSolidBrush(XColor.FromArgb(255,241,106,15));
            XBrush notRunBrush = new XSolidBrush(XColor.FromArgb(255, 255, 193, 7));
            XBrush textBrush = new XSolidBrush(XColor.FromArgb(255, 135, 206, 235));
            XBrush whiteBrush = new XSolidBrush(XColor.FromArgb(255, 255, 255, 255));
            XColor pass = XColor.FromArgb(255, 25, 135, 84);
            XColor fail = XColor.FromArgb(255, 220, 53, 69);
            XColor inco = XColor.FromArgb(255, 241, 106, 15);
            XColor notrun = XColor.FromArgb(255, 255, 193, 7);
            XColor namesColor = XColor.FromArgb(255, 135, 206, 235);
            XColor white = XColor.FromArgb(255, 255, 255, 255);


            // Example: for a portrait A4 page, 841.89 − 841.89 = 0, so y = 725. The circles then
            // span 725–775 points from the top, with the labels on a baseline at 720.
            int y = 725 - (int)(XUnit.FromCentimeter(29.7).Point - pdfDocument.PdfDocument.Pages[0].Height.Point);
            // The white inner disk starts 2 points lower and 2 points further in than the outer
            // circle, with a diameter of 46 instead of 50. This leaves a 2-point coloured ring.
            int yWhite = y + 2;
            int ytext = y - 5;

            // Passed

            gfx.DrawString("Pass - "+((pdfData.passCount / (double)noOfTest) * 100).ToString("00.00")+"%", new XFont("Arial", 10), passBrush, new XPoint(50, ytext));
            // Each result draws a 50-point coloured disk and then a white disk inside it, which
            // together form the empty ring shown for a zero count.
            gfx.DrawEllipse(new XPen(pass), passBrush, 50,y, 50, 50);
            gfx.DrawEllipse(new XPen(white), whiteBrush, 52,yWhite,46, 46);
            // The sector is drawn only for a non-zero count, so the 1° minimum never appears for a
            // count of zero. It starts at 270°, the twelve o'clock position in XGraphics' y-down
            // coordinates, and sweeps clockwise over the white disk.
            if (pdfData.passCount != 0)
                gfx.DrawPie(new XPen(pass), passBrush, 50, y, 50, 50, 270, PassPersentAngle);

            // Failed
            gfx.DrawString("Fail - " + ((pdfData.failCount / (double)noOfTest) * 100).ToString("00.00") + "%", new XFont("Arial", 10), failBrush, new XPoint(160, ytext));
            // The fail circle sits at x = 160, 110 points right of the pass circle, with its label
            // at the same x.
            gfx.DrawEllipse(new XPen(fail), failBrush, 160,y, 50, 50);
            gfx.DrawEllipse(new XPen(white), whiteBrush, 162, yWhite, 46, 46);
            if (pdfData.failCount != 0)
                gfx.DrawPie(new XPen(fail), failBrush, 160, y, 50, 50, 270, FailPersentAngle);


            //Inconclusive
            gfx.DrawString("Inconclusive - " + ((pdfData.inconclusiveCount / (double)noOfTest) * 100).ToString("00.00") + "%", new XFont("Arial", 10), incoBrush, new XPoint(260, ytext));
            // The inconclusive circle is at x = 270 while its longer label starts at x = 260.
            gfx.DrawEllipse(new XPen(inco), incoBrush, 270, y, 50, 50);
            gfx.DrawEllipse(new XPen(white), whiteBrush, 272, yWhite, 46, 46);
            if (pdfData.inconclusiveCount != 0)
                gfx.DrawPie(new XPen(inco), incoBrush, 270,y,50, 50, 270, IncoPersentAngle);


            //Not Run
            gfx.DrawString("NotRun - " + ((pdfData.notRunCount / (double)noOfTest) * 100).ToString("00.00") + "%", new XFont("Arial", 10), notRunBrush, new XPoint(380, ytext));
            gfx.DrawEllipse(new XPen(notrun), notRunBrush, 380,y, 50, 50);
            gfx.DrawEllipse(new XPen(white), whiteBrush, 382, yWhite, 46, 46);
            if (pdfData.notRunCount != 0)
                gfx.DrawPie(new XPen(notrun), notRunBrush,380, y, 50, 50, 270, NotRunPersentAngle);

            // Disposing the graphics object ends the drawing on the first page before the
            // watermark pass opens each page again.
            gfx.Dispose();
           
        }       

        /// <summary>
        /// Returns a clone of the document made at call time; content added afterwards through this
        /// object goes into m_PdfDoc, not into the returned copy.
        /// </summary>
        public MigraDocCore.DocumentObjectModel.Document GetCurrentDoc()
        {
            // The clone comes from MigraDoc's Clone on the whole document, so it includes every
            // section added so far.
            MigraDocCore.DocumentObjectModel.Document pdfDocCopy = m_PdfDoc.Clone();
            return pdfDocCopy;
        }
        /// <summary>
        /// Builds one combined table: each row of the first ReportTable is followed by a light-blue
        /// header row from the second table and then rows of values from one entry of the second
        /// table's data. Column widths come only from the first table's sizes.
        /// </summary>
        public bool AddMultipleReportTable(ReportTable reportTable1, ReportTable reportTable2)
        {
            try
            {
                string heading = reportTable1.TableHeader;
                List<string> header = reportTable1.HeaderRow;
                List<List<string>> data = reportTable1.TableData;
                List<int> sizes = reportTable1.Size;

                // Only the second table's header row and data are used; its heading and sizes are
                // not read.
                string heading2 = reportTable2.TableHeader;
                List<string> header2 = reportTable2.HeaderRow;
                List<List<string>> data2 = reportTable2.TableData;
                List<int> sizes2 = reportTable2.Size;

                m_DocSection.AddParagraph();
                if (reportTable1.TableHeadingRequired)
                {
                    Paragraph Tableheading = m_DocSection.AddParagraph(heading);
                    Tableheading.Format.Font.Name = m_TextFont;
                    Tableheading.Format.Font.Size = m_FontSize_TableHead;
                    Tableheading.Format.Font.Bold = true;
                    Tableheading.Format.Font.Underline = Underline.Single;
                    Tableheading.Format.Alignment = ParagraphAlignment.Left;

                    m_DocSection.AddParagraph();
                }


                Table table = m_DocSection.AddTable();

                table.Borders.Visible = true;
                table.Format.Font.Name = m_TextFont;
                table.Format.Font.Size = m_FontSize_Text;

                if (header.Count == 0)
                    return false;
                double totalLength = 0;
                for (int i = 0; i < sizes.Count; i++)
                {
                    totalLength += sizes[i];
                }
                // centering the table if the given sizes are less than 100%
                bool centering = false;
                double extraBlankSpace = 0;
                // Unlike AddReportTable, a sum of exactly 100 also takes this branch. In that case
                // a zero-width spacer column is added, and data cells still start at index 1.
                if (totalLength <= 100)
                {
                    centering = true;
                    extraBlankSpace = (100 - totalLength) / 2;
                    Column columnB = table.AddColumn(extraBlankSpace * A4_WIDTH / 100);

                    columnB.Borders.Top.Visible = false;
                    columnB.Borders.Bottom.Visible = false;
                    columnB.Borders.Left.Visible = false;
                    columnB.Shading.Visible = false;
                }


                for (int i = 0; i < header.Count; i++)
                {
                    double size = 100.0 / header.Count;
                    if (i < sizes.Count)
                    {
                        size = sizes[i];
                    }
                    Column column = table.AddColumn(size * A4_WIDTH / 100);
                }

                Row row = table.AddRow();
                row.HeadingFormat = true;
                row.Shading.Color = MigraDocCore.DocumentObjectModel.Colors.Lavender;
                row.Shading.Visible = true;
                row.Format.Font.Bold = true;
                // r indexes the first header row's cells and rowSet indexes data rows; both skip
                // index 0 when a spacer column exists.
                int r = 0;
                int rowSet = 0;
                if (centering)
                {
                    row.Cells[r].Shading.Visible = false;
                    r++;
                }
                for (int i = 0; i < header.Count; i++, r++)
                {
                    row.Cells[r].AddParagraph(header[i]);
                }

                // adder is declared outside the row loop, so each row of the first table resumes
                // with the next entry of the second table's data.
                int adder = 0;

                for (int i = 0; i < data.Count; i++)
                {
                    // Only the first data row is created here; each later one is created at the
                    // end of the previous pass, so no empty row is added after the last.
                    if (i == 0) 
                    {
                        row = table.AddRow();
                    }
                    
                    rowSet = 0;
                    if (centering)
                        rowSet++;
                    List<string> temp = data[i];
                   

                    // The first table's values go into consecutive cells starting after the
                    // spacer; null values are replaced with "Invalid" in the caller's list.
                    for (int j = 0; j < temp.Count; j++, rowSet++)
                    {
                        if (temp[j] == null)
                        {
                            temp[j] = "Invalid";
                        }


                        row.Cells[rowSet].AddParagraph(temp[j]);
                    }

                    //Second table
                    rowSet = 2;
                    // The second header starts at cell index 2, so the table needs at least
                    // header2.Count + 2 columns. Otherwise the Cells index throws and the method
                    // returns false from the catch block.
                    row = table.AddRow();
                    // Shading, bold and HeadingFormat are set on the whole row inside the loop, so
                    // the same values are reapplied for each header cell.
                    for (int k=0;k<header2.Count;k++,rowSet++) //Add header
                    {
                        row.HeadingFormat = true;
                        row.Shading.Color = MigraDocCore.DocumentObjectModel.Colors.LightBlue;
                        row.Shading.Visible = true;
                        row.Format.Font.Bold = true;

                        row.Cells[rowSet].AddParagraph(header2[k]);
                    }

                    // Each entry of the second table's data is one list of values that this loop
                    // lays out three per row.
                    for (; adder < data2.Count; adder++)
                    {
                        
                        List<string> temp2 = data2[adder];
                        int RCount = 0; //Row Count

                        // Each pass adds a new row and, when the spacer column is present, writes
                        // the next three values into cells 2, 3 and 4 while RCount advances past
                        // them.
                        for (int z = 0; z < temp2.Count; z++, rowSet++)
                        {

                            row = table.AddRow();
                            // rowSet is reset to 1 for every new row and incremented before each
                            // write, so the three values land in cells 2, 3 and 4.
                            rowSet = 1;
                            if (centering)
                            {
                                // Values are written only inside the centering branch; RCount
                                // carries across rows, so the second row continues with the fourth
                                // value.
                                for(int p=0;p<3;p++,RCount++) //To get 3 element present in every rows
                                {
                                    rowSet++;
                                    if (temp2[RCount] == null)
                                    {
                                        temp2[RCount] = "Invalid";
                                    }


                                    row.Cells[rowSet].AddParagraph(temp2[RCount]);
                                }
                                                               
                            }
                            // Stops once the number of full triples written equals the entry's
                            // count divided by three. Example: six values stop after two rows,
                            // when RCount reaches 6.
                            if (temp2.Count/3 == RCount/3)
                            break;
                        }

                        // When every value of the entry has been written, adder moves to the next
                        // entry and the loop ends, so each row of the first table is followed by
                        // exactly one entry. Example: six values give RCount 6 ≥ 6, so adder goes
                        // up by one.
                        if (RCount >= temp2.Count)
                        {                            
                            adder++;
                            break;
                        }

                    }

                    // The next first-table row is created here, but only when another data row
                    // follows.
                    if (i < data.Count-1)
                    { row = table.AddRow(); }
                }
                // Returns true once every row of the first table and its matching second-table
                // rows have been added.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including an index outside the row's cells, is logged and
                // returned as false. Rows already added stay in the document.
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "ReportModule : CreateReportTable() ", ex);
                return false;
            }
        }
    }
}
