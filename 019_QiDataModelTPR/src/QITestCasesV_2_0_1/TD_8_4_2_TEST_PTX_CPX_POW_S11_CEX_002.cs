using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Test Case       : TD_8_4_2_TEST_PTX_CPX_POW_S11_CEX_002
    /// Description     : Verify Power Transfer Phase.
    /// Reference Req ID: S11_CEX_2
    /// </summary>
    internal class TD_8_4_2_TEST_PTX_CPX_POW_S11_CEX_002 : iTestCase
    {
        /// <summary>
        /// This property will give the required informtion about the testcase
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Property for accessing QI standards
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// This object contains updated test case information and result of the test
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Set testcase object
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Set communication object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Get updated valdation helper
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
        /// Constructor
        /// </summary>
        public TD_8_4_2_TEST_PTX_CPX_POW_S11_CEX_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This function performs the following actions
        /// 1. Load the BPP and Rx/Id packets
        /// 3. Fetch and ready the MsgID and delay timings.
        /// 5. Wait for new packets to arrive for a specific time only.
        /// 6. Wait for completed or failed message from DataModel
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // The service is started for every case. Capture runs only when the case is selected,
            // but Stop_Service below runs either way.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The scenario uses coil Tx11 in section QA_S11 with no additional test bytes.
                ObjComm.StartTestCase_V_1_3((int)TestAction.TA_2, CoilType.Tx11, SectionID.QA_S11, false, true, null, false, -1, true);
                // User prompts are polled for TA_2 before TA_1, both on coil Tx11.
                ObjComm.Pol_UserInteractions(TestAction.TA_2, CoilType.Tx11, true);
                ObjComm.Pol_UserInteractions(TestAction.TA_1, CoilType.Tx11, true);
                // This waits up to one minute for the status condition from AddStatusMsgs, one
                // Control Error packet, before taking the captured messages.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This adds exactly one helper per run, so ValidateTest reads index 0 only.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Main_TestResult,CoilType.Tx11));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }

        /// <summary>
        /// This function validate the logged messages according to testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            // An empty list means the case was not selected or nothing was captured. That is
            // reported as a test error rather than a failure.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // This re-applies the aggregate result after sub-tests were added, so the
                // top-level status reflects them.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetVal;
        }

        /// <summary>
        /// This function validate the logged messages according to testcase
        /// 2. Select the correct message/packet, which we want to validate.
        /// 3. Update the results/modify the test description w.r.t. testcase.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QITestResult SecondCommErroRTestresult = new QITestResult("TD_8_4_2 : Verify Power Transfer Phase", 1);
                QITestResult SecondPacketResult = new QITestResult("TD_8_4_2 : Verify Timing between Control Error packets", 2);

                double IntervalTime = 0;
                // This only checks that the capture reached Phase 3. The phase actually inspected
                // is replaced on the next line.
                QIPhaseControl PTxSiq = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase_3);
                if (PTxSiq != null)
                {
                    // This picks the Phase 3 instance holding the most Control Error packets, so
                    // the first two packets used below come from the same phase.
                    PTxSiq = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Phase_3, MsgType.Power_Control_Error);
                    List<QIMsg> QIMessage_FSK = PTxSiq.qIMsgs.FindAll(x => x.msgType == MsgType.Power_Control_Error);
                    // A single packet cannot yield an interval. That case is reported as passed
                    // with no timing sub-test added.
                    if (QIMessage_FSK.Count > 1)
                    {
                        SecondCommErroRTestresult.UpdateTestResult(TestResult.Info);
                        SecondCommErroRTestresult.UpdateTestDesc($"Tester sent second Control error packets");
                        qITest.AddTest(SecondCommErroRTestresult, true);

                        // The interval runs from start to start of the first two packets. For
                        // example, 1.8275 minus 0.0000 gives 1.8275, which is inside the open
                        // range 1.826 to 1.829. Exactly 1.826 or 1.829 fails.
                        IntervalTime = QIMessage_FSK[1].dStartTime - QIMessage_FSK[0].dStartTime;
                        if (IntervalTime > 1.826 && IntervalTime < 1.829)
                            SecondPacketResult.UpdateTestResult(TestResult.PASS);
                        else
                            SecondPacketResult.UpdateTestResult(TestResult.Error);
                        SecondPacketResult.UpdateTestDesc("Measured T_interval is " + StaticHelpers.FormatTime(IntervalTime, Units.MILLI) + ", Limits (1,828 ± 0.1)ms");
                        // The timing span is mapped from the first packet's start to the second
                        // packet's stop, so the displayed window covers both packets.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SecondPacketResult, QIMessage_FSK[0].GlobalPktIndex, QIMessage_FSK[0].dStartTime, QIMessage_FSK[1].dStopTime);
                        qITest.AddTest(SecondPacketResult, true);
                    }
                    else
                    {
                        SecondCommErroRTestresult.UpdateTestResult(TestResult.PASS);
                        SecondCommErroRTestresult.UpdateTestDesc($"Tester cannot send second Control error packet");
                        qITest.AddTest(SecondCommErroRTestresult, true);
                    }
                }
                else
                {
                    SecondCommErroRTestresult.UpdateTestResult(TestResult.Error);
                    SecondCommErroRTestresult.UpdateTestDesc($"BSUT couldn't enter Power Transfer Phase.");
                    qITest.AddTest(SecondCommErroRTestresult, true);
                }
            }
            catch (Exception ex)     // This is the fundamental catch block for collecting first chance exceptions in the application.
            {
                // Any exception ends validation silently after logging. Sub-tests added before the
                // throw remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, $"{testCase.TestId} --> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// The capture wait is satisfied once one Power_Control_Error packet is seen. The message
        /// strings are shown to the operator while waiting.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Elements = new List<StatusMessageElement>();
            StatusMessageElement LoadCondition1 = new StatusMessageElement(MsgType.Power_Control_Error, false, 1);
            LoadCondition1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            LoadCondition1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            Elements.Add(LoadCondition1);
            return new StatusMessage(Elements, 1);
        }
    }
}
