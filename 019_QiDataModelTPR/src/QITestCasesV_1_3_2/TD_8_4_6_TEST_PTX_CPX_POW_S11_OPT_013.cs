/*
 * Drives the tester to loop a Strength Request based packet carrying the value 196, then grades
 * the captured Proprietary/16 traffic for a power-transfer compliance case. ExecuteTestcase queues
 * that packet, starts the power-transfer section, prompts the user to attach and then remove the
 * Auto coil, waits for the messages described by AddStatusMsgs, and stores the capture as a
 * QIvalidationhelper. ValidateTest must run after it: it reads the first stored helper and fills
 * three numbered sub-results (packet, Control Error, timing) on the case's result object. The
 * value 196 is used both when the packet is built and when the reply is checked, so the two must
 * change together.
 */
using AppFrameWork;

using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase; an instance keeps the capture from ExecuteTestcase in
    /// qIvalidationhelpers until ValidateTest reads it.
    /// </summary>
    class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_013: iTestCase
    {
        public TestCaseDetails testCase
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
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// ValidateTest reads only element 0, so captures appended by later ExecuteTestcase calls
        /// on the same instance are not used there.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set { _qivalidation = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Takes the comm config from QI_TesterCommCfg.GetTesterCommCfgObject and starts with an
        /// empty helper list, which ValidateTest treats as nothing captured.
        /// </summary>
        public TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_013()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        ///Once Communication established followed by Digipings BSUT Send strength request packet with send more data bit reset.
        /// Test equipment will transition to power transfer phase and reply with a data packet
        /// with control bit set to 1 indicating the same packet should be transmitted back to the test equipment. (Proprietary/16)
        /// BSUT sends 5 Proprietary/16 packet in a loop with a gap of 5000ms.
        /// TestEquipment replies with Proprietary/16 Packet back to BSUT.
        /// BSUT aborts and restarts to Support Identification and Configuration phase by sending a Control Error packet
        /// when received a data packet without control bit set to indicate the re transmit of first packet but incorrect payload.
        /// The communication is re-established by a second digital ping, strength request packet, and data packet after the timeout.
        /// Test equipment will verify that BSUT restarted to digital ping by sending a Control Error Packet.
        /// BSUT measures the time between the transmissions of two consecutive Proprietary/16 packets to 5000 ms. @CoilSystem.Car.
        /// BSUT measures the time between the transmissions of Prop and Ctrl Error packet 3000 ms @CoilSystem.Car
        /// </summary>
        /// <returns></returns>
        public Boolean ExecuteTestcase()
        {
            bool rval = false;

            // Start_Service and Stop_Service bracket the run with the same TestId, and
            // Stop_Service is reached whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId);


            // An unselected case sends no tester traffic and leaves qIvalidationhelpers empty, so
            // ValidateTest later reports FAIL with the setup hint.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> pkts = new List<QiPacket>();
                // The third argument 196 is the same value given to UpdatePayload and compared
                // with Prop_identifier in ValidateTest; the failure text there names it 0xC4. Keep
                // all three in step.
                QiPacket pack = new QiPacket(enumMsgDecodedIndex.Strength_Request.DBL(), (byte)0, 196, 0, false, false);
                pack.payload = new List<byte>();
                pack.payload.AddRange(ObjComm.objhelper.UpdatePayload(196));
                pack.PreambleCount = 0;
                pack.enableRandomPayload = true;
                pkts.Add(pack);
                // The previous case is cleared and the packet list is queued in Configuration mode
                // before StartTestCase_V_1_3 is called, so the list is already set when the
                // power-transfer section starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Configuration, pkts);
                ObjComm.StartTestCase_V_1_3((Int32)enumTestParams.CoilTestMode, CoilType.Auto, SectionID.SUP_Power_Transfer, false, false, null, false, -1, true, 0);
                // Attach comes before Remove, and both prompts finish before the wait, so message
                // collection follows the user's coil handling.
                ObjComm.Pol_UserInteractions(TestAction.Attach, CoilType.Auto);
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Auto);

                // The return value of the wait is not checked, so the capture from Getupdatedmsgs
                // is stored even if not every expected message arrived.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Tagged as the PowerTransfer subtest on the Auto coil; ValidateTest reads its
                // QIPhaseControl.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PowerTransfer, CoilType.Auto));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return rval;
        }

        /// <summary>
        /// Grades the first captured helper into testCase.TestResultObject. With no capture it
        /// writes FAIL and a re-run hint instead.
        /// </summary>
        public Boolean ValidateTest()
        {
            bool rval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                rval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once the sub-results have been added, the parent's current TestResult is passed
                // back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return rval;
        }

        /// <summary>
        /// Builds three numbered sub-results. It adds all three to qITest only when both the phase
        /// and the Control Error packet are found; otherwise it adds just sub-result 2, marked
        /// FAIL.
        /// </summary>
        public Boolean ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean rval = false;
            QITestResult testCase1 = new QITestResult("TD_8_4_6 : Verify Proprietary/16 Packet", 1);
            QITestResult testCase2 = new QITestResult("TD_8_4_6 : Verify Control Error Packet", 2);
            QITestResult testCase3 = new QITestResult("TD_8_4_6 : Measure timing of Proprietary packet ", 3);
            try
            {
                // Looks up the phase in the capture by Proprietary_16. A null result means no such
                // phase was found and leads to the final else.
                var PowerTransfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase, 0, 0, MsgType.Proprietary_16);
                if (PowerTransfer != null)
                {
                    // The Control Error packet in that phase; its dStartTime is the reference
                    // point for the timing window checked below.
                    var tester_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransfer, MsgType.Control_Error, 1);
                    if (tester_msg != null)
                    {
                        testCase2.Map_TestResult_Index_Timing(tester_msg.GlobalPktIndex, tester_msg.dStartTime, tester_msg.dStartTime);
                        testCase2.UpdateTestResult(TestResult.PASS);

                        // Counts the Proprietary/16 packets in the phase. Five or more gives PASS
                        // and anchors sub-result 1 at the first packet, fewer gives Warning.
                        // prop.First() is reached only when Count is at least 5, so the list is
                        // not empty there.
                        var prop = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PowerTransfer.qIMsgs, MsgType.Proprietary_16);

                        if (prop.Count >= 5)
                        {
                            testCase1.Map_TestResult_Index_Timing(prop.First().GlobalPktIndex, prop.First().dStartTime, prop.First().dStartTime);
                            testCase1.UpdateTestResult(TestResult.PASS);
                        }
                        else
                            testCase1.UpdateTestResult(TestResult.Warning);
                        // This count-based verdict and text stay only when no reply packet is
                        // found; otherwise the identifier check below overwrites both.
                        testCase1.UpdateTestDesc("Tester sent " + prop.Count.ToString() + " PROP packets");

                        var prop_Reply = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransfer, MsgType.Proprietary_16, 1);
                        if (prop_Reply != null)
                        {
                            // The reply must fall strictly between Control Error time + 2 and + 8.
                            // For example, with the Control Error at 100 the window is 102 to 108:
                            // a reply at 105 passes, while 102 or 108 fails because both bounds
                            // are exclusive.
                            if (prop_Reply.dStartTime < tester_msg.dStartTime + 8 && prop_Reply.dStartTime > tester_msg.dStartTime + 2)
                                testCase3.UpdateTestResult(TestResult.PASS);
                            else
                                testCase3.UpdateTestResult(TestResult.FAIL);
                            testCase3.UpdateTestDesc("Tester sent Proprietary/16 packet at " +
                                prop_Reply.dStartTime.FormatTime(Units.MILLI) + " Limits[ " +
                                (tester_msg.dStartTime + 2).FormatTime(Units.MILLI) + "~" +
                                (tester_msg.dStartTime + 8).FormatTime(Units.MILLI) + " ]");

                            // Every Proprietary/16 packet of the phase, in list order, is handed
                            // with testCase3 to ValidateConsecutivePacketTiming along with 5000
                            // and 3000.
                            var prop_interval = PowerTransfer.qIMsgs.FindAll(x => x.msgType == MsgType.Proprietary_16);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(testCase3, prop_interval, 5000, 3000);
                            // The reply's decoded Prop_identifier must equal 196, the value queued
                            // in ExecuteTestcase. A mismatch turns sub-result 1 to FAIL even if
                            // five packets were counted.
                            var matchedElements = ObjComm.objhelper.GetQIdecodedElement(prop_Reply.iMsgElements, MsgDecodedEnum.Prop_identifier);
                            if (matchedElements.ParamValue == 196)
                            {
                                testCase1.UpdateTestResult(TestResult.PASS);
                                testCase1.UpdateTestDesc("Tester sent " + prop_Reply.msgType.ToString() + " at " + prop_Reply.dStartTime.FormatTime(Units.MILLI));
                            }
                            else
                            {
                                testCase1.UpdateTestResult(TestResult.FAIL);
                                testCase1.UpdateTestDesc("Tester unable to send Prop 0xC4 data packet");
                            }
                        }
                        else
                        {
                            // With no reply packet, timing fails, while sub-result 1 keeps its
                            // count-based verdict.
                            testCase3.UpdateTestResult(TestResult.FAIL);
                            testCase3.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }
                        // Added in order 1, 2, 3, so reports list the packet check first.
                        qITest.AddTest(testCase1);
                        qITest.AddTest(testCase2);
                        qITest.AddTest(testCase3);
                    }
                    else
                    {
                        // The phase was found but it has no Control Error packet, so only
                        // sub-result 2 is reported.
                        testCase2.UpdateTestResult(TestResult.FAIL);
                        testCase2.UpdateTestDesc("Tester failed to send Control error Packet .");
                        qITest.AddTest(testCase2);
                    }
                }
                else
                {
                    // No matching phase was found, so only sub-result 2 is reported and the packet
                    // and timing checks are skipped.
                    testCase2.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0xC4 packets.");
                    testCase2.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(testCase2);
                }
            }
            catch (Exception Ex)
            {
                // Any exception is logged at Info level with the TestId. Sub-results not yet added
                // to qITest are dropped and rval is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateTest()" + Ex);
            }
            return rval;

        }

        /// <summary>
        /// Describes what waitforvalidMsgs looks for: a Control Error element numbered 1, then a
        /// Proprietary/16 element numbered 2, each with text for the received and not-yet-received
        /// states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessageElement = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement;
            statusMessageElement = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Control_Error_Packet);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMessageElement.Add(statusMessageElement);
            statusMessageElement = new StatusMessageElement(MsgType.Proprietary_16, false, 2, MsgDecodedEnum.Control_Error_Packet);
            statusMessageElement.strReceivedExpData = "Tester sent Proprietary/16 data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send Proprietary/16 data packet, please adjust the coil!";
            lstStatusMessageElement.Add(statusMessageElement);

            // The 2 passed here equals the number of elements in the list.
            return new StatusMessage(lstStatusMessageElement, 2);
        }
    }
}
