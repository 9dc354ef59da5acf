/*
 * Runs the GRQ illegal-packet negative test on the primary coil and judges the General Request
 * packet sent after the Configuration packet. ExecuteTestcase starts the service, starts test 18
 * with the decoded GRQ additional-test list, prompts for coil placement, waits for CFG and GRQ,
 * and stores the capture as a QIvalidationhelper before stopping the service. ValidateTest passes
 * the first helper to ValidateSubTest. That method first checks the GRQ request value and then
 * checks that GRQ directly follows CFG, with both checks writing the same child. It then measures
 * T_terminate and checks the configuration packet, adding up to three children.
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
    class TEST_PTX_CPX_CFG_S05_ILL_017 : TCExecutionAbstract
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
            // Stop_Service at the end runs whether or not the test case is selected, so the
            // service calls stay paired.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> additionaltests = new List<byte>();
                // The decoded bytes for the GRQ illegal-packet additional test replace the empty
                // list and are passed to StartTestCase_V_1_3.
                additionaltests = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Data_Packet_Transmission_Abnormalites_Illegal_Packets_GRQ, -1);
                ObjComm.StartTestCase_V_1_3(18, CoilType.Primary_Coil, SectionID.Section_5, false, true, additionaltests);
                // Ideal placement is prompted before ordinary placement.
                ObjComm.Pol_UserInteractions(TestAction.CoilPlacementIdeal, CoilType.Primary_Coil);
                ObjComm.Pol_UserInteractions(TestAction.CoilPlacement, CoilType.Primary_Coil);
                // Waits on the CFG and GRQ entries, passing 10, the one-minute delay and the
                // firmware update count.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // One capture is stored per execution, and ValidateTest uses only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Negotiation_Related_Tests));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return flag;
        }
        public override bool ValidateTest()
        {
            bool flag = false;
            // With no capture, the parent becomes NotTested with a setup hint rather than a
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
                // Children are numbered 1 to 3, but each is added to qITest only in the branches
                // reached.
                qITestTPR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/cap packet", 1);
                measuResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                config_Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);

                QIPhaseControl grq_Phase = null;

                // The GRQ is looked for in a LightLoad_Phase located through GP_SMP_M_d. If that
                // phase is missing, termination is judged by the GRQ length in the last else
                // branch.
                grq_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.LightLoad_Phase, 0, 1, MsgType.GP_SMP_M_d);
                if (grq_Phase != null)
                {
                    QIMsg grq_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(grq_Phase, MsgType.GRQ_d, 1);
                    if (grq_pkt != null)
                    {
                        // The CFG packet is taken from the Power_transfer_Phase that
                        // GetPreviousQIPhase returns for the GRQ phase's index.
                        QIPhaseControl QIP_CFG = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, grq_Phase.index);
                        if (QIP_CFG != null)
                        {
                            QIMsg cfg_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(QIP_CFG, MsgType.CFG_d, 1);
                            if (cfg_pkt != null)
                            {
                                // Reads the decoded GRQ_Request element from the GRQ packet's
                                // message elements.
                                QIMsgElement qIMsgElement1 = ObjComm.objhelper.GetQIdecodedElement(grq_pkt.iMsgElements, MsgDecodedEnum.GRQ_Request);
                                // The comparison uses DecodedVal, while the description prints
                                // ParamValue in hex. A value of 49 gives PASS and any other value
                                // gives NotTested.
                                if (qIMsgElement1.DecodedVal == 49)
                                {
                                    qITestTPR.UpdateTestResult(TestResult.PASS);
                                    qITestTPR.UpdateTestDesc("Tester sent GRQ data packet with request as 0x" + qIMsgElement1.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    qITestTPR.UpdateTestResult(TestResult.NotTested);
                                    qITestTPR.UpdateTestDesc("Tester sent GRQ data packet with request as 0x" + qIMsgElement1.ParamValue.ToString("X"));
                                }

                                // The order check below updates the same child again, so its
                                // verdict and description replace the request check's before the
                                // child is added.
                                QIMsg actual_cfg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, cfg_pkt);
                                // The timing map is applied before the order check, so it is set
                                // whatever the order outcome.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestTPR, actual_cfg.GlobalPktIndex, actual_cfg.dStartTime, actual_cfg.dStopTime);
                                // The message right after CFG in the full capture must have the
                                // GRQ packet's type.
                                if (actual_cfg.msgType == grq_pkt.msgType)
                                {
                                    qITestTPR.UpdateTestResult(TestResult.PASS);
                                    qITestTPR.UpdateTestDesc("GRQ packet is sent next after to CFG packet");
                                    qITest.AddTest(qITestTPR);
                                }
                                else
                                {
                                    qITestTPR.UpdateTestResult(TestResult.NotTested);
                                    qITestTPR.UpdateTestDesc("GRQ packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qITestTPR);
                                }

                                // T_terminate uses the first FWProtocolAbsence assertion starting
                                // strictly after the GRQ packet, or failing that the first LPP_ex
                                // after it. For example, GRQ at 3.000 s, an assertion at 2.990 s
                                // and LPP_ex at 3.018 s gives the LPP_ex path, because the
                                // assertion is earlier.
                                AssersionMsg am = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FWProtocolAbsence && x.dStartTime > grq_pkt.dStartTime);
                                if (am != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(measuResult, am, grq_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    QIMsg lpp_exit = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.LPP_ex && x.dStartTime > grq_pkt.dStartTime);
                                    if (lpp_exit != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(measuResult, lpp_exit, grq_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // Neither event follows the GRQ packet, so the measurement
                                        // is recorded as FAIL.
                                        measuResult.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        measuResult.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                // The measurement child is added whichever path filled it.
                                qITest.AddTest(measuResult);

                                // Checks the CFG packet found earlier with -1, -1 and 1.
                                ObjComm.objhelper.VerifyConfigurationPacket(config_Result, cfg_pkt,-1, -1, 1);
                                qITest.AddTest(config_Result);

                            }
                            else
                            {
                                // Without a CFG packet, the request, order and timing checks are
                                // skipped, and only the configuration child is added.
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
                        // Without a GRQ packet, only the first child is reported.
                        qITestTPR.UpdateTestResult(TestResult.NotTested);
                        qITestTPR.UpdateTestDesc("Tester unable to send GRQ/cap packet");
                        qITest.AddTest(qITestTPR);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestTPR, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.GRQ_d));
                    qITest.AddTest(qITestTPR);
                }
            }
            catch (Exception e)
            {
                // Logged with the test id and not rethrown, so children added before the exception
                // remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Report, testCase.TestId + "--> ValidateTest()" + e);
            }
            return flag;
        }
        #endregion
        /// <summary>
        /// Entry 1 waits for CFG and entry 2 for GRQ, each with received and not-yet-received
        /// prompts. The value 2 is passed beside the two-entry list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();

            StatusMessageElement se = new StatusMessageElement(MsgType.CFG_d, false, 1);
            se.strReceivedExpData = "Tester sent Configuration packet.";
            se.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            list.Add(se);

            StatusMessageElement se1 = new StatusMessageElement(MsgType.GRQ_d, false, 2);
            se1.strReceivedExpData = "Tester sent General Request data packet.";
            se1.strNotreceivedExpData = "Tester yet to send General Request data packet, please adjust the coil!";
            list.Add(se1);

            return new StatusMessage(list, 2);
        }
    }
}
