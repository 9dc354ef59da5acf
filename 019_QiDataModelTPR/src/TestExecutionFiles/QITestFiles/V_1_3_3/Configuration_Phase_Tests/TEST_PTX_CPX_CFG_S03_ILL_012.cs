/*
 * Runs and grades one test case in which the tester, on the low-power coil, sends command byte
 * 0x18 followed by a payload, and then checks the traffic that follows. ExecuteTestcase brackets
 * its work between Start_Service and Stop_Service, prompts the operator, waits for the packet that
 * AddStatusMsgs describes and stores the capture in qIvalidationhelpers. ValidateTest must run
 * afterwards because it reads that stored capture. ValidateSubTest finds the configuration
 * sequence and the packet after Slug_Measure, then adds a packet-status result, an identification
 * check and a T_terminate measurement to the case result.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{ 
    /// <summary>
    /// ObjComm, testCase and qIvalidationhelpers are not declared in this class, so they come from
    /// TCExecutionAbstract; qIvalidationhelpers carries the capture from ExecuteTestcase to
    /// ValidateTest.
    /// </summary>
    class TEST_PTX_CPX_CFG_S03_ILL_012: TCExecutionAbstract
    {       
        /// <summary>
        /// Replaced in ExecuteTestcase by the bytes UpdatePayload returns for 0x18, and only used
        /// as the tail of the command list.
        /// </summary>
        List<byte> payload = new List<byte>();
        #region PreExecutionCheck
        /// <summary>
        /// PreExecutioncheck function to use to configure parameters before executing teh testcase
        /// </summary>
        ///
        public override void PreExecutionCheck() { }
        #endregion PreExecutionCheck
       
        #region PreValidationCheck
        /// <summary>
        /// PreValidationCheck function to use to configure parameters before executing teh testcase
        /// </summary>
        ///        
        public override bool PreValidationCheck()
        {
            // Returns true unconditionally, so no precondition is checked before validation.
            return true;
        }
        #endregion PreValidationCheck
        #region ExecuteTestcase
        /// <summary>
        /// Execute the automated portions of the testcase
        /// </summary>
        ///         
        public override bool ExecuteTestcase()
        {
                bool _bTCStatus = false;
                // Stop_Service at the end of the method runs whether or not the case is selected,
                // so this start is always matched; 0x00DF is passed through as given.
                ObjComm.Start_Service(testCase.TestId.ToString(), null,false,0x00DF);
            // An unselected case adds nothing to qIvalidationhelpers, so ValidateTest takes its NA
            // branch unless an earlier entry exists.
            if (testCase.TestResultObject.m_IsSelected)
            {

                payload = ObjComm.objhelper.UpdatePayload(0x18);
                // The command starts with the same selector byte used for the payload, so byteCmd
                // is 0x18 followed by the returned payload bytes.
                List<byte> byteCmd = new List<byte>() { 0x18 };
                byteCmd.AddRange(payload);
                // The numeric and boolean arguments are passed through as given; byteCmd carries
                // the command built above.
                ObjComm.StartTestCase_V_1_3(6, CoilType.Low_Power, SectionID.HIDDEN_SECTION_ID, false, true, byteCmd);

                // Align comes before Measure, so the operator positions the coil before the
                // measurement step.
                ObjComm.Pol_UserInteractions(TestAction.Align, CoilType.Low_Power, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Measure, CoilType.Low_Power, true, true);

                // AddStatusMsgs tells the wait which packet to look for, and the one-minute timing
                // parameter bounds the wait.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are wrapped as a phase-verification set for the low-power
                // coil, and ValidateTest later reads this set as qIvalidationhelpers[0].
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PHASE_VERIFICATION, CoilType.Low_Power));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null,false);
                // Grading is not done here; the pass or fail outcome comes from ValidateTest.
                return _bTCStatus;
        }
        #endregion ExecuteTestcase
        #region ValidateTest
        /// <summary>
        /// Validate the "Automated" portions of the testcase
        /// </summary>
        ///
        public override bool ValidateTest()
        {
                bool _bTCPassFail = false;
                // Only the first captured set is graded; with none, the case becomes NA and the
                // operator is asked to re-run.
                if (qIvalidationhelpers.Count > 0)
                {
                    _bTCPassFail = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes back the result object's own current TestResult after ValidateSubTest
                    // has added its sub-results to it.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }      
                return _bTCPassFail;
        }
        #endregion ValidateTest
        #region ValidateSubTest
        /// <summary>
        /// Validate the "Automated" portions of the testcase
        /// </summary>
        ///
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _bTCPassFail = false;
            try
            {
                // All three sub-results are created up front, but each is added to qITest only on
                // the branch that fills it in.
                QITestResult Illegal_Pkt_Status = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prop/1e packet", SubtestEnum.Illegal_Pkt_Status);
                QITestResult Identification_Pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", SubtestEnum.IDENTIFICATION_PKT);
                QITestResult T_Terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", SubtestEnum.T_TERMINATE);

                double result = 0;
                List<AppFrameWork.QIMsg> CFGMsgs = new List<AppFrameWork.QIMsg>();
                // The capture is cut into sequences that start with these three message types,
                // with -1 and false passed as given.
                List<MsgType> lststartmsgs = new List<MsgType>() { MsgType.Digital_Ping, MsgType.Slug_Measure, MsgType.Illegal_Packet_0x18 };
                List<List<QIMsg>> qlMsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, lststartmsgs, -1,false);

                QIMsg qImsg = null;
                // If no sequence is found, the termination helper grades the status result
                // instead, using the expected length of an 0x18 packet.
                if (qlMsgs.Count > 0)
                {
                    // Only the first sequence that holds a Slug_Measure is used: if set 0 has none
                    // and set 1 has one, CFGMsgs gets set 1's messages and qImsg is that
                    // Slug_Measure.
                    foreach (List<QIMsg> qlsets in qlMsgs)
                    {
                        qImsg = qlsets.Find(x => x.msgType == MsgType.Slug_Measure);
                        if (qImsg != null)
                        {
                            CFGMsgs.AddRange(qlsets);
                            break;
                        }
                    }
                    // The packet must start strictly after the Slug_Measure start time, so an 0x18
                    // packet seen before the measurement is ignored.
                    QIMsg Illegal_pkt = CFGMsgs.Find(x => x.msgType == MsgType.Illegal_Packet_0x18 && x.dStartTime > qImsg.dStartTime);
                    if (Illegal_pkt != null)
                    {
                        // Ties the status sub-result to the packet's global index and to its start
                        // and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_Pkt_Status, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        Illegal_Pkt_Status.UpdateTestResult(TestResult.PASS);
                        Illegal_Pkt_Status.UpdateTestDesc("Tester sent Prop/1e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                        qITest.AddTest(Illegal_Pkt_Status);

                        // The identification check runs against the Slug_Measure message found
                        // above; 1, -1 and -1 are passed as given.
                        ObjComm.objhelper.VerifyIdentificationPacket(Identification_Pkt,qImsg, 1, -1, -1);
                        qITest.AddTest(Identification_Pkt);

                        // The first firmware assertion of type 0x1009 that starts after the packet
                        // is preferred, and T_terminate is then taken from the packet to that
                        // assertion.
                        AssersionMsg Before_FOD_Back_to_First_ReferenceCoilVoltage = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 && x.dStartTime > Illegal_pkt.dStartTime);

                        if (Before_FOD_Back_to_First_ReferenceCoilVoltage != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(T_Terminate, Before_FOD_Back_to_First_ReferenceCoilVoltage, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback search for type 0x0FE2 covers the whole capture, not just
                            // CFGMsgs, and again accepts only a message that starts after the
                            // packet.
                            QIMsg abruptlyRemoveMsg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0x0FE2 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (abruptlyRemoveMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(T_Terminate, abruptlyRemoveMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // When neither message follows the packet, T_terminate is marked
                                // FAIL with a fixed description and no measurement.
                                T_Terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                T_Terminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // Reached on every branch once the packet was found, so T_terminate is
                        // always reported with the other two sub-results.
                        qITest.AddTest(T_Terminate);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Illegal_Pkt_Status, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Illegal_Packet_0x18));
                    qITest.AddTest(Illegal_Pkt_Status);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and the method still returns, so
                // sub-results added before the failure stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return _bTCPassFail;
        }
        #endregion ValidateSubTest
        #region AddStatusMsgs
        /// <summary>
        /// Gets the required messages for a testcase 
        /// </summary>
        ///
        public StatusMessage AddStatusMsgs()
        {          
            List<StatusMessageElement> statusMessageElem = new List<StatusMessageElement>();
            // The only watched element is the 0x18 packet type, with false, 1 and NONE passed as
            // given; the two strings below are shown when the packet has been received and while
            // it has not.
            StatusMessageElement StatusIllegalpkt = new StatusMessageElement(MsgType.Illegal_Packet_0x18,
                                                                            false, 1,
                                                                            MsgDecodedEnum.NONE);
            StatusIllegalpkt.strReceivedExpData = "Tester sent Prop/1e data packet.";
            StatusIllegalpkt.strNotreceivedExpData = "Tester yet to send Prop/1e data packet, please adjust the coil!";
            statusMessageElem.Add(StatusIllegalpkt);
            // Wraps the single element list; 1 is passed as given.
            StatusMessage sMsg = new StatusMessage(statusMessageElem, 1);
            return sMsg;
        }
        #endregion AddStatusMsgs
    }
}
