/*
 * Runs one compliance test case in which the tester sends packets of the Reserved message type,
 * then judges the captured traffic. ExecuteTestcase, for a selected case only, builds a payload
 * from the Reserved type byte and the bytes UpdatePayload returns for it. It then starts the
 * tester on the OPT section, has the operator remove and replace the coil, waits for the status
 * elements AddStatusMsgs defines, and stores the capture in qIvalidationhelpers. ValidateTest
 * depends on that stored capture and hands its first entry to ValidateSubTest. That method checks
 * for an RP/0 packet in the power transfer phase, at least three Reserved packets in the
 * calibration phase before it, and the ID packet in the configuration phase before it.
 */
using AppFrameWork;
using Microsoft.Win32;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class PTX_CPX_POW_S11_OPT_017 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool reply = false;

            // Paired with Stop_Service at the end, which is reached for selected and unselected
            // cases alike.
            ObjComm.Start_Service(testCase.TestId, null);


            // When the case is not selected nothing is captured, and ValidateTest then takes its
            // Invalid branch.
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                List<byte> payload = new List<byte>();
                // Payload layout: the Reserved type byte first, then whatever UpdatePayload
                // produces for that same type.
                payload.Add((byte)MsgType.Reserved);
                payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Reserved));

                // Resets tester state from the previous case before StartTestCase_V_1_3 is called.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                // After starting the Test case we are verifing whether the BSUT start the power signal
                ObjComm.StartTestCase_V_1_3(MessageCommands.FC_PROP, CoilType.Type1_A6, SectionID.OPT, false, false, payload);

                // Oce re adjust the coil (Remove the coil)
                ObjComm.Pol_UserInteractions(TestAction.Remove_User_Adjust, CoilType.Type1_A1, true, true, false);

                // Short pause between the two operator prompts.
                ObjComm.WaitFor(500);

                // Once re adjust the coil (Keep the coil back)
                ObjComm.Pol_UserInteractions(TestAction.Continue_User_Adjust, CoilType.Type1_A6, true, true, false);

                // Waits on the status elements from AddStatusMsgs, showing the operator their
                // coil-adjust messages until they arrive.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // A single helper is stored per run; ValidateTest uses index 0 only.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._Default, CoilType.Type1_A6));

            }

            ObjComm.Stop_Service(testCase.TestId);


            return reply;
        }

        public override bool ValidateTest()
        {
            bool reply = false;

            // An empty list means ExecuteTestcase captured nothing, so the case is marked Invalid
            // with a re-run message instead of being validated.
            if (qIvalidationhelpers.Count > 0)
            {
                reply = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies the object's current TestResult through UpdateTestResult after
                // ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached, for example, when the case was not selected during execution.
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }

            return reply;
        }

        /// <summary>
        /// Builds three sub-results numbered 0 to 2 and adds them to qITest under gating. If the
        /// power transfer phase or its RP/0 packet is missing, only sub-result 0 is added, as FAIL.
        /// Otherwise all three are added in order.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool reply = false;

            try
            {

                // verify whether tester has sent RP/0 packet and has identified ping response or a proper response
                QITestResult qITestresult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);

                QITestResult qITestresult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved Packet", 1);

                QITestResult qITestresult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);


                // Finds the power transfer phase keyed on DevRepInd; its index later anchors the
                // backward searches for earlier phases.
                QIPhaseControl qIPhaseControl_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QIphase_Power_Transfer, 0, 0, MsgType.DevRepInd);

                if (qIPhaseControl_PT != null)
                {
                    // Provisional PASS; the else branch below replaces it with FAIL when no
                    // DevRepInd packet is found in the phase.
                    qITestresult.UpdateTestResult(TestResult.PASS);


                   QIMsg qIMsg_RP0_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_PT, MsgType.DevRepInd, 1);

                    if (qIMsg_RP0_pkt != null)
                    {

                        // The start time is written with at most two decimals, so 7.125 prints as
                        // 7.13.
                        qITestresult.UpdateTestDesc("Tester sent RP/0 packet at " + qIMsg_RP0_pkt.dStartTime.ToString("0.##"));

                        qITest.AddTest(qITestresult);

                        // need to check in caliberation Phase        
                        QIPhaseControl qIPhaseControl_Cal = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QIphase_Calibration, qIPhaseControl_PT.index);

                        // The calibration phase is searched backwards from the power transfer
                        // index, so it is the one preceding this power transfer.
                        if (qIPhaseControl_Cal != null)
                        {
                            //Tester should send atleast 3 RESERVED packets 
                            List<QIMsg> list_reserved_packets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl_Cal.qIMsgs, MsgType.Reserved);

                            // At least three Reserved packets are required: 3 or more gives PASS,
                            // 0 to 2 gives Invalid, and either way the count goes into the
                            // description.
                            if (list_reserved_packets.Count >= 3)
                            {
                                qITestresult1.UpdateTestResult(TestResult.PASS);

                                // Timing is mapped to the first Reserved packet, with its start
                                // time used for both start and stop.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestresult1, list_reserved_packets.First().GlobalPktIndex, list_reserved_packets.First().dStartTime, list_reserved_packets.First().dStartTime);
                            }

                            else
                                qITestresult1.UpdateTestResult(TestResult.Invalid);

                            // Written after the result in both branches, so the count always
                            // shows.
                            qITestresult1.UpdateTestDesc("Tester sent " + list_reserved_packets.Count + " Reserved packets");

                        }
                        else
                        {
                            qITestresult1.UpdateTestDesc("BSUT could not enter into Calibration Phase.");

                            // Without a calibration phase, sub-result 1 is Invalid rather than
                            // FAIL.
                            qITestresult1.UpdateTestResult(TestResult.Invalid);

                        }

                        // Added whether or not the calibration phase was found.
                        qITest.AddTest(qITestresult1);


                        // need to check in configuration Phase        
                        QIPhaseControl qIPhaseControl_config = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QIphase_Configuration, qIPhaseControl_PT.index);

                        // The configuration phase is searched backwards from the same power
                        // transfer index. Find passes the first IDPrgmd message, or null, to
                        // VerifyIdentificationPacket, which fills sub-result 2.
                        if (qIPhaseControl_config != null)

                            ObjComm.objhelper.VerifyIdentificationPacket(qITestresult2, qIPhaseControl_config.qIMsgs.Find(x => x.msgType == MsgType.IDPrgmd));

                        else
                        {
                            qITestresult2.UpdateTestDesc("BSUT could not enter into Configuration Phase.");

                            qITestresult2.UpdateTestResult(TestResult.Invalid);
                        }

                        // Added in both branches, so once the RP/0 packet is found, all three
                        // sub-results reach qITest.
                        qITest.AddTest(qITestresult2);

                    }
                    else
                    {
                        // Overrides the provisional PASS set when the phase was found.
                        qITestresult.UpdateTestResult(TestResult.FAIL);
                        qITestresult.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(qITestresult);
                    }


                }
                else
                {
                    // No power transfer phase with DevRepInd: only sub-result 0 is recorded, as
                    // FAIL.
                    qITestresult.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    qITestresult.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITestresult);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged; sub-results added before the throw remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return reply;


        }




        /// <summary>
        /// Defines the two elements waitforvalidMsgs waits on: CD_Monitoring given 1, then Reserved
        /// given 2, both with the same decoded value, wrapped in a StatusMessage given 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> lstElements = new List<StatusMessageElement>();

            // Communcation established
            StatusMessageElement PingresponseElement = new StatusMessageElement(MsgType.CD_Monitoring, false, 1, MsgDecodedEnum._CD_Monitoring_STATUS_2298);
            PingresponseElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            PingresponseElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";


            lstElements.Add(PingresponseElement);

            // Reserved packet sent
            StatusMessageElement PropElement = new StatusMessageElement(MsgType.Reserved, false, 2, MsgDecodedEnum._CD_Monitoring_STATUS_2298);
                // Operator texts: one for once the Reserved packet is seen, one asking for coil
                // adjustment while it is awaited.
                PropElement.strReceivedExpData = "Tester sent Reserved data packet.";
                PropElement.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";


            lstElements.Add(PropElement);

            // The list order is CD_Monitoring first, then Reserved.
            return new StatusMessage(lstElements, 2);


        }

        /// <summary>
        /// No checks are made before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false without checking anything.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
