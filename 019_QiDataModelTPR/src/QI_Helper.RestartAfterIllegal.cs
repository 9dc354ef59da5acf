/*
 * Measures the restart delay after an illegal-condition shutdown: the time from the shutdown
 * message's stop to the next valid ping after it. It then grades the test against a 500 ms limit.
 * If either message is missing, the test is marked incomplete and false is returned. Otherwise it
 * sets pass or fail and a description, with an optional timing map and measurement record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    public partial class QI_Helper
    {
        /// <summary>
        /// Returns true only when a delay was computed. Because Shutdownafterillegal is dynamic,
        /// its members are bound at run time, and a missing member throws into the catch below.
        /// </summary>
        public bool Validate_t_restart_after_illegal(QiDataResultsModel.QITestResult itest, QIvalidationhelper qIvalidationhelper,
      dynamic Shutdownafterillegal, out double t_restart_ms, List<AppFrameWork.Measurement> measurementobj = null, bool skipMapping = false)
        {
            // Gives every early return a defined value of zero.
            t_restart_ms = 0;

            try
            {
                // Ensure the shutdown message is not null
                if (Shutdownafterillegal == null)
                {
                    itest.UpdateTestDesc($"Unable to measure trestart_after_illegal as BSUT did not remove the power signal", -1);
                    itest.UpdateTestResult(AppFrameWork.TestResult.INCOMPLETE);
                    return false;
                }

                // Ensure there is a valid ping after the shutdown
                AppFrameWork.QIMsg vping = GetValidNextPing(qIvalidationhelper.qIMsgs, Shutdownafterillegal.dStartTime, AppFrameWork.MeasurementChannels.AllChannels, 0.005, Is19mscheck : true);

                if (vping == null)
                {
                    itest.UpdateTestDesc($"Unable to measure trestart_after_illegal as no valid Ping was detected after Shutdown", -1);
                    itest.UpdateTestResult(AppFrameWork.TestResult.INCOMPLETE);
                    return false;
                }

                // Convert the result from seconds to milliseconds for trestart_after_illegal
                t_restart_ms = (vping.dStartTime - Shutdownafterillegal.dStopTime) * 1000;

                // Validate the measured value against the specified limit (500 ms)
                if (t_restart_ms <= 500)
                {
                    // Example: a ping starting at 2.300 s after a stop at 2.000 s gives 300 ms and
                    // passes. The limit is inclusive, so exactly 500 ms also passes.
                    itest.UpdateTestResult(AppFrameWork.TestResult.PASS);
                }
                else
                {
                    itest.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                }

                // Update the test description
                itest.UpdateTestDesc($"Measured trestart_after_illegal is {t_restart_ms:F3}ms [Limit ≤ 500ms]", -1);



                // Check if skipMapping is false before performing mapping
                if (!skipMapping)
                {
                    // The map spans from the shutdown's start time, whereas the measured delay
                    // uses its stop time.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(itest, Shutdownafterillegal.GlobalPktIndex, Shutdownafterillegal.dStartTime, vping.dStartTime);
                }

                // Store the updated value back into the measurementobj
                if (measurementobj != null)
                {
                    measurementobj.Add(ModuleHelperTPR.UpdateMeasurementObj(AppFrameWork.MeasurementType_C3_TPR.CustomTiming, Shutdownafterillegal?.dStartTime.ToString(), t_restart_ms, AppFrameWork.Measurement_Unit.ms, AppFrameWork.Measurement_Unit_Prefix.m));
                }


                return true;
            }
            catch (Exception ex)
            {
                // If the throw came after the subtraction, t_restart_ms still holds the computed
                // value even though false is returned.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
                return false;
            }
        }
    }
}
