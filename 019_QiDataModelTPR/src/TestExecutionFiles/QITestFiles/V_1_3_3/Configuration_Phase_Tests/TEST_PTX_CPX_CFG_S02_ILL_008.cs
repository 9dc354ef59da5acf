/*
 * Runs one Qi configuration-phase case in which the tester sends the BSUT a NEGO data packet whose
 * payload is 0x00, then checks that packet and times the power removal that follows.
 * ExecuteTestcase always starts the service, and when the case is selected it runs the
 * illegal-NEGO script. It then has the operator place and confirm the coil, waits for the packet
 * named in AddStatusMsgs and stores the capture in qIvalidationhelpers, and stopping the service
 * ends every run. ValidateTest hands the first helper to ValidateSubTest. Because the profile
 * check picks which phase is searched, the phase lookup depends on the receiver profile.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;
using System.Linq.Expressions;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    ///  TEST_PTX_CPX_CFG_S02_ILL_008 - The BSUT responds to NEGO data packet with a payload = 0x00
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_008 : TCExecutionAbstract
    {
        /// <summary>
        /// PreExecutionCheck 
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// PreValidationCheck 
        /// </summary>
        /// <returns>TestResult</returns>
        public override bool PreValidationCheck()
        {
            // Returns true unconditionally, so ValidateTest is never held back here.
            return true;
        }

        /// <summary>
        /// ExecuteTestcase() - Tester to send NEGO packet with payload = 0x00
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            //Always start the service first
            ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, (ushort)223);
            // When the case is not selected, nothing is captured, the service is still stopped,
            // and ValidateTest then falls to its FAIL branch.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> iList = new List<byte>();
                // The freshly made list is discarded in favour of the decoder's byte script for
                // the illegal-NEGO sequence.
                iList = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ILLEGAL_ILLEGAL_NEGO_REQ_TO_TERMINATE_SESSIONS, -1);
                // Starts the case in the BSUT role, power-transmitter coil, section S2, spec
                // V_1_3_3, using that script.
                ObjComm.StartTestCase_V_1_3(QITestRole._BSUT, CoilType._PowerTransmitter, SectionID._S2, false, true, iList, false, -1, true, 0, false, false, -1, QISpecVersion._V_1_3_3);
                // Operator prompts run Place first and ConfirmPlace second; the capture wait below
                // starts only after both.
                ObjComm.Pol_UserInteractions((TestAction)(QITestAction._Place), CoilType._PowerTransmitter, true, true, false);
                ObjComm.Pol_UserInteractions((TestAction)(QITestAction._ConfirmPlace), CoilType._PowerTransmitter, true, true, false);
                // Waits under the one-minute timing parameter for the NEGO element from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper per run is appended; only the first is ever validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType._PowerTransmitter));
            }
            ObjComm.Stop_Service(this.testCase.TestId.ToString(), null, false);
            return retVal;
        }

        /// <summary>
        /// ValidateTest
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool retVal = false;
            // With no helper, the case fails outright with a setup hint and ValidateSubTest is not
            // called.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result object's current TestResult back through UpdateTestResult once
                // the sub-results are in place.
                this.testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }
        /// <summary>
        /// Builds the NEGO packet sub-result and, if the packet exists, the T_terminate sub-result;
        /// a missing phase yields one termination sub-result from the shared helper.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            QITestResult qIsubTest1;
            QITestResult qIsubTest2;
            double tolerance;
            Phase_Type phase_Type;
            QIPhaseControl qIPhaseControl;
            try
            {
                // Sub-test 1 judges the packet and sub-test 2 judges the time to power removal;
                // only sub-test 2 is skipped when the packet is absent.
                qIsubTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify NEGO packet", 1);
                qIsubTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                tolerance = 0;   //Set to zero 0ms
                // Defaults to the proprietary phase; a failed profile check switches the search to
                // the alignment-negotiation phase, so the two profiles look in different phases.
                phase_Type = Phase_Type._Proprietary;
                if (!this.ObjComm.objhelper.VerifyBPPProfileForC3TPR()) phase_Type = Phase_Type._PropAlignmentNegotiationP;
                qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, phase_Type, 0, 0, MsgType.NONE);
                if (qIPhaseControl != null)
                {
                    // First _Neg_Data packet (index 0) in the chosen phase, or null if the
                    // tester's packet is absent.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType._Neg_Data, 0);
                    if (Illegal_pkt != null)
                    {
                        //Now verify the payload value
                        QIMsgElement qimsgelement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum._PayloadData);
                        // Records the packet's global index and timing on sub-test 1 so the
                        // verdict links to the capture.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIsubTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Passes only when the decoded payload is exactly 0x00; any other value
                        // fails, and timing is measured anyway.
                        if (qimsgelement.DecodedVal == 0x00)
                        {
                            qIsubTest1.UpdateTestResult(TestResult.PASS);
                            qIsubTest1.UpdateTestDesc("Tester sent NEGO data packet with payload as 0 at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO), -1);
                            qITest.AddTest(qIsubTest1, true);
                        }
                        else
                        {
                            qIsubTest1.UpdateTestResult(TestResult.FAIL);
                            qIsubTest1.UpdateTestDesc("Tester unable to sent NEGO data packet with payload as 0 at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO), -1);
                            qITest.AddTest(qIsubTest1, true);
                        }
                        // Find gives the first firmware power-removed assertion that starts
                        // strictly after the packet, or null.
                        AssersionMsg qiasssersionmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType._FWPowerRemoved && x.dStartTime > Illegal_pkt.dStartTime);
                        if (qiasssersionmsg != null)
                        {
                            // A firmware assertion, when present, is used first, and T_terminate
                            // comes from coil voltage.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qIsubTest2, qiasssersionmsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Otherwise the first decoded PowerRemoved message after the packet is
                            // used.
                            QIMsg qIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType._PowerRemoved && x.dStartTime > Illegal_pkt.dStartTime);
                            if (qIMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qIsubTest2, qIMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // If neither event exists, the result is left at NONE with the
                                // timeout description instead of FAIL.
                                qIsubTest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                qIsubTest2.UpdateTestResult(TestResult.NONE);
                            }
                        }
                        // Sub-test 2 is added whichever measurement branch ran.
                        qITest.AddTest(qIsubTest2, true);
                    }
                    else
                    {
                        // A missing NEGO packet fails sub-test 1 and adds no timing sub-result.
                        qIsubTest1.UpdateTestResult(TestResult.FAIL);
                        qIsubTest1.UpdateTestDesc("Tester failed to send NEGO packet,Verify the setup and rerun", -1);
                        qITest.AddTest(qIsubTest1, true);
                    }
                }
                else
                {
                    // When the phase is missing, termination is checked by the shared helper
                    // against the NEGO message length.
                    this.ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qIsubTest1, qIvalidationhelper, MsgType._Neg_Data.GetMsgLengthfromEnum());
                    qITest.AddTest(qIsubTest1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; anything already added to qITest remains.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType._ExceptionOnly, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Lists the one packet the capture wait looks for: a _Neg_Data element with a count of 1,
        /// with its arrived and still-missing texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsMsgElements = new List<StatusMessageElement>();
            StatusMessageElement statusMsgElement = new StatusMessageElement(MsgType._Neg_Data, false, 1, MsgDecodedEnum.NONE, null);
            statusMsgElement.strReceivedExpData = "Tester sent NEGO data packet.";
            statusMsgElement.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            stsMsgElements.Add(statusMsgElement);
            return new StatusMessage(stsMsgElements, 1);
        }
    }
}
