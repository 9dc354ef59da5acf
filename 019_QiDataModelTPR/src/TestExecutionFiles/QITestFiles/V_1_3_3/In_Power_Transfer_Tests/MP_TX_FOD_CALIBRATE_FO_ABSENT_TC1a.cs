/*
 * Runs and checks a calibration test on coil CT17 with no foreign object present. ExecuteTestcase
 * configures the tester and asks the operator to place the coil with a 1.5 mm spacer. It then
 * starts the in-power-transfer sequence and stores the captured messages as one validation helper.
 * ValidateTest passes that helper to ValidateSubTest, which finds the Calibrate phase and grades
 * four subtests: the phase itself, the ACK to the RP/2 calibrate packet, the ACK to the SRQ/en
 * ping in the preceding negotiation phase, and the time between those two ACKs. The
 * qIvalidationhelpers list links execution and validation, so ExecuteTestcase must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a: TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns false on every path. Only the middle block depends on m_IsSelected; the service
        /// start, the SRQ switch-off and the service stop run either way.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isAbortTest = false;
            // The service is opened under the test id and closed under the same id at the end, so
            // both names must stay in step.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            CoilType CoilID = CoilType.CT17;
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilID, true, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 10);   //Called to Configure Ref Q Factor
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);//Called to Configure ResonanceCapacitance FREQ
                // All three calls receive the potential power after the same byte cast, so MP, GP
                // and the potential power setting agree.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (int)(byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (int)(byte)QIHelper.PotentialPowerValue);
                QIHelper.IsFODTestEnabled = false;
                // The prompt comes before StartTestCase_V_1_3, so the operator positions the coil
                // before the sequence starts.
                FWAppObj.FWHost.ShowMessage("Place the coil along with 1.5mm spacer on the BSUT and click ok");
                ObjComm.StartTestCase_V_1_3(5, CoilID, SectionID.In_Power_Transfer, true);
                //Send Hw Coil Action
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The capture is read only after this wait returns.
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount);
                // At most one helper is added per execution. ValidateTest reads only index 0 and
                // treats an empty list as a missed capture.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.PHMTest, CoilID));
            }
            // SRQ reporting on MP and GP is switched off again even when the case was not
            // selected, so the tester is left with it disabled.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (int)(byte)QIHelper.PotentialPowerValue);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (int)(byte)QIHelper.PotentialPowerValue);
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return isAbortTest;
        }
        public override bool ValidateTest()
        {
            bool isAbortTest = false;
            // An empty list means ExecuteTestcase captured nothing. This is reported as
            // INCOMPLETE, and no subtest validation runs.
            if (qIvalidationhelpers.Count > 0)
            {

                // Only the first helper is validated, and its abort flag becomes this method's
                // result.
                isAbortTest = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-submits the result object's own current TestResult through UpdateTestResult
                // after all subtests have been added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return isAbortTest;
        }
        /// <summary>
        /// Template for validating subtests - inpower phase subtest validation logic
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isAbort = false;
            try
            {

                // The numbers 1 to 4 are the subtest indices. TestResult2 is the SRQ/en check and
                // TestResult3 the RP/2 check, and they are added in the order 1, 3, 2, 4 below.
                QITestResult TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Calibration Phase", 1);
                QITestResult TestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en data packet", 2);
                QITestResult TestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/2 data packet", 3);
                QITestResult TestResult4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_calibrate", 4);
                //Chekck the calibrate phase exist
                QIPhaseControl CalibratePhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl,
                    Phase_Type.Calibrate, MsgType.CC_XX, 2, MsgDecodedEnum.eCalibrate);
                // The phase must be a Calibrate phase holding a CC_XX message whose eCalibrate
                // value is 2. If none is found, only subtest 1 is added, as INCOMPLETE, and
                // subtests 2 to 4 never appear.
                if (CalibratePhase != null)
                {
                    // Index and both timing bounds all point at the phase's first message start
                    // time.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult1, CalibratePhase.qIMsgs.First().GlobalPktIndex,
                        CalibratePhase.qIMsgs.First().dStartTime, CalibratePhase.qIMsgs.First().dStartTime);
                    TestResult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(TestResult1, true);

                    // These are declared outside the branches so the T_calibrate step can use
                    // whatever both searches found. If either stays null, subtest 4 becomes
                    // INCOMPLETE.
                    QIMsg ReceivedMsg = null;
                    QIMsg ACKMsg = null;
                    QIMsg ACKpacket = null;

                    //Check For FOD Status RP_2 Exist Or Not and its ACK response from BSUT
                    QIMsg FODStatusRP_2_Pkt = ObjComm.objhelper.GetExpectedQIMessage(CalibratePhase.qIMsgs, MsgType.CC_XX, MsgDecodedEnum.eCalibrate, 2);
                    // This lookup only confirms that an RP/2 packet exists. The loop below scans
                    // every CC_XX packet, so an acknowledged repeat can still be found.
                    if (FODStatusRP_2_Pkt != null)
                    {
                        List<QIMsg> RP_2_Pkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(CalibratePhase.qIMsgs, MsgType.CC_XX);
                        foreach (QIMsg RP_2_Pkt in RP_2_Pkts)
                        {
                            QIMsgElement CalibrateElement = ObjComm.objhelper.GetQIdecodedElement(RP_2_Pkt.iMsgElements, MsgDecodedEnum.eCalibrate);
                            // Only packets with calibrate value 2 count. The loop stops at the
                            // first one answered with an ACK, so a NAK to an earlier packet
                            // followed by an ACK to a later one still passes.
                            if (CalibrateElement.DecodedVal == 2)
                            {
                                ReceivedMsg = ObjComm.objhelper.GetQImessageResponse(CalibratePhase.qIMsgs, RP_2_Pkt, MsgDecodedEnum.Response);
                                if (ReceivedMsg != null && ReceivedMsg.msgType == MsgType.ACK)
                                {
                                    ACKpacket = ReceivedMsg;
                                    break;
                                }
                            }
                        }

                        // Subtest 3 is only ever PASS or INCOMPLETE; a missing ACK is never graded
                        // FAIL.
                        if (ACKpacket != null)
                        {
                            TestResult3.UpdateTestResult(TestResult.PASS);
                            TestResult3.UpdateTestDesc("Response generated for RP/2 data packet at " + StaticHelpers.FormatTime(ACKpacket.dStartTime) + " is " + ACKpacket.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult3, ACKpacket.GlobalPktIndex, ACKpacket.dStartTime, ACKpacket.dStartTime);
                            qITest.AddTest(TestResult3, true);
                        }
                        else
                        {
                            TestResult3.UpdateTestResult(TestResult.INCOMPLETE);
                            TestResult3.UpdateTestDesc("No ACK response is generated for RP/2 data packet ");
                            qITest.AddTest(TestResult3, true);
                        }
                    }
                    else
                    {
                        TestResult3.UpdateTestDesc("Tester unable to send RP/2 data packet, Verify the setup and rerun");
                        TestResult3.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest.AddTest(TestResult3, true);
                    }

                    // Searches backwards from the Calibrate phase index for the In_Negotiation
                    // phase that holds the SRQ/en exchange.
                    QIPhaseControl PreviousInnegotiation = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                                   Phase_Type.In_Negotiation, CalibratePhase.index);
                    if (PreviousInnegotiation != null)
                    {
                        // The SRQ ping is matched on a decoded ePingRespondingAddress of 0.
                        QIMsg SRQPing = ObjComm.objhelper.GetExpectedQIMessage(PreviousInnegotiation.qIMsgs, MsgType.SRQ_Ping_Device, MsgDecodedEnum.ePingRespondingAddress, 0);
                        if (SRQPing != null)
                        {
                            ACKMsg = ObjComm.objhelper.GetQImessageResponse(PreviousInnegotiation.qIMsgs, SRQPing, MsgDecodedEnum.Response);
                            if (ACKMsg != null)
                            {
                                // Unlike subtest 3, any response here that is not an ACK is graded
                                // FAIL rather than INCOMPLETE.
                                if (ACKMsg.msgType == MsgType.ACK)
                                    TestResult2.UpdateTestResult(TestResult.PASS);
                                else
                                    TestResult2.UpdateTestResult(TestResult.FAIL);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult2, ACKMsg.GlobalPktIndex, ACKMsg.dStartTime, ACKMsg.dStartTime);
                                TestResult2.UpdateTestDesc("Response generated for SRQ/en data packet at " + StaticHelpers.FormatTime(ACKMsg.dStartTime) + " is " + ACKMsg.msgType.ToString());
                                qITest.AddTest(TestResult2, true);
                            }
                            else
                            {
                                TestResult2.UpdateTestResult(TestResult.INCOMPLETE);
                                TestResult2.UpdateTestDesc("No response generated for SRQ/en data packet");
                                qITest.AddTest(TestResult2, true);
                            }
                        }
                        else
                        {
                            TestResult2.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun");
                            TestResult2.UpdateTestResult(TestResult.INCOMPLETE);
                            qITest.AddTest(TestResult2, true);
                        }

                        QIProtocolTimeParams QPT = new QIProtocolTimeParams();
                        double t_Measured = 0;
                        // Both ACKs are needed because T_calibrate is the gap between them.
                        if (ACKpacket != null && ACKMsg != null)
                        {
                            // Measures from the end of the SRQ/en ACK to the end of the RP/2 ACK.
                            // For example, stop times of 1.20 s and 1.65 s give 0.45 s. That value
                            // passes if it does not exceed QPT.t_Calibrate, since only a strictly
                            // greater value fails.
                            t_Measured = ACKpacket.dStopTime - ACKMsg.dStopTime;
                            if (t_Measured > QPT.t_Calibrate)
                                TestResult4.UpdateTestResult(TestResult.FAIL);
                            else
                                TestResult4.UpdateTestResult(TestResult.PASS);
                            TestResult4.UpdateTestDesc("Measured T_calibrate is " + StaticHelpers.FormatTime(t_Measured));
                            // The measurement is timestamped with the start time of the SRQ/en
                            // ACK, not the RP/2 ACK.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.T_Calibrate_OP, ACKMsg.dStartTime.ToString(), t_Measured, Measurement_Unit.Second, Measurement_Unit_Prefix.None));
                            qITest.AddTest(TestResult4, true);
                        }
                        else
                        {
                            TestResult4.UpdateTestResult(TestResult.INCOMPLETE);
                            TestResult4.UpdateTestDesc("Unable to measure T_calibrate");
                            qITest.AddTest(TestResult4, true);
                        }
                    }
                    else
                    {
                        // With no preceding negotiation phase, subtest 2 is INCOMPLETE and subtest
                        // 4 is neither measured nor added.
                        TestResult2.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun");
                        TestResult2.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest.AddTest(TestResult2, true);
                    }
                }
                else
                {
                    TestResult1.UpdateTestDesc("BSUT couldnot enter into Calibration phase, Verify the setup and rerun");
                    TestResult1.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.AddTest(TestResult1, true);
                }

            }
            catch (Exception Ex)
            {
                // Exceptions are only logged. Subtests added before the exception keep their
                // results, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "-> ValidateTest()" + Ex);
            }

            return isAbort;
        }
    }
}
