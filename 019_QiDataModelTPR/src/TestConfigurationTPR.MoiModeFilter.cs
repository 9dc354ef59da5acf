/*
 * Decides whether a given QIAppMode value is allowed under the host's current application mode.
 * The current mode is read from the host property bag and replaced by SM when the demo-test flag
 * is set. It is then matched against a fixed allow list for that mode. Some modes accept an
 * inclusive enum range, some accept a listed set, a few accept every value, and any other case
 * returns false.
 */
using AppFrameWork;

namespace QiDataModelTPR
{
    public partial class TestConfigurationTPR: QiDataResultsModel.iUITestConfiguration
    { 
        private  bool ShouldMoiBeAdded(QIAppMode moiName)
        {
            // Held as dynamic, so the enum comparisons below are bound at runtime against whatever
            // value the property bag returns.
            dynamic currentMode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.QI_APP_MODE);

            // The demo flag overrides whatever mode was just read, so demo runs use the SM rules.
            if (FWAppObj.FWHost?.PropertyBag.GetPropertyValue(PropertyItem.DEMO_TEST)) { currentMode = QIAppMode.SM; }

            if (currentMode == QIAppMode.SM)
            {
                // This range test relies on enum declaration order: every value declared from SVA
                // through MODULE_TEST, both ends included, passes.
                if (moiName >= QIAppMode.SVA && moiName <= QIAppMode.MODULE_TEST) { return true; }
            }
            else if (currentMode == QIAppMode.AA200)
            {
                // Same ordering rule: any value declared between ViGIL and Prog_Sleep, inclusive,
                // is accepted in AA200 mode.
                if (moiName >= QIAppMode.ViGIL && moiName <= QIAppMode.Prog_Sleep) { return true; }
            }
            else if (currentMode == QIAppMode.SVA)
            {
                if ((moiName == QIAppMode.SVA) || (moiName == QIAppMode.MODULE_TEST)) { return true; }
            }
            else if (currentMode == QIAppMode.MVA)
            {
                if ((moiName == QIAppMode.MVA) || (moiName == QIAppMode.MODULE_TEST)) { return true; }
            }
            else if (currentMode == QIAppMode.ViGIL)
            {
                if ((moiName == QIAppMode.ViGIL) || (moiName == QIAppMode.Home_Train) ||
                       (moiName == QIAppMode.Prog_Sleep) || (moiName == QIAppMode.Common_Disp_Comp)) { return true; }
            }
            else if (currentMode == QIAppMode.QC6)
            {
                if ((moiName == QIAppMode.QC6) || (moiName == QIAppMode.Home_Train) || (moiName == QIAppMode.Prog_Sleep)) { return true; }
            }
            else if (currentMode == QIAppMode.HWPICTPR)
            {
                if ((moiName == QIAppMode.HWPICTPR) || (moiName == QIAppMode.Display_Comp) || (moiName == QIAppMode.Prog_Sleep) ||
                     (moiName == QIAppMode.Common_Disp_Comp)) { return true; }
            }
            else if (currentMode == QIAppMode.PanelVisionCalib)
            {
                if (moiName == QIAppMode.PanelVisionCalib) { return true; }
            }
            else if (currentMode == QIAppMode.TPCalibrationCheck)
            {
                if (moiName == QIAppMode.TPCalibrationCheck) { return true; }
            }
            else if (currentMode == QIAppMode.QI_VALIDATION)
            {
                // Validation mode accepts its own value plus the listed validation, readback,
                // setup, concentration and dose entries.
                if ((moiName == QIAppMode.System_Validation) || (moiName == QIAppMode.System_Readback_Report) || (moiName == QIAppMode.Setup_Calib) || 
                    (moiName == QIAppMode.SetupConcentration) || (moiName == QIAppMode.Dose_Check) || (moiName == QIAppMode.Module_Readback_Report) ||
                    (moiName == QIAppMode.QI_VALIDATION)) { return true; }
            }
            else if (currentMode == QIAppMode.DIM_Calibration)
            {
                if (moiName == QIAppMode.DIM_Calibration) { return true; }
            }
            else if ((currentMode == QIAppMode.PA_Calibration) || (currentMode == QIAppMode.RC_Calibration) ||
                     (currentMode == QIAppMode.QC_Logging) || (currentMode == QIAppMode.SERVICE))
            {
                // Each of these four modes accepts only itself, e.g. in SERVICE mode only SERVICE
                // returns true.
                if (moiName == currentMode) { return true; }
            }
            else if (currentMode == QIAppMode.REVIEW_MODE)
            {
                // This mode and the next three branches accept any value, with no check on
                // moiName.
                return true;
            }
            else if (currentMode == QIAppMode.SystemReadback)
            {
                return true;
            }
            else if (currentMode == QIAppMode.AA200_RZ_PROG)
            {
                return true;
            }
            else if ((currentMode == QIAppMode.TPR) || (currentMode == QIAppMode.ENGINEERING))
            {
                return true;
            }
            // Reached by unlisted modes and by listed modes whose test failed, e.g. current
            // PanelVisionCalib with moiName DIM_Calibration.
            return false ;
        }
    }
}
