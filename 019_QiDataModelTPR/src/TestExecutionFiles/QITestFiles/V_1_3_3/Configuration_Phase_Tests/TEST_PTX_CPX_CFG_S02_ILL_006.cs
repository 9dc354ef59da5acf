/*
 * Runs one configuration-phase test in which the tester sends a PCH packet during the
 * identification and configuration phase, then checks the packet's decoded time field and how the
 * unit under test ended the exchange. ExecuteTestcase starts the run from the Test_Function
 * values, prompts the operator and appends the capture to qIvalidationhelpers. ValidateTest reads
 * only the first entry there, so it must follow ExecuteTestcase, and it reports TIME_OUT when
 * nothing was stored. ValidateSubTest adds a header result for the PCH packet and a T_terminate
 * result to the test case's result object.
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
    /// Sending PCH in CFG and verify T_terminate &lt; 28 ms
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_006 : TCExecutionAbstract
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
            // Paired with Stop_Service at the end, which runs even for an unselected test.
            this.ObjComm.Start_Service(testCase.TestId.ToString());
            // Unselected tests add no helper, so validation reports TIME_OUT.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> enumvals = new List<byte>();
                // The decoded Test_Function bytes replace the empty list and configure
                // StartTestCase_V_1_3.
                enumvals = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Test_Function);
                ObjComm.StartTestCase_V_1_3(2, CoilType.Alliance_A11, SectionID.COMPLIANCE_TESTCASES_5W_COIL, false, true, enumvals, false, -1, true, 0);

                //User Interactions
                ObjComm.Pol_UserInteractions(TestAction.Power_Cycle, CoilType.Alliance_A11,
                    true, true);
                // Follows the power-cycle prompt, so the receiver is placed after the cycle.
                ObjComm.Pol_UserInteractions(TestAction.Place_Valid_PRU, CoilType.Alliance_A11,
                    true, true);

                // Waits for the single Power_Control_Hold_off packet described by AddStatusMsgs,
                // using the one-minute timing parameter.
                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Becomes the index-0 entry that ValidateTest validates.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Combined_Testcase,
                    CoilType.Alliance_A11));
            }
            this.ObjComm.Stop_Service(testCase.TestId.ToString());
            // False on every path; the verdict is kept on the result objects.
            return bRes;
        }

        public override bool ValidateTest()
        {
            bool bRes = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked; later entries are ignored.
                bRes = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Sends the object's current TestResult back through UpdateTestResult after the
                // sub-results are in.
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
                QITestResult qITestResult_Header = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Illegal PCH packet", 1);
                QITestResult qITestResult_TerminateTime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                double totalRnRPowerLost = 0; //mW

                // A null phase routes to the else branch, which checks for an illegal-packet
                // termination using the PCH message length.
                QIPhaseControl iPhaseControlm = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase,
                    0, 0, MsgType.Unk);
                if (iPhaseControlm != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iPhaseControlm, MsgType.Power_Control_Hold_off, 0);
                    if (Illegal_pkt != null)
                    {
                        // The decoded PCH_Contract_Negotiation_Start_Time value sets the header
                        // verdict.
                        QIMsgElement qIPacketfield = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements,
                                        MsgDecodedEnum.PCH_Contract_Negotiation_Start_Time);

                        // Index and timing are mapped onto the header before the verdict.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_Header, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Example: 10 gives PASS; 9 or any other value gives ManualCheckFailed.
                        // The header is added in both cases with the packet start time.
                        if (qIPacketfield.ParamValue == 10)// PCH time =  0x0A  // to be noted decimal value 10
                        {
                            qITestResult_Header.UpdateTestResult(TestResult.PASS);
                            qITestResult_Header.UpdateTestDesc("Tester sent PCH data packet with PCH time as 0x0A at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Secs_milliSecs_microSec));
                            qITest.AddTest(qITestResult_Header);
                        }
                        else
                        {

                            qITestResult_Header.UpdateTestResult(TestResult.ManualCheckFailed);
                            qITestResult_Header.UpdateTestDesc("Tester unable to send PCH data packet with PCH time as 0x0A at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Secs_milliSecs_microSec));
                            qITest.AddTest(qITestResult_Header);
                        }
                        //get t_terminate

                        AssersionMsg fWmsgs = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.Setup_Phase
                        && x.dStartTime > Illegal_pkt.dStartTime);

                        // fWmsgs is the first Setup_Phase assertion starting strictly after the
                        // PCH packet; an assertion at the same instant does not match. If found,
                        // T_terminate is measured from coil voltage.
                        if (fWmsgs != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResult_TerminateTime, fWmsgs, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only when no later Setup_Phase assertion exists: the first
                            // EOCPT message after the PCH packet.
                            QIMsg QIMsg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.EOCPT &&
                            x.dStartTime > Illegal_pkt.dStartTime);
                            if (QIMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestResult_TerminateTime, QIMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither a later Setup_Phase assertion nor a later EOCPT
                                // message, T_terminate fails and no time is measured.
                                qITestResult_TerminateTime.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestResult_TerminateTime.UpdateTestResult(TestResult.FAIL);

                            }
                        }

                        // Added only when the PCH packet was found.
                        qITest.AddTest(qITestResult_TerminateTime);

                    }
                    else
                    {
                        // No PCH packet in the phase: only the header is recorded, as
                        // ManualCheckFailed.
                        qITestResult_Header.UpdateTestResult(TestResult.ManualCheckFailed);
                        qITestResult_Header.UpdateTestDesc("Tester unable to send PCH data packet,Verify the set up and re run");
                        qITest.AddTest(qITestResult_Header);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITestResult_Header, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Power_Control_Hold_off));
                    qITest.AddTest(qITestResult_Header);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed; sub-results added before
                // the failure stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + @" --> ValidateTest()" + ex);
            }
            return bRes;
        }

        /// <summary>
        /// Describes the wait condition: one Power_Control_Hold_off element decoded with
        /// MsgDecodedEnum.All, plus operator texts for received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement PCH = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 1, MsgDecodedEnum.All, null);
            PCH.strReceivedExpData = "Tester sent PCH data packet.";
            PCH.strNotreceivedExpData = "Tester yet to send PCH data packet, please adjust the coil!";
            statusMessageElements.Add(PCH);
            
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
