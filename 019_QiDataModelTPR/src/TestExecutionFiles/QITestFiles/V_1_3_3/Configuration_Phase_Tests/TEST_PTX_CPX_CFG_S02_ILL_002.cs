/*
 * Runs an illegal signal-strength check. The SignalStrIllegal option is decoded to bytes and sent
 * with the test-case start, the Aui coil is put on and removed, and the run waits for a Signal
 * Strength packet before the capture is stored. ValidateSubTest finds the power phase and takes
 * the SSP packet from it. It compares the packet's decoded signal strength with 226 and then
 * measures T_terminate after the packet: a coil-voltage record first, a Power_Txm_Sync message
 * next, and FAIL when neither follows. If the power phase is absent,
 * ValidateIllegalPacketsTermination_ID sets the first sub-result.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
 

    
    internal class TEST_PTX_CPX_CFG_S02_ILL_002 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            bool retVal = true;
            return retVal;
        }
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                //_________________Required Pre-Validations are done__________
                List<Byte> Result = new List<byte>();
                // These bytes are the last argument of the StartTestCase_V_1_3 call below, and
                // they replace the empty list created just above.
                Result = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SignalStrIllegal);
                //Call Start_testcase and wait for the validation messages
                ObjComm.StartTestCase_V_1_3((int)V1_3.TestCaseNo_Enum.PTX_CPX_CFG_S02_ILL_001, CoilType.Aui, SectionID.FULL_POWER, false, true, Result);
                //Pol_UserInteractions (QiControllerTPR QIController)
                //( test action type is Put/Remove(null), the CoilType(null), isvalidationrequired (true), istimingmesrementneeded(true)
                ObjComm.Pol_UserInteractions(TestAction.put, CoilType.Aui, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.remove, CoilType.Aui, true, true, false);
                // The wait condition from AddStatusMsgs expects an SSP packet, not a Configuration
                // packet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only this first helper is read by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.APP, CoilType.Aui));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its sub-results to the case's result object, and those
                // sub-results decide the outcome shown for the case.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No helper means the case was not selected or not captured, so it is reported as
                // NOT_EXECUTED.
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal; ;
        }
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult qISubResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Illegal Signal strength packet", 1);
                // Unlike qISubResult1, this result is built without the numeric argument, and it
                // is added only when the SSP packet is found.
                QITestResult QI_TT_Measure = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                double time_ = 0;
                // Looks up the power phase with the arguments 0 and 3; null sends control to the
                // fallback at the end of the method.
                QIPhaseControl qIconfiguration = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.power, 0, 3, MsgType.NUL);     //GetExpectedQIphase);
                if (qIconfiguration != null)
                {
                    // Takes the SSP packet from the phase with 2 as the last argument; null marks
                    // qISubResult1 NOT_EXECUTED and skips the timing step.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIconfiguration, MsgType.SSP, 2);     //GetExpectedPacketfromPhase
                    if (Illegal_pkt != null)
                    {
                        // Pulls the SignalStrength element from the packet's decoded elements; if
                        // it were null, reading DecodedVal would throw, and the catch below would
                        // only log the error.
                        QIMsgElement ss_IdenMsg = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.SignalStrength);
                        // The index and timing are mapped before the comparison, so both outcomes
                        // carry them.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qISubResult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Any decoded value other than 226 gives NOT_EXECUTED rather than FAIL,
                        // and the description then adds the expected 0xE2.
                        if (ss_IdenMsg.DecodedVal == 226)     //0x'E2'
                        {
                            qISubResult1.UpdateTestResult(TestResult.PASS);
                            qISubResult1.UpdateTestDesc("Tester sent Signal Strength data packet is 0x" + ss_IdenMsg.ParamValue.ToString("X"), -1);
                            qITest.AddTest(qISubResult1, true);
                        }
                        else
                        {
                            qISubResult1.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qISubResult1.UpdateTestDesc("Tester sent Signal Strength data packet is 0x" + ss_IdenMsg.ParamValue.ToString("X") + ", expected is 0xE2", -1);
                            qITest.AddTest(qISubResult1, true);
                        }
                        // Only assertion messages that start strictly after the SSP packet count,
                        // and Find returns the first such match in list order.
                        AssersionMsg FWasserMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.coilTVMeasurement1 && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FWasserMsg != null)
                        {
                            // The coil-voltage record takes priority; GetT_terminatefromCoilVtg
                            // fills QI_TT_Measure and the case's measurement list.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(QI_TT_Measure,FWasserMsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only when no coil-voltage record follows: the first
                            // Power_Txm_Sync message after the SSP packet is the reference for
                            // GetT_terminate.
                            QIMsg QImsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Power_Txm_Sync && x.dStartTime > Illegal_pkt.dStartTime);
                            if (QImsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(QI_TT_Measure,QImsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                //test case failed because exceed 28ms and power exchange is not withdrawn
                                QI_TT_Measure.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                QI_TT_Measure.UpdateTestResult(TestResult.FAIL);

                            }

                        }
                        // The measurement sub-result is added whichever of the three timing paths
                        // was taken.
                        qITest.AddTest(QI_TT_Measure, true);
                    }
                    else
                    {
                        qISubResult1.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qISubResult1.UpdateTestDesc("Tester unable to send SS packet in place of ID packet,Verify the setup and rerun ", -1);
                        qITest.AddTest(qISubResult1, true);
                    }
                }
                else
                {
                    //If Illegal packet is Ignored[CFG phase]
                    //Executed by command -txm CFG_Illegal_CE is set to zero, otherwise HWcontroller can terminate by its own
                     ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qISubResult1, qIvalidationhelper, MsgType.SSP.GetMsgLengthfromEnum());
                     qITest.AddTest(qISubResult1, true);                
                   
                }



            }
            catch (Exception e)
            {
                // Exceptions are only logged; anything already added to qITest remains.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + e);
            }
            return retVal;
        }

        /// <summary>
        /// Builds a single wait element that expects an SSP packet, with the text shown when it
        /// arrives and the prompt shown while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement sme = new StatusMessageElement(MsgType.SSP, false, 1, MsgDecodedEnum.MsgTypeDecode);
            sme.strReceivedExpData = "Tester sent Signal strength data packet.";
            sme.strNotreceivedExpData = "Tester yet to send Signal strength data packet, please adjust the coil!";
            statusMsgElements.Add(sme);
            StatusMessage statusMessage = new StatusMessage(statusMsgElements, 1);
            return statusMessage;
        }
    }
}
