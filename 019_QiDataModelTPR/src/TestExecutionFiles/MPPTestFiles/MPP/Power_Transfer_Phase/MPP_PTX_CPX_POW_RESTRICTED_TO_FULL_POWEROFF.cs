/*
 * Runs one MPP power transfer test with a CPx type 2 coil, then grades the captured packet log.
 * ExecuteTestcase brackets the capture with Start_Service and Stop_Service, swaps the coil, waits
 * for messages and stores one QIvalidationhelper. ValidateTest passes the first stored helper to
 * ValidateSubTest. ValidateSubTest searches the helper's QIPhaseControl list in index order. It
 * finds the power transfer phase, an earlier and a later identification phase holding XID, the
 * end-of-transfer request and the re-ping after it. Each check fills a QITestResult that is
 * attached to the parent result, so ExecuteTestcase must run before ValidateTest.
 */
using System;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    /// <summary>
    /// Execution and validation share data only through the inherited qIvalidationhelpers list and
    /// testCase.TestResultObject.
    /// </summary>
    public class MPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWEROFF : TCExecutionAbstract
    {

        /// <summary>
        /// No setup is needed before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Validation is never blocked; this check passes unconditionally.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool hasExecutionErrors = false;
            // The service starts before the selection check, so Stop_Service below runs for
            // selected and unselected cases alike.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected case captures nothing and leaves qIvalidationhelpers empty, which
            // makes ValidateTest report InValidate.
            if (testCase.TestResultObject.m_IsSelected )
            {
                CoilType m_coiltype = CoilType.CPxType2;
                // Test case 11 is started in the power transfer phase with the type 2 coil. The
                // type 1 coil is disconnected before the type 2 coil is connected.
                ObjComm.startTestCase_MPP(11, m_coiltype, MPP_TestCase_Phase.Power_Transfer_Phase);
                ObjComm.Pol_UserInteractions (TestAction.DisconnectCoil, CoilType.CPxType1);
                ObjComm.Pol_UserInteractions (TestAction.ConnectCoil, m_coiltype);
                // Waits on the captured messages, passing the framework's current update count,
                // before the snapshot below is taken.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount);
                // Exactly one helper is stored per selected run, tagged NA with the coil type;
                // ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA , m_coiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // hasExecutionErrors is never set, so a run that completes returns false.
            return hasExecutionErrors;
        }


        public override bool ValidateTest()
        {
            bool hasValidationErrors = false;
            
            // An empty list means execution was skipped or captured nothing; the else branch then
            // reports InValidate with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Sub-results are added to the object inside ValidateSubTest; the object's current
                // result is then passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.InValidate);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
            }
            return hasValidationErrors;
        }

        /// <summary>
        /// Works through a chain of lookups in which most checks depend on phases found by earlier
        /// ones. A missing phase ends its branch with an InValidate or FAIL entry and skips the
        /// checks that depend on it. The return value is never changed from false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool hasValidationErrors = false;
            
            // All eight sub-results are built up front with a title and a number, but each is
            // added to testobj only on a branch that reaches it. A run therefore usually reports
            // fewer than eight.
            QITestResult Test_ID_128 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult Test_ID_360 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult Test_ID360Sequence_Preoff = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX remove power signal and reping at 360kHz", 2);
            QITestResult Test_360_PowerTransferStability = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer stability", 3);
            QITestResult Test_360_PowerTargetLoad = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", 7);
            QITestResult Test_360_CE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase MPP_ACK response", 3);
            QITestResult Test_EPTRST = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/RST packet", 4);
            QITestResult Test4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify removing power signal and re-ping", 5);
            

            try
            {
                // With no phases captured at all, only Test_ID_128 is reported, as InValidate.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    // When no incomplete power transfer phase with a CE packet exists, the last
                    // phase's index becomes the search bound, so the identification search still
                    // covers the whole log.
                    QIPhaseControl ptPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PTPhaseIncmpt, 0, 0, MsgType.uS_CE);
                    int ptPhase_index = ptPhase != null ? ptPhase.index : QiPktData.QIPhaseControl.Last().index;

                    int qIPhase_ID_360 = 0;
                    // The 360kHz phase is the last identification phase at or before the power
                    // transfer phase that contains an XID message. Example: a power transfer phase
                    // at index 9 with XID-bearing identification phases at 2 and 7 gives 360kHz =
                    // 7.
                    QIPhaseControl identificationPhase_360kHz = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.extnd_XID) != null);
                    qIPhase_ID_360 = identificationPhase_360kHz != null ? identificationPhase_360kHz.index : QiPktData.QIPhaseControl.Last().index;

                    // The 128kHz phase is the last XID-bearing identification phase strictly
                    // before the 360kHz one; in the example above it is index 2.
                    QIPhaseControl identificationPhase_128kHz = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360 && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.extnd_XID) != null);

                    // If only one XID-bearing identification phase exists, it is treated as the
                    // 128kHz sequence and the 360kHz check reports "not found".
                    if (identificationPhase_128kHz == null)
                    {
                        identificationPhase_128kHz = identificationPhase_360kHz;
                        identificationPhase_360kHz = null;
                    }
                    //Validate identification Phase at 128 kHz
                    if (identificationPhase_128kHz != null)
                    {                                       
                        // The ID packet is checked first; the XID lookup and check run only when
                        // it exists, and both feed the same Test_ID_128 result.
                        QIMsg id128kHz = ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase_128kHz.qIMsgs, MsgType.Extnded_ID_PRU, MsgDecodedEnum.ID, -1);
                        if (id128kHz != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(Test_ID_128, id128kHz);
                            QIMsg xId128kHz = ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase_128kHz.qIMsgs, MsgType.extnd_XID, MsgDecodedEnum.MPP_XID, 1);

                            if (xId128kHz != null)
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(Test_ID_128, xId128kHz);
                            else
                            {
                                Test_ID_128.UpdateTestResult(TestResult.InValidate);
                                Test_ID_128.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            Test_ID_128.UpdateTestResult(TestResult.InValidate);
                            Test_ID_128.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                        }

                        // The mapping window runs from the first message start to the last message
                        // stop of the phase and is applied whether or not the packets were found.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_ID_128, identificationPhase_128kHz.qIMsgs.First().GlobalPktIndex, identificationPhase_128kHz.qIMsgs.First().dStartTime, identificationPhase_128kHz.qIMsgs.Last().dStopTime);
                        testobj.AddTest(Test_ID_128, true);

                        // A configuration phase holding REQ_xCPx_CAP_PTU, followed by a
                        // negotiation phase holding uS_PTU_Pwr_Trfr, is taken as proof that power
                        // was removed and re-pinged. Missing either one gives InValidate with a
                        // different description.
                        QIPhaseControl configrationPhase128kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, identificationPhase_128kHz.index, 0, MsgType.REQ_xCPx_CAP_PTU);
                        if (configrationPhase128kHz != null)
                        {
                            QIPhaseControl ePhase128kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.NgtnPhase, configrationPhase128kHz.index, 0, MsgType.uS_PTU_Pwr_Trfr);

                            if (ePhase128kHz != null)
                            {
                                Test_ID360Sequence_Preoff.UpdateTestResult(TestResult.PASS);
                                Test_ID360Sequence_Preoff.UpdateTestDesc("PTx removed Power signal and reping at 360kHz");
                                // The window spans from the configuration phase's first message
                                // start to the negotiation phase's first message stop.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_ID360Sequence_Preoff, configrationPhase128kHz.qIMsgs.First().GlobalPktIndex, configrationPhase128kHz.qIMsgs.First().dStartTime, ePhase128kHz.qIMsgs.First().dStopTime);
                            }
                            else
                            {
                                Test_ID360Sequence_Preoff.UpdateTestDesc("PTx is failed to reping in 360kHz, verify setup and rerun");
                                Test_ID360Sequence_Preoff.UpdateTestResult(TestResult.InValidate);
                            }
                        }
                        else
                        {
                            Test_ID360Sequence_Preoff.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            Test_ID360Sequence_Preoff.UpdateTestResult(TestResult.InValidate);
                        }
                        testobj.AddTest(Test_ID360Sequence_Preoff, true);

                    }
                    else
                    {
                        Test_ID_128.UpdateTestResult(TestResult.InValidate);
                        Test_ID_128.UpdateTestDesc("PTx did not enter identification and configuration phase, verify setup and rerun.");
                        testobj.AddTest(Test_ID_128, true);
                    }
                    //Validate identification Phase at 360 kHz
                    if (identificationPhase_360kHz != null)
                    {                        
                        // Same ID then XID order as the 128kHz check, with an extra PCH packet
                        // check once both are present.
                        QIMsg id360kHz = ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase_360kHz.qIMsgs, MsgType.Extnded_ID_PRU, MsgDecodedEnum.ID, -1);
                        if (id360kHz != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(Test_ID_360, id360kHz);
                            QIMsg xId360kHz = ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase_360kHz.qIMsgs, MsgType.extnd_XID, MsgDecodedEnum.MPP_XID, 1);
                            if (xId360kHz != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(Test_ID_360, xId360kHz);
                                // The PTMCH field of the PCH packet found in this phase decides
                                // the result. If the packet has no such field, Test_ID_360 keeps
                                // whatever the verify calls left on it.
                                QIMsg pchInIdenti = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(identificationPhase_360kHz, MsgType.prg_PTU, 1);
                                if (pchInIdenti != null)
                                {
                                    QIMsgElement restField = pchInIdenti.iMsgElements.GetMsgElement(MsgDecodedEnum.PTMCH);
                                    if (restField != null)
                                    {
                                        // Only a decoded value of exactly 20 passes; any other
                                        // value is InValidate, and the value is reported in ms
                                        // either way.
                                        if (restField.DecodedVal == 20)
                                            Test_ID_360.UpdateTestResult(TestResult.PASS);
                                        else
                                            Test_ID_360.UpdateTestResult(TestResult.InValidate);
                                        Test_ID_360.UpdateTestDesc(" PRX PCH off value " + string.Format("{0}ms.", restField.DecodedVal));
                                    }
                                }
                                else
                                {
                                    Test_ID_360.UpdateTestResult(TestResult.InValidate);
                                    Test_ID_360.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.");
                                }
                            }
                            else
                            {
                                Test_ID_360.UpdateTestResult(TestResult.InValidate);
                                Test_ID_360.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                            }

                        }
                        else
                        {
                            Test_ID_360.UpdateTestResult(TestResult.InValidate);
                            Test_ID_360.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                        }
                        
                        // The mapping covers the whole 360kHz identification phase, first message
                        // start to last message stop.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_ID_360, identificationPhase_360kHz.qIMsgs.First().GlobalPktIndex, identificationPhase_360kHz.qIMsgs.First().dStartTime, identificationPhase_360kHz.qIMsgs.Last().dStopTime);
                        testobj.AddTest(Test_ID_360, true);
                    }
                    else
                    {
                        Test_ID_360.UpdateTestResult(TestResult.InValidate);
                        Test_ID_360.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                        testobj.AddTest(Test_ID_360, true);
                    }

                    // The stability, target load, EPT/RST and re-ping checks all need the power
                    // transfer phase; without it only the stability entry is reported.
                    if (ptPhase != null)
                    {
                        // Takes the last load-ramp-end assertion whose message index lies strictly
                        // between the first and last messages of the power transfer phase.
                        AssersionMsg loadRampEnd = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > ptPhase.qIMsgs.First().iMsgInd && x.msgType == MsgType.mpp_LDR_end && x.iMsgInd < ptPhase.qIMsgs.Last().iMsgInd);
                        if (loadRampEnd != null)
                        {
                            // Stability is the first xcvideal assertion after that ramp end,
                            // searched across all assertions rather than only within the phase.
                            AssersionMsg ce_ideal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEnd.iMsgInd && x.msgType == MsgType.xcvideal);
                            if (ce_ideal != null)
                            {
                                Test_360_PowerTransferStability.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_360_PowerTransferStability, ce_ideal, "Power stabilized at " + ce_ideal.dStartTime.FormatTime(Units.MILLI) + ".");
                                testobj.AddTest(Test_360_PowerTransferStability, true);

                                // The target load check is measured from the CE packet that
                                // precedes the ideal assertion.
                                QIMsg cePkt = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(ptPhase.qIMsgs, ce_ideal);
                                if (cePkt != null)
                                {
                                    double min = 0, avg = 0, max, stablestart, Chk_PerValue, TarValue, measuringinterval;
                                    // Stable rectified values are read from the CE packet's start
                                    // time, and a threshold is derived from the 5 and 5 tolerance
                                    // arguments.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(cePkt.dStartTime, out stablestart, out max, out min, out avg, out measuringinterval);
                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out Chk_PerValue, out TarValue);
                                    
                                    // Passes only when the minimum is strictly above the
                                    // threshold; an equal minimum is InValidate.
                                    Test_360_PowerTargetLoad.UpdateTestResult(min > Chk_PerValue ? TestResult.PASS : TestResult.InValidate);
                                    // The mapping window starts at avg and spans
                                    // measuringinterval, and the description formats avg as
                                    // milliseconds.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_360_PowerTargetLoad,
                                        cePkt.GlobalPktIndex, avg,
                                        avg + measuringinterval,
                                        (Test_360_PowerTargetLoad.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + avg.FormatTime(Units.MILLI));

                                }
                                else
                                {
                                    Test_360_PowerTargetLoad.UpdateTestDesc("CE packet was not found before Power stabilises");
                                    Test_360_PowerTargetLoad.UpdateTestResult(TestResult.InValidate);
                                }
                                testobj.AddTest(Test_360_PowerTargetLoad, true);

                                // The EPT/RST and re-ping checks run only if the power transfer
                                // phase holds at least one CE packet before the ideal assertion;
                                // otherwise Test_360_CE is the entry reported.
                                var ce_within_LR = ptPhase.qIMsgs.FindAll(x => x.iMsgInd < ce_ideal.iMsgInd && x.msgType == MsgType.uS_CE);
                                if (ce_within_LR.Count > 0)
                                {
                                    // The stop request must appear in a permanent power transfer
                                    // phase found after the power transfer phase's index.
                                    QIPhaseControl permanentPT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.P_PwrTrfr, ptPhase.index, 0, MsgType.uS_REQ_STOP);
                                    if (permanentPT_Phase != null)
                                    {
                                        QIMsg eptRst = permanentPT_Phase.qIMsgs.Find(x => x.msgType == MsgType.uS_REQ_STOP);
                                        // Only a stop reason decoding to 11 counts as the tester's
                                        // EPT/RST; any other reason is InValidate and the re-ping
                                        // check is skipped.
                                        if (eptRst.iMsgElements.GetMsgElement(MsgDecodedEnum.ReqStopRsn).DecodedVal == 11)
                                        {
                                            Test_EPTRST.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_EPTRST, eptRst, "Tester sent EPT/rst packet.");
                                            testobj.AddTest(Test_EPTRST, true);

                                            // The re-ping is the next identification and
                                            // configuration phase holding REQ_xCPx_CAP_PTU; that
                                            // message's start time ends the Tterminate interval.
                                            QIPhaseControl powerTransferEnd = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, permanentPT_Phase.index, 0, MsgType.REQ_xCPx_CAP_PTU);
                                            if (powerTransferEnd != null)
                                            {
                                                QIMsg ePhase_ePow = powerTransferEnd.qIMsgs.Find(x => x.msgType == MsgType.REQ_xCPx_CAP_PTU);

                                                // A negotiation phase with uS_PTU_Pwr_Trfr must
                                                // follow the re-ping for Tterminate to be measured;
                                                // otherwise Test4 is FAIL.
                                                QIPhaseControl identi = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.NgtnPhase, powerTransferEnd.index, 0, MsgType.uS_PTU_Pwr_Trfr);
                                                if (identi != null)
                                                {
                                                    QIMsg XID = identi.qIMsgs.Find(x => x.msgType == MsgType.uS_PTU_Pwr_Trfr);

                                                    // Example: EPT/RST stops at 1.200 and the re-ping
                                                    // request starts at 1.225, giving 0.025, which
                                                    // passes the 0.028 limit below; a gap of 0.030
                                                    // fails.
                                                    double Tterminate = ePhase_ePow.dStartTime - eptRst.dStopTime;

                                                    Test4.UpdateTestResult(Tterminate <= 0.028 ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test4, eptRst.GlobalPktIndex, eptRst.dStopTime, ePhase_ePow.dStartTime, "Power transmitter has initiated re-ping after removing power signal, Measured Tterminate is " + Tterminate.FormatTime(Units.MILLI));
                                                    // Tterminate is stored times 1000 with a milli
                                                    // prefix, so 0.025 is recorded as 25 ms, keyed by
                                                    // the EPT/RST stop time.
                                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.tterminate, eptRst.dStopTime.ToString(), Tterminate * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                                                }
                                                else
                                                {
                                                    // FAIL rather than InValidate, because the tester
                                                    // did send EPT/RST and the missing re-ping is
                                                    // charged to the transmitter.
                                                    Test4.UpdateTestResult(TestResult.FAIL);
                                                    Test4.UpdateTestDesc("PTx did not attempt to re-ping after tester sent EPT/rst packet.");
                                                }
                                            }
                                            else
                                            {
                                                Test4.UpdateTestResult(TestResult.FAIL);
                                                Test4.UpdateTestDesc("PTx did not detach");
                                            }

                                            // Test4 is added on every path that follows a passing
                                            // EPT/RST check.
                                            testobj.AddTest(Test4, true);
                                        }
                                        else
                                        { 
                                            Test_EPTRST.UpdateTestResult(TestResult.InValidate);
                                            Test_EPTRST.UpdateTestDesc("Tester unable to send EPT/rst packet, verify setup and rerun.");
                                            testobj.AddTest(Test_EPTRST, true);
                                        }
                                    }
                                    else
                                    {
                                        Test_EPTRST.UpdateTestResult(TestResult.InValidate);
                                        Test_EPTRST.UpdateTestDesc("Tester unable to send EPT/rst packet, verify setup and rerun.");
                                            testobj.AddTest(Test_EPTRST, true);
                                    }
                                }
                                else
                                {
                                    // Test_360_CE is only ever reported here, as the explanation
                                    // for why the EPT/RST and re-ping checks did not run.
                                    Test_360_CE.UpdateTestResult(TestResult.InValidate);
                                    Test_360_CE.UpdateTestDesc("CE packets were not found, verify setup and rerun.");
                                    testobj.AddTest(Test_360_CE, true);
                                }
                            }
                            else
                            {
                                Test_360_PowerTransferStability.UpdateTestResult(TestResult.InValidate);
                                Test_360_PowerTransferStability.UpdateTestDesc("Power transfer did not stabilize, verify setup and rerun.");
                                testobj.AddTest(Test_360_PowerTransferStability, true);
                            }
                        }
                        else
                        {
                            Test_360_PowerTransferStability.UpdateTestResult(TestResult.InValidate);
                            Test_360_PowerTransferStability.UpdateTestDesc("Target load was not reached, verify setup and rerun.");
                            testobj.AddTest(Test_360_PowerTransferStability, true);
                        }
                    }
                    else
                    {
                        Test_360_PowerTransferStability.UpdateTestResult(TestResult.InValidate);
                        Test_360_PowerTransferStability.UpdateTestDesc("PTx did not enter power transfer phase, verify setup and rerun.");
                        testobj.AddTest(Test_360_PowerTransferStability, true);
                    }
                }
                else
                {
                    Test_ID_128.UpdateTestResult(TestResult.InValidate);
                    Test_ID_128.UpdateTestDesc("Expected packets were not found, verify setup and rerun");
                    testobj.AddTest(Test_ID_128, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is written to the debug log at Mode3. Sub-results added before it
                // stay on testobj, and later ones are not added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Mode3, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return hasValidationErrors;
        }

        
    }
}
