/*
 * Runs and checks a negotiation timing test. The tester sends a general request (GRQ) in the
 * negotiation phase, and the BSUT must end the exchange within t_Negotiate plus t_Terminate after
 * acknowledging it. ExecuteTestcase starts the tester, prompts the user, waits for the status
 * packets from AddStatusMsgs, and stores the captured log in a QIvalidationhelper. ValidateSubTest
 * finds the negotiation phase, the GRQ and its ACK, then measures to the end of the exchange. It
 * prefers a power-removed assertion as the end point and falls back to the detach packet. Each
 * outcome lands as a numbered sub-result on the test's result object.
 */
using System;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_TIM_003 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool status = false;
            // Starting and stopping the service bracket the whole method, whether or not the case
            // is selected.
            ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, 223);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                //Command to start the test case

                ObjComm.StartTestCase_V_1_3(
                    (int)QITestcases_V_1_3_3.TPTX_CPX_NEG_S07_TIM_003, CoilType.GOLD_RECTANGULAR,
                        SectionID.WPT_1_3_3_Base_Negotiation);
                ObjComm.Pol_UserInteractions(TestAction.ONLY_START_TEST, CoilType.GOLD_CIRCLE);
                ObjComm.Pol_UserInteractions(TestAction.ONLY_WAIT_TO_DETECT, CoilType.GOLD_RECTANGULAR);
                // Waits until the MSG_AYT and GRQ elements from AddStatusMsgs are observed or the
                // wait ends, then takes whatever was captured.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only this first helper is read during validation.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.GOLD_RECTANGULAR));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return status;
        }

        public override bool ValidateTest()
        {
            bool isValidated = false;

            // Without a captured helper, the whole case is NotTested with a rerun hint.
            if (this.qIvalidationhelpers.Count > 0)
            {
                isValidated = ValidateSubTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest accumulated through AddTest.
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
                QITestResult qITestResult1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult qITestResult2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ Packet", 2);
                QITestResult qITestResult3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Timings", 3);
                // t_neg holds the interval to power removal and Ts_flt the fallback interval to
                // the detach packet; only one of them is computed in a run.
                double t_neg = 0, Ts_flt = 0;

                //Verify expected phase is available
                QIPhaseControl expectedNegoQIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_TPT_NEG_PHASE_QUAL_INIT_PING, 0, 0, MsgType.General_Request);
                // Sub-result 1 passes as soon as this phase is found; the remaining checks look
                // only at its messages.
                if (expectedNegoQIphase != null)
                {
                    qITestResult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestResult1, true);
                    
                    // The GRQ is picked from this phase with the XDATA selector and the constant
                    // 0x31. If none is found, the stimulus was not sent, so the result is
                    // NotTested.
                    QIMsg qImsgGRQ = ObjComm.objhelper.GetExpectedQIMessage(expectedNegoQIphase.qIMsgs, MsgType.General_Request, MsgDecodedEnum.XDATA, 0x31);
                    if (qImsgGRQ != null)
                    {

                        QIMsg GRQ_Response = ObjComm.objhelper.GetQImessageResponse(expectedNegoQIphase.qIMsgs, qImsgGRQ,MsgDecodedEnum.WPID_HI_VALUE);
                        // Anything but an ACK, including no response, leaves the timing unmeasured
                        // and sub-result 2 NotTested.
                        if (GRQ_Response != null && GRQ_Response.msgCategory == MsgCategory.ACK)
                        {
                            qITestResult2.UpdateTestResult(TestResult.PASS);
                            qITestResult2.UpdateTestDesc("Response received for GRQ packet is " + GRQ_Response.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, GRQ_Response.GlobalPktIndex, GRQ_Response.dStartTime, GRQ_Response.dStopTime);
                            qITest.AddTest(qITestResult2, true);
                            // Find returns the first power-removed assertion, in list order, whose
                            // start is later than the ACK's start; assertions before the ACK are
                            // ignored.
                            AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_PWR_REMOVED && x.dStartTime > GRQ_Response.dStartTime);
                            if (assersionMsg != null)
                            {
                                // Example: the ACK stops at 1.500 s and power removal starts at
                                // 1.620 s, so t_neg is 0.120 s. It passes if that does not exceed
                                // t_Negotiate plus t_Terminate, and is stored below as 120 ms.
                                t_neg = assersionMsg.dStartTime - GRQ_Response.dStopTime;
                                if (t_neg > ObjComm.QITimingParameters.t_Negotiate + ObjComm.QITimingParameters.t_Terminate)
                                    qITestResult3.UpdateTestResult(TestResult.FAIL);
                                else
                                    qITestResult3.UpdateTestResult(TestResult.PASS);
                                qITestResult3.UpdateTestDesc("Measured T_total is " + t_neg.FormatTime());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, GRQ_Response.GlobalPktIndex, assersionMsg.dStartTime, GRQ_Response.dStopTime);
                                // Stores the interval in milliseconds, labelled with the
                                // assertion's start time.
                                this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.QIBaseParameters_CALTSNUM, assersionMsg?.dStartTime.ToString(), t_neg * 1000));//Ts in ms
                                qITest.AddTest(qITestResult3, true);
                            }
                            else
                            {
                                // Fallback when no power removal was asserted: the detach phase,
                                // looked up relative to the negotiation phase's index, supplies
                                // the end time instead.
                                QIPhaseControl qIPhaseControl2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_TPT_DETACH_PHASE_DETACH,expectedNegoQIphase.index);
                                if (qIPhaseControl2 != null)
                                {
                                    QIMsg qimsg1 = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl2, MsgType.MSG_DET, 1);
                                    // If the detach phase holds no detach packet, qimsg1 is null
                                    // and this line throws; the catch logs it, and sub-result 3 is
                                    // not added.
                                    Ts_flt = qimsg1.dStartTime - GRQ_Response.dStopTime;
                                     //Ts_flt max = 	T_NEGOTIATE	+ T_TERMINATE
                                    if (Ts_flt > ObjComm.QITimingParameters.t_Negotiate + ObjComm.QITimingParameters.t_Terminate)
                                        qITestResult3.UpdateTestResult(TestResult.FAIL);
                                    else
                                        qITestResult3.UpdateTestResult(TestResult.PASS);
                                    qITestResult3.UpdateTestDesc("Measured T_total is " + Ts_flt.FormatTime());
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, GRQ_Response.GlobalPktIndex, qimsg1.dStartTime, GRQ_Response.dStopTime);
                                    this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.QIBaseParameters_CALTSNUM, qimsg1?.dStartTime.ToString(), Ts_flt * 1000));//Ts in ms
                                    qITest.AddTest(qITestResult3, true);
                                }
                                else
                                {
                                    // With no assertion and no detach phase, the exchange never
                                    // ended, which is reported as FAIL.
                                    qITestResult3.UpdateTestDesc("BSUT failed to Detach,Verify the setup and re run");
                                    qITestResult3.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(qITestResult3, true);
                                }
                            }
                        }
                        else
                        {
                            qITestResult2.UpdateTestDesc("No Response generated for GRQ/CAP packet,Verify the setup and re run");
                            qITestResult2.UpdateTestResult(TestResult.NotTested);
                            qITest.AddTest(qITestResult2, true);
                        }
                    }
                    else
                    {
                        qITestResult2.UpdateTestDesc("Tester unable to send GRQ/CAP packet,Verify the setup and re run");
                        qITestResult2.UpdateTestResult(TestResult.NotTested);
                        qITest.AddTest(qITestResult2, true);
                    }
                }
                else
                {
                    // A missing negotiation phase makes sub-result 1 NotTested and skips all later
                    // checks.
                    qITestResult1.UpdateTestDesc("Unable to measure T_total because BSUT could not enter into Negotiation phase,Verify the setup and re run");
                    qITestResult1.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(qITestResult1, true);
                }

            }
            catch (Exception e)
            {
                // Exceptions are only logged; sub-results added before the throw remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TC, testCase.TestId + " --> ValidateTest()" + e);
            }


            return subTestValidated;

        }

        //User Defined definitions
        public StatusMessage AddStatusMsgs()
        {
            // Two status elements in sequence: first MSG_AYT, whose prompt reports entry into
            // negotiation, then the GRQ.
            System.Collections.Generic.List<StatusMessageElement> list = new System.Collections.Generic.List<StatusMessageElement>();

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.MSG_AYT, false, 1, MsgDecodedEnum.WPID_HI_VALUE);
            statusMessageElement1.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            statusMessageElement1.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            list.Add(statusMessageElement1);

            StatusMessageElement statusMessageElement2 = new StatusMessageElement(MsgType.General_Request, false, 2, MsgDecodedEnum.WPID_HI_VALUE);
            statusMessageElement2.strReceivedExpData = "Tester sent GRQ data packet.";
            statusMessageElement2.strNotreceivedExpData = "Tester yet to send GRQ data packet, please adjust the coil!";
            list.Add(statusMessageElement2);


            // The 2 matches the number of elements in the list.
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
