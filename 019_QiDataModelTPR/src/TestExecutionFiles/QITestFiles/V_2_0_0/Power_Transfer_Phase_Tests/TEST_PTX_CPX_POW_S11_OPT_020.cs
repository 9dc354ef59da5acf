/*
 * Runs a custom power transfer session whose payload is headed by the OPTX_Data_Packet type, then
 * checks the captured exchange in three steps. The first step looks for a Renegotiate packet in
 * power transfer, the second counts OPTX packets in the calibration phase found relative to it,
 * and the third checks the identification response found the same way. ExecuteTestcase builds the
 * payload, starts the session, waits for both Control Error and OPTX traffic, and stores the
 * capture in qIvalidationhelpers. ValidateTest hands that capture to ValidateSubTest, which writes
 * the RP/0, PROP/1e and ID minor version sub-results in that order.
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
    /// The framework calls the overrides through TCExecutionAbstract, and ExecuteTestcase must have
    /// run for ValidateTest to find a capture.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_OPT_020 : TCExecutionAbstract
    {
        /// <summary>
        /// The return value stays false in every case. The outcome travels through
        /// qIvalidationhelpers and the result objects.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // The service is opened and later closed by Stop_Service whether or not the case is
            // selected.
            this.ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Ensuring TP is active
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Payload layout: the first byte is the OPTX_Data_Packet type value, followed by
                // whatever bytes UpdatePayload returns for that same type.
                List<byte> pl = new List<byte>();
                pl.Add((byte)MsgType.OPTX_Data_Packet);
                pl.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.OPTX_Data_Packet));
                // Whatever the tester holds from an earlier case is cleared before the new case is
                // loaded with this payload.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The built payload goes in as the pl argument, and the coil type is the custom
                // one.
                ObjComm.StartTestCase_V_1_3(53, CoilType.CustomPowerTransfer, SectionID.qiSectionUnknown, false, false, pl, false, -1, true, 0, true, false, -1);
                // The start prompt passes the standard coil type, while the placement prompt below
                // passes the custom one.
                ObjComm.Pol_UserInteractions(TestAction.STARTTESTCASE, CoilType.StandardPowerTransfer, true);
                // WaitFor(500) separates the start prompt from the coil placement prompt.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_TXCOIL, CoilType.CustomPowerTransfer);
                // The wait uses the literal 180 as its bound and the two-element condition from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The helper is tagged with ComplianceSubtestEnum.NONE and the custom coil type.
                // It is the only helper added, so validation reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.CustomPowerTransfer));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retVal;
        }

        /// <summary>
        /// An empty qIvalidationhelpers gives FAIL with a rerun hint. Otherwise the sub-results
        /// from the first capture decide the outcome.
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
        /// Sub-result NONE covers RP/0, A covers the PROP/1e count and B covers the ID minor
        /// version. A and B are added only when the Renegotiate packet itself is found. Exceptions
        /// are logged and swallowed, so sub-results already added remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult qiRes = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", (int)ComplianceSubtestEnum.NONE);
                QITestResult qiRes1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PROP/1e Packet", (int)ComplianceSubtestEnum.A);
                QITestResult qiRes2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", (int)ComplianceSubtestEnum.B);
                // Asks for a power transfer phase that is expected to hold a Renegotiate packet.
                // If none is found, RP/0 becomes TEST_NORESULT and the other two sub-results are
                // never added.
                QIPhaseControl pod = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.Renegotiate);
                if (pod != null)
                {
                    // PASS is set early and survives only if the packet lookup below succeeds.
                    // Otherwise it is overwritten with TEST_NORESULT.
                    qiRes.UpdateTestResult(TestResult.PASS);
                    QIMsg rp_pack = ObjComm.objhelper.GetExpectedPacketfromPhase(pod, MsgType.Renegotiate, 1);
                    if (rp_pack != null)
                    {
                        // The time is printed with at most two decimals, so 4.1 prints "4.1" and 7
                        // prints "7".
                        qiRes.UpdateTestDesc("Tester sent RP/0 packet at " + rp_pack.dStartTime.ToString("0.##"));
                        qITest.AddTest(qiRes);
                        // The calibration phase is looked up relative to the power transfer
                        // phase's index. Its messages are where the OPTX packets are counted.
                        var op = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, pod.index);
                        if (op != null)
                        {
                            var optxpkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(op.qIMsgs, MsgType.OPTX_Data_Packet);
                            // Three or more packets pass and fewer fail; for example, 3 gives PASS
                            // and 2 gives FAIL. The count is reported in the description either
                            // way.
                            if (optxpkts.Count >= 3)
                            {
                                qiRes1.UpdateTestResult(TestResult.PASS);
                                // Start and stop both use the first packet's start time, so the
                                // mapped span is a single point at that packet.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiRes1, optxpkts.First().GlobalPktIndex, optxpkts.First().dStartTime, optxpkts.First().dStartTime);
                            }
                            else
                            {
                                qiRes1.UpdateTestResult(TestResult.FAIL);
                            }
                            qiRes1.UpdateTestDesc("Tester sent " + optxpkts.Count + " PROP/1e packets");
                        }
                        else
                        {
                            qiRes1.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            qiRes1.UpdateTestResult(TestResult.FAIL);
                        }
                        // The PROP/1e sub-result is added whichever branch set it.
                        qITest.AddTest(qiRes1);

                        // The identification and configuration phase is located the same way,
                        // relative to pod.index.
                        var pcp = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, pod.index);
                        if (pcp != null)
                        {
                            // Find returns the first Signal_Identification_Response in that phase,
                            // or null if there is none, and VerifyIdentificationPacket receives it
                            // as is to fill qiRes2.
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
                        // The phase was found but the Renegotiate packet was not, so the earlier
                        // PASS is replaced.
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
                // The exception goes only to the debug log, and the caller still gets false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// The wait condition has two elements, Control_Error first and then OPTX_Data_Packet. The
        /// final argument 2 equals the number of elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            //Attempt to Establish communication with BSUT
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement sm1e = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.INCORRECT);
            sm1e.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sm1e.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(sm1e);
            StatusMessageElement sm2e = new StatusMessageElement(MsgType.OPTX_Data_Packet, false, 2, MsgDecodedEnum.INCORRECT);
            sm2e.strReceivedExpData = "Tester sent Prop/1e data packet.";
            sm2e.strNotreceivedExpData = "Tester yet to send Prop/1e data packet, please adjust the coil!";
            statusMessageElements.Add(sm2e);
            return new StatusMessage(statusMessageElements, 2);
        }

        /// <summary>
        /// No setup is done before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Validation is always allowed to proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
    }
}
