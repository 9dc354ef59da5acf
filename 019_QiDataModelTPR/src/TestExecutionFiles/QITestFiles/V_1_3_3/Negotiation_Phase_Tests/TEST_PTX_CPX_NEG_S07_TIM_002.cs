/*
 * Runs and checks a negotiation timing test. The tester sends a configuration packet, and the BSUT
 * must detach within t_Negotiate plus t_Terminate after acknowledging it. ExecuteTestcase drives
 * the tester and stores the captured message log in a QIvalidationhelper. ValidateTest later
 * passes the first stored helper to ValidateSubTest, which adds up to three numbered sub-results
 * to the test's result object. The timing sub-result measures from the end of the acknowledgement
 * to the start of the detach packet and is recorded in milliseconds. ExecuteTestcase must run
 * before ValidateTest, because validation only sees what was added to qIvalidationhelpers.
 */
using System;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_TIM_002 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool status = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected case still opens and closes a service session but captures nothing.
            ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, 223);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                //Command to start the test case

                ObjComm.StartTestCase_V_1_3(
                    (int)QITestcases_V_1_3_3.TPTX_CPX_NEG_S07_TIM_002, CoilType.GOLD_RECTANGULAR,
                        SectionID.WPT_1_3_3_Base_Negotiation);
                ObjComm.Pol_UserInteractions(TestAction.ONLY_START_TEST, CoilType.GOLD_CIRCLE);
                ObjComm.Pol_UserInteractions(TestAction.ONLY_WAIT_TO_DETECT, CoilType.GOLD_RECTANGULAR);
                // Waits for the status packets built by AddStatusMsgs. Whatever was captured is
                // then taken as is, so a partial capture still reaches validation.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Validation reads only this helper; if nothing was added, ValidateTest reports
                // NotTested.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.GOLD_RECTANGULAR));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            // The returned flag stays false; the outcome is carried by the test result object
            // filled in during validation.
            return status;
        }

        public override bool ValidateTest()
        {
            bool isValidated = false;

            if (this.qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked. ValidateSubTest adds its sub-results to
                // TestResultObject, and the TestResult accumulated there is then passed back
                // through UpdateTestResult.
                isValidated = ValidateSubTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return isValidated;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool subTestValidated = false;

            try
            {
                // Each sub-result is added to qITest only when its step is reached, so an early
                // failure leaves the later ones out of the report.
                QITestResult qITestResult1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Identification Phase", 1);
                QITestResult qITestResult2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 2);
                QITestResult qITestResult3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Timings", 3);

                double Ts_flt = 0;
                //Verify expected phase is available
                QIPhaseControl expectedNegoQIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_TPT_NEG_PHASE_QUAL_INIT_NO, 0, 3);
                if (expectedNegoQIphase != null)
                {
                    qITestResult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestResult1, true);

                    
                    // The configuration packet is taken from the init phase found above. If it is
                    // missing, the result is NotTested rather than FAIL, since the stimulus never
                    // went out.
                    QIMsg qImsgIniPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedNegoQIphase, MsgType.Configuration, 1);

                    if (qImsgIniPkt != null)
                    {
                        QIMsg qimsg = ObjComm.objhelper.GetQImessageResponse(expectedNegoQIphase.qIMsgs, qImsgIniPkt,MsgDecodedEnum.WPID_HI_VALUE);
                        // Only an ACK counts as accepting the configuration; any other response
                        // category, or no response at all, falls to the NotTested branch.
                        if (qimsg != null && qimsg.msgCategory == MsgCategory.ACK)
                        {
                            qITestResult2.UpdateTestResult(TestResult.PASS);
                            qITestResult2.UpdateTestDesc("Response received for CFG packet is " + qimsg.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, qimsg.GlobalPktIndex, qimsg.dStartTime, qimsg.dStopTime);
                            qITest.AddTest(qITestResult2, true);
                            // The detach phase is looked up relative to the index of the init
                            // phase found above.
                            QIPhaseControl qIPhaseControl2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_TPT_DETACH_PHASE_DETACH,expectedNegoQIphase.index);//Identification phase Detach
                            if (qIPhaseControl2 != null)
                            {
                                QIMsg qimsg1 = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl2, MsgType.MSG_DET, 1);
                                // Example: the ACK stops at 4.200 s and the detach packet starts
                                // at 4.310 s, giving 0.110 s; this passes if it does not exceed
                                // t_Negotiate plus t_Terminate, and is stored below as 110 ms. If
                                // the phase holds no detach packet, qimsg1 is null, this line
                                // throws, and the catch only logs it, so no timing sub-result is
                                // added.
                                Ts_flt = qimsg1.dStartTime - qimsg.dStopTime;//T_total = Id:Detach-CFP response till Id:Detach (Ti 2-3)
                                //Ts_flt max = 	T_NEGOTIATE	+ T_TERMINATE
                                if (Ts_flt > ObjComm.QITimingParameters.t_Negotiate + ObjComm.QITimingParameters.t_Terminate)
                                    qITestResult3.UpdateTestResult(TestResult.FAIL);
                                else
                                    qITestResult3.UpdateTestResult(TestResult.PASS);
                                qITestResult3.UpdateTestDesc("Measured T_total is " + Ts_flt.FormatTime());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, qimsg.GlobalPktIndex, qimsg1.dStartTime, qimsg.dStopTime);
                                // Stores the interval times 1000, labelled with the detach
                                // packet's start time as text.
                                this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.QIBaseParameters_CALTSNUM, qimsg1?.dStartTime.ToString(), Ts_flt * 1000));//Ts in ms
                                qITest.AddTest(qITestResult3, true);
                            }
                            else
                            {
                                // A missing detach phase counts as FAIL, because the BSUT did not
                                // end the exchange.
                                qITestResult3.UpdateTestDesc("BSUT failed to Detach,Verify the setup and re run");
                                qITestResult3.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITestResult3, true);
                            }
                        }
                        else
                        {
                            qITestResult2.UpdateTestDesc("No Response detected for Configuration packet,Verify the setup and re run");
                            qITestResult2.UpdateTestResult(TestResult.NotTested);
                            qITest.AddTest(qITestResult2, true);
                        }
                    }
                    else
                    {
                        qITestResult2.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and re run");
                        qITestResult2.UpdateTestResult(TestResult.NotTested);
                        qITest.AddTest(qITestResult2, true);
                    }

                }
                else
                {
                    // When the init phase itself is missing, the message goes on sub-result 2, and
                    // sub-result 1 is never added.
                    qITestResult2.UpdateTestDesc("Tester unable to send configuration packet and No BSUT's response is observed ,Verify the setup and re run");
                    qITestResult2.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(qITestResult2, true);
                }
            }

            catch (Exception e)
            {
                // Any exception is only logged; sub-results added before the throw stay on qITest,
                // and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TC, testCase.TestId + " --> ValidateTest()" + e);
            }

            return subTestValidated;

        }

        //User Defined definitions
        public StatusMessage AddStatusMsgs()
        {
            // Two expected packets, identification first and configuration second, each paired
            // with the prompt shown when it is seen or still missing.
            System.Collections.Generic.List<StatusMessageElement> list = new System.Collections.Generic.List<StatusMessageElement>();

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Extended_Identification, false, 1, MsgDecodedEnum.WPID_HI_VALUE);
            statusMessageElement1.strReceivedExpData = "Tester sent identification data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send identification data packet, please adjust the coil!";
            list.Add(statusMessageElement1);

            StatusMessageElement statusMessageElement2 = new StatusMessageElement(MsgType.Configuration, false, 2, MsgDecodedEnum.WPID_HI_VALUE);
            statusMessageElement2.strReceivedExpData = "Tester sent configuration data packet.";
            statusMessageElement2.strNotreceivedExpData = "Tester yet to send configuration data packet, please adjust the coil!";
            list.Add(statusMessageElement2);

            // The 2 passed here matches the two elements added to the list.
            return new StatusMessage(list, 2);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
