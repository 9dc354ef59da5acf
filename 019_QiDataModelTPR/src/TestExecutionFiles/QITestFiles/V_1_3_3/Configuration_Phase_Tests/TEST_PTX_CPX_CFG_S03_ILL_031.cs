/*
 * Runs one configuration-phase case in which the tester injects an ADT_e packet after the
 * Q_DEMOD_ACK/Notify exchange, and checks that the unit under test ends power transfer.
 * ExecuteTestcase builds the injected bytes from a helper payload prefixed with one byte, starts
 * the test, prompts coil insertion and reset, and stores the captured traffic as one
 * QIvalidationhelper. ValidateTest passes that helper to ValidateSubTest, which checks that the
 * packet was sent, checks the Ext bit of the Notify packet, and measures T_terminate.
 * ExecuteTestcase must run before ValidateTest.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// Shares only the inherited qIvalidationhelpers list, plus its own payload field, between
    /// execution and validation.
    /// </summary>
    class TEST_PTX_CPX_CFG_S03_ILL_031 : TCExecutionAbstract
    {
        #region subclass interface - mandatory
        public override void PreExecutionCheck()
        {
            return;
        }

        /// <summary>
        /// Returns true unconditionally, so validation always proceeds.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /*
        * Verify that the BSUT terminates the Configuration Phase when it receives an unexpected packet 0x1102 any time after Q_DEMOD_ACK and before P_TRANSFER. 
        * 
        * Received packets must not contain any reserved values unless specifically tested for. Reserved values might include header codes and reserved fields in the payload not considered part of the Vendor ID Specific Packets [Header 0x51 to 0x5f]
        * */

        public override bool ExecuteTestcase()
        {
            // Stays false on every path; the result is carried by TestResultObject.
            bool bRetStatus = false;

            ObjComm.Start_Service(testCase.TestId.ToString());

            // An unselected case injects nothing, and ValidateTest later reports INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Replaces the payload field with bytes from the helper for argument 86; the
                // leading byte is inserted before it on the next lines.
                payload = ObjComm.objhelper.UpdatePayload(86);
                List<byte> ADTpack = new List<byte>() { 0x56 };
                ADTpack.AddRange(payload);
                // The prefixed list is handed to the test start as the packet for the tester to
                // inject.
                ObjComm.StartTestCase_V_1_3(6, CoilType.TX, SectionID._21, false, true, ADTpack); //add ADT payload
                ObjComm.Pol_UserInteractions(TestAction.INSERT_COIL, CoilType.TX);
                ObjComm.Pol_UserInteractions(TestAction.RESET, CoilType.TX);
                // Waits, within the one-minute limit, for the ADT_e element from AddStatusMsgs,
                // prompting the operator if it has not appeared.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the capture as a single helper, which ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.TX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bRetStatus;
        }

        public override bool ValidateTest()
        {
            bool bRetStatus = false;
            // No helper means no capture, so the case is marked INCOMPLETE instead of validated.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
                QITestResult qItest0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/5e packet", (int)ValidationTestcases.VERIFY_EXPECTED_PKTS);
                // Each subtest is added only on the path that evaluates it, so a report may carry
                // just qItest0.
                QITestResult qItest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", (int)ValidationTestcases.VERIFY_EXT_PKT);
                QITestResult qItest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", (int)ValidationTestcases.VERIFY_T_TERMINATE);
                //validate the packets
                //test validation
              
                List<QIMsg> message = new List<QIMsg>();
                // Sequence searched in order: the ack, then Notify, then the injected ADT_e.
                List<MsgType> WPIDpacket = new List<MsgType>();
                WPIDpacket.Add(MsgType.Q_DEMOD_ACK);
                WPIDpacket.Add(MsgType.Notify);                
                WPIDpacket.Add(MsgType.ADT_e);
                List<List<QIMsg>> qIMsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, WPIDpacket,-1, false);
                // Ends up holding the Notify message; its start time is the lower bound for the
                // injected packet.
                QIMsg QdemodAckmsgID = null;
                if (qIMsgs.Count > 0)
                {
                    foreach (List<QIMsg> qIMsg in qIMsgs)
                    {
                        // The first sequence containing a Notify is copied into message, and the
                        // loop stops there.
                        QdemodAckmsgID = null; QdemodAckmsgID = qIMsg.Find(x => x.msgType == MsgType.Notify);
                        if (QdemodAckmsgID != null)
                        {
                            message.AddRange(qIMsg); break;
                        }
                    }
                    // An empty message list gives null without touching QdemodAckmsgID. Otherwise,
                    // only an ADT_e starting strictly after the Notify counts: Notify at 100 and
                    // ADT_e at 130 is accepted, ADT_e at 100 is not.
                    QIMsg Illegal_pkt = message.Find(x => x.msgType == MsgType.ADT_e && x.dStartTime > QdemodAckmsgID.dStartTime);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qItest0, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Unlike the WPID case, no payload value is checked; the packet's presence
                        // after Notify is enough for PASS.
                        qItest0.UpdateTestResult(TestResult.PASS);
                        qItest0.UpdateTestDesc("Tester sent ADT/5e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                        qITest.AddTest(qItest0);

                        // The Ext bit is checked on the Notify message.
                        ObjComm.objhelper.VerifyIdentificationPacket(qItest1, qIMsg: QdemodAckmsgID);
                        qITest.AddTest(qItest1);
                        // T_terminate is taken from the coil voltage when a firmware
                        // End_Power_Transfer assertion follows the injected packet.
                        AssersionMsg assersionMsgx = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assersionMsgx != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qItest2, assersionMsgx, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Otherwise the first decoded PTx_End_Power_Transfer after the
                            // injected packet is used.
                            QIMsg end_powertx = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PTx_End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);
                            if (end_powertx != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qItest2, end_powertx, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With no end-of-power event after the packet, T_terminate is
                                // recorded as a failure.
                                qItest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qItest2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qItest2);
                    }
                    else
                    {
                        // The sequence exists but has no ADT_e after Notify, so only the
                        // INCOMPLETE packet subtest is reported.
                        qItest0.UpdateTestResult(TestResult.INCOMPLETE);
                        qItest0.UpdateTestDesc("Tester unable to send ADT/5e packet, Verify the setup and rerun");
                        qITest.AddTest(qItest0);
                    }
                }
                else
                {
                    // When no ack/Notify/ADT_e sequence is found at all, the shared illegal-packet
                    // routine judges the capture, using the ADT_e message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qItest0, qIvalidationhelper, MsgType.ADT_e.GetMsgLengthfromEnum());
                    qITest.AddTest(qItest0);
                }

            }
            catch (Exception ex)
            {
                // A thrown exception is logged only; subtests already added remain, and the method
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetStatus;
        }

        /// <summary>
        /// Defines the one condition the wait looks for, an ADT_e packet, with the received and
        /// not-received operator texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement element1 = new StatusMessageElement(MsgType.ADT_e, false, 1, MsgDecodedEnum.WPID_AUTH_KEY);
            element1.strReceivedExpData = "Tester sent ADT/5e data packet.";
            element1.strNotreceivedExpData = "Tester yet to send ADT/5e data packet, please adjust the coil!";
            elements.Add(element1);
            return new StatusMessage(elements);
        }

        #endregion

        /// <summary>
        /// Starts empty and is overwritten in ExecuteTestcase before use.
        /// </summary>
        private List<byte> payload = new List<byte>() {};

    }                       
}
