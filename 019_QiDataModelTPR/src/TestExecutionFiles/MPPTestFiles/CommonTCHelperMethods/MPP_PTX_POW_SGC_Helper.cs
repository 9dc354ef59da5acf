/*
 * Checks whether a PTx answers positive Extended Control Error packets with the expected SSC reply
 * when the rectified voltage drops. ValidateTR1 finds the 360 kHz power transfer phase and
 * collects Configuration packets with a non-negative XCE_VALUE. ValidateXCEResponse picks a reply
 * delay and hands those packets to ValidateResponseCheck. For each packet, that check samples
 * VRECT from the framework's real-time data after the response timeout, records three
 * measurements, and sets the row from whether a drop was seen and whether SSC replies followed.
 * Exceptions at each level are only logged.
 */
using LordeLix;
using AppFrameWork;
using TelroTra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QiDataResultsModel;
using System.Collections.Concurrent;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using TelbeTix;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    /// <summary>
    /// The four properties must be set before validatesubtest runs; the timing fields below are in
    /// seconds.
    /// </summary>
    public class MPP_PTX_POW_SGC_Helper
    {
        public QI_TesterCommCfg ObjComm { get; set; }

        public QIvalidationhelper QiPktData { get; set; }

        public TestCaseDetails _testCase { get; set; }


        public QITestResult _testobj { get; set; }

        // define parameters used for evaluating the resuls of the TC - MPPHS_TC_177_1060
        double tResponsetimeout = 0.02; //20ms for PTx timeout
        /// <summary>
        /// Length of the VRECT window whose average and maximum give Vrect_ini and the Delta_Vrect
        /// measurement.
        /// </summary>
        double tActive = 0.025; //25ms for PTx timeout        
        /// <summary>
        /// Length of the short VRECT window averaged into Vrect_min.
        /// </summary>
        double monitorTime = 0.001;//1ms use to calculate slice average
        /// <summary>
        /// Subtracted from t0, so both windows are requested slightly before the expected reply
        /// instant.
        /// </summary>
        double tolerance = 0.002; //2ms 
        /// <summary>
        /// Static, so a change affects every instance; a drop counts when Vrect_min is more than
        /// this many volts below Vrect_ini.
        /// </summary>
        public static double VrectDropLimit = 2;


        /// <summary>
        /// retRes is never set, so this returns false every time. itest1 carries the result and is
        /// added in the finally block even if validation throws.
        /// </summary>
        public bool validatesubtest()
        {
            bool retRes = false;
            QITestResult itest1 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify Extended Control Error packet response", 1);

            try
            {
                //Test step 3 - Verify Extended Control Error packet response
                ValidateTR1(QiPktData, itest1);                
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
            finally
            {
                _testobj.AddTest(new List<QITestResult> { itest1 }, true);
            }

            return retRes;
        }


        //Test Step: 3-Verify Extended Control Error packet response
        private void ValidateTR1(QIvalidationhelper QiPktData, QITestResult itest1)
        {
            try
            {
                List<QIMsg> allPositiveXCEmsgs = null;

                

                //Determine response message type
                MsgType expectedMsgtype = MsgType.SSC;


                //Get Power transfer phasephase
                var phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_Transfer_Phase_360kHz, 0, 0, MsgType.Configuration, QI_PhaseCompare.ALL);

                // Without the power transfer phase there are no XCE packets to test, so the row is
                // aborted.
                if (phase == null)
                {
                    itest1.UpdateTestResult(TestResult.Aborted);
                    itest1.UpdateTestDesc("Unable to find 360kHz Power Transfer Phase", -1);
                    return;
                }
                //Get all positive XCE packets in the power transfer phase
                allPositiveXCEmsgs = phase.qIMsgs.FindAll(x => x.msgType == MsgType.Configuration && x.iMsgElements.GetMsgElement(MsgDecodedEnum.XCE_VALUE).DecodedVal >= 0);
                // The reply search uses only this phase's messages, while the delay in
                // ValidateXCEResponse comes from the whole capture.
                ValidateXCEResponse(phase.qIMsgs, allPositiveXCEmsgs, itest1, expectedMsgtype, QiPktData);
                
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + " : " + ex.Message); };
        }


        private void ValidateXCEResponse(List<QIMsg> allQimsgs, List<QIMsg> allPositiveXCEmsgs, QITestResult itest1, MsgType expectedMsgtype, QIvalidationhelper QiPktData)
        {
            try
            {
                
                bool isSGCresp = false;//to check whether SGC response is correct or not
                double tdelay = 0.005;
                // The default delay is 5 ms. If any Charge_Status packet exists, the first one's
                // RPP80 divided by 1000 replaces it; for example, 30 gives 0.030 s.
                QIMsg? xce_qIMsg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Charge_Status);
                if (xce_qIMsg != null)
                {
                    tdelay = xce_qIMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.RPP80).DecodedVal / 1000; //in seconds
                }

                // A null or empty packet list aborts the row instead of running the voltage
                // checks.
                if (allPositiveXCEmsgs != null && allPositiveXCEmsgs.Count > 0)
                {

                    // Only a true result overwrites the row with PASS, mapped from the first to
                    // the last positive XCE. On false, ValidateResponseCheck has already set the
                    // row.
                    if (ValidateResponseCheck(allQimsgs, allPositiveXCEmsgs, itest1, expectedMsgtype, isSGCresp, tdelay))
                    {
                        itest1.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, allPositiveXCEmsgs.FirstOrDefault().GlobalPktIndex, allPositiveXCEmsgs.FirstOrDefault().dStartTime, allPositiveXCEmsgs.LastOrDefault().dStopTime, "Recorded response patterns are " + expectedMsgtype.GetEnumDescription());
                    }
                }
                
                else
                {
                    itest1.UpdateTestResult(TestResult.Aborted);
                    itest1.UpdateTestDesc($"No Extended Control Error data packets with non negative Control error value were sent", -1);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + " : " + ex.Message); };
        }


        /// <summary>
        /// Returns true only when at least one drop was seen and every drop up to the end had an
        /// SSC reply. The first drop with a missing or wrong reply sets FAIL and stops the loop.
        /// With no drops the row is set here and false is returned.
        /// </summary>
        private bool ValidateResponseCheck(List<QIMsg> allQimsgs, List<QIMsg> allPositiveXCEmsgs, QITestResult itest1, MsgType expectedMsgtype, bool isSGCresp, double tdelay)
        {
            bool isSGCrespcheck = false;

            foreach (QIMsg checkmsg in allPositiveXCEmsgs)
            {
                // Set initial time points for calculations
                double t0 = checkmsg.dStopTime + tResponsetimeout + tdelay;
                // For example, an XCE stopping at 10.000 s with a 0.005 s delay gives t0 = 10.025
                // and t = 10.023, the instant where both VRECT windows are requested.
                double t = t0 - tolerance;
                // Calculate Vrect_min
                double Vrect_min = System.Math.Round(FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTDataTypeEnum.VRECT, t, monitorTime, ""), 5);

                // Calculate Vrect_ini
                FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTDataTypeEnum.VRECT, t, tActive, out double avgVrect_ini, out double maxVrect_ini);
                avgVrect_ini = System.Math.Round(avgVrect_ini, 5);
                maxVrect_ini = System.Math.Round(maxVrect_ini, 5);


                _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.VrectMin, checkmsg.dStartTime.ToString(), Vrect_min, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
                _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrect_ini, checkmsg.dStartTime.ToString(), avgVrect_ini, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
                // The maximum from the 25 ms window, not a difference, is stored under
                // Delta_Vrect.
                _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Delta_Vrect, checkmsg.dStartTime.ToString(), maxVrect_ini, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));

                // Get an SGC response
                QIMsg? resPacket = ObjComm.obj_MPPhelper.GetQImessageResponse(allQimsgs, checkmsg, MsgDecodedEnum.NONE);
                // The check is true only when the 1 ms sample is more than 2 V below the 25 ms
                // average. At the first such packet with a missing or wrong reply, the test fails
                // and the loop stops.
                if (Vrect_min < avgVrect_ini - VrectDropLimit)
                {
                    // Records that at least one drop was seen, which skips the no-drop verdict
                    // after the loop.
                    isSGCrespcheck = true;
                    // Check response for validation
                    if (resPacket != null)
                    {
                        if (resPacket.msgType == expectedMsgtype)
                        {
                            isSGCresp = true;
                        }
                        else
                        {
                            isSGCresp = false;
                            itest1.UpdateTestResult(TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, resPacket,
                                                                              $"Observed {EnumHelper.GetEnumDescription(resPacket.msgType)} response at Vrect_min < Vrect_ini - {VrectDropLimit}V difference");
                            break;
                        }
                    }
                    else
                    {
                        isSGCresp = false;
                        itest1.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, checkmsg, "No response is logged for Extended Control Error packet");
                        break;
                    }
                }

            }
            // No packet showed a drop, so any SSC in the phase counts as an unprompted reply and
            // fails; with none present the row passes.
            if (!isSGCrespcheck)
            {
                if (validateSGCresponse(allQimsgs, expectedMsgtype))
                {
                    var res = allQimsgs.Find(x => x.msgType == expectedMsgtype);
                    itest1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, res.GlobalPktIndex, allPositiveXCEmsgs.FirstOrDefault().dStartTime, allPositiveXCEmsgs.LastOrDefault().dStopTime,
                        $"SGC responses is observed but Vrect_min < Vrect_ini - {VrectDropLimit}V difference is observed outside the tActive window");
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, allPositiveXCEmsgs.FirstOrDefault().GlobalPktIndex, allPositiveXCEmsgs.FirstOrDefault().dStartTime, allPositiveXCEmsgs.LastOrDefault().dStopTime,
                        $"Vrect_min < Vrect_ini - {VrectDropLimit}V difference is not satisfied for all positive Extended Control Error packets throughout the execution\n" +
                        "SGC responses are not observed");
                }

            }

            return isSGCresp;
        }

        /// <summary>
        /// True when any message in the list has the expected type, wherever it sits in the phase.
        /// </summary>
        private bool validateSGCresponse(List<QIMsg> allmsgs, MsgType expectedMsgType)
        {
            bool containsSGCmessage = false;
            if (allmsgs.Any(x => x.msgType == expectedMsgType))
            {
                containsSGCmessage = true;
            }
            return containsSGCmessage;
        }
    }
}
