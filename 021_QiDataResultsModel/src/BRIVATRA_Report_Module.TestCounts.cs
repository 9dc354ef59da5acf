/*
 * Counts test case results by outcome and looks up the expected number of test cases for a
 * selected application mode. The count walks the list once and puts each case under its result
 * value. The lookup tests the mode in a fixed order and picks one of several totals held on
 * CommonHelper. It also reads the host application mode and the TPT settings on QIHelper.
 */
using System.Collections.Generic;
using System.Media;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using LordeLix;
using AppFrameWork;

namespace QiDataResultsModel
{
    public partial class BRIVATRA_Report_Module
    {

        #region TestCaseResultAnalyse
        /// <summary>
        /// Every out value is set before the loop, so an empty list gives all zeros, and a null
        /// list throws on Count. The total is the list size, but each case goes into at most one of
        /// the five counts, so a result outside those five adds only to the total. For example,
        /// PASS, FAIL, PASS gives total 3, pass 2, fail 1 and 0 for the rest.
        /// </summary>
        public static void GetTestResultCount(List<TestCaseDetails> testCaselst, out int iTotalCount, out int iPassCount, out int iFailCount, out int iInconclusiveCount, out int iNotExecuted, out int iNAcount)
        {
            iTotalCount = testCaselst.Count;

            iPassCount = 0;
            iFailCount = 0;
            iInconclusiveCount = 0;
            iNotExecuted = 0;
            iNAcount = 0;
            for (int TestCaseIndex = 0; TestCaseIndex < testCaselst.Count; TestCaseIndex++)
            {
                //Pass count
                if (testCaselst[TestCaseIndex].TestResultObject.TestResult == TestResult.PASS)
                    iPassCount = iPassCount + 1;
                //FAIL count
                else if (testCaselst[TestCaseIndex].TestResultObject.TestResult == TestResult.FAIL)
                    iFailCount = iFailCount + 1;
                //Inconclusive
                else if (testCaselst[TestCaseIndex].TestResultObject.TestResult == TestResult.INCONCLUSIVE)
                    iInconclusiveCount = iInconclusiveCount + 1;
                //N/E (Not Executed)
                else if (testCaselst[TestCaseIndex].TestResultObject.TestResult == TestResult.NE)
                    iNotExecuted = iNotExecuted + 1;
                //N/A
                else if (testCaselst[TestCaseIndex].TestResultObject.TestResult == TestResult.NA)
                    iNAcount = iNAcount + 1;
            }
        }
        #endregion TestCaseResultAnalyse

        /// <summary>
        /// Gets the total test case count for the given app mode
        /// </summary>
        private static int GetTestList(QIAppMode selectedAppMode, bool isParentHtmlReport = false)
        {
            // The method returns -1 when no branch below matches.
            int testCaseCount = -1;

            if (selectedAppMode == QIAppMode.TPP)
            {
                testCaseCount = CommonHelper.TotalTestCaseCount;
            }
            else if (selectedAppMode == QIAppMode.TPP_V13)
            {
                testCaseCount = CommonHelper.TotalTestCaseCountV13;
            }
            else if (selectedAppMode == QIAppMode.TPP_PPDE_V11)
            {
                testCaseCount = CommonHelper.TotalTestCaseCountPpdeV11;
            }
            else if (selectedAppMode == QIAppMode.TPP_PPDE_V20)
            {
                testCaseCount = CommonHelper.TotalTestCaseCountPpdeV2_0;
            }
            else if (selectedAppMode == QIAppMode.TPP_V133)
            {
                testCaseCount = CommonHelper.TotalTestCaseCountV133;
            }
            else if (StaticHelpers.VerifyMPPCertification(DutProfile.BrivatraDut_PDU, selectedAppMode, DutProfile.BrivatraDut_PDU, QIAppMode.TPT_KPI, CoilType.None, CoilType.None, MagneticCoverType.None))
            {
                // This check runs before the PPW V20 and V21 tests, so a mode that passes the MPP
                // certification check gets the MPP count even if it is one of those modes.
                testCaseCount = CommonHelper.TotalTestCaseCountMPP;
                if (isParentHtmlReport)
                {
                    // For a parent HTML report on a TPT host whose TPT profile and mode also pass
                    // the check, the unfiltered MPP total replaces the filtered one.
                    if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT) && StaticHelpers.VerifyMPPCertification(ElteNor.QIHelper._dutProfileTPT, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.BrivatraDut_PDU, QIAppMode.TPT_KPI, CoilType.None, CoilType.None, MagneticCoverType.None))
                        testCaseCount = CommonHelper.TotalTestCaseCountMPPWithoutFilter;
                }
            }
            else if (selectedAppMode == QIAppMode.TPP_PPW_V20)
            {
                testCaseCount = CommonHelper.TotalTestCaseCountV20;
            }
            else if (selectedAppMode == QIAppMode.TPP_PPW_V21)
            {
                testCaseCount = CommonHelper.TotalTestCaseCountV21;
            }
            else if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR) && QIHelper.isMPPTPRQIAPPMode())
            {
                // This last case depends on the host application mode and QIHelper, not on
                // selectedAppMode.
                testCaseCount = CommonHelper.TotalTestCaseCountMPP;
            }
            return testCaseCount;
        }
    }
}
