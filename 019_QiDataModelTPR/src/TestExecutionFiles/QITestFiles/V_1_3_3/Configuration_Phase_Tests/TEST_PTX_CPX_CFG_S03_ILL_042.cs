/*
 * Runs one illegal-packet test in the configuration phase with MsgType._164_Illegal12 and grades
 * the capture. ExecuteTestcase builds a payload that starts with the type byte and starts the test
 * on the HTX_Resonant coil. It asks for the NPT and TES actions, waits with the AddStatusMsgs
 * texts and saves the captured messages to qIvalidationhelpers. ValidateTest hands the first
 * capture to ValidateSubTest, which locates an Attach, confirms the illegal packet came after it
 * and checks the Attach's Ext bit field. It then times T_terminate from a firmware assert-set
 * message or else a SetTempCoilCurrent message, and uses a length-based termination check when no
 * sequence exists.
 */
using AppFrameWork;
using TelbeTix;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;


using StaticHelpers = QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_042 : TCExecutionAbstract
    {
        /// <summary>
        /// Payload bytes from UpdatePayload for the illegal type, replaced each run and used only
        /// for PayloadArray.
        /// </summary>
        List<byte> payload = new List<byte>();
        public override void PreExecutionCheck()
        {
            
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRet = false;
            // Starts even for an unselected test; nothing is then captured, and ValidateTest falls
            // back to Warning.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {

                payload = ObjComm.objhelper.UpdatePayload((int)MsgType._164_Illegal12);
                // Resulting layout: [type, payload...]; Convert.ToByte throws OverflowException
                // for enum values over 255.
                List<byte> PayloadArray = new List<byte>() { Convert.ToByte(MsgType._164_Illegal12) };
                PayloadArray.AddRange(payload);
                ObjComm.StartTestCase_V_1_3((int)TestSymbol.ILLTP, CoilType.HTX_Resonant, SectionID.CFG_ILL_S3, false, true, PayloadArray);
                // The order is NPT and then TES, on the same coil as the test start.
                ObjComm.Pol_UserInteractions(TestAction.NPT, CoilType.HTX_Resonant);
                ObjComm.Pol_UserInteractions(TestAction.TES, CoilType.HTX_Resonant);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Adds exactly one capture per run; validation uses index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bRet;
        }

        public override bool ValidateTest()
        {
            bool bRet = false;
            // Without a capture the whole test is set to Warning instead of running sub-checks.
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bRet;
        }
       
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {
                // Sub-result numbers 1 to 3; only 1 is added when the illegal packet or the
                // sequence is missing.
                QITestResult qITestExecuted = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prop/12 packet", 1);
                QITestResult qITestTRAM = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QITestResult qITestTerminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                List<QIMsg> qIMsgs = new List<QIMsg>();

                List<MsgType> msgTypetoCheck = new List<MsgType>() { MsgType._1_Ping, MsgType._113_Attach, MsgType._164_Illegal12 };
                var QImsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, msgTypetoCheck);
                QIMsg Attachpkt =null;

                if(QImsgs.Count > 0 )
                {
                    foreach (var item in QImsgs)
                    {
                        // The first sequence with an Attach is used; its messages go into qIMsgs
                        // and the loop ends.
                        Attachpkt = item.Find(x => x.msgType == MsgType._113_Attach);
                        if (Attachpkt != null)
                        {
                            qIMsgs.AddRange(item);
                            break;
                        }
                    }

                    // The illegal packet must start strictly after that Attach to count.
                    var Illegal_pkt = qIMsgs.Find(x => x.msgType == MsgType._164_Illegal12 && x.dStartTime > Attachpkt.dStartTime);
                    if (Illegal_pkt != null)
                    {
                        StaticHelpers.Map_TestResult_Index_Timing(qITestExecuted, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITestExecuted.UpdateTestResult(TestResult.PASS);
                        qITestExecuted.UpdateTestDesc("Tester sent Prop/12 data packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                        qITest.AddTest(qITestExecuted);
                        // The Ext bit field check looks at the Attach packet.
                        ObjComm.objhelper.VerifyIdentificationPacket(qITestTRAM, Attachpkt, 1);
                        qITest.AddTest(qITestTRAM);

                        // A firmware assert-set after the illegal packet is the first choice of
                        // timing reference.
                        var AssertSetMsgs = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType._4105_assert_set && x.dStartTime > Illegal_pkt.dStartTime);
                        if (AssertSetMsgs != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestTerminate, AssertSetMsgs, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Second choice: the first captured SetTempCoilCurrent after the
                            // illegal packet.
                            var Statusmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType._4066_SetTempCoilCurrent && x.dStartTime > Illegal_pkt.dStartTime);
                            if (Statusmsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestTerminate, Statusmsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With no reference message, T_terminate is recorded as FAIL.
                                qITestTerminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestTerminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qITestTerminate);
                    }
                    else
                    {
                        // The illegal packet was not seen after the Attach, so only sub-result 1
                        // is added, as Warning.
                        qITestExecuted.UpdateTestResult(TestResult.Warning);
                        qITestExecuted.UpdateTestDesc("Tester unable to send Prop/12 packet, Verify the setup and rerun");
                        qITest.AddTest(qITestExecuted);
                    }
                }
                else
                {
                    // No sequence found: termination is checked over the full capture using the
                    // illegal type's message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestExecuted, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType._164_Illegal12));
                    qITest.AddTest(qITestExecuted);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and swallowed, keeping sub-results
                // already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRet;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listofStatusMSgs = new List<StatusMessageElement>();
            // One watched element for the illegal type, with operator texts for the received and
            // not-yet-received cases.
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType._164_Illegal12, false, 1, MsgDecodedEnum._2298_Illegal_user_packet1);
            statusMessageElement1.strReceivedExpData = "Tester sent Prop/12 data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send Prop/12 data packet, please adjust the coil!";
            listofStatusMSgs.Add(statusMessageElement1);
            StatusMessage statusMessage = new StatusMessage(listofStatusMSgs);
            return statusMessage;
        }
    }
}
