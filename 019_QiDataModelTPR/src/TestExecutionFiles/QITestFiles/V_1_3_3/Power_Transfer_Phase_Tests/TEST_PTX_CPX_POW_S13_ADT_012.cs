/*
 * Drives one Qi power transfer phase test in which the tester repeatedly sends a data packet built
 * with 0x67 and tracked as MSG_ADT_6eo, then checks the captured messages. ExecuteTestcase starts
 * the service, sets the packet to loop, takes the operator through removing and placing the PTU,
 * waits for the listed messages and adds the capture to qIvalidationhelpers. ValidateTest passes
 * the first stored helper to ValidateSubTest, which records results for entering the phase, the
 * packet timing, each response and the response spacing. AddStatusMsgs builds the list of messages
 * the wait step tracks.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// The base class provides testCase, ObjComm and qIvalidationhelpers. Validation depends on
    /// ExecuteTestcase having added a helper first.
    /// </summary>
    class TEST_PTX_CPX_POW_S13_ADT_012 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bTestPass = false;

            // Stop_Service at the end closes this service even when the case is not selected and
            // nothing is captured.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lPacket_S = new List<QiPacket>();

                // The value 0x67 is used both in the constructor and in the UpdatePayload call
                // that fills the payload.
                QiPacket ADT_Packet = new AppFrameWork.QiPacket(3, Convert.ToByte(0), Convert.ToByte(0x67), Convert.ToByte(0), false, false);

                ADT_Packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x67));
                ADT_Packet.PreambleCount = 0;
                ADT_Packet.enableRandomPayload = true;
                lPacket_S.Add(ADT_Packet);

                // This one coil type flows into the test start, the PTU placement and the
                // validation helper.
                CoilType coilType = CoilType.STD_PTU;

                // Clears the earlier test case before the packet loop and the section start are
                // set up.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Only the ADT packet is in the list handed to the timed loop.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.ModeFieldvalue_0, lPacket_S);

                // Starts the power transfer phase section with the chosen coil, after the loop has
                // been configured.
                ObjComm.StartTestCase_V_1_3((int)NPT_Testing.PowerTransfer_Phase, coilType, SectionID.section_1_0, true, false);

                ObjComm.Pol_UserInteractions(TestAction.RemovePTU, CoilType.Null, true, true); //Remove the PTU and wait for timeout
                ObjComm.Pol_UserInteractions(TestAction.PlacePTU, coilType, true, true); //To trigger storing of messages

                // Uses the two-minute timing parameter and the elements from AddStatusMsgs;
                // Getupdatedmsgs on the next line reads what was gathered.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only index 0 is read by ValidateTest, so this is the helper that gets validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Power_Control, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bTestPass;
        }

        public override bool ValidateTest()
        {
            bool blValStatus = false;

            // The list is empty when the case was not selected, because the helper is added only
            // inside the m_IsSelected branch. In that case the result is Aborted with a setup
            // hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Results from each step go into testCase.TestResultObject through the qITest
                // argument.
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
                QITestResult Step2 = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify ADT/6o Packet", 2);
                // Step3 is built per checked packet inside the loop, so each of the five packets
                // produces its own entry.
                QITestResult Step3 = null;

                QITestResult Step4 = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + testCase.TestDetailsfromSpecVersion._testName + " : Verify ADT/6o Response packets timing ", 4);

                // If no power transfer phase with MSG_ADT_6eo is found, the only result recorded
                // is an Aborted Step1.
                QIPhaseControl qiPC = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                    Phase_Type.Power_transfer_Phase, 0, 0, MsgType.MSG_ADT_6eo);

                if (qiPC != null)
                {
                    // The phase is replaced by the one GetMaxPhaseMsgs picks for the same type,
                    // and all later qiPC.qIMsgs lookups use it.
                    qiPC = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.MSG_ADT_6eo);
                    Step1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Step1);

                    // RP/0 sets the reference start time for the ADT window and supplies the
                    // iMsgInd for the ADT search.
                    QIMsg qiRP_0_Msg = ObjComm.objhelper.GetExpectedQIMessage(qiPC.qIMsgs, MsgType.MSG_ReceivedPowerPkt, MsgDecodedEnum.Test_Packet, 0);
                    if (qiRP_0_Msg != null)
                    {
                        // This lookup runs over the whole capture rather than the phase messages.
                        QIMsg qiADT = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.MSG_ADT_6eo, MsgCategory.External_Permenant, 0, qiRP_0_Msg.iMsgInd);

                        if (qiADT != null)
                        {
                            // The window excludes both ends. With RP/0 at 200, an ADT start at 202
                            // passes, while 201 or 205 gives Aborted, not FAIL.
                            if (qiADT.dStartTime < qiRP_0_Msg.dStartTime + 5 && qiADT.dStartTime > (qiRP_0_Msg.dStartTime + 1))
                                Step2.UpdateTestResult(TestResult.PASS);
                            else
                                Step2.UpdateTestResult(TestResult.Aborted);

                            // The description carries the actual time and the limits on both
                            // outcomes.
                            Step2.UpdateTestDesc("ADT/6o packet is sent at " + StaticHelpers.FormatTime(qiADT.dStartTime, Units.Unit_mSec) + " Limits[ " + StaticHelpers.FormatTime(qiRP_0_Msg.dStartTime + 1, Units.Unit_mSec) + "~"
                                + StaticHelpers.FormatTime(qiRP_0_Msg.dStartTime + 5, Units.Unit_mSec) + " ]");

                            ModuleHelperTPR.Map_TestResult_Index_Timing(Step2, qiADT.GlobalPktIndex, qiADT.dStartTime, qiADT.dStopTime);

                            qITest.AddTest(Step2);
                        }
                        else
                        {
                            Step2.UpdateTestResult(TestResult.Aborted);
                            Step2.UpdateTestDesc("Tester failed to send ADT/6o data packet.");
                            qITest.AddTest(Step2);
                        }

                        // Gathers all MSG_ADT_6eo packets in the phase; the loop grades only the
                        // first five.
                        List<QIMsg> lADT_6o = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qiPC.qIMsgs, MsgType.MSG_ADT_6eo);
                        if (lADT_6o.Count >= 5)
                        {
                            // When the list holds exactly five packets, skipping the gap check at
                            // i == 4 keeps lADT_6o[i + 1] in range. The four checked gaps are
                            // recorded on Step2.
                            for (int i = 0; i < 5; i++)
                            {
                                if (i != 4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(Step2, lADT_6o[i], lADT_6o[i + 1], 3, false, 2, false);

                                Step3 = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + testCase.TestDetailsfromSpecVersion._testName + " : Verify Response of ADT/6o Packet", 3);

                                // The response is looked up among the phase messages only.
                                QIMsg qiADT_6o_response = ObjComm.objhelper.GetQImessageResponse(qiPC.qIMsgs,
                                lADT_6o[i], MsgDecodedEnum.Invalid);

                                if (qiADT_6o_response != null)
                                {
                                    // A response typed 0xAB07 or 0xAB41 gives PASS, any other type
                                    // gives FAIL, and no response at all gives Aborted in the else
                                    // branch.
                                    if (qiADT_6o_response != null && qiADT_6o_response.msgType == Convert.ToUInt16(0xAB07) || qiADT_6o_response?.msgType == 0xAB41)
                                        Step3.UpdateTestResult(TestResult.PASS);
                                    else
                                        Step3.UpdateTestResult(TestResult.FAIL);

                                    Step3.UpdateTestDesc("Response generated for ADT/6o data packet is " + qiADT_6o_response.msgType + " at "
                                        + StaticHelpers.FormatTime(qiADT_6o_response.dStartTime, Units.Unit_mSec));

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Step3, qiADT_6o_response.GlobalPktIndex, qiADT_6o_response.dStartTime, qiADT_6o_response.dStopTime);
                                }
                                else
                                {
                                    Step3.UpdateTestResult(TestResult.Aborted);
                                    Step3.UpdateTestDesc("No response is generated for ADT/6o data packet at " + StaticHelpers.FormatTime(lADT_6o[i].dStartTime, Units.Unit_mSec));
                                
                                }

                                qITest.AddTest(Step3);
                            }
                            // Response gathering covers every ADT packet and searches the full
                            // capture. Packets with no response are dropped, so there can be fewer
                            // responses than packets.
                            List<QIMsg> lResponses = new List<QIMsg>();
                            foreach (var item in lADT_6o)
                            {
                                var itemRes = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs,
                                item, MsgDecodedEnum.Invalid);
                                if (itemRes != null)
                                    lResponses.Add(itemRes);
                            }
                            if (lResponses.Count >= 5)
                            {
                                // The rounded time from the first to the fifth response is
                                // compared with 60000. For instance, 500 and 61500 give 61000, so
                                // Step4 is added as Aborted.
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
                                // Having fewer than five responses is reported the same way as a
                                // span that is too long.
                                Step4.UpdateTestDesc("5 responses not received within 60 sec");
                                Step4.UpdateTestResult(TestResult.Aborted);

                                qITest.AddTest(Step4);
                            }
                        }
                        else
                        {
                            // Fewer than five ADT packets produces a single Aborted Step3 instead
                            // of per-packet results, and no Step4.
                            Step3 = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + testCase.TestDetailsfromSpecVersion._testName + " : Verify Response of ADT/6o Packet", 3);
                            Step3.UpdateTestResult(TestResult.Aborted);
                            Step3.UpdateTestDesc("Tester unable to send atleast 5 ADT/6o packets");
                            qITest.AddTest(Step3);                         
                        }
                    }
                    else
                    {
                        // Without RP/0 there is no reference time, so only Step2 is recorded,
                        // noting the missing packet.
                        Step2.UpdateTestResult(TestResult.Aborted);
                        Step2.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(Step2);
                    }

                }
                else
                {
                    Step1.UpdateTestResult(TestResult.Aborted);
                    Step1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/6o packets.");
                    qITest.AddTest(Step1);
                }
            }
            catch(Exception ex)
            {
                // Exceptions are logged and swallowed, so steps added before the failure stay in
                // qITest and blValStatus is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return blValStatus;
        }

        /// <summary>
        /// Returns two numbered elements for waitforvalidMsgs: the Power message first, then
        /// MSG_ADT_6eo. Each element holds the text for the received case and the text for the
        /// not-yet-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ls = new List<StatusMessageElement>();


            StatusMessageElement sm = new StatusMessageElement(MsgType.Power, false, 1);
            sm.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            ls.Add(sm);

            sm = new StatusMessageElement(MsgType.MSG_ADT_6eo, false, 2);
            sm.strReceivedExpData = "Tester sent ADT/6o data packet.";
            sm.strNotreceivedExpData = "Tester yet to send ADT/6o data packet, please adjust the coil!";
            ls.Add(sm);


            return new StatusMessage(ls, 2);
        }
    }
}
