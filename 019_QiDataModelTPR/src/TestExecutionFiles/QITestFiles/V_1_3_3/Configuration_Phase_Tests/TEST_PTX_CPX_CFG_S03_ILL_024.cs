/*
 * Runs one test in which the tester sends a Prop/3 data packet: the Proprietary_0x38 type byte
 * followed by the payload that UpdatePayload returns. The captured traffic is then checked.
 * ExecuteTestcase sends the command bytes, asks the user to place the coils and cycle power, and
 * waits for messages while AddStatusMsgs supplies the prompt. It stores the capture as a
 * QIvalidationhelper in qIvalidationhelpers. ValidateTest must run after that: it passes the first
 * stored helper to ValidateSubTest, which looks for the NotifyFull, identification-request, Prop/3
 * sequence and adds up to three numbered sub-results to the test result.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_024 : TCExecutionAbstract
    {
        /// <summary>
        /// Bytes placed after the message-type byte in the command list; each selected run replaces
        /// them with UpdatePayload's result.
        /// </summary>
        List<byte> payload= new List<byte>();
        /// <summary>
        /// Does nothing; no check runs before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
           
        }

        /// <summary>
        /// Always reports the test as ready for validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            
            return true;
        }
        /// <summary>
        /// Start_Service and Stop_Service bracket the run for this test id whether or not the test
        /// is selected. Only a selected test sends commands and captures messages, and every path
        /// returns false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testcaseexecutionstatus = false;
             ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected test adds nothing to qIvalidationhelpers, so ValidateTest later
            // reports INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Update command Prop/3 in payload

                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Proprietary_0x38);
                // The type byte comes first and the payload follows, e.g. type byte T with payload
                // [a, b] gives [T, a, b].
                List<byte> commands = new List<byte> { (byte)MsgType.Proprietary_0x38 };
                commands.AddRange(payload);

                //Execute the test case
                ObjComm.StartTestCase_V_1_3(6, CoilType.ePTX, SectionID.TestMode, false, true, commands, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);

                //Place Primary and Secondary coil
                ObjComm.Pol_UserInteractions(TestAction.Place_P_S_Coil_For_Comm_withOutIsValidSetup, CoilType.ePTX, true, true, false);

                //Cycle the power
                ObjComm.Pol_UserInteractions(TestAction.Cycle_Power, CoilType.ePTX, true, true, false);

                //Call Notify period in 1 mins
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Messages captured during the wait are wrapped with the default subtest and the
                // ePTX coil; validation reads only the first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.ePTX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return testcaseexecutionstatus;
        }

        /// <summary>
        /// ValidateSubTest adds its sub-results to TestResultObject, and the object's own current
        /// TestResult is then re-applied through UpdateTestResult.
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
                // Nothing was captured, for example because the test was not selected, so the
                // whole result is INCOMPLETE with a re-run note.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return testcasevalidationstatus;
        }

        /// <summary>
        /// Sub-results are numbered 1 to 3 and added to qITest only as far as the capture allows.
        /// Any exception is logged and the method still returns false, so the outcome lives in
        /// qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testcasevalidationstatus = false;
            
            try
            {
                    QITestResult QI_Prop3_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prop/3 packet", 1);
                    QITestResult Ext_Bit_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                    QITestResult t_terminate_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                    List<QIMsg> QIMsgSequence = new List<QIMsg>();
                    // The expected order of message types; the helper returns every run of this
                    // order it finds in the capture.
                    List<MsgType> expSequence = new List<MsgType>() { MsgType.NotifyFull,MsgType.MSG_ADT_REQ_IDENT,MsgType.Proprietary_0x38 };
                List<List<QIMsg>> qIMsgSequences = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, expSequence); ;
                    QIMsg qIMsgId = null;
                    if (qIMsgSequences.Count > 0)
                    {
                        // The first sequence that contains an identification-request message is
                        // copied into QIMsgSequence, and that message is kept in qIMsgId.
                        foreach (List<QIMsg> qIMsgSequence in qIMsgSequences)
                        { qIMsgId = qIMsgSequence.Find(x => { return (x.msgType == MsgType.MSG_ADT_REQ_IDENT); });
                            if(qIMsgId != null)
                            {
                                QIMsgSequence.AddRange(qIMsgSequence);
                                break;
                            } }
                        // The Prop/3 packet counts only if it starts after the identification
                        // message.
                        QIMsg Illegal_pkt = QIMsgSequence.Find(x => x.msgType == MsgType.Proprietary_0x38 && x.dStartTime > qIMsgId.dStartTime);
                        if (Illegal_pkt != null)
                        {
                            // Ties sub-result 1 to the packet's global index and its start and
                            // stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QI_Prop3_Test, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            QI_Prop3_Test.UpdateTestResult(AppFrameWork.TestResult.PASS);
                            QI_Prop3_Test.UpdateTestDesc("Tester sent Prop/3 data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                            qITest.AddTest(QI_Prop3_Test, true);
                            // The Ext bit check runs on the identification message found above,
                            // not on the Prop/3 packet.
                            ObjComm.objhelper.VerifyIdentificationPacket(Ext_Bit_Test, qIMsgId, 1, -1, -1, 0u);
                            qITest.AddTest(Ext_Bit_Test, true);
                            // T_terminate is first taken from a firmware assertion of type value
                            // 4105 after the packet, measured from coil voltage. Failing that, a
                            // captured message of type value 4066 after the packet is used. If
                            // neither exists, the sub-result is FAIL.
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
                            // The sequence was found but had no Prop/3 packet after the
                            // identification message, so only sub-result 1 is added, as
                            // INCOMPLETE.
                            QI_Prop3_Test.UpdateTestResult(TestResult.INCOMPLETE);
                            QI_Prop3_Test.UpdateTestDesc("Tester unable to send Prop/3 packet, Verify the setup and rerun");
                            qITest.AddTest(QI_Prop3_Test, true);
                        }
                    }
                    else
                    {
                        // No expected sequence was captured, so the helper judges termination over
                        // the whole capture using the Prop/3 message length, and only sub-result 1
                        // is added.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(QI_Prop3_Test, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_0x38));
                        qITest.AddTest(QI_Prop3_Test, true);
                    }
                }
            
            catch (Exception ex)
            {
                // Logged under the name ValidateTest(); sub-results added before the exception
                // stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eExceptionOccurred, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return testcasevalidationstatus;
        }
        /// <summary>
        /// Builds the prompt used by waitforvalidMsgs: a single element watching the
        /// Proprietary_0x38 type decoded with data. Index 0 below refers to that element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement> {
                    new StatusMessageElement(MsgType.Proprietary_0x38, false, 1, MsgDecodedEnum.MSG_WITH_DATA),
            };

            StatusMessageElements[0].strReceivedExpData = "Tester sent Prop/3 data packet.";
            StatusMessageElements[0].strNotreceivedExpData = "Tester yet to send Prop/3 data packet, please adjust the coil!";

            StatusMessage tempStatusMessage= new StatusMessage(StatusMessageElements, 1);
            return tempStatusMessage;


        }



    }
}
