/*
 * Runs one tester capture and then checks it. ExecuteTestcase builds a payload whose first byte is
 * 0xE2, starts the tester case, prompts the user to place and then remove coils, waits for
 * messages and stores them in qIvalidationhelpers. ValidateTest passes the first stored helper to
 * ValidateSubTest. That method finds the power transfer phase holding an RP/0 packet, then
 * searches backward from that phase's index for the calibration and identification/configuration
 * phases, adding up to three sub-results. ExecuteTestcase must run first, because an empty helper
 * list makes ValidateTest fail the case.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_OPT_032 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            var bTestResult = false;//Set to failure as default
            // Start_Service and Stop_Service bracket the run, and Stop_Service is reached whether
            // or not the case is selected.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case captures nothing, so qIvalidationhelpers stays empty and
            // ValidateTest later marks the case FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> updatedPayload = new List<byte>();
                // The payload starts with the same byte value that is passed to UpdatePayload,
                // followed by whatever bytes UpdatePayload returns for it.
                updatedPayload.Add((byte)0xE2);
                updatedPayload.AddRange(ObjComm.objhelper.UpdatePayload(0xE2));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(53, CoilType.EPP1V5_CoilSet, SectionID.EPP, false, false, updatedPayload);
                // The user prompts run in a fixed order: place the coil given as NoPhantom, wait,
                // then remove the EPP1V5 coil set.
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.NoPhantom, true, true, false);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.EPP1V5_CoilSet, true, true, false);
                // Waits on incoming messages, using AddStatusMsgs to tell the user which expected
                // packets have or have not been seen yet.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are wrapped with subtest CPX_POW_05 and the EPP1V5 coil
                // set; only index 0 of this list is validated later.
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
                // Writes the result object's current result back through UpdateTestResult once
                // ValidateSubTest has added its sub-results.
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
                // There are three sub-results, numbered 0 to 2: qit_prop_20 carries the RP/0
                // check, qit_prop_20_reserved_encoded the PROP/20 count in calibration, and qit_id
                // the ID packet minor version.
                QITestResult qit_prop_20 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);
                QITestResult qit_prop_20_reserved_encoded = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PROP/20 Packet", 1);
                QITestResult qit_id = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);
                // If no power transfer phase with an RP/0 packet is found, only the RP/0
                // sub-result is added, as a Warning.
                QIPhaseControl PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, expData_Type.NotApplicable, MsgType.RP0_packet);
                if (PowerTransferPhase != null)
                {
                    qit_prop_20.UpdateTestResult();
                    // Even when the phase is found, a missing RP/0 packet ends validation with a
                    // Warning, and the calibration and ID sub-results are never added.
                    var RP_Rxed = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransferPhase, MsgType.RP0_packet, 1);
                    if (RP_Rxed != null)
                    {
                        // The start time shows at most two decimals, e.g. 12.345 becomes "12.35"
                        // and 12.0 becomes "12".
                        qit_prop_20.UpdateTestDesc("Tester sent RP/0 packet at " + RP_Rxed.dStartTime.ToString("0.##"));
                        qITest.AddTest(qit_prop_20);

                        // Looks for a calibration phase before the power transfer phase, starting
                        // from that phase's index.
                        var CalibrationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,AppFrameWork.Phase_Type.Calibration_Phase, PowerTransferPhase.index);
                        if (CalibrationPhase != null)
                        {
                            var propPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(CalibrationPhase.qIMsgs, MsgType.Prop_0x20_Packet);
                            // At least three PROP/20 packets pass; two gives FAIL. On a pass, the
                            // first packet's global index is recorded, and its start time is used
                            // for both timing arguments.
                            if (propPackets.Count >= 3)
                            {
                                qit_prop_20_reserved_encoded.UpdateTestResult();
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qit_prop_20_reserved_encoded, propPackets.First().GlobalPktIndex, propPackets.First().dStartTime, propPackets.First().dStartTime);
                            }
                            else
                                qit_prop_20_reserved_encoded.UpdateTestResult(TestResult.FAIL);
                            // The description is set in both branches, so a failing run still
                            // reports the count, e.g. "Tester sent 2 PROP/20 packets".
                            qit_prop_20_reserved_encoded.UpdateTestDesc("Tester sent " + propPackets.Count.ToString() + " PROP/20 packets");
                        }
                        else
                        {
                            qit_prop_20_reserved_encoded.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            qit_prop_20_reserved_encoded.UpdateTestResult(TestResult.FAIL);
                        }
                        // This sub-result is added whether or not the calibration phase was found,
                        // so it follows the RP/0 sub-result whenever RP/0 was seen.
                        qITest.AddTest(qit_prop_20_reserved_encoded);

                        //Verify Minor Version
                        QIPhaseControl phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, PowerTransferPhase.index);
                        if (phase != null)
                        {
                            // List.Find returns null when the phase has no Identification message,
                            // and that null is passed to VerifyIdentificationPacket unchanged.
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
                    // A missing phase is reported as a Warning rather than FAIL.
                    qit_prop_20.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    qit_prop_20.UpdateTestResult(TestResult.Warning);
                    qITest.AddTest(qit_prop_20);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown; any sub-results added before it stay
                // in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.D_Exception, testCase.TestId + " --> ValidateTest()" + e);
            }
            return bTestResult;
        }

        /// <summary>
        /// Builds the progress hints for waitforvalidMsgs: a Ping element for communication and a
        /// PROP/20 element created with count 2, and the StatusMessage itself is also given 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusElements_Tx = new List<StatusMessageElement>();
            StatusMessageElement comEstablish = new StatusMessageElement(MsgType.Ping, false);
            comEstablish.strReceivedExpData = "Tester establishes Communication with BSUT.";
            comEstablish.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusElements_Tx.Add(comEstablish);
            StatusMessageElement exit_ConfigPhase = new StatusMessageElement(MsgType.Prop_0x20_Packet, false, 2);
            exit_ConfigPhase.strReceivedExpData = "Tester sent Prop/20 data packet.";
            exit_ConfigPhase.strNotreceivedExpData = "Tester yet to send Prop/20 data packet, please adjust the coil!";
            StatusElements_Tx.Add(exit_ConfigPhase);
            return new StatusMessage(StatusElements_Tx, 2);
        }
    }
}
