/*
 * Runs and checks one Qi compliance test in which the tester repeatedly sends a packet with header
 * 0x27 (labelled ADT/2o in the status texts) during power transfer, then judges the BSUT's
 * replies. ExecuteTestcase must run first. It opens the service, arms the packet loop, guides the
 * coil swap, waits for the expected messages and stores the capture in the shared
 * qIvalidationhelpers list. ValidateTest then reads the first stored capture and adds sub-results
 * to the test's result object: phase presence, ADT timing after the ping, per-packet responses and
 * the span of five responses. Titles switch from TD_8_4_24 to TD_8_4_25 in two iOS collaborative
 * app modes.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using LordeLix;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_004 : iTestCase
    {
        #region Data Members

        /// <summary>
        /// Tester communication object fetched in the constructor; every hardware call and message
        /// lookup in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Holds the test id and result object; it is null until the testCase setter runs, and both
        /// ExecuteTestcase and ValidateTest dereference it, so it must be assigned first.
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Captures gathered by ExecuteTestcase, one per selected run; ValidateTest reads only
        /// index 0, and an empty list is what triggers its 'could not capture' failure.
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
        /// Binds to the configuration object and starts with an empty capture list, so calling
        /// ValidateTest before any run takes its failure branch instead of throwing.
        /// </summary>
        public TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_004()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            
        }

        #endregion Constructor

        #region iTestCase Methods


        /// <summary>
        /// Drives the hardware side of the test and returns false; pass or fail is decided later by
        /// ValidateTest from the capture stored here.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool returnValue = false;
            // Start_Service and the Stop_Service call at the end bracket the method, so the
            // service is stopped even when the test is not selected and nothing else runs.
            ObjComm.Start_Service(this.testCase.TestId, null, false, 0xDF);
            if (testCase.TestResultObject.m_IsSelected)
            {

                List<QiPacket> qiPackets = new List<QiPacket>();
                // Builds the single looped packet for header 0x27, with its payload filled by
                // UpdatePayload, random payload enabled and PreambleCount set to 0.
                QiPacket qiPacket = new QiPacket(3, 0, 0x27, 0, false, false);
                qiPacket.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x27));
                qiPacket.PreambleCount = 0;
                qiPacket.enableRandomPayload = true;
                qiPackets.Add(qiPacket);
                
                CoilType coil = CoilType.CoilD;

                // Previous test state is cleared before the packet loop is armed, so the loop and
                // the capture below belong to this run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.i0x0_pu0, qiPackets);

                // Starts the test as section 8, number 24, with coil D; the user is then asked to
                // remove coil A1 and place coil D, in that order, before capture.
                ObjComm.StartTestCase_V_1_3(24, coil, SectionID._8, true, false, null, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.CoilA1_, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, coil, true, true, false);

                // Waits, using the two-minute delay parameter, for the status messages built by
                // AddStatusMsgs; the capture is stored right after this call whatever was seen,
                // and ValidateTest judges its content.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Complaince, coil));
            }
            ObjComm.Stop_Service(this.testCase.TestId, null);
            return returnValue;
        }

        /// <summary>
        /// Judges a run: with a capture, the overload below adds sub-results and the top-level
        /// result is updated from the result object's own TestResult; with no capture, the test
        /// fails with a setup message.
        /// </summary>
        public bool ValidateTest()
        {
            bool returnValue = false;

            if (qIvalidationhelpers.Count > 0 )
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
        /// Adds sub-results to qITest in order: phase presence, ADT packet after the ping,
        /// responses to the first five ADT packets, then the first-to-fifth response span. A
        /// missing phase or ping stops the deeper checks, and any exception is logged with the test
        /// id.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            //Packet validation
            bool returnValue = false;

            //Packet validation
            try
            {
                // Sub-results are numbered 1 to 4; the response entry (3) is created per ADT
                // packet later, so it starts as null.
                QITestResult qiPowerTransferPhasePresent = new QITestResult("TD_8_4_24 : Verify Power Transfer Phase", 1);
                QITestResult qiCheckADTPacket = new QITestResult("TD_8_4_24 : Verify ADT/2o packet", 2);
                QITestResult qiCheckResponse = null ;
                QITestResult qicheckTimingbetweenResponses = new QITestResult("TD_8_4_24 : Verify ADT/2o response packets timing", 4);

                // In either of the two iOS collaborative app modes, the same checks are reported
                // under TD_8_4_25 titles instead of TD_8_4_24.
                if(QIHelper.QIAppmode == QIAppMode.WPC_1_3_iOS_Collaborative || QIHelper.QIAppmode == QIAppMode.WPC_1_3_2_iOS_Collaborative)
                {
                    qiPowerTransferPhasePresent = new QITestResult("TD_8_4_25 : Verify Power Transfer Phase", 1);
                    qiCheckADTPacket = new QITestResult("TD_8_4_25 : Verify ADT/2o packet", 2);
                    qiCheckResponse = null;
                    qicheckTimingbetweenResponses = new QITestResult("TD_8_4_25 : Verify ADT/2o response packets timing", 4);
                }

                // get the power transfer phase messages
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,Phase_Type.Power_transfer_Phase,0,0,MsgType._0x27_);

                // GetExpectedQIphase serves only as a presence test for a power transfer phase
                // carrying 0x27 messages; the phase inspected afterwards is replaced by the result
                // of GetMaxPhaseMsgs.
                if (qIPhaseControl != null ) // atleast power transfer phase must be there to proceed
                {
                    qIPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType._0x27_);
                    // set qiTests result
                    qiPowerTransferPhasePresent.UpdateTestResult(TestResult.PASS);
                    
                    // add to master
                    qITest.AddTest(qiPowerTransferPhasePresent, true);

                    // lets get the QiPing message expected
                    QIMsg pingExp = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.Ping, MsgDecodedEnum.PingDevice);

                    // if found , next step is to check the ADT/2o message appears in the 5 to 1 second range
                    if (pingExp != null)
                    {
                        // The ADT packet is searched across the whole capture, not only the phase,
                        // starting from the ping's message index.
                        QIMsg adt = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType._0x27_, MsgCategory.Inbound, 0, pingExp.iMsgInd);
                        // The window is open at both ends: with a ping at 10.0 s, an ADT start of
                        // 12.3 s passes, while 11.0 s or 15.0 s fails.
                        if (adt != null)
                        {
                            // timing check
                            if (adt.dStartTime < pingExp.dStartTime + 5 && adt.dStartTime > pingExp.dStartTime + 1)
                                qiCheckADTPacket.UpdateTestResult(TestResult.PASS);
                            else
                                qiCheckADTPacket.UpdateTestResult(TestResult.FAIL);

                            // The description shows the actual start time beside the limits ping+1
                            // and ping+5, and the entry is tied to the packet's global index and
                            // timing.
                            qiCheckADTPacket.UpdateTestDesc("ADT/2o packet is sent at " + StaticHelpers.FormatTime(adt.dStartTime, Units.TimeInSec) + " Limits[ " + StaticHelpers.FormatTime(pingExp.dStartTime + 1, Units.TimeInSec) + "~" + StaticHelpers.FormatTime(pingExp.dStartTime + 5, Units.TimeInSec) + " ]");

                            //adding to QiTestResults
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiCheckADTPacket, adt.GlobalPktIndex, adt.dStartTime, adt.dStopTime);
                            qITest.AddTest(qiCheckADTPacket, true);
                        }

                        else
                        {
                            // could not find ADT packet, bail out
                            qiCheckADTPacket.UpdateTestResult(TestResult.FAIL);
                            // A missing ADT packet fails this entry, but the count and response
                            // checks below still run.
                            qiCheckADTPacket.UpdateTestDesc("Tester failed to send ADT/2o data packet.");
                            qITest.AddTest(qiCheckADTPacket, true);
                        }

                        //we need atleast 5 ADT packets

                        List<QIMsg> adts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType._0x27_);
                        // Five ADT packets in the phase are required; with fewer, one failing
                        // response entry is added and the response-span check is skipped.
                        if (adts.Count >= 5)
                        {
                            //check successive packets response
                            for (int it = 0; it < 5; it++)
                            {

                                // Timing is checked for the four pairs 0-1 through 3-4, with
                                // results written into the ADT entry; the guard keeps adts[it + 1]
                                // within the five packets the count check guarantees.
                                if(it != 4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(qiCheckADTPacket, adts[it], adts[it + 1], 3, false, 2);

                                // A fresh entry per packet, so five separate response results are
                                // added, one for each of the first five ADT packets.
                                qiCheckResponse = new QITestResult("TD_8_4_24 : Verify Response of ADT/2o packet", 3);

                                    if (QIHelper.QIAppmode == QIAppMode.WPC_1_3_iOS_Collaborative || QIHelper.QIAppmode == QIAppMode.WPC_1_3_2_iOS_Collaborative)
                                    {
                                        qiCheckResponse = new QITestResult("TD_8_4_25 : Verify Response of ADT/2o packet ", 3);
                                    }
                                    // Responses here are searched in the phase messages, while the
                                    // span check below searches the whole capture.
                                    QIMsg respif = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, adts[it],MsgDecodedEnum.Generic_Message);
                                if (respif != null)
                                {
                                    // A reply of either accepted type passes, any other reply type
                                    // is marked DNP, and no reply at all fails.
                                    if ((int)respif.msgType == 0xAAFF || (int)respif.msgType == 0xAAE9)
                                        qiCheckResponse.UpdateTestResult(TestResult.PASS);
                                    else
                                        qiCheckResponse.UpdateTestResult(TestResult.Test_Result_DNP);
                                    qiCheckResponse.UpdateTestDesc("Response generated for ADT/2o data packet is " + respif.msgType.ToString() + " at " + StaticHelpers.FormatTime(respif.dStartTime, Units.TimeInSec));

                                    //adding to QiTestResults
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qiCheckResponse, respif.GlobalPktIndex, respif.dStartTime, respif.dStopTime);

                                }
                                else
                                {
                                    qiCheckResponse.UpdateTestResult(TestResult.FAIL);
                                    qiCheckResponse.UpdateTestDesc("No response is generated for ADT/2o data packet at " + StaticHelpers.FormatTime(adts[it].dStartTime, Units.TimeInSec));

                                }
                                qITest.AddTest(qiCheckResponse, true);
                            }


                            // time difference between 1st and 5th response must be within 60 seconds

                            List<QIMsg> respifs = new List<QIMsg>();
                            // Collects a response for every ADT packet in the phase and skips
                            // packets without one, so respifs[0] and respifs[4] are the first and
                            // fifth responses found, not necessarily those of the first and fifth
                            // packets.
                            foreach (QIMsg adtmsg in adts)
                            {
                                QIMsg respif = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, adtmsg, MsgDecodedEnum.Generic_Message);
                                if (respif != null)
                                    respifs.Add(respif);
                            }

                            if (respifs.Count >= 5)
                            { 
                               // Only a span of 60 s or more adds an entry, a FAIL: responses at
                               // 8.0 s and 70.5 s give 62.5 s and fail, while a shorter span adds
                               // no entry.
                               if( respifs[4].dStartTime - respifs[0].dStartTime <60)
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
                                // Fewer than five responses in the whole capture is reported with
                                // the same 60-second failure text.
                                qicheckTimingbetweenResponses.UpdateTestDesc("5 responses not received within 60 sec");
                                qicheckTimingbetweenResponses.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qicheckTimingbetweenResponses, true);
                            }
                        }
                        else
                        {
                            // Shortfall of ADT packets: a single response entry is failed, titled
                            // per app mode like the per-packet entries.
                            qiCheckResponse = new QITestResult("TD_8_4_24 : Verify Response of ADT/2o packet", 3);

                            if (QIHelper.QIAppmode == QIAppMode.WPC_1_3_iOS_Collaborative || QIHelper.QIAppmode == QIAppMode.WPC_1_3_2_iOS_Collaborative)
                            {
                                qiCheckResponse = new QITestResult("TD_8_4_25 : Verify Response of ADT/2o packet", 3);
                            }
                            qiCheckResponse.UpdateTestResult(TestResult.FAIL);
                            qiCheckResponse.UpdateTestDesc("Tester unable to send atleast 5 ADT/2o packets");
                            qITest.AddTest(qiCheckResponse, true);
                        }

                    }
                    else
                    {
                        // could not find RP0 packet, bail out
                        qiCheckADTPacket.UpdateTestResult(TestResult.FAIL);
                        // Without a ping in the phase, the failure is recorded on the ADT entry
                        // with an RP/0 text, and none of the later checks run.
                        qiCheckADTPacket.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(qiCheckADTPacket, true);
                    }

                }
                else
                {
                    // No power transfer phase with 0x27 messages: only the phase entry is added,
                    // as a FAIL.
                    qiPowerTransferPhasePresent.UpdateTestResult(TestResult.FAIL);
                    qiPowerTransferPhasePresent.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/2o packets.");
                    qITest.AddTest(qiPowerTransferPhasePresent, true);
                }
            }

            catch (Exception ex)
            {
                // Exceptions are logged with the test id; sub-results added before the throw stay
                // in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }


            return returnValue;
        }

        /// <summary>
        /// Builds the two messages that waitforvalidMsgs watches for, in order: a type 3 message
        /// showing communication with the BSUT, then the 0x27 ADT packet. Each carries texts for
        /// the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> objstatuselem = new List<StatusMessageElement>();

            StatusMessageElement statusMsgElem1 = new StatusMessageElement(MsgType._3_, false, 1, MsgDecodedEnum.Generic_Message, null);
            statusMsgElem1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMsgElem1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            objstatuselem.Add(statusMsgElem1);

            StatusMessageElement statusMsgElem2 = new StatusMessageElement(MsgType._0x27_, false, 2, MsgDecodedEnum.Generic_Message, null);
            statusMsgElem2.strReceivedExpData = "Tester sent ADT/2o data packet.";
            statusMsgElem2.strNotreceivedExpData = "Tester yet to send ADT/2o data packet, please adjust the coil!";
            objstatuselem.Add(statusMsgElem2);

            // The count passed matches the two elements in the list.
            StatusMessage statusMsgs = new StatusMessage(objstatuselem, 2);

            return statusMsgs;
        }


        #endregion iTestCase Methods
    }
}
