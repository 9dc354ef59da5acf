/*
 * Runs section 4.4 test 38 on the tester and checks that the transmitter logged at least ten CAP
 * data packets during the PTx phase. ExecuteTestcase brackets the run with service start and stop,
 * waits for the captured messages and stores one QIvalidationhelper. ValidateTest grades the first
 * stored capture through ValidateSubtest, which adds a single sub-result. When fewer than ten CAP
 * packets are found, the count of ATN_RSP_44 responses decides the result: fewer than 50 gives
 * Error, and 50 or more gives FAIL.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using System.Linq;
using System.Reflection;
using AppFrameWork;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// Test Case Enum: _8_4_38_PRX_CPX_POW_S14_CAP_001
    /// </summary>
    class TD_8_4_38_PRX_CPX_POW_S14_CAP_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set { m_ObjComm = value; }
        }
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

        public TD_8_4_38_PRX_CPX_POW_S14_CAP_001()
        {
            ObjComm = (QI_TesterCommCfg.GetTesterCommCfgObject());
            _qivalidation = new List<QIvalidationhelper>();
            // This is a static flag, so the value set here outlives this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Send Start Test Command
                ObjComm.startTestCase_V201(SectionID_V201.SEC_4_4, 38, 1);

                //Wait Until Required No. of Messages are Captured
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return ret;
        }

        /// <summary>
        /// Only the first capture is graded, and with none the test is Error. The method always
        /// returns false, so the outcome has to be read from testCase.TestResultObject.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }


            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, excep));
            }

            return ret;
        }

        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult itest1 = new QITestResult("TD_8_4_38: Verify TPT logged 10 CAP data packet", 1);
            try
            {
                // CAP packets are messages decoded as COIL_A_PW_CHR during the PTx phase, searched
                // in the full decoded message list.
                var allCAPdataPkts = QiPktData.qIMsgs.FindAll(s => s.msgType == MsgType.COIL_A_PW_CHR && s.phaseType == Phase_Type.PTx);

                if (allCAPdataPkts.Count >= 10)
                {
                    // Only the first ten are used for the timing map; with 14 CAP packets, for
                    // example, the span runs from the first packet to the tenth.
                    var subCAPdataPkts = allCAPdataPkts.GetRange(0, 10);
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc("TPT transmitted 10 CAP data packets");
                    ModuleHelperTPT.Map_TestResult_Index_Timing(itest1, subCAPdataPkts.First().GlobalPktIndex, subCAPdataPkts.First().dStartTime, subCAPdataPkts.Last().dStopTime);
                }
                else
                {
                    var allATNResPatternPkts = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.ATN_RSP_44);
                    // Fewer than 50 ATN_RSP_44 responses makes the result Error rather than FAIL.
                    // With 7 CAP packets and 60 responses, the result is FAIL with the text "only
                    // 7".
                    if (allATNResPatternPkts.Count < 50)
                    {
                        // The mapping is set only when at least one response exists; with none,
                        // only the description is set.
                        if(allATNResPatternPkts.Count > 0)
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest1, allATNResPatternPkts.First(), "Tester failed to send 50 ATN Response Patterns");
                        else
                            itest1.UpdateTestDesc("Tester failed to send ATN Response");

                        itest1.UpdateTestResult(TestResult.Error);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, allATNResPatternPkts.First(), string.Format("TPT transmitted only {0} CAP data packets", allCAPdataPkts.Count));
                    }
                }
                // The sub-result is added on every path that reaches this line; an exception
                // thrown earlier leaves it out.
                testobj.AddTest(itest1, true);
            }
            catch (Exception excep)
            {
                // Only the class and method name of the exception are logged, and the exception is
                // swallowed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, excep.GetCurrentClassMethodName() ?? "");
            }
        }
        public StatusMessage AddStatusMsgs()
        {
            var StatusMsgs = new List<StatusMessageElement>();

            var statusMsg = new StatusMessage(StatusMsgs);
            return statusMsg;
        }
    }
}
