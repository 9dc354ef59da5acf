/*
 * Drives and validates one illegal-packet case on the primary coil, with ReservedMessage_2e
 * (reported as Prop/2e) as the packet under test. ExecuteTestcase sends 40 plus the UpdatePayload
 * bytes, waits for the packet, and keeps the captured messages in one QIvalidationhelper.
 * ValidateTest hands that helper to ValidateSubTest. ValidateSubTest locates the Identification
 * packet and the Prop/2e packet after it, then measures T_terminate. Up to three numbered subtests
 * are added to the case's result object, and they can only be produced after ExecuteTestcase has
 * stored a helper.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_019 : TCExecutionAbstract
    {
        /// <summary>
        /// Receives the UpdatePayload bytes; they are copied after the leading byte into the list
        /// that is actually sent.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Unconditionally allows validation to run.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            // Start_Service runs whether or not the case is selected, and Stop_Service always runs
            // afterwards.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected case skips the capture, which leaves qIvalidationhelpers empty so
            // validation yields NA.
            if (testCase.TestResultObject.m_IsSelected)
            {             
                payload = ObjComm.objhelper.UpdatePayload(40);
                // The list starts with 40 and then takes all payload bytes; an empty payload sends
                // just {40}.
                List<byte> newList = new(new byte[] { 40 });
                newList.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(6, CoilType.PRIMARY, SectionID.Illegal_Packet, false, true, newList, false, -1, true, 0, false, false, -1, QISpecVersion.FIVE);
                ObjComm.Pol_UserInteractions(TestAction.Adjust_Account, CoilType.PRIMARY);
                ObjComm.Pol_UserInteractions();
                // The texts from AddStatusMsgs describe whether Prop/2e has arrived during this
                // wait.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Exactly one helper is stored per run, and validation only looks at the first
                // one.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.T_OPER_ILL, CoilType.PRIMARY));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retValue;
        }

        public override bool ValidateTest()
        {
            bool retValue = false;

            // Without a stored helper there is nothing to check, so the case is marked NA with a
            // re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the existing result once ValidateSubTest has attached its subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retValue;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            try
            {
                var Test_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prop/2e packet", 1);
                var Test_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                var Test_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);

                var RelatedPackets = new List<QIMsg>();
                // The message types GetListOfQImsgSequencefromList matches against; each returned
                // element is a list of messages.
                var temp = new List<MsgType> { MsgType.Identification, MsgType.Outofrange_voltage, MsgType.ReservedMessage_2e };

                var GetmsgsUptoIdentification = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, temp);
                QIMsg ID_pkt = null;
                if (GetmsgsUptoIdentification.Count > 0)
                {
                    foreach (var qiMS in GetmsgsUptoIdentification)
                    {
                        // Takes the first sequence holding an Identification message. That
                        // message is then the reference for the later checks.
                        ID_pkt = qiMS.Find(x => x.msgType == MsgType.Identification);
                        if (ID_pkt != null)
                        {
                            RelatedPackets.AddRange(qiMS);
                            break;
                        }
                    }


                    // Only a Prop/2e that starts later than the Identification packet counts; Find
                    // returns the first such packet in list order.
                    var Illegal_pkt = RelatedPackets.Find(x => x.msgType == MsgType.ReservedMessage_2e && x.dStartTime > ID_pkt.dStartTime);
                    //Illegal Packet Verification
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Test_1.UpdateTestResult(TestResult.PASS);
                        Test_1.UpdateTestDesc("Tester sent Prop/2e data packet at " + Illegal_pkt.dStartTime.FormatTime(Units.MILLI));
                        qITest.AddTest(Test_1);
                        // Fills Test_2 from the Identification packet, passing 1.
                        ObjComm.objhelper.VerifyIdentificationPacket(Test_2, ID_pkt, 1);
                        qITest.AddTest(Test_2);

                        // T_Terminate Calculator
                        #region Calc.T_terminate

                        AssersionMsg coilvtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVtgUpdatefmFWVal2 && x.dStartTime > Illegal_pkt.dStartTime);
                        // The T_terminate source is chosen in order: first a later firmware
                        // coil-voltage assertion, then a later Reset message; if neither exists,
                        // the subtest fails.
                        if (coilvtg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Test_3, coilvtg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            var tresetpkts = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Reset && x.dStartTime > Illegal_pkt.dStartTime);
                            if (tresetpkts != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Test_3, tresetpkts, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Reached only when nothing marking termination follows the
                                // Prop/2e packet.
                                Test_3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Test_3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        #endregion

                        // Test_3 is added whichever way it was decided.
                        qITest.AddTest(Test_3);
                    }
                    else
                    {
                        // Sequences exist but contain no Prop/2e after the Identification packet,
                        // so only Test_1 is added, marked NA.
                        Test_1.UpdateTestResult(TestResult.NA);
                        Test_1.UpdateTestDesc("Tester unable to send Prop/2e packet, Verify the setup and rerun");
                        qITest.AddTest(Test_1);
                    }


                }
                else
                {
                    // With no matching sequence, termination is checked by
                    // ValidateIllegalPacketsTermination using the Prop/2e message length, and only
                    // Test_1 is reported.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Test_1, qIvalidationhelper, MsgType.ReservedMessage_2e.GetMsgLengthfromEnum());
                    qITest.AddTest(Test_1);
                }
            }
            catch (Exception ex)
            {
                // A thrown exception is written to the debug log only; subtests already on qITest
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return retValue;
        }


        /// <summary>
        /// Builds one status element for ReservedMessage_2e, holding the text for the packet being
        /// seen and for it not yet being seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var SMgs = new List<StatusMessageElement>()
            {
                
                new StatusMessageElement(MsgType.ReservedMessage_2e) {strReceivedExpData = "Tester sent Prop/2e data packet.", strNotreceivedExpData = "Tester yet to send Prop/2e data packet, please adjust the coil!" },              
            };
            return new StatusMessage(SMgs);
        }

    }
}
