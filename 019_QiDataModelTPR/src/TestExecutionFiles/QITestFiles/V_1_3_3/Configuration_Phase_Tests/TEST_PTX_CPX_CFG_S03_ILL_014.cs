/*
 * Runs and grades the test case whose tester command comes from the enum decoder for
 * TEST_PTX_CPX_CFG_S03_ILL_3 on the low-power coil, with Specific_Request as the packet of
 * interest. ExecuteTestcase sends the decoded command, prompts align then measure, waits for a
 * Specific_Request and stores the capture in qIvalidationhelpers. ValidateTest, run afterwards,
 * hands the first stored set to ValidateSubTest. ValidateSubTest reads the packet's decoded
 * request value: PASS when it equals 1 and NA otherwise. Identification and T_terminate are judged
 * the same way in both cases.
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
    /// ObjComm, testCase and qIvalidationhelpers come from TCExecutionAbstract; this class declares
    /// no fields of its own.
    /// </summary>
    class TEST_PTX_CPX_CFG_S03_ILL_014: TCExecutionAbstract
    {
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
            // Returns true unconditionally, so validation is never held back here.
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
                // Stop_Service below runs on every path of this method, so the service is always
                // stopped; 0x00DF is passed as given.
                ObjComm.Start_Service(testCase.TestId.ToString(), null,false,0x00DF);
            // Nothing is captured for an unselected case, so ValidateTest finds no set of its own
            // to grade.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The empty list is replaced at once by the decoder's result.
                List<byte> byteCmd = new List<byte>();
                // The whole command comes from the decoder for the ILL_3 entry with -1, so no
                // payload bytes are added here.
                byteCmd = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_CFG_S03_ILL_3, -1);
                // The three trailing arguments false, -1 and true are passed through as given.
                ObjComm.StartTestCase_V_1_3(6, CoilType.Low_Power, SectionID.HIDDEN_SECTION_ID, false, true, byteCmd, false, -1, true);

                // Align must come before Measure for the same coil, matching the order used in the
                // other cases.
                ObjComm.Pol_UserInteractions(TestAction.Align, CoilType.Low_Power, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Measure, CoilType.Low_Power, true, true);

                // Waits for the Specific_Request element that AddStatusMsgs describes, bounded by
                // the one-minute timing parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are stored as the phase-verification set that ValidateTest
                // reads by index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PHASE_VERIFICATION, CoilType.Low_Power));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null,false);
            // This return value is not the grading; the case is judged in ValidateTest.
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
                // Only index 0 is graded; an empty list marks the case NA with a re-run hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    _bTCPassFail = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes back the object's current TestResult after the sub-results have been
                    // added by ValidateSubTest.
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
                // The status, identification and T_terminate results are created here and are
                // attached only where a branch fills them.
                QITestResult Illegal_Pkt_Status = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/gp packet", SubtestEnum.Illegal_Pkt_Status);
                QITestResult Identification_Pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", SubtestEnum.IDENTIFICATION_PKT);
                QITestResult T_Terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", SubtestEnum.T_TERMINATE);

                double result = 0;
                List<AppFrameWork.QIMsg> CFGMsgs = new List<AppFrameWork.QIMsg>();
                // Sequences are split at Digital_Ping, Slug_Measure and Specific_Request messages.
                List<MsgType> lststartmsgs = new List<MsgType>() { MsgType.Digital_Ping, MsgType.Slug_Measure, MsgType.Specific_Request };
                List<List<QIMsg>> qlMsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, lststartmsgs,-1,false);

                QIMsg qImsg = null;
                // Without any sequence, the termination helper grades the status result, using the
                // expected length of a Specific_Request.
                if (qlMsgs.Count > 0)
                {
                    // The first set containing a Slug_Measure wins: its messages go into CFGMsgs
                    // and qImsg keeps that Slug_Measure for the time filter below.
                    foreach (List<QIMsg> qlsets in qlMsgs)
                    {
                        qImsg = qlsets.Find(x => x.msgType == MsgType.Slug_Measure);
                        if (qImsg != null)
                        {
                            CFGMsgs.AddRange(qlsets);
                            break;
                        }
                    }
                    // Only a Specific_Request that starts after the Slug_Measure, within the
                    // chosen set, is examined.
                    QIMsg Illegal_pkt = CFGMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.dStartTime > qImsg.dStartTime);
                    if (Illegal_pkt != null)
                    {
                        // Pulls the decoded Request element out of the packet so its value can be
                        // compared below.
                        QIMsgElement req = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Request);                 
                        // The index and timing are attached before the verdict, so they appear on
                        // both the PASS and the NA outcome.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_Pkt_Status, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // PASS requires a decoded request of exactly 1; any other value gives NA,
                        // since a different request was sent.
                        if (req.DecodedVal == Convert.ToDouble(1))
                        {
                            Illegal_Pkt_Status.UpdateTestResult(TestResult.PASS);
                            // ParamValue is printed with the X format, so a value of 26 appears as
                            // 0x1A, followed by the start time in milliseconds.
                            Illegal_Pkt_Status.UpdateTestDesc("Tester sent SRQ data packet with request as 0x" + req.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                            qITest.AddTest(Illegal_Pkt_Status);
                        }                      
                        else
                        {
                            Illegal_Pkt_Status.UpdateTestResult(TestResult.NA);
                            Illegal_Pkt_Status.UpdateTestDesc("Tester sent SRQ data packet with request as 0x" + req.ParamValue.ToString("X"), -1);
                            qITest.AddTest(Illegal_Pkt_Status);
                        }

                        // The identification check runs on the Slug_Measure message whatever the
                        // request verdict was.
                        ObjComm.objhelper.VerifyIdentificationPacket(Identification_Pkt,qImsg, 1, -1, -1);
                        qITest.AddTest(Identification_Pkt);

                        // The first 0x1009 firmware assertion after the packet is used when
                        // present, with T_terminate measured from the packet to it.
                        AssersionMsg Before_FOD_Back_to_First_ReferenceCoilVoltage = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 && x.dStartTime > Illegal_pkt.dStartTime);

                        if (Before_FOD_Back_to_First_ReferenceCoilVoltage != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(T_Terminate, Before_FOD_Back_to_First_ReferenceCoilVoltage, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Otherwise the first 0x0FE2 message after the packet is taken from
                            // the full capture.
                            QIMsg abruptlyRemoveMsg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0x0FE2 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (abruptlyRemoveMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(T_Terminate, abruptlyRemoveMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // If neither message follows the packet, T_terminate is FAIL with
                                // a fixed description.
                                T_Terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                T_Terminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // Added on all three T_terminate branches, after the status and
                        // identification results.
                        qITest.AddTest(T_Terminate);
                    }
                    else
                    {
                        // A sequence with no later Specific_Request is NA, and only the status
                        // result is reported.
                        Illegal_Pkt_Status.UpdateTestResult(TestResult.NA);
                        Illegal_Pkt_Status.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun", -1);
                        qITest.AddTest(Illegal_Pkt_Status);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Illegal_Pkt_Status, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Specific_Request));
                    qITest.AddTest(Illegal_Pkt_Status);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and the method returns normally, so
                // results already added stay in place.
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
            // One element watches for a Specific_Request, with false, 1 and NONE passed as given.
            StatusMessageElement StatusIllegalpkt = new StatusMessageElement(MsgType.Specific_Request,
                                                                            false, 1,
                                                                            MsgDecodedEnum.NONE);
            // These texts are shown when the packet has been received and while it has not.
            StatusIllegalpkt.strReceivedExpData = "Tester sent SRQ/gp data packet.";
            StatusIllegalpkt.strNotreceivedExpData = "Tester yet to send SRQ/gp data packet, please adjust the coil!";
            statusMessageElem.Add(StatusIllegalpkt);
            // The single element is wrapped with 1 passed as given.
            StatusMessage sMsg = new StatusMessage(statusMessageElem, 1);
            return sMsg;
        }
        #endregion AddStatusMsgs
    }
}
