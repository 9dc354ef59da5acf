/*
 * Runs a custom power transfer session whose payload is headed by the Offset_Data_Packet type,
 * then checks the captured exchange in three steps. The first step looks for a Renegotiate packet
 * in power transfer, the second counts Offset packets in the calibration phase located relative to
 * it, and the third checks the identification response located the same way. ExecuteTestcase
 * prepares the payload, starts the session, waits for Control Error and Offset traffic, and keeps
 * the capture in qIvalidationhelpers. ValidateTest feeds that capture to ValidateSubTest, which
 * writes the RP/0, PROP/2e and ID minor version sub-results in that order.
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
    /// The overrides are invoked through TCExecutionAbstract, and ExecuteTestcase has to run first
    /// for ValidateTest to find a capture.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_OPT_022 : TCExecutionAbstract
    {
        /// <summary>
        /// Returns false in every case. The capture handed on through qIvalidationhelpers is what
        /// validation uses.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // The service is started here and stopped by Stop_Service after the selected-case
            // block, whether or not that block ran.
            this.ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Ensuring TP is active
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Payload layout: byte 0 is the Offset_Data_Packet type value, followed by the
                // bytes UpdatePayload returns for that same type.
                List<byte> pl = new List<byte>();
                pl.Add((byte)MsgType.Offset_Data_Packet);
                pl.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Offset_Data_Packet));
                // The tester's previous case is cleared before this one is loaded with the new
                // payload.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The payload goes in as pl, and the coil type is CustomPowerTransfer.
                ObjComm.StartTestCase_V_1_3(53, CoilType.CustomPowerTransfer, SectionID.qiSectionUnknown, false, false, pl, false, -1, true, 0, true, false, -1);
                // The start prompt passes the standard coil type, and the placement prompt below
                // passes the custom one.
                ObjComm.Pol_UserInteractions(TestAction.STARTTESTCASE, CoilType.StandardPowerTransfer, true);
                // WaitFor(500) separates the two operator prompts.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_TXCOIL, CoilType.CustomPowerTransfer);
                // Uses the literal 180 as the wait bound, with the two-element condition from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Marked with ComplianceSubtestEnum.NONE and the custom coil type. Only this one
                // helper is added, so validation reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.CustomPowerTransfer));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retVal;
        }

        /// <summary>
        /// An empty list means FAIL plus a rerun hint. Otherwise the first helper's sub-results set
        /// the outcome.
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
        /// RP/0 maps to ComplianceSubtestEnum.NONE, PROP/2e to A and the ID minor version to B. A
        /// and B are only added when the Renegotiate packet is present. Exceptions are caught and
        /// logged, so sub-results added before the throw are kept.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult qiRes = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", (int)ComplianceSubtestEnum.NONE);
                QITestResult qiRes1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PROP/2e Packet", (int)ComplianceSubtestEnum.A);
                QITestResult qiRes2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", (int)ComplianceSubtestEnum.B);
                // Looks for a power transfer phase expected to hold a Renegotiate packet. On null,
                // RP/0 is TEST_NORESULT and no further checks run.
                QIPhaseControl pod = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.Renegotiate);
                if (pod != null)
                {
                    // PASS is recorded before the packet lookup and is replaced with TEST_NORESULT
                    // below if that lookup fails.
                    qiRes.UpdateTestResult(TestResult.PASS);
                    QIMsg rp_pack = ObjComm.objhelper.GetExpectedPacketfromPhase(pod, MsgType.Renegotiate, 1);
                    if (rp_pack != null)
                    {
                        // The time keeps at most two decimals, so 2.5 prints "2.5" and 9 prints
                        // "9".
                        qiRes.UpdateTestDesc("Tester sent RP/0 packet at " + rp_pack.dStartTime.ToString("0.##"));
                        qITest.AddTest(qiRes);
                        // The calibration phase is located relative to pod.index, and the Offset
                        // packets are counted among its messages.
                        var op = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, pod.index);
                        if (op != null)
                        {
                            var offSettxpkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(op.qIMsgs, MsgType.Offset_Data_Packet);
                            // At least three packets pass and fewer fail; for example, 5 gives
                            // PASS and 0 gives FAIL. The number found appears in the description
                            // either way.
                            if (offSettxpkts.Count >= 3)
                            {
                                qiRes1.UpdateTestResult(TestResult.PASS);
                                // Start and stop are both the first packet's start time, so the
                                // mapping is a single point.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiRes1, offSettxpkts.First().GlobalPktIndex, offSettxpkts.First().dStartTime, offSettxpkts.First().dStartTime);
                            }
                            else
                            {
                                qiRes1.UpdateTestResult(TestResult.FAIL);
                            }
                            qiRes1.UpdateTestDesc("Tester sent " + offSettxpkts.Count + " PROP/2e packets");
                        }
                        else
                        {
                            qiRes1.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            qiRes1.UpdateTestResult(TestResult.FAIL);
                        }
                        // The PROP/2e sub-result is added whichever branch filled it.
                        qITest.AddTest(qiRes1);

                        // The identification and configuration phase is found relative to the same
                        // power transfer phase index.
                        var pcp = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, pod.index);
                        if (pcp != null)
                        {
                            // Find returns the first Signal_Identification_Response in the phase,
                            // or null if there is none, and VerifyIdentificationPacket gets that
                            // value unchanged to fill qiRes2.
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
                        // The phase was found without its Renegotiate packet, so the early PASS is
                        // replaced.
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
                // The exception is written to the debug log and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// The condition watches Control_Error first and then Offset_Data_Packet. The trailing 2
        /// equals the number of elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            //Attempt to Establish communication with BSUT
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement sm1e = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.INCORRECT);
            sm1e.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sm1e.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(sm1e);
            StatusMessageElement sm2e = new StatusMessageElement(MsgType.Offset_Data_Packet, false, 2, MsgDecodedEnum.INCORRECT);
            sm2e.strReceivedExpData = "Tester sent Prop/2e data packet.";
            sm2e.strNotreceivedExpData = "Tester yet to send Prop/2e data packet, please adjust the coil!";
            statusMessageElements.Add(sm2e);
            return new StatusMessage(statusMessageElements, 2);
        }

        /// <summary>
        /// Nothing is prepared before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Validation always proceeds, since this returns true.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
    }
}
