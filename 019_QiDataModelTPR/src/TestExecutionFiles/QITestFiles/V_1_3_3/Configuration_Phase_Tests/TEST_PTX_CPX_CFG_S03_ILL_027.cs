/*
 * Runs one test in which the tester sends a Prop/4 data packet after the Identification message,
 * then grades how the device under test responds. ExecuteTestcase starts the service and builds
 * the packet from a message-type byte followed by a helper-made payload. It then has the user add
 * and remove the device, waits for the packet, and stores the captured messages as one validation
 * helper. ValidateTest passes that helper to ValidateSubTest. ValidateSubTest finds the packet in
 * the first captured sequence that holds an Identification message and adds sub-results for packet
 * timing, the Ext bit field and T_terminate. AddStatusMsgs supplies the prompts shown during the
 * wait.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_027 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the bytes returned by UpdatePayload, which are sent right after the message-type
        /// byte.
        /// </summary>
        List<byte> payload = new List<byte>();  //Will be populated during Execute
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            // The service starts before the selection check, so an unselected test still starts
            // and stops it.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // An unselected test adds no validation helper here, so ValidateTest takes its
            // INCONCLUSIVE branch unless a helper was added elsewhere.
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload(72);
               
                // The message-type byte goes first so the bytes form a Prop/4 data packet, with
                // the payload after it.
                List<byte> lstByte = new List<byte>() { (byte)MsgType.Proprietary_4_Data };
                lstByte.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(6, CoilType.Primary,SectionID.BreakIdentification, false , true, lstByte, false);
                // The device is added and then removed in this order, so the capture spans the
                // attach and the later detach that T_terminate is measured against.
                ObjComm.Pol_UserInteractions(TestAction.ADD_BSUT, CoilType.Primary);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_BSUT, CoilType.Primary);
                // Waits, bounded by the one-minute timing parameter, for the message described in
                // AddStatusMsgs, showing its prompts meanwhile.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This is the single helper created, and ValidateTest reads index 0, so validation
                // sees exactly these captured messages.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return retVal;
        }


        

        public override bool ValidateTest()
        {
            bool retVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(qITest: testCase.TestResultObject, qIvalidationhelper: qIvalidationhelpers[0]);
                // Passes the result that the sub-results left on the object back through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Nothing was captured, so the outcome is INCONCLUSIVE rather than a failure.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;

        }


        

        /// <summary>
        /// Adds up to three sub-results to qITest from the captured messages. Any exception is
        /// logged and swallowed, and sub-results already added stay in place.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;

            try
            {
                // The numbers 1, 2 and 3 give the report order of the packet, Ext bit field and
                // T_terminate sub-results.
                QiDataResultsModel.QITestResult Illegal_Packet = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prop/4 packet",1);
                QiDataResultsModel.QITestResult Ext_Bit_Field = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QiDataResultsModel.QITestResult T_term_Bit_Field = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                double Ttemin = 0.0;


                List<QIMsg> qichunk = new List<QIMsg>();
                // The message types that the helper uses to group the capture into sequences.
                List<MsgType> qIMsgIDs = new List<MsgType>() { MsgType.Signal_Strength, MsgType.Identification, MsgType.Proprietary_4_Data };
                List<List<QIMsg>> lstOfSequences = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, qIMsgIDs);
                QIMsg idMsg = null;

                if (lstOfSequences.Count > 0)
                {
                    // Only the first sequence containing an Identification message is used, and
                    // later sequences are ignored.
                    foreach (List<QIMsg> qiMSgSeq in lstOfSequences)
                    {
                        idMsg = qiMSgSeq.Find(x => x.msgType == MsgType.Identification);
                        if (idMsg != null)
                        {
                            qichunk.AddRange(qiMSgSeq);
                            break;
                        }
                    }

                    // find sequence that condition properly reached
                    QIMsg Illegal_pkt = qichunk.Find(x => x.msgType == MsgType.Proprietary_4_Data && x.dStartTime > idMsg.dStartTime);

                    // The packet counts only if it starts after the Identification message. When
                    // none does, only an INCONCLUSIVE packet result is recorded.
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_Packet, Illegal_pkt.GlobalPktIndex,Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Illegal_Packet.UpdateTestResult(TestResult.Informative);
                        Illegal_Packet.UpdateTestDesc("Tester sent Prop/4 data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        qITest.AddTest(Illegal_Packet);
                        // Checks the Ext bit field of the Identification message and records it as
                        // sub-result 2.
                        ObjComm.objhelper.VerifyIdentificationPacket(Ext_Bit_Field, idMsg, 1);
                        qITest.AddTest(Ext_Bit_Field);

                        // A BSUT coil-power-removed assertion after the packet is checked first.
                        // Failing that, a BREAK_REASON message is used. With neither, the device
                        // is treated as not detached.
                        AssersionMsg assert = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.BSUTcoilpowerremoved && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assert != null)
                        {
                            // T_terminate is taken from the coil voltage, from the packet to the
                            // power-removed assertion.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(T_term_Bit_Field, assert, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            var detachreason = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.BREAK_REASON && x.dStartTime > Illegal_pkt.dStartTime);

                            if(detachreason != null)
                            {
                                // With no coil assertion, T_terminate is taken from the packet to
                                // the break-reason message.
                                ObjComm.objhelper.GetT_terminate(T_term_Bit_Field, detachreason, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither detach sign follows the packet, so the termination
                                // sub-result is NotCompliant.
                                T_term_Bit_Field.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                T_term_Bit_Field.UpdateTestResult(TestResult.NotCompliant);
                            }
                        }

                        qITest.AddTest(T_term_Bit_Field);
                    }
                    else
                    {
                        Illegal_Packet.UpdateTestResult(TestResult.INCONCLUSIVE);
                        Illegal_Packet.UpdateTestDesc("Tester unable to send Prop/4 packet, Verify the setup and rerun");
                        qITest.AddTest(Illegal_Packet);

                    }


                }
                else
                {
                    // With no grouped sequence, the helper judges termination from the Prop/4
                    // message length, and only the packet sub-result is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Illegal_Packet, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_4_Data));
                    qITest.AddTest(Illegal_Packet);
                }

            }
            catch (Exception ex)
            {
                // Logged under the ValidateTest label, although the exception is raised in
                // ValidateSubTest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMessage, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Builds a status message with one element for the Prop/4 type. It carries the text for
        /// the packet having been received and for it not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MessageElements = new List<StatusMessageElement>();
            StatusMessageElement mse = new StatusMessageElement(MsgType.Proprietary_4_Data, false,1);
            mse.strReceivedExpData = "Tester sent Prop/4 data packet.";
            mse.strNotreceivedExpData = "Tester yet to send Prop/4 data packet, please adjust the coil!";
            MessageElements.Add(mse);
           
            StatusMessage SMessage = new StatusMessage(MessageElements);

            return SMessage;
        }



    }
}
