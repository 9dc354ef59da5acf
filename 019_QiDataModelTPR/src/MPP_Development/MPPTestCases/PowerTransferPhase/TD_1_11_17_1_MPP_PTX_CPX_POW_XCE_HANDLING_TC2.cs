/*
 * Runs one power-transfer XCE handling test and judges the capture. ExecuteTestcase starts the
 * service and, only if the case is selected, drives setup, placement, load and the message wait,
 * then stores the captured messages in a QIvalidationhelper; the service is stopped either way.
 * ValidateTest checks the first helper through ValidateSubtest. That method needs the 360 kHz
 * power transfer phase, a 416 mA load marker and at least five later XCE packets reporting -60
 * before it compares channel 2 levels around each answered packet. A failed stage adds one subtest
 * saying why and skips the stages after it.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;


namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_11_17_1_MPP_PTX_CPX_POW_XCE_HANDLING_TC2 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest reads only the first entry.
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

        public TD_1_11_17_1_MPP_PTX_CPX_POW_XCE_HANDLING_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Stop_Service runs whether or not the case is selected, so each start is paired with a
        /// stop unless a call in between throws.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _result = false;
            ObjComm.Start_Service(testCase.TestId,isubsample:223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType load = CoilType.MPP_Tx1s1;
                ObjComm.startTestCase_MPP(2, load, MPP_TestCase_Phase.MPP_StartTestCases);
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Null);
                ObjComm.Pol_UserInteractions(TestAction.Load, load);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The helper wraps the messages gathered during the wait above, so it must be
                // built after that call returns.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, load));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _result;

        }

        /// <summary>
        /// With no capture, for example when the case was not selected, the whole result is set to
        /// undefined with a rerun message instead of being validated.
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
        /// Each stage adds its subtest to testobj in order. A run that reaches the level check adds
        /// exactly two subtests, xceV and Delay; any earlier stop adds one, unless an exception
        /// intervenes.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _result = false;
            QITestResult PPhase = new QITestResult("TD_1_11_17_1 : Verify Power Tranfer Phase",1);
            QITestResult Load105 = new QITestResult("TD_1_11_17_1 : Verify Target load", 2);
            QITestResult xceV = new QITestResult("TD_1_11_17_1 : Verify XCEV = -60", 3);
            QITestResult Delay = new QITestResult("TD_1_11_17_1 : Verify rms", 3);


            try
            {
                QIPhaseControl Ptransfer = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_Transfer_Phase_360Khz, 0, 0, MsgType.XCE_65305, 0);
                if (Ptransfer != null)
                {
                    AssersionMsg Load416mA = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.RPP_416_mA);
                    if (Load416mA != null)
                    {
                        // Only XCE packets whose index comes after the load marker and whose
                        // indication value is -60 are kept, so packets sent before the load change
                        // never count.
                        List<QIMsg> qIMsgs = Ptransfer.qIMsgs.FindAll(x => x.iMsgInd > Load416mA.iMsgInd && x.msgType == MsgType.XCE_65305 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.IndicationValue).DecodedVal == -60);
                        // Fewer than five matching packets ends validation here, with xceV
                        // undefined and no level check.
                        if (qIMsgs.Count >= 5)
                        {
                            xceV.UpdateTestResult( TestResult.PASS);
                            testobj.AddTest(xceV);


                            QIMsg BSutDelayend = null;
                            double Avgup = 0;
                            double Avgdn = 0;
                            int matched = 0;
                            foreach (var item in qIMsgs)
                            {
                                // Channel 2 is averaged over 2 ms, starting 10 ms before each
                                // packet, to give the level before the response. Only packets
                                // with a response are summed into Avgup.
                                BSutDelayend = ObjComm.obj_MPPhelper.GetQImessageResponse(Ptransfer.qIMsgs, item, MsgDecodedEnum.CloakMode);

                                // The level after the response is taken 5 ms after the packet
                                // ends, and only when a response message was found. Unmatched
                                // packets add to neither sum.
                                if (BSutDelayend != null)
                                {
                                    Avgup += FWAppObj.FWHost.RTDataManager.GetAverageValue(2, item.dStartTime - .01, .002);
                                    Avgdn += FWAppObj.FWHost.RTDataManager.GetAverageValue(2, item.dStopTime + .005, .002);
                                    matched++;
                                }
                            }

                            // If no packet got a response the sums stay 0, so diff is 0 and the
                            // check below passes.
                            if (matched > 0)
                            {
                                Avgup /= matched;
                                Avgdn /= matched;
                            }

                            // The sums are divided by the matched packet count. Dividing by 1000 and
                            // comparing with 100 means the averaged difference must stay below
                            // 100000 raw units.
                            double diff = (Avgup - Avgdn) / 1000;
                            // Example: four matched packets averaging 120000 before and 40000
                            // after give diff 80, a pass; 150000 and 40000 give 110, a fail.
                            Delay.UpdateTestResult(diff < 100 ? TestResult.PASS : TestResult.FAIL);
                            Delay.UpdateTestDesc("Difference between measured Uro1− Uro2 is " + diff.FormatTime(Units.u_Sec));
                            testobj.AddTest(Delay);
                        }
                        else
                        {
                            xceV.UpdateTestResult( TestResult.Failed_due_to_undefined);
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
                // Any exception is only logged; subtests added before it stay in testobj and keep
                // counting toward the overall result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logger, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return _result;
        }
    }
}
