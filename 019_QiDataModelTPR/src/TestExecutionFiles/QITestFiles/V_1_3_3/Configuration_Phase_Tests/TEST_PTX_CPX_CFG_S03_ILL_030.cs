/*
 * Runs one configuration-phase case in which the tester injects a WPID packet after the
 * Q_DEMOD_ACK/Notify exchange, and checks that the unit under test then ends power transfer.
 * ExecuteTestcase starts the service, gets the WPID payload from the case enum, starts the test,
 * prompts coil insertion and reset, and waits for traffic, using AddStatusMsgs to drive the
 * operator prompts. It then stores the captured messages as one QIvalidationhelper. ValidateTest
 * later passes that first helper to ValidateSubTest, which adds up to three subtests: the injected
 * packet, the Ext bit of the Notify packet, and T_terminate. ExecuteTestcase must run first,
 * because validation reads only the helpers it stored.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// Handles a single case through the TCExecutionAbstract hooks; the only state between
    /// execution and validation is the inherited qIvalidationhelpers list.
    /// </summary>
    class TEST_PTX_CPX_CFG_S03_ILL_030 : TCExecutionAbstract
    {
        #region subclass interface - mandatory
        /// <summary>
        /// Nothing needs checking before execution for this case.
        /// </summary>
        public override void PreExecutionCheck()
        {
            return;
        }

        /// <summary>
        /// Returns true unconditionally, so validation is never skipped for this case.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /*
        
        * Verify that the BSUT terminates the Configuration Phase when it receives anunexpected packet with header 0x1101 during Q_DEMOD_ACK.
        * 
        * Received packets must not contain any reserved values unless specifically tested for. Reserved values might include header codes and reserved fields in the payload not considered part of the Vendor ID Specific Packets [Header 0x51 to 0x5f]
        * */

        public override bool ExecuteTestcase()
        {
            // Never set to true, so ExecuteTestcase always returns false; pass or fail is reported
            // through TestResultObject instead.
            bool bRetStatus = false;

            // Start_Service and Stop_Service bracket the run under the test id; Stop_Service runs
            // even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // An unselected case sends nothing and stores no helper, so ValidateTest later takes
            // its INCOMPLETE branch.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> WPIDpayload = new List<byte>();
                // The WPID bytes to inject come from this case's entry in the enum rather than
                // being built here.
                WPIDpayload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_CFG_S03_ILL_030, -1);
                ObjComm.StartTestCase_V_1_3(6, CoilType.TX, SectionID._21, false, true, WPIDpayload);
                ObjComm.Pol_UserInteractions(TestAction.INSERT_COIL, CoilType.TX);
                ObjComm.Pol_UserInteractions(TestAction.RESET, CoilType.TX);
                // Blocks until the WPID_MSB element from AddStatusMsgs is seen, or the one-minute
                // timing parameter runs out.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the captured messages together with the coil type; ValidateTest reads
                // only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.TX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bRetStatus;
        }

        public override bool ValidateTest()
        {
            bool bRetStatus = false;
            // An empty list means ExecuteTestcase captured nothing, either because the case was
            // unselected or because it never ran.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the object's current result back through UpdateTestResult after
                // ValidateSubTest has added its subtests to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetStatus;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetStatus = false;
            try
            {
                //test section
                QITestResult qItest0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID/lo packet", (int)ValidationTestcases.VERIFY_EXPECTED_PKTS);
                // All three subtests use the case id as a prefix. Only the subtests a path reaches
                // are added to qITest, so the report may hold one or three of them.
                QITestResult qItest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", (int)ValidationTestcases.VERIFY_EXT_PKT);
                QITestResult qItest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", (int)ValidationTestcases.VERIFY_T_TERMINATE);
                //validate the packets
                //test validation
                
                List<QIMsg> message = new List<QIMsg>();
                // Ordered message types for the sequence search: the ack, then Notify, then the
                // injected WPID_MSB.
                List<MsgType> WPIDpacket = new List<MsgType>();
                WPIDpacket.Add(MsgType.Q_DEMOD_ACK);
                WPIDpacket.Add(MsgType.Notify);
                WPIDpacket.Add(MsgType.WPID_MSB);               
                List<List<QIMsg>> qIMsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, WPIDpacket,-1,false);
                // Despite its name, this ends up holding the Notify message, whose start time is
                // the reference for the injected packet.
                QIMsg QdemodAckmsgID = null;
                if (qIMsgs.Count > 0)
                {
                    foreach (List<QIMsg> qIMsg in qIMsgs)
                    {
                        // Takes the first sequence that contains a Notify and copies it into
                        // message; break stops at that sequence.
                        QdemodAckmsgID = null; QdemodAckmsgID = qIMsg.Find(x => x.msgType == MsgType.Notify);
                        if (QdemodAckmsgID != null)
                        {
                            message.AddRange(qIMsg); break;
                        }
                    }
                    // If no sequence had a Notify, message is empty, so Find returns null without
                    // evaluating the lambda. For example, with Notify starting at 100 and WPID_MSB
                    // at 140, that packet is picked; a WPID_MSB at 90 is ignored.
                    QIMsg Illegal_pkt = message.Find(x => x.msgType == MsgType.WPID_MSB && x.dStartTime > QdemodAckmsgID.dStartTime);
                    if (Illegal_pkt != null)
                    {
                        // Records the packet's global index and its start and stop times on
                        // qItest0, so the report can point at it in the capture.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qItest0, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        QIMsgElement WPID_val = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.WPID);
                        QIMsgElement WPID_val1 = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.WPID_PAYLOAD);
                        // PASS requires both decoded fields to equal these fixed values; the
                        // second field is reported as the CRC in the description text.
                        if ((WPID_val.ParamValue == 0x238EA1) &(WPID_val1.ParamValue == 21446))
                        {
                            qItest0.UpdateTestResult(TestResult.PASS);
                            qItest0.UpdateTestDesc("Tester sent WPID data packet is " + WPID_val.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                            qItest0.UpdateTestDesc("Tester sent WPID packet With CRC value " + WPID_val1.ParamValue.ToString());
                            qITest.AddTest(qItest0);
                        }
                        else
                        {
                            // A mismatch marks the packet subtest INCOMPLETE rather than FAIL,
                            // still records the values seen, and the Ext bit and T_terminate
                            // checks below run either way.
                            qItest0.UpdateTestResult(TestResult.INCOMPLETE);
                            qItest0.UpdateTestDesc("Tester sent WPID data packet is " + WPID_val.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                            qItest0.UpdateTestDesc("Tester sent WPID packet With CRC value " + WPID_val1.ParamValue.ToString());
                            qITest.AddTest(qItest0);
                        }
                        // The Ext bit check is run on the Notify message found above, not on the
                        // injected packet.
                        ObjComm.objhelper.VerifyIdentificationPacket(qItest1, qIMsg: QdemodAckmsgID);
                        qITest.AddTest(qItest1);
                        // Prefers the first firmware End_Power_Transfer assertion that starts
                        // after the injected packet; T_terminate is then taken from the coil
                        // voltage.
                        AssersionMsg assersionMsgx = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assersionMsgx != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qItest2, assersionMsgx, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // With no assertion available, the code falls back to the first
                            // decoded PTx_End_Power_Transfer message after the injected packet.
                            QIMsg end_powertx = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PTx_End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);
                            if (end_powertx != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qItest2, end_powertx, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither end-of-power event after the injected packet, the
                                // unit is taken not to have terminated, and T_terminate fails.
                                qItest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qItest2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qItest2);
                    }
                    else
                    {
                        // A sequence was found but no WPID_MSB follows the Notify, so the stimulus
                        // is unconfirmed and only qItest0 is reported, as INCOMPLETE.
                        qItest0.UpdateTestResult(TestResult.INCOMPLETE);
                        qItest0.UpdateTestDesc("Tester unable to send WPID/lo packet, Verify the setup and rerun");
                        qITest.AddTest(qItest0);
                    }
                }
                else
                {
                    // When no matching sequence exists, judging the capture is delegated to the
                    // shared illegal-packet routine, given the WPID_MSB message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qItest0, qIvalidationhelper, MsgType.WPID_MSB.GetMsgLengthfromEnum());
                    qITest.AddTest(qItest0);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Subtests added before the failure stay in qITest,
                // later ones are missing, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetStatus;
        }

        /// <summary>
        /// Builds the single wait condition for waitforvalidMsgs: a WPID_MSB packet, with the texts
        /// shown to the operator when it is seen or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement element1 = new StatusMessageElement(MsgType.WPID_MSB, false, 1, MsgDecodedEnum.WPID_AUTH_KEY);
            element1.strReceivedExpData = "Tester sent WPID/lo data packet.";
            element1.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            elements.Add(element1);
            return new StatusMessage(elements);
        }

        #endregion
    }                       
}
