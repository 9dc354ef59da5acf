/*
 * Runs one proprietary-packet test on the tester and then grades what was captured.
 * ExecuteTestcase loops a single packet built from the value 0x29 and starts the test. It then has
 * the operator place and replace the device, waits for the messages listed by AddStatusMsgs, and
 * stores the capture as one QIvalidationhelper. ValidateTest() passes the first stored capture to
 * the two-argument overload. That overload finds the power transfer phase, its control error
 * packet and its P0x29 packets, and adds up to three numbered sub-results to the test result
 * object. ExecuteTestcase has to run first, because an empty capture list is graded as Error.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    #region TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_005

    /// <summary>
    /// TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_005
    /// </summary>
    class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_005 : iTestCase
    {
        #region [Data Member Declaration

        /// <summary>
        /// Tester communication configuration fetched in the constructor; every tester, helper and
        /// service call in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test case details supplied by the caller through testCase; both ExecuteTestcase and
        /// ValidateTest read TestId and TestResultObject from it, so it must be set before either
        /// runs.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per selected run and read by ValidateTest(),
        /// which grades only the first entry.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        #endregion [Data Member Declaration]

        #region [Properties]

        /// <summary>
        /// Get set for testcase
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        /// <summary>
        /// Get Set for ObjComm Configuration
        /// </summary>
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }


        /// <summary>
        /// Get a set for QIValidation from validation helper
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion [Properties]

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_005()
        {
            // The configuration is fetched here rather than passed in, and the ObjComm setter can
            // replace it afterwards.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            // Starts empty so that ValidateTest() can tell a run that captured nothing (Count 0,
            // graded Error) from one that did.
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        /// <summary>
        /// ExecuteTestcase
        /// </summary>
        /// <returns>true/false</returns>
        public bool ExecuteTestcase()
        {
            //----Execute the service------
            bool result = false;
            // Start_Service and Stop_Service bracket the run whether or not the case is selected;
            // an unselected case adds no capture, so a later ValidateTest() reports Error.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region [TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_005]

                #region  INITIALISATION
                List<QiPacket> m_Packets = new List<QiPacket>();

                // Send prop packet
                QiPacket qipacket = new QiPacket(5, 0, 0x29, 0, false, false);
                // The payload list is created before AddRange; UpdatePayload gets the same 0x29
                // value passed to the packet constructor.
                qipacket.payload = new List<byte>();
                qipacket.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x29));
                qipacket.PreambleCount = 0;
                qipacket.enableRandomPayload = true;

                // This is the only packet in the list handed to LoopPacketwithTimer.
                m_Packets.Add(qipacket);

                // ClearPrevTestCase is called before LoopPacketwithTimer, so the new packet list
                // is set up only after that call.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.ANALOG_PING, m_Packets);

                #endregion

                #region [Start Power Transfer]

                // The packet loop is configured before the test case starts; the same coil type is
                // used here, for the operator steps and for the capture.
                ObjComm.StartTestCase_V_1_3(6, CoilType.POWERMAT_51MM, SectionID.SECTION_10_Protections);

                ////Place the device till communication establishment phase is succesful
                ObjComm.Pol_UserInteractions(TestAction.PLACEMENT, CoilType.POWERMAT_51MM);
                // Placement comes first and replacement second.
                ObjComm.Pol_UserInteractions(TestAction.REPLACEMENT, CoilType.POWERMAT_51MM);

                // Waits on the two expectations built by AddStatusMsgs, Control_Error and then
                // P0x29; the numeric arguments are passed through unchanged.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages returned by Getupdatedmsgs after the wait become the capture that
                // ValidateTest grades, tagged with MAX_ENUM as the subtest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MAX_ENUM, CoilType.POWERMAT_51MM));
                #endregion

                #endregion
            }

            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        /// <summary>
        /// ValidateAllMessages
        /// </summary>
        /// <returns>true/false</returns>
        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded, and its sub-results are added into
                // testCase.TestResultObject itself.
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult to itself after the overload has
                // added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture means the case was unselected or ExecuteTestcase did not reach the
                // capture step; the result is Error, not FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return result;
        }

        /// <summary>
        /// ValidateTest
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            // packet1 grades the P0x29 packets, packet2 the control error packet and packet3 the
            // timing. Only packet2 is reported when the phase or the control error packet is
            // missing.
            QITestResult packet1 = new QITestResult("TD_8_4_6 : Verify Proprietary/2o Packet", 1);
            QITestResult packet2 = new QITestResult("TD_8_4_6 : Verify Control Error Packet", 2);
            QITestResult packet3 = new QITestResult("TD_8_4_6 : Measure timing of Proprietary packet ", 3);
            try
            {

                // MsgType.P0x29 is passed to the phase lookup; a null phase skips every packet
                // check.
                QIPhaseControl powerTransfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.P0x29);
                if (powerTransfer != null)
                {
                    // lastprop holds the Control_Error packet of the phase, and its start time is
                    // the reference for the timing window below.
                    QIMsg lastprop = ObjComm.objhelper.GetExpectedPacketfromPhase(powerTransfer, MsgType.Control_Error, 1);

                    if (lastprop != null)
                    {
                        // Links packet2 to the control error packet's global index, passing its
                        // start time as both time arguments.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(packet2, lastprop.GlobalPktIndex, lastprop.dStartTime, lastprop.dStartTime);
                        packet2.UpdateTestResult(TestResult.PASS);

                        List<QIMsg> listprop0x29 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(powerTransfer.qIMsgs, MsgType.P0x29);

                        // At least 5 P0x29 packets gives PASS and links packet1 to the first one,
                        // while 4 gives FAIL. When a P0x29 packet is found below, both this
                        // verdict and the count text are replaced.
                        if (listprop0x29.Count >= 5)
                        {
                            packet1.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(packet1, listprop0x29.First().GlobalPktIndex, listprop0x29.First().dStartTime, listprop0x29.First().dStartTime);
                        }
                        else
                            packet1.UpdateTestResult(TestResult.FAIL);

                        packet1.UpdateTestDesc("Tester sent " + listprop0x29.Count + " PROP packets");

                        //validate response- 8/4/6
                        QIMsg lastcepkt = ObjComm.objhelper.GetExpectedPacketfromPhase(powerTransfer, MsgType.P0x29, 1);
                        // lastcepkt is a P0x29 packet taken from the phase; when none is found,
                        // packet3 becomes Error and packet1 keeps its count verdict.
                        if (lastcepkt != null)
                        {
                            // Both bounds are strict and relative to the control error packet.
                            // With lastprop at 10.000, packets at 12.000 or 18.000 give Error,
                            // while 12.500 passes.
                            if (lastcepkt.dStartTime < (lastprop.dStartTime + 8.000) && lastcepkt.dStartTime > (lastprop.dStartTime + 2.000))
                                packet3.UpdateTestResult(TestResult.PASS);
                            else
                                packet3.UpdateTestResult(TestResult.Error);

                            // The description shows the measured start and both bounds, formatted
                            // with Units.MILLI.
                            packet3.UpdateTestDesc("Tester sent Proprietary/2o packet at " + StaticHelpers.FormatTime(lastcepkt.dStartTime,Units.MILLI) + " Limits[ " + StaticHelpers.FormatTime(lastprop.dStartTime + 2.000, Units.MILLI) + "~" + StaticHelpers.FormatTime(lastprop.dStartTime + 8.000, Units.MILLI) + " ]");

                            // Every P0x29 message in the phase, in list order, goes to the spacing
                            // check, which receives packet3 after its window verdict is set.
                            List<QIMsg> listconseprop0x29 = powerTransfer.qIMsgs.FindAll(x => x.msgType == MsgType.P0x29);
                            //Timing between two consecutive "Prop" packets should be between 3s and 5s from start of packet to start of the next one.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(packet3, listconseprop0x29, 5000, 3000);

                            // Compares the decoded CONTROLERRORTYPE value of the P0x29 packet with
                            // the MsgType.P0x29 enum value. This decides packet1's final verdict,
                            // and a mismatch gives Error rather than FAIL.
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(lastcepkt.iMsgElements, MsgDecodedEnum.CONTROLERRORTYPE);
                            if (qIMsgElement.ParamValue == (int)MsgType.P0x29)
                            {
                                packet1.UpdateTestResult(TestResult.PASS);
                                packet1.UpdateTestDesc("Tester sent " + lastcepkt.msgType.ToString() + " at " + StaticHelpers.FormatTime(lastcepkt.dStartTime, Units.MILLI));
                            }
                            else
                            {
                                packet1.UpdateTestResult(TestResult.Error);
                                packet1.UpdateTestDesc("Tester unable to send Prop 0x29 data packet");
                            }
                        }
                        else
                        {
                            packet3.UpdateTestResult(TestResult.Error);
                            packet3.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }

                        // All three sub-results are added only on this path, each with true; the
                        // other two paths add packet2 alone.
                        qITest.AddTest(packet1, true);
                        qITest.AddTest(packet2, true);
                        qITest.AddTest(packet3, true);
                    }
                    else
                    {
                        packet2.UpdateTestResult(TestResult.Error);
                        packet2.UpdateTestDesc("Tester failed to send Control error Packet .");
                        qITest.AddTest(packet2, true);
                    }
                }
                else
                {
                    // Both failure paths end the same way, with packet2 added as Error and its own
                    // description.
                    packet2.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x29 packets.");
                    packet2.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(packet2, true);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged with the test id and not rethrown; sub-results not yet
                // passed to AddTest are not recorded.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bResult;
        }

        /// <summary>
        /// AddStatusMsgs
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the expectations for ExecuteTestcase's wait: Control_Error numbered 1, then
            // P0x29 numbered 2, each with a received and a not-received text.
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement statusElement1 = new StatusMessageElement(MsgType.Control_Error, false, 1);
            statusElement1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgElements.Add(statusElement1);

            // Uses the same packet type as the looped packet and the validation, so all three must
            // change together.
            StatusMessageElement statusElement2 = new StatusMessageElement(MsgType.P0x29, false, 2);
            statusElement2.strReceivedExpData = "Tester sent Proprietary/2o data packet.";
            statusElement2.strNotreceivedExpData = "Tester yet to send Proprietary/2o data packet, please adjust the coil!";
            statusMsgElements.Add(statusElement2);

            return new StatusMessage(statusMsgElements);
        }
    }
    #endregion TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_005
}
