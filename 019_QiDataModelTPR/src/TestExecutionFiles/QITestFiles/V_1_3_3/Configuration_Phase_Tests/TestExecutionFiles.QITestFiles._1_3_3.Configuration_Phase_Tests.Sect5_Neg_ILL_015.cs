/*
 * Runs one illegal-packet negative test on the primary coil, then judges the captured traffic
 * around a NEGO data packet. ExecuteTestcase wraps the run between Start_Service and Stop_Service.
 * It starts the test with the decoded C3 additional-test list, prompts for coil placement, waits
 * for the CFG and NEGO status entries built by AddStatusMsgs, and stores the capture as one
 * QIvalidationhelper. ValidateTest passes the first stored helper to ValidateSubTest, which adds
 * up to three child results: NEGO placement, T_terminate and the Configuration packet check.
 * Execution must run before validation, because the helper list is only filled when the test case
 * is selected.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// Shares state with its base class: ExecuteTestcase fills qIvalidationhelpers and ValidateTest
    /// reads it, while testCase holds the result object and ObjComm drives the hardware.
    /// </summary>
    class TEST_PTX_CPX_CFG_S05_ILL_015 : TCExecutionAbstract
    {
        #region Execute & Validation of Testcase
        /// <summary>
        /// No setup is done before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// No precondition is checked, so validation always goes ahead.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool flag = false;
            // The service starts before any step below, and Stop_Service at the end runs whether
            // or not the test case is selected, so the two calls always come in a pair.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> additionaltests = new List<byte>();
                // Replaces the empty list from the line above with the decoded bytes for the C3
                // illegal-packet additional test, which StartTestCase_V_1_3 then receives.
                additionaltests = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Data_Packet_Transmission_Abnormalites_Illegal_Packets_C3, -1);
                ObjComm.StartTestCase_V_1_3(17, CoilType.Primary_Coil, SectionID.Section_5, false, true, additionaltests);
                // The ideal-placement prompt is issued first, then the ordinary placement prompt.
                ObjComm.Pol_UserInteractions(TestAction.CoilPlacementIdeal, CoilType.Primary_Coil);
                ObjComm.Pol_UserInteractions(TestAction.CoilPlacement, CoilType.Primary_Coil);
                // Waits on the CFG and NEGO entries from AddStatusMsgs, passing 10, the one-minute
                // delay and the firmware message update count.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only this snapshot of the capture is validated later; ValidateTest reads index 0
                // alone.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Negotiation_Related_Tests));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return flag;
        }
        public override bool ValidateTest()
        {
            bool flag = false;
            // An empty helper list means nothing was captured, so the parent result becomes
            // NotTested with a setup hint rather than a failure.
            if (qIvalidationhelpers.Count > 0)
            {
                flag = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the parent's own current TestResult back through UpdateTestResult after
                // ValidateSubTest has added its children.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return flag;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            QITestResult qITestTPR = null;
            QITestResult measuResult = null;
            QITestResult config_Result = null;

            try
            {
                // The three children get order numbers 1, 2 and 3 up front, but each is added to
                // qITest only inside the branches below, so a run that stops early reports fewer
                // children.
                qITestTPR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify NEGO packet", 1);
                measuResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                config_Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);

                QIPhaseControl neg_Phase = null;
                Phase_Type nexttCFGP = Phase_Type.Configuration_Phase_BPP;

                // The expected configuration phase type stays BPP unless VerifyBPPProfileForC3TPR
                // returns false, in which case EPP is used for the phase search.
                if (!ObjComm.objhelper.VerifyBPPProfileForC3TPR()) nexttCFGP = Phase_Type.Configuration_Phase_EPP;
                
                // A null phase sends control to the last else branch, where termination is judged
                // from the NEGO packet length instead.
                neg_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, nexttCFGP, 0, 1, MsgType.GP_SMP_M_d);

                if (neg_Phase != null)
                {
                    QIMsg neg_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(neg_Phase, MsgType.NEGO_d, 1);
                    if (neg_pkt != null)
                    {
                        qITestTPR.UpdateTestResult(TestResult.PASS);
                        // The configuration phase is looked up with GetPreviousQIPhase from the
                        // NEGO phase's index, and the CFG packet is then taken from that phase.
                        QIPhaseControl QIP_CFG = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, neg_Phase.index);
                        if (QIP_CFG != null)
                        {
                            QIMsg cfg_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(QIP_CFG, MsgType.CFG_d, 1);
                            if (cfg_pkt != null)
                            {
                                // The message right after the CFG packet in the full capture must
                                // be the NEGO packet. The null-conditional makes a missing
                                // follower fall to NotTested instead of throwing.
                                QIMsg actual_cfg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, cfg_pkt);
                                if (actual_cfg?.msgType == neg_pkt.msgType)
                                {
                                    qITestTPR.UpdateTestResult(TestResult.PASS);
                                    qITestTPR.UpdateTestDesc("NEGO packet is sent next immediate to CFG packet at " + StaticHelpers.FormatTime(neg_pkt.dStartTime, Units.SECONDS));
                                    qITest.AddTest(qITestTPR);
                                    // Ties the result to the index and timing of the message that
                                    // follows CFG.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestTPR, actual_cfg.GlobalPktIndex, actual_cfg.dStartTime, actual_cfg.dStopTime);
                                }
                                else
                                {
                                    qITestTPR.UpdateTestResult(TestResult.NotTested);
                                    qITestTPR.UpdateTestDesc("NEGO packet is not sent next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qITestTPR);
                                }

                                // T_terminate is measured from the first FWProtocolAbsence
                                // assertion starting strictly after the NEGO packet. If there is
                                // none, the first LPP_ex after it is used. For example, with NEGO
                                // at 1.200 s and an assertion at 1.215 s, the assertion path is
                                // taken and earlier assertions are ignored.
                                AssersionMsg am = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FWProtocolAbsence && x.dStartTime > neg_pkt.dStartTime);
                                if (am != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(measuResult, am, neg_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    QIMsg lpp_exit = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.LPP_ex && x.dStartTime > neg_pkt.dStartTime);
                                    if (lpp_exit != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(measuResult, lpp_exit, neg_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // Reached when neither event follows the NEGO packet, so
                                        // the measurement is recorded as FAIL.
                                        measuResult.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        measuResult.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                // The measurement child is added whichever of the three paths
                                // filled it.
                                qITest.AddTest(measuResult);

                                // Checks the CFG packet found earlier, not the follower, passing
                                // -1, -1 and 0.
                                ObjComm.objhelper.VerifyConfigurationPacket(config_Result, cfg_pkt, -1, -1, 0);
                                qITest.AddTest(config_Result);

                            }
                            else
                            {
                                // Without a CFG packet, neither the order check nor T_terminate
                                // runs, and only the configuration child is reported.
                                config_Result.UpdateTestResult(TestResult.NotTested);
                                config_Result.UpdateTestDesc("Tester unable to send CFG packet , verify the set up and rerun.");
                                qITest.AddTest(config_Result);
                            }
                        }
                        else
                        {
                            config_Result.UpdateTestResult(TestResult.NotTested);
                            config_Result.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(config_Result);
                        }
                    }
                    else
                    {
                        // Without a NEGO packet, only the first child is reported.
                        qITestTPR.UpdateTestResult(TestResult.NotTested);
                        qITestTPR.UpdateTestDesc("Tester unable to send NEGO data packet");
                        qITest.AddTest(qITestTPR);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestTPR, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.NEGO_d));
                    qITest.AddTest(qITestTPR);
                }
            }
            catch (Exception e)
            {
                // Helper exceptions are logged with the test id and are not rethrown, and any
                // children already added to qITest stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Report, testCase.TestId + " --> ValidateTest()" + e);
            }
            return flag;
        }
        #endregion
        /// <summary>
        /// Builds what waitforvalidMsgs watches for: CFG as entry 1 and NEGO as entry 2, each with
        /// received and not-yet-received text. The value 2 is passed beside the two-entry list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();

            StatusMessageElement se = new StatusMessageElement(MsgType.CFG_d, false, 1);
            se.strReceivedExpData = "Tester sent Configuration packet.";
            se.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            list.Add(se);

            StatusMessageElement se1 = new StatusMessageElement(MsgType.NEGO_d, false, 2);
            se1.strReceivedExpData = "Tester sent NEGO data packet.";
            se1.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            list.Add(se1);

            return new StatusMessage(list, 2);
        }
    }
}
