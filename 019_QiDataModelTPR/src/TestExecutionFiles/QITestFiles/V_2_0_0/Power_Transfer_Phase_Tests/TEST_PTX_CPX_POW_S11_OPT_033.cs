/*
 * Performs one tester capture and validates it. ExecuteTestcase builds a payload led by the byte
 * 0xE4, starts the tester case, asks the user to place and then remove coils, waits for messages
 * and saves them in qIvalidationhelpers. ValidateTest sends the first saved helper to
 * ValidateSubTest. That method locates the power transfer phase containing an RP/0 packet, then
 * looks backward from its index for the calibration and identification/configuration phases,
 * adding up to three sub-results. ValidateTest depends on ExecuteTestcase having run, since an
 * empty helper list fails the case.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_OPT_033 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            var bTestResult = false;//Set to failure as default
            // Stop_Service at the end runs for selected and unselected cases alike, closing what
            // Start_Service opened.
            ObjComm.Start_Service(testCase.TestId);
            // When the case is not selected, no helper is stored, so ValidateTest takes its FAIL
            // branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> updatedPayload = new List<byte>();
                // The leading payload byte equals the value given to UpdatePayload, and the bytes
                // it returns are appended after it.
                updatedPayload.Add((byte)0xE4);
                updatedPayload.AddRange(ObjComm.objhelper.UpdatePayload(0xE4));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(53, CoilType.EPP1V5_CoilSet, SectionID.EPP, false, false, updatedPayload);
                // The prompts follow a fixed sequence: place the NoPhantom coil, wait, then remove
                // the EPP1V5 coil set.
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.NoPhantom, true, true, false);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.EPP1V5_CoilSet, true, true, false);
                // Waits for messages, and AddStatusMsgs supplies the texts shown for seen and
                // not-yet-seen packets.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Tags the captured messages with CPX_POW_05 and the EPP1V5 coil set; validation
                // reads only element 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CPX_POW_05, CoilType.EPP1V5_CoilSet));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bTestResult;
        }

        public override bool ValidateTest()
        {
            var bTestResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bTestResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-results are in, the result object's own current result is passed
                // back into UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bTestResult;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var bTestResult = false;//Set to failure as default
            try
            {
                // There are three sub-results, numbered 0 to 2: qit_prop_20 holds the RP/0 check,
                // qit_prop_20_reserved_encoded the Reserved_228 count in calibration, and qit_id
                // the ID packet minor version.
                QITestResult qit_prop_20 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);
                QITestResult qit_prop_20_reserved_encoded = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved Packet", 1);
                QITestResult qit_id = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);
                // With no power transfer phase holding RP/0, validation adds just the RP/0
                // sub-result as a Warning.
                QIPhaseControl PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, expData_Type.NotApplicable, MsgType.RP0_packet);
                if (PowerTransferPhase != null)
                {
                    qit_prop_20.UpdateTestResult();
                    // If the phase exists but no RP/0 packet is returned, the outcome is a Warning
                    // and the remaining two sub-results are skipped.
                    var RP_Rxed = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransferPhase, MsgType.RP0_packet, 1);
                    if (RP_Rxed != null)
                    {
                        // Formatted with "0.##", so 3.456 prints as "3.46" and 7.0 as "7".
                        qit_prop_20.UpdateTestDesc("Tester sent RP/0 packet at " + RP_Rxed.dStartTime.ToString("0.##"));
                        qITest.AddTest(qit_prop_20);

                        // Finds the calibration phase that comes before the power transfer phase,
                        // searching from that phase's index.
                        var CalibrationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Calibration_Phase, PowerTransferPhase.index);
                        if (CalibrationPhase != null)
                        {
                            var propPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(CalibrationPhase.qIMsgs, MsgType.Reserved_228);
                            // Needs three or more Reserved_228 packets: e.g. 2 gives FAIL, while 3
                            // passes and maps the first packet's global index and start time, used
                            // as both start and end.
                            if (propPackets.Count >= 3)
                            {
                                qit_prop_20_reserved_encoded.UpdateTestResult();
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qit_prop_20_reserved_encoded, propPackets.First().GlobalPktIndex, propPackets.First().dStartTime, propPackets.First().dStartTime);
                            }
                            else
                                qit_prop_20_reserved_encoded.UpdateTestResult(TestResult.FAIL);
                            // The count is reported in both branches, e.g. "Tester sent 1 Reserved
                            // packets" on a failure.
                            qit_prop_20_reserved_encoded.UpdateTestDesc("Tester sent " + propPackets.Count.ToString() + " Reserved packets");
                        }
                        else
                        {
                            qit_prop_20_reserved_encoded.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            qit_prop_20_reserved_encoded.UpdateTestResult(TestResult.FAIL);
                        }
                        // This sub-result is added even when no calibration phase exists, with
                        // FAIL and its own description.
                        qITest.AddTest(qit_prop_20_reserved_encoded);

                        //Verify Minor Version
                        QIPhaseControl phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, PowerTransferPhase.index);
                        if (phase != null)
                        {
                            // Find yields null if no Identification message is in the phase, and
                            // the null goes straight into VerifyIdentificationPacket.
                            ObjComm.objhelper.VerifyIdentificationPacket(qit_id, phase.qIMsgs.Find(x => x.msgType == MsgType.Identification), -1, 2, 1, 0u);
                        }
                        else
                        {
                            qit_id.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            qit_id.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(qit_id);
                    }
                    else
                    {
                        qit_prop_20.UpdateTestResult(TestResult.Warning);
                        qit_prop_20.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(qit_prop_20);
                    }
                }
                else
                {
                    // A missing phase is reported as a Warning, not FAIL.
                    qit_prop_20.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    qit_prop_20.UpdateTestResult(TestResult.Warning);
                    qITest.AddTest(qit_prop_20);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown; sub-results added earlier remain
                // attached to qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.D_Exception, testCase.TestId + " --> ValidateTest()" + e);
            }
            return bTestResult;
        }

        /// <summary>
        /// Supplies two status elements to waitforvalidMsgs: Ping for communication and
        /// Reserved_228 created with count 2, wrapped in a StatusMessage that is also given 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusElements_Tx = new List<StatusMessageElement>();
            StatusMessageElement comEstablish = new StatusMessageElement(MsgType.Ping, false);
            comEstablish.strReceivedExpData = "Tester establishes Communication with BSUT.";
            comEstablish.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusElements_Tx.Add(comEstablish);
            StatusMessageElement exit_ConfigPhase = new StatusMessageElement(MsgType.Reserved_228, false, 2);
            exit_ConfigPhase.strReceivedExpData = "Tester sent Reserved data packet.";
            exit_ConfigPhase.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";
            StatusElements_Tx.Add(exit_ConfigPhase);
            return new StatusMessage(StatusElements_Tx, 2);
        }
    }
}
