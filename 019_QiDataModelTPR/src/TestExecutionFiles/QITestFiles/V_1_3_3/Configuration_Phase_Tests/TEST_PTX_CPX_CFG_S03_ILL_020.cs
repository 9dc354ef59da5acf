/*
 * Performs one illegal-packet check on the primary coil with ReservedMessage_2o, reported as
 * Prop/2o. ExecuteTestcase starts the service, sends 41 followed by the UpdatePayload bytes, waits
 * for the packet, and saves the captured messages as a QIvalidationhelper. ValidateTest then runs
 * ValidateSubTest on the first saved helper. ValidateSubTest anchors on the Identification packet,
 * requires a Prop/2o after it, and times the termination that follows. The outcomes are up to
 * three numbered subtests on the case's result object, and validation depends on ExecuteTestcase
 * having run and stored a helper first.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_020 : TCExecutionAbstract
    {
        /// <summary>
        /// Stores the UpdatePayload result; the bytes are copied behind the leading byte rather
        /// than sent from this list.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Returns true, so validation is never blocked here.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            // Starting happens before the selection check and stopping after it, so both run even
            // when nothing is captured.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // Unselected cases skip the tester steps and leave no helper behind, which
            // ValidateTest turns into NA.
            if (testCase.TestResultObject.m_IsSelected)
            {           
                payload = ObjComm.objhelper.UpdatePayload(41);
                // 41 becomes the first byte of the sent list, followed by the payload, e.g.
                // payload {a} gives {41, a}.
                List<byte> newList = new(new byte[] { 41 });
                newList.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(6, CoilType.PRIMARY, SectionID.Illegal_Packet, false, true, newList, false, -1, true, 0, false, false, -1, QISpecVersion.FIVE);
                ObjComm.Pol_UserInteractions(TestAction.Adjust_Account, CoilType.PRIMARY);
                ObjComm.Pol_UserInteractions();
                // The wait uses the Prop/2o received and not-received texts from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Getupdatedmsgs is snapshotted into the only helper this run adds.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.T_OPER_ILL, CoilType.PRIMARY));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retValue;
        }

        public override bool ValidateTest()
        {
            bool retValue = false;

            // Zero helpers means no capture took place, which is reported as NA with a re-run
            // hint.
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the current result after ValidateSubTest has added its subtests.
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
                var Test_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prop/2o packet", 1);
                var Test_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                var Test_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);

                var RelatedPackets = new List<QIMsg>();
                // The type pattern for GetListOfQImsgSequencefromList; each result is a list of
                // messages.
                var temp = new List<MsgType> { MsgType.Identification, MsgType.Outofrange_voltage, MsgType.ReservedMessage_2o };

                var GetmsgsUptoIdentification = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, temp);
                QIMsg ID_pkt = null;
                if (GetmsgsUptoIdentification.Count > 0)
                {
                    foreach (var qiMS in GetmsgsUptoIdentification)
                    {
                        // The first sequence containing Identification supplies both the
                        // reference packet and the related packets.
                        ID_pkt = qiMS.Find(x => x.msgType == MsgType.Identification);
                        if (ID_pkt != null)
                        {
                            RelatedPackets.AddRange(qiMS);
                            break;
                        }
                    }


                    // A Prop/2o counts only if it starts after the Identification packet, and the
                    // earliest such packet in list order is used.
                    var Illegal_pkt = RelatedPackets.Find(x => x.msgType == MsgType.ReservedMessage_2o && x.dStartTime > ID_pkt.dStartTime);
                    //Illegal Packet Verification
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Test_1.UpdateTestResult(TestResult.PASS);
                        Test_1.UpdateTestDesc("Tester sent Prop/2o data packet with at " + Illegal_pkt.dStartTime.FormatTime(Units.MILLI));
                        qITest.AddTest(Test_1);
                        // Test_2 is filled from the Identification packet, with 1 as the last
                        // argument.
                        ObjComm.objhelper.VerifyIdentificationPacket(Test_2, ID_pkt, 1);
                        qITest.AddTest(Test_2);

                        // T_Terminate Calculator
                        #region Calc.T_terminate

                        AssersionMsg coilvtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVtgUpdatefmFWVal2 && x.dStartTime > Illegal_pkt.dStartTime);
                        // T_terminate is taken from a later firmware coil-voltage assertion when
                        // there is one. Otherwise it comes from a later Reset message, and with
                        // neither the subtest fails.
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
                                // Nothing after the Prop/2o marked termination, so Test_3 gets
                                // FAIL with the fixed text.
                                Test_3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Test_3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        #endregion

                        // Added after every branch of the measurement.
                        qITest.AddTest(Test_3);

                    }
                    else
                    {
                        // Sequences were found but none had a Prop/2o after the Identification
                        // packet, so Test_1 alone is added as NA.
                        Test_1.UpdateTestResult(TestResult.NA);
                        Test_1.UpdateTestDesc("Tester unable to send Prop/2o packet, Verify the setup and rerun");
                        qITest.AddTest(Test_1);
                    }

                }
                else
                {
                    // With no matching sequences, ValidateIllegalPacketsTermination decides Test_1
                    // using the Prop/2o message length; no other subtest is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Test_1, qIvalidationhelper, MsgType.ReservedMessage_2o.GetMsgLengthfromEnum());
                    qITest.AddTest(Test_1);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the method still returns, and subtests added earlier are
                // kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return retValue;
        }


        /// <summary>
        /// Only ReservedMessage_2o is listed, so it is the single packet watched during the wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var SMgs = new List<StatusMessageElement>()
            {
                
                new StatusMessageElement(MsgType.ReservedMessage_2o) {strReceivedExpData = "Tester sent Prop/2o data packet.", strNotreceivedExpData = "Tester yet to send Prop/2o data packet, please adjust the coil!" },              
            };
            return new StatusMessage(SMgs);
        }

    }
}
