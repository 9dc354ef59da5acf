/*
 * Runs one test in which the tester sends a WPID/hi packet after the Identification message. The
 * test records the packet's decoded values and checks that the device under test terminates.
 * ExecuteTestcase starts the service and sends bytes decoded from a test-case enum value. It then
 * has the user add and remove the device, waits for the IDHi message, and stores the capture as
 * one validation helper. ValidateSubTest locates the packet in the first sequence holding an
 * Identification message. It compares two decoded fields against fixed values, then grades the Ext
 * bit field and T_terminate like the other illegal-packet tests. AddStatusMsgs supplies the wait
 * prompts.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_029 : TCExecutionAbstract
    {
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

            // Started before the selection check, so the service runs and is stopped even when the
            // test is unselected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // Unselected tests add no validation helper here, which leads ValidateTest to
            // INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> Bytes = new List<byte>();
                // The whole packet comes from the ILL_TA_29_IDHi enum value, decoded into bytes.
                Bytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ILL_TA_29_IDHi);

                ObjComm.StartTestCase_V_1_3(6, CoilType.Primary,SectionID.BreakIdentification, false, true, Bytes, false);
                // The device is added and then removed, in that order, so a detach after the
                // packet can be captured.
                ObjComm.Pol_UserInteractions(TestAction.ADD_BSUT, CoilType.Primary);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_BSUT, CoilType.Primary);
                // Waits, bounded by the one-minute timing parameter, for the IDHi message named in
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The only helper stored, and the one ValidateTest reads at index 0.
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
                // Passes the result that the sub-results left on the result object back through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Nothing captured, so the result is INCONCLUSIVE and the user is asked to re-run.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;

        }

        

        /// <summary>
        /// Adds up to three sub-results to qITest. Exceptions are logged and swallowed, keeping any
        /// sub-results already added.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;

            try
            {
               
                
                QiDataResultsModel.QITestResult Illegal_Packet = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID/hi packet", 1);
                QiDataResultsModel.QITestResult Ext_Bit_Field = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QiDataResultsModel.QITestResult T_term_Bit_Field = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                double Ttemin = 0.0;


                List<QIMsg> qichunk = new List<QIMsg>();
                // Message types used to group the capture into sequences, with IDHi as the packet
                // under test.
                List<MsgType> qIMsgIDs = new List<MsgType>() { MsgType.Signal_Strength, MsgType.Identification, MsgType.IDHi };
                List<List<QIMsg>> lstOfSequences = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, qIMsgIDs);
                QIMsg idMsg = null;

                if (lstOfSequences.Count > 0)
                {
                    // Only the first sequence that contains an Identification message is kept for
                    // the search below.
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
                    QIMsg Illegal_pkt = qichunk.Find(x => x.msgType == MsgType.IDHi && x.dStartTime > idMsg.dStartTime);

                    // No IDHi message after the Identification message means the packet was not
                    // sent, and only an INCONCLUSIVE packet result is recorded.
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_Packet, Illegal_pkt.GlobalPktIndex,Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Reads the decoded FirstConfigResponse and WPID elements of the packet
                        // for the comparison and the report text below.
                        QIMsgElement con1 = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.FirstConfigResponse);
                        QIMsgElement Wpid = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.WPID);
                        // Both fields must equal their fixed expected values for the packet result
                        // to be Informative, and any mismatch gives INCONCLUSIVE. The single &
                        // evaluates both comparisons every time.
                        if (con1.ParamValue == 2330273 & Wpid.ParamValue == 21446)
                        {
                            Illegal_Packet.UpdateTestResult(TestResult.Informative);
                            // The description is extended twice: first with the
                            // FirstConfigResponse value and time, then with the WPID value, which
                            // is labelled as the CRC.
                            Illegal_Packet.UpdateTestDesc("Tester sent WPID data packet is " + con1.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                            Illegal_Packet.UpdateTestDesc("Tester sent WPID packet with CRC value " + Wpid.ParamValue.ToString());
                            qITest.AddTest(Illegal_Packet);
                        }
                        else
                        {
                            Illegal_Packet.UpdateTestResult(TestResult.INCONCLUSIVE);
                            // The mismatch branch writes the same description text as the match
                            // branch, so only the result value shows the difference.
                            Illegal_Packet.UpdateTestDesc("Tester sent WPID data packet is " + con1.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                            Illegal_Packet.UpdateTestDesc("Tester sent WPID packet With CRC value " + Wpid.ParamValue.ToString());
                            qITest.AddTest(Illegal_Packet);
                        }
                        // Records the Identification message's Ext bit field check as sub-result
                        // 2, whichever branch ran above.
                        ObjComm.objhelper.VerifyIdentificationPacket(Ext_Bit_Field, idMsg, 1);
                        qITest.AddTest(Ext_Bit_Field);

                        // Termination timing uses a coil-power-removed assertion after the packet
                        // when one exists, otherwise a later BREAK_REASON message.
                        AssersionMsg assert = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.BSUTcoilpowerremoved && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assert != null)
                        {
                            // Measures T_terminate from the coil voltage, starting at the packet.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(T_term_Bit_Field, assert, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            var detachreason = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.BREAK_REASON && x.dStartTime > Illegal_pkt.dStartTime);

                            if (detachreason != null)
                            {
                                // Measures T_terminate from the packet to the break-reason
                                // message.
                                ObjComm.objhelper.GetT_terminate(T_term_Bit_Field, detachreason, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither detach sign follows the packet, so termination is marked
                                // NotCompliant.
                                T_term_Bit_Field.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                T_term_Bit_Field.UpdateTestResult(TestResult.NotCompliant);
                            }
                        }

                        qITest.AddTest(T_term_Bit_Field);
                    }
                    else
                    {
                        Illegal_Packet.UpdateTestResult(TestResult.INCONCLUSIVE);
                        Illegal_Packet.UpdateTestDesc("Tester unable to send WPID/hi packet, Verify the setup and rerun");
                        qITest.AddTest(Illegal_Packet);

                    }

                }
                else
                {
                    // With no grouped sequence, the helper judges termination using the IDHi
                    // message length, and only the packet sub-result is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Illegal_Packet, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.IDHi));
                    qITest.AddTest(Illegal_Packet);
                }

                

                
                

            }
            catch (Exception ex)
            {
                // Logged under the ValidateTest label, although the exception is raised in
                // ValidateSubTest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMessage, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return retVal;
        }
        /// <summary>
        /// One status element for the IDHi type, holding the prompts for the packet received and
        /// not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MessageElements = new List<StatusMessageElement>();
            StatusMessageElement mse = new StatusMessageElement(MsgType.IDHi, false,1);
            mse.strReceivedExpData = "Tester sent WPID/hi data packet.";
            mse.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
            MessageElements.Add(mse);
           
            StatusMessage SMessage = new StatusMessage(MessageElements);

            return SMessage;
        }



    }
}
