/*
 * Runs an illegal-configuration check. A byte list decoded from the IllegalCFGPacketTermination
 * option goes to StartTestCase_V_1_3 with the Aui coil, the coil is put on and removed, and the
 * captured messages are stored in a validation helper. ValidateSubTest looks in the negotiation
 * phase for a Control Error packet sent by the tester. When it finds one, it measures T_terminate
 * after that packet from the first later coil-voltage assertion, otherwise from the first later
 * Power_Txm_Sync message, and otherwise fails the measurement. When the negotiation phase is
 * absent, ValidateIllegalPacketsTermination_ID sets the result instead.
 */
using AppFrameWork;
using QiDataModelTPR;

using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
     internal class TEST_PTX_CPX_CFG_S02_ILL_001 : TCExecutionAbstract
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
                // The decoded bytes become the last argument to StartTestCase_V_1_3; the empty
                // list created above is replaced by this call's return value.
                Result = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.IllegalCFGPacketTermination_Enum);
                //Call Start_testcase and wait for the validation messages
                ObjComm.StartTestCase_V_1_3((int)V1_3.TestCaseNo_Enum.PTX_CPX_CFG_S02_ILL_001, CoilType.Aui, SectionID.FULL_POWER, false, true, Result);
                //Pol_UserInteractions (QiControllerTPR QIController)
                //( test action type is Put/Remove(null), the CoilType(null), isvalidationrequired (true), istimingmesrementneeded(true)
                ObjComm.Pol_UserInteractions(TestAction.put, CoilType.Aui, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.remove, CoilType.Aui, true, true, false);
                // Waits until the condition from AddStatusMsgs is met or the one-minute delay
                // parameter runs out.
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
                // The sub-results that ValidateSubTest adds to the case's result object decide the
                // outcome shown for the case.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No captured helper means the put and remove sequence did not run, so the case is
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
                QITestResult QI_TT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control error packet", 1);
                // The second sub-result, numbered 2, holds the T_terminate measurement and is
                // added only when the Control Error packet is found.
                QITestResult QI_TT_Measure = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);

                double time_ = 0;
                //check in configregisters for IllegalCFG
                QIPhaseControl qIconfiguration = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.NUL);
                if (qIconfiguration != null)
                {
                    // Looks for a Control Error packet with 0 as the last argument; null marks
                    // QI_TT NOT_EXECUTED rather than FAIL, because the tester's own packet is
                    // missing.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIconfiguration, MsgType.Control_Error, 0);     //GetExpectedPacketfromPhase
                    if (Illegal_pkt != null)
                    {
                        QI_TT.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QI_TT, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The packet check is added as PASS before the timing step, so it is
                        // reported whatever the measurement gives.
                        qITest.AddTest(QI_TT, true);
                        //Marking the time of Illegal packet and find the time PowerExchange relays start
                        AssersionMsg FWasserMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.coilTVMeasurement1 && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FWasserMsg != null)
                        {
                            // The coil-voltage record takes priority; GetT_terminatefromCoilVtg
                            // fills QI_TT_Measure and the case's measurement list from it and the
                            // packet.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(QI_TT_Measure,FWasserMsg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only when no coil-voltage record follows the packet: the first
                            // Power_Txm_Sync message after it becomes the reference for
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
                                // Reached only when neither a coil-voltage record nor a
                                // Power_Txm_Sync message follows the packet.
                                QI_TT_Measure.UpdateTestResult(TestResult.FAIL);

                            }

                        }
                        // QI_TT_Measure is added for every one of the three measurement outcomes.
                        qITest.AddTest(QI_TT_Measure, true);
                    }
                    else
                    {
                        QI_TT.UpdateTestResult(TestResult.NOT_EXECUTED);
                        QI_TT.UpdateTestDesc("Tester unable to send CE packet ,Verify the setup and rerun", -1);
                        qITest.AddTest(QI_TT, true);
                    }
                }
                else
                {
                    //While PowerTx Controller failed to enter CFG phase
                    //RECheck the message sent for timing and result, ask for the CFG packet
                    //IF NOT MSG not recieved, failed the test
                     ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(QI_TT, qIvalidationhelper, MsgType.Control_Error.GetMsgLengthfromEnum());
                     qITest.AddTest(QI_TT, true);
                
                }
            }
            catch (Exception e)
            {
                // An exception is only logged; sub-results already added to qITest stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + e);
            }
            return retVal;
        }
        
        /// <summary>
        /// The status element waits for MsgType.Configuration although its text speaks of a control error
        /// packet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement sme = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.MsgTypeDecode);
            sme.strReceivedExpData = "Tester sent Control Error packet.";
            sme.strNotreceivedExpData = "Tester yet to send Control Error packet, please adjust the coil!";
            statusMsgElements.Add(sme);
            StatusMessage statusMessage = new StatusMessage(statusMsgElements, 1);
            return statusMessage;
        }
    }
}
