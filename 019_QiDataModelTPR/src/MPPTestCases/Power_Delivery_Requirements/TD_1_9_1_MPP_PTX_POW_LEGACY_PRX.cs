/*
 * Runs a Qi MPP transmitter test against a legacy receiver: after a 440 mA load, it checks the
 * operating frequency and the reported received power. ExecuteTestcase drives the tester through
 * PTx_phase5 with a PRC placement and a TPC removal, then stores one message snapshot.
 * ValidateTest hands the first snapshot to ValidateSubtest, which searches forward in time: the
 * load assertion, then control-error packets after it, then received-power packets after those,
 * then a frequency assertion after the first power packet. Each missing link marks the related
 * subtest as not verified and skips the later steps.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    public class TD_1_9_1_MPP_PTX_POW_LEGACY_PRX : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        private TestCaseDetails testObj = null;
         

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_1_9_1_MPP_PTX_POW_LEGACY_PRX()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool _bResult = false;
            ObjComm.Start_Service(testCase.TestId, null ,false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType Tx = CoilType.TPC;
                // Case 1 in PTx_phase5 selects the legacy scenario on the tester; the placement
                // and removal prompts follow in the same order as in the other MPP power tests.
                ObjComm.startTestCase_MPP(1, Tx, MPP_TestCase_Phase.PTx_phase5, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Place_Valid_COIL, CoilType.PRC, true);
                ObjComm.Pol_UserInteractions(TestAction.Remove_COIL, Tx);


                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.basic_ping, Tx));                
            }

            ObjComm.Stop_Service(testCase.TestId, null);
            return _bResult;
        }
        public bool ValidateTest()
        {
            bool _bRes = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return _bRes;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            bool _bRes = false;
            try
            {
                QITestResult sub1 = new QITestResult("TD_1_9_1 : Establish Communication with BSUT", 1);
                QITestResult sub2 = new QITestResult("TD_1_9_1 : Verify Load current 440mA", 2);                
                QITestResult sub3 = new QITestResult("TD_1_9_1 : Verify frequency Fop", 3);
                QITestResult sub4 = new QITestResult("TD_1_9_1 : Verify RP8 average power", 4);
                // The LegacyOperationTestStep1 phase must contain S_REQ packets; its message list
                // is the pool searched for control errors and received power below.
                QIPhaseControl LoadphasePRC = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.LegacyOperationTestStep1, msgindex: QI_Msg_Index.BeforeStart, msgType: MsgType.Qi_S_REQ);//04-07-2022 updated
                if (LoadphasePRC != null)
                {
                    // Matches the first assertion with eload mode 0 and a value of exactly 440;
                    // its message index is the lower bound for every later search.
                    AssersionMsg msgLoad_440mA = QiPktData.FWassersionMsgs.Find(x => x.eloadMode == 0 && x.EloadValue == 440);
                    if (msgLoad_440mA != null)
                    {
                        sub2.UpdateTestResult(TestResult.Passed_NR);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(sub2, msgLoad_440mA, "Tester applied load current 440mA at " + StaticHelpers.FormatTime(msgLoad_440mA.dStartTime));
                        testobj.AddTest(sub2);
                        List<QIMsg> msgCE_val3_PRC = LoadphasePRC.qIMsgs.FindAll(x => x.msgType == MsgType.Qi_S_REQ && x.iMsgInd > msgLoad_440mA.iMsgInd);//04-07-2022 updated
                        if (msgCE_val3_PRC.Count > 0)
                        {
                            // The returned value is used as a message index: a positive value is
                            // looked up as iMsgInd in the phase to find the control-error point.
                            int index = ObjComm.obj_MPPhelper.IsconsecutiveXCE(sub2, msgCE_val3_PRC);
                            if (index > 0)
                            {
                                QIMsg msgCE_val3 = LoadphasePRC.qIMsgs.Find(x => x.iMsgInd == index);
                                if (msgCE_val3 != null)
                                {
                                    double RP8_avgValue = 0;
                                    // Only received-power packets strictly after the control-error
                                    // point count toward the average.
                                    List<QIMsg> msgRP8 = LoadphasePRC.qIMsgs.FindAll(x => x.msgType == MsgType.Qi_Received_Power && x.iMsgInd > msgCE_val3.iMsgInd);
                                    // When no RP8 packets follow the control error point, the
                                    // frequency and power subtests are reported as not verified.
                                    if (msgRP8.Count == 0)
                                    {
                                        sub3.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                                        sub3.UpdateTestDesc("Received power packets were not found, verify setup and rerun");
                                        testobj.AddTest(sub3);
                                        sub4.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                                        sub4.UpdateTestDesc("Received power packets were not found, verify setup and rerun");
                                        testobj.AddTest(sub4);
                                    }
                                    else
                                    {
                                        // Takes the first raw type 4077 assertion after the first
                                        // received-power packet whose description lacks "Depth".
                                        AssersionMsg msgFreq = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == 4077 && !x.MsgDesc.Contains("Depth") && x.iMsgInd > msgRP8.First().iMsgInd);
                                        if (msgFreq != null)
                                        {
                                            double opFrequency = Math.Round(msgFreq.F_operatingFreq_kHz, 2);
                                            // The window is 360 kHz ± 0.54 kHz with strict bounds,
                                            // applied after rounding to two decimals. Example:
                                            // 360.544 rounds to 360.54 and fails.
                                            if (opFrequency > 359.46 && opFrequency < 360.54)
                                            {
                                                sub3.UpdateTestResult(TestResult.Passed_NR);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(sub3, msgFreq, string.Format("Measured frequency {0}KHz was in limit [359.46kHz ~ 360.54kHz]", opFrequency));
                                                testobj.AddTest(sub3);
                                            }
                                            else
                                            {
                                                sub3.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(sub3, msgFreq, string.Format("Measured frequency {0}KHz was not in limit [359.46kHz ~ 360.54kHz]", opFrequency));
                                                testobj.AddTest(sub3);
                                            }
                                        }
                                        else
                                        {
                                            sub3.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                                            sub3.UpdateTestDesc("Frequency value was not found, verify setup and rerun");
                                            testobj.AddTest(sub3);
                                        }
                                        // Packets without a decoded power element add nothing to
                                        // the sum but still count in the divisor below, and they
                                        // also mark sub4 not verified.
                                        foreach (QIMsg msg in msgRP8)
                                        {
                                            QIMsgElement element = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.DecodedVal_Power);
                                            if (element != null)
                                                RP8_avgValue += element.DecodedVal;
                                            else
                                            {
                                                sub4.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(sub4, msg, "Estimated received power value was not found at " + StaticHelpers.FormatTime(msg.dStartTime));
                                                testobj.AddTest(sub4);
                                            }
                                                
                                        }
                                        // Example: decoded powers 5.0 and 4.8 plus one packet
                                        // without a value give 9.8 / 3 ≈ 3.27, which is not above
                                        // 4.5 and so fails.
                                        RP8_avgValue = RP8_avgValue / msgRP8.Count;
                                        if(RP8_avgValue > 4.5)
                                        {
                                            sub4.UpdateTestResult(TestResult.Passed_NR);
                                            sub4.UpdateTestDesc("Calculated RP8 average value is above 4.5W, Observed value " + StaticHelpers.FormatPower(RP8_avgValue));
                                            testobj.AddTest(sub4);
                                        }
                                        else
                                        {
                                            sub4.UpdateTestResult(TestResult.FAIL);
                                            sub4.UpdateTestDesc(string.Format("Calculated RP8 average value is below 4.5W, Observed value {0}W", RP8_avgValue));
                                            testobj.AddTest(sub4);
                                        }                                        
                                    }
                                                                        
                                }
                                else
                                {
                                    sub2.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                                    sub2.UpdateTestDesc("Control Error value less than 3 was not found after applying 440mA load, Verify setup and rerun");
                                    testobj.AddTest(sub2);
                                }
                            }
                            testobj.AddTest(sub2);
                        }
                        else
                        {
                            sub2.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                            sub2.UpdateTestDesc("Control Error value less than 3 was not found after applying 440mA load, Verify setup and rerun");
                            testobj.AddTest(sub2);
                        }                            
                    }
                    else
                    {
                        sub2.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                        sub2.UpdateTestDesc("Tester failed to apply 440mA load current");
                        testobj.AddTest(sub2);
                    }
                }
                else
                {
                    sub1.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                    sub1.UpdateTestDesc("Tester could not establish communication with BSUT");
                    testobj.AddTest(sub1);
                }
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }
            return _bRes;
        }
    }
}
