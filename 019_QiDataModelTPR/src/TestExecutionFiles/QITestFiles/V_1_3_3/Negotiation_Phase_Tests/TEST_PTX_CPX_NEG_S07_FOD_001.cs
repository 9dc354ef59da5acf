/**************************************************************************************************/
/*! \file       TEST_PTX_CPX_NEG_S07_FOD_001.cs
    \brief      QI 1.3 Negotiation Phase test Module
    \details    This is the module responsible for auto generation of QI 1.3 Negotiation Phase tests
                It also has the validation code for each test in the file        
**************************************************************************************************/
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_FOD_001 : TCExecutionAbstract
    {
        #region Execution
        /// <summary>
        /// Drives one run on the tester. It starts the service for this test id, sets up a CPX test
        /// case in section A5 and prompts the operator to place the POLTX coil and then remove the
        /// CPX one. It waits for the FOD status packets listed by AddStatusMsgs and stores the
        /// captured messages for ValidateTest. The service is stopped whether or not the case is
        /// selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool Result = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            // When the case is not selected, no capture is made and nothing is added to
            // qIvalidationhelpers, so only the start and stop service calls run.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(4, CoilType.CPX, SectionID.A5);
                ObjComm.Pol_UserInteractions(TestAction.Placement, CoilType.POLTX);
                ObjComm.Pol_UserInteractions(TestAction.Removal, CoilType.CPX);
                // The wait is checked against the StatusMessage from AddStatusMsgs, which expects
                // the FOD/rf and FOD/qf packets, and it is bounded by the one-minute delay
                // parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Exactly one helper is added per selected run, and ValidateTest reads only index
                // 0, so the capture order matters only if this runs more than once.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.CPX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return Result;
        }
        #endregion

        #region Validation
        /// <summary>
        /// Turns the stored capture into the test verdict. When no capture exists, it marks the
        /// case INCONCLUSIVE with a setup hint instead of calling ValidateSubTest.
        /// </summary>
        public override bool ValidateTest()
        {
            bool Result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                Result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back into UpdateTestResult once
                // ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return Result;
        }


        /// <summary>
        /// Builds up to two sub-results on qITest. First it finds the Calibration_Phase entry that
        /// GetExpectedQIphase returns for arguments 0 and 2, and then the IloadGrant phase before
        /// it. Inside that phase it picks the first FOD_Status packet whose FOD_data decodes to 0
        /// (qf) and the first that decodes to 1 (rf). The "sequence" sub-test passes only when qf
        /// starts after rf.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Result = false;
            try
            {                   
                QITestResult qITestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Second Control error packet", 1);
                QITestResult FODResplacement = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Sequence of packet", 2);
                QIPhaseControl control_error_2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, 0 , 2);
                // Without this phase, only the first sub-test is added, with NoResult. The
                // sequence sub-test is never reported.
                if (control_error_2 != null)
                {
                    qITestResult.UpdateTestResult(TestResult.Yes);
                    qITest.AddTest(qITestResult);

                    // The phase found here is searched backwards from the control error phase's
                    // index, and it is the only place where FOD packets are looked for.
                    QIPhaseControl negotiation = ((ObjComm.objhelper).GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.IloadGrant, control_error_2.index));
                    if (negotiation != null)
                    {
                        List<QIMsg> qFODPhktList = ((ObjComm.objhelper).GetListOfSimilarPacketsinPhase(negotiation.qIMsgs, MsgType.FOD_Status));
                        QIMsg FODrfpkt = null ;
                        QIMsg FODqfpkt = null;
                        foreach (QIMsg qfodpkt in qFODPhktList)
                        {
                            QIMsgElement qipType = ((ObjComm.objhelper).GetQIdecodedElement(qfodpkt.iMsgElements, MsgDecodedEnum.FOD_data));
                            // A decoded value of exactly 0 marks the qf packet. Only this packet's
                            // index and timing are mapped onto the sequence sub-result.
                            if (qipType.DecodedVal == 0.00)
                            {
                                FODqfpkt = qfodpkt;
                                FODResplacement.UpdateTestDesc("Inserted FOD/qf data packet is " + qipType.ParamValue.ToString()+ " observed at " +StaticHelpers.FormatTime(FODqfpkt.dStartTime, Units.MilliSecond) , -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(FODResplacement, qfodpkt.GlobalPktIndex, qfodpkt.dStartTime, qfodpkt.dStopTime);
                                break;
                            }                          
                        }
                        foreach (QIMsg qfodpkt in qFODPhktList)
                        {
                            QIMsgElement qipType = ((ObjComm.objhelper).GetQIdecodedElement(qfodpkt.iMsgElements, MsgDecodedEnum.FOD_data));
                            // This is a separate pass over the same list, so rf is found even when
                            // it comes before qf in the list order.
                            if (qipType.DecodedVal == 1.00)
                            {
                                FODrfpkt = qfodpkt;
                                FODResplacement.UpdateTestDesc("Inserted FOD/rf data packet is " + qipType.ParamValue.ToString() + " observed at " + StaticHelpers.FormatTime(FODrfpkt.dStartTime, Units.MilliSecond), -1);
                                break;
                            }                            
                        }
                        

                        if (FODqfpkt != null)
                        {
                            if  (FODrfpkt != null)
                            {
                                // The comparison uses start times only. For example, qf starting
                                // at 0.12 and rf at 0.08 gives Yes because qf is later. Equal
                                // start times fall into the INCONCLUSIVE branch.
                                if (FODqfpkt.dStartTime > FODrfpkt.dStartTime)
                                {
                                    FODResplacement.UpdateTestResult(TestResult.Yes);
                                    FODResplacement.UpdateTestDesc("FOD_rf packet is swapped with FOD_qf", -1);
                                }
                                else
                                {   
                                    FODResplacement.UpdateTestDesc("FOD_rf packet is not swapped with FOD_qf, Verify the setup and rerun", -1);
                                    FODResplacement.UpdateTestResult(TestResult.INCONCLUSIVE);
                                }
                            }
                            else
                            {
                                FODResplacement.UpdateTestDesc("Tester unable to send FOD/rf packet ,Verify the setup and rerun", -1);
                                FODResplacement.UpdateTestResult(TestResult.INCONCLUSIVE);
                            }
                        }
                        else
                        {
                            FODResplacement.UpdateTestDesc("Tester unable to send FOD/qf packet ,Verify the setup and rerun", -1);
                            FODResplacement.UpdateTestResult(TestResult.INCONCLUSIVE);
                        }
                        // The sequence sub-result is added in every case where the IloadGrant
                        // phase was found, including the INCONCLUSIVE branches above.
                        qITest.AddTest(FODResplacement);
                    }
                    else
                    {
                        qITestResult.UpdateTestDesc("BSUT could not enter into negotiation Phase,Verify the setup and rerun", -1);
                        qITestResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITest.AddTest(qITestResult);
                    }
                }
                else
                {
                    qITestResult.UpdateTestDesc("Tester unable to send two Control error packets,Verify the setup and rerun", -1);
                    qITestResult.UpdateTestResult(TestResult.NoResult);
                    qITest.AddTest(qITestResult);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged and not rethrown. Any sub-results already added to
                // qITest stay, and the method returns its current Result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return Result;
        }
        #endregion

        #region StatusMessage
        /// <summary>
        /// Defines what waitforvalidMsgs waits for. These are two FOD_Status elements decoded with
        /// FOD_data_V_1_3. Element 1 is described as the rf packet and element 2 as the qf packet,
        /// and each text is shown to the operator depending on whether that packet has arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement SecondcontrolError = new StatusMessageElement(MsgType.FOD_Status, false, 1,MsgDecodedEnum.FOD_data_V_1_3);
            SecondcontrolError.strReceivedExpData  = "Tester sent FOD/rf data packet.";
            SecondcontrolError.strNotreceivedExpData = "Tester yet to send FOD/rf data packet, please adjust the coil!";
            statusMessageElements.Add(SecondcontrolError);

            StatusMessageElement FOD_AFTERControl_error = new StatusMessageElement(MsgType.FOD_Status, false, 2, MsgDecodedEnum.FOD_data_V_1_3);
            FOD_AFTERControl_error.strReceivedExpData = "Tester sent FOD/qf data packet.";
            FOD_AFTERControl_error.strNotreceivedExpData = "Tester yet to send FOD/qf data packet, please adjust the coil!";
            statusMessageElements.Add(FOD_AFTERControl_error);
            // The count passed here matches the two elements in the list.
            return new StatusMessage(statusMessageElements, 2);
        }
        #endregion

        #region PreExec_PostExec
        /// <summary>
        /// Pre Execution Check
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Pre Validation Check
        /// </summary>
        public override bool PreValidationCheck()
        {
            // Returns false without running any check.
            return false;
        }
        #endregion
    }
}
