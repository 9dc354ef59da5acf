/*
 * Runs one Qi configuration-phase case in which the tester sends the BSUT an ADT/1e packet with a
 * non-zero payload, then confirms the packet appeared and times the power removal that follows.
 * Unlike its neighbours, ExecuteTestcase builds the script itself from the byte 0x16 and the bytes
 * returned by UpdatePayload. It then starts the case, prompts the operator, waits for the packet
 * named in AddStatusMsgs and stores the capture in qIvalidationhelpers, and the service is stopped
 * either way. ValidateTest hands the first helper to ValidateSubTest, which passes the packet
 * check when the packet is merely found in the proprietary phase, then measures T_terminate.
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
    ///  TEST_PTX_CPX_CFG_S02_ILL_010 - The BSUT responds to ADT/1e Even packet with payload != 00 00 00 00 00 00 00 00 00 00 00 00 00 00
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_010 : TCExecutionAbstract
    {
        /// <summary>
        /// Set by ExecuteTestcase from UpdatePayload(0x16) on each selected run; until then it is
        /// an empty list.
        /// </summary>
        List<byte> payload = new List<byte>();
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
            // No precondition is enforced; validation always goes ahead.
            return true;
        }

        /// <summary>
        /// ExecuteTestcase() - Tester to send ADT/1e packet with payload != 00 00 00 00 00 00 00 00 00 00 00 00 00 00
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            //Always start the service first
            ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, (ushort)223);
            // Only a selected case builds the script and captures; otherwise just the start and
            // stop of the service run.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                //Let us fix the payload value as 0x16
                payload = ObjComm.objhelper.UpdatePayload(0x16);
                // The script starts with 0x16 and is followed by the returned bytes; for example,
                // if UpdatePayload returned [a, b], the script would be [0x16, a, b].
                List<byte> iList = new List<byte>() { 0x16 }; //Fix the payload value as 0x16
                iList.AddRange(payload);
                // Runs the hand-built script in the BSUT role on the power-transmitter coil,
                // section S2, spec V_1_3_3.
                ObjComm.StartTestCase_V_1_3(QITestRole._BSUT, CoilType._PowerTransmitter, SectionID._S2, false, true, iList, false, -1, true, 0, false, false, -1, QISpecVersion._V_1_3_3);
                // Place, then ConfirmPlace, then the wait, in that order.
                ObjComm.Pol_UserInteractions((TestAction)(QITestAction._Place), CoilType._PowerTransmitter, true, true, false);
                ObjComm.Pol_UserInteractions((TestAction)(QITestAction._ConfirmPlace), CoilType._PowerTransmitter, true, true, false);
                // Waits under the one-minute timing parameter for the ADT/1e element from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the capture; ValidateTest reads only the first helper.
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
            // An empty list reports FAIL with a setup hint, without calling ValidateSubTest.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's current TestResult through UpdateTestResult once
                // the sub-results exist.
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
        /// Adds a presence check for the ADT/1e packet and, when it exists, a T_terminate
        /// sub-result; a missing proprietary phase yields one termination sub-result from the
        /// shared helper.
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
                qIsubTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data 1 Even packet", 1);
                qIsubTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+ " : Measure T_terminate");
                tolerance = 0;   //Set to zero 0ms
                // Searches the proprietary phase; null goes to the shared termination check.
                qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type._Proprietary, 0, 0, MsgType.NONE);
                if (qIPhaseControl != null)
                {
                    // First _Additional_Config_Data_1_Even packet (index 0) in that phase, or
                    // null.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType._Additional_Config_Data_1_Even, 0);
                    if (Illegal_pkt != null)
                    {
                        // Attaches the packet's index and timing to sub-test 1 before the verdict.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIsubTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // The payload is not decoded here; finding the packet alone makes sub-test
                        // 1 pass.
                        qIsubTest1.UpdateTestResult(TestResult.PASS);
                        qIsubTest1.UpdateTestDesc("Tester sent ADT/1e packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO), -1);
                        qITest.AddTest(qIsubTest1, true);

                        // First firmware power-removed assertion that starts strictly after the
                        // packet, or null.
                        AssersionMsg qiasssersionmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType._FWPowerRemoved && x.dStartTime > Illegal_pkt.dStartTime);
                        if (qiasssersionmsg != null)
                        {
                            // A firmware assertion, when present, takes precedence, and
                            // T_terminate comes from coil voltage.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qIsubTest2, qiasssersionmsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Otherwise uses the first decoded PowerRemoved message after the
                            // packet.
                            QIMsg qIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType._PowerRemoved && x.dStartTime > Illegal_pkt.dStartTime);
                            if (qIMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qIsubTest2, qIMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With no removal event, the result is NONE with the timeout text
                                // rather than FAIL.
                                qIsubTest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                qIsubTest2.UpdateTestResult(TestResult.NONE);
                            }
                        }
                        // Sub-test 2 is added on every path where the packet was found.
                        qITest.AddTest(qIsubTest2, true);
                    }
                    else
                    {
                        // A missing ADT/1e packet fails sub-test 1, and no timing sub-result is
                        // added.
                        qIsubTest1.UpdateTestResult(TestResult.FAIL);
                        qIsubTest1.UpdateTestDesc("Tester failed to send ADT/1e packet,Verify the setup and rerun", -1);
                        qITest.AddTest(qIsubTest1, true);
                    }
                }
                else
                {
                    // When the phase is missing, the shared helper judges termination against the
                    // ADT/1e message length.
                    this.ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qIsubTest1, qIvalidationhelper, MsgType._Additional_Config_Data_1_Even.GetMsgLengthfromEnum());
                    qITest.AddTest(qIsubTest1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id; sub-results already added are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType._ExceptionOnly, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Gives the capture wait one expected ADT/1e element with a count of 1, and the texts for
        /// arrived and still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsMsgElements = new List<StatusMessageElement>();
            StatusMessageElement ADT1e = new StatusMessageElement(MsgType._Additional_Config_Data_1_Even, false, 1, MsgDecodedEnum.NONE, null);
            ADT1e.strReceivedExpData = "Tester sent ADT/1e data packet.";
            ADT1e.strNotreceivedExpData = "Tester yet to send ADT/1e data packet, please adjust the coil!";
            stsMsgElements.Add(ADT1e);
            return new StatusMessage(stsMsgElements, 1);
        }
    }
}
