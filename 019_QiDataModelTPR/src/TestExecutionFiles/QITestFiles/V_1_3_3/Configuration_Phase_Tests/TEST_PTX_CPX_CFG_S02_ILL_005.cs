/*
 * Runs one configuration-phase test in which the tester sends a CHS packet during the
 * identification and configuration phase, then checks the charge status value and how the unit
 * under test ended the exchange. ExecuteTestcase sets up the run from the PTX_Missing_Certificate
 * values, asks the operator to power cycle and place the receiver, waits for CHS and keeps the
 * capture in qIvalidationhelpers. ValidateTest depends on that list's first entry and reports
 * TIME_OUT without one. ValidateSubTest then records a header result for the CHS packet and a
 * result for the measured T_terminate.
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
    /// Sending CHS in CFG and verify T_terminate &lt; 28 ms
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_005 : TCExecutionAbstract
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
            // Started with the test id and stopped with the same id at the end, selected or not.
            this.ObjComm.Start_Service(testCase.TestId.ToString());
            // Skipping this block leaves qIvalidationhelpers without a new entry, which
            // ValidateTest reports as TIME_OUT.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> enumvals = new List<byte>();
                // The decoded PTX_Missing_Certificate bytes replace the empty list and feed
                // StartTestCase_V_1_3.
                enumvals = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PTX_Missing_Certificate);
                ObjComm.StartTestCase_V_1_3(2, CoilType.Alliance_A11, SectionID.COMPLIANCE_TESTCASES_5W_COIL, false, true, enumvals, false, -1, true, 0);

                //User Interactions
                ObjComm.Pol_UserInteractions(TestAction.Power_Cycle, CoilType.Alliance_A11,
                    true, true);
                // Comes after the power-cycle prompt, so the receiver is placed once the cycle is
                // done.
                ObjComm.Pol_UserInteractions(TestAction.Place_Valid_PRU, CoilType.Alliance_A11,
                    true, true);

                // The condition from AddStatusMsgs asks for one Charge_Status packet; the
                // one-minute timing parameter is the second argument.
                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stored as the entry that ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Combined_Testcase,
                    CoilType.Alliance_A11));
            }
            this.ObjComm.Stop_Service(testCase.TestId.ToString());
            // Always false; results are carried by the result objects.
            return bRes;
        }

        public override bool ValidateTest()
        {
            bool bRes = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only index 0 is validated.
                bRes = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult through UpdateTestResult after the
                // sub-results are added.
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
                QITestResult qITestResult_Header = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CHS packet", 1);
                QITestResult qITestResult_TerminateTime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                double totalRnRPowerLost = 0; //mW

                // When no such phase is found, the else branch checks for an illegal-packet
                // termination using the Charge_Status message length.
                QIPhaseControl iPhaseControlm = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase,
                    0, 0, MsgType.Unk);
                if (iPhaseControlm != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iPhaseControlm, MsgType.Charge_Status, 0);
                    if (Illegal_pkt != null)
                    {
                        // The decoded Charge_Status value decides the header verdict.
                        QIMsgElement qIPacketfield = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements,
                                        MsgDecodedEnum.Charge_Status);

                        // The header gets the packet's index and times before any verdict.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_Header, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Example: a value of 82 gives PASS; 81 or anything else gives
                        // ManualCheckFailed. Both paths add the header with the packet start time.
                        if (qIPacketfield.ParamValue == 82)//Charging Status = 0x52
                        {
                            qITestResult_Header.UpdateTestResult(TestResult.PASS);
                            qITestResult_Header.UpdateTestDesc("Tester sent CHS data packet with charge status value as 0x52 at" + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Secs_milliSecs_microSec));
                            qITest.AddTest(qITestResult_Header);
                        }
                        else
                        {
                            qITestResult_Header.UpdateTestResult(TestResult.ManualCheckFailed);
                            qITestResult_Header.UpdateTestDesc("Tester unable to send CHS data packet with 0x52 as charge status value at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Secs_milliSecs_microSec));
                            qITest.AddTest(qITestResult_Header);
                        }
                        //get t_terminate
                        AssersionMsg fWmsgs = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.Setup_Phase
                        && x.dStartTime > Illegal_pkt.dStartTime);

                        // fWmsgs is the earliest-listed Setup_Phase assertion starting strictly
                        // after the CHS packet; when present, T_terminate comes from coil voltage.
                        if (fWmsgs != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResult_TerminateTime, fWmsgs, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback: the first later EOCPT message is measured against the CHS
                            // packet.
                            QIMsg QIMsg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.EOCPT &&
                            x.dStartTime > Illegal_pkt.dStartTime);
                            if (QIMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestResult_TerminateTime, QIMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // No later Setup_Phase assertion or EOCPT message: T_terminate is
                                // recorded as FAIL with no measurement.
                                qITestResult_TerminateTime.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestResult_TerminateTime.UpdateTestResult(TestResult.FAIL);

                            }
                        }

                        // Attached only when the CHS packet exists; the other branches add just
                        // the header.
                        qITest.AddTest(qITestResult_TerminateTime);
                    }
                    else
                    {
                        // The phase holds no CHS packet, so the header alone is marked
                        // ManualCheckFailed.
                        qITestResult_Header.UpdateTestResult(TestResult.ManualCheckFailed);
                        qITestResult_Header.UpdateTestDesc("Tester unable to send CHS data packet,Verify the set up and re run");
                        qITest.AddTest(qITestResult_Header);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITestResult_Header, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Charge_Status));
                    qITest.AddTest(qITestResult_Header);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and swallowed; earlier sub-results
                // remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + @" --> ValidateTest()" + ex);
            }
            return bRes;
        }

        /// <summary>
        /// Builds the single-element Charge_Status wait condition, decoded with MsgDecodedEnum.All,
        /// with operator texts for received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement chs = new StatusMessageElement(MsgType.Charge_Status, false, 1, MsgDecodedEnum.All, null);
            chs.strReceivedExpData = "Tester sent CHS data packet.";
            chs.strNotreceivedExpData = "Tester yet to send CHS data packet, please adjust the coil!";
            statusMessageElements.Add(chs);
            
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
