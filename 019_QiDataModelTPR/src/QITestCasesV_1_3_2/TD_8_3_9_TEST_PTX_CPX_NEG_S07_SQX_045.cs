/*
 * Three test cases that each have the tester send one Specific_Request packet, capture the
 * traffic, and grade both that packet and the reply to it. ExecuteTestcase builds the message
 * bytes, starts the tester, prompts the operator through two coil steps, waits for the packet
 * named by AddStatusMsgs, and stores the captured messages in qIvalidationhelpers. ValidateTest
 * then reads the first captured set and adds two sub-tests to the test's result object. The first
 * two classes send a header from getRandomSrqRequest with one random payload byte, and they pass
 * when no reply comes. The third sends header 0x05 with payload 0x01, and it passes on a
 * Nack_5msto1s or Nack_GT4ms reply. ExecuteTestcase must run before ValidateTest, because the
 * header field and the captured sets are only filled there.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using QiDataModelTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /* Description:
      * "Verify that the Tester sent a Reserved packet"
1.Step: Reserved packet with random payload is sent by the SR.

2.Evaluate responses to Reserved packet is sent due to pre-existing condition per Table 102 or error per Section 8.3.9.1.
*/
    internal class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_045 : iTestCase
    {
        #region Variable
        /// <summary>
        /// Comm configuration used for every tester call; the constructor fills it and the ObjComm
        /// property can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Supplied by the caller before any run: TestId names the service session, and
        /// TestResultObject holds the selection flag and receives every sub-test result.
        /// </summary>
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
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        /// <summary>
        /// ExecuteTestcase adds at most one captured set per run, and ValidateTest only ever reads
        /// the entry at index 0.
        /// </summary>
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
        /// <summary>
        /// Header bytes requested in ExecuteTestcase and read at index 0 by AddStatusMsgs and
        /// ValidateTest. Entries are appended, so after a second run index 0 still holds the first
        /// run's header.
        /// </summary>
        List<byte> ReservedHeader = new List<byte>();
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Variable

        #region Constructor
        /// <summary>
        /// The helper list starts empty, so ValidateTest sees a count of 0 until a capture is
        /// stored.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_045()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Constructor

        #region Functions
        /// <summary>
        /// Start_Service and Stop_Service bracket every call, whether or not the test is selected.
        /// When it is unselected nothing is captured, and ValidateTest later reports NotTested.
        /// Returns false on every path; verdicts come only from ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool breturn = false;
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                //Build decoded structure message
                List<byte> MsgData = new List<byte>() { 32 };
                // One header is requested, and it follows the leading byte 32 in MsgData. AddRange
                // also keeps those bytes in ReservedHeader for later matching.
                ReservedHeader.AddRange(ObjComm.objhelper.getRandomSrqRequest(1, true));
                MsgData.AddRange(ReservedHeader);

                // Random.Next(0, 255) excludes its upper bound, so the payload byte is 0 to 254. A
                // draw of 200 gives MsgData = {32, header bytes, 200}.
                Random randObj = new Random();
                MsgData.Add((byte)randObj.Next(0, 255));
                //Start testing
                ObjComm.StartTestCase_V_1_3(9, CoilType.QI_WPT_CERTIFICATION,
                    SectionID.Common, false, true, MsgData, false, -1, true);
                // The operator is prompted first to place with the QI_WPC coil type and then to
                // change to the certification coil; both happen before the wait.
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.QI_WPC, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ChangeCoil, CoilType.QI_WPT_CERTIFICATION, true, true, false);

                // Waits for the condition built by AddStatusMsgs, with a count of 10 and the
                // one-minute delay. AddStatusMsgs indexes ReservedHeader[0], so it must be called
                // after the AddRange above.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Add messages
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.undefined, CoilType.QI_WPT_CERTIFICATION));

            }
            // Runs even when the test was not selected, so every Start_Service is closed.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return breturn;

        }

        /// <summary>
        /// Grades only the first captured set. After the sub-tests are added, it passes the result
        /// object's current TestResult back through UpdateTestResult. With no capture, the whole
        /// test is marked NotTested with a setup hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool isTestPassed = false;
            if (qIvalidationhelpers.Count > 0)
            {
                //Validate
                isTestPassed = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return isTestPassed;
            
        }
        /// <summary>
        /// Adds sub-test 1 and, when a matching packet exists, sub-test 2 to qITest. Sub-test 1
        /// checks that a Specific_Request carrying the Reserved header was sent after a CFG_Ext1
        /// packet; sub-test 2 grades the reply. Returns false on every path, so callers read the
        /// verdict from qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isTestPassed = false;
            
            QITestResult tSubTest1 = new QITestResult("TD_8_3_9 : Verify Reserved packet", 1);
            QITestResult tSubTest2 = new QITestResult("TD_8_3_9 : Verify the Response of Reserved packet", 2);

            try
            {
                //Add validation for all the messages
                
                QIMsg obj = null;
                // Candidates are scanned in capture order. The first one with the header and a
                // preceding CFG_Ext1 wins and ends the loop, so later matching packets are
                // ignored.
                List<QIMsg> lstmsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Specific_Request);
                foreach (QIMsg item in lstmsgs)
                {
                    QIMsgElement compVal = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.SRQreqSpecificHeader);
                    // Only the first header byte is compared. For example, a header byte of 0x0C
                    // matches a packet whose decoded header value is 12.
                    if (compVal.DecodedVal == ReservedHeader[0] )
                    {
                        QIMsg prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false,
                              MsgType.CFG_Ext1, MsgCategory.Communication, 0, item.iMsgInd);
                        if (prevmsg != null && prevmsg.msgType == MsgType.CFG_Ext1)
                        {
                            obj = item;
                            break;
                        }
                    }
                }

                // Without a match, only sub-test 1 is added, as NotTested, and sub-test 2 is never
                // recorded.
                if (obj != null)
                {
                    //Populate 
                    tSubTest1.UpdateTestResult(TestResult.PASS);
                    // The packet's start time is formatted in milliseconds.
                    tSubTest1.UpdateTestDesc("Tester sent Reserved data packet at " + StaticHelpers.FormatTime(obj.dStartTime, Units.mSec));

                    // Check to make sure the next immediate packet to SRQ/rep is CFG/ep
                    QIMsg prevCFG = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false,
                        MsgType.CFG_Ext1, MsgCategory.Communication, 0, obj.iMsgInd);
                    // The lookup repeats the one made in the matching loop, with the same
                    // arguments and the same message index.
                    if (prevCFG.msgType == MsgType.CFG_Ext1)
                        tSubTest1.UpdateTestDesc("Reserved data packet is sent next immediate to CFG/ep packet");
                    else
                        tSubTest1.UpdateTestDesc("Reserved data packet is not sent next immediate to CFG/ep packet");
                    //Map index
                    ModuleHelperTPR.Map_TestResult_Index_Timing(tSubTest1, obj.GlobalPktIndex, obj.dStartTime, obj.dStopTime);

                    //Update sub test result
                    qITest.AddTest(tSubTest1);

                    //Validate response to SRQ/rep
                    if (obj != null)
                    {
                         // Finds the reply captured after the matched packet, passing Nack_GT4ms
                         // as the decoded kind; the result is null when no reply is found.
                         QIMsg  objresp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, obj,
                            MsgDecodedEnum.Nack_GT4ms);
                        if (objresp != null)
                        {
                            // Nack_NoResp passes, and any of the three timed Nack types gives
                            // Info. For example, a Nack_LT4ms reply gives Info, and any other type
                            // gives NotTested.
                            if (objresp.msgType == MsgType.Nack_NoResp)
                            {
                                tSubTest2.UpdateTestResult(TestResult.PASS);
                            }
                            else if(objresp.msgType == MsgType.Nack_LT4ms || objresp.msgType == MsgType.Nack_5msto1s || objresp.msgType == MsgType.Nack_GT4ms)
                            {
                                tSubTest2.UpdateTestResult(TestResult.Info);
                            }
                            else
                            {
                                tSubTest2.UpdateTestResult(TestResult.NotTested);
                            }
                            // The reply's type name is appended whatever the verdict, so the
                            // report shows what was seen.
                            tSubTest2.UpdateTestDesc("Response for Reserved packet is " + objresp.msgType.ToString());

                            //Map index
                            ModuleHelperTPR.Map_TestResult_Index_Timing(tSubTest2, objresp.GlobalPktIndex, objresp.dStartTime, objresp.dStopTime);
                        }
                        else
                        {
                            // No reply object at all leaves sub-test 2 NotTested rather than
                            // failed.
                            tSubTest2.UpdateTestResult(TestResult.NotTested);
                            tSubTest2.UpdateTestDesc("No response was generated for Reserved packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        tSubTest2.UpdateTestDesc("Tester unable to send Reserved packet ,Verify the setup and rerun");
                        tSubTest2.UpdateTestResult(TestResult.NotTested);
                    }

                    //Update sub test result
                    qITest.AddTest(tSubTest2);

                }
                else
                {
                    // Reached when no Specific_Request with the header follows a CFG_Ext1;
                    // sub-test 1 alone is reported.
                    tSubTest1.UpdateTestDesc("Tester unable to send Reserved data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    tSubTest1.UpdateTestResult(TestResult.NotTested);
                    //Update sub test result
                    qITest.AddTest(tSubTest1);
                }

            }
            catch (Exception ex)
            {
                // Sub-tests added to qITest before the exception stay there, and the rest are
                // lost. The method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.OFF,
                    testCase.TestId + " --> ValidateTest()" + ex);
            }
            return isTestPassed;
        }
        /// <summary>
        /// Builds one wait element: a Specific_Request whose SRQreqSpecificHeader is compared
        /// against ReservedHeader[0], with operator texts for the received and not-received cases.
        /// The StatusMessage is created with a count of 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
           
            List<StatusMessageElement> LstStausMsgs = new List<StatusMessageElement>();
            // Throws if ReservedHeader is still empty, so this method is valid only after the
            // header has been requested.
            StatusMessageElement element = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.SRQreqSpecificHeader, ReservedHeader[0] as int?);
            element.strReceivedExpData = "Tester sent Reserved data packet.";
            element.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";
            LstStausMsgs.Add(element);

            return new StatusMessage(LstStausMsgs, 1);
        }
        #endregion Functions
    }

    /* Description:
   * "Verify the Tester SR response to Reserved packet."
1.Step: Reserved packet with random payload is sent by the SR.

2.Evaluate responses to Reserved packet is sent due to pre-existing condition per Table 102 or error per Section 8.3.9.1.
*/
    internal class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_046 : iTestCase
    {
        #region Variable
        /// <summary>
        /// Comm configuration for this test; the constructor sets it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set before running; TestId and TestResultObject are read in every method.
        /// </summary>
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
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        /// <summary>
        /// Holds the captured sets; only index 0 is graded.
        /// </summary>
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
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Filled in ExecuteTestcase; index 0 is the header matched during validation and in the
        /// wait condition.
        /// </summary>
        List<byte> ReservedHeader = new List<byte>();
        #endregion Variable

        #region Constructor
        /// <summary>
        /// The list starts empty, so an unrun test validates as NotTested.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_046()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Constructor

        #region Functions
        /// <summary>
        /// The sequence matches the test above: leading byte 32, a random header, and one random
        /// payload byte. The method returns false on every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool breturn = false;
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                //Build decoded structure message
                List<byte> MsgData = new List<byte>() { 32 };
                // Appending to the field means a repeated run keeps index 0 from the first run.
                ReservedHeader.AddRange(ObjComm.objhelper.getRandomSrqRequest(1, true));
                MsgData.AddRange(ReservedHeader);

                Random randObj = new Random();
                // The upper bound is exclusive, so the payload byte lies in 0 to 254.
                MsgData.Add((byte)randObj.Next(0, 255));
                //Start testing
                ObjComm.StartTestCase_V_1_3(9, CoilType.QI_WPT_CERTIFICATION,
                    SectionID.Common, false, true, MsgData, false, -1, true);
                // The place prompt comes before the coil change; the wait starts only after both.
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.QI_WPC, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ChangeCoil, CoilType.QI_WPT_CERTIFICATION, true, true, false);
                // AddStatusMsgs reads ReservedHeader[0], which the AddRange above has just filled.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Add messages
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.undefined, CoilType.QI_WPT_CERTIFICATION));

            }
            // Closes the service session on both the selected and unselected paths.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return breturn;

        }

        /// <summary>
        /// Uses the first captured set only; with none captured, it marks NotTested and asks for a
        /// setup check.
        /// </summary>
        public bool ValidateTest()
        {
            bool isTestPassed = false;
            if (qIvalidationhelpers.Count > 0)
            {
                //Validate
                isTestPassed = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return isTestPassed;

        }
        /// <summary>
        /// The first Specific_Request whose header byte equals ReservedHeader[0] and that has a
        /// CFG_Ext1 before it is graded for sending and for its reply. The return value is false on
        /// every path.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isTestPassed = false;

            QITestResult tSubTest1 = new QITestResult("TD_8_3_9 : Verify Reserved packet", 1);
            QITestResult tSubTest2 = new QITestResult("TD_8_3_9 : Verify the Response of Reserved packet", 2);

            try
            {
                //Add validation for all the messages

                QIMsg obj = null;
                // Candidates are scanned in capture order, and the first qualifying packet stops
                // the scan.
                List<QIMsg> lstmsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Specific_Request);
                foreach (QIMsg item in lstmsgs)
                {
                    QIMsgElement compVal = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.SRQreqSpecificHeader);
                    // Compares the decoded header value against the first requested header byte
                    // only.
                    if (compVal.DecodedVal == ReservedHeader[0])
                    {
                        QIMsg prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false,
                              MsgType.CFG_Ext1, MsgCategory.Communication, 0, item.iMsgInd);
                        if (prevmsg != null && prevmsg.msgType == MsgType.CFG_Ext1)
                        {
                            obj = item;
                            break;
                        }
                    }
                }

                // No qualifying packet means only sub-test 1 is added, as NotTested.
                if (obj != null)
                {
                    //Populate 
                    tSubTest1.UpdateTestResult(TestResult.PASS);
                    tSubTest1.UpdateTestDesc("Tester sent Reserved data packet at " + StaticHelpers.FormatTime(obj.dStartTime, Units.mSec));

                    // Check to make sure the next immediate packet to SRQ/rep is CFG/ep
                    QIMsg prevCFG = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false,
                        MsgType.CFG_Ext1, MsgCategory.Communication, 0, obj.iMsgInd);
                    // prevCFG is null-checked before its type is read, so a null lookup picks the
                    // "not sent next immediate" text.
                    if (prevCFG != null && prevCFG.msgType== MsgType.CFG_Ext1)
                        tSubTest1.UpdateTestDesc("Reserved data packet is sent next immediate to CFG/ep packet");
                    else
                        tSubTest1.UpdateTestDesc("Reserved data packet is not sent next immediate to CFG/ep packet");
                    //Map index
                    ModuleHelperTPR.Map_TestResult_Index_Timing(tSubTest1, obj.GlobalPktIndex, obj.dStartTime, obj.dStopTime);

                    //Update sub test result
                    qITest.AddTest(tSubTest1);

                    //Validate response to SRQ/rep
                    if (obj != null)
                    {
                        // The reply to the matched packet, or null if none was captured.
                        QIMsg objresp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, obj,
                           MsgDecodedEnum.Nack_GT4ms);
                        if (objresp != null)
                        {
                            // Nack_NoResp passes; Nack_LT4ms, Nack_5msto1s and Nack_GT4ms give
                            // Info; any other type gives NotTested.
                            if (objresp.msgType == MsgType.Nack_NoResp)
                            {
                                tSubTest2.UpdateTestResult(TestResult.PASS);
                            }
                            else if (objresp.msgType == MsgType.Nack_LT4ms || objresp.msgType == MsgType.Nack_5msto1s || objresp.msgType == MsgType.Nack_GT4ms)
                            {
                                tSubTest2.UpdateTestResult(TestResult.Info);
                            }
                            else
                            {
                                tSubTest2.UpdateTestResult(TestResult.NotTested);
                            }
                            // Records the reply type for every verdict.
                            tSubTest2.UpdateTestDesc("Response for Reserved packet is " + objresp.msgType.ToString());

                            //Map index
                            ModuleHelperTPR.Map_TestResult_Index_Timing(tSubTest2, objresp.GlobalPktIndex, objresp.dStartTime, objresp.dStopTime);
                        }
                        else
                        {
                            // A missing reply is reported as NotTested with a setup hint.
                            tSubTest2.UpdateTestResult(TestResult.NotTested);
                            tSubTest2.UpdateTestDesc("No response was generated for Reserved packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        tSubTest2.UpdateTestDesc("Tester unable to send Reserved packet ,Verify the setup and rerun");
                        tSubTest2.UpdateTestResult(TestResult.NotTested);
                    }

                    //Update sub test result
                    qITest.AddTest(tSubTest2);

                }
                else
                {
                    // The only sub-test added when no Reserved packet follows a CFG_Ext1.
                    tSubTest1.UpdateTestDesc("Tester unable to send Reserved data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    tSubTest1.UpdateTestResult(TestResult.NotTested);
                    //Update sub test result
                    qITest.AddTest(tSubTest1);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception with the test id; sub-tests added earlier remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.OFF,
                    testCase.TestId + " --> ValidateTest()" + ex);
            }
            return isTestPassed;
        }
        /// <summary>
        /// One wait element for a Specific_Request header equal to ReservedHeader[0]; it throws if
        /// the header list is empty.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> LstStausMsgs = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.SRQreqSpecificHeader, ReservedHeader[0] as int?);
            element.strReceivedExpData = "Tester sent Reserved data packet.";
            element.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";
            LstStausMsgs.Add(element);

            return new StatusMessage(LstStausMsgs, 1);
        }
        #endregion Functions
    }

    /* Description:
   * "Verify the tester SR responses to SRQ/RePing packet"
1.Step:Send "SRQ/RePing data packet"  as stated here 00000101

2.Validated the corresponding responses as per the Table 102.
Note:This test requires that the PTx and PRx prerequisite tests have been run and passed.
*/
    internal class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_006 : iTestCase
    {
        #region Variable
        /// <summary>
        /// Comm configuration for this test; the constructor sets it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set before running; TestId and TestResultObject are read in every method.
        /// </summary>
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
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        /// <summary>
        /// Holds the captured sets; only the set at index 0 is validated.
        /// </summary>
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
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Variable

        #region Constructor
        /// <summary>
        /// The list starts empty; this class keeps no header field because its header and payload
        /// are fixed.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_006()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Constructor

        #region Functions
        /// <summary>
        /// Start_Service and Stop_Service bracket every call, selected or not. Returns false on
        /// every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool breturn = false;
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                //Build decoded structure message
                List<byte> MsgData = new List<byte>();
                // Replaces the empty list with the bytes EnumDecodeV_1_3 gives for the RePing
                // attempt. It then appends header 0x05 and payload 0x01, the exact pair
                // ValidateTest looks for.
                MsgData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.AttemptSpecificRequestRePingResponseOnBpp);
                MsgData.Add(0x05);
                MsgData.Add(0x01);

                //Start testing
                ObjComm.StartTestCase_V_1_3(9, CoilType.QI_WPT_CERTIFICATION,
                    SectionID.Common, false, true, MsgData, false, -1, true);
                // Operator prompts run in order: place first, then change to the certification
                // coil.
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.QI_WPC, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ChangeCoil, CoilType.QI_WPT_CERTIFICATION, true, true, false);
                // Waits using the condition from AddStatusMsgs, with a count of 10 and the
                // one-minute delay.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Add messages
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.undefined, CoilType.QI_WPT_CERTIFICATION));

            }
            // Runs on both paths, so the session is always closed.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return breturn;

        }

        /// <summary>
        /// Grades the first captured set; with none captured, the test is marked NotTested.
        /// </summary>
        public bool ValidateTest()
        {
            bool isTestPassed = false;
            if (qIvalidationhelpers.Count > 0)
            {
                //Validate
                isTestPassed = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return isTestPassed;
        }
        /// <summary>
        /// Finds the first Specific_Request with header 0x05 and payload 0x01 that has a CFG_Ext1
        /// before it. Sub-test 1 records that the packet was sent, and sub-test 2 grades the reply.
        /// Returns false on every path.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isTestPassed = false;


            string strCaseDesc1 = "TD_8_3_9 : Verify Specific Request/rep packet";
            string strCaseDesc2 = "TD_8_3_9 : Verify the Response of Specific Request/rep packet";

            QITestResult tSubTest1 = new QITestResult(strCaseDesc1, 1);
            QITestResult tSubTest2 = new QITestResult(strCaseDesc2, 2);
            try
            {
                //Add validation for all the messages

                QIMsg obj = null;
                List<QIMsg> lstmsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Specific_Request);
                foreach (QIMsg item in lstmsgs)
                {
                    QIMsgElement compVal = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.SRQreqSpecificHeader);
                    // The payload element is read next to the header so that both can be matched
                    // on the same packet.
                    QIMsgElement payload = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Payload);
                    // Both values must match exactly; for example, header 0x05 with payload 0x02
                    // is skipped.
                    if (compVal.DecodedVal == 0x05 && payload.DecodedVal == 0x01)
                    {
                        QIMsg prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false,
                              MsgType.CFG_Ext1, MsgCategory.Communication, 0, item.iMsgInd);
                        if (prevmsg != null && prevmsg.msgType == MsgType.CFG_Ext1)
                        {
                            obj = item;
                            break;
                        }
                    }
                }

                if (obj != null)
                {
                    // Re-reads the matched packet's elements for the report.
                    QIMsgElement compVal = ObjComm.objhelper.GetQIdecodedElement(obj.iMsgElements, MsgDecodedEnum.SRQreqSpecificHeader);
                    QIMsgElement payload = ObjComm.objhelper.GetQIdecodedElement(obj.iMsgElements, MsgDecodedEnum.Payload);
                    // The loop above accepts only 0x05 with 0x01, so any packet chosen there takes
                    // the PASS branch here.
                    if (compVal.DecodedVal == 0x05 && payload.DecodedVal == 0x01)
                    {
                        //Populate 
                        tSubTest1.UpdateTestResult(TestResult.PASS);
                        // ToString("X") prints the payload in hex without padding, so a value of 1
                        // is shown as "0x1".
                        tSubTest1.UpdateTestDesc("Tester sent SRQ/rep data packet with payload as 0x" + payload.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(obj.dStartTime, Units.mSec));
                    }
                    else
                    {
                        tSubTest1.UpdateTestResult(TestResult.NotTested);
                        tSubTest1.UpdateTestDesc("Tester unable to send SRQ/rep data packet.");
                    }

                    //Map index
                    ModuleHelperTPR.Map_TestResult_Index_Timing(tSubTest1, obj.GlobalPktIndex, obj.dStartTime, obj.dStopTime);

                    // Check to make sure the next immediate packet to SRQ/rep is CFG/ep
                    QIMsg prevCFG = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false,
                        MsgType.CFG_Ext1, MsgCategory.Communication, 0, obj.iMsgInd);
                    // Same lookup and arguments as in the matching loop.
                    if (prevCFG.msgType == MsgType.CFG_Ext1)
                        tSubTest1.UpdateTestDesc("SRQ/rep data packet is sent next immediate to CFG/ep packet");
                    else
                        tSubTest1.UpdateTestDesc("SRQ/rep data packet is not sent next immediate to CFG/ep packet");

                    //Update sub test result
                    qITest.AddTest(tSubTest1);

                    //Validate response to SRQ/rep
                    if (obj != null)
                    {
                        // Looks up the reply to the matched packet, passing Nack_GT4ms as the
                        // decoded kind; the result is null when nothing was captured.
                        QIMsg objresp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, obj,
                           MsgDecodedEnum.Nack_GT4ms);
                        if (objresp != null)
                        {
                            // The grading here differs from the Reserved tests: Nack_5msto1s or
                            // Nack_GT4ms pass, Nack_LT4ms or Nack_NoResp give Info, and any other
                            // type gives NotTested.
                            if (objresp.msgType == MsgType.Nack_5msto1s || objresp.msgType == MsgType.Nack_GT4ms)
                            {
                                tSubTest2.UpdateTestResult(TestResult.PASS);
                            }
                            else if (objresp.msgType == MsgType.Nack_LT4ms || objresp.msgType == MsgType.Nack_NoResp)
                            {
                                tSubTest2.UpdateTestResult(TestResult.Info);
                            }
                            else
                            {
                                tSubTest2.UpdateTestResult(TestResult.NotTested);
                            }
                            // The reply type name is appended for every verdict.
                            tSubTest2.UpdateTestDesc("Response for SRQ/rep packet is " + objresp.msgType.ToString());

                            //Map index
                            ModuleHelperTPR.Map_TestResult_Index_Timing(tSubTest2, objresp.GlobalPktIndex, objresp.dStartTime, objresp.dStopTime);

                        }
                        else
                        {
                            // A missing reply leaves sub-test 2 NotTested.
                            tSubTest2.UpdateTestResult(TestResult.NotTested);
                            tSubTest2.UpdateTestDesc("No response was generated for SRQ/rep packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        tSubTest2.UpdateTestDesc("Tester unable to send SRQ/rep packet ,Verify the setup and rerun");
                        tSubTest2.UpdateTestResult(TestResult.NotTested);
                    }


                    //Update sub test result
                    qITest.AddTest(tSubTest2);

                }
                else
                {
                    // Only sub-test 1 is added when no 0x05/0x01 packet follows a CFG_Ext1.
                    tSubTest1.UpdateTestDesc("Tester unable to send SRQ/rep data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    tSubTest1.UpdateTestResult(TestResult.NotTested);
                    //Update sub test result
                    qITest.AddTest(tSubTest1);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception with the test id; results added before it stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.OFF,
                    testCase.TestId + "  --> ValidateTest()" + ex);
            }
            return isTestPassed;
        }
        /// <summary>
        /// One wait element that watches the Payload element of a Specific_Request, with null as
        /// its expected value; the StatusMessage is created with a count of 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            
            List<StatusMessageElement> LstStausMsgs = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.Payload, null);
            element.strReceivedExpData = "Tester sent SRQ/RePing data packet.";
            element.strNotreceivedExpData = "Tester yet to send SRQ/RePing data packet, please adjust the coil!";
            LstStausMsgs.Add(element);

            return new StatusMessage(LstStausMsgs, 1);
        }
        #endregion Functions
    }


}
