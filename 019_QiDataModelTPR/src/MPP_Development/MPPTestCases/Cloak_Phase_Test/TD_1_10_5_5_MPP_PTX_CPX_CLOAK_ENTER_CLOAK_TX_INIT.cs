/*
 * Runs one MPP cloak-phase test in which the transmitter starts the cloak, then checks the
 * captured packet log. ExecuteTestcase must run first. When the self-declaration lists "PTx
 * Initiated" cloaking, it starts the tester service, drives power-on and ping, waits for messages
 * and stores the capture as a QIvalidationhelper. ValidateTest then passes the first stored
 * capture to ValidateSubtest. ValidateSubtest goes from the negotiation phase to the DSR/Poll,
 * then to the first non-tester cloak request, then to the later cloak phases, and adds a
 * sub-result at each step it reaches.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Cloak_Phase_Test
{
    /// <summary>
    /// Implements iTestCase. The public setters let the tester connection, the test details and the
    /// capture list be replaced before ExecuteTestcase and ValidateTest are called.
    /// </summary>
    public class TD_1_10_5_5_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_TX_INIT : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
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

        public TD_1_10_5_5_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_TX_INIT()
        {
            // The constructor fetches the tester connection once; every later call in this class
            // goes through ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty, so calling ValidateTest without a prior capture adds no
            // sub-results.
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }        

        public bool ExecuteTestcase()
        {
            bool ret = false;
            // If cloaking is null, the lifted comparison null > 0 is false, so the test is marked
            // NotTested without touching the tester.
            if (QIHelper.qIConfiguration.cloaking?.Count > 0 && QIHelper.qIConfiguration.cloaking.Contains("PTx Initiated"))
            {
                // The service is started before the selection check and stopped after it. An
                // unselected case still starts and stops the service but stores no capture.
                this.ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    //Create Test case on NPP page
                    var coilType = CoilType.TxCoil5_1v1;
                    this.ObjComm.startTestCase_MPP(5, coilType, MPP_TestCase_Phase.Cloak_Phase);
                    this.ObjComm.Pol_UserInteractions(TestAction.BlackBoxPowerOn, CoilType.NPP_Coil, true);
                    this.ObjComm.Pol_UserInteractions(TestAction.SendPing, coilType, true);
                    // Getupdatedmsgs is read only after this wait returns. The capture is tagged
                    // with the same coil used for startTestCase_MPP and the ping.
                    this.ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Request, coilType));
                }
                this.ObjComm.Stop_Service(testCase.TestId);

            }
            else
            {
                this.testObj.TestResultObject.UpdateTestDesc("This test case supports PTx-initiated cloak. Please update the self-declaration form and rerun.", -1);
                this.testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
            }
            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            // Only the first capture is validated, and the boolean result of ValidateSubtest is
            // not used here.
            if (qIvalidationhelpers.Count > 0)
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return ret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            // The four sub-results are numbered 1 to 4, and only those reached are added. If no
            // negotiation phase is found, for example, only result 1 appears.
            var v_ptresult = new QITestResult("TD_1_10_5_5 : Verify 360khz PT phase", 1);
            var v_cloakresult = new QITestResult("TD_1_10_5_5 : Verify PTX FSK Cloak ", 2);
            var v_cloakseq_result = new QITestResult("TD_1_10_5_5 : Verify PRX 5 Cloak Sequence", 3);
            var v_cloakresp_result = new QITestResult("TD_1_10_5_5 : Verify PTX response for ASK CLOAK", 4);
            try
            {
                var Ptphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
                if (Ptphase != null)
                {
                    // The DSR/Poll must be sent by the tester and must sit inside the negotiation
                    // phase found above.
                    QIMsg DSR_Poll = Ptphase.qIMsgs.Find(x => x.msgType == MsgType.MtpMsgsPBidsInfo && x.IsTesterMsg && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Is_DSR_POLL) != null);
                    if (DSR_Poll != null)
                    {
                        // Comparing message indices limits the search to cloak requests that
                        // follow the DSR/Poll and were not sent by the tester.
                        QIMsg cloakseq = QiPktData.qIMsgs.Find(x => x.iMsgInd > DSR_Poll.iMsgInd && x.msgType == MsgType.MtpMsgCloakRequest && !x.IsTesterMsg);
                        if (cloakseq != null)
                        {
                            v_cloakresult.UpdateTestResult(cloakseq.msgType == MsgType.MtpMsgCloakRequest ? TestResult.PASS : TestResult.FAIL);
                            if (v_cloakresult.TestResult == TestResult.FAIL)
                                v_cloakresult.UpdateTestDesc("PTx cloak packet was not found", -1);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(v_cloakresult, cloakseq);
                            testobj.AddTest(v_cloakresult, true);

                            // Counts the later phases (index above the negotiation phase) that
                            // hold a tester-sent cloak request and no non-tester one. With five or
                            // more such phases, the sequence passes and verify_5CloakPhaseEnter
                            // checks the entry responses. With four, the sequence is NotTested and
                            // result 4 is never added.
                            var cloak_ptphase = QiPktData.QIPhaseControl.FindAll(x => x.index > Ptphase.index && (x.qIMsgs.Find(y => y.msgType == MsgType.MtpMsgCloakRequest && y.IsTesterMsg) != null) && x.qIMsgs.Find(z => z.msgType == MsgType.MtpMsgCloakRequest && !z.IsTesterMsg) == null);
                            if (cloak_ptphase.Count >= 5)
                            {
                                v_cloakseq_result.UpdateTestResult(TestResult.PASS);
                                testobj.AddTest(v_cloakseq_result, true);
                                ObjComm.obj_MPPhelper.verify_5CloakPhaseEnter(v_cloakresp_result, cloak_ptphase, true);
                                testobj.AddTest(v_cloakresp_result, true);

                            }
                            else
                            {
                                v_cloakseq_result.UpdateTestResult(TestResult.NotTested);
                                v_cloakseq_result.UpdateTestDesc("Expected count of cloak Sequence was not found, verify & rerun", -1);
                                testobj.AddTest(v_cloakseq_result, true);
                            }
                        }
                        else
                        {
                            v_cloakresult.UpdateTestResult(TestResult.NotTested);
                            v_cloakresult.UpdateTestDesc("PTx initiated CLOAK packet was not found, verify setup and rerun", -1);
                            testobj.AddTest(v_cloakresult, true);
                        }
                    }
                    else
                    {
                        v_cloakresult.UpdateTestResult(TestResult.NotTested);
                        v_cloakresult.UpdateTestDesc("DSR/POll packet was not found, verify setup and rerun", -1);
                        testobj.AddTest(v_cloakresult, true);
                    }
                }
                else
                {
                    v_ptresult.UpdateTestDesc("PT phase was not found, verify & rerun", -1);
                    v_ptresult.UpdateTestResult(TestResult.NotTested);
                    testobj.AddTest(v_ptresult, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_8_5_6_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_TX_INIT --> ValidateSubtest()" + ex);
            }
            return ret;
        }
    }
}
