/*
 * Runs test-specific section 27 on CustomCoil1 and grades the control error packets logged during
 * power transfer in two subtests. The first checks that at least 200 were logged. The second
 * checks their timing against a 700 ms interval, using ObjComm.objhelper.ValidateCEDataPacketRate.
 * ExecuteTestcase must run first: it waits for messages using a status list that names a control
 * error packet, and ValidateTest validates only the first captured helper. Verdicts go into
 * QITestResult objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Reflection;
using DorvoNor;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_23_PRX_CPX_POW_S11_TCE_002 : iTestCase
    {
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Also turns on the shared static pTPhaseCheck flag on ModuleHelperTPT, which stays set
        /// after construction.
        /// </summary>
        public TD_8_4_23_PRX_CPX_POW_S11_TCE_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        /// <summary>
        /// Capture happens only when the case is selected, with section 27 and CustomCoil1;
        /// Stop_Service always runs, and the return is false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.TestSpecific, 27, 1, CoilType.CustomCoil1);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Message, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        /// <summary>
        /// With no captured helper the whole case is TPT_ERROR; exceptions are only logged.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TPT_ERROR);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ObjException)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ObjException));
            }
            return retVal;
        }

        /// <summary>
        /// Returns nothing. itest is added in every branch, but itest1 is added only when at least
        /// one control error packet was found.
        /// </summary>
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper qiPktData)
        {
            QITestResult itest = new QITestResult("TD_8_4_23: Verify 200 CE packets received ", 1);
            QITestResult itest1 = new QITestResult("TD_8_4_23: Verify 95% of CE packets satisfies tinterval <= 700 ms ", 2);
            try
            {
                const int MinReqPktCnt = 200;
                const int ReqTimeInterval = 700;

                List<iMsg> pt_pkt_falt_Msgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(qiPktData.allmgs);
                // Only a null result leads to the "Digital Ping" message; an empty list passes
                // this test and then reports that no CE packets were sent.
                if (pt_pkt_falt_Msgs != null)
                {

                    var CEPkts = pt_pkt_falt_Msgs.FindAll(x => x.msgCategory == MsgCategory.IMMEDIATE && x.msgType == MsgType.Control_Error);
                    if (CEPkts.Count > 0)
                    {
                        // Example: 150 control error packets make itest TPT_ERROR, yet the mapping
                        // and the rate check still run; 200 or more make it PASS.
                        if (CEPkts.Count < MinReqPktCnt)
                            itest.UpdateTestResult(TestResult.TPT_ERROR);
                        else
                            itest.UpdateTestResult(TestResult.PASS);
                        // The mapping spans from the first packet's start to the last one's stop,
                        // and the description gives the full count, not a trimmed one.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest, CEPkts.First().GlobalPktIndex, CEPkts.First().dStartTime, CEPkts.Last().dStopTime, string.Format("TPT logged {0} CE data packets in Power Transfer phase", CEPkts.Count));
                        testobj.AddTest(itest, true);
                        // The helper is given the whole filtered message list, not just CEPkts,
                        // together with the 700 ms limit and the 200-packet minimum, and it writes
                        // its verdict into itest1.
                        ObjComm.objhelper.ValidateCEDataPacketRate(itest1, pt_pkt_falt_Msgs, ReqTimeInterval, MinReqPktCnt);
                        testobj.AddTest(itest1, true);
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.TPT_ERROR);
                        itest.UpdateTestDesc("PRx didn't send CE packets");
                        testobj.AddTest(itest, true);
                    }
                }
                else
                {
                    itest.UpdateTestResult(TestResult.TPT_ERROR);
                    itest.UpdateTestDesc("PRx failed to log Digital Ping");
                    testobj.AddTest(itest, true);
                }
            }
            catch (Exception ObjException)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ObjException));
            }
        }

        /// <summary>
        /// Builds the status list passed to waitforvalidMsgs in ExecuteTestcase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgsElements = new List<StatusMessageElement>();

            // The only element: a Control_Error message decoded by Status, with false and 1 as the
            // constructor's other arguments.
            StatusMessageElement objTestStatusMessageElement = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Status);
            // One text is for when a control error packet has been logged, and the next is for
            // when it has not been logged yet.
            objTestStatusMessageElement.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            objTestStatusMessageElement.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            statusMsgsElements.Add(objTestStatusMessageElement);

            return new StatusMessage(statusMsgsElements);
        }
    }
}
