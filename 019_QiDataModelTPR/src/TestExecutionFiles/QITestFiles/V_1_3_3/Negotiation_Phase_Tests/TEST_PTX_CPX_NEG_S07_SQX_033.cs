/*
 * Tests a Proprietary 0x48 packet sent by the tester during negotiation, checking that it comes
 * directly after a PC_0x51 (CFG/ep) packet and classifying the receiver's reply. ExecuteTestcase
 * wraps the run in Start_Service and Stop_Service, configures it with the packet bytes, prompts
 * the user about the coil, waits for the packet and keeps the capture in qIvalidationhelpers.
 * ValidateTest needs that capture and so must come after ExecuteTestcase, and it hands the first
 * entry to ValidateSubTest, which adds two subtests to the result. AddStatusMsgs lists the packet
 * awaited during the wait.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_033: TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool blReturn=false;

            // The service starts with the all-messages event mask before the selection check, so
            // it also runs for unselected tests, and Stop_Service below stops it on any path that
            // does not throw.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)eSinkSourceEventMask.QHS_EV_ALLMSGS_CMP);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The list begins with byte 0x48, followed by UpdatePayload's bytes for PROP_0x48,
                // and it goes to StartTestCase_V_1_3 for this run.
                List<byte>lstBytes = new List<byte>(new byte[] { 0x48 });
                lstBytes.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.PROP_0x48));
                ObjComm.StartTestCase_V_1_3(9, CoilType.EPP,
                    AppFrameWork.SectionID.a1_2r, false, true, lstBytes, false, -1, true, 0, false, false, -1,QISpecVersion.v1_3_3);
                // The user is prompted to place CableType_B and then to adjust for EPP, in that
                // order, before waiting.
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.CableType_B, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Adjust, CoilType.EPP, true, true);
                // Waits for the one PROP_0x48 element from AddStatusMsgs using the one-minute
                // delay parameter, and the capture is then read by Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount,
                    AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.NONE, CoilType.EPP));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null,false);

            return blReturn;
        }

        public override bool ValidateTest()
        {
            bool blReturn = false;
            // An empty capture list, for example when the test was not selected, marks the test
            // Aborted with a rerun hint, and nothing is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                // Validates just the first capture, adding its subtests to the same result object,
                // whose TestResult is then passed back into UpdateTestResult.
                blReturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult( TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run",-1);
            }

            return blReturn;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blReturn = false;
            try
            {
                // Subtest Initialisation
                QITestResult subtest_1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID +
                    " : Verify Proprietary/4 packet", (int)TestResultValuesEnum.subTest_1);
                QITestResult subtest_2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + 
                    " : Verify the Response of Proprietary/4 packet",(int)TestResultValuesEnum.subTest_2);

                QIMsg findMessage = null;

                // send Proprietary/4
                List<QIMsg> prop4s = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.PROP_0x48);
                foreach (QIMsg prop4 in prop4s) // Identify the PROP/4 received next immediate to CFG/ep
                {
                    // Each PROP_0x48 is tried in capture order: GetPrevQImessage searches back
                    // from its index with the PC_0x51 and ComplianceResponseLoad filters, and only
                    // a PC_0x51 result selects it, while null skips it. For example, with
                    // candidates at indices 9 and 33 where only 33's lookup gives PC_0x51, the one
                    // at 33 is chosen and the loop breaks.
                    QIMsg prevMsg= ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PC_0x51, MsgCategory.ComplianceResponseLoad, 0, prop4.iMsgInd);
                    if (prevMsg?.msgType == MsgType.PC_0x51)
                    {
                        findMessage = prop4;
                        break;
                    }
                }
                if (findMessage != null)
                {
                    subtest_1.UpdateTestResult(TestResult.PASS);
                    subtest_1.UpdateTestDesc("Tester sent Proprietary/4 data packet at " +
                        StaticHelpers.FormatTime(findMessage.dStartTime, Units.MilliSec),-1);

                    // The search's lookup is repeated for the chosen packet to phrase the CFG/ep
                    // ordering note.
                    QIMsg prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PC_0x51,
                        MsgCategory.ComplianceResponseLoad, 0, findMessage.iMsgInd);
                    if (prevmsg.msgType == MsgType.PC_0x51)
                        subtest_1.UpdateTestDesc("Proprietary/4 data packet is sent next immediate to CFG/ep packet",-1);
                    else
                        subtest_1.UpdateTestDesc("Proprietary/4 data packet is not sent next immediate to CFG/ep packet",-1);

                    // Attaches the packet's global index and start and stop times to subtest_1,
                    // then adds it to the parent result.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(subtest_1, findMessage.GlobalPktIndex,
                        findMessage.dStartTime, findMessage.dStopTime);
                    qITest.AddTest(subtest_1,true);


                    if (findMessage != null)
                    {
                        QIMsg resp=ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, findMessage, MsgDecodedEnum.PROP_0x28);
                        if (resp != null)
                        {
                            // The verdict follows the reply type: DAT_0xAF passes, REG_0x10,
                            // REG_0x36 or REG_0x37 fails, and all other types abort, and the
                            // description then names the type.
                            if (resp.msgType == MsgType.DAT_0xAF)
                            {
                                subtest_2.UpdateTestResult(TestResult.PASS);
                            }
                            else if (resp.msgType == MsgType.REG_0x10 || resp.msgType == MsgType.REG_0x36 || resp.msgType == MsgType.REG_0x37)
                            {
                                subtest_2.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                            {
                                subtest_2.UpdateTestResult(TestResult.Aborted);
                            }
                            subtest_2.UpdateTestDesc("Response for Proprietary/4 packet is " + resp.msgType.ToString(),-1);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(subtest_2, resp.GlobalPktIndex,
                                resp.dStartTime, resp.dStopTime);
                        }
                        else
                        {
                            // A missing reply is Aborted, not FAIL, and subtest_2 is still added
                            // afterwards.
                            subtest_2.UpdateTestResult(TestResult.Aborted);
                            subtest_2.UpdateTestDesc("No response was generated for Proprietary/4 packet, verify the setup and rerun",-1);
                        }
                    }
                    else
                    {
                        subtest_2.UpdateTestDesc("Tester unable to send Proprietary/4 packet ,Verify the setup and rerun",-1);
                        subtest_2.UpdateTestResult(TestResult.Aborted);
                    }
                    qITest.AddTest(subtest_2,true);
                }

                else
                {
                    // When no PROP_0x48 directly follows PC_0x51, only subtest_1 is stored, as
                    // Aborted, and the response check never enters the result.
                    subtest_1.UpdateTestDesc("Tester unable to send Proprietary/4 data packet next immediate to CFG/ep packet, Verfy the setup and rerun.",-1);
                    subtest_1.UpdateTestResult(TestResult.Aborted);
                    qITest.AddTest(subtest_1,true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are caught and logged with the test id, so earlier subtests remain,
                // later ones are not added, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blReturn;
        }
        /// <summary>
        /// Builds the single PROP_0x48 element for waitforvalidMsgs, with texts telling the user
        /// whether the packet has arrived yet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement _statusMessageElement = new StatusMessageElement(MsgType.PROP_0x48,
                false, 1, MsgDecodedEnum.PROP_0x28);
            _statusMessageElement.strReceivedExpData = "Tester sent Proprietary 0x48 data packet.";
            _statusMessageElement.strNotreceivedExpData = "Tester yet to send Proprietary 0x48 data packet, please adjust the coil!";
            lstStatusMsgs.Add(_statusMessageElement);


            return new StatusMessage(lstStatusMsgs,1);

        }
        
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
