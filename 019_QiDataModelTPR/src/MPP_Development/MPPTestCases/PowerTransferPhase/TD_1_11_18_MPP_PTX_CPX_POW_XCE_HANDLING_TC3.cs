/*
 * Runs the third XCE handling variant and judges the capture. Execution starts the service, places
 * the load and collects messages. Validation then walks from the 360 kHz power transfer phase to
 * the 416 mA load marker, and on to at least five XCE packets reporting -60. For packets answered
 * by a CLE message, it compares a channel 2 average taken before each packet with one taken well
 * after the packet ends, and passes if the scaled difference stays below 100. A failure at any
 * stage records one undefined subtest naming the missing step and ends validation.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;


namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_11_18_MPP_PTX_CPX_POW_XCE_HANDLING_TC3 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends to this list, and ValidateTest uses only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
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

        public TD_1_11_18_MPP_PTX_CPX_POW_XCE_HANDLING_TC3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The service start and stop bracket the whole run; when the case is not selected nothing
        /// is captured, and ValidateTest then reports undefined.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _result = false;
            ObjComm.Start_Service(testCase.TestId, isubsample: 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType load = CoilType.MPP_Tx1s1;
                ObjComm.startTestCase_MPP(3, load, MPP_TestCase_Phase.MPP_StartTestCases);
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Null);
                ObjComm.Pol_UserInteractions(TestAction.Load, load);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Must follow the wait, because the helper is built from the messages that call
                // gathered.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, load));
            }

            ObjComm.Stop_Service(testCase.TestId);



            return _result;
        }

        /// <summary>
        /// Delegates to ValidateSubtest when a capture exists; otherwise the whole result becomes
        /// undefined with a rerun message.
        /// </summary>
        public bool ValidateTest()
        {
            bool _result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Failed_due_to_undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return _result;
        }

        /// <summary>
        /// Subtests are appended in stage order: a full run adds xceV and Delay, and an early stop
        /// adds only the record for the stage that failed.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _result = false;
            QITestResult PPhase = new QITestResult("TD_1_11_18 : Verify Power Tranfer Phase",1);
            QITestResult Load105 = new QITestResult("TD_1_11_18 : Verify Target load", 2);
            QITestResult xceV = new QITestResult("TD_1_11_18 : Verify XCEV = -60", 3);
            QITestResult Delay = new QITestResult("TD_1_11_18 : Verify rms", 3);


            try
            {
                QIPhaseControl Ptransfer = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_Transfer_Phase_360Khz, 0, 0, MsgType.XCE_65305, 0);
                if (Ptransfer != null)
                {
                    AssersionMsg Load416mA = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.RPP_416_mA);
                    if (Load416mA != null)
                    {
                        // Keeps XCE packets that come after the load marker and report -60, so
                        // traffic before the load change is ignored.
                        List<QIMsg> qIMsgs = Ptransfer.qIMsgs.FindAll(x => x.iMsgInd > Load416mA.iMsgInd && x.msgType == MsgType.XCE_65305 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.IndicationValue).DecodedVal == -60);
                        // At least five qualifying packets are needed before any level comparison
                        // is made.
                        if (qIMsgs.Count >= 5)
                        {
                            xceV.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(xceV);


                            QIMsg BSutDelayend = null;
                            double Avgup = 0;
                            double Avgdn = 0;
                            int matched = 0;
                            foreach (var item in qIMsgs)
                            {
                                // The before-response level is a 2 ms average on channel 2,
                                // starting 10 ms before each packet. It is added only for
                                // packets with a CLE reply.
                                BSutDelayend = ObjComm.obj_MPPhelper.GetQImessageResponse(Ptransfer.qIMsgs, item, MsgDecodedEnum.CloakMode);

                                // A reply of any other type adds to neither sum.
                                if (BSutDelayend!=null && BSutDelayend.msgType == MsgType.CLE_43751)
                                {
                                    Avgup += FWAppObj.FWHost.RTDataManager.GetAverageValue(2, item.dStartTime - .01, .002);
                                    // The after-response window is 2 ms long and starts 27 ms
                                    // after each packet's stop time.
                                    Avgdn += FWAppObj.FWHost.RTDataManager.GetAverageValue(2, item.dStopTime + .027, .002);
                                    matched++;
                                }
                            }

                            // With no CLE-answered packet both averages stay 0, so diff is 0 and
                            // the check passes.
                            if (matched > 0)
                            {
                                Avgup /= matched;
                                Avgdn /= matched;
                            }

                            // The sums are averaged over the matched packets and scaled by
                            // 1/1000 before being compared against the limit of 100.
                            double diff =( Avgup - Avgdn) / 1000;
                            // Example: three matched packets averaging 130000 before and 50000
                            // after give diff 80, a pass; 200000 and 50000 give 150, a fail.
                            Delay.UpdateTestResult(diff < 100 ? TestResult.PASS : TestResult.FAIL);
                            Delay.UpdateTestDesc("Difference between measured Uro1− Uro2 is " + diff.FormatTime(Units.u_Sec));
                            testobj.AddTest(Delay);
                        }
                        else
                        {
                            xceV.UpdateTestResult(TestResult.Failed_due_to_undefined);
                            xceV.UpdateTestDesc(" Insufficient XCE packet was found with expected value, Verify setup and rerun");
                            testobj.AddTest(xceV);
                        }

                    }
                    else
                    {
                        Load105.UpdateTestResult(TestResult.Failed_due_to_undefined);
                        Load105.UpdateTestDesc(" Target load configuration was failed, Verify setup and rerun");
                        testobj.AddTest(Load105);
                    }

                }
                else
                {
                    PPhase.UpdateTestResult(TestResult.Failed_due_to_undefined);
                    PPhase.UpdateTestDesc("BSUT failed to enter Power transfer phase in 360khz, verify setup and rerun");
                    testobj.AddTest(PPhase);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; subtests already added to testobj remain in the
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logger, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return _result;
        }

    }
}
