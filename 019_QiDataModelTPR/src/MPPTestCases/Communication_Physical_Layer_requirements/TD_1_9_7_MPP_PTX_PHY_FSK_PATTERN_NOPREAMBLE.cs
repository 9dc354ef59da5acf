/*
 * Runs the same power-transfer flow as the FSK modulation test with test case 8, then checks that
 * the transmitter's MPP responses carry no preamble. ExecuteTestcase stores the capture as a
 * QIvalidationhelper. ValidateTest passes the first helper to ValidateSubtest, or marks the whole
 * test NotCompleted when none exists. ValidateSubtest works through phases in order: a
 * power-transfer phase with a specific request, then a configuration phase after it, then a
 * PT_360KHZ_START phase after that. Any missing step ends the search with a NotCompleted entry.
 * The configuration response and the responses within 15 of power stabilization make up the packet
 * set for the preamble, Ntotal and Npass verdicts.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataModelTPR.MPPTestCases;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements
{
    /// <summary>
    /// The caller must set testCase before either method runs, because both use its TestId and
    /// TestResultObject.
    /// </summary>
    public class TD_1_9_7_MPP_PTX_PHY_FSK_PATTERN_NOPREAMBLE : QiDataModelTPR.iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest, which passes only element 0 on.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_1_9_7_MPP_PTX_PHY_FSK_PATTERN_NOPREAMBLE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool status = false;

            //Starting User interaction Support service on a new thread Instance
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected test adds no helper, so ValidateTest falls into its NotCompleted
            // branch unless a helper was added earlier.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType phaseCoil = BRIVATRADevice.Low;
                // Test case number 8. This call differs from TD_1_9_6's only in that number and
                // the last flag.
                ObjComm.startTestCase_MPP(8, phaseCoil, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null, 0, 0,
          false,true);

                //StartPower tx
                ObjComm.Pol_UserInteractions(TestAction.Start_TestCase, CoilType.LowPowerCoil, true, true, false);
                //Load tx
                ObjComm.Pol_UserInteractions(TestAction.Apply_Loading, phaseCoil, true, true, false);

                //wait for messages 
                int num = ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Only the first helper in this list is ever validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.ValiDate_Rxsignal, BRIVATRADevice.Low));
            }

            // Runs whether or not the test was selected, so it always pairs with Start_Service.
            ObjComm.Stop_Service(testCase.TestId, null);
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;
            // Checking the count first avoids indexing an empty list; an empty list gives a
            // NotCompleted result with a setup message.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun");
            }

            return status;
        }

        /// <summary>
        /// Adds entries to testobj as each step succeeds or fails. An outer step that is missing
        /// records one NotCompleted entry and skips every inner check.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;
            try
            {
                var test1 = new QITestResult("TD_1_9_7 : Verify 128kHz_PT_Phase", 1);
                var test2 = new QITestResult("TD_1_9_7 : Verify PTx begins 360kHz", 2);
                var test3 = new QITestResult("TD_1_9_7 : Verify FSK response patterns in configuration phase.", 2);
                var test4 = new QITestResult("TD_1_9_7 : Verify FSK Response Patterns in power transfer phase", 2);
                var test5 = new QITestResult("TD_1_9_7 : Verify MPPResponsepass",3);
                var test6 = new QITestResult("TD_1_9_7 : Calculate Ntotal",4);
                var test7 = new QITestResult("TD_1_9_7 : Calculate Npass",5);

                // The first phase found is the anchor; the later searches start from its index.
                var pktFirstPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_Transfer_MPP, 0, 0, MsgType.Specific_Request, 0);

                if (pktFirstPhase != null)
                {
                    var lstMppTestpackets = new List<QIMsg>();

                    //checking FSK response in Configuration phase
                    var pktSecondphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, pktFirstPhase.index, 0, MsgType.Configuration, 0);
                    if (pktSecondphase != null)
                    {
                        // Find returns null when no Configuration message exists in the phase,
                        // which is handled as NotCompleted.
                        var pktCfgReq = pktSecondphase.qIMsgs.Find(x => x.msgType == MsgType.Configuration);

                       

                        if (pktCfgReq != null)
                        {
                            // On success, the response to the configuration packet is added to
                            // lstMppTestpackets, so it counts toward Ntotal.
                            var FSKResonseMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(pktSecondphase.qIMsgs, pktCfgReq, MsgDecodedEnum.APP_receive_ACK);
                            if (FSKResonseMsg != null)
                            {
                                test3.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test3, FSKResonseMsg, $"FSK response was found at {StaticHelpers.FormatTime(FSKResonseMsg.dStartTime,Units.Milli_sec)}");

                                lstMppTestpackets.Add(FSKResonseMsg);
                            }
                            else
                            {
                                test3.UpdateTestResult(TestResult.NotCompleted);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test3, pktCfgReq);
                                test3.UpdateTestDesc("Expected FSK response message for configuration packet is not found. Verify setup and rerun");
                            }
                        }
                        else
                        {
                            test3.UpdateTestResult(TestResult.NotCompleted);                           
                            test3.UpdateTestDesc("Configuartion packet was not found. Verify setup and rerun");
                        }

                        // test3 is added on all three of its branches before the search moves on.
                        testobj.AddTest(test3);


                        //360Khz power transfer phase checking
                        //Checking the power stabilization step
                        var pktThirdPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_Transfer_MPP, pktSecondphase.index, 0, MsgType.PT_360KHZ_START, 0);
                        if (pktThirdPhase != null)
                        {
                            // Takes the first X_TX_CAP_IDEAL assertion recorded after the
                            // PT_360KHZ_START phase's first message. An empty phase makes First
                            // throw, and the outer catch handles it.
                            var pktXceIdeal = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > pktThirdPhase.qIMsgs.First().iMsgInd && x.msgType == AssertionType.X_TX_CAP_IDEAL);
                            if (pktXceIdeal != null)
                            {
                                // Keeps responses that come after the assertion and start no later
                                // than 15 past its start time. Example: an assertion at 1000.0
                                // keeps responses starting up to 1015.0.
                                var lstResponce = pktThirdPhase.qIMsgs.FindAll(x => x.iMsgInd > pktXceIdeal.iMsgInd && x.msgCategory == MsgCategory.Response && x.dStartTime <= pktXceIdeal.dStartTime + 15);
                                if (lstResponce.Count > 0)
                                {
                                    test4.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test4, pktXceIdeal.GlobalPktIndex, pktXceIdeal.dStartTime, pktXceIdeal.dStartTime + 15, "FSK response after power stabilization for 15 seconds");
                                    testobj.AddTest(test4);

                                    lstMppTestpackets.AddRange(lstResponce);

                                    // Only MPP response types go through the preamble check;
                                    // lstTest may be empty, and then no window is mapped from it.
                                    List<QIMsg> lstTest = lstMppTestpackets.FindAll(x => x.msgCategory == MsgCategory.Response && (x.msgType == MsgType.MPP_ACK || x.msgType == MsgType.MPPPing || x.msgType == MsgType.MPPACKNoParity || x.msgType == MsgType.MPPACKTimingAchr || x.msgType == MsgType.MPPPingInvalid));

                                    // cnt counts every MPP response with a nonzero preamble count,
                                    // while failmsg ends up as the last such message and is used
                                    // to map the failure.
                                    var flag = false;
                                    QIMsg failmsg = null;
                                    var cnt = 0;
                                    foreach (var msg in lstTest)
                                    {
                                        if (msg.PreambleCount != 0)
                                        {
                                            flag = true;
                                            failmsg = msg;
                                            cnt++;
                                        }
                                    }

                                    test5.UpdateTestResult(flag ? TestResult.FAIL : TestResult.PASS);
                                    if (flag)
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test5, failmsg, $"FSK response pattern with incorrect preamble count is {cnt}");
                                    else
                                    {
                                        test5.UpdateTestDesc($"FSK response pattern with incorrect preamble count is {cnt}");
                                        if (lstTest.Count > 0)
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test5, lstTest.First().GlobalPktIndex, lstTest.First().dStartTime, lstTest.Last().dStartTime);
                                    }
                                    testobj.AddTest(test5);


                                    // Ntotal is the configuration response plus the window
                                    // responses, and Count > 1 is the same as the Ntotal ≥ 2
                                    // limit. First and Last are safe here because the window list
                                    // is not empty.
                                    test6.UpdateTestResult(lstMppTestpackets.Count > 1 ? TestResult.PASS : TestResult.FAIL);
                                    test6.UpdateTestDesc($"Ntotal count is {lstMppTestpackets.Count} , Limit[Ntotal ≥ 2]");
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test6, lstMppTestpackets.First().GlobalPktIndex, lstMppTestpackets.First().dStartTime, lstMppTestpackets.Last().dStartTime);
                                    testobj.AddTest(test6);

                                    // Example: 3 packets give floor(2.85) = 2, while 1 packet
                                    // gives 0, which is raised to 1.
                                    var expectedPassCount = (int)Math.Floor(lstMppTestpackets.Count * 95 / 100.0);
                                    if (expectedPassCount < 1)
                                        expectedPassCount = 1;

                                    // Npass counts the MPP-type responses in lstTest, whether or
                                    // not their preamble count was zero.
                                    test7.UpdateTestResult(lstTest.Count >= expectedPassCount ? TestResult.PASS : TestResult.FAIL);
                                    test7.UpdateTestDesc($"Npass count is {lstTest.Count} , Limit[Npass ≥ max( floor(Ntotal * 95%), 1 )]");
                                    if (lstTest.Count > 0)
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test7, lstTest.First().GlobalPktIndex, lstTest.First().dStartTime, lstTest.Last().dStartTime);
                                    testobj.AddTest(test7);
                                }
                                else
                                {
                                    // The power stabilized, but no response fell within the 15
                                    // window.
                                    test4.UpdateTestResult(TestResult.NotCompleted);
                                    test4.UpdateTestDesc("PTX Response pattern was not found after stabilized power level , Verify setup and rerun");
                                    testobj.AddTest(test4);
                                }

                            }
                            else
                            {
                                // No X_TX_CAP_IDEAL assertion follows the start of the
                                // PT_360KHZ_START phase.
                                test4.UpdateTestResult(TestResult.NotCompleted);
                                test4.UpdateTestDesc("Power not stabilized, Verify setup and rerun");
                                testobj.AddTest(test4);
                            }
                        }
                        else
                        {
                            test4.UpdateTestResult(TestResult.NotCompleted);
                            test4.UpdateTestDesc(" 360Khz Power transfer phase sequence not found, verify setup and rerun");                          
                            testobj.AddTest(test4);
                        }

                    }
                    else
                    {
                        // When no configuration phase follows the first phase, test2 is the only
                        // entry recorded.
                        test2.UpdateTestResult(TestResult.NotCompleted);
                        test2.UpdateTestDesc(" 360KHz ID phase not found, verify setup and rerun");                       
                        testobj.AddTest(test2);
                    }
                }
                else
                {
                    // Without the first phase no other step runs, and test1 is the only entry.
                    test1.UpdateTestResult(TestResult.NotCompleted);
                    test1.UpdateTestDesc(" 128kHz Power transfer phase not found, verify setup and rerun");                   
                    testobj.AddTest(test1);
                }

            }
            catch (Exception ex)
            {
                // Only logged; entries added before the exception stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Current, $"{testCase.TestId} --> ValidateSubtest()" + ex);
            }
            return status;
        }
        
    }
}
