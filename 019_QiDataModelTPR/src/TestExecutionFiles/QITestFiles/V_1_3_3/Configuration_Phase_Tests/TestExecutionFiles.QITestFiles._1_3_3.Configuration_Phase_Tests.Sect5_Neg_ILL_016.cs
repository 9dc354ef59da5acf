/*
 * Runs the SRQ illegal-packet negative test on the primary coil and checks that a Specific Request
 * packet follows the Configuration packet. ExecuteTestcase starts the service, starts test 18 with
 * the decoded SRQ additional-test list, prompts for coil placement, and waits for the CFG and SRQ
 * entries from AddStatusMsgs. It then stores the capture as a QIvalidationhelper and stops the
 * service. ValidateTest hands the first stored helper to ValidateSubTest, which adds children for
 * SRQ placement, T_terminate and the configuration check. If the expected phase is missing, a
 * single termination verdict based on the SRQ packet length is reported instead.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// ExecuteTestcase fills the base-class list qIvalidationhelpers, and ValidateTest reads from
    /// it.
    /// </summary>
    class TEST_PTX_CPX_CFG_S05_ILL_016 : TCExecutionAbstract
    {
        #region Execute & Validation of Testcase
        /// <summary>
        /// No setup is done before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// No precondition is checked, so validation always proceeds.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool flag = false;
            // Stop_Service at the end runs even when the test case is not selected, which keeps
            // the service calls paired.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> additionaltests = new List<byte>();
                // The decoded bytes for the SRQ illegal-packet additional test replace the empty
                // list and go to StartTestCase_V_1_3.
                additionaltests = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Data_Packet_Transmission_Abnormalites_Illegal_Packets_SRQ, -1);
                ObjComm.StartTestCase_V_1_3(18, CoilType.Primary_Coil, SectionID.Section_5, false, true, additionaltests);
                // Ideal placement is prompted before ordinary placement.
                ObjComm.Pol_UserInteractions(TestAction.CoilPlacementIdeal, CoilType.Primary_Coil);
                ObjComm.Pol_UserInteractions(TestAction.CoilPlacement, CoilType.Primary_Coil);
                // Blocks on the CFG and SRQ status entries, with 10, the one-minute delay and the
                // firmware update count as arguments.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // One capture per execution is stored, and only index 0 is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Negotiation_Related_Tests));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return flag;
        }
        public override bool ValidateTest()
        {
            bool flag = false;
            // With no capture, the parent is set to NotTested with a setup hint instead of a
            // failure.
            if (qIvalidationhelpers.Count > 0)
            {
                flag = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
                // Children are numbered 1 to 3 but are added to qITest only in the branches
                // reached, so early exits report fewer children.
                qITestTPR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/rpr packet", 1);
                measuResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                config_Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);

                QIPhaseControl srq_Phase = null;
                // The SRQ is searched for in a LightLoad_Phase found through GP_SMP_M_d. If that
                // phase is missing, the last else branch judges termination by the SRQ length.
                srq_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.LightLoad_Phase, 0, 1, MsgType.GP_SMP_M_d);
                if (srq_Phase != null)
                {
                    QIMsg srq_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(srq_Phase, MsgType.SRQ_d, 1);
                    if (srq_pkt != null)
                    {
                        // The CFG packet comes from the Power_transfer_Phase that
                        // GetPreviousQIPhase returns for the SRQ phase's index.
                        QIPhaseControl QIP_CFG = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, srq_Phase.index);
                        if (QIP_CFG != null)
                        {
                            QIMsg cfg_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(QIP_CFG, MsgType.CFG_d, 1);
                            if (cfg_pkt != null)
                            {
                                QIMsg actual_cfg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, cfg_pkt);
                                // The timing map is applied before the order check, so it is set
                                // whether the check passes or not.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestTPR, actual_cfg.GlobalPktIndex, actual_cfg.dStartTime, actual_cfg.dStopTime);

                                // The message right after CFG in the full capture must have the
                                // same type as the SRQ packet, or the result is NotTested.
                                if (actual_cfg.msgType == srq_pkt.msgType)
                                {
                                    qITestTPR.UpdateTestResult(TestResult.PASS);
                                    qITestTPR.UpdateTestDesc("SRQ packet is sent next after to CFG packet at " + StaticHelpers.FormatTime(srq_pkt.dStartTime, Units.SECONDS));
                                    qITest.AddTest(qITestTPR);
                                }
                                else
                                {
                                    qITestTPR.UpdateTestResult(TestResult.NotTested);
                                    qITestTPR.UpdateTestDesc("SRQ packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qITestTPR);
                                }

                                // T_terminate uses the first FWProtocolAbsence assertion starting
                                // strictly after the SRQ packet, or failing that the first LPP_ex
                                // after it. For example, SRQ at 2.000 s with LPP_ex at 2.020 s and
                                // no assertion gives the LPP_ex path.
                                AssersionMsg am = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FWProtocolAbsence && x.dStartTime > srq_pkt.dStartTime);
                                if (am != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(measuResult, am, srq_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    QIMsg lpp_exit = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.LPP_ex && x.dStartTime > srq_pkt.dStartTime);
                                    if (lpp_exit != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(measuResult, lpp_exit, srq_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // Neither event follows the SRQ packet, so the measurement
                                        // is recorded as FAIL.
                                        measuResult.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        measuResult.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                qITest.AddTest(measuResult);

                                // Checks the CFG packet with -1, -1 and 1.
                                ObjComm.objhelper.VerifyConfigurationPacket(config_Result, cfg_pkt, -1, -1, 1);
                                qITest.AddTest(config_Result);

                            }
                            else
                            {
                                // Without a CFG packet, the order and timing checks are skipped,
                                // and only the configuration child is added.
                                config_Result.UpdateTestResult(TestResult.NotTested);
                                config_Result.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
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
                        // Without an SRQ packet, only the first child is reported.
                        qITestTPR.UpdateTestResult(TestResult.NotTested);
                        qITestTPR.UpdateTestDesc("Tester unable to send SRQ/rpr packet");
                        qITest.AddTest(qITestTPR);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestTPR, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.SRQ_d));
                    qITest.AddTest(qITestTPR);
                }
            }
            catch (Exception e)
            {
                // Logged with the test id and not rethrown, so children added before the exception
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Report, testCase.TestId + "--> ValidateTest()" + e);
            }
            return flag;
        }
        #endregion
        /// <summary>
        /// Entry 1 waits for CFG and entry 2 for SRQ, each carrying its prompt text. The value 2 is
        /// passed beside the two-entry list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();

            StatusMessageElement se = new StatusMessageElement(MsgType.CFG_d, false, 1);
            se.strReceivedExpData = "Tester sent Configuration packet.";
            se.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            list.Add(se);

            StatusMessageElement se1 = new StatusMessageElement(MsgType.SRQ_d, false, 2);
            se1.strReceivedExpData = "Tester sent Specific Request data packet.";
            se1.strNotreceivedExpData = "Tester yet to send Specific Request data packet, please adjust the coil!";
            list.Add(se1);

            return new StatusMessage(list, 2);
        }
    }
}
