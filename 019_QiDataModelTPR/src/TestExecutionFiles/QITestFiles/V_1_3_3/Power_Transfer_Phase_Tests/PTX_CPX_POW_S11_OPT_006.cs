/*
 * Runs one power-transfer conformance case against the BSUT, then grades the captured packet log.
 * When the case is selected, ExecuteTestcase plays the scenario and stores the captured messages
 * in qIvalidationhelpers. ValidateTest passes the first stored entry to ValidateSubTest.
 * ValidateSubTest anchors on the power-transfer phase holding a Receive Power packet and looks
 * back from it for the calibration and identification phases. AddStatusMsgs defines what the
 * capture waits for. ExecuteTestcase must run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class PTX_CPX_POW_S11_OPT_006 : TCExecutionAbstract
    {
        #region Member functions
        /// <summary>
        /// Test case execution function. This function contains the test steps defined in the design.
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {

            Boolean bRet = false;
            // Start_Service and Stop_Service wrap the whole method, so the service is opened and
            // closed even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            // When unselected, nothing is appended to qIvalidationhelpers, and ValidateTest then
            // takes its Error branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> proprietarydata = new List<byte>();
                //Tester establishes Communication with BSUT (~10 seconds).
                //Tester establishes Power Transfer Contract with BSUT.
                //Tester sends Prop/41 packet, and the BSUT settles in a steady state.
                //Power Transfer Phase begins
                proprietarydata.Add(0x29);
                // The leading byte goes first, followed by the bytes UpdatePayload builds for that
                // same byte; the order matters because AddRange appends.
                proprietarydata.AddRange(ObjComm.objhelper.UpdatePayload(0x29));

                // Clearing runs before the case is started, so the start happens after the earlier
                // case is cleared.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                // Starts the scenario on the primary coil in the FOD conformance section, with the
                // payload built above.
                ObjComm.StartTestCase_V_1_3(53, AppFrameWork.CoilType.PRIMARY_COIL_MS, SectionID.FOD_CONFORMANCE,
                    false, false, proprietarydata);
                 // Two operator prompts separated by a pause: first the secondary-coil device,
                 // then the case prompt on the primary coil.
                 ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.LARGE_COIL_DEVICE, AppFrameWork.CoilType.SECONDARY_COIL_DEFAULT);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.UI_PTX_CPX_POW_S11_OPT_005, AppFrameWork.CoilType.PRIMARY_COIL_MS);
                // Waits on the list from AddStatusMsgs until its packets are seen or the wait
                // ends.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Captures the updated messages with the compliance subtest and primary coil; only
                // index 0 is validated later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLIANCE, AppFrameWork.CoilType.PRIMARY_COIL_MS));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRet;

        }

        /// <summary>
        /// This function is used to validate the test results and shall initiate checking the individual results.
        /// </summary>
        /// <returns></returns>
        public override Boolean ValidateTest()
        {
            Boolean retTestResult = false;
            // No stored helper means no capture, so the whole case is marked Error without running
            // sub-tests.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked; any later entries are not read.
                retTestResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-results are added, the object's current result is passed back to
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retTestResult;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean retVal = false;
            try
            {
                // testres2 and testres3 are created here but added to qITest only on the path
                // where an RP/0 packet exists.
                QITestResult testres1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP/0 Packet", (int)SubTestcase.RP_1);
                QITestResult testres2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PROP/2o Packet", (int)SubTestcase.PROP_8);
                QITestResult testres3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Minor version of ID Packet", (int)SubTestcase.ID_PACKET);

                // Every later phase search is measured back from this phase's index.
                QIPhaseControl phaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.RECEIVE_POWER);
                if (phaseControl != null)
                {
                    testres1.UpdateTestResult(TestResult.NotTested);
                    QIMsg qIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseControl, MsgType.RECEIVE_POWER);
                    if (qIMsg != null)
                    {
                        // The "0.##" format gives at most two decimals without trailing zeros, for
                        // example 4.5 shows as "4.5".
                        testres1.UpdateTestDesc($"Tester sent RP/0 packet at {qIMsg.dStartTime.ToString("0.##")}");
                        qITest.AddTest(testres1, true);

                        // Searching back from the power-transfer index means only a calibration
                        // phase that precedes it qualifies.
                        QIPhaseControl phaseControl2 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, phaseControl.index);
                        if (phaseControl2 != null)
                        {
                            List<QIMsg> qIMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(phaseControl2.qIMsgs, MsgType.PROPRIETARY_41);
                            // At least three proprietary packets give NotTested, mapped to the
                            // first packet's index, with its start time used twice. With one
                            // packet the result is Error and the text reads "Tester sent 1 PROP/2o
                            // packets".
                            if (qIMsgs.Count >= 3)
                            {
                                testres2.UpdateTestResult(TestResult.NotTested);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testres2, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStartTime);
                            }
                            else
                                testres2.UpdateTestResult(TestResult.Error);
                            // This runs after both branches, so the count appears in the
                            // description in either case.
                            testres2.UpdateTestDesc($"Tester sent {qIMsgs.Count.ToString()} PROP/2o packets");
                        }
                        else
                        {
                            testres2.UpdateTestDesc($"BSUT could not enter into Calibration Phase.");
                            testres2.UpdateTestResult(TestResult.Error);
                        }
                        qITest.AddTest(testres2, true);

                        // Looks back from the same power-transfer index for the identification
                        // phase.
                        QIPhaseControl phaseControl1 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, phaseControl.index);
                        if (phaseControl1 != null)
                        {
                            // Find yields null when no Identification message is present, and
                            // VerifyIdentificationPacket receives that null.
                            ObjComm.objhelper.VerifyIdentificationPacket(testres3, phaseControl1.qIMsgs.Find(x => (x.msgType == MsgType.Identification)));
                        }
                        else
                        {
                            testres3.UpdateTestDesc($"BSUT could not enter into Configuration Phase.");
                            testres3.UpdateTestResult(TestResult.Error);
                        }
                        qITest.AddTest(testres3, true);

                    }
                    else
                    {
                        // The phase exists but has no RP/0 packet. This is the only result
                        // recorded on this path.
                        testres1.UpdateTestResult(TestResult.FAIL);
                        testres1.UpdateTestDesc($"Tester failed to send RP/0 Packet .");
                        qITest.AddTest(testres1, true);
                    }
                }
                else
                {
                    // Without the power-transfer phase, only testres1 is recorded, as FAIL.
                    testres1.UpdateTestDesc($"BSUT could not enter into Power transfer phase with RP/0 packet.");
                    testres1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(testres1, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, not rethrown. Results already added remain, and retVal
                // is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"{this.testCase.TestId} --> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Lists the two packets the capture waits for, in order: contract established, then the
        /// proprietary packet, each with seen and not-yet-seen texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement msg1;
            msg1 = new StatusMessageElement(MsgType.POWER_CONTRACT_ESTABLISHED, false, 1, MsgDecodedEnum.GETDECODEDLIST);
            msg1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            msg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(msg1);

            StatusMessageElement msg2;
            msg2 = new StatusMessageElement(MsgType.PROPRIETARY_41, false, 2, MsgDecodedEnum.GETDECODEDLIST);
            msg2.strReceivedExpData = "Tester sent Prop/2o data packet.";
            msg2.strNotreceivedExpData = "Tester yet to send Prop/2o data packet, please adjust the coil!";
            statusMessageElements.Add(msg2);

            // The count of 2 equals the elements added above.
            return new StatusMessage(statusMessageElements, 2);
        }
        #endregion
    }
}
