/*
 * Runs one test in which the tester sends an ADT/4e data packet: the
 * Auxiliary_Data_Transport_4_Even type byte followed by the payload from UpdatePayload. The
 * captured traffic is then checked. ExecuteTestcase queues the command bytes, asks the user to
 * place the coils and cycle power, and waits for messages with the prompt from AddStatusMsgs. It
 * stores the capture in qIvalidationhelpers. ValidateTest runs afterwards and sends the first
 * stored capture to ValidateSubTest. That method looks for the NotifyFull, identification-request,
 * ADT/4e sequence and records up to three numbered sub-results.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_025 : TCExecutionAbstract
    {
        /// <summary>
        /// Bytes that follow the type byte in the command list; each selected run overwrites them
        /// with UpdatePayload's result.
        /// </summary>
        List<byte> payload= new List<byte>();
        /// <summary>
        /// Empty; nothing is checked before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
           
        }

        /// <summary>
        /// Always returns true, so validation is never blocked here.
        /// </summary>
        public override bool PreValidationCheck()
        {
            
            return true;
        }
        /// <summary>
        /// The service is started and stopped for this test id even when the test is not selected.
        /// Sending and capturing happen only for a selected test, and the method returns false in
        /// every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testcaseexecutionstatus = false;
             ObjComm.Start_Service(testCase.TestId.ToString());
            // Skipping this block leaves qIvalidationhelpers empty, which ValidateTest reports as
            // INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Update command ADT/4e in payload

                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Auxiliary_Data_Transport_4_Even);
                // The command list is the type byte first and then the payload, e.g. type byte T
                // with payload [a, b] gives [T, a, b].
                List<byte> commands = new List<byte> { (byte)MsgType.Auxiliary_Data_Transport_4_Even };
                commands.AddRange(payload);

                //Execute the test case
                ObjComm.StartTestCase_V_1_3(6, CoilType.ePTX, SectionID.TestMode, false, true, commands, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);

                //Place Primary and Secondary coil
                ObjComm.Pol_UserInteractions(TestAction.Place_P_S_Coil_For_Comm_withOutIsValidSetup, CoilType.ePTX, true, true, false);

                //Cycle the power
                ObjComm.Pol_UserInteractions(TestAction.Cycle_Power, CoilType.ePTX, true, true, false);

                //Call Notify period in 1 mins
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored with the default subtest and the ePTX coil; only the first
                // stored entry is ever validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.ePTX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return testcaseexecutionstatus;
        }

        /// <summary>
        /// Sub-results come from ValidateSubTest on the first capture; afterwards the object's
        /// current TestResult is passed back to UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {
            bool testcasevalidationstatus = false;

            if (qIvalidationhelpers.Count > 0)
            {
                testcasevalidationstatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture the whole test is INCOMPLETE and asks for a re-run.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return testcasevalidationstatus;
        }

        /// <summary>
        /// Creates sub-results 1 to 3 up front but adds each to qITest only when the capture
        /// supports it. Any exception is logged, and the return value is false on every path.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testcasevalidationstatus = false;
            
            try
            {
                    QITestResult QI_ADTE_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/4e packet", 1);
                    QITestResult Ext_Bit_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                    QITestResult t_terminate_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                    List<QIMsg> QIMsgSequence = new List<QIMsg>();
                    // The message types that must appear in this order; every matching run in the
                    // capture is returned as one list.
                    List<MsgType> expSequence = new List<MsgType>() { MsgType.NotifyFull, MsgType.MSG_ADT_REQ_IDENT, MsgType.Auxiliary_Data_Transport_4_Even };
                List<List<QIMsg>> qIMsgSequences = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, expSequence); ;
                    QIMsg qIMsgId = null;
                    if (qIMsgSequences.Count > 0)
                    {
                        // Takes the first run that holds an identification-request message, copies
                        // it into QIMsgSequence, and keeps that message in qIMsgId.
                        foreach (List<QIMsg> qIMsgSequence in qIMsgSequences)
                        { qIMsgId = qIMsgSequence.Find(x => { return (x.msgType == MsgType.MSG_ADT_REQ_IDENT); });
                            if(qIMsgId != null)
                            {
                                QIMsgSequence.AddRange(qIMsgSequence);
                                break;
                            } }
                        // Only an ADT/4e packet starting after the identification message is
                        // accepted.
                        QIMsg Illegal_pkt = QIMsgSequence.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_4_Even && x.dStartTime > qIMsgId.dStartTime);
                        if (Illegal_pkt != null)
                        {
                            // Links sub-result 1 to the packet's global index and timing.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QI_ADTE_Test, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            QI_ADTE_Test.UpdateTestResult(TestResult.PASS);
                            QI_ADTE_Test.UpdateTestDesc("Tester sent ADT/4e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                            qITest.AddTest(QI_ADTE_Test, true);
                            // The Ext bit field is checked on the identification message, not on
                            // the ADT/4e packet.
                            ObjComm.objhelper.VerifyIdentificationPacket(Ext_Bit_Test, qIMsgId, 1, -1, -1, 0u);
                            qITest.AddTest(Ext_Bit_Test, true);
                            // T_terminate is measured from coil voltage when a firmware assertion
                            // of type value 4105 follows the packet. Otherwise a captured message
                            // of type value 4066 after the packet is used. If neither is present,
                            // the result is FAIL.
                            AssersionMsg assertionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (assertionMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(t_terminate_Test, assertionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                QIMsg terminationMsg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                                if (terminationMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(t_terminate_Test, terminationMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    t_terminate_Test.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    t_terminate_Test.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            qITest.AddTest(t_terminate_Test, true);

                        }
                        else
                        {
                            // A sequence exists but holds no ADT/4e packet after the
                            // identification message, so only sub-result 1 is added, marked
                            // INCOMPLETE.
                            QI_ADTE_Test.UpdateTestResult(TestResult.INCOMPLETE);
                            QI_ADTE_Test.UpdateTestDesc("Tester unable to send ADT/4e packet, Verify the setup and rerun");
                            qITest.AddTest(QI_ADTE_Test, true);
                        }
                    }
                    else
                    {
                        // Without any expected sequence, termination is judged over the full
                        // capture with the ADT/4e message length; only sub-result 1 is added.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(QI_ADTE_Test, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_4_Even));
                        qITest.AddTest(QI_ADTE_Test, true);
                    }
                }
            
            catch (Exception ex)
            {
                // The log names ValidateTest(), and sub-results added before the exception remain
                // in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eExceptionOccurred, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return testcasevalidationstatus;
        }
        /// <summary>
        /// Returns the prompt for waitforvalidMsgs: one element watching the
        /// Auxiliary_Data_Transport_4_Even type decoded with data. The strings below are set on
        /// that single element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement> {
                    new StatusMessageElement(MsgType.Auxiliary_Data_Transport_4_Even, false, 1, MsgDecodedEnum.MSG_WITH_DATA),
            };

            StatusMessageElements[0].strReceivedExpData = "Tester sent ADT/4e data packet.";
            StatusMessageElements[0].strNotreceivedExpData = "Tester yet to send ADT/4e data packet, please adjust the coil!";

            StatusMessage tempStatusMessage= new StatusMessage(StatusMessageElements, 1);
            return tempStatusMessage;


        }



    }
}
