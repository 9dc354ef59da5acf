/*
 * Drives one tester run that sends a timed, looping DSR/Poll packet alongside the test data, then
 * grades the captured Qi messages. ExecuteTestcase clears the previous test case, queues the
 * looping packet, starts the test, prompts the operator and waits for the status messages from
 * AddStatusMsgs. It then stores the capture as one QIvalidationhelper, which ValidateTest() must
 * later find at index 0. The overload checks the power transfer start, the specific request
 * packets in the phase found before it, and the timing of the first poll packet against the first
 * mode-0 charge status. It also checks the spacing of consecutive poll packets and the response
 * times of the first five.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_8_4_43_TEST_PTX_CPX_POW_S15_TIM_003 : iTestCase
    {


        #region members

        /// <summary>
        /// Shared tester communication object from GetTesterCommCfgObject, used for all tester
        /// calls and message lookups.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one captured set here and ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;




        #endregion


        #region properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }

            set
            {
                _qivalidation = value;
            }
        }




        #endregion

        #region Constructor
        public TD_8_4_43_TEST_PTX_CPX_POW_S15_TIM_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion

        #region methods

        public bool ExecuteTestcase()
        {

            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                //insert dsr/poll packets with timer
                List<QiPacket> QiPackets = new List<QiPacket>();
                // The payload byte 0x33 matches the Poll_request_status value that ValidateTest
                // searches for, which is how the queued packet is found again in the capture.
                QiPacket DSRPoll = new QiPacket(3, 0x00, 0x15, 0x00, false, false);
                DSRPoll.payload = new List<byte>() { 0x33 };
                DSRPoll.PreambleCount = 0;
                QiPackets.Add(DSRPoll);
                // Clears the previous test case before the packet loop is set up, so setup for the
                // new run follows the clear.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Starts repeating the queued packet on a timer in bidirectional communication
                // mode, before StartTestCase_V_1_3 is called.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.BidirectionalComm, QiPackets);


                CoilType CoilUnderTest = CoilType.RefCoil;
                // Test data starts from the decoded FODFilterCheck entry, and the two bytes below
                // are appended after it.
                List<byte> TestData = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.FODFilterCheck);
                TestData.Add(0x03);
                TestData.Add(0x08);
                ObjComm.StartTestCase_V_1_3(42, CoilType.RefCoil, SectionID.S4, true, false, TestData, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.DUT_ON_COIL, CoilType.CommonCoil);
                ObjComm.Pol_UserInteractions(TestAction.CHANGE_COIL, CoilType.RefCoil);
                // Waits for the status messages from AddStatusMsgs, bounded by the 180 passed
                // here.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());



                // Snapshot of the captured messages, tagged as the TIM subtest on the reference
                // coil; ValidateTest reads it at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.SubTest_TIM, CoilType.RefCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }



        public bool ValidateTest()
        {
            bool bRetVal = false;



            // With no captured set, a fail with a rerun hint is recorded instead of running the
            // overload.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }


            return bRetVal;
        }

        /// <summary>
        /// TD_8_4_43 : Verify Power Transfer Phase
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;

            try
            {
                // Four sub-results; QITest3 is replaced by a new object for each of the five
                // response checks further down.
                QITestResult QITest = new QITestResult("TD_8_4_43 : Verify Power Transfer Phase",
                  1);
                QITestResult QITest2 = new QITestResult("TD_8_4_43 : Verify DSR/Poll packet",
                    2);
                QITestResult QITest3 = new QITestResult("TD_8_4_43 : Verify T_Response of DSR/Poll packet",
                    3);
                QITestResult QITest4 = new QITestResult("TD_8_4_43 : Verify inserted SRQ/fsk data packet",
                    4);


                // Null means the power transfer start was not reached, and only QITest is
                // reported.
                AppFrameWork.QIPhaseControl PTPhaseStart = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                   Phase_Type.Phase_StartofPowerTransfer, 0, 10);
                if (PTPhaseStart != null)
                {
                    QITest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(QITest, true);
                    // Searches back from PTPhaseStart.index for a Phase_EndofPowerTransfer phase,
                    // whose messages hold the specific request packets.
                    AppFrameWork.QIPhaseControl NegotiationtPhaseStart = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl,
                        Phase_Type.Phase_EndofPowerTransfer, PTPhaseStart.index);


                    if (NegotiationtPhaseStart != null)
                    {
                        // verify presence of SRQ/fsk
                        var SRQpacket = ObjComm.objhelper.GetExpectedQIMessage(NegotiationtPhaseStart.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_REQUEST_ID, 2);

                        if (SRQpacket != null)
                        {

                            // The value-3 request is only looked for after a value-2 request has
                            // been found.
                            var SRQfskpacket = ObjComm.objhelper.GetExpectedQIMessage(NegotiationtPhaseStart.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_REQUEST_ID, 3);
                            if (SRQfskpacket != null)
                            {
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(QITest4, SRQfskpacket, 3, -1, 1);
                                var Responsepacket = ObjComm.objhelper.GetQImessageResponse(NegotiationtPhaseStart.qIMsgs, SRQfskpacket, MsgDecodedEnum.Response_Request_ID);
                                if (Responsepacket != null)
                                {
                                    // Only a NAK response to the value-3 request passes.
                                    if (Responsepacket.msgType == MsgType.NAK)
                                        QITest4.UpdateTestResult(TestResult.PASS);
                                    else
                                        QITest4.UpdateTestResult(TestResult.FAIL);

                                    QITest4.UpdateTestDesc($"Received {Responsepacket.msgType} response for SRQ/fsk packet at {StaticHelpers.FormatTime( Responsepacket.dStartTime, Units.unit_ms)}");
                                }
                                else
                                {
                                    QITest4.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    QITest4.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(QITest4, true);

                            }
                            else
                            {
                                QITest4.UpdateTestResult(TestResult.FAIL);
                                QITest4.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                                qITest.AddTest(QITest4, true);
                            }

                        }
                        else
                        {
                            QITest4.UpdateTestResult(TestResult.FAIL);
                            QITest4.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(QITest4, true);
                        }




                        // First Charge_Status packet with mode 0 in the power transfer start
                        // phase; it is the time reference for the poll packet check.
                        var PingRpp = ObjComm.objhelper.GetExpectedQIMessage(PTPhaseStart.qIMsgs, MsgType.Charge_Status, MsgDecodedEnum.Power_Transfer_Mode, 0);
                        // Finds the queued poll packet by its 0x33 status value.
                        var DsrPackets = ObjComm.objhelper.GetExpectedQIMessage(PTPhaseStart.qIMsgs, MsgType.Poll_Request, MsgDecodedEnum.Poll_request_status, 0x33);

                        if (PingRpp != null)
                        {
                            if (DsrPackets != null)
                            {
                                // The poll packet must start strictly between 1 and 5 after the
                                // mode-0 packet starts; with the reference at 100, a start of 103
                                // passes while 101 or 105 fails.
                                if ((DsrPackets.dStartTime < PingRpp.dStartTime + 5) && DsrPackets.dStartTime > PingRpp.dStartTime + 1)
                                    QITest2.UpdateTestResult(TestResult.PASS);
                                else
                                    QITest2.UpdateTestResult(TestResult.FAIL);

                                QITest2.UpdateTestDesc("DSR packet is observed at " + StaticHelpers.FormatTime(DsrPackets.dStartTime, Units.unit_ms) +
                                    " Limits[ " + StaticHelpers.FormatTime(PingRpp.dStartTime + 1, Units.unit_ms) + "~" + StaticHelpers.FormatTime(PingRpp.dStartTime + 5, Units.unit_ms) + " ]");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QITest2, DsrPackets.GlobalPktIndex, DsrPackets.dStartTime, DsrPackets.dStopTime);
                            }
                            else
                            {
                                QITest2.UpdateTestResult(TestResult.FAIL);
                                QITest2.UpdateTestDesc("Tester unable to send DSR/Poll data packet .");

                            }
                        }
                        else
                        {
                            QITest2.UpdateTestResult(TestResult.FAIL);
                            QITest2.UpdateTestDesc("Tester unable to send RP/0 data packet .");
                        }



                        // All Poll_Request packets in the phase, used both for the spacing check
                        // and the response checks.
                        List<QIMsg> DsrPackets1 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PTPhaseStart.qIMsgs, MsgType.Poll_Request);

                        // The spacing result is written into QITest2 before QITest2 is added
                        // below.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(QITest2, DsrPackets1, 3000, 2000);

                        qITest.AddTest(QITest2, true);

                        QIProtocolTimeParams ProtocolParams = new QIProtocolTimeParams();


                        // At least five poll packets are needed; the loop indexes 0 to 4 directly.
                        if (DsrPackets1.Count >= 5)
                        {
                            double resp = 0;

                            for (int i = 0; i < 5; i++)
                            {
                                // A fresh result per packet makes each of the five response checks
                                // a separate entry under the same title and number.
                                QITest3 = new QITestResult("TD_8_4_43 : Verify T_Response of DSR/Poll packet",
                                                                   3);
                                var correpondingresp = ObjComm.objhelper.GetQImessageResponse(PTPhaseStart.qIMsgs, DsrPackets1[i], MsgDecodedEnum.Response_Request_ID);
                                if (correpondingresp != null)
                                {
                                    // Response time runs from the end of the poll packet to the
                                    // start of its response; outside the protocol window it is a
                                    // Warning, and no response at all is a FAIL.
                                    resp = correpondingresp.dStartTime - DsrPackets1[i].dStopTime;
                                    if (resp <= ProtocolParams.t_Response_max && resp >= ProtocolParams.t_Response_min)
                                        QITest3.UpdateTestResult(TestResult.PASS);
                                    else
                                        QITest3.UpdateTestResult(TestResult.Warning);

                                    QITest3.UpdateTestDesc("Measured T_response for DSR/poll packet is " + StaticHelpers.FormatTime(resp, Units.unit_ms) + " at " +
                                        StaticHelpers.FormatTime(DsrPackets1[i].dStartTime, Units.unit_ms));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(QITest3, correpondingresp.GlobalPktIndex, correpondingresp.dStartTime, correpondingresp.dStopTime);


                                }
                                else
                                {
                                    QITest3.UpdateTestResult(TestResult.FAIL);
                                    QITest3.UpdateTestDesc("No response is generated for DSR/Poll data packet at " + StaticHelpers.FormatTime(DsrPackets1[i].dStartTime, Units.unit_ms));

                                }
                                qITest.AddTest(QITest3, true);

                            }
                        }
                        else
                        {
                            // With fewer than five poll packets, the original QITest3 carries the
                            // fail.
                            QITest3.UpdateTestResult(TestResult.FAIL);
                            QITest3.UpdateTestDesc("Tester failed to send atleast 5 DSR/Poll data packets");

                            qITest.AddTest(QITest3, true);

                        }

                    }
                    else
                    {
                        // When the earlier phase is missing, the failure is reported through
                        // QITest4, and neither the poll checks nor the response checks run.
                        QITest4.UpdateTestResult(TestResult.FAIL);
                        QITest4.UpdateTestDesc("BSUT failed to enter Negotiation phase");

                        qITest.AddTest(QITest4, true);
                    }

                }

                else
                {
                    QITest.UpdateTestResult(TestResult.FAIL);
                    QITest.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(QITest, true);

                }




            }
            catch (Exception ex)
            {
                // An exception is only logged; sub-results already added remain, and the rest are
                // never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + $"--> ValidateTest()" + ex);
            }




            return bRetVal;
        }

        /// <summary>
        /// Expected status messages watched by waitforvalidMsgs: a FOD_Status entry and a
        /// Specific_Request entry, each with the operator texts for received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> status = new List<StatusMessageElement>();

            StatusMessageElement stsPwrTx = new StatusMessageElement(MsgType.FOD_Status, false, 1, MsgDecodedEnum.Response_Request_ID);
            stsPwrTx.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            stsPwrTx.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            status.Add(stsPwrTx);

            StatusMessageElement stsNeg = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.Response_Request_ID);
            stsNeg.strReceivedExpData = "Tester sent SRQ data packet.";
            stsNeg.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            status.Add(stsNeg);




            return new StatusMessage(status, 2);
        }


        #endregion
    }
}
