/*
 * Declares an enum whose members name tables and views. Values count up from 0 in declaration
 * order, so inserting a member shifts the number of every member after it. The DBConstants class
 * declares no members.
 */
using Microsoft.Data.Sqlite;

namespace SQLiteORM
{
    public enum TableViewName
    {
        /// <summary>
        /// Only this member is pinned to 0; each later member is one more than the one before it.
        /// </summary>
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
        RFO_Position_C3_TPR,
        VIEW_QI_COMPLETE_TESTCASES_DETAILS,
        VIEW_QI_VALMEDEX_INFO,
        VIEW_QI_CHAPTER_SEQUENCE_INFO,
        VIEW_QI_CTS_VERSION,
        TABLE_QI_CTS_CHAPTER,
        TABLE_QI_COIL_TYPE,
        TABLE_QI_COIL_POS,
        TABLE_QI_APP_POSITION,
        TABLE_QI_MCP_EAST_POSITION,
        TABLE_QI_MCP_MAIN_POSITION,
        TABLE_QI_PROPRIETARY,
        TABLE_QI_PPM_TPT,
        TABLE_QI_RFO_POS,
        TABLE_QI_APPLICABILITY_CONDTION,
        TABLE_QI_VALMEDEX_DETAILS,
        TABLE_QI_VALMEDEX_MAPPING,
        TABLE_QI_LICENSE
    }

    internal class DBConstants
    {
    }
}
