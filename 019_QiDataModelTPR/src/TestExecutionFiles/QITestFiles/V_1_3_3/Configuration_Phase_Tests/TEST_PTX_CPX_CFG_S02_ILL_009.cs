/*
 * Runs one Qi configuration-phase case in which the tester sends the BSUT a DSR packet whose type
 * field is not 0x00, then checks that field and times the power removal that follows.
 * ExecuteTestcase starts the service, and for a selected case runs the illegal-disparity script.
 * It has the operator place and confirm the coil, waits for the DSR packet named by AddStatusMsgs
 * and stores the capture in qIvalidationhelpers before stopping the service. ValidateTest
 * validates the first stored helper through ValidateSubTest, which searches the proprietary phase,
 * compares the decoded type with 0xFF and measures T_terminate.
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
    ///  TEST_PTX_CPX_CFG_S02_ILL_009 - Verify the BSUT responds to DSR packet with Type != 0x00
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_009 : TCExecutionAbstract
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
            // Always true, so no precondition stops validation.
            return true;
        }

        /// <summary>
        /// ExecuteTestcase() - Tester to send DSR packet with Type != 0x00
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            //Always start the service first
            ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, (ushort)223);
            // Only a selected case captures data; an unselected one still starts and stops the
            // service and later fails in ValidateTest.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> iList = new List<byte>();
                // Replaces the empty list with the decoder's byte script for the illegal-disparity
                // sequence.
                iList = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ILLEGAL_ILLEGAL_DISPARITY_REQ_TO_TERMINATE_SESSIONS, -1);
                // Runs that script in the BSUT role on the power-transmitter coil, section S2,
                // spec V_1_3_3.
                ObjComm.StartTestCase_V_1_3(QITestRole._BSUT, CoilType._PowerTransmitter, SectionID._S2, false, true, iList, false, -1, true, 0, false, false, -1, QISpecVersion._V_1_3_3);
                // The Place prompt precedes ConfirmPlace, and both precede the capture wait.
                ObjComm.Pol_UserInteractions((TestAction)(QITestAction._Place), CoilType._PowerTransmitter, true, true, false);
                ObjComm.Pol_UserInteractions((TestAction)(QITestAction._ConfirmPlace), CoilType._PowerTransmitter, true, true, false);
                // Waits under the one-minute timing parameter for the DSR element described by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the captured messages; ValidateTest uses only the first helper.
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
            // No helper means no capture, which is reported as FAIL with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Pushes the result object's current TestResult back through UpdateTestResult
                // after the sub-results are added.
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
        /// Adds a DSR type check and, when the packet exists, a T_terminate measurement; a missing
        /// proprietary phase gives a single termination sub-result instead.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            QITestResult qIsubTest1;
            QITestResult qIsubTest2;
            double tolerance;
            QIPhaseControl qIPhaseControl;
            try
            {
                qIsubTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify DSR packet", 1);
                qIsubTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+ " : Measure T_terminate");
                tolerance = 0;   //Set to zero 0ms
                // Only the proprietary phase is searched; null leads to the shared termination
                // check.
                qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type._Proprietary, 0, 0, MsgType.NONE);
                if (qIPhaseControl != null)
                {
                    // First _Disparity_Data packet (index 0) in that phase, or null if the
                    // tester's packet was not captured.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType._Disparity_Data, 0);
                    if (Illegal_pkt != null)
                    {
                        //Now verify the payload value
                        QIMsgElement qimsgelement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum._TypeofDisparity);
                        // Links sub-test 1 to the packet's global index and start and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIsubTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Only a type of exactly 0xFF passes; for example, a type of 0x01 fails
                        // with the text "Type as 0x1, expected is 0xFF", since the "X" format does
                        // not zero-pad.
                        if (qimsgelement.ParamValue == 0xFF)
                        {
                            qIsubTest1.UpdateTestResult(TestResult.PASS);
                            qIsubTest1.UpdateTestDesc("Tester sent DSR data packet with Type as 0xFF", -1);
                            qITest.AddTest(qIsubTest1, true);
                        }
                        else
                        {
                            qIsubTest1.UpdateTestResult(TestResult.FAIL);
                            qIsubTest1.UpdateTestDesc("Tester sent DSR data packet with Type as 0x" + qimsgelement.ParamValue.ToString("X") + ", expected is 0xFF", -1);
                            qITest.AddTest(qIsubTest1, true);
                        }
                        // First firmware power-removed assertion that starts strictly after the
                        // DSR packet, or null when none follows it.
                        AssersionMsg qiasssersionmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType._FWPowerRemoved && x.dStartTime > Illegal_pkt.dStartTime);
                        if (qiasssersionmsg != null)
                        {
                            // A firmware assertion, when present, is preferred, and the time is
                            // taken from coil voltage.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qIsubTest2, qiasssersionmsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Otherwise falls back to the first decoded PowerRemoved message after
                            // the packet.
                            QIMsg qIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType._PowerRemoved && x.dStartTime > Illegal_pkt.dStartTime);
                            if (qIMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qIsubTest2, qIMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither event, the result stays NONE and carries the
                                // timeout text rather than FAIL.
                                qIsubTest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                qIsubTest2.UpdateTestResult(TestResult.NONE);
                            }
                        }
                        // Sub-test 2 is recorded whenever the packet was found.
                        qITest.AddTest(qIsubTest2, true);
                    }
                    else
                    {
                        // A missing DSR packet fails sub-test 1, and no timing is measured.
                        qIsubTest1.UpdateTestResult(TestResult.FAIL);
                        qIsubTest1.UpdateTestDesc("Tester failed to send DSR packet,Verify the setup and rerun", -1);
                        qITest.AddTest(qIsubTest1, true);
                    }
                }
                else
                {
                    // When the phase is missing, the shared helper checks termination against the
                    // DSR message length, writing into sub-test 1.
                    this.ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qIsubTest1, qIvalidationhelper, MsgType._Disparity_Data.GetMsgLengthfromEnum());
                    qITest.AddTest(qIsubTest1, true);
                }
            }
            catch (Exception ex)
            {
                // Logs any exception with the test id; sub-results added before it stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType._ExceptionOnly, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Gives the capture wait one expected element, _Disparity_Data with a count of 1, and its
        /// arrived and not-yet-arrived texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsMsgElements = new List<StatusMessageElement>();
            StatusMessageElement qigrq = new StatusMessageElement(MsgType._Disparity_Data, false, 1, MsgDecodedEnum.NONE, null);
            qigrq.strReceivedExpData = "Tester sent DSR data packet.";
            qigrq.strNotreceivedExpData = "Tester yet to send DSR data packet, please adjust the coil!";
            stsMsgElements.Add(qigrq);
            return new StatusMessage(stsMsgElements, 1);
        }
    }
}
