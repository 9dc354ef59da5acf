/*
 * Runs one Qi configuration-phase test in which the tester sends an SRQ/gp packet after a
 * configuration packet, then grades how the unit under test reacts. ExecuteTestcase starts the
 * service and sets up the tester. It waits for the expected packets while prompting the operator,
 * and stores the captured messages in a QIvalidationhelper. ValidateTest later passes the first
 * stored helper to ValidateSubTest. That method finds the identification and configuration phase,
 * the configuration service phase before it, the SRQ packet and the termination timing, and
 * records up to three sub-results. AddStatusMsgs supplies the packet list that the capture waits
 * for.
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
    /// ExecuteTestcase has to run before ValidateTest, because validation reads only what the
    /// capture added to qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_CFG_S05_ILL_018 : TCExecutionAbstract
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
            // The service is started whether or not the case is selected, and Stop_Service below
            // runs on both paths, so each start is paired with a stop.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When the case is not selected nothing is captured, so qIvalidationhelpers stays
            // empty and ValidateTest reports NotTested.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> listEnumDecode = new List<byte>();

                // The empty list created above is replaced by the decoded bytes for the SRQ/gp
                // enable entry, which go to the tester setup on the next line.
                listEnumDecode = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQgpPktENa, -1);
                ObjComm.StartTestCase_V_1_3(18, CoilType.PTx, SectionID.EPP_6, false, true, listEnumDecode, false, -1, true, 0, false, false, -1, QISpecVersion.v1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.PrintCoilPathLoss, CoilType.PTx, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.EnsureCoilPlacementOnDVT, CoilType.PTx, true, true, false);
                // Waits for the packets listed by AddStatusMsgs, bounded by the one-minute timing
                // parameter, and shows the operator the per-packet prompts meanwhile.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the messages gathered so far; ValidateSubTest reads its phases,
                // message list and assertion messages from this helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PwrTxPL_OperationalFreq, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bIsPassed;
        }

        public override bool ValidateTest()
        {
            bool bIsPassed = false;

            // Only the first helper is validated; any further capture added to the list is not
            // read here.
            if (qIvalidationhelpers.Count > 0)
            {
                bIsPassed = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back through UpdateTestResult
                // after the sub-tests have been attached to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bIsPassed;
        }

        /// <summary>
        /// Which of the three sub-results get attached to qITest depends on how far the lookups
        /// get. A missing service phase or service packet attaches only the configuration
        /// sub-result, and a missing SRQ packet attaches only the first. Any exception is written
        /// to the QI debug log, and sub-results not yet attached are dropped. The returned flag
        /// stays false; outcomes go onto qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {

                // The trailing 1, 2 and 3 are the sub-test indexes of the three results.
                QITestResult objqitest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/gp packet", 1);
                QITestResult objqitest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult objqitest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);

                // A null phase means no identification and configuration phase was found, which
                // sends control to the termination check in the final else branch.
                QIPhaseControl phaseobj = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1, MsgType.NONE);
                if (phaseobj != null)
                {
                    // The SRQ/gp packet is taken from inside the found phase; its start time later
                    // anchors the search for termination events.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseobj, MsgType.SRQgpPkt, 1);

                    //SRQ/gp packet is expected.
                    if (Illegal_pkt != null)
                    {
                        //Evaluate and verify SRQ/gp packet
                        //Verify service packet
                        QIPhaseControl servicephaseobj = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.ConfigurationService, phaseobj.index);
                        //Service packet is expected.
                        if (servicephaseobj != null)
                        {
                            QIMsg SevicePkt = ObjComm.objhelper.GetExpectedPacketfromPhase(servicephaseobj, MsgType.ConfigServicePkt, 1);
                            if (SevicePkt != null)
                            {
                                QIMsgElement decodedEls_FOD = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.SRQspData);
                                // DecodedVal 1 gives PASS and any other value NotTested. Both
                                // branches log the same text, with the request in hex and the
                                // packet time in milliseconds.
                                if (decodedEls_FOD.DecodedVal == 1)
                                {
                                    objqitest.UpdateTestResult(TestResult.PASS);
                                    objqitest.UpdateTestDesc("Tester sent SRQ data packet with request as 0x" + decodedEls_FOD.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.mSec), -1);
                                }
                                else
                                {
                                    objqitest.UpdateTestResult(TestResult.NotTested);
                                    objqitest.UpdateTestDesc("Tester sent SRQ data packet with request as 0x" + decodedEls_FOD.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.mSec), -1);
                                }

                                // Looks up the message adjacent to the configuration service
                                // packet in the full message list, so its type can be compared
                                // with the SRQ packet's type.
                                QIMsg Previousmsg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, SevicePkt, true, MsgDecodedEnum.MessageProtocolVersion);
                                // Ties the first sub-result to that adjacent message's global
                                // index and its start and stop times.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(objqitest, Previousmsg.GlobalPktIndex, Previousmsg.dStartTime, Previousmsg.dStopTime);
                                //Grab the message immediately after service to verify if SRQ has come immediately.
                                //After Config service, non zero parameter data packet is expected.
                                if (Previousmsg.msgType == Illegal_pkt.msgType)
                                {
                                    // This replaces the result set from the DecodedVal check, so
                                    // the adjacency test decides the final outcome of the first
                                    // sub-result.
                                    objqitest.UpdateTestResult(TestResult.PASS);
                                    objqitest.UpdateTestDesc("SRQ packet is sent next after to CFG packet", -1);
                                    qITest.AddTest(objqitest);
                                }
                                else
                                {
                                    objqitest.UpdateTestResult(TestResult.NotTested);
                                    objqitest.UpdateTestDesc("SRQ packet is not sent next after to CFG packet, Verify the setup and rerun", -1);
                                    qITest.AddTest(objqitest);
                                }

                                //Measure Termination pulse;
                                AssersionMsg TermPulse = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.TerminationCoilFault && x.dStartTime > Illegal_pkt.dStartTime);
                                // Find returns the first TerminationCoilFault assertion that
                                // starts after the SRQ packet; if there is one, T_terminate is
                                // taken from the coil voltage.
                                if (TermPulse != null)
                                {
                                    //Log the measured values 
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(objqitest2, TermPulse, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    // When no termination assertion was seen, the first received
                                    // power packet after the SRQ packet becomes the reference for
                                    // T_terminate.
                                    QIMsg ReceivedPkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.ReceivedPowerPkt && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (ReceivedPkt != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(objqitest2, ReceivedPkt, Illegal_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // With neither a termination assertion nor a later
                                        // received power packet, the timing sub-result is marked
                                        // FAIL.
                                        objqitest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                        objqitest2.UpdateTestResult(TestResult.FAIL);
                                    }
                                }

                                // The timing sub-result is attached on every path that reached the
                                // service packet, whichever of the three branches filled it.
                                qITest.AddTest(objqitest2);
                                // The configuration sub-result checks the service packet found
                                // above, so this check only runs when that packet exists.
                                ObjComm.objhelper.VerifyConfigurationPacket(objqitest3, SevicePkt, -1, -1, 1, -1, -1, -1, -1, -1);
                                qITest.AddTest(objqitest3);
                            }
                            else
                            {
                                // The service phase exists but holds no configuration service
                                // packet, so only the configuration sub-result is attached.
                                objqitest3.UpdateTestResult(TestResult.NotTested);
                                objqitest3.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.", -1);
                                qITest.AddTest(objqitest3);

                            }
                        }
                        else
                        {
                            // No configuration service phase was found before the identification
                            // and configuration phase index.
                            objqitest3.UpdateTestResult(TestResult.NotTested);
                            objqitest3.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun", -1);
                            qITest.AddTest(objqitest3);
                        }
                    }
                    else
                    {
                        // The phase was found but held no SRQ/gp packet, so the timing and
                        // configuration sub-results are not attached.
                        objqitest.UpdateTestResult(TestResult.NotTested);
                        objqitest.UpdateTestDesc("Tester unable to send SRQ/gp packet", -1);
                        qITest.AddTest(objqitest);
                    }
                }
                else
                {
                    // Without the phase, termination is judged from the captured messages using
                    // the SRQ/gp packet length from EnumHelper, and the outcome goes into the
                    // first sub-result.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(objqitest, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.SRQgpPkt));
                    qITest.AddTest(objqitest);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the lookups above ends here, and the method still returns
                // normally after logging it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QIDebugLog, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }
        /// <summary>
        /// Lists the packets the capture waits for, in order: the configuration service packet as
        /// step 1 and the SRQ/gp packet as step 2. Each has a prompt for when it has arrived and
        /// for when it has not yet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> message = new List<StatusMessageElement>();

            StatusMessageElement e1 = new StatusMessageElement(MsgType.ConfigServicePkt, false, 1);
            e1.strReceivedExpData = "Tester sent Configuration packet.";
            e1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            message.Add(e1);

            StatusMessageElement e2 = new StatusMessageElement(MsgType.SRQgpPkt, false, 2);
            e2.strReceivedExpData = "Tester sent Specific Request data packet.";
            e2.strNotreceivedExpData = "Tester yet to send Specific Request data packet, please adjust the coil!";
            message.Add(e2);

            return new StatusMessage(message, 2);
        }
    }
}
