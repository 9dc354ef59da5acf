/*
 * Runs and scores one illegal-packet configuration test on a base station under test with a type 1
 * coil. ExecuteTestcase starts the service, sends the case selector decoded from PPGC, runs the
 * start and stop prompts, waits for the FOD status packet listed by AddStatusMsgs, and stores the
 * captured messages in qIvalidationhelpers. ValidateTest must run after that. It reads only the
 * first stored helper and passes it to ValidateSubTest. ValidateSubTest checks the FOD packet in
 * the initialization phase and then measures how long the station took to terminate after that
 * packet.
 */
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_015 : TCExecutionAbstract
    {
        /// <summary>
        /// The returned flag stays false. The outcome reaches ValidateTest through the helper added
        /// to qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            // Start_Service and Stop_Service bracket the run with the same test id. Stop_Service
            // runs even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // An unselected case adds no helper, so ValidateTest will take its INCONCLUSIVE
            // branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> list = new List<byte>();
                // The decoded byte list replaces the empty list and becomes the last argument of
                // StartTestCase_V_1_3.
                list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PPGC, -1);

                ObjComm.StartTestCase_V_1_3((int)TestObjId.Bsut, CoilType.Coil_type1, SectionID.Section2_3_2_3A, false, true, list);

                // Both prompts finish before waitforvalidMsgs is called, so the message check
                // happens only after the stop step.
                ObjComm.Pol_UserInteractions(TestAction.Test_Start, CoilType.Coil_type1, true, true);

                ObjComm.Pol_UserInteractions(TestAction.Test_Stop, CoilType.Coil_type1, true, true);
                // Waits using the one-entry watch list from AddStatusMsgs and the one-minute
                // timing parameter. Getupdatedmsgs then supplies the messages that the new helper
                // wraps.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Tagged as the Actual subtest on coil type 1. ValidateTest reads only index 0 of
                // this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Actual, CoilType.Coil_type1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return bRetVal;
        }
        public override bool ValidateTest()
        {
            bool bRetVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its child results directly to the case's TestResultObject.
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Passes the result left on TestResultObject, after the child results were added,
                // back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase added no helper, for example when the case was not
                // selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", Units.None);
            }
            return bRetVal;
        }
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;

            try
            {
                // qITestrdq holds the packet check and qITestct holds the termination timing.
                // qITestct is added only when the packet is found.
                QiDataResultsModel.QITestResult qITestrdq = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD packet", 1);
                QiDataResultsModel.QITestResult qITestct = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                double dTterminate = 0;
                // Current Phase
                QIPhaseControl qIPhaseIntilization = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.INITIALIZATION);
                // If the initialization phase is missing, the whole check goes to the else branch
                // further down.
                if (qIPhaseIntilization != null)
                {
                    // Takes the FOD status packet from that phase. Its index and its start and
                    // stop times anchor both child results.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseIntilization, MsgType.FOD_Status);

                    if (Illegal_pkt != null)
                    {                        
                        // The SupportData element is looked up among the packet's decoded elements
                        // and may be null.
                        QIMsgElement qes = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.SupportData);
                        
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestrdq, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Passes only when SupportData is 57, which prints as 0x39 in the hex
                        // text. Any other value, or a missing element, gives INCONCLUSIVE rather
                        // than a failure.
                        if (qes != null && qes.ParamValue == 57)
                        {                        
                            qITestrdq.UpdateTestResult(TestResult.VALIDATED);
                            qITestrdq.UpdateTestDesc("Tester sent FOD data packet with support data as 0x"+qes.ParamValue.ToString("X"), Units.None);
                            qITest.AddTest(qITestrdq, true);
                        }
                        else
                        {
                            qITestrdq.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITestrdq.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + qes?.ParamValue.ToString("X") + ", expecetd is 0x39", Units.None);
                            qITest.AddTest(qITestrdq, true);
                        }
                       

                        // List.Find returns the first firmware assertion in list order whose start
                        // is later than the packet start. That assertion, the packet and the
                        // measurement object feed the timing call.
                        AssersionMsg FWAssert = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FWAssertMsg && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FWAssert != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestct, FWAssert, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            //no fw assert detection, check for 32MSG

                            var QIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Type_000_32MSG && x.dStartTime > Illegal_pkt.dStartTime);

                            // Fallback when no assertion follows: the first Type_000_32MSG in
                            // qIMsgs that starts after the packet is timed with GetT_terminate.
                            if(QIMsg!= null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestct, QIMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither marker appears after the packet, so the timing result is
                                // NotValidated.
                                qITestct.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", Units.None);
                                qITestct.UpdateTestResult(TestResult.NotValidated);
                            }
                        }
                        // The timing result is added after the packet result, whichever of the
                        // three timing branches ran.
                        qITest.AddTest(qITestct, true);
                    }
                    else
                    {
                        // The phase exists but holds no FOD status packet. Only the packet result
                        // is added, and no timing is attempted.
                        qITestrdq.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITestrdq.UpdateTestDesc("Tester failed to send FOD packet,Verify the setup and rerun", Units.None);
                        qITest.AddTest(qITestrdq, true);
                    }
                }
                else
                {
                    // With no initialization phase, ValidateIllegalPacketsTermination_ID receives
                    // the helper and the expected FOD status message length. Only qITestrdq is
                    // added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITestrdq, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.FOD_Status));
                    qITest.AddTest(qITestrdq, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and not rethrown. Child results added
                // before the throw stay on qITest, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return bRetVal;
        }

        /// <summary>
        /// Builds the single watch entry that waitforvalidMsgs uses for FOD status, with one text
        /// for when the packet is seen and one for while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgsList = new List<StatusMessageElement>();
            StatusMessageElement Smseinit = new StatusMessageElement(MsgType.FOD_Status, false, 1, MsgDecodedEnum.NONE);
            Smseinit.strReceivedExpData = "Tester sent FOD status data packet.";
            Smseinit.strNotreceivedExpData = "Tester yet to send FOD status data packet, please adjust the coil!";            
            statusMsgsList.Add(Smseinit);            
            return new StatusMessage(statusMsgsList, 1);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
    }
}
