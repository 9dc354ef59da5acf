/*
 * Runs a configuration-phase test in which the tester sends a Prop/16 packet
 * (MsgType.Proprietary_0xC4) and the response of the unit under test is graded. ExecuteTestcase
 * builds the payload, drives the configuration and activation prompts, waits for the packet, and
 * stores the messages as a QIvalidationhelper before stopping the service. ValidateTest must come
 * after it and reads only the first stored helper. It records whether the packet was sent, checks
 * the Ext bit of the identification packet, and measures T_terminate. If nothing was captured, it
 * marks the test NT.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using PacketModuleLib;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_043 : iTestCase
    {

        #region Data Members

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// One entry per selected ExecuteTestcase run. Only index 0 is ever validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties


        /// <summary>
        /// Holds the UpdatePayload result. ExecuteTestcase sends a new list made of 0xC4 followed
        /// by these bytes.
        /// </summary>
        List<byte> payload = new List<byte>();

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;

            }

            set
            {
                testObj = value;
            }
        }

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

        #endregion

        #region

        /// <summary>
        /// An empty helper list is the state ValidateTest treats as no capture.
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_043()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region iTestcase
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;

            // The service is stopped again at the end even when the test is not selected; in that
            // case no capture is added.
            m_ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {

                payload = m_ObjComm.objhelper.UpdatePayload(0xC4);
                // For example, with one byte returned by UpdatePayload, the sent list has two
                // bytes and 0xC4 first. That value matches the Proprietary_0xC4 type used by the
                // status element and validation.
                List<byte> payloadin = new List<byte>() { 0xC4 };
                payloadin.AddRange(payload);
                m_ObjComm.StartTestCase_V_1_3(6, CoilType.OPEN, SectionID.Section_8, false, true, payloadin);
                m_ObjComm.Pol_UserInteractions(TestAction.CONFIGURATION, CoilType.OPEN, true);
                m_ObjComm.Pol_UserInteractions(TestAction.ACTIVATION, CoilType.OPEN, true);
                // Waits for the packets in the AddStatusMsgs list and passes in the one-minute
                // delay from QITimingParameters.
                m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._1_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The capture is stored whether or not the wait succeeded.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CFG_Ph_002, CoilType.OPEN));

            }
            m_ObjComm.Stop_Service(testCase.TestId.ToString());

            return blnRetVal;
        }



        /// <summary>
        /// With a stored capture, the overload below does the grading. Without one, the test is NT
        /// and the user is asked to re-run.
        /// </summary>
        public bool ValidateTest()
        {
            bool blnRetVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                blnRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blnRetVal;
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Validation for valid messages
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRetVal = false;
            try
            {
                QITestResult badPktTest = new QITestResult("TD_8_2_6 : Verify Prop/16 packet", 1);
                QITestResult extField = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult tTerm = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);

                // Finds the PHASE_D phase in the captured phase data. A null result sends grading
                // to the final else branch, which works from the whole capture.
                QIPhaseControl qiPhCtrl = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_D, 0, 2);
                if (qiPhCtrl != null)
                {
                    // Reference packet for this branch. Only messages that start after it count
                    // for T_terminate.
                    QIMsg Illegal_pkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhCtrl, MsgType.Proprietary_0xC4, 1);
                    if (Illegal_pkt != null)
                    {
                        //TD_8_2_6 : Verify Illegal packet 
                        ModuleHelperTPR.Map_TestResult_Index_Timing(badPktTest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        badPktTest.UpdateTestResult(TestResult.PT);
                        badPktTest.UpdateTestDesc("Tester sent Prop/16 data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        qITest.AddTest(badPktTest);

                        //TD_8_2_6 : Verify Ext field

                        QIMsg identpkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhCtrl, MsgType.Identification, 1);
                        // Sub-result 2 is filled from the same phase's Identification packet, even
                        // if that lookup returned nothing.
                        m_ObjComm.objhelper.VerifyIdentificationPacket(extField, identpkt, 1);
                        qITest.AddTest(extField);

                        // Preferred source for T_terminate: the first COIL_A_VOLTAGE assertion
                        // message, in list order, that starts after the packet.
                        AssersionMsg coilA_V = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COIL_A_VOLTAGE && x.dStartTime > Illegal_pkt.dStartTime);
                        if (coilA_V != null)
                        {
                            m_ObjComm.objhelper.GetT_terminatefromCoilVtg(tTerm, coilA_V, Illegal_pkt, m_ObjComm.m_MeasurementObj);

                        }
                        //TD_8_2_6 : Verify T_Terminate
                        else
                        {
                            // Used only when no coil-voltage message follows the packet. If no
                            // QIA_START_OF_DETECT message follows either, sub-result 3 is FT.
                            QIMsg vt_1031 = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QIA_START_OF_DETECT && x.dStartTime > Illegal_pkt.dStartTime);
                            if (vt_1031 != null)
                            {
                                m_ObjComm.objhelper.GetT_terminate(tTerm, vt_1031, Illegal_pkt, m_ObjComm.m_MeasurementObj);
                            }
                            //Failed as 1A not found and 1031 is not having resonse

                            else
                            {
                                tTerm.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                tTerm.UpdateTestResult(TestResult.FT);

                            }
                        }
                        qITest.AddTest(tTerm);

                    }

                    else
                    {
                        // No Prop/16 packet in the phase: only sub-result 1 is added, as NT, and
                        // the other checks are skipped.
                        badPktTest.UpdateTestResult(TestResult.NT);
                        badPktTest.UpdateTestDesc("Tester unable to send Prop/16 packet, Verify the setup and rerun");
                        qITest.AddTest(badPktTest);
                    }

                }
                else
                {
                    // Grading by the expected message length that EnumHelper returns for
                    // Proprietary_0xC4.
                    m_ObjComm.objhelper.ValidateIllegalPacketsTermination(badPktTest, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_0xC4));
                    qITest.AddTest(badPktTest);

                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the TestId and ends validation. Sub-results already
                // added remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnRetVal;
        }


        /// <summary>
        /// Single status element for Proprietary_0xC4, with the texts shown while waiting and once
        /// the packet is seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            //Col1   Col2     
            //Msg#   Rxed      
            List<StatusMessageElement> statusMsgList = new List<StatusMessageElement>();

            StatusMessageElement strMsg = new StatusMessageElement(MsgType.Proprietary_0xC4, false, 1);
            strMsg.strReceivedExpData = "Tester sent Prop/16 data packet.";
            strMsg.strNotreceivedExpData = "Tester yet to send Prop/16 data packet, please adjust the coil!";

            statusMsgList.Add(strMsg);
            return new StatusMessage(statusMsgList, 1);
        }
        #endregion
    }
}
