/*
 * Runs and checks one Qi compliance test in which the tester loops a packet with header 0x36
 * (labelled ADT/3e in the status texts) during power transfer and judges how the BSUT answers.
 * ExecuteTestcase must come first: it opens the service, arms the packet loop, walks the user
 * through the coil swap, waits for expected messages and appends the capture to
 * qIvalidationhelpers. ValidateTest then takes the first capture and adds sub-results to the
 * result object for phase presence, ADT timing after the ping, responses to five ADT packets and
 * the span of five responses. Two iOS collaborative app modes report under TD_8_4_25 titles.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_005 : iTestCase
    {
        #region Data Members

        /// <summary>
        /// Shared tester communication object assigned in the constructor; all hardware control and
        /// message searches below run through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Test id and result holder; it stays null until set through testCase, and both main
        /// methods dereference it, so it must be assigned before ExecuteTestcase.
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// One capture is appended per selected run; only element 0 is validated, and an empty list
        /// leads ValidateTest to fail with the setup message.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;



        #endregion Data Members

        #region Public Properties

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }


        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Fetches the configuration object and creates an empty capture list, so validating before
        /// running fails cleanly rather than with a null list.
        /// </summary>
        public TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_005()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        #endregion Constructor

        #region iTestCase Methods


        /// <summary>
        /// Performs the hardware part of the test and returns false; the verdict comes from
        /// ValidateTest using the capture appended here.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool returnValue = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected test still opens and closes the service without running.
            ObjComm.Start_Service(this.testCase.TestId, null, false, 0xDF);
            if (testCase.TestResultObject.m_IsSelected)
            {

                List<QiPacket> qiPackets = new List<QiPacket>();
                // Single looped packet for header 0x36, with payload from UpdatePayload, random
                // payload enabled and no preamble count.
                QiPacket qiPacket = new QiPacket(3, 0, 0x36, 0, false, false);
                qiPacket.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x36));
                qiPacket.PreambleCount = 0;
                qiPacket.enableRandomPayload = true;
                qiPackets.Add(qiPacket);

                CoilType coil = CoilType.CoilD;

                // Clearing the previous test case before arming the loop keeps this run's capture
                // separate from earlier ones.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.i0x0_pu0, qiPackets);

                // Starts the test as section 8, number 24, on coil D; removing coil A1 and then
                // placing coil D must both happen before waiting for messages.
                ObjComm.StartTestCase_V_1_3(24, coil, SectionID._8, true, false, null, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.CoilA1_, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, coil, true, true, false);

                // Waits with the two-minute delay parameter for the status messages from
                // AddStatusMsgs; the capture is taken immediately afterwards whatever arrived.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Complaince, coil));
            }
            ObjComm.Stop_Service(this.testCase.TestId, null);
            return returnValue;
        }

        /// <summary>
        /// With a capture, the overload adds sub-results and the overall result is reapplied from
        /// the result object's TestResult; without one, the test fails with a setup message.
        /// </summary>
        public bool ValidateTest()
        {
            bool returnValue = false;

            if (qIvalidationhelpers.Count > 0)
            {
                returnValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return returnValue;
        }

        /// <summary>
        /// Builds sub-results in sequence: phase present, ADT after ping, five per-packet
        /// responses, then the first-to-fifth response span. Missing phase or ping ends the checks
        /// early, and exceptions are logged rather than thrown.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            //Packet validation
            bool returnValue = false;

            //Packet validation
            try
            {

                // Four sub-results numbered 1 to 4; the response entry is created inside the loop,
                // so it starts as null here.
                QITestResult qiPowerTransferPhasePresent = new QITestResult("TD_8_4_24 : Verify Power Transfer Phase", 1);
                QITestResult qiCheckADTPacket = new QITestResult("TD_8_4_24 : Verify ADT/3e packet", 2);
                QITestResult qiCheckResponse = null;
                QITestResult qicheckTimingbetweenResponses = new QITestResult("TD_8_4_24 : Verify ADT/3e response packets timing", 4);

                // Either iOS collaborative mode renames the same checks to TD_8_4_25.
                if (QIHelper.QIAppmode == QIAppMode.WPC_1_3_iOS_Collaborative || QIHelper.QIAppmode == QIAppMode.WPC_1_3_2_iOS_Collaborative)
                {
                    qiPowerTransferPhasePresent = new QITestResult("TD_8_4_25 : Verify Power Transfer Phase", 1);
                    qiCheckADTPacket = new QITestResult("TD_8_4_25 : Verify ADT/3e packet", 2);
                    qiCheckResponse = null;
                    qicheckTimingbetweenResponses = new QITestResult("TD_8_4_25 : Verify ADT/3e response packets timing", 4);
                }

                // get the power transfer phase messages
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType._0x36_);

                // Presence of a power transfer phase with 0x36 messages gates the checks; the
                // phase then used is the one returned by GetMaxPhaseMsgs.
                if (qIPhaseControl != null) // atleast power transfer phase must be there to proceed
                {
                    qIPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType._0x36_);
                    // set qiTests result
                    qiPowerTransferPhasePresent.UpdateTestResult(TestResult.PASS);

                    // add to master
                    qITest.AddTest(qiPowerTransferPhasePresent, true);

                    // lets get the QiPing message expected
                    QIMsg pingExp = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.Ping, MsgDecodedEnum.PingDevice);

                    // if found , next step is to check the ADT/3e message appears in the 5 to 1 second range
                    if (pingExp != null)
                    {
                        // Searched from the ping's message index through the whole capture rather
                        // than only the phase messages.
                        QIMsg adt = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType._0x36_, MsgCategory.Inbound, 0, pingExp.iMsgInd);
                        // Both limits are exclusive: for a ping at 20.0 s, ADT at 23.4 s passes,
                        // but 21.0 s or 25.0 s fails.
                        if (adt != null)
                        {
                            // timing check
                            if (adt.dStartTime < pingExp.dStartTime + 5 && adt.dStartTime > pingExp.dStartTime + 1)
                                qiCheckADTPacket.UpdateTestResult(TestResult.PASS);
                            else
                                qiCheckADTPacket.UpdateTestResult(TestResult.FAIL);

                            // Records the measured start time with the ping+1 and ping+5 limits
                            // and links the entry to the packet's global index and times.
                            qiCheckADTPacket.UpdateTestDesc("ADT/3e packet is sent at " + StaticHelpers.FormatTime(adt.dStartTime, Units.TimeInSec) + " Limits[ " + StaticHelpers.FormatTime(pingExp.dStartTime + 1, Units.TimeInSec) + "~" + StaticHelpers.FormatTime(pingExp.dStartTime + 5, Units.TimeInSec) + " ]");

                            //adding to QiTestResults
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiCheckADTPacket, adt.GlobalPktIndex, adt.dStartTime, adt.dStopTime);
                            qITest.AddTest(qiCheckADTPacket, true);
                        }

                        else
                        {
                            // could not find ADT packet, bail out
                            qiCheckADTPacket.UpdateTestResult(TestResult.FAIL);
                            // This failure does not stop the checks below; the ADT count and
                            // responses are still evaluated.
                            qiCheckADTPacket.UpdateTestDesc("Tester failed to send ADT/3e data packet.");
                            qITest.AddTest(qiCheckADTPacket, true);
                        }

                        //we need atleast 5 ADT packets

                        List<QIMsg> adts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType._0x36_);

                        // At least five ADT packets are needed in the phase; otherwise a single
                        // failed response entry is added and the 60-second check is skipped.
                        if (adts.Count >= 5)
                        {
                            //check successive packets response

                            for (int it = 0; it < 5; it++)
                            {
                                // Checks timing for the consecutive pairs 0-1, 1-2, 2-3 and 3-4
                                // into the ADT entry; skipping it == 4 keeps the index within the
                                // guaranteed five packets.
                                if (it != 4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(qiCheckADTPacket, adts[it], adts[it + 1], 3, false, 2);

                                // A new entry per iteration yields five response results, one per
                                // ADT packet.
                                qiCheckResponse = new QITestResult("TD_8_4_24 : Verify Response of ADT/3e packet", 3);

                                if (QIHelper.QIAppmode == QIAppMode.WPC_1_3_iOS_Collaborative || QIHelper.QIAppmode == QIAppMode.WPC_1_3_2_iOS_Collaborative)
                                {
                                    qiCheckResponse = new QITestResult("TD_8_4_25 : Verify Response of ADT/3e packet ", 3);
                                }
                                // Per-packet responses come from the phase messages; the span
                                // check below uses the full capture instead.
                                QIMsg respif = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, adts[it], MsgDecodedEnum.Generic_Message);
                                if (respif != null)
                                {
                                    // Either accepted reply type passes, another reply type is
                                    // marked DNP, and a missing reply fails.
                                    if ((int)respif.msgType == 0xAAFF || (int)respif.msgType == 0xAAE9)
                                        qiCheckResponse.UpdateTestResult(TestResult.PASS);
                                    else
                                        qiCheckResponse.UpdateTestResult(TestResult.Test_Result_DNP);
                                    qiCheckResponse.UpdateTestDesc("Response generated for ADT/3e data packet is " + respif.msgType.ToString() + " at " + StaticHelpers.FormatTime(respif.dStartTime, Units.TimeInSec));

                                    //adding to QiTestResults
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qiCheckResponse, respif.GlobalPktIndex, respif.dStartTime, respif.dStopTime);

                                }
                                else
                                {
                                    qiCheckResponse.UpdateTestResult(TestResult.FAIL);
                                    qiCheckResponse.UpdateTestDesc("No response is generated for ADT/3e data packet at " + StaticHelpers.FormatTime(adts[it].dStartTime, Units.TimeInSec));

                                }
                                qITest.AddTest(qiCheckResponse, true);
                            }

                            // time difference between 1st and 5th response must be within 60 seconds

                            List<QIMsg> respifs = new List<QIMsg>();
                            // Gathers responses for all ADT packets in the phase, dropping those
                            // without one, so indexes 0 and 4 are the first and fifth responses
                            // found.
                            foreach (QIMsg adtmsg in adts)
                            {
                                QIMsg respif = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, adtmsg, MsgDecodedEnum.Generic_Message);
                                if (respif != null)
                                    respifs.Add(respif);
                            }

                            if (respifs.Count >= 5)
                            {
                                // A span of 60 s or more fails: responses at 5.0 s and 66.0 s give
                                // 61 s and add a FAIL entry, while 59 s adds no entry.
                                if (respifs[4].dStartTime - respifs[0].dStartTime < 60)
                                {

                                }
                                else
                                {
                                    qicheckTimingbetweenResponses.UpdateTestDesc("5 responses not received within 60 sec");
                                    qicheckTimingbetweenResponses.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(qicheckTimingbetweenResponses, true);
                                }
                            }
                            else
                            {
                                // Fewer than five responses found produces the same 60-second
                                // failure text.
                                qicheckTimingbetweenResponses.UpdateTestDesc("5 responses not received within 60 sec");
                                qicheckTimingbetweenResponses.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qicheckTimingbetweenResponses, true);
                            }
                        }
                        else
                        {
                            // ADT packet shortfall yields one failed response entry, titled
                            // according to the app mode.
                            qiCheckResponse = new QITestResult("TD_8_4_24 : Verify Response of ADT/3e packet", 3);

                            if (QIHelper.QIAppmode == QIAppMode.WPC_1_3_iOS_Collaborative || QIHelper.QIAppmode == QIAppMode.WPC_1_3_2_iOS_Collaborative)
                            {
                                qiCheckResponse = new QITestResult("TD_8_4_25 : Verify Response of ADT/3e packet", 3);
                            }
                            qiCheckResponse.UpdateTestResult(TestResult.FAIL);
                            qiCheckResponse.UpdateTestDesc("Tester unable to send atleast 5 ADT/3e packets");
                            qITest.AddTest(qiCheckResponse, true);
                        }

                    }
                    else
                    {
                        // could not find RP0 packet, bail out
                        qiCheckADTPacket.UpdateTestResult(TestResult.FAIL);
                        // No ping found: the ADT entry fails with an RP/0 text, and the remaining
                        // checks are skipped.
                        qiCheckADTPacket.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(qiCheckADTPacket, true);
                    }

                }
                else
                {
                    // No power transfer phase with 0x36 messages: only this failed phase entry is
                    // added.
                    qiPowerTransferPhasePresent.UpdateTestResult(TestResult.FAIL);
                    qiPowerTransferPhasePresent.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/3e packets.");
                    qITest.AddTest(qiPowerTransferPhasePresent, true);
                }
            }
            catch (Exception ex)
            {
                // Logged with the test id; entries added before the exception remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }


            return returnValue;
        }

        /// <summary>
        /// Lists the two messages waitforvalidMsgs waits for, ordered 1 and 2: a type 3 message for
        /// communication with the BSUT, then the 0x36 ADT packet, each with received and pending
        /// texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> objstatuselem = new List<StatusMessageElement>();

            StatusMessageElement statusMsgElem1 = new StatusMessageElement(MsgType._3_, false, 1, MsgDecodedEnum.Generic_Message, null);
            statusMsgElem1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMsgElem1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            objstatuselem.Add(statusMsgElem1);

            StatusMessageElement statusMsgElem2 = new StatusMessageElement(MsgType._0x36_, false, 2, MsgDecodedEnum.Generic_Message, null);
            statusMsgElem2.strReceivedExpData = "Tester sent ADT/3e data packet.";
            statusMsgElem2.strNotreceivedExpData = "Tester yet to send ADT/3e data packet, please adjust the coil!";
            objstatuselem.Add(statusMsgElem2);

            // The count of 2 corresponds to the two elements added above.
            StatusMessage statusMsgs = new StatusMessage(objstatuselem, 2);

            return statusMsgs;
        }
        #endregion iTestCase Methods
    }
}
