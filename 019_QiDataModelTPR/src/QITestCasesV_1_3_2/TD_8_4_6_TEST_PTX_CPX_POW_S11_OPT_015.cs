/*
 * Runs one optional PTX power-transfer test on the primary coil, in which the tester loops a
 * packet headed by a randomly chosen reserved message type, and then judges the captured traffic.
 * ExecuteTestcase picks the reserved type into randomReservedPacket, builds and loops the packet,
 * starts the run, prompts the operator to remove and place the device, waits for the messages
 * listed by AddStatusMsgs and stores the capture. ValidateTest then reads the first stored capture
 * and records three sub-results: a Control_Error in the power phase, at least five reserved
 * packets, and the timing of the first reserved packet after that Control_Error.
 */
using TelroTraTPR;
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Linq;
using System;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// TD_8_4_6  Verify Reserved Packet - PTX -  Optional.
    /// </summary>
    class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_015 : iTestCase
    {
        #region public/private members

        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest runs; both read TestId and
        /// TestResultObject from it with no null check.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Communication Configuration class instance
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Test case instance
        /// </summary>
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Starts empty, so First() on it throws InvalidOperationException until ExecuteTestcase
        /// replaces it with the chosen reserved type.
        /// </summary>
        private List<MsgType> randomReservedPacket = new List<MsgType>();

        #endregion public/private members

        #region public virtual functions

        /// <summary>
        /// Constructor to TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_015 test case.
        /// </summary>
        public TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_015()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Created here so that ValidateTest can read Count even when ExecuteTestcase skipped
            // the run.
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region iTestCaseAPI public functions implementation

        /// <summary>
        /// Test execution fuctnion which will call corresponding BSUT API and read the messages for validation in Validatetest
        /// </summary>
        public Boolean ExecuteTestcase()
        {
            bool testStatus = false;
            ObjComm.Start_Service(testCase.TestId);
            // An unselected test skips all tester work and leaves qIvalidationhelpers empty, so
            // ValidateTest then reports Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // One reserved type is requested. Its first element is the packet header below and
                // the second awaited message in AddStatusMsgs.
                randomReservedPacket = ObjComm.objhelper.getRandomReservedPacket(1);
                

                List<QiPacket> lstPpackets = new List<QiPacket>();
                QiPacket pdata = new QiPacket(5, (byte)0, (byte)randomReservedPacket.First(), (byte)0, false, false);
                // The payload is built by UpdatePayload for the same header byte that the packet
                // carries.
                pdata.payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomReservedPacket.First()));
                pdata.PreambleCount = 0;
                pdata.enableRandomPayload = true;
                pdata.enableRandomReservedPayload = true;
                lstPpackets.Add(pdata);




                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The one-packet list is loaded for PTX mode after ClearPrevTestCase and before
                // StartTestCase_V_1_3.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.PTX, lstPpackets);

                ObjComm.StartTestCase_V_1_3((int)ModeFieldValues.PTX, CoilType.PRIMARY, SectionID.SEC10, false, false, null, false, -1, true, 0, false, false, -1);

                ObjComm.Pol_UserInteractions(TestAction.RemovePositive, CoilType.PRIMARY, true, true);

                ObjComm.Pol_UserInteractions(TestAction.positive, CoilType.PRIMARY, true, true);

                /// This function will wait until all the required/ valid messages come.
                ObjComm.waitforvalidMsgs(typeof(DataReapeatedPacket), 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages gathered during the wait (limit 120) are stored as subtest a on the
                // primary coil; ValidateTest reads only this first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.a, CoilType.PRIMARY));
            }

            ObjComm.Stop_Service(testCase.TestId);
            // testStatus is never changed here, so the method returns false on every path;
            // outcomes go into the result objects.
            return testStatus;
        }

        /// <summary>
        /// Validation function method implementation for the test case "TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_015".
        /// </summary>

        public bool ValidateTest()
        {
            bool testStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only index 0 is validated, and the overall result is then passed back to
                // UpdateTestResult with its own current TestResult value.
                testStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return testStatus;
        }

        /// <summary>
        /// Validation function method implementation for the test case "TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_015".
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var TestStatus = false;
            var TD_8_4_6 = new QITestResult("TD_8_4_6 : Verify Reserved Packet", 1);
            var TD_9_3_4 = new QITestResult("TD_8_4_6 : Verify Control Error Packet", 2);
            var TD_8_4_6_timming = new QITestResult("TD_8_4_6 : Measure timing of Reserved packet ", 3);
            try
            {
                // A null result, meaning no power phase was found, leads to the final else branch,
                // which adds only the Control_Error sub-result as Invalid.
                var maxPkt = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper,Phase_Type.POW, MsgType.Extended_Identification);
                if (maxPkt != null)
                {
                    // Matching is by name: any message whose msgType string contains "Reserved"
                    // counts.
                    var lowermsgs = maxPkt.qIMsgs.FindAll(x => x.msgType.ToString().Contains("Reserved"));
                    var exceptedPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(maxPkt, MsgType.Control_Error, 1);
                    if (exceptedPacket != null)
                    {
                        TD_9_3_4.Map_TestResult_Index_Timing(exceptedPacket.GlobalPktIndex, exceptedPacket.dStartTime, exceptedPacket.dStartTime);
                        TD_9_3_4.UpdateTestResult(TestResult.PASS);

                        // Five or more reserved packets pass, while four give FAIL. The first
                        // packet's index and time are mapped only when the check passes.
                        if (lowermsgs.Count >= 5) 
                        {
                            TD_8_4_6.Map_TestResult_Index_Timing(lowermsgs.First().GlobalPktIndex, lowermsgs.First().dStartTime, lowermsgs.First().dStartTime);
                            TD_8_4_6.UpdateTestResult(TestResult.PASS);
                        }
                        else
                            TD_8_4_6.UpdateTestResult(TestResult.FAIL);
                        TD_8_4_6.UpdateTestDesc("Tester sent " + lowermsgs.Count + " Reserved packets");
                      
                        if (lowermsgs.Count > 0)
                        {

                            // The first reserved packet must start strictly between 2 and 8 after
                            // the Control_Error. With Control_Error at 100, a start at 105 passes,
                            // and a start at exactly 102 or 108 gives Invalid rather than FAIL.
                            if (lowermsgs.First().dStartTime < exceptedPacket.dStartTime + 8 && lowermsgs.First().dStartTime > exceptedPacket.dStartTime + 2)
                                TD_8_4_6_timming.UpdateTestResult(TestResult.PASS);
                            else
                                TD_8_4_6_timming.UpdateTestResult(TestResult.Invalid);

                            TD_8_4_6_timming.UpdateTestDesc("Tester sent Reserved packet at " + lowermsgs.First().dStartTime.FormatTime() + " Limits[ " + (exceptedPacket.dStartTime + 2).FormatTime() + "~" + (exceptedPacket.dStartTime + 8).FormatTime() + " ]");
                            // The whole reserved list, with 5000 and 3000, goes to
                            // ValidateConsecutivePacketTiming, which works on the same timing
                            // result.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(TD_8_4_6_timming, lowermsgs, 5000, 3000);
                        }
                        else
                        {
                            TD_8_4_6_timming.UpdateTestResult(TestResult.Invalid);
                            TD_8_4_6_timming.UpdateTestDesc("Tester failed to send Reserved Packet .");
                        }

                        // All three sub-results are added only on this path; the other branches
                        // add only the Control_Error one.
                        qITest.AddTest(TD_8_4_6);
                        qITest.AddTest(TD_9_3_4);
                        qITest.AddTest(TD_8_4_6_timming);
                    }
                    else
                    {
                        TD_9_3_4.UpdateTestResult(TestResult.Invalid);
                        TD_9_3_4.UpdateTestDesc("Tester failed to send Control error Packet .");
                        qITest.AddTest(TD_9_3_4);
                    }
                }
                else
                {
                    TD_9_3_4.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Random Reserved Packets packets.");
                    TD_9_3_4.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(TD_9_3_4);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged. Sub-results added before it stay in qITest, and the
                // caller still gets false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return TestStatus;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> status = new List<StatusMessageElement>();
            StatusMessageElement status_MS_CP_relatd = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.NONE);
            status_MS_CP_relatd.strReceivedExpData = "Tester establishes Communication with BSUT.";
            status_MS_CP_relatd.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            status.Add(status_MS_CP_relatd);

            // Reads randomReservedPacket.First(), so this must run after ExecuteTestcase picks the
            // type; on the initial empty list it throws.
            StatusMessageElement status_PowerTransferPhase = new StatusMessageElement(randomReservedPacket.First(), false, 2, MsgDecodedEnum.NONE);
            status_PowerTransferPhase.strReceivedExpData = $"Tester sent {randomReservedPacket.First()} data packet.";
            status_PowerTransferPhase.strNotreceivedExpData = $"Tester yet to send {randomReservedPacket.First()} data packet, please adjust the coil!";
            status.Add(status_PowerTransferPhase);
            
            return new StatusMessage(status, 2);
        }

        #endregion

        #endregion
    }
}
