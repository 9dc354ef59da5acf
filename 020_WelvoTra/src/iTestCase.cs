/*
 * Declares the AskType values, grouped by 128 kHz and 360 kHz operating frequency plus MOD_REAL
 * variants, and the contracts test cases implement.
 */
using QiDataResultsModel;
using System.Collections.Generic;

namespace WelvoTra
{
    public enum AskType
    {
        MagPass_fop128kHz,
        PhasePass_fop128kHz,
        FClkLL_fop128kHz,
        FClkL_fop128kHz,
        FClkH_fop128kHz,
        FClkHH_fop128kHz,
        MagPass_fop360kHz,
        PhasePass_fop360kHz,
        FClkLL_fop360kHz,
        FClkL_fop360kHz,
        FClkH_fop360kHz,
        FClkHH_fop360kHz,
        MOD_REAL_MagPass,
        MOD_REAL_MagFail,
        MOD_REAL_PhasePass,
        MOD_REAL_PhaseFail
    }
    public interface iUpdateTestcaseReflection
    {
        void updateValidationHelper(List<QIvalidationhelper> grpMsgs);

    }

    /// <summary>
    /// Implementers expose comm settings, case details and grouped validation helpers, and report
    /// their outcomes through ExecuteTestcase and ValidateTest.
    /// </summary>
    public interface iTestCase
    {
        QI_TesterCommCfg ObjComm { get; set; }
        TestCaseDetails testCase { get; set; }
        List<QIvalidationhelper> qIvalidationhelpers { get; set; }
        bool ExecuteTestcase();
        bool ValidateTest();
    }
}
