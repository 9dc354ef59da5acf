/*
 * Runs and grades the test case that drives the tester on the low-power coil with command byte 25
 * plus a payload, and judges the packets that follow. ExecuteTestcase starts the service, sends
 * the command, takes the operator through align and measure, waits for the packet given by
 * AddStatusMsgs, and stores the capture in qIvalidationhelpers for ValidateTest to read later.
 * ValidateSubTest finds the first sequence with a Slug_Measure and the Illegal_Packet after it. It
 * then adds the packet status, the identification check and the T_terminate result, or an NA
 * status when the packet is missing.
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
    /// ObjComm, testCase and qIvalidationhelpers come from TCExecutionAbstract; the shared
    /// qIvalidationhelpers list is the only link between execution and validation.
    /// </summary>
    class TEST_PTX_CPX_CFG_S03_ILL_013: TCExecutionAbstract
    {
        /// <summary>
        /// Filled by ExecuteTestcase from UpdatePayload(25) and used only to extend the command.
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
            // No check is made before validation; the method returns true unconditionally.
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
                // Paired with Stop_Service at the end, which also runs for unselected cases;
                // 0x00DF is passed as given.
                ObjComm.Start_Service(testCase.TestId.ToString(), null,false,0x00DF);
            if (testCase.TestResultObject.m_IsSelected)
            {

                // The payload is requested for the same byte, 25, that heads the command list
                // below.
                payload = ObjComm.objhelper.UpdatePayload(25);
                // The command list is the byte 25 followed by the payload bytes, in that order.
                List<byte> byteCmd = new List<byte>() { 25 };
                byteCmd.AddRange(payload);
                // The arguments match those the other cases in this folder use; only byteCmd
                // differs.
                ObjComm.StartTestCase_V_1_3(6, CoilType.Low_Power, SectionID.HIDDEN_SECTION_ID, false, true, byteCmd);

                // The operator aligns the low-power coil before the measure prompt, in that order.
                ObjComm.Pol_UserInteractions(TestAction.Align, CoilType.Low_Power, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Measure, CoilType.Low_Power, true, true);

                // Waits on the Illegal_Packet element from AddStatusMsgs, bounded by the
                // one-minute timing parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This capture becomes the set that ValidateTest grades as qIvalidationhelpers[0].
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PHASE_VERIFICATION, CoilType.Low_Power));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null,false);
            // The pass or fail outcome is not decided here but in ValidateTest.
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
                // An empty capture list gives NA with a re-run message; otherwise only the first
                // set is graded.
                if (qIvalidationhelpers.Count > 0)
                {
                    _bTCPassFail = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes back the object's current TestResult once the sub-results from
                    // ValidateSubTest have been attached.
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
                // The three sub-results are built before searching; which of them reach qITest
                // depends on the branch taken below.
                QITestResult Illegal_Pkt_Status = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prop/1o packet", SubtestEnum.Illegal_Pkt_Status);
                QITestResult Identification_Pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", SubtestEnum.IDENTIFICATION_PKT);
                QITestResult T_Terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", SubtestEnum.T_TERMINATE);

                double result = 0;
                List<AppFrameWork.QIMsg> CFGMsgs = new List<AppFrameWork.QIMsg>();
                // The start types used to split the capture are Digital_Ping, Slug_Measure and
                // Illegal_Packet.
                List<MsgType> lststartmsgs = new List<MsgType>() { MsgType.Digital_Ping, MsgType.Slug_Measure, MsgType.Illegal_Packet };
                List<List<QIMsg>> qlMsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, lststartmsgs,-1,false);

                QIMsg qImsg = null;
                // With no sequence at all, the status result is graded by the termination helper,
                // using the expected length of an Illegal_Packet.
                if (qlMsgs.Count > 0)
                {
                    // The loop stops at the first set that holds a Slug_Measure; for sets
                    // [Digital_Ping] and [Slug_Measure, Illegal_Packet], only the second is copied
                    // into CFGMsgs.
                    foreach (List<QIMsg> qlsets in qlMsgs)
                    {
                        qImsg = qlsets.Find(x => x.msgType == MsgType.Slug_Measure);
                        if (qImsg != null)
                        {
                            CFGMsgs.AddRange(qlsets);
                            break;
                        }
                    }
                    // Only an Illegal_Packet that starts after the Slug_Measure counts, and the
                    // search stays inside the chosen sequence.
                    QIMsg Illegal_pkt = CFGMsgs.Find(x => x.msgType == MsgType.Illegal_Packet && x.dStartTime > qImsg.dStartTime);
                    if (Illegal_pkt != null)
                    {
                        // Records the packet's global index and timing on the status sub-result
                        // before it is marked PASS.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_Pkt_Status, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Illegal_Pkt_Status.UpdateTestResult(TestResult.PASS);
                        Illegal_Pkt_Status.UpdateTestDesc("Tester sent Prop/1o data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                        qITest.AddTest(Illegal_Pkt_Status);

                        // The identification check uses the Slug_Measure message, not the illegal
                        // packet; 1, -1 and -1 are passed through.
                        ObjComm.objhelper.VerifyIdentificationPacket(Identification_Pkt,qImsg, 1, -1, -1);
                        qITest.AddTest(Identification_Pkt);

                        // T_terminate is measured from the packet to the first 0x1009 firmware
                        // assertion after it when one exists.
                        AssersionMsg Before_FOD_Back_to_First_ReferenceCoilVoltage = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 && x.dStartTime > Illegal_pkt.dStartTime);

                        if (Before_FOD_Back_to_First_ReferenceCoilVoltage != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(T_Terminate, Before_FOD_Back_to_First_ReferenceCoilVoltage, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Otherwise the first 0x0FE2 message after the packet is looked for in
                            // the full capture.
                            QIMsg abruptlyRemoveMsg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0x0FE2 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (abruptlyRemoveMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(T_Terminate, abruptlyRemoveMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With no closing message of either type, T_terminate fails with a
                                // fixed description.
                                T_Terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                T_Terminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // Added on all three T_terminate branches.
                        qITest.AddTest(T_Terminate);
                    }
                    else
                    {
                        // A sequence that has a Slug_Measure but no later Illegal_Packet is NA
                        // rather than FAIL, and only the status result is reported.
                        Illegal_Pkt_Status.UpdateTestResult(TestResult.NA);
                        Illegal_Pkt_Status.UpdateTestDesc("Tester unable to send Prop/1o packet, Verify the setup and rerun", -1);
                        qITest.AddTest(Illegal_Pkt_Status);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Illegal_Pkt_Status, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Illegal_Packet));
                    qITest.AddTest(Illegal_Pkt_Status);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed, so results already added
                // to qITest are kept.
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
            // The wait watches for a single Illegal_Packet; false, 1 and NONE are passed as given.
            StatusMessageElement StatusIllegalpkt = new StatusMessageElement(MsgType.Illegal_Packet,
                                                                            false, 1,
                                                                            MsgDecodedEnum.NONE);
            // These two texts are shown when the packet has been received and while it has not.
            StatusIllegalpkt.strReceivedExpData = "Tester sent Prop/1o data packet.";
            StatusIllegalpkt.strNotreceivedExpData = "Tester yet to send Prop/1o data packet, please adjust the coil!";
            statusMessageElem.Add(StatusIllegalpkt);
            // The single element is wrapped with 1 passed as given.
            StatusMessage sMsg = new StatusMessage(statusMessageElem, 1);
            return sMsg;
        }
        #endregion AddStatusMsgs
    }
}
