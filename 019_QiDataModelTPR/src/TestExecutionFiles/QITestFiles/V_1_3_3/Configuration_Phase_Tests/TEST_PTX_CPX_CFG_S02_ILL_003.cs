/*
 * Runs one configuration-phase test in which the tester sends an EPT packet during the
 * identification and configuration phase, then judges from the capture whether the packet carried
 * the expected field value and how the unit under test ended the exchange. ExecuteTestcase
 * configures the run, prompts the operator, waits for the packet and stores the capture as a new
 * entry in qIvalidationhelpers. ValidateTest reads only the first entry, so ExecuteTestcase must
 * run first; with no entry it records TIME_OUT. ValidateSubTest adds a header result for the
 * packet and a second result for the measured T_terminate under the test case's result object.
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
    /// Sending EPT in CFG and verify T_terminate &lt; 28 ms
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_003 : TCExecutionAbstract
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
            // Keyed by the test id and paired with Stop_Service below, which runs whether or not
            // the test was selected.
            this.ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected test captures nothing and adds no helper, so ValidateTest takes its
            // TIME_OUT branch.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> enumvals = new List<byte>();
                // The decoded bytes for WT_CC_CV_Trans_SYNC_Denial replace the empty list and go
                // into StartTestCase_V_1_3 as its sixth argument.
                enumvals = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WT_CC_CV_Trans_SYNC_Denial);
                ObjComm.StartTestCase_V_1_3(2, CoilType.Alliance_A11, SectionID.COMPLIANCE_TESTCASES_5W_COIL, false, true, enumvals, false, -1, true, 0);

                //User Interactions
                ObjComm.Pol_UserInteractions(TestAction.Power_Cycle,CoilType.Alliance_A11,
                    true, true);
                // The power-cycle prompt comes first, so the receiver is placed only after the
                // cycle.
                ObjComm.Pol_UserInteractions(TestAction.Place_Valid_PRU, CoilType.Alliance_A11,
                    true, true);

                // The status message from AddStatusMsgs names the one End_Power_Transfer packet to
                // wait for; the one-minute timing parameter is the second argument.
                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the messages returned by Getupdatedmsgs as a Combined_Testcase helper;
                // ValidateTest reads this entry at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Combined_Testcase,
                    CoilType.Alliance_A11));
            }
            this.ObjComm.Stop_Service(testCase.TestId.ToString());
            // Returns false on every path; pass or fail is recorded on the result objects instead.
            return bRes;
        }
        public override bool ValidateTest()
        {
            bool bRes = false;
            if (qIvalidationhelpers.Count>0)
            {
                // Only the first helper is validated; any later entries are ignored.
                bRes=ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the object's current TestResult back through UpdateTestResult after
                // ValidateSubTest has added its sub-results.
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
                QITestResult qITestResult_Header = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT packet", 1);
                QITestResult qITestResult_TerminateTime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                double totalRnRPowerLost = 0; //mW

                // A null phase sends control to the else branch, which checks the capture for an
                // illegal-packet termination using the EPT message length.
                QIPhaseControl iPhaseControlm = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase,
                    0, 1, MsgType.Unk);
                if (iPhaseControlm != null)
                {
                    QIMsg Illegal_pkt= ObjComm.objhelper.GetExpectedPacketfromPhase(iPhaseControlm, MsgType.End_Power_Transfer, 0);
                    if (Illegal_pkt != null)
                    {
                        // The decoded EPT_Type value decides the header verdict below.
                        QIMsgElement qIPacketfield = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements,
                                        MsgDecodedEnum.EPT_Type);
                       
                        // Index and start/stop times are copied onto the header before its verdict
                        // is set.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_Header, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Example: EPT_Type 0 gives PASS; any other value, say 2, gives
                        // ManualCheckFailed. Both paths add the header with the packet start time
                        // formatted as seconds, milliseconds and microseconds.
                        if (qIPacketfield.ParamValue == 0)//EPT/Null 
                        {
                            qITestResult_Header.UpdateTestResult(TestResult.PASS);
                            qITestResult_Header.UpdateTestDesc("Tester sent EPT/null data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Secs_milliSecs_microSec));
                            qITest.AddTest(qITestResult_Header);
                        }
                        else 
                        {
                            qITestResult_Header.UpdateTestResult(TestResult.ManualCheckFailed);
                            qITestResult_Header.UpdateTestDesc("Tester unable to send EPT/null data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Secs_milliSecs_microSec));
                            qITest.AddTest(qITestResult_Header);
                        }
                        //get t_terminate
                        AssersionMsg fWmsgs = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.Setup_Phase &&
                        x.dStartTime > Illegal_pkt.dStartTime);
                        // fWmsgs is the first Setup_Phase assertion in list order starting
                        // strictly after the EPT start; one at exactly the same time is skipped.
                        // When found, T_terminate comes from coil voltage.
                        if (fWmsgs != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResult_TerminateTime, fWmsgs, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback when no later Setup_Phase assertion exists: the first later
                            // EOCPT message is measured against the EPT packet.
                            QIMsg QIMsg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.EOCPT &&
                            x.dStartTime > Illegal_pkt.dStartTime);
                            if (QIMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestResult_TerminateTime, QIMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither a later Setup_Phase assertion nor a later EOCPT message
                                // exists, so T_terminate fails with no measured value.
                                qITestResult_TerminateTime.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestResult_TerminateTime.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        // Added only on this path; the branches where the packet or phase is
                        // missing add the header alone.
                        qITest.AddTest(qITestResult_TerminateTime);

                    }
                    else
                    {
                        qITestResult_Header.UpdateTestResult(TestResult.ManualCheckFailed);
                        qITestResult_Header.UpdateTestDesc("Tester unable to send EPT packet,Verify the setup and re run ");
                        qITest.AddTest(qITestResult_Header);
                    }
                }
                else
                {
                    //EPT not recieved or Invalid EPT received
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITestResult_Header, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.End_Power_Transfer));
                    qITest.AddTest(qITestResult_Header);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and swallowed; results already added to
                // qITest remain, later ones are lost.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + @"--> ValidateTest()" + ex);
            }
            return bRes;
        }

        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: one End_Power_Transfer element decoded
        /// with MsgDecodedEnum.All, plus operator texts for the received and not-yet-received
        /// cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement EPT = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.All, null);
            EPT.strReceivedExpData = "Tester sent EPT data packet.";
            EPT.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            statusMessageElements.Add(EPT);
            
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
