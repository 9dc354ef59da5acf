using Microsoft.Data.Sqlite;

namespace SQLiteORM
{
    /// <summary>
    /// Names of tables and views that can be read; the numbering starts at zero and follows
    /// declaration order.
    /// </summary>
    public enum TableViewName
    {
        TestCaseCompleteDetailsView = 0,
        ValmedexInfoView,
        QI_CTS_Version,
        CoilType,
        CTS_Chapter,
        CoilPosition,
        APPCoilPosition,
        MCPECoilPosition,
        MCPMCoilPosition,
        ValmedexDetails,
        C3TPTLicense,
        MPPTPRLicense,
        C3TPRLicense,
        ValmedexMapping,
        ApplicabilityCondtion,
        ChapterSequenceView,
        RFO_Position_C3_TPR
    }

    internal class DBConstants
    {
    }
}
