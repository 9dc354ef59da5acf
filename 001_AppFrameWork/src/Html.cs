using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;

namespace AppFrameWork
{
    /// <summary>
    /// One line of a test report, with its indent, pass/fail result and an optional link.
    /// </summary>
    public class HtmlLineDetail
    {
        public Int32 NoOfSpaces { get; set; }
        public string LinkDisplayString { get; set; } 

        public TestResult TestResultDetails { get; set; }

        public string LinkDataValue { get; set; }
        public string LineDetail { get; set; }

        public string ImageLoc { get; set; }

        /// <summary>
        /// Unset text and link values default to the literal string "null", not a null reference,
        /// so readers compare against that text.
        /// </summary>
        public HtmlLineDetail(string lineDetail="null", Int32 noOfSpaces = 0, TestResult testResultDetails = TestResult.NOT_RUN, string linkDisplayString ="null", string linkDataValue="null")
        {
            LineDetail = lineDetail;
            NoOfSpaces = noOfSpaces;
            TestResultDetails = testResultDetails;
            LinkDataValue = linkDataValue;
            LinkDisplayString = linkDisplayString;
        }
    }

    public class HtmlTitleAndLink
    {
        //This will contain store the dir and packet name
        public string HeadDetailData { get; set; }

        //This will contain the overall result of the list of teslines
        public string HeadResultData { get; set; }

        //This will contain the hyperlink to test summary for the title in the first table
        public string Linkdatavalue { get; set; }

        //This will contain the hyperlink to detailed data within the table of the test 
        public string Linktargetvalue { get; set; }

        public string ImageLoc { get; set; }

        public TestResult TestResultDetails { get; set; }
    }

    /// <summary>
    /// Pairs a section title and its link with the lines listed under it.
    /// </summary>
    public class HtmlDetailResult
    {
        //This will contain the detailed list of steps to be written for each test packet run.
        public  List<HtmlLineDetail> ListHtmlLineDetail;
        public string WaveformLoc { get; set;  }

        //this will help identify the hypperlink to be written in the first table of the HTML file
        public  HtmlTitleAndLink ObjhtmlTitleAndLinkDetail { get; private set; }

        public HtmlDetailResult(HtmlTitleAndLink htmlTitleAndLink, List<HtmlLineDetail> listhtmllinedetail)
        {
            ObjhtmlTitleAndLinkDetail = htmlTitleAndLink;
            ListHtmlLineDetail = new List<HtmlLineDetail>();
            // The new list above is replaced at once; the row keeps the caller's list by
            // reference, and it may be null.
            ListHtmlLineDetail = listhtmllinedetail;
        }
    }

    public class HtmlRow
    {
        public Int32 ColSpan { get; set; } 
        public Int32 LinkIndex { get; set; }
        public Int32 TargetIndex { get; set; }

        /// <summary>
        /// ths string hold the path of the detailed summary html path
        /// </summary>
        public string ImageLinkLoc { get; set; }
        /// <summary>
        /// this data contains the info for title hyperlink and test result coupling
        /// </summary>
        public string LinkDataValue { get; set; }

        //this will contain the url where the waveform for the wright packet will be generated
        public string LinkTargetDataValue { get; set; }
        public List<HtmlColumn> HtmlColumn { get; set; } 
        //this flag is to determine if the row is a table header
        public bool IsHeader;
        public bool IsTitlePacket { get; set; }

        public HtmlRow()
        {
            this.HtmlColumn = new List<HtmlColumn>();
            // -1 marks no link column and no target column; the "null" strings below match the
            // defaults AddTableRow passes.
            LinkIndex = -1;
            TargetIndex = -1;
            LinkDataValue = "null";
            LinkTargetDataValue = "null";
            IsHeader = false;

            IsTitlePacket = false;
        }
    }

    public class HtmlColumn
    {
        public int ColumnWidth { get; set; }
        public string ColumnData { get; set; }
        public bool IsColumnColor { get; set; }
        public HorizontalAlign HAlign { get; set; }
        //The type of image link wright here can be as follows
        // - waveform html (for a complete writepacket details
        // - pass/ fail image link 
        
        public string ImageLink { get; set; }  //the image information
        public HtmlColumn(string columndata, int columnwidth = 100, Int32 autospace=0, bool columncolor = false, HorizontalAlign halign = HorizontalAlign.Left, Color backColor = default)
        {
            // A default Color has Name "0", so this replaces an unset backColor with a fixed tint;
            // the result is only held in the parameter and never stored on the column.
            if (backColor.Name == "0") backColor = Color.FromArgb(255, 196, 170, 155); //#c4aa9b

            string string1 = columndata;
            int lengthbefore = string1.Length;

            string string2 = columndata.Trim();
            int lengthafter = string2.Length;

            // Trim strips both ends, so trailing spaces are counted too: "  ab " gives 5 - 2 = 3
            // entities. The original untrimmed text is still appended, so the spaces also stay.
            int noofspacetoadd = lengthbefore - lengthafter;

            string appendstring = "";

            if (noofspacetoadd > 0)
            {
                for (int ii = 0; ii < noofspacetoadd; ii++)
                    appendstring += "&nbsp";
            }

            // Extra indent on top of the counted spaces: two leading spaces with autospace 3 give
            // five "&nbsp" entities before the text.
            for (int jj = 0; jj < autospace; jj++)
                appendstring += "&nbsp";

            // columndata must not be null, since Length and Trim are called on it.
            appendstring += columndata;
            HAlign = halign;
            ColumnWidth = columnwidth;
            ColumnData = appendstring;
            IsColumnColor = columncolor;
        }
    }

    public class HtmlTable
    {
        /// <summary>
        /// width defaults to 100 and cellpadding to 2; TableData always starts empty.
        /// </summary>
        public HtmlTable(string tablename = "", int width = 100, int border = 0, int cellspacing = 0, int cellpadding = 2, string id = "")
        {
            TableHeader = tablename;
            TableData = new List<HtmlRow>();
            Width = width;
            Border = border;
            Cellspacing = cellspacing;
            Cellpadding = cellpadding;
            Id = id;
        }

        public int Width { get; set; }

        public int Border { get; set; }

        public int Cellspacing { get; set; }

        public int Cellpadding { get; set; }

        public string TableHeader { get; set; }
        public List<HtmlRow> TableData { get; set; }
        public string Id { get; set; }

        /// <summary>
        /// linkindex picks the column carrying the title link and linktargetndex the column
        /// carrying the result target; -1 leaves that link out. colspan -1 is the default stored as
        /// is.
        /// </summary>
        public void AddTableRow(List<HtmlColumn> lstHtmlColumn, bool isHeader = false, Int32 linkindex = -1 , string linkdatavalue = "null", Int32 linktargetndex = -1, string linktargetvalue="null", Int32 colspan = -1, bool isTitlePacket=false)
        {
            HtmlRow htmlrow = new HtmlRow
            {
                HtmlColumn = lstHtmlColumn,
                IsHeader = isHeader,
                LinkIndex = linkindex, //title
                LinkDataValue = linkdatavalue,
                TargetIndex = linktargetndex, //result
                LinkTargetDataValue = linktargetvalue,
                ColSpan = colspan,
                IsTitlePacket = isTitlePacket
            };
            TableData.Add(htmlrow);
        }
    }
}
