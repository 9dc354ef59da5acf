/*
 * Runs an MPP ping test on the primary coil and measures the gap between each type 0xFE2 message
 * and the next type 0xFE1 message that come after a type 0x1011 assertion in the captured trace.
 * ExecuteTestcase performs the setup and stores the captured data. ValidateTest passes the first
 * stored helper to ValidateSubTest, which finds the assertion and hands it to
 * Verify_tNopower_betweenPings. That method adds one PASS or FAIL child result and one measurement
 * for each pairing, with 50 ms as the lower limit.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase
{
    public class MPP_PTX_CPX_PNG_T_NOPOWER : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {
           
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The service is started and stopped in every case; only a selected test starts the MPP
        /// run (argument 5, primary coil, Ping_Config_Follow), toggles the coils and captures
        /// messages into qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            this.ObjComm.Start_Service(this.testCase.TestId);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
               

                #region Test Setup
                
                CoilType _coilUTand = CoilType.COIL_PRI;

                this.ObjComm.startTestCase_MPP(5, _coilUTand, MPP_TestCase_Phase.Ping_Config_Follow, true, true);

                this.ObjComm.Pol_UserInteractions(TestAction.Activate_coil, CoilType.COIL_NONE, true, true);

                this.ObjComm.Pol_UserInteractions(TestAction.Deactivate_coil, _coilUTand, true, true);
                
              
                #endregion

                this.ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, _coilUTand));
            }

          

            //Stop test case, using TestID to make service call
            this.ObjComm.Stop_Service(this.testCase.TestId);
            return result;
        }


        /// <summary>
        /// Without a captured helper the test is INCONCLUSIVE; otherwise the verdict comes from the
        /// child results ValidateSubTest adds, re-applied from the result object's own TestResult.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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

            QITestResult TestResultLocalPingEverytMOD = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify tnopower", 2);

            try
            {
                // The search only looks at messages after this assertion, so without a 0x1011
                // assertion no timing is measured and a single INCONCLUSIVE child is added
                // instead.
                AssersionMsg placeCoil = QIPktData.FWassersionMsgs.Find(x => (int)x.msgType == 0x1011);
                if (placeCoil != null)
                {
                    //tNOPower should be checked between shutdown and the following ping
                    Verify_tNopower_betweenPings(testobj, QIPktData, placeCoil);
                }
                else
                {
                    TestResultLocalPingEverytMOD.UpdateTestResult(TestResult.INCONCLUSIVE);
                    TestResultLocalPingEverytMOD.UpdateTestDesc("Expected sequence was not found, verify setup and rerun");
                    testobj.AddTest(TestResultLocalPingEverytMOD);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }
            return result;
        }

        private void Verify_tNopower_betweenPings(QITestResult testObj, QIvalidationhelper QIPktData, AssersionMsg placeCoil)
        {
            try
            {
                QITestResult TestResultLocalPingEverytMOD = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify tnopower", 2);

                // Keeps only messages of type 0xFE2 or 0xFE1 whose iMsgInd is greater than the
                // assertion's, in the order they appear in qIMsgs.
                List<QIMsg> msgpingandshutdwnList = QIPktData.qIMsgs.FindAll(x => x.iMsgInd > placeCoil.iMsgInd && ((int)x.msgType == 0xFE2 || (int)x.msgType == 0xFE1));


                if (msgpingandshutdwnList.Count == 0)
                {
                    // With no such messages, the verdict is set on the parent result itself rather
                    // than on a child, and the method returns.
                    testObj.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testObj.UpdateTestDesc("Insufficient pings are observed, Verify setup and rerun");
                    return;
                }

                for (int i = 0; i < msgpingandshutdwnList.Count; i++)
                {
                    if ((int)msgpingandshutdwnList[i].msgType == 0xFE2)
                    {
                        // Each 0xFE2 is paired with the first 0xFE1 in the list that has a higher
                        // iMsgInd; if two 0xFE2 messages come before one 0xFE1, both pair with it,
                        // and a 0xFE2 with no later 0xFE1 adds nothing.
                        var temThresholdPing_2 = msgpingandshutdwnList.Find(x => (int)x.msgType == 0xFE1 && x.iMsgInd > msgpingandshutdwnList[i].iMsgInd);

                        if (temThresholdPing_2 != null)
                        {
                            // Times are in seconds, so the gap from the 0xFE2 stop to the 0xFE1
                            // start is scaled to ms; for example, a stop at 12.020 s and a start
                            // at 12.075 s give 55 ms and pass the >= 50 limit, while a start at
                            // 12.060 s gives 40 ms and fails.
                            double global_timesecdiff = (temThresholdPing_2.dStartTime - msgpingandshutdwnList[i].dStopTime) * 1000;
                            ObjComm.obj_MPPhelper.LogCoilChnlData(temThresholdPing_2.dStartTime, msgpingandshutdwnList[i].dStopTime, (i).ToString());

                            // A fresh result is built for each pairing, so every pair shows up as
                            // its own child.
                            TestResultLocalPingEverytMOD = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify tnopower", 2);
                                if (global_timesecdiff >= 50)
                            {
                                TestResultLocalPingEverytMOD.UpdateTestResult(TestResult.PASS);
                                // The mapping spans from the 0xFE2 start to the 0xFE1 stop, wider
                                // than the measured gap, and the description reports the gap and
                                // the 0xFE2 stop time.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResultLocalPingEverytMOD, temThresholdPing_2.GlobalPktIndex, msgpingandshutdwnList[i].dStartTime, temThresholdPing_2.dStopTime,
                                $"tNoPower is within limit[>=50ms], Calculated tNoPower is: {StaticHelpers.FormatTime(global_timesecdiff, Units.mS)}." +
                                $" Measured at: {StaticHelpers.FormatTime(msgpingandshutdwnList[i].dStopTime)}");

                                testObj.AddTest(TestResultLocalPingEverytMOD);


                            }
                            else
                            {
                                TestResultLocalPingEverytMOD.UpdateTestResult(TestResult.FAIL);

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResultLocalPingEverytMOD, temThresholdPing_2.GlobalPktIndex, msgpingandshutdwnList[i].dStartTime,
                                temThresholdPing_2.dStopTime, $"Measured tNopower is not in limit [>=50ms], Calculated tNoPower is: {StaticHelpers.FormatTime(global_timesecdiff, Units.mS)}." +
                               $" Measured at: {StaticHelpers.FormatTime(msgpingandshutdwnList[i].dStopTime)}");

                                testObj.AddTest(TestResultLocalPingEverytMOD);

                            }
                            // One tnopower measurement in ms is recorded for each pairing, keyed
                            // by the 0xFE2 start time, whether the pair passed or failed.
                            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.tnopower, msgpingandshutdwnList[i].dStartTime.ToString(),global_timesecdiff, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                            
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed; results added before the
                // exception stay.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> Verify_tNoPower_btwn_shutdwn_and_ping()" + ex?.ToString());
            }
        }

    }
}
