/*
 * Runs one configuration-phase test in which the tester sends an RP8 packet in the identification
 * and configuration phase, then checks the packet's payload and how the unit under test ended the
 * exchange. ExecuteTestcase configures the run with the Protocol_Test values, prompts the operator
 * and stores the capture in qIvalidationhelpers. ValidateTest must come after it, since it reads
 * that list's first entry and reports TIME_OUT when the list is empty. ValidateSubTest produces a
 * header result for the RP8 packet and a T_terminate result, attaching both to the test case's
 * result object.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System.Linq;
using JSONMapperEngine;
using Newtonsoft.Json.Linq;
using System.Diagnostics.Eventing.Reader;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using PacketModuleLib;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// Sending RP8 in CFG and verify T_terminate &lt; 28 ms
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_004 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            // Always true; no pre-validation condition is checked.
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRes = false;
            // Bracketed by Stop_Service below, which runs even when the test is not selected.
            this.ObjComm.Start_Service(testCase.TestId.ToString());
            // When not selected, no helper is added and validation later reports TIME_OUT.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> enumvals = new List<byte>();
                // The decoded Protocol_Test bytes replace the empty list and are passed into
                // StartTestCase_V_1_3.
                enumvals = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Protocol_Test);
                ObjComm.StartTestCase_V_1_3(2, CoilType.Alliance_A11, SectionID.COMPLIANCE_TESTCASES_5W_COIL, false, true, enumvals, false, -1, true, 0);

                //User Interactions
                ObjComm.Pol_UserInteractions(TestAction.Power_Cycle, CoilType.Alliance_A11,
                    true, true);
                // Placement follows the power-cycle prompt, so the receiver goes down only after
                // the cycle.
                ObjComm.Pol_UserInteractions(TestAction.Place_Valid_PRU, CoilType.Alliance_A11,
                    true, true);

                // Waits using the single-element RP8 condition from AddStatusMsgs, with the
                // one-minute timing parameter as the second argument.
                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This helper becomes index 0, the only entry ValidateTest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Combined_Testcase,
                    CoilType.Alliance_A11));
            }
            this.ObjComm.Stop_Service(testCase.TestId.ToString());
            // False on every path; the verdict lives on the result objects.
            return bRes;
        }

        public override bool ValidateTest()
        {
            bool bRes = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Later helpers, if any, are never validated.
                bRes = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's own TestResult back through UpdateTestResult once the
                // sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TIME_OUT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRes;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRes = false;
            try
            {
                QITestResult qITestResult_Header = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP8 packet", 1);
                QITestResult qITestResult_TerminateTime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                double totalRnRPowerLost = 0; //mW

                // A null phase leads to the else branch, which checks for an illegal-packet
                // termination sized by the RP8 message length.
                QIPhaseControl iPhaseControlm = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase,
                    0, 0, MsgType.Unk);
                if (iPhaseControlm != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iPhaseControlm, MsgType._8_bit_Received_Power, 0);
                    if (Illegal_pkt != null)
                    {
                        // The decoded RP8 payload decides the header verdict.
                        QIMsgElement qIPacketfield = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements,
                                        MsgDecodedEnum.Received_Power_8_Packet_Payload);

                        // Packet index and timing go onto the header before the verdict.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_Header, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Example: a payload of 99 gives PASS; 98 or any other value gives
                        // ManualCheckFailed. The header is added either way, stamped with the
                        // packet start time.
                        if (qIPacketfield.ParamValue == 99) // 0x63
                        {
                            qITestResult_Header.UpdateTestResult(TestResult.PASS);
                            qITestResult_Header.UpdateTestDesc("Tester sent RP8 data packet with payload as 0x63 at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Secs_milliSecs_microSec));
                            qITest.AddTest(qITestResult_Header);
                        }
                        else
                        {

                            qITestResult_Header.UpdateTestResult(TestResult.ManualCheckFailed);
                            qITestResult_Header.UpdateTestDesc("Tester unable to send RP8 data packet with 0x63 as payload at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Secs_milliSecs_microSec));
                            qITest.AddTest(qITestResult_Header);
                        }
                        //get t_terminate
                        AssersionMsg fWmsgs = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.Setup_Phase
                        && x.dStartTime > Illegal_pkt.dStartTime);

                        // fWmsgs is the first Setup_Phase assertion whose start is strictly later
                        // than the RP8 start; if present, T_terminate is measured from coil
                        // voltage.
                        if (fWmsgs != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResult_TerminateTime, fWmsgs, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Without such an assertion, the first EOCPT message starting after
                            // the RP8 packet is used for the measurement.
                            QIMsg QIMsg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.EOCPT &&
                            x.dStartTime > Illegal_pkt.dStartTime);
                            if (QIMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestResult_TerminateTime, QIMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With no later Setup_Phase assertion and no later EOCPT message,
                                // T_terminate is marked FAIL without a measured time.
                                qITestResult_TerminateTime.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestResult_TerminateTime.UpdateTestResult(TestResult.FAIL);

                            }
                        }

                        // The T_terminate result is attached only when the RP8 packet was found.
                        qITest.AddTest(qITestResult_TerminateTime);
                    }
                    else
                    {
                        // Phase present but no RP8 packet in it: only the header is recorded, as
                        // ManualCheckFailed.
                        qITestResult_Header.UpdateTestResult(TestResult.ManualCheckFailed);
                        qITestResult_Header.UpdateTestDesc("Tester unable to send RP8 data packet,Verify the setup and re run.");
                        qITest.AddTest(qITestResult_Header);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITestResult_Header, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType._8_bit_Received_Power));
                    qITest.AddTest(qITestResult_Header);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; sub-results added before the throw stay on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + @"--> ValidateTest()" + ex);
            }
            return bRes;
        }

        /// <summary>
        /// Defines what waitforvalidMsgs waits for: one _8_bit_Received_Power element decoded with
        /// MsgDecodedEnum.All, with operator texts for both states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement Rp8 = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 1, MsgDecodedEnum.All, null);
            Rp8.strReceivedExpData = "Tester sent RP8 data packet.";
            Rp8.strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!";
            statusMessageElements.Add(Rp8);

            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
