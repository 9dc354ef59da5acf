/*
 * Runs one power-transfer compliance case in which the tester loops a single packet built around
 * 0xE2, then grades the captured traffic. ExecuteTestcase runs a small-coil session between
 * Start_Service and Stop_Service. It waits for the messages that AddStatusMsgs lists and appends
 * one QIvalidationhelper to the shared qIvalidationhelpers list. ValidateTest depends on that call
 * having run: it gives the list's first entry to ValidateSubTest. ValidateSubTest locates the
 * power-transfer phase and records sub-results for the control error packet, the count and message
 * ID of the opt226 packets, and their timing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_OPT_014 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool testStatus = false;

            // Stop_Service at the end is reached whether or not the case is selected, so start and
            // stop stay paired unless an exception escapes in between.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // An unselected case sends and captures nothing and adds no helper, so ValidateTest
            // reports FatalError unless the list already held entries.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> QiPackets = new List<QiPacket>();

                // 0xE2 has to match the message ID that ValidateSubTest checks and opt226 in the
                // phase lookups and status messages; change them together.
                var pt = new QiPacket(5.0, 0x00, 0xE2, 0x00, false, false);
                pt.payload = new List<byte>();
                pt.payload.AddRange(ObjComm.objhelper.UpdatePayload(0xE2));
                pt.PreambleCount = 0;
                pt.enableRandomPayload = true;
                QiPackets.Add(pt);

                // The clear comes before LoopPacketwithTimer, so what it resets is done ahead of
                // loading this case's packet list rather than after it.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.DELFAULT_PACKET, QiPackets);

                ObjComm.StartTestCase_V_1_3(6, CoilType.Small, SectionID.POW, false, false, null, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.TestRun, CoilType.Small, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.TestStop, CoilType.Small, true, true, false);
                // Blocks on the two expectations from AddStatusMsgs, a control error packet
                // followed by an opt226 packet, before Getupdatedmsgs is read below.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Secondary_Coil_Test, CoilType.Small));


            }
            //Stop srvice
            ObjComm.Stop_Service(testCase.TestId);
            return testStatus;
        }
        /// <summary>
        /// Only the first helper is graded. An empty list means capture never completed, so the
        /// case gets FatalError and a re-run hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool testresult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                testresult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FatalError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return testresult;
        }
        /// <summary>
        /// Sub-results 1 to 3 are built first. A missing phase or a missing control error packet
        /// leads to only sub-result 2 being added, as FatalError. When both exist, all three are
        /// added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Testpass = false;
            QiDataResultsModel.QITestResult qITestresult = new QiDataResultsModel.QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/20 Packet", 1);
            QiDataResultsModel.QITestResult qITestresult2 = new QiDataResultsModel.QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error Packet", 2);
            QiDataResultsModel.QITestResult qITestresult3 = new QiDataResultsModel.QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of Proprietary packet ", 3);

            try
            {

                QIPhaseControl _Exp_PT_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0,  MsgType.opt226);
                if (_Exp_PT_Phase != null)
                {
                    QIMsg QIMSg_PT_Control_Error = ObjComm.objhelper.GetExpectedPacketfromPhase(_Exp_PT_Phase, MsgType.CTL_ERROR, 1);
                    if (QIMSg_PT_Control_Error != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestresult2, QIMSg_PT_Control_Error.GlobalPktIndex, QIMSg_PT_Control_Error.dStartTime, QIMSg_PT_Control_Error.dStartTime);
                        qITestresult2.UpdateTestResult(TestResult.PASS);
                        //PT - Proprietary Packet checks
                        List<QIMsg> lstOpt226 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(_Exp_PT_Phase.qIMsgs, MsgType.opt226);
                        // Five or more opt226 packets make sub-result 1 pass; two would give FAIL.
                        // The count is written to the description either way.
                        if (lstOpt226.Count >= 5)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestresult, lstOpt226.First().GlobalPktIndex, lstOpt226.First().dStartTime, lstOpt226.First().dStartTime); 
                            qITestresult.UpdateTestResult(TestResult.PASS);
                        }
                        else
                            qITestresult.UpdateTestResult(TestResult.FAIL);
                        qITestresult.UpdateTestDesc("Tester sent " + lstOpt226.Count + " PROP packets");

                        QIMsg QIMSg_PT_PROP_Second_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(_Exp_PT_Phase, MsgType.opt226, 1);
                        if (QIMSg_PT_PROP_Second_msg != null)
                        {
                            // Both bounds are exclusive and relative to the control error start.
                            // If it starts at 200, a packet at 204 passes, while 202 or 208 gives
                            // FatalError rather than FAIL.
                            if (QIMSg_PT_PROP_Second_msg.dStartTime < (QIMSg_PT_Control_Error.dStartTime + 8) && QIMSg_PT_PROP_Second_msg.dStartTime > (QIMSg_PT_Control_Error.dStartTime + 2))
                                qITestresult3.UpdateTestResult(TestResult.PASS);
                            else
                                qITestresult3.UpdateTestResult(TestResult.FatalError);

                            qITestresult3.UpdateTestDesc("Tester sent Proprietary/20 packet at " + QIMSg_PT_PROP_Second_msg.dStartTime.FormatTime() + " Limits[ " + (QIMSg_PT_Control_Error.dStartTime + 2).FormatTime() + "~" + (QIMSg_PT_Control_Error.dStartTime + 8).FormatTime() + " ]");


                            // checking the timing of 5 consecutive packets
                            List<QIMsg> lstControlError = _Exp_PT_Phase.qIMsgs.FindAll(x => x.msgType == MsgType.opt226);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestresult3, lstControlError, 5000, 3000);


                            // Checking the packet sent

                            QIMsgElement QIMg_Element = ObjComm.objhelper.GetQIdecodedElement(QIMSg_PT_PROP_Second_msg.iMsgElements, MsgDecodedEnum.MessgeID);
                            // Checks the decoded message ID of the packet used for the window.
                            // Sub-result 1's result and description are written again, following
                            // the count check.
                            if (QIMg_Element.ParamValue == 0xE2)
                            {
                                qITestresult.UpdateTestResult(TestResult.PASS);
                                qITestresult.UpdateTestDesc("Tester sent " + QIMSg_PT_PROP_Second_msg.msgType.ToString() + " at " + QIMSg_PT_PROP_Second_msg.dStartTime.FormatTime());
                            }
                            else
                            {
                                qITestresult.UpdateTestResult(TestResult.FatalError);
                                qITestresult.UpdateTestDesc("Tester unable to send Prop 0xE2 data packet");
                            }
                        }
                        else
                        {
                            qITestresult3.UpdateTestResult(TestResult.FatalError);
                            qITestresult3.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }

                        qITest.AddTest(qITestresult, true);
                        qITest.AddTest(qITestresult2, true);
                        qITest.AddTest(qITestresult3, true);
                    }
                    else
                    {
                        qITestresult2.UpdateTestResult(TestResult.FatalError);
                        qITestresult2.UpdateTestDesc("Tester failed to send Control error Packet .");
                        qITest.AddTest(qITestresult2, true);
                    }
                }
                else
                {
                    qITestresult2.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0xE2 packets."); 
                    qITestresult2.UpdateTestResult(TestResult.FatalError);
                    qITest.AddTest(qITestresult2, true);

                }



            }
            catch (Exception ex)
            {
                // Any exception is logged with the test ID and not rethrown, so sub-results added
                // to qITest before it survive and later ones are skipped.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMessage, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return Testpass;
        }
        /// <summary>
        /// Builds the criteria for waitforvalidMsgs: a control error element numbered 1 and an
        /// opt226 element numbered 2. Each holds text for the received and not-yet-received cases,
        /// and they are wrapped in a StatusMessage built with 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgElements = new List<StatusMessageElement>();
            var messagelement = new StatusMessageElement(MsgType.CTL_ERROR, false, 1);
            messagelement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            messagelement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMsgElements.Add(messagelement);

            messagelement = new StatusMessageElement(MsgType.opt226, false, 2);
            messagelement.strReceivedExpData = "Tester sent Proprietary/20 data packet.";
            messagelement.strNotreceivedExpData = "Tester yet to send Proprietary/20 data packet, please adjust the coil!";
            lstStatusMsgElements.Add(messagelement);
            return new StatusMessage(lstStatusMsgElements, 2);
        }
    }
}
