/*
 * Measures the restart time after a shutdown on an illegal condition, and keeps only the detach
 * sequences that a valid ping follows. The validator takes the time from the shutdown's stop to
 * the next valid ping, records pass or fail and a description on the test, and can also map the
 * timing and add a measurement. Both methods find the ping with GetValidNextPing, passing 0.005
 * and Is19mscheck, and both log exceptions instead of rethrowing them.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR
{
    public partial class QI_Helper
    {
        public bool Validate_t_restart_after_illegal_with_reping(QITestResult itest, QIvalidationhelper qIvalidationhelper, dynamic Shutdownafterillegal, out double t_restart_ms, out QIMsg rePing, List<Measurement> measurementobj = null, bool skipMapping = false)
        {
            // The out values are set before the try, so every return path, including the catch,
            // leaves them at zero and null unless a ping was found.
            t_restart_ms = 0;
            rePing = null;
            try
            {
                // Shutdownafterillegal is dynamic, so dStartTime, dStopTime and GlobalPktIndex are
                // resolved at run time; a missing member throws, is logged, and returns false.
                if (Shutdownafterillegal == null)
                {
                    itest.UpdateTestDesc($"Unable to measure trestart_after_illegal as BSUT did not remove the power signal", -1);
                    itest.UpdateTestResult(TestResult.FAIL);
                    return false;
                }

                // 5. Validate Ping
                if ((rePing = GetValidNextPing(qIvalidationhelper.qIMsgs, Shutdownafterillegal.dStartTime, MeasurementChannels.CHANNEL_COMM, 0.005, Is19mscheck: true)) == null)
                {
                    itest.UpdateTestDesc("Unable to measure trestart_after_illegal as no valid Ping was detected after Shutdown", -1);
                    itest.UpdateTestResult(TestResult.FAIL);
                    return false;
                }

                // Times are in seconds: a stop at 1.200 s and a ping start at 1.650 s give 450 ms,
                // which passes.
                t_restart_ms = (rePing.dStartTime - Shutdownafterillegal.dStopTime) * 1000;
                // The limit is inclusive, so exactly 500 ms passes.
                if (t_restart_ms <= 500) itest.UpdateTestResult(TestResult.PASS); else itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc($"Measured trestart_after_illegal is {t_restart_ms:F3}ms [Limit ≤ 500ms]");

                if (!skipMapping)
                {
                    ModuleHelperTPR.Map_TestResult_Index_Timing(itest, Shutdownafterillegal.GlobalPktIndex, Shutdownafterillegal.dStartTime, rePing.dStartTime);
                }

                // 8. Add Measurement Objects
                measurementobj?.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_restart_after_illegal, Shutdownafterillegal?.dStartTime.ToString(), t_restart_ms, Measurement_Unit.ms, Measurement_Unit_Prefix.milli));

                // True means a time was measured, not that it passed; the verdict is on itest.
                return true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
                return false;
            }
        }

        public List<List<QIMsg>> FilterValidDetachSequences(List<List<QIMsg>> considerableMsgs, List<QIMsg> allMsgs)
        {
            var filteredSequences = new List<List<QIMsg>>();

            try
            {
                foreach (var qiMsg in considerableMsgs)
                {
                    // 1. Identify the Detach packet within this specific sequence
                    var detachMsg = qiMsg.Find(x => x.msgType == MsgType.DETACH);
                    // Find takes only the first detach, and sequences without one are dropped.
                    if (detachMsg == null) continue;

                    // 3. Check if a valid Ping exists at least 5ms after the Detach
                    // We use a 1microsecond pre-check (detachTime - 0.000001)
                    var validPing = GetValidNextPing(qiMsg,
                                                     detachMsg.dStartTime - 0.000001, 
                                                     MeasurementChannels.CHANNEL_COMM, 0.005, 
                                                     Is19mscheck: true);

                    if (validPing != null)
                    {
                        // Only if Detach is followed by a Ping do we keep this sequence
                        filteredSequences.Add(qiMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }

            // Holds the same inner lists, not copies; if an exception occurs, only the sequences
            // kept up to that point are returned.
            return filteredSequences;
        }
    }
}
