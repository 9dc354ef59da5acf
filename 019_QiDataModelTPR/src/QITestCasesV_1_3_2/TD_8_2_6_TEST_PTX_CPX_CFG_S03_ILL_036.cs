/*
 * Sends a payload of 0x68 followed by the MT_802 bytes from UpdatePayload, then prompts a detach
 * and an attach of the ptx coil. After that it captures messages and checks how the BSUT answered.
 * ExecuteTestcase stores the capture in a helper, and ValidateTest grades only the first helper
 * stored, so the two calls must run in that order on one instance. Unlike the termination-phase
 * search used elsewhere, the MT_802 packet is looked for inside the attachment phase itself. When
 * that phase is absent, grading is handed to ValidateIllegalPacketsTermination.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;
using QiDataResultsModel;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_036 : iTestCase
    {
        #region Initialization

        /// <summary>
        /// Comm object shared by every step; its objhelper does the packet lookups, and its
        /// m_MeasurementObj feeds the T_terminate calculations.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Starts empty in the constructor; a selected run adds one helper, and an empty list makes
        /// ValidateTest report FRPA.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Holds the MT_802 bytes that UpdatePayload returns, appended after 0x68 to form
        /// RandomPayload.
        /// </summary>
        private List<byte> payload = new List<byte>();
        #endregion Initialization

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_036()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool rtn = false;
            // The same test id opens and closes the service, and the close runs whether or not the
            // case was selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Send configuration phase Message with  Ext bit set 0 (ID 0x68)
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.MT_802);
                List<byte> RandomPayload = new List<byte>() { 0x68 };
                RandomPayload.AddRange(payload);
                #region startcoildetachbeforecontentiontest
                ObjComm.StartTestCase_V_1_3(6, AppFrameWork.CoilType.ptx, SectionID.PE3_1_3_2, false, true, RandomPayload, false, -1, true, 0, false, false, -1);
                // The coil prompts follow the tester start, so their order relative to
                // StartTestCase_V_1_3 and waitforvalidMsgs is fixed by these calls.
                ObjComm.Pol_UserInteractions(TestAction.Detach, CoilType.ptx, true);
                ObjComm.Pol_UserInteractions(TestAction.Attach, CoilType.ptx, true);
                #endregion
                // The wait is keyed to the MT_802 element from AddStatusMsgs; whatever
                // Getupdatedmsgs returns afterwards is stored for ValidateTest, even if that
                // element never arrived.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ValidateConfigurations, CoilType.ptx));
            }
            #region StoppingServices
            ObjComm.Stop_Service(testCase.TestId.ToString());
            #endregion
            return rtn;
        }


        public bool ValidateTest()
        {
            bool rtn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The return value is whatever the two-argument overload yields; the overall
                // verdict is read back from TestResultObject.
                rtn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                //Test could not be executed as the required data is not available later. 
                testCase.TestResultObject.UpdateTestResult(TestResult.FRPA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return rtn;

        }

        /// <summary>
        /// Adds sub-results for the MT_802 packet, the Ext bit and T_terminate, or a single entry
        /// when the attachment phase or the packet is missing.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool rtn = false;
            try
            {
                QITestResult qITestIDPkt = new QITestResult("TD_8_2_6 : Verify Prop/6 packet", 1);
                QITestResult qITestIDPktExtfield = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult qITestTterminate = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                double tMeasuredTerminate = 0;

                // The attachment phase is searched with a final argument of 2, and the MT_802
                // packet and the identification packet are both taken from this same phase.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ph_3_AttachementProcedure, 0, 2);
                if (qIPhase != null)
                {
                    // The first MT_802 packet in the attachment phase is taken; its start time
                    // anchors the T_terminate search below.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.MT_802, 1);
                    if (Illegal_pkt != null)
                    {
                        // Records the packet's global index and start and stop times against
                        // sub-result 1, which is marked Info because it only reports when the
                        // packet was sent.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestIDPkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITestIDPkt.UpdateTestResult(TestResult.Info);
                        qITestIDPkt.UpdateTestDesc("Tester sent Prop/6 data packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, AppFrameWork.Units.SECONDS));
                        qITest.AddTest(qITestIDPkt);
                        QIMsg msg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.MT_SUP_PE_PTX_CPX_CFG_S03, 1);
                        ObjComm.objhelper.VerifyIdentificationPacket(qITestIDPktExtfield, msg, 1);
                        qITest.AddTest(qITestIDPktExtfield);

                        // Measuring Tterminate 
                        AssersionMsg msgcoilPhasedetach = qIvalidationhelper.FWassersionMsgs.Find(item => item.msgType == MsgType.FWcoilPowerState && item.dStartTime > Illegal_pkt.dStartTime);
                        if (msgcoilPhasedetach != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestTterminate, msgcoilPhasedetach, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback when no power assertion follows: the first MT_SUP_PS_S04
                            // message after the MT_802 packet is used for the timing instead.
                            QIMsg msg_Tx = qIvalidationhelper.qIMsgs.Find(item => item.msgType == MsgType.MT_SUP_PS_S04 && item.dStartTime > Illegal_pkt.dStartTime);
                            if (msg_Tx != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestTterminate, msg_Tx, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither event follows the packet, so T_terminate is reported as
                                // a failure.
                                qITestTterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestTterminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qITestTterminate);
                    }
                    else
                    {
                        qITestIDPkt.UpdateTestResult(TestResult.FRPA);
                        qITestIDPkt.UpdateTestDesc("Tester unable to send Prop/6 packet, Verify the setup and rerun");
                        qITest.AddTest(qITestIDPkt);

                    }
                }
                else
                {
                    // With no attachment phase at all, ValidateIllegalPacketsTermination fills
                    // sub-result 1, using the length of MT_802.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestIDPkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.MT_802));
                    qITest.AddTest(qITestIDPkt);
                }
            }
            catch (Exception ee)
            {
                // Logged with the test id and not rethrown, so the caller still receives the
                // return value and any sub-results already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ee);
            }

            return rtn;
        }

        /// <summary>
        /// A single expected element, MT_802, drives the wait, along with the user prompts for the
        /// received and not-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.MT_802, false, 1, MsgDecodedEnum.STR_SP_FW_Payload_Default);
            statusMessageElement.strReceivedExpData = "Tester sent Prop/6 data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send Prop/6 data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements);
        }
    }
}
