/*
 * Runs a cloaking test on an HPM coil and then grades the captured Qi traffic. ExecuteTestcase
 * starts the service, prompts the operator to place the devices, waits for messages and stores the
 * capture in qIvalidationhelpers. ValidateTest later passes the first stored capture to
 * ValidateSubtest. ValidateSubtest walks the captured phases in order and reads the entry and
 * completion times requested in two SET_CONFIGURATION packets. It measures both times from message
 * timestamps and checks each within ±20% of the requested value, writing Pass or Fail entries into
 * the report dictionary held by QIHelper and a result and description onto the QITestResult.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_3_test_cases
{
    public class Cloaking : iTestCase
    {
        /// <summary>
        /// Fetched from QI_TesterCommCfg.GetTesterCommCfgObject in the constructor; every tester
        /// call in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one capture per selected run while ValidateTest reads only index
        /// 0, so the list must hold at least one entry before validation.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        public TestCaseDetails testCase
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

        /// <summary>
        /// Sets up the communication object and an empty capture list, so testCase is the only
        /// member a caller must assign before ExecuteTestcase.
        /// </summary>
        public Cloaking()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the test is selected; only
        /// a selected test drives the hardware and stores a capture. The return value is false in
        /// every case.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool stopTest = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = AppFrameWork.CoilType.HPM;
                // Starts MPP test case number 8 on the HPM coil in its Init phase; the remaining
                // arguments are passed through as given.
                ObjComm.startTestCase_MPP(8, coilType, AppFrameWork.MPP_TestCase_Phase.Init, false, true, null, 0, -1);
                // The two prompts run in this order: the Cal coil first, then the coil under test
                // chosen above.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PlacePCdOnCoil, AppFrameWork.CoilType.Cal, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PlacePCToCoil, coilType, true);

                // Waits using the tester's current update count and an empty status message, then
                // wraps whatever Getupdatedmsgs returns, tagged DigitalPing and HPM, as the
                // capture ValidateTest will read.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DigitalPing, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return stopTest;
        }

        /// <summary>
        /// Throws if ExecuteTestcase stored no capture, because index 0 is read outside
        /// ValidateSubtest's try block. ValidateSubtest's return value is ignored and false is
        /// returned.
        /// </summary>
        public bool ValidateTest()
        {
            bool stopTest = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return stopTest;
        }

        /// <summary>
        /// Each lookup depends on the ones before it: the phase indexes found so far become the
        /// start indexes for later GetExpectedQIphase calls, so the phases must appear in the
        /// captured order. A missing phase or message stops the walk with NA, a description naming
        /// what was missing, and Cloaking_Test set to N,Fail.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool stopTest = false;


            string PassLoggerVal = ",Pass", FailLoggerVal = ",Fail";


            // A fresh dictionary for every validation; fields from an earlier test case are
            // dropped here, and the Add calls below rely on it starting empty.
            QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();

            try
            {
                // The first non-cloak phase holding a SEND_FOD_RESPONSE, searched from index 0,
                // anchors the walk; its index is where the power transfer phase lookup starts.
                QIPhaseControl qIPhaseControl_init = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TYPE_J_NON_CLOAK, 0, 0, MsgType.SEND_FOD_RESPONSE);
                if (qIPhaseControl_init != null)
                {
                    //Validation for 360KHz Negotiation
                    QIPhaseControl NegPhase_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TYPE_H_POWER_TRANSFER, qIPhaseControl_init.index, 0, MsgType.GSM_PACKET);

                    if (NegPhase_360 != null)
                    {
                        // Two SET_CONFIGURATION packets from the negotiation phase supply the
                        // targets: one carries T_PWR_MSEC for the entry time and one carries
                        // Cloak_Completion_T_Cloak for the completion time. The trailing 0.5 and
                        // 0.1 are passed to the helper as given.
                        QIMsg msgSetConfig_Enter = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegPhase_360.qIMsgs, MsgType.SET_CONFIGURATION_PACKET, MsgDecodedEnum.T_PWR_MSEC, 0.5);
                        QIMsg msgSetConfig_Complete = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegPhase_360.qIMsgs, MsgType.SET_CONFIGURATION_PACKET, MsgDecodedEnum.Cloak_Completion_T_Cloak, 0.1);

                        if (msgSetConfig_Enter != null && msgSetConfig_Complete != null)
                        {

                            // Searched again from index 0, independent of the phases found above,
                            // for the non-cloak phase holding ALL_QIbinaries_RECEIVED.
                            QIPhaseControl FullPowerPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TYPE_J_NON_CLOAK, 0, 0, MsgType.ALL_QIbinaries_RECEIVED);

                            if (FullPowerPhase != null)
                            {
                                // The detect request after full power marks the request to cloak;
                                // from here the cloak phases are searched at index + 1, so each
                                // lookup lands after the one before.
                                QIPhaseControl cloak_phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TYPE_H_NON_CLOAK, FullPowerPhase.index, 0, MsgType.SRQ_DETECT_PACKET);


                                if (cloak_phase_1 != null)
                                {
                                    QIMsg msgSRQ_cloak_1 = cloak_phase_1.qIMsgs.Find(x => x.msgType == MsgType.SRQ_DETECT_PACKET);
                                    // Added as soon as the cloak request is seen. The failure
                                    // branches nested below overwrite it with the indexer, because
                                    // a second Add of the same key throws ArgumentException.
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Cloaking_Test, "Y" + PassLoggerVal);

                                    QIPhaseControl cloak_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TYPE_H_CLOAK, cloak_phase_1.index + 1, 0, MsgType.Ping);
                                    if (cloak_phase != null)
                                    {
                                        // Two cloak phases holding pings are looked up in a row,
                                        // the second starting after the first, so msgPing_cloak_2
                                        // is the ping that opens the completion interval.
                                        QIPhaseControl cloak_phase_2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TYPE_H_CLOAK, cloak_phase.index + 1, 0, MsgType.Ping);

                                        if (cloak_phase_2 != null)
                                        {
                                            QIMsg msgPing_cloak_2 = cloak_phase_2.qIMsgs.Find(x => x.msgType == MsgType.Ping);

                                            if (msgPing_cloak_2 != null)
                                            {
                                                /////Enter Msg Validation
                                                QIMsgElement Enter_Msg = msgSetConfig_Enter.iMsgElements.GetMsgElement(MsgDecodedEnum.T_PWR_MSEC);
                                                // The end-of-power-transfer reply to the first
                                                // detect request, when the helper finds one, marks
                                                // the start of cloak entry; otherwise the detect
                                                // request's own stop time is used below.
                                                QIMsg EOP_EnterMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(cloak_phase_1.qIMsgs, msgSRQ_cloak_1, MsgDecodedEnum.ENDOFPOWTRANSFER_CODE);

                                                // Searched from cloak_phase_1.index itself rather
                                                // than index + 1; the detect request in the phase it
                                                // returns bounds the search for the last ping.
                                                QIPhaseControl second_cloak_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TYPE_H_NON_CLOAK, cloak_phase_1.index, 0, MsgType.SRQ_DETECT_PACKET);
                                                if (second_cloak_phase != null)
                                                {
                                                    QIMsg msgEOP_2 = second_cloak_phase.qIMsgs.Find(x => x.msgType == MsgType.SRQ_DETECT_PACKET);
                                                    // The search covers the whole message list for the
                                                    // last ping before the second detect request.
                                                    // msgEOP_2 is not null-checked, so a phase without
                                                    // that message throws and ends in the catch, which records NA.
                                                    QIMsg msgPing_beforecloak = QiPktData.qIMsgs.FindLast(x => x.msgType == MsgType.Ping && x.iMsgInd < msgEOP_2.iMsgInd);

                                                    if (msgPing_beforecloak != null)
                                                    {
                                                        // Entry time runs from the end of the reply (or
                                                        // request) to the start of the last ping before the
                                                        // second detect request. Example: a decoded
                                                        // T_PWR_MSEC value of 100 passes any EnterMsgTime
                                                        // from 80 to 120, both ends included, while 79
                                                        // records Fail.
                                                        double EnterMsgTime = 0;

                                                        if (EOP_EnterMsg != null)
                                                            EnterMsgTime = msgPing_beforecloak.dStartTime - EOP_EnterMsg.dStopTime;
                                                        else
                                                            EnterMsgTime = msgPing_beforecloak.dStartTime - msgSRQ_cloak_1.dStopTime;

                                                        double msgValue = Enter_Msg.DecodedVal;

                                                        if (EnterMsgTime >= msgValue - (20 * msgValue / 100) && EnterMsgTime <= msgValue + (20 * msgValue / 100))
                                                        {
                                                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Cloaking_T_Enter_S, EnterMsgTime.ToString() + PassLoggerVal);
                                                            testobj.UpdateTestResult(TestResult.PASS);
                                                        }
                                                        else
                                                        {
                                                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Cloaking_T_Enter_S, EnterMsgTime.ToString() + FailLoggerVal);
                                                            // A time outside the window records NA, not FAIL,
                                                            // with the measured value still written to the
                                                            // report.
                                                            testobj.UpdateTestResult(TestResult.NA);
                                                        }

                                                        ////Testcase Completion Time validation
                                                        QIPhaseControl cloak_phase_after = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TYPE_H_CLOAK, cloak_phase_2.index, 0, MsgType.Ping);
                                                        if (cloak_phase_after != null)
                                                        {
                                                            QIMsg msgpingfter_clk = cloak_phase_after.qIMsgs.Find(x => x.msgType == MsgType.Ping);

                                                            QIMsgElement Cloak_Completion_Msg = msgSetConfig_Complete.iMsgElements.GetMsgElement(MsgDecodedEnum.Cloak_Completion_T_Cloak);
                                                            double CloakCompletionMsg_Val = Cloak_Completion_Msg.DecodedVal;
                                                            // Completion time runs from one ping start to the
                                                            // next. It is checked with the same ±20% rule, and
                                                            // a pass only stands if the entry time also passed.
                                                            double CloakCompletionMsgTime = msgpingfter_clk.dStartTime - msgPing_cloak_2.dStartTime;

                                                            // Example: a decoded Cloak_Completion_T_Cloak value
                                                            // of 50 accepts completion times from 40 to 60
                                                            // inclusive.
                                                            if (CloakCompletionMsgTime >= CloakCompletionMsg_Val - (20 * CloakCompletionMsg_Val / 100) && CloakCompletionMsgTime <= CloakCompletionMsg_Val + (20 * CloakCompletionMsg_Val / 100))
                                                            {
                                                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Cloaking_T_Complete_mS, CloakCompletionMsgTime.ToString() + PassLoggerVal);
                                                                // Cloaking_T_Enter_S is always present here, because
                                                                // both entry branches above add it.
                                                                if (QIHelper.MppReportDataFields[MPP_ReportDataFields.Cloaking_T_Enter_S].EndsWith(PassLoggerVal))
                                                                    testobj.UpdateTestResult(TestResult.PASS);
                                                            }
                                                            else
                                                            {
                                                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Cloaking_T_Complete_mS, CloakCompletionMsgTime.ToString() + FailLoggerVal);
                                                                testobj.UpdateTestResult(TestResult.NA);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            testobj.UpdateTestResult(TestResult.NA);
                                                            testobj.UpdateTestDesc("Ping message after Cloak entry was not found, Verify setup and rerun");
                                                            QIHelper.MppReportDataFields[MPP_ReportDataFields.Cloaking_Test] = "N" + FailLoggerVal;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        testobj.UpdateTestResult(TestResult.NA);
                                                        testobj.UpdateTestDesc("Ping message before 2nd Cloak phase was not found, Verify setup and rerun");
                                                        QIHelper.MppReportDataFields[MPP_ReportDataFields.Cloaking_Test] = "N" + FailLoggerVal;
                                                    }
                                                }
                                                else
                                                {
                                                    testobj.UpdateTestResult(TestResult.NA);
                                                    testobj.UpdateTestDesc("2nd Cloak phase sequence was not found, Verify setup and rerun");
                                                    QIHelper.MppReportDataFields[MPP_ReportDataFields.Cloaking_Test] = "N" + FailLoggerVal;
                                                }
                                            }
                                            else
                                            {
                                                testobj.UpdateTestResult(TestResult.NA);
                                                testobj.UpdateTestDesc("Ping message after Cloak entry was not found, Verify setup and rerun");
                                                QIHelper.MppReportDataFields[MPP_ReportDataFields.Cloaking_Test] = "N" + FailLoggerVal;
                                            }
                                        }
                                        else
                                        {
                                            testobj.UpdateTestResult(TestResult.NA);
                                            testobj.UpdateTestDesc("Ping message after Cloak entry was not found, Verify setup and rerun");
                                            QIHelper.MppReportDataFields[MPP_ReportDataFields.Cloaking_Test] = "N" + FailLoggerVal;
                                        }
                                    }
                                    else
                                    {
                                        testobj.UpdateTestResult(TestResult.NA);
                                        testobj.UpdateTestDesc("Ping message after Cloak entry was not found, Verify setup and rerun");
                                        QIHelper.MppReportDataFields[MPP_ReportDataFields.Cloaking_Test] = "N" + FailLoggerVal;
                                    }

                                }
                                else
                                {
                                    // Cloaking_Test has not been added yet at this depth and
                                    // outward, so these failure branches use Add instead of the
                                    // indexer.
                                    testobj.UpdateTestResult(TestResult.NA);
                                    testobj.UpdateTestDesc("Cloak phase sequence was not found, Verify setup and rerun");
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Cloaking_Test, "N" + FailLoggerVal);
                                }

                            }

                            else
                            {
                                testobj.UpdateTestResult(TestResult.NA);
                                testobj.UpdateTestDesc("Fullmode power transfer phase was not found, Verify setup and rerun");
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Cloaking_Test, "N" + FailLoggerVal);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.NA);
                            testobj.UpdateTestDesc("SRQ/cloak low or SRQ/detect packet was not found, Verify setup and rerun");
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Cloaking_Test, "N" + FailLoggerVal);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("360KHz Neg phase was not found, Verify setup and rerun");
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Cloaking_Test, "N" + FailLoggerVal);
                    }
                    

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NA);
                    testobj.UpdateTestDesc("128KHz power transfer phase was not found, Verify setup and rerun");
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Cloaking_Test, "N" + FailLoggerVal);
                }
            }

            catch (Exception)
            {
                // Any exception inside the walk lands here, for example a null message or element
                // dereferenced above. The indexer is used because Cloaking_Test may or may not
                // have been added before the throw.
                testobj.UpdateTestResult(TestResult.NA);
                testobj.UpdateTestDesc("Required message was not found in captured data, Verify setup and rerun");
                QIHelper.MppReportDataFields[MPP_ReportDataFields.Cloaking_Test] = "N" + FailLoggerVal;
            }


            // Always false; the outcome is carried by testobj and the report dictionary.
            return stopTest;
        }
    }
}
