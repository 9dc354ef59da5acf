/*
 * Runs and grades one test in which the tester injects a Prop/7 packet (Proprietary_0x78) and the
 * unit under test is judged on how it ends power transfer. ExecuteTestcase builds the packet as
 * the type byte followed by a helper payload, starts the tester run, prompts two coil moves, waits
 * on AddStatusMsgs' status element, and stores the capture as a QIvalidationhelper. ValidateTest
 * checks the first capture, looking for the Prop/7 packet directly in the beacon phase rather than
 * in a separate message phase. ExecuteTestcase must run before ValidateTest, since the helper list
 * is the only data passed between them.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_040 : iTestCase
    {
        #region Public Properties 
        /// <summary>
        /// Carries the test id, selection flag and result object that both entry points use without
        /// a null check.
        /// </summary>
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
        /// <summary>
        /// Holds one capture per selected run. ValidateTest looks only at the first one.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #region Private Declarations
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private List<byte> payload = new List<byte>();
        #endregion

        #region Constructors
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_040()
        {
            // The shared communication object is obtained from GetTesterCommCfgObject. The empty
            // capture list makes an unexecuted case validate as Invalid.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        /// <summary>
        /// Test Description: This test case verifies the SUT response on receiving a Prop/7 packet
        /// at the beginning of the configuration phase.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            // The start and stop calls bracket every call; only the test steps depend on
            // m_IsSelected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload(Convert.ToInt32(MsgType.Proprietary_0x78));

                // The Proprietary_0x78 type byte leads the packet and the UpdatePayload bytes
                // follow it.
                List<byte> lst = new List<byte> { (byte)MsgType.Proprietary_0x78 };
                lst.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(6, CoilType.PTx_Bsut_CPx, SectionID.Section1_TD_8_2_1, false, true, lst, false, -1, true);
                // The operator is prompted to move to CPx and then back to PrU, in that order,
                // before the wait.
                ObjComm.Pol_UserInteractions(TestAction.AdjustPRUToCPx, CoilType.PTx_Bsut_CPx, true);
                ObjComm.Pol_UserInteractions(TestAction.AdjustCPxToPrU, CoilType.PTx_Bsut_CPx, true);
                // Waits using the one-minute delay and the Prop/7 status element, then stores the
                // messages from Getupdatedmsgs as an Informative capture.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Informative, CoilType.PTx_Bsut_CPx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return bResult;
        }

        public bool ValidateTest()
        {
            bool bResult = false;
            // With nothing captured, the case is marked Invalid instead of being checked.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bResult;

        }
        /// <summary>
        /// Looks up the beacon phase and then the Prop/7 packet inside that same phase, unlike the
        /// ADT variants, which search a later message phase. Exceptions are logged and swallowed,
        /// leaving earlier sub-results in place.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                QITestResult testresult1 = new QITestResult("TD_8_2_6 : Verify Prop/7 packet", 1);
                QITestResult testresult2 = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult testresult3 = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                double iStartTime = 0;
                // The same beacon phase supplies both the Prop/7 packet and the Restrict packet
                // checked by VerifyIdentificationPacket.
                QIPhaseControl option = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.BEACON_PHASE, 0, 2);
                if (option != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(option, MsgType.Proprietary_0x78, 1);
                    if (Illegal_pkt != null)
                    {
                        // Sub-result 1 stores the packet's index and timing and is marked Info,
                        // since sending the packet is the tester's step.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        testresult1.UpdateTestResult(TestResult.Info);
                        testresult1.UpdateTestDesc("Tester sent Prop/7 data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.uSec));
                        qITest.AddTest(testresult1);
                        QIMsg identification_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(option, MsgType.Restrict, 1);
                        ObjComm.objhelper.VerifyIdentificationPacket(testresult2, identification_pkt, 1);
                        qITest.AddTest(testresult2);
                        // The first falling-voltage assertion after the packet start wins. For
                        // example, with a packet at 500 and assertions at 400 and 700, the one at
                        // 700 is used. Otherwise the first later A13 out-of-range message is used.
                        AssersionMsg asersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FALL_VOLTAGE_BELOW_LOWER_THRESHOLD && x.dStartTime > Illegal_pkt.dStartTime);
                        if (asersionMsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(testresult3, asersionMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            QIMsg qIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.A13_OutOfRange_PowerTransmissionDisablingCompatibilityIndicator && x.dStartTime > Illegal_pkt.dStartTime);
                            if (qIMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(testresult3, qIMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // Sub-result 3 fails when neither kind of event follows the
                                // packet.
                                testresult3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                testresult3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(testresult3);
                    }
                    else
                    {
                        // The beacon phase exists but holds no Prop/7 packet, so sub-result 1 is
                        // Invalid.
                        testresult1.UpdateTestResult(TestResult.Invalid);
                        testresult1.UpdateTestDesc("Tester unable to send Prop/7 packet, Verify the setup and rerun");
                        qITest.AddTest(testresult1);
                    }
                }
                else
                {
                    // When no beacon phase is found, ValidateIllegalPacketsTermination grades
                    // sub-result 1 using the Prop/7 message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(testresult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_0x78));
                    qITest.AddTest(testresult1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex.ToString());

            }
            return bResult;
        }

        /// <summary>
        /// Gives waitforvalidMsgs a single Prop/7 element (count 1, SendingPktType) together with
        /// the operator texts for whether the packet has been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ltStatus = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Proprietary_0x78, false, 1, MsgDecodedEnum.SendingPktType);
            statusMessageElement.strReceivedExpData = @"Tester sent Prop/7 data packet.";
            statusMessageElement.strNotreceivedExpData = @"Tester yet to send Prop/7 data packet, please adjust the coil!";
            ltStatus.Add(statusMessageElement);
            return new StatusMessage(ltStatus);
        }



    }
}
