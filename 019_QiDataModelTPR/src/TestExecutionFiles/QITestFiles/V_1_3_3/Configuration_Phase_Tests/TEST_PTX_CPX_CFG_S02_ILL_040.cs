/*
 * Runs one configuration-phase check on coil TX1 in which the tester injects an UnidentifiedXID
 * packet. ExecuteTestcase builds the injected data from the Unidentified_XID_subtest entry plus a
 * payload, prompts the operator, waits for traffic and stores the captured messages in a
 * validation helper. ValidateTest passes that helper to ValidateSubTest, which locates the
 * injected packet in the guarded phase and measures T_terminate against it. The helper must exist
 * before validation runs, because validation reads only qIvalidationhelpers. AddStatusMsgs
 * provides the prompts shown during the wait.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_040 : TCExecutionAbstract
    {
        #region Local variables
        List<byte> payload = new List<byte>();
        #endregion Local variables

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Starts the service for this test id, does the run only when the test is selected, and
        /// calls Stop_Service on both paths.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRet = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> test_data = new List<byte>();
                // The list from the previous line is replaced by the decoded bytes for
                // Unidentified_XID_subtest; the payload is appended after them, so the subtest
                // bytes come first.
                test_data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Unidentified_XID_subtest, -1);
                // The number given to UpdatePayload is the same one noted beside the expected
                // message type in AddStatusMsgs.
                test_data.AddRange(ObjComm.objhelper.UpdatePayload(129));
                ObjComm.StartTestCase_V_1_3(2, CoilType.TX1, SectionID.Configuration_Phase, false, true, test_data, false);
                // Operator prompts run in this order, ADJUST_REMOVE then ADJUST_POWER, before the
                // wait starts.
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_REMOVE, CoilType.TX1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_POWER, CoilType.TX1, true, true, false);
                // Waits for the message described by AddStatusMsgs, using the one-minute timing
                // parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only the first helper in this list.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType.TX1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bRet;
        }

        public override bool ValidateTest()
        {
            bool bRet = false;
            // Without a captured helper the overall result becomes INCOMPLETE with a setup hint
            // and ValidateSubTest is skipped.
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the current TestResult back through UpdateTestResult after the sub-checks
                // have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bRet;
        }

        /// <summary>
        /// Adds the packet check to qITest and, only when the packet was found in the guarded
        /// phase, a T_terminate entry as well.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {
               QITestResult q_Illegalpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID packet", 1);
               QITestResult q_t_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                double tmin1_start = 0;
                // If no guarded phase is found, the whole check goes to
                // ValidateIllegalPacketsTermination_ID below.
                QIPhaseControl P7C = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Guarded_phase);
                if (P7C != null)
                {
                    // Index 0 selects the first UnidentifiedXID packet in that phase.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(P7C, MsgType.UnidentifiedXID, 0);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(q_Illegalpkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The packet entry keeps its index and timing and is marked AreaOfFocus
                        // with its start time in milliseconds.
                        q_Illegalpkt.UpdateTestResult(TestResult.AreaOfFocus);
                        q_Illegalpkt.UpdateTestDesc("Tester sent XID packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                        qITest.AddTest(q_Illegalpkt);

                        // The first Framework_012_Assertion_50ms assertion starting strictly after
                        // the injected packet takes priority over a reset packet; equal start
                        // times do not match.
                        AssersionMsg FO_pkt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Framework_012_Assertion_50ms && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FO_pkt != null)
                        {
                            // When that assertion exists, T_terminate is taken from the coil
                            // voltage.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(q_t_terminate, FO_pkt, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Otherwise the first PowerControl_Reset_Packet that starts after the
                            // injected packet is used.
                            QIMsg stop_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PowerControl_Reset_Packet && x.dStartTime > Illegal_pkt.dStartTime);
                            if (stop_pkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(q_t_terminate, stop_pkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither message after the injected packet, T_terminate is
                                // recorded as FAIL.
                                q_t_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                q_t_terminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(q_t_terminate);
                    }
                    else
                    {
                        // The phase was found but the packet was not, so the entry is INCOMPLETE
                        // and no T_terminate entry is added.
                        q_Illegalpkt.UpdateTestResult(TestResult.INCOMPLETE);
                        q_Illegalpkt.UpdateTestDesc("Tester unable to send Extended identification packet ,Verify the setup and rerun", -1);
                        qITest.AddTest(q_Illegalpkt);
                    }
                }
                else
                {
                    // Without a guarded phase, termination is checked by the helper, using the
                    // expected message length of UnidentifiedXID.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(q_Illegalpkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.UnidentifiedXID));
                    qITest.AddTest(q_Illegalpkt);
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged to the debug file and not rethrown; entries already added
                // to qITest stay.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileDebug, testCase.TestId + " --> ValidateTest()" + exp);
            }
            return bRet;

        }

        /// <summary>
        /// Builds the one-element expected-message description used by waitforvalidMsgs, with
        /// prompts for the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> SM = new List<StatusMessageElement>();
            StatusMessageElement SM1 = new StatusMessageElement(
              MsgType.UnidentifiedXID, // 129
              false,
              1,
              MsgDecodedEnum.XID_2,
              null
              );
            SM1.strReceivedExpData = "Tester sent XID data packet.";
            SM1.strNotreceivedExpData = "Tester yet to send XID data packet, please adjust the coil!";
            SM.Add(SM1);
            return (new StatusMessage(SM));
        }
    }
}
