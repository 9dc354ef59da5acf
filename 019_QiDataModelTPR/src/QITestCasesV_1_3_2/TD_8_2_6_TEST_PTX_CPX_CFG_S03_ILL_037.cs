/*
 * Sends an identification-style payload and checks how the BSUT reacts after a detach and an
 * attach of the ptx coil. The payload is 0x71 and 0x13, then the two low bytes of a random code
 * from GetRandomPRMC, high byte first, then four random bytes. The code is kept in mancode so that
 * ValidateTest, running later on the same instance, can report it and classify it. Validation
 * takes the last matching configuration packet in the attachment phase and grades its
 * identification fields and the PRMC value. It then checks the Ext bit on the first such packet
 * and measures T_terminate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_037 : iTestCase
    {
        #region Initialization

        /// <summary>
        /// Single tester comm object used for sending, capturing, packet lookups and T_terminate
        /// measurement.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ExecuteTestcase adds one capture helper per selected run; validation grades index 0
        /// only.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Written by ExecuteTestcase and read by ValidateTest, so both must run on the same
        /// instance; it stays 0 when the case is not selected, but then no helper is stored and the
        /// PRMC check is never reached.
        /// </summary>
        private uint mancode = 0;
        #endregion Initialization

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_037()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool rtn = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Send configuration phase Message with  Ext bit set 0 (ID 0x71)
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> RandomPayload = new List<byte>() { 0x71, 0x13 };
                // Only the low 16 bits of mancode are sent, high byte first: for 0x1A2B the
                // payload gets 0x1A and then 0x2B, after 0x71 and 0x13.
                mancode = ModuleHelperTPR.GetRandomPRMC();
                RandomPayload.Add((byte)((mancode >> 8) & 0xFF));
                RandomPayload.Add((byte)(mancode & 0xFF));
                // Four random bytes from getrandomData complete the payload after the code bytes.
                RandomPayload.AddRange(ObjComm.objhelper.getrandomData(4));
                #region startcoildetachbeforecontentiontest
                ObjComm.StartTestCase_V_1_3(6, AppFrameWork.CoilType.ptx, SectionID.PE3_1_3_2, false, true, RandomPayload, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.Detach, CoilType.ptx, true);
                ObjComm.Pol_UserInteractions(TestAction.Attach, CoilType.ptx, true);
                #endregion

                // Waits, with the one-minute parameter, for the configuration packet element
                // described by AddStatusMsgs before snapshotting the messages into a helper.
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
                // The verdict comes from TestResultObject, which the overload fills with
                // sub-results; rtn is just passed through.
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

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool rtn = false;
            try
            {
                QITestResult qITestIDPkt = new QITestResult("TD_8_2_6 : Verify Identification packet", 1);
                QITestResult qITestIDPktExtfield = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult qITestTterminate = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                double tMeasuredTerminate = 0;

                // The attachment phase is searched with a final argument of 2; a missing phase is
                // handed to ValidateIllegalPacketsTermination.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ph_3_AttachementProcedure, 0, 2);
                if (qIPhase != null)
                {
                    List<QIMsg> qIsims = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, (MsgType)MsgType.MT_SUP_PE_PTX_CPX_CFG_S03);

                    QIMsg Illegal_pkt = null;
                    // Illegal_pkt becomes the last packet in qIsims when the list has any entries,
                    // and stays null when it is empty.
                    foreach (var item in qIsims)
                    {
                        Illegal_pkt = qIsims.Last();
                        break;
                    }

                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestIDPkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITestIDPkt.UpdateTestResult(TestResult.Info);
                        qITestIDPkt.UpdateTestDesc("Tester sent ID data packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, AppFrameWork.Units.SECONDS));
                        // The identification fields of the chosen packet are verified into
                        // sub-result 1 first; the PRMC check below then calls UpdateTestResult on
                        // the same sub-result.
                        ObjComm.objhelper.VerifyIdentificationPacket(qITestIDPkt, Illegal_pkt, -1, 3, (int)CoilType.ptx);
                        // FRPA when mancode is 0 or one of the INVALID_36d, INVALID_51914d or
                        // INVALID_65535d codes, otherwise Info; a code of 0x1A2B, for example, is
                        // reported as Info with the text "0x1A2B".
                        if (!(mancode != (int)BSUTPRMCFWTsts.INVALID_36d && mancode != (int)BSUTPRMCFWTsts.INVALID_51914d && mancode != (int)BSUTPRMCFWTsts.INVALID_65535d && mancode != 0))
                            qITestIDPkt.UpdateTestResult(TestResult.FRPA);
                        else
                            qITestIDPkt.UpdateTestResult(TestResult.Info);
                        qITestIDPkt.UpdateTestDesc("Tester set PRMC field is 0x" + mancode.ToString("X").ToUpper());
                        qITest.AddTest(qITestIDPkt);
                        //As the Ext bit was 0 , Payload will be considered as 4 only
                        QIMsg msg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, (MsgType)MsgType.MT_SUP_PE_PTX_CPX_CFG_S03, 1);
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
                            QIMsg msg_Tx = qIvalidationhelper.qIMsgs.Find(item => item.msgType == MsgType.MT_SUP_PS_S04 && item.dStartTime > Illegal_pkt.dStartTime);
                            if (msg_Tx != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestTterminate, msg_Tx, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                qITestTterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestTterminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qITestTterminate);
                    }
                    else
                    {
                        // A phase with no configuration packet at all is graded by
                        // ValidateIllegalPacketsTermination, using the length of
                        // MT_SUP_PE_PTX_CPX_CFG_S03, as when the phase is missing.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestIDPkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.MT_SUP_PE_PTX_CPX_CFG_S03));
                        qITest.AddTest(qITestIDPkt);

                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestIDPkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.MT_SUP_PE_PTX_CPX_CFG_S03));
                    qITest.AddTest(qITestIDPkt);
                }
            }
            catch (Exception ee)
            {
                // The error is logged with the test id and suppressed; sub-results added before
                // the exception stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ee);
            }

            return rtn;
        }

        /// <summary>
        /// The wait targets one MT_SUP_PE_PTX_CPX_CFG_S03 element, with prompts telling the user to
        /// adjust the coil until it is received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.MT_SUP_PE_PTX_CPX_CFG_S03, false, 1, MsgDecodedEnum.STR_SP_FW_Payload_Default);
            statusMessageElement.strReceivedExpData = "Tester sent identification data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send identification data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements);
        }
    }
}
