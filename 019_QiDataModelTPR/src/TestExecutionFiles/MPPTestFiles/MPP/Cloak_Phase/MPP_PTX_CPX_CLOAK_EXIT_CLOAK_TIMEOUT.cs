/*
 * Checks the cloak-timeout exit, where cloak ends because the timeout expires and power is then
 * removed. ExecuteTestcase starts the MPP sequence when the test is selected, runs the pre-packet
 * and motion-removal interactions and stores the captured messages in one helper. ValidateSubTest
 * takes the last cloak phase and confirms the tester sent an end-power-transfer packet with no
 * tester traffic after it. It then finds the framework's cloak-exit assertion and measures from
 * the ping phase to the following power-off phase. Finally it checks the operating frequency
 * reported after power removal.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    public class MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TIMEOUT : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            // The service opens before the selection check and closes on every path, so an
            // unselected test records nothing for validation.
            this.ObjComm.Start_Service(this.testCase.TestId, null, false, (int)MPP_Helper.ENUMAPPWindowsPOP_tbl.Default_MPP_Setup);

            //execute the selected test case

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil = (CoilType)MultiPP_TBase.gsCoil;

                this.ObjComm.startTestCase_MPP(4, coil, MPP_TestCase_Phase.Extd_Id_Neg, true, true, null, 0, 0, false, true);

                // execute pre packet configuration 
                this.ObjComm.Pol_UserInteractions(TestAction.TPR_Pre_Packet_Configuration, CoilType.NTCoil);

                //Get the User Interactions
                this.ObjComm.Pol_UserInteractions(TestAction.PRU_Motion_Removal, coil, true, true);

                this.ObjComm.waitforvalidMsgs();

                // Only one helper is stored; ValidateTest passes the first entry, if any, to
                // ValidateSubTest.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_01, coil));
            }
            this.ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;

            if (this.qIvalidationhelpers.Count > 0)
                this.ValidateSubTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            // The four result items are created outside the try block, and each is added to
            // testobj only on the branch that judges it.
            QITestResult qiRes_cloakPhase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Cloak Phase", 1);
            QITestResult qiRes_cloakPhaseSetup = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify cloakphase with TPR ASK mute", 2);
            QITestResult qiRes_tCloakTimeout = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify tCloakTimeout", 3);
            QITestResult qiRes_PwrStatus = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify FOP range after power signal removal", 4);
            try
            {
                // The last cloak phase in the capture is used, so earlier cloak phases in the same
                // run are ignored.
                QIPhaseControl qIPhases_clk = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.PhaseMPPCloakPTx);

                if (qIPhases_clk != null)
                {
                    QIMsg EOP = qIPhases_clk.qIMsgs.Find(x => (int)x.msgType == ((int)MsgType.ENDPOWERTRANSFERPacket) && x.IsTesterMsg);

                    if (EOP != null)
                    {
                        // Any tester message after the end-power-transfer packet in the same cloak
                        // phase counts as traffic; finding one marks the setup item Invalid and
                        // maps to that message, while none passes and maps to the
                        // end-power-transfer packet.
                        QIMsg PRULost = qIPhases_clk.qIMsgs.Find(x => x.iMsgInd > EOP.iMsgInd && x.IsTesterMsg);

                        qiRes_cloakPhaseSetup.UpdateTestResult(PRULost == null ? TestResult.PASS : TestResult.Invalid);

                        this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qiRes_cloakPhaseSetup, PRULost == null ? EOP : PRULost,
                                                                (qiRes_cloakPhaseSetup.TestResult == TestResult.Invalid ? "TPR failed to mute ASK" : "TPR muted ASK"));

                        testobj.AddTest(qiRes_cloakPhaseSetup);

                        // The exit marker is the first framework assertion message of the
                        // in-assertion type indexed after the cloak phase's last message; Last()
                        // throws on an empty phase, which the catch below logs.
                        AppFrameWork.AssersionMsg cloakExit = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhases_clk.qIMsgs.Last().iMsgInd && (int)x.msgType == (int)MsgType.InAssertionStatePacket);

                        if (cloakExit != null)
                        {
                            // Picks the last ping phase after the cloak phase that holds at least
                            // one message indexed before the exit assertion.
                            QIPhaseControl pingPhase = QiPktData.QIPhaseControl.FindLast(x => x.index > qIPhases_clk.index
                                                                                     && x.qIMsgs.Find(y => y.iMsgInd < cloakExit.iMsgInd) != null
                                                                                     && x.PhaseType == Phase_Type.Ping_Phase);

                            if (pingPhase != null)
                            {
                                // The first power-off phase after that ping phase ends the
                                // measured interval.
                                QIPhaseControl nextPhase = QiPktData.QIPhaseControl.Find(x => x.index > pingPhase.index && x.PhaseType == Phase_Type.PhasePr_Off);

                                if (nextPhase != null)
                                {
                                    // Despite the names, the first FSK ping in that phase and the
                                    // first power-packet-with-communication message of the
                                    // power-off phase are used; if either is absent the
                                    // timeout result is marked Invalid.
                                    QIMsg lastPingPacket = pingPhase.qIMsgs.Find(x => x.msgType == MsgType.FSKPingPacket);

                                    QIMsg lastPrOff = nextPhase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.PPWithComPacket);

                                    // Returns early, so the frequency check is skipped when either
                                    // end of the interval is missing.
                                    if (lastPingPacket == null || lastPrOff == null)
                                    {
                                        qiRes_tCloakTimeout.UpdateTestResult(TestResult.Invalid);

                                        qiRes_tCloakTimeout.UpdateTestDesc("Ping or power packet was not found for T-cloak measurement, verify & rerun");

                                        testobj.AddTest(qiRes_tCloakTimeout);

                                        return retVal;
                                    }

                                    // The interval runs from the ping packet's start to the power
                                    // packet's stop and includes both the cloak timeout and the
                                    // termination time; the code treats it as seconds.
                                    double tCloakTimeout = lastPrOff.dStopTime - lastPingPacket.dStartTime;

                                    // The pass window is 0.200 to 0.238 inclusive; for example
                                    // 0.225 passes, while 0.240 or 0.195 fails.
                                    qiRes_tCloakTimeout.UpdateTestResult((tCloakTimeout >= 0.2) && (tCloakTimeout <= (0.210 + 0.028)) ? TestResult.PASS : TestResult.FAIL);

                                    this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qiRes_tCloakTimeout, lastPingPacket.GlobalPktIndex, lastPingPacket.dStartTime, lastPrOff.dStopTime,
                                                                                                "Measured tCLoackTimeout + Tterminate is " + tCloakTimeout.FormatTime(Units.mSec) + ", \nLimit [(200ms ≤ Tcloaktimeout ≤ 250ms) +(Tterminate <=28ms) ]");

                                    testobj.AddTest(qiRes_tCloakTimeout);

                                    // The interval is stored in milliseconds with the milli
                                    // prefix, so 0.225 is recorded as 225, keyed by the ping's
                                    // start time as text.
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP,
                                            lastPingPacket.dStartTime.ToString(),
                                            tCloakTimeout * 1000,
                                            Measurement_Unit.Second,
                                            Measurement_Unit_Prefix.m));

                                    // The post-removal ping phase is searched from the power-off
                                    // phase's index and must contain an FSK ping packet.
                                    QIPhaseControl postCloakPingPhase = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, nextPhase.index, 0, MsgType.FSKPingPacket);

                                    if (postCloakPingPhase != null)
                                    {
                                        // The frequency comes from the first
                                        // reference-operating-frequency assertion indexed after
                                        // the cloak exit, which can come before the post-removal
                                        // ping phase.
                                        AppFrameWork.AssersionMsg refOp = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > cloakExit.iMsgInd && (int)x.msgType == (int)MsgType.RI_DTX_RefOperatingFrequency);

                                        if (refOp != null)
                                        {
                                            // The frequency is rounded to one decimal before the
                                            // window check; for example 127.44 rounds to 127.4 and
                                            // fails, while 127.46 rounds to 127.5 and passes,
                                            // since both bounds are inclusive.
                                            double fop = Math.Round(refOp.F_operatingFreq_kHz, 1);

                                            qiRes_PwrStatus.UpdateTestResult((fop >= (128 - 0.5)) && (fop <= (128 + 0.5)) ? TestResult.PASS : TestResult.FAIL);

                                            this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qiRes_PwrStatus, refOp, "Fop range is " + fop + "kHz. Expected limit[127.5 < FOP < 128.5]kHz.");
                                        }
                                        else
                                        {
                                            qiRes_PwrStatus.UpdateTestResult(TestResult.Invalid);

                                            qiRes_PwrStatus.UpdateTestDesc("Fop Data was not found after Detach, verify & rerun");
                                        }

                                    }
                                    else
                                    {
                                        qiRes_PwrStatus.UpdateTestResult(TestResult.Invalid);

                                        qiRes_PwrStatus.UpdateTestDesc("Ping phase was not found after (Tcloaktimeout + Tterminate)");
                                    }

                                    // The frequency item is added whether it passed, failed or was
                                    // Invalid.
                                    testobj.AddTest(qiRes_PwrStatus);

                                }
                                else
                                {
                                    // A ping phase with no power-off phase after it leaves the
                                    // timeout unmeasured, so the item is Invalid and the frequency
                                    // check is skipped.
                                    qiRes_tCloakTimeout.UpdateTestDesc("Power signal was not removed after T-cloak, verify & rerun");

                                    qiRes_tCloakTimeout.UpdateTestResult(TestResult.Invalid);

                                    testobj.AddTest(qiRes_tCloakTimeout);
                                }

                            }
                            else
                            {
                                qiRes_tCloakTimeout.UpdateTestDesc("Ping was not found at T-cloak end, verify & rerun");

                                qiRes_tCloakTimeout.UpdateTestResult(TestResult.Invalid);

                                testobj.AddTest(qiRes_tCloakTimeout);
                            }
                        }
                        else
                        {
                            qiRes_tCloakTimeout.UpdateTestResult(TestResult.Invalid);

                            qiRes_tCloakTimeout.UpdateTestDesc("Cloak exit sequence not found, verify setup and rerun");

                            testobj.AddTest(qiRes_tCloakTimeout);
                        }
                    }
                    else
                    {
                        // Without the tester's end-power-transfer packet, none of the later timing
                        // or frequency checks run.
                        qiRes_cloakPhaseSetup.UpdateTestResult(TestResult.Invalid);

                        qiRes_cloakPhaseSetup.UpdateTestDesc("Cloak packet was not found, verify setup and rerun");

                        testobj.AddTest(qiRes_cloakPhaseSetup);
                    }

                }
                else
                {
                    qiRes_cloakPhase.UpdateTestResult(TestResult.Invalid);

                    qiRes_cloakPhase.UpdateTestDesc("Cloak Phase sequence was not found, verify setup and rerun");

                    testobj.AddTest(qiRes_cloakPhase);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test ID prefix and swallowed; items added before
                // the failure stay in testobj and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_10_5_4_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TIMEOUT --> ValidateSubtest()" + ex);
            }
            return retVal;
        }
    }
}
