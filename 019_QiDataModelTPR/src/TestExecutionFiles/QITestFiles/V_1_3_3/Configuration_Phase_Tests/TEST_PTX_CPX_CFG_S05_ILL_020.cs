/*
 * Runs one Qi configuration-phase test in which the tester sends a WPID/hi packet after a
 * configuration packet, then grades how the unit under test terminates. ExecuteTestcase enables
 * the WPID entry, starts the tester, waits for the configuration and WPID packets, and keeps the
 * capture in a QIvalidationhelper. ValidateTest gives the first kept helper to ValidateSubTest,
 * which locates the phases and packets and records up to three sub-results. These cover the WPID
 * packet, T_terminate and the configuration packet. AddStatusMsgs names the packets the wait
 * follows and the prompts for each.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// ValidateTest depends on ExecuteTestcase having run first, since it only reads
    /// qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_CFG_S05_ILL_020 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bIsPassed = false;
            // The service is started before the selection check, and the matching Stop_Service
            // call sits outside the if block.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // For an unselected case no helper is stored, which makes ValidateTest report
            // NotTested.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> listEnumDecode = new List<byte>();

                // Replaces the empty list with the decoded bytes for the WPID enable entry, used
                // by the tester setup on the next line.
                listEnumDecode = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WPIDPktENa, -1);
                ObjComm.StartTestCase_V_1_3(18, CoilType.PTx, SectionID.EPP_6, false, true, listEnumDecode, false, -1, true, 0, false, false, -1, QISpecVersion.v1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.PrintCoilPathLoss, CoilType.PTx, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.EnsureCoilPlacementOnDVT, CoilType.PTx, true, true, false);
                // Blocks on the packets named in AddStatusMsgs for at most the one-minute timing
                // parameter, with operator prompts for each packet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the collected messages, phases and assertion messages that
                // ValidateSubTest later reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PwrTxPL_OperationalFreq, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bIsPassed;
        }

        public override bool ValidateTest()
        {
            bool bIsPassed = false;

            // Only the first stored helper is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                bIsPassed = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Sends the result object's current TestResult back through UpdateTestResult after
                // the sub-tests are attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when nothing was captured, including when the case was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bIsPassed;
        }

        /// <summary>
        /// The three sub-results are attached only as far as the lookups get. A missing service
        /// phase or service packet leaves just the configuration sub-result, and a missing WPID
        /// packet just the first. An exception stops the remaining checks and is logged. The
        /// returned flag stays false; results are read from qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {

                // The numbers 1, 2 and 3 give each sub-result its index.
                QITestResult objqitest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID/hi packet", 1);
                QITestResult objqitest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult objqitest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);

                // With no identification and configuration phase found, control goes to the
                // termination check in the last else branch.
                QIPhaseControl phaseobj = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1, MsgType.NONE);
                if (phaseobj != null)
                {
                    //Evaluate and verify WPID packet
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseobj, MsgType.WPIDmiPkt, 1);

                    //WPID packet is expected.
                    if (Illegal_pkt != null)
                    {
                        //Evaluate and verify WPID/hi packet
                        //Verify service packet
                        QIPhaseControl servicephaseobj = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.ConfigurationService, phaseobj.index);
                        //Service packet is expected.
                        if (servicephaseobj != null)
                        {
                            // The configuration service packet is taken from the service phase
                            // found before the WPID packet's phase.
                            QIMsg ServicePkt = ObjComm.objhelper.GetExpectedPacketfromPhase(servicephaseobj, MsgType.ConfigServicePkt, 1);
                            //If  service packet is expected to detected to a valid configuration phase
                            if (ServicePkt != null)
                            {
                                //Verify the  wpid/hi packet 
                                QIMsgElement decodedEls_WPID = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.WPID);
                                // The CRC element is read from the same packet as the WPID
                                // element, so both checks refer to one captured packet.
                                QIMsgElement decodedEls_CRC = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.CRC);
                                // PASS needs both the WPID element and the CRC element to equal
                                // their fixed expected numbers; a mismatch in either gives
                                // NotTested.
                                if (decodedEls_WPID.ParamValue == 2330273 && decodedEls_CRC.ParamValue == 21446)
                                {
                                    objqitest.UpdateTestResult(TestResult.PASS);
                                    // Each branch logs two lines, the WPID value with the packet
                                    // time in milliseconds and the CRC value.
                                    objqitest.UpdateTestDesc("Tester sent WPID data packet is " + decodedEls_WPID?.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.mSec), -1);
                                    objqitest.UpdateTestDesc("Tester sent WPID packet With CRC value " + decodedEls_CRC?.ParamValue.ToString(), -1);
                                }
                                else
                                {
                                    objqitest.UpdateTestResult(TestResult.NotTested);
                                    objqitest.UpdateTestDesc("Tester sent WPID data packet is " + decodedEls_WPID?.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.mSec), -1);
                                    objqitest.UpdateTestDesc("Tester sent WPID packet With CRC value " + decodedEls_CRC?.ParamValue.ToString(), -1);
                                }
                                // Looks up the message adjacent to the configuration service
                                // packet in the full message list, to compare its type with the
                                // WPID packet's type.
                                QIMsg Previousmsg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, ServicePkt, true, MsgDecodedEnum.MessageProtocolVersion);
                                // Links the first sub-result to that adjacent message's global
                                // index and start and stop times.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(objqitest, Previousmsg.GlobalPktIndex, Previousmsg.dStartTime, Previousmsg.dStopTime);
                                //Grab the message immediately after service to verify if WPID/hi has come immediately.
                                //After Config service, non zero parameter data packet is expected.
                                if (Previousmsg.msgType == Illegal_pkt.msgType)
                                {
                                    // This replaces the result from the WPID and CRC comparison,
                                    // so adjacency alone sets the first sub-result's final value.
                                    objqitest.UpdateTestResult(TestResult.PASS);
                                    objqitest.UpdateTestDesc("WPID packet is sent next after to CFG packet", -1);
                                    qITest.AddTest(objqitest);
                                }
                                else
                                {
                                    objqitest.UpdateTestResult(TestResult.NotTested);
                                    objqitest.UpdateTestDesc("WPID packet is not sent next after to CFG packet, Verify the setup and rerun", -1);
                                    qITest.AddTest(objqitest);
                                }

                                //Measure Termination pulse;
                                AssersionMsg TermPulse = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.TerminationCoilFault && x.dStartTime > Illegal_pkt.dStartTime);
                                // Uses the first TerminationCoilFault assertion that starts after
                                // the WPID packet; when found, T_terminate comes from the coil
                                // voltage.
                                if (TermPulse != null)
                                {
                                    //Log the measured values 
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(objqitest2, TermPulse, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    // Fallback reference: the first received power packet after
                                    // the WPID packet is used to compute T_terminate.
                                    QIMsg ReceivedPkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.ReceivedPowerPkt && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (ReceivedPkt != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(objqitest2, ReceivedPkt, Illegal_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // No termination event of either kind after the WPID
                                        // packet fails the timing sub-result.
                                        objqitest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                        objqitest2.UpdateTestResult(TestResult.FAIL);
                                    }
                                }

                                qITest.AddTest(objqitest2);
                                // The configuration sub-result checks the service packet found
                                // above, only on this path where it exists.
                                ObjComm.objhelper.VerifyConfigurationPacket(objqitest3, ServicePkt, -1, -1, 1, -1, -1, -1, -1, -1);
                                qITest.AddTest(objqitest3);
                            }
                            else
                            {
                                // The service phase holds no configuration service packet, so the
                                // configuration sub-result alone is added.
                                objqitest3.UpdateTestResult(TestResult.NotTested);
                                objqitest3.UpdateTestDesc("Tester unable to send CFG packet , verify the set up and rerun.", -1);
                                qITest.AddTest(objqitest3);

                            }
                        }
                        else
                        {
                            // No configuration service phase was found before the identification
                            // and configuration phase's index.
                            objqitest3.UpdateTestResult(TestResult.NotTested);
                            objqitest3.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun", -1);
                            qITest.AddTest(objqitest3);
                        }
                    }
                    else
                    {
                        // The phase had no WPID packet, so the timing and configuration
                        // sub-results are not added.
                        objqitest.UpdateTestResult(TestResult.NotTested);
                        objqitest.UpdateTestDesc("Tester unable to send WPID/hi data packet", -1);
                        qITest.AddTest(objqitest);
                    }
                }
                else
                {
                    // Termination is judged from the captured messages using the WPID packet
                    // length from EnumHelper, and the outcome is recorded in the first sub-result.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(objqitest, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.WPIDmiPkt));
                    qITest.AddTest(objqitest);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the lookups end up here and are logged with the test id, and the
                // method then returns.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QIDebugLog, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }
        /// <summary>
        /// Defines the ordered packets the capture waits for: the configuration service packet as
        /// step 1 and the WPID/hi packet as step 2. Each has a received prompt and a
        /// not-yet-received prompt.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> message = new List<StatusMessageElement>();


            StatusMessageElement e1 = new StatusMessageElement(MsgType.ConfigServicePkt, false, 1);
            e1.strReceivedExpData = "Tester sent Configuration packet.";
            e1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            message.Add(e1);

            // Step 2 tracks the WPID packet type that ValidateSubTest later looks up in the phase.
            StatusMessageElement e2 = new StatusMessageElement(MsgType.WPIDmiPkt, false, 2);
            e2.strReceivedExpData = "Tester sent WPID/hi data packet.";
            e2.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
            message.Add(e2);

            return new StatusMessage(message, 2);
        }
    }
}
