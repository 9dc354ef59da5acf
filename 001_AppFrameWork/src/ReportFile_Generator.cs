using System.Windows.Forms;
using System.Xml.Schema;
using System.Data.OleDb;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using PdfSharpCore.Pdf;

namespace AppFrameWork
{
    #region PDFInfoClass

    /// <summary>
    /// This is an Information class that provides information for 
    /// table inside PDF report.
    /// </summary>
    public class pdfInfoClass
    {
        public int passCount;
        public int failCount;
        public int inconclusiveCount;
        public int notRunCount;
        public int otherCount;
        public int totalTests;
        public bool isPieResultReq;

        /// <summary>
        /// Constructor for PDF Info class
        /// </summary>
        public pdfInfoClass()
        {
            // totalTests is not set here and stays at its default of zero until a caller fills it
            // in.
            passCount = 0;
            failCount = 0;
            inconclusiveCount = 0;
            notRunCount = 0;
            otherCount = 0;
            // The pie result is off unless a caller turns it on.
            isPieResultReq = false;
        }
    }
    #endregion

    #region tableInfo

    /// <summary>
    /// This is an structure type class hold the migradoc table row and column object
    /// </summary>
    public class tableInfo
    {
        public Row row;
        public Column column;

        /// <summary>
        /// Constructor of table info
        /// </summary>
        public tableInfo()
        {
            // Each instance starts with its own new Row and Column objects, so fields are never
            // null after construction.
            row = new Row();
            column = new Column();
        }
    }
    #endregion
}
