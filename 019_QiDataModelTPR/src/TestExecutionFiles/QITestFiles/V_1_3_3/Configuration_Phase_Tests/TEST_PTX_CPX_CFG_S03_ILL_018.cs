/*
 * Runs and checks one illegal-packet case on the primary coil. ExecuteTestcase starts the service,
 * sends a byte list made of 39 followed by the bytes from UpdatePayload, waits on waitforvalidMsgs
 * for the ADT/2o packet, and stores the captured messages as one QIvalidationhelper. ValidateTest
 * passes that helper to ValidateSubTest. ValidateSubTest finds the Identification packet, then the
 * ADT/2o packet after it, and measures T_terminate from whatever follows. Results are added as up
 * to three numbered subtests on the case's result object. ExecuteTestcase has to run first,
 * because validation reads only the helpers it stored.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_018 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the bytes returned by UpdatePayload; AddRange copies them into a new list after
        /// the leading byte, so this list itself is never sent.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Always lets validation go ahead; nothing is checked beforehand.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            // The service is started before the selection check and stopped at the end regardless,
            // so an unselected case still starts and stops it but captures nothing.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // Only a selected case drives the tester; otherwise no helper is added and
            // ValidateTest reports NA.
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload(39);
                // The sent list is the byte 39 followed by every payload byte, e.g. payload {a, b}
                // gives {39, a, b}.
                List<byte> newList = new(new byte[] { 39 });
                newList.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(6, CoilType.PRIMARY, SectionID.Illegal_Packet, false, true, newList, false, -1, true, 0, false, false, -1, QISpecVersion.FIVE);
                ObjComm.Pol_UserInteractions(TestAction.Adjust_Account, CoilType.PRIMARY);
                ObjComm.Pol_UserInteractions();
                // AddStatusMsgs supplies the received and not-received texts for ADT/2o used
                // during this wait.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The snapshot from Getupdatedmsgs becomes the single helper that ValidateTest
                // reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.T_OPER_ILL, CoilType.PRIMARY));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retValue;
        }

        public override bool ValidateTest()
        {
            bool retValue = false;

            // An empty list means ExecuteTestcase stored nothing, for example because the case was
            // not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result already held on the object after ValidateSubTest has added
                // its subtests to it.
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
                var Test_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify ADT/2o packet", 1);
                var Test_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                var Test_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);

                var RelatedPackets = new List<QIMsg>();
                // This pattern is passed to GetListOfQImsgSequencefromList, and each item returned
                // is itself a list of messages.
                var temp = new List<MsgType> { MsgType.Identification, MsgType.Outofrange_voltage, MsgType.Auxiliary_Data_Transport_2_Odd };

                var GetmsgsUptoIdentification = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, temp);
                QIMsg ID_pkt = null;
                if (GetmsgsUptoIdentification.Count > 0)
                {
                    foreach (var qiMS in GetmsgsUptoIdentification)
                    {
                        // ID_pkt ends up as the Identification message of the first sequence
                        // that contains one. If no sequence has one, it stays null.
                        ID_pkt = qiMS.Find(x => x.msgType == MsgType.Identification);
                        if (ID_pkt != null)
                        {
                            RelatedPackets.AddRange(qiMS);
                            break;
                        }
                    }


                    // The packet has to start strictly after the Identification packet, so an
                    // earlier ADT/2o in the same sequence is ignored; Find takes the first match
                    // in list order.
                    var Illegal_pkt = RelatedPackets.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_2_Odd && x.dStartTime > ID_pkt.dStartTime);
                    //Illegal Packet Verification
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Test_1.UpdateTestResult(TestResult.PASS);
                        Test_1.UpdateTestDesc("Tester sent ADT/2o data packet at " + Illegal_pkt.dStartTime.FormatTime(Units.MILLI));
                        qITest.AddTest(Test_1);
                        // Test_2 is filled from the Identification packet, with 1 passed as the
                        // last argument.
                        ObjComm.objhelper.VerifyIdentificationPacket(Test_2, ID_pkt, 1);
                        qITest.AddTest(Test_2);

                        // T_Terminate Calculator
                        #region Calc.T_terminate

                        AssersionMsg coilvtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVtgUpdatefmFWVal2 && x.dStartTime > Illegal_pkt.dStartTime);
                        // T_terminate prefers a firmware coil-voltage assertion that starts after
                        // the illegal packet. A Reset message after it is used only when no such
                        // assertion exists.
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
                                // No assertion and no Reset followed the packet, so the
                                // measurement is recorded as a FAIL with the fixed text.
                                Test_3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Test_3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        #endregion

                        // Test_3 is added on every path of the measurement, including the failure
                        // path.
                        qITest.AddTest(Test_3);


                    }                   
                    else
                    {
                        // Sequences were found but none held an ADT/2o after the Identification
                        // packet; only Test_1 is reported, as NA.
                        Test_1.UpdateTestResult(TestResult.NA);
                        Test_1.UpdateTestDesc("Tester unable to send ADT/2o packet, Verify the setup and rerun");
                        qITest.AddTest(Test_1);
                    }


                }
                else
                {
                    // When no sequence matches at all, ValidateIllegalPacketsTermination judges
                    // the termination using the ADT/2o message length, and only Test_1 is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Test_1, qIvalidationhelper, MsgType.Auxiliary_Data_Transport_2_Odd.GetMsgLengthfromEnum());
                    qITest.AddTest(Test_1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so subtests added before the failure
                // stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + "   --> ValidateTest()" + ex.ToString());
            }
            return retValue;
        }


        /// <summary>
        /// Builds a single-element status list, so only ADT/2o is tracked while waiting.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var SMgs = new List<StatusMessageElement>()
            {
                
                new StatusMessageElement(MsgType.Auxiliary_Data_Transport_2_Odd) {strReceivedExpData = "Tester sent ADT/2o data packet.", strNotreceivedExpData = "Tester yet to send ADT/2o data packet, please adjust the coil!" },              
            };
            return new StatusMessage(SMgs);
        }

    }
}
