/*
 * Runs and judges a configuration-phase test in which the tester is set up to send an ADC data
 * packet, carrying two appended 0x10 request bytes, right after its configuration packet, and then
 * measures how the unit under test ends power transfer. ExecuteTestcase captures the traffic into
 * qIvalidationhelpers while AddStatusMsgs drives real-time prompts. ValidateTest runs afterwards
 * on the first captured helper, and ValidateSubTest adds up to three subresults to the test's
 * result object: packet content and order, T_terminate, and the configuration packet. Which
 * subresults are recorded depends on how far the phase and packet lookups get.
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
    /// ExecuteTestcase must run before ValidateTest, because validation reads only what execution
    /// stored in qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_CFG_S05_ILL_012 : TCExecutionAbstract
    {
        /// <summary>
        /// Does nothing; nothing is prepared before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            // Always lets validation go ahead; whether any data was captured is decided later in
            // ValidateTest.
            return true;
        }
        //Test Section
        public override bool ExecuteTestcase()
        {
            bool bTestExeStatus = false;
            // Paired with Stop_Service below, which runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId);
            ///############Execution details block #####################
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> Req_pkt_Data = new List<byte>();
                // Starts from the bytes the enum decodes to, then appends the request bytes;
                // ValidateSubTest later expects the request parameter to read back as 0x10.
                Req_pkt_Data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Adt_ADCDataPkt);
                // ADC data
                Req_pkt_Data.Add(0x10);
                Req_pkt_Data.Add(0x10);
                // Passes the assembled request bytes with coil type PTU, section 5 and spec
                // V_1_3_3; the other positional flags and counts are given as they stand.
                ObjComm.StartTestCase_V_1_3(17, CoilType.PTU, SectionID.Section_5, false, true, Req_pkt_Data, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // Prompts first for placement on the coil, then for the tester to wait, in that
                // order, before capture starts.
                ObjComm.Pol_UserInteractions(TestAction.Placed_On_Coil, CoilType.PTU, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Tester_Waits, CoilType.PTU, true, true);
                // Waits for messages using the one-minute timing parameter and shows the
                // AddStatusMsgs prompts until a configuration packet and an ADC data packet are
                // seen.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the captured messages for validation; ValidateTest reads only the first
                // helper in this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._Compliance, CoilType.PTU));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bTestExeStatus;
        }
        public override bool ValidateTest()
        {
            bool bTestExeStatus = false;
            // The list is empty only when the selected branch in ExecuteTestcase was not reached,
            // so there is nothing to judge.
            if (qIvalidationhelpers.Count > 0)
            {
                bTestExeStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result as it stands after the subresults were added.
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
        /// Each subresult is added to qITest only on the paths that reach an AddTest for it; an
        /// exception is logged and ends validation early.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bTestExeStatus = false;
            try
            {
                //Initializes the testresults for Subtest as well.
                QITestResult qIResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADC/auth packet", 1);
                QITestResult qIResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult qIResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);
                //Expected and Previous packets have isuse in decoding , so directly rely on testdetails and msgs timestamp
                QIPhaseControl expect_QIPh = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                // Null when the capture has no power transfer phase; the final else then judges
                // termination by the expected ADC data message length.
                if (expect_QIPh != null)
                {
                    // The illegal packet is looked up inside the power transfer phase, and its
                    // start time anchors both the order check and T_terminate.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expect_QIPh, MsgType.Type_ADCData);
                    if (Illegal_pkt != null)
                    {

                        QIMsgElement ADCtype = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Adccheckstatus_Request);
                        QIMsgElement TypeExt = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Adccheckstatus_Request_Parameter);

                        // Both decoded fields must exist, with the request equal to 2 and the
                        // parameter equal to 0x10; anything else, including a missing field, gives
                        // Check_Manually.
                        if (ADCtype != null && ADCtype.ParamValue == 2 && TypeExt != null && TypeExt.ParamValue == 0x10)
                        {
                            qIResult1.UpdateTestResult(TestResult.PASS);
                            // ToString("X") prints upper-case hex, so a parameter of 16 appears as
                            // 0x10.
                            qIResult1.UpdateTestDesc("Tester sent ADC data packet with Request as " + ADCtype.DecodedVal.ToString() + ", Request Parameter as 0x" + TypeExt.ParamValue.ToString("X"));
                        }
                        else
                        {
                            // Check_Manually rather than FAIL; the description uses ?. so a
                            // missing field prints as empty text instead of throwing.
                            qIResult1.UpdateTestResult(TestResult.Check_Manually);
                            //Generic message for both
                            qIResult1.UpdateTestDesc("Tester sent ADC data packet with Request as " + ADCtype?.DecodedVal.ToString() + ", Request Parameter as 0x" + TypeExt?.ParamValue.ToString("X"));
                        }

                        //Passing Expected phase's previous phase.
                        QIPhaseControl Next_Previous_QIPh = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, expect_QIPh.index);
                        // Searches back from the power transfer phase's index for the
                        // configuration phase; if none is found, only subresult 3 is recorded.
                        if (Next_Previous_QIPh != null && Illegal_pkt != null)
                        {
                            QIMsg cfg_pkt  = ObjComm.objhelper.GetExpectedPacketfromPhase(Next_Previous_QIPh, MsgType.Configuration);
                            if (cfg_pkt!= null)
                            {
                                // Finds the captured message next to the configuration packet by
                                // timestamp; if none is found, ?. yields null, which never equals
                                // the illegal packet's type, so the order check fails without
                                // throwing.
                                QIMsg ConfigMsg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, cfg_pkt, true, MsgDecodedEnum.Timestamp);
                                //comparing same thing but below condition is to rule out null error and also as this is not expected to execute ever.
                                if (ConfigMsg?.msgType == Illegal_pkt.msgType)
                                {
                                    // Only a passing content check is restated with the timestamp;
                                    // an earlier Check_Manually is kept.
                                    if (qIResult1.TestResult == TestResult.PASS)
                                    {
                                        qIResult1.UpdateTestResult(TestResult.PASS);
                                        qIResult1.UpdateTestDesc("ADC packet is sent next immediate to CFG packet at "+StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                                    }
                                    qITest.AddTest(qIResult1);
                                    // Ties subresult 1 to the configuration message's global index
                                    // and its start and stop times.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIResult1, ConfigMsg.GlobalPktIndex, ConfigMsg.dStartTime, ConfigMsg.dStopTime);
                                    //After the above fn we get QIconformance messages as important and to be packaged to scrollviewerDescription.This is done from Testexeabstract
                                    //imageslocations are set for scrollviewer here from msgindex and subtests.
                                }
                                else
                                {
                                    // A failed order check overrides even a passing content check.
                                    qIResult1.UpdateTestResult(TestResult.Check_Manually);
                                    qIResult1.UpdateTestDesc("ADC packet is not sent next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qIResult1);
                                }
                                // T_terminate source, in order of preference: the first voltage
                                // termination assertion after the illegal packet, then the first
                                // decoded Pwr_Tx_End after it, otherwise FAIL.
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
                                // Subresult 2 is added on every path where a configuration packet
                                // was found.
                                qITest.AddTest(qIResult2);

                                // Judges the configuration packet found in the configuration
                                // phase.
                                ObjComm.objhelper.VerifyConfigurationPacket(qIResult3, cfg_pkt);
                                qITest.AddTest(qIResult3);

                            }
                            else
                            {
                                // Without a configuration packet, neither the order check nor
                                // T_terminate is evaluated.
                                qIResult3.UpdateTestResult(TestResult.Check_Manually);
                                qIResult3.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(qIResult3);
                            }
                        }
                        else { qIResult3.UpdateTestResult(TestResult.Check_Manually); qIResult3.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun"); qITest.AddTest(qIResult3); }
                        
                    }
                    else
                    {
                        // No ADC data packet in the power transfer phase, so only subresult 1 is
                        // recorded.
                        qIResult1.UpdateTestResult(TestResult.Check_Manually);
                        qIResult1.UpdateTestDesc("Tester unable to send ADC/auth data packet");
                        qITest.AddTest(qIResult1);
                    }

                }
                else {
                    // Judges termination using the expected ADC data message length, with the
                    // outcome placed in subresult 1.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qIResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Type_ADCData));
                    qITest.AddTest(qIResult1);
                }
            }
            catch (Exception ex)
            {
                // Subresults added before the exception stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bTestExeStatus;
        }
        #region Add Status Box Msg For Real Time Asssertion
        /// <summary>
        /// Element 1 waits for a configuration packet and element 2 for an ADC data packet, each
        /// with a received text and a not-received text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.Timestamp, null);
            statusMessageElement1.strReceivedExpData = "Tester sent Configuration packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement1);
            StatusMessageElement statusMessageElement2 = new StatusMessageElement(MsgType.Type_ADCData, false, 2, MsgDecodedEnum.Timestamp, null);
            statusMessageElement2.strReceivedExpData = "Tester sent ADC data packet.";
            statusMessageElement2.strNotreceivedExpData = "Tester yet to send ADC data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement2);
            // The count passed equals the number of elements, here 2.
            return new StatusMessage(statusMessageElements, statusMessageElements.Count);
        }
        #endregion
    }
}
