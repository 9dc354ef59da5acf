using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;

namespace WelvoTra
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Checks the eye of one channel against its limits when its data was found; a channel
        /// without data keeps the "data not found" result set when its data was read.
        /// </summary>
        private void ValidateASKEyeMeasurements(EyeSignalDataASK eyeMeasurementsData, EyeResultsLimits eyeResults, QITestResult itest, MeasurementChannels measurementCh,
            bool isDatafnd, ref AskEyeSummaryModel eyeSummaryModel, ref bool status)
        {
            status = false;
            if (isDatafnd && eyeMeasurementsData != null)
                status = ValidateMagPhaseEyeParams(itest, eyeMeasurementsData, eyeResults, eyeSummaryModel);
            else
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SingleLine, $"ValidateASKEyeMeasurements: no {measurementCh} eye data");
        }

        /// <summary>
        /// One limit check of the eye: counts a value within [min, max] as passed and writes the
        /// check, marked [PASS] or [FAIL], into the sub-result.
        /// </summary>
        private void CompareEyeResults(string reason, double value, double min, double max, ref QITestResult itest, ref int passCount)
        {
            if (value >= min && value <= max)
            {
                passCount++;
                itest.UpdateTestDesc("[PASS] " + reason, -1);
            }
            else
                itest.UpdateTestDesc("[FAIL] " + reason, -1);
        }
    }
}
