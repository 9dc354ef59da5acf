/*
 * Drives one Qi compliance test: the tester loops a packet carrying a freshly drawn manufacturer
 * code and random data, and the base station's reaction is judged from the capture.
 * ExecuteTestcase builds the packet, stores the code in mancode, starts the test with coil prompts
 * and waits on the status messages from AddStatusMsgs. It keeps the capture in
 * qIvalidationhelpers. ValidateTest passes the first stored helper to ValidateSubTest, which
 * records Control Error, Identification and T-terminate sub-results in that order. mancode is the
 * state shared between the two steps, so validation must follow execution on the same instance.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using TelbeTix;
using AppFrameWork;
using System.Linq;
using QiDataResultsModel;
using TelbeTix;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_009 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the code drawn in ExecuteTestcase so ValidateSubTest can check it against the
        /// captured Identification packet. It stays 0 if execution did not run or the case was not
        /// selected.
        /// </summary>
        public uint mancode { get; private set; } = 0;
        /// <summary>
        /// Returns false on every path, because results are written during validation. Stop_Service
        /// runs whether or not the case is selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> loop_pkt = new List<QiPacket>();
                QiPacket pkt = new QiPacket(5.0, 0x00, 0x71, 0x00, false, false)
                {
                    payload = new List<byte>() { 0x13, }
                };
                //random manufacturer code
                mancode = ModuleHelperTPR.RandomValueWithinRange(0x0001, 0xfffe);
                //MSB sent first
                pkt.payload.Add((byte)((mancode >> 8) & 0xff));
                // Together with the high byte added just above, the payload becomes the first
                // byte, then the code's high and low bytes, then four random bytes. For mancode
                // 0x1A2B the bytes after 0x13 are 0x1A and 0x2B.
                pkt.payload.Add((byte)((mancode) & 0xff));
                pkt.payload.AddRange(ObjComm.objhelper.getrandomData(4));
                pkt.PreambleCount = 0;
                loop_pkt.Add(pkt);
                // The steps run in this order: clear, hand the loop packet to the tester, start,
                // two placement prompts, then the wait. The capture read afterwards therefore
                // covers the whole run from the start call.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.WPCNormalMode, loop_pkt);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Poler);
                ObjComm.Pol_UserInteractions(TestAction.CoilPlacement, CoilType.Poler);
                ObjComm.Pol_UserInteractions(TestAction.PostPlacement, CoilType.Poler);
                // Waits under the three-minute delay with the status messages from AddStatusMsgs.
                // The resulting capture is stored as the single helper, tagged PLA and poler coil,
                // that ValidateTest reads at index 0.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PLA, CoilType.Poler));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }
        /// <summary>
        /// With no stored helper, the overall result is FAIL with a setup hint. Otherwise only the
        /// first helper is validated, and its return value is passed back.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }
        /// <summary>
        /// Results reach the caller only through the sub-results added to qITest, and the returned
        /// flag stays false. An exception, for example from Last on an empty list, is logged by the
        /// catch and stops validation, leaving only the sub-results added so far.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {
                var qiTest_CE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control error packet", 1);
                var qiTest_ID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Identification packet", 2);
                var qiTest_Tterm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);

                // Get Identification Phase
                var qi_Identificationphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, 0, 20);
                // If no ping phase is found, only a failed Control Error sub-result is recorded.
                if (qi_Identificationphase != null)
                {
                    //Verify Control error packet
                    var qiPacket_CE = ObjComm.objhelper.GetExpectedPacketfromPhase(qi_Identificationphase, MsgType.Control_Error, 1);
                    if (qiPacket_CE != null)
                    {
                        // A found Control Error packet passes outright. Its start time anchors the
                        // Identification window and the repetition scan below.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest_CE, qiPacket_CE.GlobalPktIndex, qiPacket_CE.dStartTime, qiPacket_CE.dStartTime);
                        qiTest_CE.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(qiTest_CE);

                        //Verify ID packet
                        var Identification_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, qi_Identificationphase.index, 1);
                        if (Identification_phase != null)
                        {
                            var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Identification_phase, MsgType.Identification, 1);
                            if (Illegal_pkt != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest_ID, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                                
                                // Both checks write into qiTest_ID before the timing check below
                                // sets its result. VerifyManufacturerCode receives the code drawn
                                // during execution, which is 0 if execution never ran.
                                ObjComm.objhelper.VerifyIdentificationPacket(qiTest_ID, Illegal_pkt);
                                ObjComm.objhelper.VerifyManufacturerCode(qiTest_ID, mancode, Illegal_pkt);

                                // The first Identification packet must start strictly between CE
                                // start plus 2 and plus 8 seconds. With CE at 10.0 s, 15.3 s
                                // passes, and 12.0 s or 18.0 s fails.
                                if (Illegal_pkt.dStartTime < (qiPacket_CE.dStartTime + 8) && Illegal_pkt.dStartTime > (qiPacket_CE.dStartTime + 2)) qiTest_ID.UpdateTestResult(TestResult.PASS); else qiTest_ID.UpdateTestResult(TestResult.FAIL);

                                qiTest_ID.UpdateTestDesc("Tester sent Identification packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS) + " Limits[ " + StaticHelpers.FormatTime((qiPacket_CE.dStartTime + 2), Units.SECONDS) + "~" + StaticHelpers.FormatTime((qiPacket_CE.dStartTime + 8), Units.SECONDS) + " ]");

                                List<QIMsg> ID_pkt = new List<QIMsg>();

                                // Reads qIvalidationhelpers[0] directly, the same helper
                                // ValidateTest passes in. Messages up to the CE start are skipped.
                                // After that, Identification packets are collected until the first
                                // Terminate, which ends the scan. Example: CE at 10 s, ID at 13
                                // and 14 s, Terminate at 15 s and ID at 16 s gives two.
                                foreach (var item in qIvalidationhelpers[0].qIMsgs)
                                {
                                    //Select ID packets sent after tester sent CE packet
                                    if (item.dStartTime > qiPacket_CE.dStartTime)
                                    {
                                        //Get ID packets until terminate packet
                                        if (item.msgType != MsgType.Terminate)
                                        {
                                            if (item.msgType == Illegal_pkt.msgType)
                                                ID_pkt.Add(item);
                                        }
                                        else
                                            break;

                                    }
                                }
                                // Termination timing uses the last ID repetition. With an empty
                                // list the ID packet found in the phase stays the reference.
                                if (ID_pkt.Count > 0)
                                    Illegal_pkt = ID_pkt.Last();
                                else
                                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Identification_phase, MsgType.Identification, 1);

                                // The count covers only packets between the CE start and the first
                                // Terminate. The same list, not just the reference packet, goes to
                                // the repetition timing check.
                                qiTest_ID.UpdateTestDesc("Tester sent " + ID_pkt.Count + " consecutive ID packets.");
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(qiTest_ID, ID_pkt, 5000, 3000);
                                qITest.AddTest(qiTest_ID);

                                //Get Terminate packet send by BSUT 
                                var aftr_ID = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Terminate && x.dStartTime > Illegal_pkt.dStartTime);
                                var assertionmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVtgDrop && x.dStartTime > Illegal_pkt.dStartTime);
                                if (aftr_ID != null)
                                {
                                    if (assertionmsg != null)
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTest_Tterm, assertionmsg, Illegal_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                        ObjComm.objhelper.GetT_terminate(qiTest_Tterm, aftr_ID, Illegal_pkt, testCase.m_MeasurementObj);
                                    // Verify time delay between last consecuitve packet and Transition packet
                                    var CepreviousPkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Transition, 0, aftr_ID.iMsgInd);
                                    double? timediff = (aftr_ID.dStartTime - (CepreviousPkt?.dStartTime));
                                    double timedifference = 60d;
                                    if ((timediff > timedifference && timediff != null))
                                    {
                                        qiTest_Tterm.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        qiTest_Tterm.UpdateTestResult(TestResult.FAIL);
                                        if (CepreviousPkt != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest_Tterm, aftr_ID.GlobalPktIndex, aftr_ID.dStartTime, CepreviousPkt.dStartTime);
                                    }
                                    qITest.AddTest(qiTest_Tterm);
                                }
                                else //Add text if terminate pkt is not received
                                {
                                    // The sub-result fails here even if a coil voltage drop was
                                    // captured, because that message is used only in the branch
                                    // above.
                                    qiTest_Tterm.UpdateTestDesc("BSUT didn't removed power signal");
                                    qiTest_Tterm.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(qiTest_Tterm);
                                }
                            }
                            else
                            {                                        
                                // Reached when the Calibration_Phase holds no Identification
                                // packet. Last throws on an empty message list, and the catch then
                                // logs the error without adding a T-terminate sub-result.
                                var lastPkt = qi_Identificationphase.qIMsgs.Last();
                                var Termination_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Complete, qi_Identificationphase.index, 1);
                                if (Termination_phase != null)
                                {
                                    var lasttermPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Termination_phase, MsgType.Terminate, 1);
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qiTest_Tterm, lastPkt, lasttermPkt, EnumHelper.GetMsgLengthfromEnum(MsgType.Identification));
                                }
                                else
                                {
                                    qiTest_Tterm.UpdateTestDesc("BSUT didn't removed power signal");
                                    qiTest_Tterm.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(qiTest_Tterm);
                            }
                        }
                        else
                        {
                            // Reached when no Calibration_Phase follows the ping phase. It uses
                            // the same fallback as above, judged with the Identification message
                            // length.
                            var lastPkt = qi_Identificationphase.qIMsgs.Last();
                            var Termination_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Complete, qi_Identificationphase.index, 1);
                            if (Termination_phase != null)
                            {
                                var lasttermPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Termination_phase, MsgType.Terminate, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qiTest_Tterm, lastPkt, lasttermPkt, EnumHelper.GetMsgLengthfromEnum(MsgType.Identification));
                            }
                            else
                            {
                                qiTest_Tterm.UpdateTestDesc("BSUT didn't removed power signal");
                                qiTest_Tterm.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(qiTest_Tterm);
                        }
                    }
                    else
                    {
                        qiTest_CE.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        qiTest_CE.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qiTest_CE);
                    }

                }
                else
                {
                    qiTest_CE.UpdateTestDesc("BSUT could not enter into power transfer Phase with ID packet,Verify the setup and re run");
                    qiTest_CE.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiTest_CE);
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }

            return retval;

        }
        /// <summary>
        /// Builds the two messages the wait in ExecuteTestcase tracks, in order 1 and 2: Control
        /// Error, then Identification. Each carries the text shown while it is received or still
        /// missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MsgsStatusDisplay = new List<StatusMessageElement>();

            StatusMessageElement statusMsgs = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.CommunicationEstablished)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };

            MsgsStatusDisplay.Add(statusMsgs);

            statusMsgs = new StatusMessageElement(MsgType.Identification, false, 2, MsgDecodedEnum.CommunicationEstablished)
            {
                strReceivedExpData = "Tester sent ID data packet.",
                strNotreceivedExpData = "Tester yet to send ID data packet, please adjust the coil!"
            };
            MsgsStatusDisplay.Add(statusMsgs);

            return new StatusMessage(MsgsStatusDisplay, 2);
        }
    }
}
