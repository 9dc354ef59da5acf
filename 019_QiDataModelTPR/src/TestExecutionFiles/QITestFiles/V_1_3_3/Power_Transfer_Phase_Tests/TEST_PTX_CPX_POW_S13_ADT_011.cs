/*
 * Runs one Qi power transfer phase test in which the tester loops a data packet built with 0x67
 * and tracked as MSG_ADT_6eo, then grades the captured traffic. ExecuteTestcase starts the
 * service, sets up the looping packet, has the operator remove and replace the PTU, waits for the
 * listed messages and stores the capture as a QIvalidationhelper in qIvalidationhelpers.
 * ValidateTest hands the first stored helper to ValidateSubTest, which adds numbered step results
 * for phase entry, packet timing, responses and response spacing. AddStatusMsgs supplies the
 * message list that the wait step uses.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// ExecuteTestcase has to run before ValidateTest, because the validation methods only have
    /// data once a helper has been added to qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_POW_S13_ADT_011 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bTestPass = false;

            // This is paired with Stop_Service at the end of the method, which runs whether or not
            // the case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lPacket_S = new List<QiPacket>();

                // The value 0x66 is given both to the packet constructor and to UpdatePayload,
                // which supplies the payload bytes added below.
                QiPacket ADT_Packet = new AppFrameWork.QiPacket(3, Convert.ToByte(0), Convert.ToByte(0x66), Convert.ToByte(0), false, false);

                ADT_Packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x66));
                ADT_Packet.PreambleCount = 0;
                ADT_Packet.enableRandomPayload = true;
                lPacket_S.Add(ADT_Packet);

                // This one coil type is used for starting the test, for placing the PTU and for
                // tagging the validation helper.
                CoilType coilType = CoilType.STD_PTU;

                // Clears the previous test case before the packet loop and the test start are set
                // up.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The list holds only the ADT packet, so that is the only packet registered for
                // timed looping.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.ModeFieldvalue_0, lPacket_S);

                ObjComm.StartTestCase_V_1_3((int)NPT_Testing.PowerTransfer_Phase, coilType, SectionID.section_1_0, true, false);

                ObjComm.Pol_UserInteractions(TestAction.RemovePTU, CoilType.Null, true, true); //Remove the PTU and wait for timeout
                ObjComm.Pol_UserInteractions(TestAction.PlacePTU, coilType, true, true); //To trigger storing of messages

                // Waits with the two-minute timing parameter and watches the two elements built by
                // AddStatusMsgs; the next line then reads the messages that were gathered.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // ValidateTest reads only index 0, so this helper is the one that gets validated;
                // it is tagged Power_Control with the coil used above.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Power_Control, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bTestPass;
        }

        public override bool ValidateTest()
        {
            bool blValStatus = false;

            // ExecuteTestcase adds a helper only inside its m_IsSelected branch, so an unselected
            // case arrives here with an empty list and is marked Aborted.
            if (qIvalidationhelpers.Count > 0)
            {
                // Step results are written into testCase.TestResultObject through the qITest
                // parameter.
                blValStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return blValStatus;

        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blValStatus = false;

            try
            {
                QITestResult Step1 = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + testCase.TestDetailsfromSpecVersion._testName + "  : Verify Power Transfer Phase", 1);
                QITestResult Step2 = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify ADT/6e Packet", 2);
                // Step3 is created later, once for each ADT packet that is checked, so each of the
                // first five packets gets its own result entry.
                QITestResult Step3 = null;

                QITestResult Step4 = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + testCase.TestDetailsfromSpecVersion._testName + " : Verify ADT/6e Response packets timing ", 4);

                // A null result means no power transfer phase carrying MSG_ADT_6el was found, and
                // only an Aborted Step1 is recorded.
                QIPhaseControl qiPC = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                    Phase_Type.Power_transfer_Phase, 0, 0, MsgType.MSG_ADT_6el);

                if (qiPC != null)
                {
                    // The phase found above is replaced by the one GetMaxPhaseMsgs returns for the
                    // same phase and message type, and every later qiPC.qIMsgs lookup reads this
                    // result.
                    qiPC = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.MSG_ADT_6el);
                    Step1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Step1);

                    // The RP/0 test packet gives the reference time for the ADT window, and its
                    // iMsgInd is passed to the ADT lookup.
                    QIMsg qiRP_0_Msg = ObjComm.objhelper.GetExpectedQIMessage(qiPC.qIMsgs, MsgType.MSG_ReceivedPowerPkt, MsgDecodedEnum.Test_Packet, 0);
                    if (qiRP_0_Msg != null)
                    {
                        // Searches the whole capture in qIvalidationhelper.qIMsgs instead of the
                        // phase list, using the RP/0 iMsgInd.
                        QIMsg qiADT = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.MSG_ADT_6el, MsgCategory.External_Permenant, 0, qiRP_0_Msg.iMsgInd);

                        if (qiADT != null)
                        {
                            // Both bounds are exclusive. If RP/0 starts at 100, an ADT start of
                            // 103 passes, while a start of 101 or 105 sets Step2 to Aborted rather
                            // than FAIL.
                            if (qiADT.dStartTime < qiRP_0_Msg.dStartTime + 5 && qiADT.dStartTime > (qiRP_0_Msg.dStartTime + 1))
                                Step2.UpdateTestResult(TestResult.PASS);
                            else
                                Step2.UpdateTestResult(TestResult.Aborted);

                            // The actual start time and both window bounds are written to the
                            // description whether or not the check passed.
                            Step2.UpdateTestDesc("ADT/6e packet is sent at " + StaticHelpers.FormatTime(qiADT.dStartTime, Units.Unit_mSec) + " Limits[ " + StaticHelpers.FormatTime(qiRP_0_Msg.dStartTime + 1, Units.Unit_mSec) + "~"
                                + StaticHelpers.FormatTime(qiRP_0_Msg.dStartTime + 5, Units.Unit_mSec) + " ]");

                            ModuleHelperTPR.Map_TestResult_Index_Timing(Step2, qiADT.GlobalPktIndex, qiADT.dStartTime, qiADT.dStopTime);

                            qITest.AddTest(Step2);
                        }
                        else
                        {
                            Step2.UpdateTestResult(TestResult.Aborted);
                            Step2.UpdateTestDesc("Tester failed to send ADT/6e data packet.");
                            qITest.AddTest(Step2);
                        }

                        // Collects every MSG_ADT_6el packet in the phase. Only the first five are
                        // graded in the loop, so any further packets take part only in the
                        // response gathering below.
                        List<QIMsg> lADT_6e = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qiPC.qIMsgs, MsgType.MSG_ADT_6el);
                        if (lADT_6e.Count >= 5)
                        {
                            // With exactly five packets, i runs from 0 to 4, and the i != 4 guard
                            // keeps lADT_6e[i + 1] inside the list. The four gaps 0-1, 1-2, 2-3
                            // and 3-4 are checked and recorded against Step2.
                            for (int i = 0; i < 5; i++)
                            {
                                if (i != 4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(Step2, lADT_6e[i], lADT_6e[i + 1], 3, false, 2, false);

                                Step3 = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + testCase.TestDetailsfromSpecVersion._testName + " : Verify Response of ADT/6e Packet", 3);

                                // The response is looked up only among the phase messages.
                                QIMsg qiADT_6e_response = ObjComm.objhelper.GetQImessageResponse(qiPC.qIMsgs,
                                lADT_6e[i], MsgDecodedEnum.Invalid);

                                if (qiADT_6e_response != null)
                                {
                                    // A response of type 0xAB07 or 0xAB41 passes, and any other
                                    // type is a FAIL; a missing response is handled as Aborted in
                                    // the else branch.
                                    if (qiADT_6e_response != null && qiADT_6e_response.msgType == Convert.ToUInt16(0xAB07) || qiADT_6e_response?.msgType == 0xAB41)
                                        Step3.UpdateTestResult(TestResult.PASS);
                                    else
                                        Step3.UpdateTestResult(TestResult.FAIL);

                                    Step3.UpdateTestDesc("Response generated for ADT/6e data packet is " + qiADT_6e_response.msgType + " at "
                                        + StaticHelpers.FormatTime(qiADT_6e_response.dStartTime, Units.Unit_mSec));

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Step3, qiADT_6e_response.GlobalPktIndex, qiADT_6e_response.dStartTime, qiADT_6e_response.dStopTime);
                                }
                                else
                                {
                                    Step3.UpdateTestResult(TestResult.Aborted);
                                    Step3.UpdateTestDesc("No response is generated for ADT/6e data packet at " + StaticHelpers.FormatTime(lADT_6e[i].dStartTime, Units.Unit_mSec));
                                }

                                qITest.AddTest(Step3);
                            }

                            // Gathers responses for every ADT packet from the full capture.
                            // Packets without a response are skipped, so lResponses can be shorter
                            // than lADT_6e.
                            List<QIMsg> lResponses = new List<QIMsg>();
                            foreach (var item in lADT_6e)
                            {
                                var itemRes = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs,
                                item, MsgDecodedEnum.Invalid);
                                if (itemRes != null)
                                    lResponses.Add(itemRes);
                            }
                            if (lResponses.Count >= 5)
                            {
                                // Measures the rounded span from the first to the fifth response.
                                // For example, responses at 1000 and 62000 give 61000, which is
                                // not below 60000, so Step4 is added as Aborted.
                                if (Math.Round(lResponses[4].dStartTime - lResponses[0].dStartTime) < 60000)
                                {
                                   
                                }
                                else
                                {
                                    Step4.UpdateTestDesc("5 responses not received within 60 sec");
                                    Step4.UpdateTestResult(TestResult.Aborted);

                                    qITest.AddTest(Step4);
                                }
                            }
                            else
                            {
                                // Fewer than five responses gives the same Aborted Step4 as a span
                                // that is too long.
                                Step4.UpdateTestDesc("5 responses not received within 60 sec");
                                Step4.UpdateTestResult(TestResult.Aborted);

                                qITest.AddTest(Step4);
                            }
                        }
                        else
                        {
                            // With fewer than five ADT packets, one Aborted Step3 is recorded in
                            // place of the per-packet checks, and no Step4 is added.
                            Step3 = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + testCase.TestDetailsfromSpecVersion._testName + " : Verify Response of ADT/6e Packet", 3);
                            Step3.UpdateTestResult(TestResult.Aborted);
                            Step3.UpdateTestDesc("Tester unable to send atleast 5 ADT/6e packets");
                            qITest.AddTest(Step3);
                        }
                    }
                    else
                    {
                        // Without RP/0 there is no reference time, so the packet and response
                        // checks are skipped and Step2 records the missing packet.
                        Step2.UpdateTestResult(TestResult.Aborted);
                        Step2.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(Step2);
                    }

                }
                else
                {
                    Step1.UpdateTestResult(TestResult.Aborted);
                    Step1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/6e packets.");
                    qITest.AddTest(Step1);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so steps already added to qITest remain
                // and the method still returns.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return blValStatus;
        }


        /// <summary>
        /// Builds the two elements that waitforvalidMsgs watches, numbered 1 and 2: the Power
        /// message first, then MSG_ADT_6el. Each element carries a text for the received case and a
        /// text for the not-yet-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ls = new List<StatusMessageElement>();


            StatusMessageElement sm = new StatusMessageElement(MsgType.Power, false, 1);
            sm.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            ls.Add(sm);

            sm = new StatusMessageElement(MsgType.MSG_ADT_6el, false, 2);
            sm.strReceivedExpData = "Tester sent ADT/6e data packet.";
            sm.strNotreceivedExpData = "Tester yet to send ADT/6e data packet, please adjust the coil!";
            ls.Add(sm);


            return new StatusMessage(ls, 2);
        }
    }
}
