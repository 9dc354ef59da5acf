using System.Collections.Generic;
using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using MigraDocCore.DocumentObjectModel;
using JSONMapperEngine;

namespace AppFrameWork
{
    #region HeaderInfo
    /// <summary>
    /// This class holds the report's header information:
    ///   1. Title 
    ///   2. Left image file path for generating header
    ///   3. Right image file path for generating header
    ///   4. Flag whether image should be placed in header
    ///   5. Common footer at the bottom all pages
    ///   6. Date information
    /// </summary>
    public class HeaderInfo
    {
        private string m_Title;
        private string m_ImagePathLeft;
        private string m_ImagePathRight;
        private bool m_ImageRequired;
        private string m_FooterText;
        private string m_Date;

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }
        public string ImagePathLeft
        {
            get { return m_ImagePathLeft; }
            set { m_ImagePathLeft = value; }
        }
        public string ImagePathRight
        {
            get { return m_ImagePathRight; }
            set { m_ImagePathRight = value; }
        }
        public bool ImageRequired
        {
            get { return m_ImageRequired; }
            set { m_ImageRequired = value; }
        }
        public string FooterText
        {
            get { return m_FooterText; }
            set { m_FooterText = value; }
        }
        public string Date
        {
            get { return m_Date; }
            set { m_Date = value; }
        }

        /// <summary>
        /// Constructor for HeaderInfo
        /// </summary>
        public HeaderInfo(string title, bool imageRequired)
        {
            // Image paths, footer and date start as empty strings rather than null, so callers can
            // read them without a null check until they are set.
            m_Title = title;
            m_ImagePathLeft = "";
            m_ImagePathRight = "";
            m_ImageRequired = imageRequired;
            m_FooterText = "";
            m_Date = "";
        }
    }
    #endregion

    #region ReportTable
    /// <summary>
    /// This class holds the report table information:
    ///   1. Table Header
    ///   2. Column Names
    ///   3. Table Data
    /// </summary>
    public class ReportTable
    {
        private string m_TableHeader;
        private bool m_TableHeadingRequired; //Whether TableHeading needs to be added
        private List<int> m_Size;
        private List<string> m_HeaderRow;
        private List<List<string>> m_TableData;


        public string TableHeader
        {
            get { return m_TableHeader; }
            set { m_TableHeader = value; }
        }

        public bool TableHeadingRequired
        {
            get { return m_TableHeadingRequired; }
            set { m_TableHeadingRequired = value; }
        }
        public List<int> Size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }
        public List<string> HeaderRow
        {
            get { return m_HeaderRow; }
            set { m_HeaderRow = value; }
        }
        public List<List<string>> TableData
        {
            get { return m_TableData; }
            set { m_TableData = value; }
        }

        /// <summary>
        /// Constructor for ReportTable
        /// </summary>
        public ReportTable()
        {
            // Size and HeaderRow are parallel lists kept in step by AddHeader, so the column width
            // at index i belongs to header i.
            m_Size = new List<int>();
            m_HeaderRow = new List<string>();
            m_TableData = new List<List<string>>();
            // By default the table header text is not added to the report; callers must set
            // TableHeadingRequired to show it.
            m_TableHeadingRequired = false;
            m_TableHeader = "";
        }

        /// <summary>
        /// This function adds the Header in HeaderRow and corrosponding ColumnSize
        /// </summary>
        public void AddHeader(string headerString, int size)
        {
            // The header and its size are appended together so both lists keep the same count and
            // order; setting HeaderRow or Size directly can break that pairing.
            m_HeaderRow.Add(headerString);
            m_Size.Add(size);
        }

        /// <summary>
        /// This function will add Rows to the table.
        /// Row is represented in List of string
        /// </summary>
        public void AddTableRow(List<string> objRow)
        {
            // The row list is stored as given, not copied, and its length is not checked against
            // the number of headers.
            m_TableData.Add(objRow);
        }
    }
    #endregion

    #region Report_Image
    /// <summary>
    /// This class holds the report image information:
    ///   1. Image Title
    ///   2. Image Description
    ///   3. Image Path
    ///   4. Image Height/Width
    /// </summary>
    public class ReportImage
    {
        private string m_ImageTitle;
        private string m_ImageDescription;
        private string m_ImagePath;
        private int m_Height, m_Width;
        private bool m_AutoSize;

        public int ImgWidth
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public int ImgHeight
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        public bool AutoSize
        {
            get { return m_AutoSize; }
            set { m_AutoSize = value; }
        }

        public string ImageTitle
        {
            get { return m_ImageTitle; }
            set { m_ImageTitle = value; }
        }

        public string ImageDescription
        {
            get { return m_ImageDescription; }
            set { m_ImageDescription = value; }
        }

        public string ImagePath
        {
            get { return m_ImagePath; }
            set { m_ImagePath = value; }
        }

        /// <summary>
        /// Constructor for ReportImage
        /// </summary>
        public ReportImage()
        {
            // Text fields start empty rather than null, so an unset image title or description
            // reads as an empty string.
            m_ImageTitle = "";
            m_ImageDescription = "";
            m_ImagePath = "";
            // The width and height default to 100 and AutoSize defaults to true, so a caller that
            // wants a fixed size must turn AutoSize off.
            m_Width = 100;
            m_Height = 100;
            m_AutoSize = true;

        }
    }
    #endregion
}
