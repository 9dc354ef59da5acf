/*
 * Runs and judges a configuration-phase test in which the tester is set up to send an invalid
 * ADT/1e data packet with the one-byte payload 0x55 right after its configuration packet, and then
 * measures how the unit under test ends power transfer. ExecuteTestcase captures the traffic into
 * qIvalidationhelpers, guided by the prompts from AddStatusMsgs. ValidateTest then works on the
 * first captured helper, and ValidateSubTest adds up to three subresults to the test's result
 * object: payload and order, T_terminate, and the configuration packet. How far the phase and
 * packet lookups succeed decides which subresults are recorded.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Resources;
using System.Windows.Forms;

using AppFrameWork;
using QiDataResultsModel;

#pragma warning disable CS0162
#pragma warning disable CA1416
#pragma warning disable CA1253
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// Depends on ExecuteTestcase running before ValidateTest, since validation uses only the
    /// helpers stored during execution.
    /// </summary>
    class TEST_PTX_CPX_CFG_S05_ILL_013 : TCExecutionAbstract
    {
        /// <summary>
        /// Empty; nothing is prepared before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            // Never blocks validation; a missing capture is handled in ValidateTest.
            return true;
        }
        //Test Section
        public override bool ExecuteTestcase()
        {
            bool bTestExeStatus = false;
            // Stop_Service below runs even when the test is not selected, closing what this opens.
            ObjComm.Start_Service(testCase.TestId);
            ///############Execution details block #####################
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> Req_pkt_Data = new List<byte>();
                // The decoded enum bytes are followed by the single payload byte 0x55, which
                // ValidateSubTest expects to read back.
                Req_pkt_Data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ADT_1eDataPkt_Invalid);
                // ADT/1e payload
                Req_pkt_Data.Add(0x55);
                // Same start parameters as the other section 5 tests: coil type PTU, section 5 and
                // spec V_1_3_3, with the request bytes built above.
                ObjComm.StartTestCase_V_1_3(17, CoilType.PTU, SectionID.Section_5, false, true, Req_pkt_Data, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // Placement on the coil is prompted first, and the tester waits afterwards.
                ObjComm.Pol_UserInteractions(TestAction.Placed_On_Coil, CoilType.PTU, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Tester_Waits, CoilType.PTU, true, true);
                // Capture continues under the one-minute timing parameter, with prompts until a
                // configuration packet and an ADT/1e packet appear.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // A single helper is stored per run; ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._Compliance, CoilType.PTU));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bTestExeStatus;
        }
        public override bool ValidateTest()
        {
            bool bTestExeStatus = false;
            // Empty only if execution skipped the selected branch, which leaves Check_Manually
            // with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                bTestExeStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after the subresults have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Check_Manually);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bTestExeStatus;
        }
        /// <summary>
        /// Subresults reach qITest only where AddTest is called on their path; exceptions are
        /// logged, which stops further subresults.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bTestExeStatus = false;
            try
            {
                //Initializes the testresults for Subtest as well.
                QITestResult qIResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/1e packet", 1);
                QITestResult qIResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult qIResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);
                //Expected and Previous packets have isuse in decoding , so directly rely on testdetails and msgs timestamp
                QIPhaseControl expect_QIPh = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                // Without a power transfer phase, the last else judges termination by the expected
                // invalid-packet length.
                if (expect_QIPh != null)
                {
                    // Its start time anchors both the order check and the T_terminate measurement.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expect_QIPh, MsgType.e_DataPkts_Invalid);
                    if (Illegal_pkt != null)
                    {

                        QIMsgElement DataPkt1e = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Invalid_1e_Payload);
                        // Passes only when the payload element exists and equals 0x55;
                        // ToString("X") prints 0x55 as 55, so the description reads 0x55.
                        if (DataPkt1e != null && DataPkt1e.ParamValue == 0x55)
                        {
                            qIResult1.UpdateTestResult(TestResult.PASS);
                            qIResult1.UpdateTestDesc("Tester sent ADT/1e data packet with payload as 0x" + DataPkt1e?.ParamValue.ToString("X"));
                        }
                        else
                        {
                            // Check_Manually with the same description text; ?. prints an empty
                            // value if the payload element is missing.
                            qIResult1.UpdateTestResult(TestResult.Check_Manually);
                            //Generic message for both
                            qIResult1.UpdateTestDesc("Tester sent ADT/1e data packet with payload as 0x" + DataPkt1e?.ParamValue.ToString("X"));
                        }

                        //Passing Expected phase's previous phase.
                        QIPhaseControl Next_Previous_QIPh = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, expect_QIPh.index);
                        // Searches back from the power transfer phase's index for the
                        // configuration phase; on failure, only subresult 3 is recorded.
                        if (Next_Previous_QIPh != null && Illegal_pkt != null)
                        {
                            QIMsg cfg_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Next_Previous_QIPh, MsgType.Configuration);
                            if (cfg_pkt != null)
                            {
                                // If no neighbouring message is found, ConfigMsg is null and ?.
                                // makes the type comparison false instead of throwing.
                                QIMsg ConfigMsg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, cfg_pkt, true, MsgDecodedEnum.Timestamp);
                                //comparing same thing but below condition is to rule out null error and also as this is not expected to execute ever.
                                if (ConfigMsg?.msgType == Illegal_pkt.msgType)
                                {
                                    // Sets PASS without consulting the payload check above, so a
                                    // Check_Manually from that check is replaced once the order
                                    // check holds.
                                    qIResult1.UpdateTestResult(TestResult.PASS);
                                    qIResult1.UpdateTestDesc("ADT/1e packet is sent next immediate to CFG packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                                    qITest.AddTest(qIResult1);
                                    // Links subresult 1 to the configuration message's global
                                    // index and timing.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIResult1, ConfigMsg.GlobalPktIndex, ConfigMsg.dStartTime, ConfigMsg.dStopTime);
                                    //After the above fn we get QIconformance messages as important and to be packaged to scrollviewerDescription.This is done from Testexeabstract
                                    //imageslocations are set for scrollviewer here from msgindex and subtests.
                                }
                                else
                                {
                                    // The order check failing replaces whatever the payload check
                                    // set.
                                    qIResult1.UpdateTestResult(TestResult.Check_Manually);
                                    qIResult1.UpdateTestDesc("ADT/1e packet is not sent next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qIResult1);
                                }
                                // First voltage termination assertion after the invalid packet is
                                // preferred, then the first decoded Pwr_Tx_End after it; with
                                // neither, T_terminate fails.
                                AssersionMsg assersionMsg1 = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Vtg_Termination_Request && x.dStartTime > Illegal_pkt.dStartTime);
                                if (assersionMsg1 != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qIResult2, assersionMsg1, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    QIMsg decodedmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Pwr_Tx_End && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (decodedmsg != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(qIResult2, decodedmsg, Illegal_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        qIResult2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        qIResult2.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                // Added on every path that found a configuration packet.
                                qITest.AddTest(qIResult2);

                                // Checks the configuration packet taken from the configuration
                                // phase.
                                ObjComm.objhelper.VerifyConfigurationPacket(qIResult3, cfg_pkt);
                                qITest.AddTest(qIResult3);

                            }
                            else
                            {
                                // No configuration packet means no order check and no T_terminate,
                                // only subresult 3.
                                qIResult3.UpdateTestResult(TestResult.Check_Manually);
                                qIResult3.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(qIResult3);
                            }
                        }
                        else { qIResult3.UpdateTestResult(TestResult.Check_Manually); qIResult3.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun"); qITest.AddTest(qIResult3); }

                    }
                    else
                    {
                        // The invalid packet is missing from the power transfer phase, so only
                        // subresult 1 is recorded.
                        qIResult1.UpdateTestResult(TestResult.Check_Manually);
                        qIResult1.UpdateTestDesc("Tester unable to send ADT/1e packet");
                        qITest.AddTest(qIResult1);
                    }

                }
                else
                {
                    // Termination is judged from the expected length of an invalid 1e data
                    // message, with the result in subresult 1.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qIResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.e_DataPkts_Invalid));
                    qITest.AddTest(qIResult1);
                }
            }
            catch (Exception ex)
            {
                // Whatever subresults were already added remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bTestExeStatus;
        }
        #region Add Status Box Msg For Real Time Asssertion
        /// <summary>
        /// Prompt 1 waits for a configuration packet and prompt 2 for an ADT/1e packet, each with
        /// texts for received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.Timestamp, null);
            statusMessageElement1.strReceivedExpData = "Tester sent Configuration packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement1);
            StatusMessageElement statusMessageElement2 = new StatusMessageElement(MsgType.e_DataPkts_Invalid, false, 2, MsgDecodedEnum.Timestamp, null);
            statusMessageElement2.strReceivedExpData = "Tester sent ADT/1e data packet.";
            statusMessageElement2.strNotreceivedExpData = "Tester yet to send ADT/1e data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement2);
            // The element count passed here is 2.
            return new StatusMessage(statusMessageElements, statusMessageElements.Count);
        }
        #endregion
    }
}
