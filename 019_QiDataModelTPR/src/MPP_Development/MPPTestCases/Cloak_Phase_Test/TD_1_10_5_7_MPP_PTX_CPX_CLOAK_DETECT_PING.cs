/*
 * Checks that a device under test handles a cloak initiated by the tester, as a self-contained
 * iTestCase. ExecuteTestcase requires the configured cloaking capabilities to include "PRx
 * Initiated"; it then drives the tester and stores the captured messages as one
 * QIvalidationhelper. ValidateTest passes that first helper to ValidateSubtest, which searches the
 * captured phases for negotiation and cloak packets and adds numbered sub-results. verifytCloak
 * measures the timing between successive EOP packets. ExecuteTestcase must run before
 * ValidateTest, because validation reads only the helper list that execution fills.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QiDataModelTPR.MPP_Development.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_10_5_7_MPP_PTX_CPX_CLOAK_DETECT_PING : iTestCase
    {
         private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
         private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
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
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_1_10_5_7_MPP_PTX_CPX_CLOAK_DETECT_PING()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool bresult = false;
            // The null-conditional Count makes a missing cloaking list behave like an empty one,
            // and both go to the failure branch; the exact string "PRx Initiated" must be present
            // in the list.
            if (QIHelper.qIConfiguration.cloaking?.Count > 0 && QIHelper.qIConfiguration.cloaking.Contains("PRx Initiated"))
            {
                // Stop_Service below runs whenever Start_Service did, even when the case is not
                // selected and nothing is captured.
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)//checks if selected
                {
                    // The same target coil type is used to start the MPP case, for the detect
                    // action and to tag the stored helper, while the load is added with
                    // SINGLECOIL.
                    CoilType target_CoilType = CoilType.ZEROCOIL;
                    ObjComm.startTestCase_MPP(7, target_CoilType, MPP_TestCase_Phase.TESTCASE_1105_PTX_CPX_CLOAK_DETECT_PING);

                    ObjComm.Pol_UserInteractions(TestAction.ADD_LOAD, CoilType.SINGLECOIL);
                    ObjComm.Pol_UserInteractions(TestAction.DETECT, target_CoilType);
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // Getupdatedmsgs is read only after waitforvalidMsgs returns, so the helper
                    // holds what was captured by then; ValidateTest uses only the first helper in
                    // this list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.COMPLETE, target_CoilType));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // No service is started and no helper is stored on this path, so ValidateTest
                // later adds no sub-results and this FAIL stands alone.
                testObj.TestResultObject.UpdateTestDesc("This test case requires the DUT to be capable of supporting cloak when the tester initiates it. Please update the self-declaration form and rerun");
                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return bresult;
        }
        public bool ValidateTest()
        {
            bool bresult = false;

            // With no helper, because the capability check failed or the case was not selected,
            // validation is skipped entirely.
            if (qIvalidationhelpers.Count > 0) ValidateSubtest(testCase.TestResultObject, (qIvalidationhelpers[0]));
            return bresult;
        }
        /// <summary>
        /// testobj receives the sub-results, and QiPktData supplies both the phase list searched
        /// here and the flat message list used for response and timing lookups.
        /// </summary>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;

            // Which sub-results are added depends on how far the search gets. Unless an exception
            // is thrown first, TestCLoakl is always added. The detect and EOP results are added
            // only when the negotiation phase is found, and the last three only when exactly five
            // EOP packets are seen.
            QiDataResultsModel.QITestResult TestCLoakl = new QiDataResultsModel.QITestResult("TD_1_10_5_7 : verify SRQ CloakL ", 1);
            QiDataResultsModel.QITestResult TestCLoakDetect = new QiDataResultsModel.QITestResult("TD_1_10_5_7 : verify SRQ Detect ", 2);
            QiDataResultsModel.QITestResult TestCLoakEOP = new QiDataResultsModel.QITestResult("TD_1_10_5_7 : verify EOP/cloak count 5 ", 3);
            QiDataResultsModel.QITestResult Testcloaktdactive = new QiDataResultsModel.QITestResult("TD_1_10_5_7 : verify  tdactive ", 4);
            QiDataResultsModel.QITestResult TestCloaktDetect = new QiDataResultsModel.QITestResult("TD_1_10_5_7 : verify  tDcloakdetect ", 5);
            QiDataResultsModel.QITestResult TestCloakTCloak = new QiDataResultsModel.QITestResult("TD_1_10_5_7 : verify  tCloak ", 5);
            try
            {
                // Looks up the QI_240_360_NEGOTIATION phase among the captured phases; if it is
                // missing, only TestCLoakl is recorded, as a failure.
                QIPhaseControl Ping_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_240_360_NEGOTIATION, 0, 0, (MsgType)QiProtocolBase.PktRegisterType.RX_BPP);
                if (Ping_Phase != null)
                {
                    double CloakL = 8700;
                    QIMsg qiMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Ping_Phase.qIMsgs, (MsgType)MsgDecodedEnum.TX_NEGOTIATE_CLOAK, MsgDecodedEnum.DecodedVal, ((double)CloakL / 100));

                    if (qiMsg != null)
                    {
                        // The decoded negotiate-cloak value is rounded to one decimal and must
                        // equal CloakL / 1000. With CloakL = 8700, a decoded 8.66 rounds to 8.7
                        // and passes, while 8.64 rounds to 8.6 and fails.
                        if (Math.Round(qiMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.DecodedVal).DecodedVal, 1) == (CloakL / 1000))
                        {
                            QIMsg qiResp = ObjComm.obj_MPPhelper.GetQImessageResponse(Ping_Phase.qIMsgs, qiMsg, MsgDecodedEnum.MESSAGE_HEADER);
                            if (qiResp != null)
                            {
                                // Passes only when the response header is an ACK, and any other
                                // response header fails the check; UpdateTestResultswithMapping
                                // then attaches the message and a description matching the
                                // outcome.
                                TestCLoakl.UpdateTestResult((QiPktAnalytics.ACK_Response)qiResp.msgType == (QiPktAnalytics.ACK_Response)QiProtocolBase.HeaderPacketType.ACK ? TestResult.PASS : TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestCLoakl, qiMsg, $"{(TestCLoakl.TestResult == TestResult.PASS ? "ACK response" : "Unexpected response")} for SRQ/cloakl = {CloakL}ms");
                            }
                            else
                            {
                                TestCLoakl.UpdateTestDesc("Response not found for SRQ/cloakl packet");
                                TestCLoakl.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            TestCLoakl.UpdateTestDesc($"SRQ/cloakl packet negotiate cloak delay value not set to {CloakL}ms");
                            TestCLoakl.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        TestCLoakl.UpdateTestDesc("SRQ Cloak Low Packet was not found, verify setup and rerun");
                        TestCLoakl.UpdateTestResult(TestResult.FAIL);
                    }

                    testobj.AddTest(TestCLoakl);

                    double CloakDetect = 200;

                    // This search uses GetExpectedQIMessage on the CloakDetectVal element with
                    // CloakDetect / 1000 = 0.2, and no separate value comparison follows, so
                    // finding the message is enough to reach the response check.
                    var qiMSGDetect = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Ping_Phase.qIMsgs, (MsgType)MsgDecodedEnum.TX_NEGOTIATE_CLOAK, MsgDecodedEnum.CloakDetectVal, ((double)CloakDetect / 1000));

                    if (qiMSGDetect != null)
                    {
                        var QiResp = ObjComm.obj_MPPhelper.GetQImessageResponse(Ping_Phase.qIMsgs, qiMSGDetect, MsgDecodedEnum.MESSAGE_HEADER);
                        if (QiResp != null)
                        {
                            TestCLoakDetect.UpdateTestResult((QiPktAnalytics.ACK_Response)QiResp.msgType == (QiPktAnalytics.ACK_Response)QiProtocolBase.HeaderPacketType.ACK ? TestResult.PASS : TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestCLoakDetect, qiMSGDetect, $"{(TestCLoakDetect.TestResult == TestResult.PASS ? "ACK response" : "Unexpected response")} for SRQ/detect = {CloakDetect}ms");
                        }
                        else
                        {
                            TestCLoakDetect.UpdateTestDesc("Response not found for SRQ/detect packet");
                            TestCLoakDetect.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        TestCLoakDetect.UpdateTestDesc("SRQ detect was not found, verify setup and rerun");
                        TestCLoakDetect.UpdateTestResult(TestResult.FAIL);
                    }

                    testobj.AddTest(TestCLoakDetect);

                    // If no QI_CLOAK_DETECT_TEST phase is found relative to the negotiation phase,
                    // TestCLoakEOP is recorded as failed and all timing checks are skipped.
                    QIPhaseControl PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_CLOAK_DETECT_TEST, Ping_Phase.index, 0, 0);
                    if (PT_Phase != null)
                    {
                        var CloakEOP = ObjComm.obj_MPPhelper.iterrateCLoakSequencedPhase(Testcloaktdactive, QiPktData.QIPhaseControl);
                        if (CloakEOP != null && CloakEOP.Count > 0)
                        {
                            // Exactly five RX_EOP packets are required among the returned cloak
                            // sequence messages; four or six both fail TestCLoakEOP and skip the
                            // tdactive, tDcloakdetect and tCloak checks.
                            var tmpEOP = CloakEOP.FindAll(x => x.msgType == (MsgType)QiProtocolBase.PktRegisterType.RX_EOP);
                            if (tmpEOP.Count == 5)
                            {
                                TestCLoakEOP.UpdateTestResult(TestResult.PASS);
                                testobj.AddTest(TestCLoakEOP);

                                ObjComm.obj_MPPhelper.verifytdactiveCloakSequence(Testcloaktdactive, CloakEOP, QiPktData.qIMsgs);
                                testobj.AddTest(Testcloaktdactive);
                                ObjComm.obj_MPPhelper.verifyTCloackDetect(TestCloaktDetect, CloakEOP, QiPktData.qIMsgs);
                                testobj.AddTest(TestCloaktDetect);
                                // Takes the last RX_EOP message of each captured phase and drops
                                // phases that have none, so the list holds at most one EOP per
                                // phase, in phase order; verifytCloak measures the gap after each
                                // of these.
                                var itcloakdetectlists = QiPktData.QIPhaseControl.Select(x => x.qIMsgs.LastOrDefault(y => y.msgType == (MsgType)QiProtocolBase.PktRegisterType.RX_EOP)).Where(z => z != null).ToList();

                                verifytCloak(itcloakdetectlists, QiPktData.qIMsgs, TestCloakTCloak);
                                testobj.AddTest(TestCloakTCloak);
                            }
                            else
                            {
                                TestCLoakEOP.UpdateTestDesc("5 EOP packet was not found, verify setup and rerun");
                                TestCLoakEOP.UpdateTestResult(TestResult.FAIL);
                                testobj.AddTest(TestCLoakEOP);
                            }
                        }
                        else
                        {
                            TestCLoakEOP.UpdateTestDesc("5 cloaking sequence was not found, verify setup and rerun");
                            TestCLoakEOP.UpdateTestResult(TestResult.FAIL);
                            testobj.AddTest(TestCLoakEOP);
                        }
                    }
                    else
                    {
                        TestCLoakEOP.UpdateTestDesc("PT phase was not found, verify setup and rerun");
                        TestCLoakEOP.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(TestCLoakEOP);
                    }
                }
                else
                {
                    TestCLoakl.UpdateTestDesc("360 Negotiation Sequence was not found, verify setup and rerun");
                    TestCLoakl.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(TestCLoakl);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends validation at that point and is only logged. Sub-results
                // already added to testobj stay there, and the remaining ones are never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VERBOSE_ERROR, "TD_1_8_5_8_MPP_PTX_CPX_CLOAK_DETECT_PING --> ValidateSubtest()" + ex);
            }

            return bResult;
        }
        /// <summary>
        /// Measures each cloak interval from the end of an EOP packet, or of its response when one
        /// is found, to the start of the last FOD header message before the next EOP packet, and
        /// records each measurement in itest.
        /// </summary>
        public void verifytCloak(List<QIMsg> EOPPackets, List<QIMsg> qimsgs, QiDataResultsModel.QITestResult itest)
        {
            double fromtime;
            double startPtTime = 0;
            bool bfail = true;

            QIMsg qiMsg = null;
            double MeasuredTCloak = 0;
            for (var i = 0; i < EOPPackets.Count; i++)
            {
                var qiResp = ObjComm.obj_MPPhelper.GetQImessageResponse(qimsgs, EOPPackets[i], MsgDecodedEnum.MESSAGE_HEADER);

                // When the EOP has a response, its stop time is used, so the interval is counted
                // from after the response rather than after the EOP itself.
                if (qiResp != null)
                    fromtime = qiResp.dStopTime;
                else
                    fromtime = EOPPackets[i].dStopTime;

                // The last EOP has no following packet to bound the search, so it yields no
                // measurement; N EOP packets give at most N - 1 intervals.
                if ((i + 1) < EOPPackets.Count)
                {
                    // FindLast returns the last message in list order that is a FOD header with
                    // iMsgInd below the next EOP's index; the search sets no lower bound at the
                    // current EOP.
                    qiMsg = qimsgs.FindLast(x => x.iMsgInd < EOPPackets[i + 1].iMsgInd && x.msgType == (MsgType)QiProtocolBase.HeaderPacketType.FOD);
                    if (qiMsg != null)
                    {
                        startPtTime = qiMsg.dStartTime;
                        MeasuredTCloak = startPtTime - fromtime;
                        // The window 8.265 to 9.135 is 8.7 plus or minus 5 percent. For example,
                        // fromtime 100.0 and a FOD start of 108.9 give 8.9 and pass, while a start
                        // of 109.2 gives 9.2 and sets default(TestResult).
                        itest.UpdateTestResult((MeasuredTCloak >= 8.265 && MeasuredTCloak <= 9.135) ? TestResult.PASS : default(TestResult));
                        itest.UpdateTestDesc($"Measured TCloak {i + 1} is {MeasuredTCloak.FormatTime(Units.mS)} at {startPtTime.FormatTime(Units.mS)}");
                        // Every interval that ends up as default(TestResult) is mapped onto itest
                        // with its packet index and times, and it clears bfail.
                        if (itest.TestResult == default(TestResult))
                        {
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, qiMsg.GlobalPktIndex, fromtime, startPtTime, "");
                            bfail = false;
                        }
                        // Stops after the interval measured at i == 4. If no interval was mapped
                        // as default(TestResult) by then, the last measured interval is mapped
                        // instead, so the result still points at a packet.
                        if (i == 4)
                        {
                            if (bfail && qiMsg != null)
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, qiMsg.GlobalPktIndex, fromtime, startPtTime, "");

                            break;
                        }

                    }
                }
            }
        }
    }
}
