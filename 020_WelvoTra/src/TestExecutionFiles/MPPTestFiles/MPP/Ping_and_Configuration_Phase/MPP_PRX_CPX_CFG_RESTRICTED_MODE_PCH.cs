/*
 * Runs a restricted-mode check, but only for a receiver whose cloak-support query returns true.
 * The constructor registers short-ping identification and configuration with the extended
 * identification packet expected. ExecuteTestcase captures one batch of messages. ValidateTest
 * creates three sub-results and walks that capture in order: the 128 kHz and 360 kHz assertions,
 * then the hold-off packet, then the restricted-mode packets, then the switch to full mode.
 * START_INDEX is shared across all of these helpers, so each search begins where the previous
 * match was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using WelvoTra.MPP_Development;



namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase
{
    class MPP_PRX_CPX_CFG_RESTRICTED_MODE_PCH : TCExecutionAbstract
    {
        //Variable declaration for indexes
        private int START_INDEX = -1;
        private int STOP_INDEX = -1;

        /// <summary>
        /// There is one sub-result per check: itest1 for the hold-off time (it also receives both
        /// assertion statuses), itest2 for restricted mode and itest3 for the switch to full mode.
        /// They stay null until InitializeTestResults runs, which ValidateTest does before calling
        /// ValidateSubTest.
        /// </summary>
        private QITestResult itest1 = null;
        private QITestResult itest2 = null;
        private QITestResult itest3 = null;

        /// <summary>
        /// This flag is fixed at construction. When it is false, ExecuteTestcase starts no service
        /// and captures nothing, and ValidateTest leaves the test result untouched.
        /// </summary>
        private readonly bool IsRestrictedSupp = false;
        public MPP_PRX_CPX_CFG_RESTRICTED_MODE_PCH()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // The expected packet list is built around the extended identification packet and
            // registered for short-ping frequency in the identification and configuration phase,
            // so the capture is matched against that sequence.
            var expPktlst = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.Extended_Identification);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.ShortPingFrequency, Phase_Type.Identification_And_Configuration_Phase, expPktlst);
            IsRestrictedSupp = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.CloakSupport, null);
        }

        public override void PreExecutionCheck()
        {
        }
        public override bool ExecuteTestcase()
        {
            bool result = false;
            if (IsRestrictedSupp)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 223);


                // The wait scales with the number of selected test cases; for example, three
                // selected cases give three times the per-case wait in seconds.
                int time = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                // Starts scenario 4 for the current sub-test and waits for valid messages up to
                // the computed time. The captured messages become the single validation helper
                // that ValidateTest reads at index 0.
                ObjComm.startTestCase_MPP(4, MPP_Helper.subTestId);
                ObjComm.waitforvalidMsgs(10, time, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotSelected, testCase.TestResultObject.TestCoilType));
                // The service is stopped inside the same supported branch that started it.
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }

            return result;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
          
            bool result = false;
            if (IsRestrictedSupp)
            {
                // This must run before ValidateSubTest, which writes into all three sub-results.
                InitializeTestResults();
                if (qIvalidationhelpers.Count > 0)
                {

                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    // Re-applies the overall result after ValidateSubTest has passed the
                    // sub-results to UpdateMainTestRes.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // An empty list means ExecuteTestcase stored no capture, so the test is marked
                    // incomplete rather than failed.
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }

            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            try
            {

                var su128KHzMsg = QiPktData.tcParams._128kHzAssertion;
                var su360KHzMsg = QiPktData.tcParams._360kHzAssertion;
                STOP_INDEX = QiPktData.tcParams.TestStopInd;
                bool _Res = false;

                //1. Verifying 128 KHz ASSERTION
                _Res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, su128KHzMsg, ref START_INDEX, "128kHz");
                // A failed assertion ends validation early. The finally block still posts the
                // sub-results, with itest2 and itest3 left without a result.
                if (!_Res)
                {
                    return result;
                }

                //2. Verifying 360 KHz ASSERTION
                _Res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, su360KHzMsg, ref START_INDEX, "360kHz");
                if (!_Res)
                {
                    return result;
                }
                //3. Verifying hold off time
                Verify_PCH_value(QiPktData);

                //4. Verifying restricted mode
                var Response = verify_restricted_mode(QiPktData);

                //5. Verifying full mode with interruption 
                if (Response)
                {
                    QIMsg msgrp8;
                    QIMsgElement ele;
                    // This is reached only when restricted mode was confirmed. If an
                    // end-power-transfer packet whose upper-byte reason decodes to 11 lies between
                    // the cursor and the stop index, the interrupted path is chosen; otherwise the
                    // renegotiation path is checked. This search does not move START_INDEX.
                    msgrp8 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.End_Power_Transfer, MsgDecodedEnum.EPT_UpperByteReason, 11, out ele, START_INDEX, STOP_INDEX, isAssertionNeeded: true);
                    if (msgrp8 == null)
                    {
                        itest3.UpdateTestDesc("Without Power Interuption");
                        Verify_Full_mode_without_interuption(QiPktData);
                    }
                    else
                    {
                        itest3.UpdateTestDesc("With Power Interuption");
                        Verify_Full_mode_with_interuption(QiPktData);
                    }
                }
            }
            catch (Exception _Ex)
            {
                // Exceptions are only logged, and the finally block still posts whatever the
                // sub-results hold.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + _Ex);
            }
            finally
            {
                // Runs on every exit, including the early returns after a failed assertion, so the
                // main result receives all three sub-results.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3 });
            }

            return result;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        //Create test results
        private void InitializeTestResults()
        {
            // The numbers 1 to 3 order the sub-results. The 20 ms limit in the first title matches
            // the comparison in Verify_PCH_value.
            itest1 = new QITestResult("Verify Power Control Hold-Off time, limit[≥ 20ms]", 1);
            itest2 = new QITestResult("Verify the MPP is initially on Restricted Mode", 2);
            itest3 = new QITestResult("Validate mode switching from Restricted to Full Mode", 3);
        }
        //Verify the hold off time
        private void Verify_PCH_value(QIvalidationhelper QiPktData)
        {
            // Looks for the hold-off packet after the assertion cursor. When it is found,
            // map_update_itest moves START_INDEX to it, so the restricted-mode search starts at
            // the hold-off packet.
            var pchMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Power_Control_Hold_off, StartInd: START_INDEX, EndInd: STOP_INDEX, isAssertionNeeded: true);
            if (pchMsg != null)
            {

                map_update_itest(pchMsg, itest1, string.Format("PCH: {0}", pchMsg.dStartTime));
                var Power_ControlHoldOffTime = pchMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.PowerControlHol_OffTime_DecodedVal).DecodedVal;

                itest1.UpdateTestDesc(string.Format("PCH value: {0}ms", Power_ControlHoldOffTime));

                // The limit is inclusive: 20 ms passes and 19 ms fails. The measurement below is
                // recorded in milliseconds for either outcome.
                if (Power_ControlHoldOffTime >= 20)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("[FAIL]: PCH value is not within the limit");
                }

                //mesurement update
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PCH_DEC_VALUE, pchMsg.dStartTime, Power_ControlHoldOffTime, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));

            }
            else
            {
                // A missing packet is reported as incomplete rather than failed, and no
                // measurement is recorded.
                itest1.UpdateTestResult(TestResult.INCOMPLETE);
                itest1.UpdateTestDesc("[INC]: PCH packet not found.");
            }
        }

        //utility to extract start and stop time index of the 'PCH' packet.
        private void map_update_itest(AppFrameWork.QIMsg msg, QITestResult testobj, string desc = "")
        {
            // A null message is ignored and the cursor stays where it was. Otherwise START_INDEX
            // jumps to the message index, which keeps the ordered searches in the verify methods
            // moving forward.
            if (msg != null)
            {
                START_INDEX = msg.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, msg, desc);
            }
        }

        // Verify the filer mode to be in restricted mode
        private bool verify_restricted_mode(QIvalidationhelper QiPktData)
        {
            // Restricted mode is confirmed by a coil efficiency packet followed by a single-byte
            // received power packet, and the second search starts at the first packet's index. The
            // method returns true only when both are found, and only then does ValidateSubTest go
            // on to the full-mode checks.
            bool status = false;
            var CE_MSG = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.CoilEfficiency, START_INDEX, STOP_INDEX);
            if (CE_MSG != null)
            {
                map_update_itest(CE_MSG, itest2);
                itest2.UpdateTestDesc(string.Format("CE: {0}s", CE_MSG.dStartTime));
                var RP8_MSG = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SingleByteReceivePower, START_INDEX, STOP_INDEX);
                if (RP8_MSG != null)
                {
                    map_update_itest(RP8_MSG, itest2);
                    itest2.UpdateTestDesc(string.Format("RP8: {0}s", RP8_MSG.dStartTime));
                    status = true;
                    itest2.UpdateTestResult(TestResult.PASS);
                    // Only the time of the received power packet is recorded; the value is fixed
                    // at 0 with no unit.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.READINGS_AFTER_CE, RP8_MSG.dStartTime, 0, Measurement_Unit.None, Measurement_Unit_Prefix.None));
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("[INC]:RP8 packet not found.");
                }
            }
            else
            {
                // Without a coil efficiency packet this sub-result fails, whereas a missing
                // hold-off packet only gives incomplete.
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("PRx did not enter restricted mode");
            }
            return status;

        }
        //Verify the mode to be full mode [reneg, XCE, PLA]
        private bool Verify_Full_mode_without_interuption(QIvalidationhelper QiPktData)
        {
            // Checks a chain of three packets: a renegotiation request, then an extended ID reply,
            // then the packet typed ConfigRestrictedMode (reported as PLA). Each is searched from
            // the previous match through map_update_itest. PASS needs all three; a missing
            // renegotiation gives INCOMPLETE, and a missing later packet gives FAIL.
            bool status = false;
            var reneg_MSG = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.RenegotiationRequest, START_INDEX, STOP_INDEX);
            if (reneg_MSG != null)
            {
                map_update_itest(reneg_MSG, itest3);
                itest3.UpdateTestDesc(string.Format("Renegotiate: {0}s", reneg_MSG.dStartTime));
                var xce_MSG = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.ExtendedIDReply, START_INDEX, STOP_INDEX);
                if (xce_MSG != null)
                {
                    map_update_itest(xce_MSG, itest3);
                    itest3.UpdateTestDesc(string.Format("XCE: {0}s", xce_MSG.dStartTime));
                    var pla_MSG = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.ConfigRestrictedMode, START_INDEX, STOP_INDEX);
                    if (pla_MSG != null)
                    {
                        map_update_itest(pla_MSG, itest3);
                        itest3.UpdateTestDesc(string.Format("PLA: {0}s", pla_MSG.dStartTime));
                        status = true;
                        itest3.UpdateTestResult(TestResult.PASS);
                        itest3.UpdateTestDesc("PRx switched from restricted to full mode.");
                        // As in the restricted-mode check, only the time of the last packet is
                        // recorded, with the value 0.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.READINGS_AFTER_PCH, pla_MSG.dStartTime, 0, Measurement_Unit.None, Measurement_Unit_Prefix.None));
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.FAIL);
                        itest3.UpdateTestDesc("[FAIL]:PLA packet not found.");
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    itest3.UpdateTestDesc("[FAIl]:XCE packet not found.");
                }
            }
            else
            {
                itest3.UpdateTestResult(TestResult.INCOMPLETE);
                itest3.UpdateTestDesc("Failed to switch from restricted mode to full mode");
            }
            return status;

        }

        //Verify the mode to be full mode [reping, XID]
        private bool Verify_Full_mode_with_interuption(QIvalidationhelper QiPktData)
        {
            // On the interrupted path, the code first finds an operating-frequency assertion of
            // type flow025 at short ping frequency. The reping sets START_INDEX directly rather
            // than through map_update_itest, so it is not mapped into itest3.
            bool status = false;
            var reping_MSG = ObjComm.obj_MPPhelper.GetOpFreqAssertionMsg(QiPktData.allmgs, MsgType.flow025, OperatingFrequency.ShortPingFrequency, START_INDEX, STOP_INDEX);
            if (reping_MSG != null)
            {
                START_INDEX = reping_MSG.iMsgInd;
                QIMsg xid_MSG;
                QIMsgElement ele;
                // The search for an extended identification packet whose restricted field decodes
                // to 0 starts at the reping index, so a matching packet from before the reping is
                // not accepted. ele receives the matched element, whose decoded value is recorded
                // below.
                xid_MSG = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Extended_Identification, MsgDecodedEnum.XID_Restricted, 0.0, out ele, START_INDEX, STOP_INDEX);
                if (xid_MSG != null)
                {
                    map_update_itest(xid_MSG, itest3);
                    itest3.UpdateTestDesc(string.Format("XID: {0}s", xid_MSG.dStartTime));
                    status = true;
                    itest3.UpdateTestResult(TestResult.PASS);
                    itest3.UpdateTestDesc("PRx switched from restricted to full mode.");
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.READINGS_AFTER_SHORT_PING, xid_MSG.dStartTime, ele.DecodedVal, Measurement_Unit.None, Measurement_Unit_Prefix.None));
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    itest3.UpdateTestDesc("[FAIl]:XID packet with Restricted bit = 0 not found.");
                }
            }
            else
            {
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc("[FAIl]:Reping was not found.");
            }
            return status;
        }

    }
}
