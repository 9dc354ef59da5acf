/*
 * Runs one FOD data packet check on a captured negotiation phase. The constructor gets the tester
 * communication object and sets a phase-check flag reached through ModuleHelperTPT.
 * ExecuteTestcase wraps the captured messages in a validation helper, which ValidateTest then
 * reads. So ExecuteTestcase must run first, or validation reports Error. Validation takes the
 * phase that GetMaxPhaseMsgs returns for negotiation and FOD_Status. It keeps the FOD packets
 * logged before the transition request, sorts them by FOD type and adds qf, rf and overall
 * sub-results to the test object.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.StaticHelpers;

namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    public class TD_8_3_7_TEST_PRX_CPX_NEG_S07_FOD_004 : iTestCase
    {
        #region Information
        // HTML Report Ref  Doc : 63336_TPT_Test_Source_File_Parameters : Column α-1
        //TestCase Desc: Verify FOD data packets
        //Pre Condition: a.      DUT is placed on the in TPT
        //                  b.      TPT Communication is established(A instance of BRIVATRA_QiCtrlLib has been created and is idle)
        //                  c.      Power transmitter is programmed with the test source files.
        //                  d.      PRx negotiation request is configured with TPT QI_V1.2.x CRC code(0x1B4C)
        //                  e.      All the setup connections are made according to TPT manual.
        //                  f.      The no. of PTx negotiation attempts is configured to 5(Default).The sole purpose of negotiation control coefficient is to control PTx. The def
        //                          efault value for this purpose is five. TPT supports as many as fifteen successive negotiation attempts.
        //                  g.      The default communication timeout is set to 5 minutes
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled only by ExecuteTestcase and read by ValidateTest; only index 0 is ever validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set{ _qivalidation = value; } }

        /// <summary>
        /// The negPhaseCheck flag is set on an object outside this instance, so it stays set for
        /// any other code that reads it.
        /// </summary>
        public TD_8_3_7_TEST_PRX_CPX_NEG_S07_FOD_004()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        #endregion

        #region ExecuteTestcase
        /// <summary>
        /// Start_Service and Stop_Service run whether or not the case is selected. An unselected
        /// case adds no helper, so ValidateTest takes its Error branch.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool Result = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Step-1: Trigger the procedure
                ObjComm.startTestCase_V201(SectionID_V201.Compliance_Test_EPP_Sec3_8_3_X, 3, 1, CoilType.EPPCoil);
                // Step-2: Wait for the message object(or Valid QI messages)
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay,ObjComm.iFWmsupdateCount,AddStatusMsgs());
                // Wraps the messages gathered after the wait, tagged with the QF subtest and the
                // result's coil type; this is the only place the list grows.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QF, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return Result;
        }
        #endregion

        #region Validate Test
        public bool ValidateTest()
        {
            bool Result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                Result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back whatever result the overload left on the test object, so a failure
                // or Error set there is what the case ends with.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return Result;
        }
        // Doc : 63336_TPT_Test_Source_File_Parameters : Column α-1
        // From: 63336_TestCaseArchitecture 1.3.1, 1.3.2, 1.3.3
        public bool ValidateTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Result = false;
            // The trailing numbers order the sub-results: itest1 carries type errors and missing
            // packets, itest2 carries FOD/qf and itest3 carries FOD/rf.
            QITestResult itest1 = new QITestResult("TD_8_3_7 : Verify FOD data packet",1);
            QITestResult itest2 = new QITestResult("TD_8_3_7 : Verify FOD/qf packets",2);
            QITestResult itest3 = new QITestResult("TD_8_3_7 : Verify FOD/rf packets", 3);
            try
            {
                //Get the max negotiation phases from list of Transitionphases
                QIPhaseControl initiaBidPwrPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Ntg, MsgType.FOD_Status, false);

                if (initiaBidPwrPhase != null)
                {
                    // When the transition request is present, only FOD packets that start before
                    // it count; otherwise every FOD packet in the phase does. For example, with
                    // the request at 2.0 s, packets at 1.5 s and 2.3 s leave only the 1.5 s
                    // packet.
                    QIMsg default_srq = initiaBidPwrPhase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ).DecodedVal == (double)QIdefaultMsgIDs.TransitiontoNeg);
                    List<QIMsg> tempMsgs = default_srq != null ? initiaBidPwrPhase.qIMsgs.FindAll(x => x.msgType == MsgType.FOD_Status && x.dStartTime < default_srq.dStartTime) : initiaBidPwrPhase.qIMsgs.FindAll(x => x.msgType == MsgType.FOD_Status);
                    //Find the number of fod  packet messages
                    if (tempMsgs.Count > 0)
                    {
                        // Maps itest2 to the whole phase, from the first message's index and start
                        // to the last message's stop, before any FOD/qf packet is known.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest2, initiaBidPwrPhase.qIMsgs.First().GlobalPktIndex, initiaBidPwrPhase.qIMsgs.First().dStartTime, initiaBidPwrPhase.qIMsgs.Last().dStopTime, "");

                        QIMsg qfpkt = null;
                        QIMsg rfpkt = null;
                        QIMsg otherpkt = null;
                        // Later packets of the same type replace earlier ones, so the last qf and
                        // last rf are reported. Any type other than 0 or 1 ends validation at
                        // once. For example, qf then a type 2 packet adds only a FAIL itest1 and
                        // returns, and the earlier qf is never reported.
                        foreach (var item in tempMsgs)
                        {
                            var ele = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.FODType);
                            if (ele.DecodedVal == 0)
                                qfpkt = item;
                            else if (ele.DecodedVal == 1)
                                rfpkt = item;
                            else
                            {
                                otherpkt = item;
                                itest1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest1, otherpkt, $"Type field set to {ele.DecodedVal} in FOD data packet at {StaticHelpers.FormatTime(otherpkt.dStartTime)}");
                                testobj.AddTest(itest1);
                                return false;
                            }
                        }
                        // Collects the text for whichever types are missing; it becomes itest1's
                        // description.
                        string failure = "";

                        if (qfpkt != null)
                        {
                            itest2.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest2, qfpkt, "TPT logged FOD/qf data packet at " + StaticHelpers.FormatTime(qfpkt.dStartTime));
                            testobj.AddTest(itest2);
                        }
                        else
                        {
                            failure = failure + "FOD/qf is not logged";
                        }
                        if (rfpkt != null)
                        {
                            itest3.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest3, rfpkt, "TPT logged FOD/rf data packet at " + StaticHelpers.FormatTime(rfpkt.dStartTime));
                            testobj.AddTest(itest3);
                        }
                        else
                        {
                            failure = failure + "FOD/rf is not logged";
                        }
                        // Sub-results for found types are already added, so they stay. For
                        // example, with only qf found, itest2 PASS and an Error itest1 reading
                        // "FOD/rf is not logged" are both recorded.
                        if (itest2.TestResult != TestResult.PASS || itest3.TestResult != TestResult.PASS)
                        {
                            itest1.UpdateTestResult(TestResult.Error);
                            itest1.UpdateTestDesc(failure);
                            testobj.AddTest(itest1);
                        }
                    }
                    else
                    {
                        // An empty filtered list gets the same description as a missing phase, so
                        // the report does not tell the two apart.
                        testobj.UpdateTestDesc("TPT failed to log FOD data packets");
                        testobj.UpdateTestResult(TestResult.Error);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("TPT failed to log FOD data packets");
                    testobj.UpdateTestResult(TestResult.Error);
                }
            }
            catch(Exception ex)
            {
                // Exceptions are logged with the method name and not rethrown. Sub-results added
                // before the throw remain on the test object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.None, String.Format("{0} {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex));
            }
            // Result is never assigned, so the outcome is read from the test object, not from this
            // return value.
            return Result;

        }
        /// <summary>
        /// Builds an empty status message list with the value 1; ExecuteTestcase passes it to
        /// waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> infos = new List<StatusMessageElement>();

            return new StatusMessage(infos, 1);
        }

        #endregion ValidateTestCase
    }
}
