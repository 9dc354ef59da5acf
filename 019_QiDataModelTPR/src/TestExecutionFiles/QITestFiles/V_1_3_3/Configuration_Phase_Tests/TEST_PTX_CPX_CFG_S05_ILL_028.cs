/*
 * Runs and grades a test whose script, decoded from ILLEGAL_DSR_AFTER_CFG021 plus one appended
 * byte, makes the tester send a DSR_Modulation packet during the
 * Identification_And_Configuration_Phase. ExecuteTestcase starts the service, sends the script,
 * prompts a reset and then an adjustment of the PRC_TX coil, waits for the packets AddStatusMsgs
 * lists, and stores the capture in qIvalidationhelpers. ValidateTest hands the first capture to
 * ValidateSubTest. That method grades the DSR packet's place after the Configuration packet, the
 * termination time and the Configuration packet content. ValidateTest only grades once
 * ExecuteTestcase has stored a capture.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// ObjComm, testCase and qIvalidationhelpers are inherited from TCExecutionAbstract; this class
    /// only fills in its steps.
    /// </summary>
    class TEST_PTX_CPX_CFG_S05_ILL_028 : TCExecutionAbstract
    {
        /// <summary>
        /// No preparation is needed before this test, so the method returns immediately.
        /// </summary>
        public override void PreExecutionCheck()
        {
            return;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retval = false;
            // Stop_Service runs whether or not the test is selected, so the service is closed on
            // both paths.
            ObjComm.Start_Service(testCase.TestId);
            // When the test is not selected, no script is sent and qIvalidationhelpers receives
            // nothing.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This list is replaced on the next line by the decoded enum bytes.
                List<byte> lstBytes = new List<byte>();
                lstBytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ILLEGAL_DSR_AFTER_CFG021);
                // The value 51 is appended to the decoded bytes before sending; ILL_027 appends 85
                // and ILL_029 appends nothing.
                lstBytes.Add(51);
                ObjComm.StartTestCase_V_1_3((int)TestCaseAssertedPowerTechClass.WPT3, CoilType.PRC_TX, SectionID.Section5_8, false, true, lstBytes);
                // Reset comes before adjust, so the adjustment prompt follows the reset.
                ObjComm.Pol_UserInteractions(TestAction.ResetCoil, CoilType.PRC_TX);
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.PRC_TX);
                // Waits until the Configuration and DSR packets described in AddStatusMsgs appear
                // or the one-minute delay passes.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is kept under QI6 and PRC_TX, and only its first entry is read
                // later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI6, CoilType.PRC_TX));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return retval;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            // No stored capture means the run was skipped or captured nothing.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After ValidateSubTest adds sub-results, the object's own TestResult is fed back
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.ENGINEER_REVIEW_NEEDED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {

                // qtres, qtres2 and qtres3 are numbered 1 to 3 and reach qITest only on the
                // branches that fill them.
                QITestResult qtres = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify DSR/poll packet", 1);
                QITestResult qtres2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult qtres3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);

                double dtermTimefromCoilVtg = 0;
                //get cfg021 config phase
                QIPhaseControl qIPhaseControl_cfg021 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1);
                if (qIPhaseControl_cfg021 != null)
                {
                    //get illegal packet from CFG phase
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_cfg021, MsgType.DSR_Modulation, 1);
                    if (Illegal_pkt != null)
                    {
                        // Set Compliant on discovery; the order check below may replace this
                        // result.
                        qtres.UpdateTestResult(TestResult.Compliant);
                        // verify previous to this phase, (not CFG phase)
                        QIPhaseControl qIPCBefore = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhaseControl_cfg021.index);
                        if (qIPCBefore != null)
                        {
                            //from main pt phase, last CFG pkt
                            QIMsg cfgsentbeforeNeg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPCBefore, MsgType.Configuration, 1);
                            if (cfgsentbeforeNeg != null)
                            {
                                //check next immediate pkt after to cfg
                                QIMsg immPktaftrcfg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, cfgsentbeforeNeg, true);
                                // The next message's index and timing are attached to qtres on
                                // both outcomes.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qtres, immPktaftrcfg.GlobalPktIndex, immPktaftrcfg.dStartTime, immPktaftrcfg.dStopTime);
                                // Only message types are compared. If, say, another Configuration
                                // packet is next, qtres becomes ENGINEER_REVIEW_NEEDED.
                                if (immPktaftrcfg.msgType == Illegal_pkt.msgType)
                                {
                                    qtres.UpdateTestResult(TestResult.Compliant);
                                    qtres.UpdateTestDesc("DSR packet is sent next after to CFG packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                                    qITest.AddTest(qtres, true);
                                }
                                else
                                {
                                    qtres.UpdateTestResult(TestResult.ENGINEER_REVIEW_NEEDED);
                                    qtres.UpdateTestDesc("DSR packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qtres, true);
                                }

                                //verify T_term <28ms
                                AssersionMsg assmsgafterid = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COILTR_ENABLE && x.dStartTime > Illegal_pkt.dStartTime);
                                if (assmsgafterid != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qtres2, assmsgafterid, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    // Falls back to the first FSK_Response after the DSR packet
                                    // when no assertion is found.
                                    QIMsg qifsk = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.FSK_Response && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (qifsk != null)
                                        ObjComm.objhelper.GetT_terminate(qtres2, qifsk, Illegal_pkt, testCase.m_MeasurementObj);
                                    else
                                    {
                                        // With neither reference found, qtres2 is set NonCompliant
                                        // without a measurement.
                                        qtres2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        qtres2.UpdateTestResult(TestResult.NonCompliant);
                                    }
                                }
                                // This branch is the only one that adds both qtres2 and qtres3.
                                qITest.AddTest(qtres2, true);
                                ObjComm.objhelper.VerifyConfigurationPacket(qtres3, cfgsentbeforeNeg);
                                qITest.AddTest(qtres3, true);
                            }
                            else
                            {
                                // Only qtres3 is reported on this branch, so the report carries no
                                // order or timing result.
                                qtres3.UpdateTestResult(TestResult.ENGINEER_REVIEW_NEEDED);
                                qtres3.UpdateTestDesc("Tester unable to send CFG packet , verify the set up and rerun.");
                                qITest.AddTest(qtres3, true);
                            }

                        }
                        else
                        {
                            // No earlier power transfer phase exists, so only qtres3 is reported
                            // with a setup hint.
                            qtres3.UpdateTestResult(TestResult.ENGINEER_REVIEW_NEEDED);
                            qtres3.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(qtres3, true);
                        }
                    }
                    else
                    {
                        // Without the DSR packet, only qtres is reported and timing is skipped.
                        qtres.UpdateTestResult(TestResult.ENGINEER_REVIEW_NEEDED);
                        qtres.UpdateTestDesc("Tester unable to send DSR/poll packet");
                        qITest.AddTest(qtres, true);
                    }
                }
                else
                {
                    // Grades qtres through ValidateIllegalPacketsTermination, using the message
                    // length EnumHelper gives for DSR_Modulation.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qtres, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum((MsgType)MsgType.DSR_Modulation));
                    qITest.AddTest(qtres, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; sub-results added before the exception remain in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Lists the two elements that waitforvalidMsgs waits on: Configuration created with 1 and
        /// DSR_Modulation created with 2. Each carries operator texts for the received and missing
        /// cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst_statusmsg = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.PKTS_WITH_ALLFIELDS);
            element.strReceivedExpData = "Tester sent Configuration packet.";
            element.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            lst_statusmsg.Add(element);

            StatusMessageElement element2 = new StatusMessageElement(MsgType.DSR_Modulation, false, 2, MsgDecodedEnum.PKTS_WITH_ALLFIELDS);
            element2.strReceivedExpData = "Tester sent DSR data packet.";
            element2.strNotreceivedExpData = "Tester yet to send DSR data packet, please adjust the coil!";
            lst_statusmsg.Add(element2);

            StatusMessage statusMessage_obj = new StatusMessage(lst_statusmsg, 2);
            return statusMessage_obj;
        }
    }
}
