/*
 * Runs one Qi power-transfer-phase test case, then judges what was captured. ExecuteTestcase picks
 * one random reserved message type and builds one packet of that type with random payload flags.
 * It loops the packet on the tester without end, starts the section 11 test, waits for messages,
 * and stores them in a validation helper. ValidateTest hands the first helper to ValidateSubTest,
 * which locates the power transfer phase, a control error packet and all messages whose type name
 * contains "Reserved", and records up to three sub-results. The randomReservedPacket field links
 * the steps: ExecuteTestcase fills it, and AddStatusMsgs later reads its first element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR
{
    namespace TestExecutionFiles
    {
        namespace QITestFiles
        {
            namespace V_1_3_3
            {
                namespace Power_Transfer_Phase_Tests
                {
                    class TEST_PTX_CPX_POW_S11_OPT_016:
                        TCExecutionAbstract
                    {

                        /// <summary>
                        /// Empty until ExecuteTestcase replaces it; AddStatusMsgs calls First() on
                        /// it, which throws if the list is still empty.
                        /// </summary>
                        private List<MsgType> randomReservedPacket = new List<MsgType>();

                        public override bool ExecuteTestcase()
                        {
                            // No path sets this to true, so the method always returns false.
                            bool ret = false;
                            // Started ahead of the selection check and stopped after it, so the
                            // service pair runs for selected and unselected cases alike.
                            ObjComm.Start_Service(testCase.TestId);
                            // An unselected case loops nothing and adds no helper, so ValidateTest
                            // later takes its Info branch when the list is otherwise empty.
                            if (testCase.TestResultObject.m_IsSelected)
                            {
                                // Requests a single random reserved type; later code always takes
                                // its First() element.
                                randomReservedPacket = ObjComm.objhelper.getRandomReservedPacket(1);
                                List<QiPacket> packetlist = new List<QiPacket>();
                                // The chosen type, cast to a byte, is the third constructor
                                // argument and is also passed to UpdatePayload, so the packet and
                                // its payload share that type.
                                QiPacket qiblehPkt = new QiPacket(5.0, 0, (byte)randomReservedPacket.First(), 0);
                                qiblehPkt.payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomReservedPacket.First()));
                                qiblehPkt.PreambleCount = 0;
                                qiblehPkt.enableRandomPayload = true;
                                qiblehPkt.enableRandomReservedPayload = true;
                                packetlist.Add(qiblehPkt);


                                // Runs before LoopPacketwithTimer, so the clearing completes
                                // before the new list is loaded.
                                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                                // A one-element list in LoopInfinite mode means the same reserved
                                // packet repeats for the whole run.
                                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.LoopInfinite, packetlist);

                                ObjComm.StartTestCase_V_1_3(6, CoilType.SINGLE_PRMY, SectionID.SECTION_11, false);

                                ObjComm.Pol_UserInteractions(TestAction.PleaseStartTest, CoilType.SINGLE_PRMY);
                                ObjComm.Pol_UserInteractions(TestAction.verifyMessage, CoilType.SINGLE_PRMY);
                                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                                // Snapshots the updated messages with the default compliance
                                // subtest value; ValidateTest reads this as element 0.
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum),  CoilType.SINGLE_PRMY));
                            }
                            ObjComm.Stop_Service(testCase.TestId);
                            return ret;
                        }

                        public override bool ValidateTest()
                        {
                            bool bRet = false;

                            // Only element 0 is validated, regardless of how many helpers exist.
                            if (qIvalidationhelpers.Count > 0)
                            {
                                //Comman function call to Validate test and update test cases
                                bRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                                // Re-applies the overall result once ValidateSubTest has attached
                                // its sub-results.
                                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                            }
                            else
                            {
                                // No capture means no judgement: the case is marked Info.
                                testCase.TestResultObject.UpdateTestResult(TestResult.Info);
                                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                            }
                            return bRet;
                        }

                        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
                        {
                            bool bRet = false;
                            // Sub-results 1 to 3 are all added only if a control error packet is
                            // found; other branches add just the control error result.
                            QITestResult qITestRTrans = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Reserved Packet", 1) { };
                            QITestResult qITestControlerr = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Control Error Packet", 2) { };
                            QITestResult qITestRTransReserved = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure timing of Reserved packet ", 3) { };

                            try
                            {
                                // Null here means the power transfer phase was not found, handled
                                // by the final else branch.
                                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase);
                                //Condition to Check if Tester Sent ~5 Reserved packets while BSUT is the power trnasfer state.
                                if (qIPhaseControl != null)
                                {
                                    // Matching on the type name lets any reserved type count, not
                                    // just the one that was looped.
                                    List<QIMsg> listReservedMessages = qIPhaseControl.qIMsgs.FindAll(x => x.msgType.ToString().Contains("Reserved"));
                                    QIMsg controlerrorPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Control_Error, 1);
                                    //Condition to Check if Control error Packet is Sent by Tester 
                                    if (controlerrorPacket != null)
                                    {
                                        // Both timing values of this sub-result are the control
                                        // error packet's start time.
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestControlerr, controlerrorPacket.GlobalPktIndex, controlerrorPacket.dStartTime, controlerrorPacket.dStartTime);
                                        qITestControlerr.UpdateTestResult(TestResult.PENDING);
                                        // Example: 3 reserved messages gives FAIL, and 6 gives
                                        // PENDING pointing at the first one. The count is recorded
                                        // in both cases.
                                        if (listReservedMessages.Count >= 5)
                                        {
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestRTrans, listReservedMessages.First().GlobalPktIndex, listReservedMessages.First().dStartTime, listReservedMessages.First().dStartTime);
                                            qITestRTrans.UpdateTestResult(TestResult.PENDING);
                                        }
                                        else
                                        {
                                            qITestRTrans.UpdateTestResult(TestResult.FAIL);
                                        }
                                        qITestRTrans.UpdateTestDesc("Tester sent " + listReservedMessages.Count.ToString() + " Reserved packets", -1);

                                        //Condition to Check if 5 reserved packets are send and the first sent packet is in 2-8sec after control error packet 
                                        if (listReservedMessages.Count > 0)
                                        {
                                            // Both bounds exclude equality. Example: control error
                                            // start 20 and first reserved start 28 fails 28 < 28
                                            // and gives Info; a start of 25 gives PENDING.
                                            if (listReservedMessages.First().dStartTime < (controlerrorPacket.dStartTime + 8) && listReservedMessages.First().dStartTime > (controlerrorPacket.dStartTime + 2))
                                            {
                                                qITestRTransReserved.UpdateTestResult(TestResult.PENDING);
                                            }
                                            else
                                            {
                                                // Outside the window the timing result is Info
                                                // rather than FAIL.
                                                qITestRTransReserved.UpdateTestResult(TestResult.Info);
                                            }
                                            qITestRTransReserved.UpdateTestDesc("Tester sent Reserved packet at " + StaticHelpers.FormatTime(listReservedMessages.First().dStartTime, Units.USec) + " Limits[ " + StaticHelpers.FormatTime(controlerrorPacket.dStartTime + 2, Units.USec) + "~" + StaticHelpers.FormatTime(controlerrorPacket.dStartTime + 8, Units.USec) + " ]", -1);
                                            // Applies the consecutive-timing check to the whole
                                            // reserved list, writing into the same timing
                                            // sub-result.
                                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestRTransReserved, listReservedMessages, 5000, 3000);
                                        }
                                        else
                                        {
                                            // With no reserved messages, sub-result 1 already
                                            // holds FAIL, because 0 is less than 5.
                                            qITestRTransReserved.UpdateTestResult(TestResult.Info);
                                            qITestRTransReserved.UpdateTestDesc("Tester failed to send Reserved Packet .", -1);
                                        }

                                        // Added in number order: reserved count, control error,
                                        // timing.
                                        qITest.AddTest(qITestRTrans);
                                        qITest.AddTest(qITestControlerr);
                                        qITest.AddTest(qITestRTransReserved);
                                    }
                                    else
                                    {
                                        qITestControlerr.UpdateTestResult(TestResult.Info);
                                        qITestControlerr.UpdateTestDesc("Tester failed to send Control error Packet .", -1);
                                        qITest.AddTest(qITestControlerr);
                                    }
                                }
                                else
                                {
                                    qITestControlerr.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Random Reserved Packets packets.", -1);
                                    qITestControlerr.UpdateTestResult(TestResult.Info);
                                    qITest.AddTest(qITestControlerr);
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception skips the remaining AddTest calls, so those
                                // sub-results never reach qITest; the return value stays false.
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleStream, (testCase.TestId + " --> ValidateTest()" + ex?.ToString()));
                            }
                            return bRet;
                        }

                        public StatusMessage AddStatusMsgs()
                        {
                            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
                            // Element one tracks Control_Error under Message_ID_1; element two
                            // uses the following id.
                            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Control_Error, false, (int)(StatusMessageId.Message_ID_1), MsgDecodedEnum.TestComments);
                            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
                            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
                            statusMessageElements.Add(statusMessageElement);

                            // The chosen reserved type is used here, so the operator prompts name
                            // the packet actually being looped.
                            StatusMessageElement statusMessageElement1 = new StatusMessageElement(randomReservedPacket.First(), false, (int)(StatusMessageId.Message_ID_1 + 1), MsgDecodedEnum.TestComments);
                            statusMessageElement1.strReceivedExpData = string.Format("Tester sent {0} data packet.", randomReservedPacket.First());
                            statusMessageElement1.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", randomReservedPacket.First());
                            statusMessageElements.Add(statusMessageElement1);

                            return new StatusMessage(statusMessageElements, 2);
                        }
                    }
                }
            }
        }
    }
}
