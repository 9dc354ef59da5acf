/*
 * Runs a power-transfer test and times how long after its last Extended_Control_Error packet the
 * transmitter removes power. It checks the target load first, then measures from the header start
 * of the last such packet to the stop of the proprietary test event. The result passes from 2.0 to
 * 2.1 seconds. ExecuteTestcase captures one QIvalidationhelper, and ValidateTest passes the first
 * captured one to ValidateSubTest. The checks are nested searches, so the first missing step adds
 * a FAIL sub-result explaining which step was absent and skips the rest.
 */
using AppFrameWork;
using TelbeTix;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Linq;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    public class MPP_PTX_CPX_POW_XCE_TIMEOUT : TCExecutionAbstract
    {
        //MPP_PTX_CPX_POW_XCE_TIMEOUT
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            bool bRetVal = true;
            return bRetVal;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Start_Service and Stop_Service bracket the capture whether or not the test is
            // selected.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coiltype = Global.DUTList;
                ObjComm.startTestCase_MPP(4, coiltype, MPP_TestCase_Phase.MPP);

                ObjComm.Pol_UserInteractions(TestAction.ColdPing);
                ObjComm.Pol_UserInteractions(TestAction.WarmPing, coiltype);
                ObjComm.waitforvalidMsgs(10, Host.ucWaittimeforvalidmsg, ObjComm.iFWmsupdateCount);
                
                // Only one helper is added per run. If the test is not selected, nothing is added
                // here.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Empty, coiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }


        public override bool ValidateTest()
        {
            bool bRetVal = false;


            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated. The next line re-applies the object's own
                // result after the sub-results are added.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list fails the whole test with a setup message instead of
                // running any sub-check.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }

            return bRetVal;

        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            QITestResult paramTestResPowTrans = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", (int)ComplianceSubtestEnum.STC1);
            QITestResult paramTestResTargetload = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", (int)ComplianceSubtestEnum.STC2);
            QITestResult testtResPtxRemotePwrSignal = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx remove power Signal", (int)ComplianceSubtestEnum.STC3);
            QITestResult testResPulseWidth = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ttimeout for last XCE packet", (int)ComplianceSubtestEnum.STC4);
            try
            {
                // A null phase fails STC1 at the bottom. Otherwise this phase's index later
                // anchors the search for the test-event phase.
                QIPhaseControl qIPhase_360_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Extended_Control_Error, 0);
                if (qIPhase_360_PT != null)
                {
                    // First() throws on an empty message list, and the exception is logged by the
                    // catch block below.
                    var loadRampEndAssertion = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_360_PT.qIMsgs.First().iMsgInd && x.msgType == MsgType.Load_Ramp_End);
                    if (loadRampEndAssertion != null)
                    {
                        var xceIdealAssertion = QiPktData.FWassersionMsgs.Find(X => X.iMsgInd > loadRampEndAssertion.iMsgInd && X.msgType == MsgType.XCE_IDEAL);
                        if (xceIdealAssertion != null)
                        {
                            // The XCE packet before the XCE_IDEAL assertion marks where the stable
                            // rectified values are read.
                            QIMsg ce_stablePacket = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_360_PT.qIMsgs, xceIdealAssertion);

                            if (ce_stablePacket != null)
                            {

                                double vrectmax = 0, vrectmin = 0, _Temp_measured_vrect_max = 0, _Temp_measured_vrect_min = 0;
                                double _Temp_measured_vrect_timestanp = 0;
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(ce_stablePacket.dStartTime, out vrectmax, out vrectmin, out _Temp_measured_vrect_max, out _Temp_measured_vrect_min, out _Temp_measured_vrect_timestanp);
                                double MinTolerance = 0, MaxTolerance = 0;
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out MinTolerance, out MaxTolerance);
                                // Passes only when strictly greater than MinTolerance.
                                paramTestResTargetload.UpdateTestResult(_Temp_measured_vrect_max > MinTolerance ? TestResult.PASS : TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(paramTestResTargetload, ce_stablePacket.GlobalPktIndex, _Temp_measured_vrect_min, _Temp_measured_vrect_min + _Temp_measured_vrect_timestanp, (paramTestResTargetload.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(_Temp_measured_vrect_min, Units.SECONDS));
                                testobj.AddTest(paramTestResTargetload, true);
                                // FindLast takes the final Extended_Control_Error packet after the
                                // stable packet, so the timeout is measured from the last control
                                // packet sent.
                                var packetpostXCE_TimeOut_CPX = qIPhase_360_PT.qIMsgs.FindLast(x => x.iMsgInd > ce_stablePacket.iMsgInd && x.msgType == MsgType.Extended_Control_Error);
                                if (packetpostXCE_TimeOut_CPX != null)
                                {
                                    double res = 0;
                                    // The TM phase is looked up from the power-transfer phase's
                                    // index and must contain a PropridatyTestEvent message.
                                    QIPhaseControl qIPowEventTest = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TM, qIPhase_360_PT.index, 0, MsgType.PropridatyTestEvent, 0);
                                    if (qIPowEventTest != null)
                                    {
                                        QIMsg packetcustompower = qIPowEventTest.qIMsgs.Find(x => x.msgType == MsgType.PropridatyTestEvent);
                                        // STC3 is passed as soon as the TM phase exists. If the
                                        // event message is missing, the else branch below sets the
                                        // same object to FAIL and adds it again.
                                        testtResPtxRemotePwrSignal.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testtResPtxRemotePwrSignal, qIPowEventTest.qIMsgs.First(), "Removed power signal at " + StaticHelpers.FormatTime(qIPowEventTest.qIMsgs.First().dStopTime, Units.SECONDS));
                                        testobj.AddTest(testtResPtxRemotePwrSignal, true);
                                        if (packetcustompower != null)
                                        {
                                            // res is in seconds, rounded to 3 places. Example:
                                            // stop 12.3456 minus header start 10.3001 gives
                                            // 2.0455, which rounds to 2.046 and passes.
                                            res = Math.Round(packetcustompower.dStopTime - packetpostXCE_TimeOut_CPX.dStartheaderTime, 3);

                                            // Rounding runs before the range check, so a raw
                                            // 2.1004 becomes 2.1 and passes, while 2.1006 becomes
                                            // 2.101 and fails.
                                            testResPulseWidth.UpdateTestResult(res >= 2 && res <= 2.1 ? TestResult.PASS : TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResPulseWidth, packetpostXCE_TimeOut_CPX.GlobalPktIndex, packetpostXCE_TimeOut_CPX.dStartheaderTime, packetcustompower.dStopTime, "Measured  txce_timeout is " + StaticHelpers.FormatTime(res, Units.MILLI) + ", Limit [2000ms ≤ txce_timeout ≤ 2100ms]");
                                            testobj.AddTest(testResPulseWidth, true);
                                            // The measurement is stored in milliseconds, for
                                            // example 2.046 s is stored as 2046.
                                            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.TTIMEOUT_LAST_XCE, packetpostXCE_TimeOut_CPX.dStartheaderTime.ToString(), res * 1000, Measurement_Unit.TIME, Measurement_Unit_Prefix.M));
                                        }
                                        else
                                        {
                                            // Reached when the TM phase exists but has no
                                            // PropridatyTestEvent message, so no timeout can be
                                            // measured.
                                            ObjComm.obj_MPPhelper.updateNoPK_pkDescription(testtResPtxRemotePwrSignal);
                                            testtResPtxRemotePwrSignal.UpdateTestResult(TestResult.FAIL);
                                            testobj.AddTest(testtResPtxRemotePwrSignal, true);
                                        }
                                    }
                                    else
                                    {
                                        // Reported when no TM phase with a test event follows the
                                        // power-transfer phase.
                                        testtResPtxRemotePwrSignal.UpdateTestDesc("PTx did not remove power signal, verify setup and rerun.", -1);
                                        testtResPtxRemotePwrSignal.UpdateTestResult(TestResult.FAIL);
                                        testobj.AddTest(testtResPtxRemotePwrSignal, true);
                                    }

                                }
                                else
                                {
                                    // Reported when no Extended_Control_Error packet follows the
                                    // stable packet, so the timeout has no start point.
                                    testtResPtxRemotePwrSignal.UpdateTestDesc("XCE packet was not found after target load, verify setup and rerun.", -1);
                                    testtResPtxRemotePwrSignal.UpdateTestResult(TestResult.FAIL);
                                    testobj.AddTest(testtResPtxRemotePwrSignal, true);
                                }
                            }
                            else
                            {
                                // Reported when no XCE packet precedes the XCE_IDEAL assertion.
                                paramTestResTargetload.UpdateTestDesc("XCE packet was not found before Power stabilises", -1);
                                paramTestResTargetload.UpdateTestResult(TestResult.FAIL);
                                testobj.AddTest(paramTestResTargetload, true);
                            }
                        }
                        else
                        {
                            // Reported when no XCE_IDEAL assertion follows the load ramp end.
                            paramTestResTargetload.UpdateTestDesc("Power transfer did not stabilize, verify setup and rerun.", -1);
                            paramTestResTargetload.UpdateTestResult(TestResult.FAIL);
                            testobj.AddTest(paramTestResTargetload, true);
                        }
                    }
                    else
                    {
                        // Reported when no Load_Ramp_End assertion follows the start of the
                        // power-transfer phase.
                        paramTestResTargetload.UpdateTestResult(TestResult.FAIL);
                        paramTestResTargetload.UpdateTestDesc("Load ramp was not complete, Verify setup and rerun", -1);
                        testobj.AddTest(paramTestResTargetload, true);
                    }
                }
                else
                {
                    paramTestResPowTrans.UpdateTestResult(TestResult.FAIL);
                    paramTestResPowTrans.UpdateTestDesc("PTx did not enter power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(paramTestResPowTrans, true);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged. Sub-results added before the throw remain on
                // testobj, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, (testCase.TestId + " --> ValidateSubtest()" + e));
            }

            return bRetVal;
        }
    }
}
