/*
 * Runs a custom power transfer session whose payload is headed by the ATXOnOFF_Data_Packet type,
 * then checks the captured exchange in three steps. The first step looks for a Renegotiate packet
 * in power transfer, the second counts ATXOnOFF packets in the calibration phase found relative to
 * it, and the third checks the identification response found the same way. ExecuteTestcase builds
 * the payload, starts the session, waits for Control Error and ATXOnOFF traffic, and stores the
 * capture in qIvalidationhelpers. ValidateTest passes that capture to ValidateSubTest, which
 * writes the RP/0, PROP/1o and ID minor version sub-results in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataModelTPR;
using QiDataResultsModel;
using AppFrameWork;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// The framework calls the overrides through TCExecutionAbstract, and ValidateTest depends on
    /// ExecuteTestcase having filled qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_OPT_021 : TCExecutionAbstract
    {
        /// <summary>
        /// The return value is always false. The capture stored in qIvalidationhelpers is what the
        /// later steps use.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Opened here and closed by Stop_Service on both paths, including when the case is not
            // selected.
            this.ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Ensuring TP is active
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Payload layout: the first byte is the ATXOnOFF_Data_Packet type value, and the
                // bytes UpdatePayload returns for that same type are appended after it.
                List<byte> pl = new List<byte>();
                pl.Add((byte)MsgType.ATXOnOFF_Data_Packet);
                pl.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.ATXOnOFF_Data_Packet));
                // State left on the tester by a previous case is cleared before this payload is
                // loaded.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The payload is passed as pl together with the custom coil type.
                ObjComm.StartTestCase_V_1_3(53, CoilType.CustomPowerTransfer, SectionID.qiSectionUnknown, false, false, pl, false, -1, true, 0, true, false, -1);
                // This prompt names the standard coil type, while the placement prompt below names
                // the custom one.
                ObjComm.Pol_UserInteractions(TestAction.STARTTESTCASE, CoilType.StandardPowerTransfer, true);
                // WaitFor(500) sits between the start prompt and the coil placement prompt.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_TXCOIL, CoilType.CustomPowerTransfer);
                // The wait is bounded by the literal 180 and watches the two elements from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Tagged with ComplianceSubtestEnum.NONE and the custom coil type. As the single
                // helper added, it is the one at index 0 that validation reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.CustomPowerTransfer));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retVal;
        }

        /// <summary>
        /// With no capture the overall result is FAIL with a rerun hint. With a capture, only the
        /// first helper is validated.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                //Could not capture complete messages, verify setup and re-run
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }

        /// <summary>
        /// RP/0 uses ComplianceSubtestEnum.NONE, PROP/1o uses A and the ID minor version uses B.
        /// The last two are added only once the Renegotiate packet is located. A thrown exception
        /// is logged and swallowed, leaving earlier sub-results in place.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult qiRes = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", (int)ComplianceSubtestEnum.NONE);
                QITestResult qiRes1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PROP/1o Packet", (int)ComplianceSubtestEnum.A);
                QITestResult qiRes2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", (int)ComplianceSubtestEnum.B);
                // A null result means no power transfer phase with a Renegotiate packet was found.
                // RP/0 then becomes TEST_NORESULT and nothing else is checked.
                QIPhaseControl pod = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.Renegotiate);
                if (pod != null)
                {
                    // Set to PASS before the packet lookup and downgraded to TEST_NORESULT below
                    // if that lookup returns null.
                    qiRes.UpdateTestResult(TestResult.PASS);
                    QIMsg rp_pack = ObjComm.objhelper.GetExpectedPacketfromPhase(pod, MsgType.Renegotiate, 1);
                    if (rp_pack != null)
                    {
                        // At most two decimals are kept, so 12.5 prints "12.5" and 12 prints "12".
                        qiRes.UpdateTestDesc("Tester sent RP/0 packet at " + rp_pack.dStartTime.ToString("0.##"));
                        qITest.AddTest(qiRes);
                        // The calibration phase is looked up relative to pod.index, and its
                        // messages are where the ATXOnOFF packets are counted.
                        var op = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, pod.index);
                        if (op != null)
                        {
                            var attxpkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(op.qIMsgs, MsgType.ATXOnOFF_Data_Packet);
                            // A count of at least three passes and anything less fails; for
                            // example, 4 gives PASS and 1 gives FAIL. The description carries the
                            // count in both cases.
                            if (attxpkts.Count >= 3)
                            {
                                qiRes1.UpdateTestResult(TestResult.PASS);
                                // Both times given are the first packet's start, so the mapping
                                // marks one point rather than a range.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiRes1, attxpkts.First().GlobalPktIndex, attxpkts.First().dStartTime, attxpkts.First().dStartTime);
                            }
                            else
                            {
                                qiRes1.UpdateTestResult(TestResult.FAIL);
                            }
                            qiRes1.UpdateTestDesc("Tester sent " + attxpkts.Count + " PROP/1o packets");
                        }
                        else
                        {
                            qiRes1.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            qiRes1.UpdateTestResult(TestResult.FAIL);
                        }
                        // Added whichever branch set its result.
                        qITest.AddTest(qiRes1);

                        // The identification and configuration phase is found the same way,
                        // relative to the power transfer phase index.
                        var pcp = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, pod.index);
                        if (pcp != null)
                        {
                            // Find yields the first Signal_Identification_Response in that phase,
                            // or null when none exists, and that value is passed straight to
                            // VerifyIdentificationPacket, which fills qiRes2.
                            ObjComm.objhelper.VerifyIdentificationPacket(qiRes2, pcp.qIMsgs.Find(x => x.msgType == MsgType.Signal_Identification_Response), -1, (int)ComplianceSubtestEnum.B, (int)ComplianceSubtestEnum.A);
                        }
                        else
                        {
                            qiRes2.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            qiRes2.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(qiRes2);
                    }
                    else
                    {
                        // The phase exists but the Renegotiate packet does not, so the earlier
                        // PASS is overwritten.
                        qiRes.UpdateTestResult(TestResult.TEST_NORESULT);
                        qiRes.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(qiRes);
                    }
                }
                else
                {
                    qiRes.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    qiRes.UpdateTestResult(TestResult.TEST_NORESULT);
                    qITest.AddTest(qiRes);
                }

            }
            catch (Exception ex)
            {
                // The exception only reaches the debug log, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Two elements are watched, Control_Error and then ATXOnOFF_Data_Packet. The second
        /// argument to StatusMessage equals that element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            //Attempt to Establish communication with BSUT
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement sm1e = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.INCORRECT);
            sm1e.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sm1e.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(sm1e);
            StatusMessageElement sm2e = new StatusMessageElement(MsgType.ATXOnOFF_Data_Packet, false, 2, MsgDecodedEnum.INCORRECT);
            sm2e.strReceivedExpData = "Tester sent Prop/1o data packet.";
            sm2e.strNotreceivedExpData = "Tester yet to send Prop/1o data packet, please adjust the coil!";
            statusMessageElements.Add(sm2e);
            return new StatusMessage(statusMessageElements, 2);
        }

        /// <summary>
        /// No pre-execution work is done.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns true, so validation is never blocked here.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
    }
}
