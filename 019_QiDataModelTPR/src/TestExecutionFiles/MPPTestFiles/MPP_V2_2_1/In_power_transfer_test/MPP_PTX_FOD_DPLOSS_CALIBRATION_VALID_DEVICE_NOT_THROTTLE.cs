/*
 * Runs one of a family of numbered sub-tests that share one flow. The sub-test number from the
 * test case enum selects an offset and a load percentage. These go to the tester before the device
 * is detected and mated, and then one message snapshot is captured. Validation builds up to two
 * results from the power-transfer phase. TR_1 checks that no shutdown FOD phase follows it once
 * the expected assertion messages appear. TR_2 checks that every answered PLA_2 packet sent after
 * calibration ends is answered with ACK or ATN.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_NOT_THROTTLE : TCExecutionAbstract
    {
        int percentOfPP = 0;

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool Cancel = false;
            this.ObjComm.Start_Service(this.testCase.TestId, null, false);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil25W = CoilType.HPP_1Coil25W;
                ObjComm.startTestCase_MPP_25W(1, coil25W, MPP_TestCase_Phase_25W.Initial_Stabilization, true, true, null, 0, 0, false, true);

                // The values are computed and sent before DetectPTx, so the tester is configured
                // before the device is detected. For example, sub-test 5 gives an offset of 165
                // and a load of 80.
                GetOffsetandLoadPercnt(out int percentOfPP, out int loadPercent);
                this.ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(loadPercent);
                this.ObjComm.objTester.ObjTesterAPI.PutConfigure_25W_PrectOffset(percentOfPP);

                ObjComm.Pol_UserInteractions(TestAction.DetectPTx, CoilType.None, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.MateCoil, coil25W, true, true, false);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FOD, coil25W));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return Cancel;
        }

        /// <summary>
        /// Maps the sub-test number to an offset and a load. Numbers 1–3 and 7–9 give -165, and 4–6
        /// and 10–12 give 165. Within each group of three, the load steps through 100, 80 and 60.
        /// Numbers 7–12 repeat the pairs of 1–6.
        /// </summary>
        private void GetOffsetandLoadPercnt(out int percentOfPP, out int loadPercent)
        {
            // These defaults satisfy the out-parameter rule, and they are the result for any
            // number outside 1–12: an offset of 0 and a load of 0.
            percentOfPP = 0;
            loadPercent = 0;
            int TestcaseNumberFromEnum = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);

            switch (TestcaseNumberFromEnum)
            {
                case 1:
                    {
                        percentOfPP = -165;
                        loadPercent = 100;
                        break;
                    }
                case 2:
                    {
                        percentOfPP = -165;
                        loadPercent = 80;
                        break;
                    }
                case 3:
                    {
                        percentOfPP = -165;
                        loadPercent = 60;
                        break;
                    }
                case 4:
                    {
                        percentOfPP = 165;
                        loadPercent = 100;
                        break;
                    }
                case 5:
                    {
                        percentOfPP = 165;
                        loadPercent = 80;
                        break;
                    }
                case 6:
                    {
                        percentOfPP = 165;
                        loadPercent = 60;
                        break;
                    }
                case 7:
                    {
                        percentOfPP = -165;
                        loadPercent = 100;
                        break;
                    }
                case 8:
                    {
                        percentOfPP = -165;
                        loadPercent = 80;
                        break;
                    }
                case 9:
                    {
                        percentOfPP = -165;
                        loadPercent = 60;
                        break;
                    }
                case 10:
                    {
                        percentOfPP = 165;
                        loadPercent = 100;
                        break;
                    }
                case 11:
                    {
                        percentOfPP = 165;
                        loadPercent = 80;
                        break;
                    }
                case 12:
                    {
                        percentOfPP = 165;
                        loadPercent = 60;
                        break;
                    }
                default:
                    break;
            }

        }

        public override bool ValidateTest()
        {
            bool Cancel = false;

            // Only the first helper is validated; an empty list leads to a manual-certification
            // result with a rerun note.
            if (this.qIvalidationhelpers.Count > 0)
            {
                this.ValidateSubTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Manual_Certification_Test);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return Cancel;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Cancel = false;
            QITestResult Vi_test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx-DUT does not remove the Power Signal", 1);
            QITestResult Vi_test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx-DUT responds with only ACK or ATN to all the PLA_2 data packets", 2);

            // The phase found here is shared by both checks. If it is missing, only Vi_test1 is
            // reported, marked as a manual certification.
            QIPhaseControl qIPhase_PT_360 = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_Transfer_PT);

            // Find returns the earliest assertion of type 4098; TR_1 uses its iMsgInd as the lower
            // bound when it searches for type 4097.
            AssersionMsg XCE_Ideal = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == 4098);

            try
            {
                if (qIPhase_PT_360 != null)
                {
                    TR_1VerifyPowerSignalRemoval(QiPktData, qIPhase_PT_360, XCE_Ideal, Vi_test1);
                    TR_2VerifyPLA_2Response(QiPktData, qIPhase_PT_360, Vi_test2);
                }
                else
                {
                    Vi_test1.UpdateTestResult(TestResult.Manual_Certification_Test);
                    Vi_test1.UpdateTestDesc("Power transfer phase was not observed. Verify setup and retry.");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateSubTest: " + ex);
            }
            finally
            {
                // Vi_test2 is attached only when the phase exists. This runs in finally, so
                // results are attached even after an exception.
                testobj.AddTest(qIPhase_PT_360 != null ? new List<QITestResult> { Vi_test1, Vi_test2 } : new List<QITestResult> { Vi_test1 });
            }
            return Cancel;
        }


        /// <summary>
        /// Checks the conditions in order: missing phase, missing 4098 assertion, and no 4097
        /// assertion after it each give a manual certification. Otherwise it passes when no
        /// shutdown FOD phase is found and fails when one is. The outcome lives in itest1; the
        /// returned Result stays false.
        /// </summary>
        public bool TR_1VerifyPowerSignalRemoval(QIvalidationhelper QiPktData, QIPhaseControl qIPhase_PT_360, AssersionMsg XCE_Ideal, QITestResult itest1)
        {
            bool Result = false;
            try
            {
                AssersionMsg Packet = null;
                if (XCE_Ideal != null)
                    Packet = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == 4097 && x.iMsgInd > XCE_Ideal.iMsgInd);


                // The search uses the PT phase index as its starting point and asks for an
                // FOD_Detection phase tied to Shutdown; finding one is what marks the power signal
                // as removed.
                QIPhaseControl qIPhase_PT_Fail = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.FOD_Detection, qIPhase_PT_360.index, 0, MsgType.Shutdown);

                if (qIPhase_PT_360 == null)
                {
                    itest1.UpdateTestResult(TestResult.Manual_Certification_Test);
                    itest1.UpdateTestDesc("PTx Failed to enter power transfer phase");
                }
                else if (XCE_Ideal == null)
                {
                    itest1.UpdateTestResult(TestResult.Manual_Certification_Test);
                    itest1.UpdateTestDesc("Control Error stabilization did not occured");
                }
                else if (Packet == null)
                {
                    itest1.UpdateTestResult(TestResult.Manual_Certification_Test);
                    itest1.UpdateTestDesc("PRECT/PPR offset configuration does not happened, Verify setup and rerun");
                }
                else if (qIPhase_PT_Fail == null)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc("PTx does not remove the power signal");
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    // The failure is mapped to the first message of the shutdown phase, so a
                    // reviewer lands where the removal appears.
                    this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qIPhase_PT_Fail.qIMsgs.First(), "PTx removed the power signal during the PT phase");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TR1_VerifyPowerSignalRemoval" + ex);
            }
            return Result;
        }
        /// <summary>
        /// Requires a 4196 assertion that carries an element with ParamValue 2. It then gathers
        /// type-136 messages that start after that assertion. Each one is paired with its response
        /// from the PT phase messages. Responses of type 43775 or 43751 count as acknowledgements,
        /// and any response that is not an FSK error counts against the check.
        /// </summary>
        public bool TR_2VerifyPLA_2Response(QIvalidationhelper QiPktData, QIPhaseControl qIPhase_PT_360, QITestResult itest2)
        {
            bool Result = false;

            try
            {
                int ackCount = 0;
                int otherCount = 0;
                QIMsg response = null;
                List<QIMsg> PLA2Packets = new List<QIMsg>();
                List<QIMsg> acks = new List<QIMsg>();

                // If no assertion with ParamValue 2 exists, the check ends as a manual
                // certification before any packet is examined.
                AssersionMsg msgDPCAL_End = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == 4196 && x.assertionMsgElements.Find(y => y.ParamValue == 2ul) != null);

                if (msgDPCAL_End == null)
                {
                    itest2.UpdateTestResult(TestResult.Manual_Certification_Test);
                    itest2.UpdateTestDesc(" DPLOSS calibration did not completed successfully");
                    return Result;
                }

                // The strictly later dStartTime keeps PLA_2 packets sent during calibration out of
                // the check.
                PLA2Packets = QiPktData.qIMsgs.FindAll(x => (int)x.msgType == 136 && x.dStartTime > msgDPCAL_End.dStartTime);

                if (PLA2Packets.Count == 0)
                {
                    itest2.UpdateTestResult(TestResult.Manual_Certification_Test);
                    // The mapping covers the whole PT phase, from its first message start to its
                    // last, because there is no PLA_2 packet to point at.
                    this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, qIPhase_PT_360.qIMsgs.Last().GlobalPktIndex, qIPhase_PT_360.qIMsgs.First().dStartTime, qIPhase_PT_360.qIMsgs.Last().dStartTime, "PLA_2 packet not captured in the PT phase");
                    return Result;
                }

                foreach (QIMsg item in PLA2Packets)
                {
                    response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT_360.qIMsgs, item, MsgDecodedEnum.Propreitary_MsgType);

                    // A packet with no response found is skipped and counts in neither tally. For
                    // example, five PLA_2 packets with three ACKs and two unanswered still pass.
                    if (response == null)
                        continue;

                    if ((int)response.msgType == 43775 || (int)response.msgType == 43751)
                    {
                        ackCount++;
                        acks.Add(response);
                    }
                    else if (!ObjComm.obj_MPPhelper.isFSKError(response.msgType))
                    {
                        otherCount++;
                    }
                }

                // A pass needs at least two ACK/ATN responses and no other response. A single
                // PLA_2 answered by one ACK gives an ackCount of 1, which fails.
                if (ackCount > 1 && otherCount == 0)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    // The mapped span runs from the start of the first acknowledgement to the stop
                    // of the last one.
                    this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, acks.First().GlobalPktIndex, acks.First().dStartTime, acks.Last().dStopTime, string.Format("PTx responded with ACK/ATN for the {0} PLA_2 packets", ackCount));
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    // The failure is mapped to the first PLA_2 packet, and all three counts go
                    // into the description for diagnosis.
                    this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, PLA2Packets.First(), string.Format("PTx failed to respond with ACK/ATN for one or more PLA_2 packets, Total PLA_2  packets: {0}, ACK/ATN response count: {1}, other response count: {2}", PLA2Packets.Count, ackCount, otherCount));
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TR_2VerifyPLA_2Response" + ex);
            }

            return Result;
        }

        /// <summary>
        /// Uses the first 4097 assertion as the reference point. It gets the PLA_2 packets through
        /// getPLA2PacketDuringThrottling and flags those answered with type 43752. It passes when
        /// none are flagged and fails otherwise. This method has no try block, so exceptions reach
        /// its caller.
        /// </summary>
        public bool TR_3VerifyPowerThrottle(QIvalidationhelper QiPktData, QIPhaseControl qIPhase_PT_360, QITestResult itest3)
        {
            bool Result = false;

            AssersionMsg XCEreferencevalues = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == 4097);
            if (XCEreferencevalues == null)
            {
                itest3.UpdateTestResult(TestResult.Manual_Certification_Test);
                itest3.UpdateTestDesc("Offset was not applied in PLA_2 packets");
                return false;
            }

            List<QIMsg> PLA2Packets = ObjComm.obj_MPPhelper.getPLA2PacketDuringThrottling(QiPktData.qIMsgs, XCEreferencevalues);
            List<QIMsg> PLA2Packetacks = new List<QIMsg>();

            if (PLA2Packets.Count > 0)
            {
                foreach (QIMsg item in PLA2Packets)
                {
                    QIMsg ackPacket = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT_360.qIMsgs, item, MsgDecodedEnum.Propreitary_MsgType);

                    // The PLA_2 packet itself is stored, not its response, so the failure mapping
                    // times refer to the request packets.
                    if (ackPacket != null && (int)ackPacket.msgType == 43752)
                        PLA2Packetacks.Add(item);
                }
            }
            else
            {
                itest3.UpdateTestResult(TestResult.Manual_Certification_Test);
                this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, XCEreferencevalues, "PLA_2 packet not captured after applying offset");
                return false;
            }

            // Reaching this point means at least one PLA_2 packet was found, so an empty flagged
            // list is a real pass rather than missing data.
            if (PLA2Packetacks.Count == 0)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.PASS, "PTx does not Throttle for any PLA_2 packet");
            else
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest3, TestResult.FAIL, "PTx does Throttle for one or more PLA_2 packet", PLA2Packetacks.First(), PLA2Packetacks.FirstOrDefault().dStartTime, PLA2Packetacks.LastOrDefault().dStopTime);

            return Result;
        }
    }
}
