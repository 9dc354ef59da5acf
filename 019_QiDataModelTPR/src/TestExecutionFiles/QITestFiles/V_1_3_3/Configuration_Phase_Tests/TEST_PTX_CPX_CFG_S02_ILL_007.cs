/*
 * Runs one Qi configuration-phase case in which the tester sends the BSUT a General Request
 * packet, then checks that packet and times the termination that follows. ExecuteTestcase always
 * starts the service. Only when the case is selected does it load the illegal-sequence script,
 * start the case and prompt the operator to place the coil. It then waits for the packet described
 * by AddStatusMsgs and stores the captured messages in qIvalidationhelpers, and the service is
 * always stopped. ValidateTest then passes the first stored helper to ValidateSubTest, which finds
 * the ID-and-Configuration phase, checks the payload and measures T_terminate, so ExecuteTestcase
 * must run first.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;
using System.Linq.Expressions;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    ///  TEST_PTX_CPX_CFG_S02_ILL_007 - Verify the BSUT responds to General request/cap data packet
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_007: TCExecutionAbstract
    {
        /// <summary>
        /// PreExecutionCheck 
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// PreValidationCheck 
        /// </summary>
        /// <returns>TestResult</returns>
        public override bool PreValidationCheck()
        {
            // No precondition is checked here, so validation always proceeds to ValidateTest.
            return true;
        }

        /// <summary>
        /// ExecuteTestcase() - Tester to send General request/cap data packet
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            //Always start the service first
            ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, (ushort)223);
            // The selection flag gates only the capture; start and stop of the service happen
            // either way, so an unselected case leaves qIvalidationhelpers empty and ValidateTest
            // reports FAIL.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> iList = new List<byte>();
                // The empty list made above is replaced by the byte script the decoder builds from
                // the illegal-GRQ enum; that script is what StartTestCase_V_1_3 runs.
                iList = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ILLEGAL_ILLEGAL_GRQ_REQ_TO_TERMINATE_SESSIONS, -1);
                // Starts the case in the BSUT role on the power-transmitter coil, section S2, spec
                // V_1_3_3, feeding the script just built; the remaining flags pass through as
                // given.
                ObjComm.StartTestCase_V_1_3(QITestRole._BSUT, CoilType._PowerTransmitter, SectionID._S2, false, true, iList, false, -1, true, 0, false,false,-1, QISpecVersion._V_1_3_3);
                // Place and then ConfirmPlace are requested in that order before any traffic is
                // awaited.
                ObjComm.Pol_UserInteractions((TestAction)(QITestAction._Place), CoilType._PowerTransmitter, true, true, false);
                ObjComm.Pol_UserInteractions((TestAction)(QITestAction._ConfirmPlace), CoilType._PowerTransmitter, true, true, false);
                // Waits under the one-minute timing parameter for the GRQ element described by
                // AddStatusMsgs, before the updated messages are read.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the updated messages into one helper; ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType._PowerTransmitter));
            }
            ObjComm.Stop_Service(this.testCase.TestId.ToString(), null, false);
            return retVal;
        }

        /// <summary>
        /// ValidateTest
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool retVal = false;
            // An empty list means nothing was captured, for instance because the case was not
            // selected, and that is reported as FAIL with a re-run hint.
            if (qIvalidationhelpers.Count>0)
            {
                retVal = ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's own current TestResult back through UpdateTestResult
                // after ValidateSubTest has added its sub-results.
                this.testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }
        /// <summary>
        /// Adds sub-results to qITest: a packet check and, when the packet exists, a T_terminate
        /// measurement; if the ID-and-Config phase is missing, a single termination sub-result from
        /// the shared helper is added instead.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            QITestResult qIsubTest1;  
            QITestResult qIsubTest2; 
            double tolerance;
            QIPhaseControl qIPhaseControl;
            try
            {
                qIsubTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify General request packet", 1);
                qIsubTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+ " : Measure T_terminate");
                tolerance = 0;   //Set to zero 0ms
                // Looks up the ID-and-Config phase in the captured phase control; null sends
                // control to the shared termination check in the final else branch.
                qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type._IDandConfig, 0, 0, MsgType.NONE);
                if (qIPhaseControl != null)
                {
                    // Takes the first GRQ/cap packet (index 0) in that phase; null means the
                    // tester's packet was not captured.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType._GeneralRequest_CAP_Data, 0);
                    if (Illegal_pkt != null)
                    {
                        //Now verify the payload value
                        QIMsgElement qimsgelement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum._PayloadData);
                        // Attaches the packet's global index and start and stop times to sub-test
                        // 1 before the verdict, so the result points at the capture.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIsubTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Only a decoded payload of exactly 0x31 passes; any other value fails,
                        // but T_terminate is still measured below.
                        if (qimsgelement.DecodedVal == 0x31)
                        {
                            qIsubTest1.UpdateTestResult(TestResult.PASS);
                            qIsubTest1.UpdateTestDesc("Tester sent GRQ/cap data packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO), -1);
                            qITest.AddTest(qIsubTest1, true);
                        }
                        else
                        {
                            qIsubTest1.UpdateTestResult(TestResult.FAIL);
                            qIsubTest1.UpdateTestDesc("Tester unable to send GRQ/cap data packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO), -1);
                            qITest.AddTest(qIsubTest1, true);
                        }
                        // List.Find returns the first match or null; only firmware power-removed
                        // assertions that start strictly after the packet count, so earlier
                        // removals are ignored.
                        AssersionMsg qiasssersionmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType._FWPowerRemoved && x.dStartTime > Illegal_pkt.dStartTime);
                        if (qiasssersionmsg != null)
                        {
                            // A firmware assertion takes precedence, and the time is derived from
                            // coil voltage.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qIsubTest2, qiasssersionmsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Without an assertion, falls back to the first decoded PowerRemoved
                            // message after the packet.
                            QIMsg qIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType._PowerRemoved && x.dStartTime > Illegal_pkt.dStartTime);
                            if (qIMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qIsubTest2, qIMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither event found, the result is NONE rather than FAIL,
                                // and the description records the timeout wording.
                                qIsubTest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                qIsubTest2.UpdateTestResult(TestResult.NONE);
                            }
                        }
                        // Sub-test 2 is added on every path where the packet was found, whichever
                        // measurement source was used.
                        qITest.AddTest(qIsubTest2, true);
                    }
                    else
                    {
                        // When the packet is missing, only sub-test 1 is added, as FAIL, and no
                        // timing is attempted.
                        qIsubTest1.UpdateTestResult(TestResult.FAIL);
                        qIsubTest1.UpdateTestDesc("Tester unable to send General request packet,Verify the setup and rerun", -1);
                        qITest.AddTest(qIsubTest1, true);
                    }
                }
                else
                {
                    // Without the phase, the shared helper judges termination using the GRQ
                    // message length and writes only into sub-test 1.
                    this.ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qIsubTest1, qIvalidationhelper, MsgType._GeneralRequest_CAP_Data.GetMsgLengthfromEnum());
                    qITest.AddTest(qIsubTest1, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id; sub-results already added to qITest
                // are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType._ExceptionOnly, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Describes the single packet waitforvalidMsgs expects, a GRQ/cap element with a count of
        /// 1, along with the texts shown when it arrives and while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsMsgElements = new List<StatusMessageElement>();
            StatusMessageElement qigrq = new StatusMessageElement(MsgType._GeneralRequest_CAP_Data, false, 1, MsgDecodedEnum.NONE, null);
            qigrq.strReceivedExpData = "Tester sent GRQ data packet.";
            qigrq.strNotreceivedExpData = "Tester yet to send GRQ data packet, please adjust the coil!";
            stsMsgElements.Add(qigrq);
            return new StatusMessage(stsMsgElements, 1);
        }
    }
}
