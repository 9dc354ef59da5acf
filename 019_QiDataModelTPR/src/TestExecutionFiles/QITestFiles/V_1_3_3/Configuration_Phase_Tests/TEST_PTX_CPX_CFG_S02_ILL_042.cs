/*
 * Runs one configuration-phase check on coil TX1 in which the tester injects a Proprietary_12
 * packet. ExecuteTestcase decodes the Proprietary_12_subtest entry, appends a payload, prompts the
 * operator, waits for traffic and stores the captured messages in a validation helper.
 * ValidateTest passes that helper to ValidateSubTest, which finds the injected packet in the
 * guarded phase and measures T_terminate from it. Validation reads only qIvalidationhelpers, so it
 * depends on ExecuteTestcase having run first. AddStatusMsgs defines the awaited message and its
 * prompts.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_042 : TCExecutionAbstract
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
        /// Starts the service for this test id, performs the run only when the test is selected,
        /// and calls Stop_Service on both paths.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRet = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> test_data = new List<byte>();
                // The decoded bytes for Proprietary_12_subtest replace the list from the previous
                // line; the payload follows them.
                test_data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Proprietary_12_subtest, -1);
                // The number passed to UpdatePayload is the one noted beside the expected message
                // type in AddStatusMsgs.
                test_data.AddRange(ObjComm.objhelper.UpdatePayload(164));
                ObjComm.StartTestCase_V_1_3(2, CoilType.TX1, SectionID.Configuration_Phase, false, true, test_data, false);
                // The operator is prompted with ADJUST_REMOVE first and ADJUST_POWER second,
                // before the wait begins.
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_REMOVE, CoilType.TX1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_POWER, CoilType.TX1, true, true, false);
                // Waits for the message described by AddStatusMsgs, using the one-minute timing
                // parameter.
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
            // With no captured helper the result is INCOMPLETE with a setup hint and
            // ValidateSubTest is skipped.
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
        /// phase, a T_terminate entry.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {
                QITestResult q_Illegalpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 12 packet", 1);
                QITestResult q_t_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                double tmin1_start = 0;
                // If the guarded phase is not found, the check is handed to
                // ValidateIllegalPacketsTermination_ID below.
                QIPhaseControl P7C = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Guarded_phase);
                if (P7C != null)
                {
                    // Index 0 selects the first Proprietary_12 packet in that phase.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(P7C, MsgType.Proprietary_12, 0);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(q_Illegalpkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The packet entry keeps its index and timing and is marked AreaOfFocus
                        // with its start time in milliseconds.
                        q_Illegalpkt.UpdateTestResult(TestResult.AreaOfFocus);
                        q_Illegalpkt.UpdateTestDesc("Tester sent Prop/12 packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                        qITest.AddTest(q_Illegalpkt);

                        // The first Framework_012_Assertion_50ms assertion that starts strictly
                        // after the injected packet wins over a reset packet; equal start times
                        // are not matched.
                        AssersionMsg FO_pkt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Framework_012_Assertion_50ms && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FO_pkt != null)
                        {
                            // When that assertion is found, T_terminate is measured from the coil
                            // voltage.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(q_t_terminate, FO_pkt, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Otherwise the first PowerControl_Reset_Packet starting after the
                            // injected packet is used.
                            QIMsg stop_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PowerControl_Reset_Packet && x.dStartTime > Illegal_pkt.dStartTime);
                            if (stop_pkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(q_t_terminate, stop_pkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither message followed the injected packet, so T_terminate is
                                // recorded as FAIL.
                                q_t_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                q_t_terminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(q_t_terminate);
                    }
                    else
                    {
                        // The phase holds no Proprietary_12 packet, so the entry is INCOMPLETE and
                        // no T_terminate entry is added.
                        q_Illegalpkt.UpdateTestResult(TestResult.INCOMPLETE);
                        q_Illegalpkt.UpdateTestDesc("Tester unable to send Proprietary packet ,Verify the setup and rerun", -1);
                        qITest.AddTest(q_Illegalpkt);
                    }
                }
                else
                {
                    // Without a guarded phase the helper checks termination itself, using the
                    // expected message length of Proprietary_12.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(q_Illegalpkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_12));
                    qITest.AddTest(q_Illegalpkt);
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged to the debug file and not rethrown; entries already in
                // qITest are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileDebug, testCase.TestId + " --> ValidateTest()" + exp);
            }
            return bRet;
        }

        /// <summary>
        /// Builds the single expected-message description waitforvalidMsgs waits on, with prompts
        /// for the packet having arrived or still being awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> SM = new List<StatusMessageElement>();
            StatusMessageElement SM1 = new StatusMessageElement(
              MsgType.Proprietary_12, // 164
              false,
              1,
              MsgDecodedEnum.XID_2,
              null
              );
            SM1.strReceivedExpData = "Tester sent Prop/12 data packet.";
            SM1.strNotreceivedExpData = "Tester yet to send Prop/12 data packet, please adjust the coil!";
            SM.Add(SM1);
            return (new StatusMessage(SM));
        }
    }
}
