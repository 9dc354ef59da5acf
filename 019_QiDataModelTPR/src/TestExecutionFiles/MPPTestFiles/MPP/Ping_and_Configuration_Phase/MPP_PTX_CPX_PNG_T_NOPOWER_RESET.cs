/*
 * Runs an MPP ping test on the primary coil and checks the trace for an identification phase
 * without extended identification, followed directly by a detach phase. It then measures tNopower
 * from that detach's Shutdown message to the next ReShutdwnPing. ExecuteTestcase performs the
 * setup with argument 6 and stores the captured messages, and ValidateTest passes the first stored
 * helper to ValidateSubTest. ValidateSubTest walks the chain step by step; each missing step adds
 * one INCONCLUSIVE child naming what was not found, so a FAIL can only come from the timing check.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase
{
    public class MPP_PTX_CPX_PNG_T_NOPOWER_RESET : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {
           
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The service is started and stopped in every case; when selected, the test starts the MPP
        /// run with argument 6, the primary coil and Ping_Config_Follow, toggles the coils, waits,
        /// and stores the captured messages.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            this.ObjComm.Start_Service(this.testCase.TestId);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                #region Test Setup
                CoilType _coilUTand = CoilType.COIL_PRI;

                this.ObjComm.startTestCase_MPP(6, _coilUTand, MPP_TestCase_Phase.Ping_Config_Follow, true, true);

                this.ObjComm.Pol_UserInteractions(TestAction.Activate_coil, CoilType.COIL_NONE, true, true);

                this.ObjComm.Pol_UserInteractions(TestAction.Deactivate_coil, _coilUTand, true, true);

                #endregion

                this.ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));


                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, _coilUTand));
            }
            //Stop test case, using TestID to make service call
            this.ObjComm.Stop_Service(this.testCase.TestId);
            return result;
        }

        /// <summary>
        /// No stored helper means INCONCLUSIVE for the whole test; otherwise the child results from
        /// ValidateSubTest decide, with the result object's own TestResult re-applied.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");

            }

            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result = false;

            // Four possible child results are prepared up front, and exactly one of them is added
            // to testobj on each path unless an exception occurs.
            QITestResult identificationPhase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify identification phase", 1);
            QITestResult checkXIDpacketAfterID = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify XID packet after ID packet", 2);
            QITestResult DetachPhase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify detach phase after ID phase", 3);
            QITestResult tnopowervalidation = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify tnopower", 4);

            try
            {
                //Identification phase should contain Id packet
                var Id_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Identification);
                if (Id_phase != null)
                {
                    // The phase was chosen by its Identification message, and this takes the first
                    // such message in it as the anchor for later mappings.
                    var IDpacket = Id_phase.qIMsgs.Find(x => x.msgType == MsgType.Identification);
                    if (IDpacket != null)
                    {
                        // An Extended_Identification in the same phase is reported as INCONCLUSIVE
                        // rather than FAIL, mapped to that message.
                        var XIDenum = Id_phase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Extended_Identification); //check if XID is found, to be considered an error
                        if (XIDenum == null)
                        {
                            checkXIDpacketAfterID.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(checkXIDpacketAfterID, IDpacket, "");
                            // The detach phase must sit at exactly the next phase index; a detach
                            // at any later index, for example index+2, is treated as not found.
                            var detahphase = QIPktData.QIPhaseControl.Find(x => x.index == Id_phase.index+1 && x.PhaseType == Phase_Type.Detach);
                            if(detahphase != null)
                            {
                                // The first Shutdown message in the detach phase is the start
                                // point of the measurement.
                                var Shutdown = detahphase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Shutdown);
                                if (Shutdown != null)
                                {
                                    //get ping
                                    var Negotiationphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, detahphase.index, 0, MsgType.ReShutdwnPing);
                                    // The ping phase lookup passes the detach phase's index and a
                                    // ReShutdwnPing filter; if it returns null, the ?. operator
                                    // yields null, so a missing phase and a missing ping both go
                                    // to the Reping-not-found branch.
                                    var pingafterdetach = Negotiationphase?.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.ReShutdwnPing); //taking the first reping
                                    if (pingafterdetach != null)
                                    {
                                        // VerifyTimingParams gives tNopower in seconds, hence the
                                        // 0.05 limit; for example, 0.062 passes and becomes 62 ms
                                        // after scaling, while 0.048 fails as 48 ms.
                                        double Tnopower = ObjComm.obj_MPPhelper.VerifyTimingParams(Shutdown, pingafterdetach, MPP_TimingParam.tNopower);
                                        ObjComm.obj_MPPhelper.LogCoilChnlData(Shutdown.dStartTime, Shutdown.dStopTime, ""); //Log
                                        if (Tnopower >= 0.05)
                                            tnopowervalidation.UpdateTestResult(TestResult.PASS);
                                        else
                                            tnopowervalidation.UpdateTestResult(TestResult.FAIL);
                                        // Scaling happens after the verdict, so the description
                                        // and the stored measurement are in ms while the
                                        // comparison used seconds.
                                        Tnopower = Tnopower * 1000;
                                        // The mapping spans from the Shutdown stop time to the
                                        // ping start time.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tnopowervalidation, Shutdown.GlobalPktIndex, Shutdown.dStopTime, pingafterdetach.dStartTime,
                                                            $"Measured t_nopower between two pings is {StaticHelpers.FormatTime(Tnopower, Units.mS)}, Limit[ tnopower\u00A0≥ 50ms]");

                                        testobj.AddTest(tnopowervalidation);

                                        // Records the measurement in ms keyed by the ping's start
                                        // time, for both PASS and FAIL.
                                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.tnopower, pingafterdetach.dStartTime.ToString(),Tnopower, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                                    }
                                    else
                                    {
                                        tnopowervalidation.UpdateTestDesc("Reping not found. Verify setup and rerun.");
                                        tnopowervalidation.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        testobj.AddTest(tnopowervalidation);
                                    }
                                }
                                else
                                {
                                    DetachPhase.UpdateTestDesc("Detach not found. Verify setup and rerun.");
                                    DetachPhase.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    testobj.AddTest(DetachPhase);
                                }
                            }
                            else
                            {
                                DetachPhase.UpdateTestDesc("Detach phase not found immediately after identification phase. Verify setup and rerun.");
                                DetachPhase.UpdateTestResult(TestResult.INCONCLUSIVE);
                                testobj.AddTest(DetachPhase);
                            }
                        }
                        else
                        {
                            checkXIDpacketAfterID.UpdateTestResult(TestResult.INCONCLUSIVE);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(checkXIDpacketAfterID, XIDenum, "XID packet found after ID packet. Verify setup and rerun.");
                            testobj.AddTest(checkXIDpacketAfterID);
                        }
                    }
                    else
                    {
                        checkXIDpacketAfterID.UpdateTestDesc("ID packet not found. Verify setup and rerun.");
                        checkXIDpacketAfterID.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testobj.AddTest(checkXIDpacketAfterID);
                    }
                }
                else
                {
                    identificationPhase.UpdateTestDesc("Identification phase not found. Verify setup and rerun.");
                    identificationPhase.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testobj.AddTest(identificationPhase);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed, so an exception inside a
                // helper call can leave the test with no child result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }
            return result;
        }
    }
}
