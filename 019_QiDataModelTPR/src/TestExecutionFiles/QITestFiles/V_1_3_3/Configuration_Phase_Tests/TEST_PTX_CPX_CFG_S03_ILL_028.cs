/*
 * Runs one test in which the tester sends a Configuration packet after the Identification message
 * and checks that the device under test terminates. ExecuteTestcase starts the service and sends
 * predefined bytes decoded from a test-case enum value. It then has the user add and remove the
 * device, waits for the Configuration message, and stores the capture as a single validation
 * helper. ValidateTest hands that helper to ValidateSubTest, which grades packet timing, the Ext
 * bit field and T_terminate. The service is stopped whether or not the test was selected.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_028 : TCExecutionAbstract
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

            // Started before the selection check, so it runs even for an unselected test.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // When unselected, no helper is added here and ValidateTest marks the result
            // INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> Bytes = new List<byte>();
                // The packet bytes come whole from the ILL_TA_28_CFG enum value, with no separate
                // type byte added.
                Bytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ILL_TA_28_CFG);

                ObjComm.StartTestCase_V_1_3(6, CoilType.Primary,SectionID.BreakIdentification, false, true, Bytes, false);
                // Add then remove the device, so the capture includes the detach that follows the
                // packet.
                ObjComm.Pol_UserInteractions(TestAction.ADD_BSUT, CoilType.Primary);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_BSUT, CoilType.Primary);
                // Waits up to the one-minute timing parameter for the Configuration message
                // described by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Validation later reads only index 0, so this helper alone drives the outcome.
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
                // ValidateSubTest writes its sub-results into the test's result object, and the
                // next line passes the resulting value back through UpdateTestResult.
                retVal = ValidateSubTest(qITest: testCase.TestResultObject, qIvalidationhelper: qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list means the capture failed, so the result is INCONCLUSIVE.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;

        }

       



        /// <summary>
        /// Builds the sub-results from the captured messages. An exception is only logged, leaving
        /// any sub-results added before it.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;

            try
            {
                
                QiDataResultsModel.QITestResult Illegal_Packet = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet", 1);
                QiDataResultsModel.QITestResult Ext_Bit_Field = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QiDataResultsModel.QITestResult T_term_Bit_Field = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                double Ttemin = 0.0;


                List<QIMsg> qichunk = new List<QIMsg>();
                // Message types used to group the capture into sequences, with Configuration as
                // the packet under test.
                List<MsgType> qIMsgIDs = new List<MsgType>() { MsgType.Signal_Strength, MsgType.Identification, MsgType.Configuration };
                List<List<QIMsg>> lstOfSequences = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, qIMsgIDs);
                QIMsg idMsg = null;

                if (lstOfSequences.Count > 0)
                {
                    // Stops at the first sequence that has an Identification message, and only
                    // that sequence is searched for the packet.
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
                    QIMsg Illegal_pkt = qichunk.Find(x => x.msgType == MsgType.Configuration && x.dStartTime > idMsg.dStartTime);

                    // No Configuration message after the Identification message means the tester
                    // did not get the packet out, so the result is INCONCLUSIVE.
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_Packet, Illegal_pkt.GlobalPktIndex,Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Illegal_Packet.UpdateTestResult(TestResult.Informative);
                        Illegal_Packet.UpdateTestDesc("Tester sent CFG data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        qITest.AddTest(Illegal_Packet);
                        // Records the Identification message's Ext bit field check as sub-result
                        // 2.
                        ObjComm.objhelper.VerifyIdentificationPacket(Ext_Bit_Field, idMsg, 1);
                        qITest.AddTest(Ext_Bit_Field);

                        // Termination timing prefers a coil-power-removed assertion after the
                        // packet and falls back to a later BREAK_REASON message.
                        AssersionMsg assert = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.BSUTcoilpowerremoved && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assert != null)
                        {
                            // Measures T_terminate from coil voltage, starting at the packet.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(T_term_Bit_Field, assert, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            var detachreason = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.BREAK_REASON && x.dStartTime > Illegal_pkt.dStartTime);

                            if (detachreason != null)
                            {
                                // Measures T_terminate up to the break-reason message instead.
                                ObjComm.objhelper.GetT_terminate(T_term_Bit_Field, detachreason, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With no detach sign after the packet, the termination is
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
                        Illegal_Packet.UpdateTestDesc("Tester unable to send CFG packet, Verify the setup and rerun");
                        qITest.AddTest(Illegal_Packet);
                        
                    }

                }
                else
                {
                    // If no sequence was grouped, the helper judges termination using the
                    // Configuration message length, and only the packet sub-result is recorded.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Illegal_Packet, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Configuration));
                    qITest.AddTest(Illegal_Packet);
                }

                
                

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMessage, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// One status element for the Configuration type, with prompts for the received and
        /// not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MessageElements = new List<StatusMessageElement>();
            StatusMessageElement mse = new StatusMessageElement(MsgType.Configuration, false,1);
            mse.strReceivedExpData = "Tester sent Configuration data packet.";
            mse.strNotreceivedExpData = "Tester yet to send Configuration data packet, please adjust the coil!";
            MessageElements.Add(mse);
           
            StatusMessage SMessage = new StatusMessage(MessageElements);

            return SMessage;
        }



    }
}
