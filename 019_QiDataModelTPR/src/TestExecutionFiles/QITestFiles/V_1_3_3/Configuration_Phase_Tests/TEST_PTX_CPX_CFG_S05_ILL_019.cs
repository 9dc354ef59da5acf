/*
 * Runs one Qi configuration-phase test in which the tester sends an FOD status packet right after
 * a configuration packet, then grades the unit under test's response. ExecuteTestcase enables the
 * FOD entry, starts the tester, waits for the configuration and FOD packets while prompting the
 * operator, and saves the capture in a QIvalidationhelper. ValidateTest hands the first saved
 * helper to ValidateSubTest, which finds the phases and packets and fills up to three sub-results.
 * These cover the FOD packet, T_terminate and the configuration packet. AddStatusMsgs defines
 * which packets the wait tracks.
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
    /// The capture in ExecuteTestcase has to run before ValidateTest, which reads only
    /// qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_CFG_S05_ILL_019 : TCExecutionAbstract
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
            // Start_Service runs before the selection check and Stop_Service after it, so the
            // service is stopped on both paths.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected case adds no helper, and ValidateTest then reports NotTested with the
            // capture message.
            if (testCase.TestResultObject.m_IsSelected)
            {

                List<byte> listEnumDecode = new List<byte>();

                // The new list above is replaced by the decoded bytes for the FOD enable entry,
                // which are handed to StartTestCase_V_1_3.
                listEnumDecode = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FODProtPktENa, -1);
                ObjComm.StartTestCase_V_1_3(18, CoilType.PTx, SectionID.EPP_6, false, true, listEnumDecode, false, -1, true, 0, false, false, -1, QISpecVersion.v1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.PrintCoilPathLoss, CoilType.PTx, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.EnsureCoilPlacementOnDVT, CoilType.PTx, true, true, false);
                // Waits, up to the one-minute timing parameter, for the packets named in
                // AddStatusMsgs, showing the matching prompt for each one.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The helper keeps the messages, phases and assertion messages collected so far
                // for ValidateSubTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PwrTxPL_OperationalFreq, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bIsPassed;
        }

        public override bool ValidateTest()
        {
            bool bIsPassed = false;

            // Only qIvalidationhelpers[0] is checked; later entries are not read.
            if (qIvalidationhelpers.Count > 0)
            {
                bIsPassed = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result object's own TestResult back into UpdateTestResult after
                // ValidateSubTest has added its sub-tests.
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
        /// Sub-results are attached to qITest only as far as the lookups succeed. With no service
        /// phase or service packet only the configuration sub-result is added, and with no FOD
        /// packet only the first. An exception skips whatever has not been added yet and is logged.
        /// The returned flag is never set here; outcomes are read from qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {

                // The numbers 1, 2 and 3 are the sub-test indexes.
                QITestResult objqitest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD/qf packet", 1);
                QITestResult objqitest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult objqitest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);

                //One enter configuration phase is detected, service and FOD packet will be evaluated.
                QIPhaseControl phaseobj = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1, MsgType.NONE);
                // A null phase sends control to the final else branch, where termination is judged
                // without a phase.
                if (phaseobj != null)
                {
                    //Evaluate and verify FOD packet
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseobj, MsgType.FODStatPkt, 1);

                    //FOD packet is expected.
                    if (Illegal_pkt != null)
                    {
                        //Evaluate and verify FOD packet
                        //Verify service packet
                        QIPhaseControl servicephaseobj = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.ConfigurationService, phaseobj.index);
                        //Service packet is expected.
                        if (servicephaseobj != null)
                        {
                            // The configuration service packet is looked up inside the service
                            // phase found just above.
                            QIMsg ReceivedPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(servicephaseobj, MsgType.ConfigServicePkt, 1);
                            //If  service packet is expected to detected to a valid configuration phase
                            if (ReceivedPkt != null)
                            {
                                //Verify the FOD packet 
                                QIMsgElement decodedEls_FOD = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.SupportData);
                                // The null-conditional check makes a missing element fall to the
                                // else branch, where it is reported as not available. 57 decimal
                                // is 0x39, the value quoted in the message.
                                if (decodedEls_FOD?.ParamValue == 57)
                                {
                                    // A SupportData value of 57 gives PASS here.
                                    objqitest.UpdateTestResult(TestResult.PASS);
                                    objqitest.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + decodedEls_FOD.ParamValue.ToString("X"), -1);
                                }
                                else
                                {
                                    objqitest.UpdateTestResult(TestResult.NotTested);
                                    // The hex value or N/A is logged alongside the expected value,
                                    // so a mismatch shows both numbers.
                                    objqitest.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + (decodedEls_FOD != null ? decodedEls_FOD.ParamValue.ToString("X") : "N/A") + ", expected is 0x39", -1);
                                }

                                // Looks up the message next to the configuration service packet in
                                // the full message list, so its type can be compared with the FOD
                                // packet's type.
                                QIMsg Previousmsg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, ReceivedPkt, true, MsgDecodedEnum.MessageProtocolVersion);
                                // Links the first sub-result to that adjacent message's global
                                // index and timing.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(objqitest, Previousmsg.GlobalPktIndex, Previousmsg.dStartTime, Previousmsg.dStopTime);
                                //Grab the message immediately after service to verify if FOD has come immediately.
                                //After Config service, non zero parameter data packet is expected.
                                if (Previousmsg.msgType == Illegal_pkt.msgType)
                                {
                                    // The adjacency check only confirms an existing PASS. A wrong
                                    // support value stays NotTested even when the FOD packet
                                    // directly follows the configuration packet.
                                    if (objqitest.TestResult == TestResult.PASS)
                                    {
                                        objqitest.UpdateTestResult(TestResult.PASS);
                                        objqitest.UpdateTestDesc("FOD packet is sent next after to CFG packet", -1);
                                    }
                                    qITest.AddTest(objqitest);
                                }
                                else
                                {
                                    // Any earlier PASS from the support value is overridden when
                                    // the adjacent message is not the FOD packet.
                                    objqitest.UpdateTestResult(TestResult.NotTested);
                                    objqitest.UpdateTestDesc("FOD packet is not sent next after to CFG packet, Verify the setup and rerun", -1);
                                    qITest.AddTest(objqitest);
                                }

                                //Measure Termination pulse;
                                AssersionMsg TermPulse = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.TerminationCoilFault && x.dStartTime > Illegal_pkt.dStartTime);
                                // The termination reference is the first TerminationCoilFault
                                // assertion that starts after the FOD packet; T_terminate is then
                                // read from the coil voltage.
                                if (TermPulse != null)
                                {
                                    //Log the measured values 
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(objqitest2, TermPulse, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    // Without such an assertion, the first received power packet
                                    // after the FOD packet is used to compute T_terminate.
                                    QIMsg PowerTransfer = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.ReceivedPowerPkt && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (PowerTransfer != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(objqitest2, PowerTransfer, Illegal_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // When neither event follows the FOD packet, the timing
                                        // sub-result fails.
                                        objqitest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                        objqitest2.UpdateTestResult(TestResult.FAIL);
                                    }
                                }

                                // The timing sub-result is added on all three branches above.
                                qITest.AddTest(objqitest2);
                                // The configuration sub-result is checked against the same service
                                // packet used for the adjacency lookup.
                                ObjComm.objhelper.VerifyConfigurationPacket(objqitest3, ReceivedPkt, -1, -1, 1, -1, -1, -1, -1, -1);
                                qITest.AddTest(objqitest3);
                            }
                            else
                            {
                                // The service phase holds no configuration packet, so only the
                                // configuration sub-result is reported.
                                objqitest3.UpdateTestResult(TestResult.NotTested);
                                objqitest3.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.", -1);
                                qITest.AddTest(objqitest3);

                            }

                        }
                        else
                        {
                            // No configuration service phase was found before the index of the
                            // identification and configuration phase.
                            objqitest3.UpdateTestResult(TestResult.NotTested);
                            objqitest3.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun", -1);
                            qITest.AddTest(objqitest3);
                        }

                    }
                    else
                    {
                        // The phase held no FOD packet, so only the first sub-result is attached.
                        objqitest.UpdateTestResult(TestResult.NotTested);
                        objqitest.UpdateTestDesc("Tester unable to send FOD/qf packet", -1);
                        qITest.AddTest(objqitest);
                    }
                }
                else
                {
                    // Termination is judged from the captured messages using the FOD status packet
                    // length from EnumHelper, and the result goes into the first sub-result.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(objqitest, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.FODStatPkt));
                    qITest.AddTest(objqitest);
                }

            }
            catch (Exception ex)
            {
                // The exception is logged with the test id, and the method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QIDebugLog, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }
        /// <summary>
        /// Builds the ordered wait list: the configuration service packet as step 1 and the FOD
        /// status packet as step 2, each with received and not-yet-received prompts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> message = new List<StatusMessageElement>();


            StatusMessageElement e1 = new StatusMessageElement(MsgType.ConfigServicePkt, false, 1);
            e1.strReceivedExpData = "Tester sent Configuration packet.";
            e1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            message.Add(e1);

            StatusMessageElement e2 = new StatusMessageElement(MsgType.FODStatPkt, false, 2);
            e2.strReceivedExpData = "Tester sent FOD status data packet.";
            e2.strNotreceivedExpData = "Tester yet to send FOD status data packet, please adjust the coil!";
            message.Add(e2);

            return new StatusMessage(message, 2);
        }
    }
}
