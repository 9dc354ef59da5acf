/*
 * Runs one configuration-phase check on coil TX1 in which the tester injects a Proprietary_7
 * packet. ExecuteTestcase builds the injected data, prompts the operator, waits for the expected
 * traffic and stores the captured messages in a validation helper. ValidateTest then passes that
 * helper to ValidateSubTest, which finds the injected packet in the guarded phase and measures
 * T_terminate relative to it. Validation reads only what ExecuteTestcase added to
 * qIvalidationhelpers, so the two must run in that order. AddStatusMsgs supplies the prompt text
 * shown while the run waits for the packet.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_039 : TCExecutionAbstract
    {
        #region Local variables
        /// <summary>
        /// Overwritten with the bytes from UpdatePayload each time a selected test runs.
        /// </summary>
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
        /// Starts the service for this test id and, only when the test is selected, drives the run
        /// and captures messages; Stop_Service runs on both paths, selected or not.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRet = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                payload = ObjComm.objhelper.UpdatePayload(120);
                // The injected data is the byte 120 followed by the payload, so it is one byte
                // longer than the payload; the same number goes to UpdatePayload above and is
                // noted beside the expected message type in AddStatusMsgs.
                List<byte> test_data = new List<byte>() { 120 };
                test_data.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, CoilType.TX1, SectionID.Configuration_Phase, false, true, test_data, false);
                // The two operator prompts run in this order, ADJUST_REMOVE then ADJUST_POWER,
                // before the wait for messages starts.
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_REMOVE, CoilType.TX1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_POWER, CoilType.TX1, true, true, false);
                // Waits for the message described by AddStatusMsgs, using the one-minute timing
                // parameter; the captured messages are read afterwards through Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest checks only the first helper in this list.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType.TX1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bRet;
        }

        public override bool ValidateTest()
        {
            bool bRet = false;
            // With no captured helper there is nothing to check, so the overall result becomes
            // INCOMPLETE with a setup hint and ValidateSubTest is not called.
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back through UpdateTestResult
                // after the sub-checks have added their entries.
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
        /// Adds child results to qITest: the packet check always, and a T_terminate entry only when
        /// the packet was found in the guarded phase.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {
                QITestResult q_Illegalpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/7 packet", 1);
                QITestResult q_t_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                double tmin1_start = 0;
                // If no guarded phase is found, the whole check is handed to
                // ValidateIllegalPacketsTermination_ID below.
                QIPhaseControl P7C = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Guarded_phase);
                if (P7C != null)
                {
                    // Index 0 picks the first Proprietary_7 packet in that phase.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(P7C, MsgType.Proprietary_7, 0);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(q_Illegalpkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The packet entry records its position and start time in milliseconds and
                        // is marked AreaOfFocus, not PASS or FAIL.
                        q_Illegalpkt.UpdateTestResult(TestResult.AreaOfFocus);
                        q_Illegalpkt.UpdateTestDesc("Tester sent Prop/7 packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                        qITest.AddTest(q_Illegalpkt);

                        // Prefers the first Framework_012_Assertion_50ms assertion that starts
                        // strictly after the injected packet; one starting at the same instant
                        // does not match.
                        AssersionMsg FO_pkt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Framework_012_Assertion_50ms && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FO_pkt != null)
                        {
                            // With that assertion present, T_terminate is measured from the coil
                            // voltage.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(q_t_terminate, FO_pkt, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback when no assertion follows: the first
                            // PowerControl_Reset_Packet that starts after the injected packet.
                            QIMsg stop_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PowerControl_Reset_Packet && x.dStartTime > Illegal_pkt.dStartTime);
                            if (stop_pkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(q_t_terminate, stop_pkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither an assertion nor a reset packet followed the injected
                                // packet, so T_terminate is recorded as FAIL.
                                q_t_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                q_t_terminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(q_t_terminate);
                    }
                    else
                    {
                        // The guarded phase exists but holds no Proprietary_7 packet, so the entry
                        // is INCOMPLETE and no T_terminate entry is added.
                        q_Illegalpkt.UpdateTestResult(TestResult.INCOMPLETE);
                        q_Illegalpkt.UpdateTestDesc("Tester failed to send Proprietary packet,Verify the setup and rerun", -1);
                        qITest.AddTest(q_Illegalpkt);
                    }
                }
                else
                {
                    // Without a guarded phase, the helper checks termination itself, given the
                    // expected message length of Proprietary_7.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(q_Illegalpkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_7));
                    qITest.AddTest(q_Illegalpkt);
                }
            }
            catch (Exception exp)
            {
                // Exceptions are written to the debug log file and not rethrown; entries already
                // added to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileDebug, testCase.TestId + " --> ValidateTest()" + exp);
            }
            return bRet;

        }

        /// <summary>
        /// Builds the single expected-message description that waitforvalidMsgs waits on, with
        /// prompt text for when the packet has or has not yet arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> SM = new List<StatusMessageElement>();
            StatusMessageElement SM1 = new StatusMessageElement(
              MsgType.Proprietary_7, // 120
              false,
              1,
              MsgDecodedEnum.XID_2,
              null
              );
            SM1.strReceivedExpData = "Tester sent Prop/7 data packet.";
            SM1.strNotreceivedExpData = "Tester yet to send Prop/7 data packet, please adjust the coil!";
            SM.Add(SM1);
            return (new StatusMessage(SM));
        }
    }
}
