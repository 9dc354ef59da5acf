/*
 * Runs one compliance test case in which the tester sends PropPrgmd packets, then checks the
 * captured traffic. ExecuteTestcase works only on a selected case. It builds a payload from the
 * PropPrgmd type byte plus helper bytes, starts the tester, prompts coil removal and replacement,
 * waits for the status elements from AddStatusMsgs, and stores the capture as one
 * QIvalidationhelper. ValidateTest must run afterwards because it reads that stored helper; with
 * none it marks the case Invalid. ValidateSubTest finds the power transfer phase, looks back from
 * it to the calibration and configuration phases, and adds up to three sub-results to the case's
 * result object.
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
    class PTX_CPX_POW_S11_OPT_013 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool reply = false;

            // Opened here and closed by Stop_Service at the end of the method, which runs whether
            // or not the case is selected.
            ObjComm.Start_Service(testCase.TestId, null);


            // An unselected case skips capture entirely, so qIvalidationhelpers stays empty and
            // ValidateTest later reports Invalid.
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                List<byte> payload = new List<byte>();
                // The message type byte leads the payload, and UpdatePayload, given the same type,
                // supplies the bytes that follow it.
                payload.Add((byte)MsgType.PropPrgmd);
                payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.PropPrgmd));

                // Clears tester state left from the previous case before this case is started.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                ObjComm.StartTestCase_V_1_3(MessageCommands.FC_PROP, CoilType.Type1_A6, SectionID.OPT, false, false, payload);

                // Operator prompts come in a fixed order: take the coil away, pause, then put it
                // back with the Type1_A6 setting the case was started with.
                ObjComm.Pol_UserInteractions(TestAction.Remove_User_Adjust, CoilType.Type1_A1, true, true, false);

                ObjComm.WaitFor(500);

                ObjComm.Pol_UserInteractions(TestAction.Continue_User_Adjust, CoilType.Type1_A6, true, true, false);

                // Blocks while watching for the two status elements from AddStatusMsgs; their
                // not-received texts ask the operator to adjust the coil until each one is seen.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Exactly one helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._Default, CoilType.Type1_A6));

            }

            ObjComm.Stop_Service(testCase.TestId);


            return reply;
        }

        public override bool ValidateTest()
        {
            bool reply = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results are added inside ValidateSubTest, and its return value becomes this
                // method's return.
                reply = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Feeds the result object's current TestResult back through UpdateTestResult once
                // the sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored no capture, for example because the case was
                // not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }

            return reply;
        }

        /// <summary>
        /// Results are gated. Without a power transfer phase, or without the RP/0 packet, only
        /// sub-result 0 is added, as FAIL; otherwise sub-results 0, 1 and 2 are all added. The
        /// numbers 0 to 2 given to the QITestResult constructors order them under qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool reply = false;

            try
            {

                // verify whether tester has sent RP/0 packet and has identified ping response or a proper response
                QITestResult qITestresult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);

                QITestResult qITestresult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PROP/12 Packet", 1);

                QITestResult qITestresult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);


                // Locates the power transfer phase keyed on DevRepInd in the helper's phase list;
                // null sends control to the FAIL branch at the end.
                QIPhaseControl qIPhaseControl_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QIphase_Power_Transfer, 0, 0, MsgType.DevRepInd);

                if (qIPhaseControl_PT != null)
                {
                    // Set before the packet lookup; the else branch below overwrites it with FAIL
                    // when no DevRepInd packet is found.
                    qITestresult.UpdateTestResult(TestResult.PASS);


                   QIMsg qIMsg_RP0_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_PT, MsgType.DevRepInd, 1);

                    if (qIMsg_RP0_pkt != null)
                    {

                        // The format "0.##" keeps up to two decimals, so a start time of 12.3456
                        // prints as 12.35 and 12.0 prints as 12.
                        qITestresult.UpdateTestDesc("Tester sent RP/0 packet at " + qIMsg_RP0_pkt.dStartTime.ToString("0.##"));

                        qITest.AddTest(qITestresult);

                        // need to check in caliberation Phase        
                        QIPhaseControl qIPhaseControl_Cal = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QIphase_Calibration, qIPhaseControl_PT.index);

                        // The calibration phase is searched backwards from the power transfer
                        // phase's index, so it is the one that led into this power transfer.
                        if (qIPhaseControl_Cal != null)
                        {
                            //Tester should send atleast 3 proprietary data packets
                            List<QIMsg> list_prop_packets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl_Cal.qIMsgs, MsgType.PropPrgmd);

                            // Three or more PropPrgmd packets pass. For example, 2 packets give
                            // Invalid with "Tester sent 2 PROP/12 packets", while 3 give PASS.
                            if (list_prop_packets.Count >= 3)
                            {
                                qITestresult1.UpdateTestResult(TestResult.PASS);

                                // Timing is tied to the first packet of the list, whose start time
                                // is passed as both start and stop.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestresult1, list_prop_packets.First().GlobalPktIndex, list_prop_packets.First().dStartTime, list_prop_packets.First().dStartTime);
                            }

                            else
                                qITestresult1.UpdateTestResult(TestResult.Invalid);

                            // The count is written in both the PASS and the Invalid case.
                            qITestresult1.UpdateTestDesc("Tester sent " + list_prop_packets.Count + " PROP/12 packets");

                        }
                        else
                        {
                            qITestresult1.UpdateTestDesc("BSUT could not enter into Calibration Phase.");

                            qITestresult1.UpdateTestResult(TestResult.Invalid);

                        }

                        // Added whether or not the calibration phase was found.
                        qITest.AddTest(qITestresult1);


                        // need to check in configuration Phase        
                        QIPhaseControl qIPhaseControl_config = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QIphase_Configuration, qIPhaseControl_PT.index);

                        // The configuration phase is also searched backwards from the power
                        // transfer index. Find hands the first IDPrgmd message in it, or null if
                        // there is none, to VerifyIdentificationPacket, which sets sub-result 2.
                        if (qIPhaseControl_config != null)

                            ObjComm.objhelper.VerifyIdentificationPacket(qITestresult2, qIPhaseControl_config.qIMsgs.Find(x => x.msgType == MsgType.IDPrgmd));

                        else
                        {
                            qITestresult2.UpdateTestDesc("BSUT could not enter into Configuration Phase.");

                            qITestresult2.UpdateTestResult(TestResult.Invalid);
                        }

                        qITest.AddTest(qITestresult2);

                    }
                    else
                    {
                        // Overwrites the PASS set when the phase was found.
                        qITestresult.UpdateTestResult(TestResult.FAIL);
                        qITestresult.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(qITestresult);
                    }


                }
                else
                {
                    qITestresult.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    qITestresult.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITestresult);
                }

            }
            catch (Exception ex)
            {
                // Any exception ends validation with only a log entry; sub-results already added
                // to qITest stay there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return reply;


        }

        /// <summary>
        /// Builds what waitforvalidMsgs watches for: a CD_Monitoring element given 1, then a
        /// PropPrgmd element given 2, both with the same decoded value, packed into a StatusMessage
        /// given 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> lstElements = new List<StatusMessageElement>();

            // Communcation established
            StatusMessageElement PingresponseElement = new StatusMessageElement(MsgType.CD_Monitoring, false, 1, MsgDecodedEnum._CD_Monitoring_STATUS_2298);
            // Operator texts for this element: one for once it is received, one while it is still
            // awaited.
            PingresponseElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            PingresponseElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";


            lstElements.Add(PingresponseElement);

            // Proprietary packet sent
            StatusMessageElement PropElement = new StatusMessageElement(MsgType.PropPrgmd, false, 2, MsgDecodedEnum._CD_Monitoring_STATUS_2298);
                PropElement.strReceivedExpData = "Tester sent Prop/12 data packet.";
                PropElement.strNotreceivedExpData = "Tester yet to send Prop/12 data packet, please adjust the coil!";


            lstElements.Add(PropElement);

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
