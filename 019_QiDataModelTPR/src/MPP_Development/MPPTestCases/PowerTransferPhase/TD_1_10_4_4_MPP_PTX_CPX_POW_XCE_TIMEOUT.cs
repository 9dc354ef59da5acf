/*
 * Runs and grades a power-transfer test in which the tester places a device and then removes it.
 * The captured traffic is checked for how long the BSUT keeps power on after the last XCE packet
 * before it stops power. ExecuteTestcase drives the tester through the shared QI_TesterCommCfg
 * object and stores one QIvalidationhelper of captured messages. ValidateTest must run after it
 * and grades only the first helper through ValidateSubtest. ValidateSubtest walks a chain of
 * lookups, each starting after the previous match: power transfer phase, load-ramp-complete
 * assertion, QI_V_IDEAL assertion, stable XCE packet, last XCE, then the power removal phase and
 * its StopPower packet. A missing link ends the chain with a Gray or FAIL subtest and skips every
 * check after it.
 */
namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AppFrameWork;
    public class TD_1_10_4_4_MPP_PTX_CPX_POW_XCE_TIMEOUT : iTestCase
    {

        /// <summary>
        /// Shared tester connection that the constructor fills from
        /// QI_TesterCommCfg.GetTesterCommCfgObject; every tester call and every obj_MPPhelper
        /// lookup in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Test case record that the caller must set before ExecuteTestcase; its TestId brackets
        /// the service session and its TestResultObject collects all subtests.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;
            }

        }

        /// <summary>
        /// Capture list that ExecuteTestcase appends one entry to per selected run; ValidateTest
        /// reads only index 0, so entries from later runs are not graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_1_10_4_4_MPP_PTX_CPX_POW_XCE_TIMEOUT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            // Stays false on every path; the outcome is reported only through
            // testCase.TestResultObject.
            bool bResult = false;

            // Start_Service and Stop_Service are called whether or not the case is selected, so an
            // unselected case still opens and closes the session but captures nothing.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil type is passed to the test start, the removal step and the
                // validation helper; only the placement step uses A9.
                CoilType coilType = CoilType.A28;

                ObjComm.startTestCase_MPP((int)iTestCaseName.MPP_POW_XCE_TIMEOUT, coilType, MPP_TestCase_Phase.PowerTranferPhase);

				ObjComm.Pol_UserInteractions(TestAction.PlaceDevice_MPP, CoilType.A9);

                ObjComm.Pol_UserInteractions(TestAction.RemoveDevice_MPP, coilType);

                // Must finish before Getupdatedmsgs is read, so that the helper is built from the
                // messages captured during the place and remove steps.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bResult;
        }

        public bool ValidateTest()
        {
            bool bResult = false;
             
            // With no capture, because the case was not selected or ExecuteTestcase never ran, the
            // whole case is Gray rather than FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else {
                testCase.TestResultObject.UpdateTestResult(TestResult.Gray);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }

            return bResult;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;
            // All four subtests are created up front, but each is added only on the path that
            // reaches it. IdentificationPhase appears only when the power transfer phase is
            // missing, and txce_timeout appears only when a StopPower packet is found.
            QiDataResultsModel.QITestResult IdentificationPhase = new QiDataResultsModel.QITestResult("TD_1_10_4_4 : Verify power transfer phase", (int)Subtest.Temp1);
            QiDataResultsModel.QITestResult TargetLoad = new QiDataResultsModel.QITestResult("TD_1_10_4_4 : Verify target load", (int)Subtest.Temp2);
            QiDataResultsModel.QITestResult RemovePower = new QiDataResultsModel.QITestResult("TD_1_10_4_4 : Verify BSUT remove power Signal", (int)Subtest.Temp3);
            QiDataResultsModel.QITestResult txce_timeout = new QiDataResultsModel.QITestResult("TD_1_10_4_4 : Verify Ttimeout for last XCE packet", (int)Subtest.Temp4);

            try
            {
                QIPhaseControl QIPhase_360_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Load_ModulationMsg);
                if (QIPhase_360_PT != null)
                {
                    // Takes the first load-ramp-completed assertion after the phase's first
                    // message. First() throws on an empty message list, and the catch below only
                    // logs that.
                    AssersionMsg loadRampEndAssertion = QiPktData.FWassersionMsgs.Find(X => X.iMsgInd > QIPhase_360_PT.qIMsgs.First().iMsgInd && X.msgType == PMCAssertionType.MPP_EVENT_LOAD_RAMP_COMPLETED);

                    if (loadRampEndAssertion != null)
                    {
                        // The QI_V_IDEAL assertion must come after the load ramp; the stable XCE
                        // packet is then taken relative to it.
                        AssersionMsg xce_ideal_assertion = QiPktData.FWassersionMsgs.Find(X => X.iMsgInd > loadRampEndAssertion.iMsgInd && X.msgType == PMCAssertionType.QI_V_IDEAL);

                        if (xce_ideal_assertion != null)
                        {

                            // The start time of this XCE packet anchors the stable rectified power
                            // measurement below.
                            QIMsg ce_stablePacket = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(QIPhase_360_PT.qIMsgs, xce_ideal_assertion);

                            if (ce_stablePacket != null)
                            {
                                double voltage_RMS = 0, current_RMS = 0, power_RMS = 0, startTime_power_RMS = 0;

                                double voltage_STD_DV;
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(ce_stablePacket.dStartTime, out voltage_RMS, out current_RMS, out   power_RMS, out startTime_power_RMS,out voltage_STD_DV);
                                double dMinPow, dMaxPow;
                                // Only dMinPow is compared. Target load passes when the stable
                                // power is strictly above it, and a shortfall gives Gray, not
                                // FAIL, so the chain continues either way.
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out dMinPow, out dMaxPow);
                                TargetLoad.UpdateTestResult(power_RMS > dMinPow ? TestResult.PASS : TestResult.Gray);

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TargetLoad, ce_stablePacket.GlobalPktIndex, startTime_power_RMS, startTime_power_RMS + voltage_STD_DV, (TargetLoad.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") +" at "+StaticHelpers.FormatTime( startTime_power_RMS));
                                testobj.AddTest(TargetLoad);
                                // Latest Load_ModulationMsg in the phase after the stable packet;
                                // the timeout is measured from this packet's header start.
                                QIMsg LastXceAfterTargetLoad = QIPhase_360_PT.qIMsgs.FindLast(X => X.iMsgInd > ce_stablePacket.iMsgInd && X.msgType == MsgType.Load_ModulationMsg);
                                if (LastXceAfterTargetLoad != null)
                                {
                                    double timeBetweenXceandStop = 0;
                                    QIPhaseControl pwrremoval = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Phase_Power_Removal, QIPhase_360_PT.index, 0, MsgType.StopPower);
                                    if (pwrremoval != null)
                                    {
                                        QIMsg stopPowerPkt = pwrremoval.qIMsgs.Find(x => x.msgType == MsgType.StopPower);
                                        // RemovePower is marked PASS and added as soon as the
                                        // removal phase is found, before the StopPower packet
                                        // itself is checked.
                                        RemovePower.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(RemovePower, pwrremoval.qIMsgs.First(), "Removed power signal at " + StaticHelpers.FormatTime(pwrremoval.qIMsgs.First().dStopTime));
                                        testobj.AddTest(RemovePower);

                                        if (stopPowerPkt != null)
                                        {
                                            // Elapsed time is the StopPower end time minus the
                                            // last XCE header start time. Both bounds are strict:
                                            // 2.05 passes, while 2.0, 2.1 or 2.12 fail; the text
                                            // shows the value in milliseconds.
                                            timeBetweenXceandStop = stopPowerPkt.dStopTime - LastXceAfterTargetLoad.dStartheaderTime;
                                            txce_timeout.UpdateTestResult(timeBetweenXceandStop > 2 && timeBetweenXceandStop < 2.1 ? TestResult.PASS : TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(txce_timeout, LastXceAfterTargetLoad.GlobalPktIndex, LastXceAfterTargetLoad.dStartheaderTime, stopPowerPkt.dStopTime, "Measured  txce_timeout is " + StaticHelpers.FormatTime(timeBetweenXceandStop, Units.MILLI) + ", Limit [2000ms ≤ txce_timeout ≤ 2100ms]");
                                            testobj.AddTest(txce_timeout);
                                        }
                                        else
                                        {
                                            // Without a StopPower packet, RemovePower, already
                                            // marked PASS and added above, is changed to FAIL, and
                                            // txce_timeout is never reported.
                                            ObjComm.obj_MPPhelper.updateNoPK_pkDescription(RemovePower);
                                            RemovePower.UpdateTestResult(TestResult.FAIL);
                                            testobj.AddTest(RemovePower);
                                        }
                                    }
                                    else
                                    {
                                        RemovePower.UpdateTestDesc("BSUT did not remove power signal, verify setup and rerun.");
                                        RemovePower.UpdateTestResult(TestResult.FAIL);
                                        testobj.AddTest(RemovePower);

                                    }
                                }
                                else
                                {
                                    // From here outward, failures are reported under RemovePower
                                    // or TargetLoad only, and the timeout subtest is not added.
                                    RemovePower.UpdateTestDesc("XCE packet was not found after target load, verify setup and rerun.");
                                    RemovePower.UpdateTestResult(TestResult.FAIL);
                                    testobj.AddTest(RemovePower);
                                }
                            }
                            else
                            {
                                TargetLoad.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                TargetLoad.UpdateTestResult(TestResult.Gray);
                                testobj.AddTest(TargetLoad);
                            }

                            
                        }
                        else
                        {
                            TargetLoad.UpdateTestDesc("Power transfer did not stabilize, verify setup and rerun.");
                            TargetLoad.UpdateTestResult(TestResult.Gray);
                            testobj.AddTest(TargetLoad);
                        }
                    }
                    else
                    {
                        TargetLoad.UpdateTestResult(TestResult.Gray);
                        TargetLoad.UpdateTestDesc("Load ramp was not complete, Verify setup and rerun");
                        testobj.AddTest(TargetLoad);
                    }
                }
                else
                {
                    IdentificationPhase.UpdateTestResult(TestResult.Gray);
                    IdentificationPhase.UpdateTestDesc("BSUT did not enter power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(IdentificationPhase);
                }


            }
            catch(Exception ex)
            {
                // Exceptions from any lookup are logged with the test id. Subtests already added
                // stay on testobj, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }


            return bResult;

        }
    }
}
