/*
 * Runs and grades one test in which the tester injects an ADT/7e packet and the unit under test is
 * judged on how it ends power transfer. ExecuteTestcase builds the packet from the message-type
 * byte plus a helper-built payload, hands it to the tester run, prompts the operator to move the
 * coil, waits for the status element from AddStatusMsgs, and stores the captured messages as one
 * QIvalidationhelper. ValidateTest later reads the first stored helper and adds up to three
 * sub-results to the test's result object. The shared ObjComm instance and the helper list link
 * the two stages, so ExecuteTestcase must run before ValidateTest.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_038 : iTestCase
    {
        #region Public Properties 
        /// <summary>
        /// Supplies the test id used for starting, stopping and logging, the selection flag, and
        /// the result object that ValidateTest fills. Both entry points dereference it, so it must
        /// be set before either runs.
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
        /// Holds the captured message sets, with one added per selected run. ValidateTest reads
        /// only index 0.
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
        /// <summary>
        /// Holds the payload bytes for the injected packet. Each selected ExecuteTestcase run
        /// replaces it with the result of UpdatePayload.
        /// </summary>
        private List<byte> payload = new List<byte>();
        #endregion

        #region Constructors
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_038()
        {
            // The communication object comes from GetTesterCommCfgObject rather than being
            // constructed here. The helper list starts empty, so ValidateTest reports Invalid if
            // nothing was ever captured.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        /// <summary>
        /// Test Description: This test case verifies the SUT response on receiving ADT/7e in ID Sequence 4.5.5.1.At the beginning of first configuration message, Tester sends ADT/7e where ext=0 and ConfigurationCounter = 00h. 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            // Start_Service and Stop_Service run whether or not the case is selected, so every
            // call is bracketed by both.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload(Convert.ToInt32(MsgType.Auxiliary_Data_Transport_7_Even));

                // The sent packet is the ADT/7e type byte first, followed by the UpdatePayload
                // bytes in their order.
                List<byte> lst = new List<byte> { (byte)MsgType.Auxiliary_Data_Transport_7_Even };
                lst.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(6, CoilType.PTx_Bsut_CPx, SectionID.Section1_TD_8_2_1, false, true, lst, false, -1, true);
                // The operator is prompted in this order: first AdjustPRUToCPx, then
                // AdjustCPxToPrU, both before the wait for messages.
                ObjComm.Pol_UserInteractions(TestAction.AdjustPRUToCPx, CoilType.PTx_Bsut_CPx, true);
                ObjComm.Pol_UserInteractions(TestAction.AdjustCPxToPrU, CoilType.PTx_Bsut_CPx, true);
                // Waits using the one-minute timing parameter and the status message from
                // AddStatusMsgs. The messages read afterwards by Getupdatedmsgs are stored as an
                // Informative subtest for the PTx_Bsut_CPx coil.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Informative, CoilType.PTx_Bsut_CPx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return bResult;
        }

        public bool ValidateTest()
        {
            bool bResult = false;
            // An empty list means nothing was captured, for example because the case was not
            // selected. The result is then set to Invalid instead of being validated.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's current TestResult through UpdateTestResult once
                // the sub-results have been added.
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
        /// Searches in a fixed chain: the first beacon phase, then a later message phase holding
        /// ADT/7e, then the ADT/7e packet itself. A missing link ends the check with a single
        /// sub-result. Exceptions are logged and swallowed, so sub-results added before a failure
        /// remain in qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                QITestResult testresult1 = new QITestResult("TD_8_2_6 : Verify ADT/7e packet", 1);
                QITestResult testresult2 = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult testresult3 = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                double iStartTime = 0;
                // The beacon phase's index anchors the message-phase search. Its Restrict packet
                // is also the one passed to VerifyIdentificationPacket.
                QIPhaseControl option = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.BEACON_PHASE, 0, 1);
                if (option != null)
                {
                    QIPhaseControl ADT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.MSG_PHASE, option.index, 1, MsgType.Auxiliary_Data_Transport_7_Even);
                    if (ADT != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ADT, MsgType.Auxiliary_Data_Transport_7_Even, 1);
                        if (Illegal_pkt != null)
                        {
                            // Sub-result 1 records the packet's global index and its start and
                            // stop times, and is marked Info because sending the packet is the
                            // tester's own action.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testresult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            testresult1.UpdateTestResult(TestResult.Info);
                            testresult1.UpdateTestDesc("Tester sent ADT/7e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.uSec));
                            qITest.AddTest(testresult1);
                            QIMsg identification_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(option, MsgType.Restrict, 1);
                            ObjComm.objhelper.VerifyIdentificationPacket(testresult2, identification_pkt, 1);
                            qITest.AddTest(testresult2);
                            // T_terminate is first taken from the first falling-voltage assertion
                            // after the packet start. For example, with the packet starting at
                            // 1000 and assertions at 900 and 1500, the one at 1500 is used. Only
                            // if no such assertion exists does the code fall back to the first A13
                            // out-of-range message after the packet.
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
                                    // If neither event follows the packet, sub-result 3 is marked
                                    // FAIL.
                                    testresult3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    testresult3.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            qITest.AddTest(testresult3);
                        }
                        else
                        {
                            testresult1.UpdateTestResult(TestResult.Invalid);
                            testresult1.UpdateTestDesc("Tester unable to send ADT/7e packet, Verify the setup and rerun");
                            qITest.AddTest(testresult1);
                        }
                    }
                    else
                    {
                        // When no message phase with ADT/7e is found, the outcome is delegated to
                        // ValidateIllegalPacketsTermination, which receives the ADT/7e message
                        // length.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(testresult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_7_Even));
                        qITest.AddTest(testresult1);
                    }
                }
                else
                {
                    // When no beacon phase is found at all, the run is marked Invalid with no
                    // further checks.
                    testresult1.UpdateTestResult(TestResult.Invalid);
                    testresult1.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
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
        /// Builds the single-element status message passed to waitforvalidMsgs. The element is
        /// ADT/7e with count 1 and SendingPktType, along with the operator texts for when the
        /// packet has or has not been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ltStatus = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_7_Even, false, 1, MsgDecodedEnum.SendingPktType);
            statusMessageElement.strReceivedExpData = @"Tester sent ADT/7e data packet.";
            statusMessageElement.strNotreceivedExpData = @"Tester yet to send ADT/7e data packet, please adjust the coil!";
            ltStatus.Add(statusMessageElement);
            return new StatusMessage(ltStatus);
        }


    }
}
