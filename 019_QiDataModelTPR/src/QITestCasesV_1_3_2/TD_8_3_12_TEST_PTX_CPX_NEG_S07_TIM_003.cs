/*
 * Checks that after the tester's GRQ in the negotiation phase the BSUT responds and then ends the
 * exchange within t_Negotiate plus t_Terminate. ExecuteTestcase uses the same capture sequence as
 * the other CPX cases, but waits for a FOD_Status and a General_Request message. ValidateTest
 * finds the negotiation phase, a directly decoded GRQ inside it, and its response. The end of
 * T_total is the first CPQ assertion message after that response. If there is none, the end is the
 * first CFG packet of a configuration phase found from the negotiation phase's index. Each
 * measured interval is judged, formatted, mapped to packet data and added to the shared
 * measurement list.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_12_TEST_PTX_CPX_NEG_S07_TIM_003 : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { this.testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return this._qivalidation; }
            set { this._qivalidation = value; }
        }

        private QiDataModelTPR.QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_3_12_TEST_PTX_CPX_NEG_S07_TIM_003()
        {
            // Uses the shared communication object. testCase must be assigned before execution or
            // validation, since both read it first.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            this._qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // The service is opened before the selection check, so an unselected case still starts
            // and stops it but stores no capture.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                this.ObjComm.StartTestCase_V_1_3(12, AppFrameWork.CoilType.Primary_CPX);
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.BLM, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Adjust, CoilType.Primary_CPX, true, true);
                // Waits on the FOD_Status and GRQ elements from AddStatusMsgs. The numeric
                // arguments are passed as given.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the capture as a CPX subtest on Primary_CPX. Only the first stored helper
                // is validated.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CPX, CoilType.Primary_CPX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retVal = false;
            // An empty helper list means nothing was captured, so the case is marked Invalid with
            // a setup hint instead of being checked.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return retVal;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                // Sub-tests 1 to 3 are added in order, each only after the previous check
                // succeeded.
                QITestResult qITest_TotalPhase = new QITestResult("Verify Negotiation Phase", 1);
                QITestResult qITest_GRQ = new QITestResult("Verify GRQ Packet", 2);
                QITestResult qITest_TTotal = new QITestResult("Verify Timings", 3);
                double delta = 0;
                double delta_Inner = 0;
                double diff_delta_inner = 0;
                // Any negotiation phase in the capture is accepted, with no reference index given.
                QIPhaseControl Negotiaiton_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase);
                if (Negotiaiton_Phase != null)
                {
                    //2.1. Power level (PTX) requirements = CPX << BLM →
                    // - Verify that BSUT enters into Negotiation Phase
                    //2.2 Verify that Tester sends packet type GRQ

                    qITest_TotalPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest_TotalPhase);

                    // Only a General_Request decoded as Direct and carrying the given logger
                    // message id counts as the GRQ. Other forms of the packet in the phase are not
                    // matched.
                    QIMsg GRQ = ObjComm.objhelper.GetExpectedQIMessage(Negotiaiton_Phase.qIMsgs, MsgType.General_Request, MsgDecodedEnum.Direct, GrlLoggerAPI.EnmMessageId.MsgId_QiGlobalPacket_49);
                    if (GRQ != null)
                    {
                        //we are expecting only RSP packet from BSUT.
                        QIMsg GRQ_Response = ObjComm.objhelper.GetQImessageResponse(Negotiaiton_Phase.qIMsgs, GRQ, MsgDecodedEnum.Response_Received);

                        // A response outside the Response category is handled like a missing one,
                        // which makes the GRQ sub-test Invalid.
                        if (GRQ_Response != null && GRQ_Response.msgCategory == MsgCategory.Response)
                        {
                            qITest_GRQ.UpdateTestResult(TestResult.PASS);
                            qITest_GRQ.UpdateTestDesc("Response received for GRQ packet is " + GRQ_Response.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ, GRQ_Response.GlobalPktIndex, GRQ_Response.dStartTime, GRQ_Response.dStopTime);
                            qITest.AddTest(qITest_GRQ);

                            //2.3 Verify BSUT not respond
                            //2.4 Verify that BSUT stop transmit power

                            //2.5 Measure Timings:

                            //i. The time when BSUT stop Tx power to the time when Tester sends CPQ (T_total).
                            //ii. The time when BSUT return to Configuration Phase
                            //iii. No SSQs are to be measured

                            //T_total = Disable Power(even AC Power) to the time when Tester sends CPQ
                            //OR
                            //T_total = UPI to the time when Tester sends CPQ
                            //iv. BSUT shall return into Configuration Phase after sending Terminate Packet.
                            //OR
                            //v. Verify BSUT detach occurred  ( by checking BSUT stopped sending power).

                            AssersionMsg CPQ = qIvalidationhelper.FWassersionMsgs.Find(x => ((int)x.msgType == (int)MsgType.CPQ) && x.dStartTime > GRQ_Response.dStartTime);
                            if (CPQ != null)
                            {
                                // Worked example: a GRQ response that stops at 5.000 and a CPQ
                                // that starts at 5.150 give a delta of 0.150. This passes when it
                                // is at or below t_Negotiate plus t_Terminate and fails only when
                                // strictly above.
                                delta = CPQ.dStartTime - GRQ_Response.dStopTime;// measured = total time
                                if (delta > (ObjComm.QITimingParameters.t_Negotiate + ObjComm.QITimingParameters.t_Terminate))
                                    qITest_TTotal.UpdateTestResult(TestResult.FAIL);
                                else
                                    qITest_TTotal.UpdateTestResult(TestResult.PASS);

                                qITest_TTotal.UpdateTestDesc("Measured T_total is " + StaticHelpers.FormatTime(delta, Units.MICRO));
                                // Maps T_total to the GRQ response's packet index, using the CPQ
                                // start and the response stop as the interval bounds.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_TTotal, GRQ_Response.GlobalPktIndex, CPQ.dStartTime, GRQ_Response.dStopTime);
                                // Records the CPQ start as the time stamp and the delta as the
                                // value, both as default double strings, with unit Second.
                                m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_total", CPQ.dStartTime.ToString(), delta.ToString(), Measurement_Unit.Second, "None"));
                                qITest.AddTest(qITest_TTotal);
                                //Qi.PrimaryExposure.PrimaryExposure_Timings_CPX:
                                //If Qi.PrimaryExposure.PrimaryExposure_Functionalities_CPX = "Detach after CPQ": 
                                //    Tm(t) = Max(UPI , DisablePower)
                                //    Tm(t+int1) = LastDisablePower
                                //    0 < Tm(t+int1) - Tm(t) <= T_Negotiation + T_Terminate
                            }
                            else
                            {
                                // With no later CPQ, a return to a configuration phase counts as
                                // the end of the exchange. That phase is searched from the
                                // negotiation phase's index.
                                QIPhaseControl Cfg_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Negotiaiton_Phase.index);
                                if (Cfg_Phase != null)
                                {
                                    QIMsg CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(Cfg_Phase, MsgType.Configuration, 1);
                                    // The interval now runs from the GRQ response stop to the
                                    // configuration phase's first CFG packet start. The pass and
                                    // fail rule is the same as in the CPQ branch.
                                    delta = CFG.dStartTime - GRQ_Response.dStopTime;// measured = total time
                                    if (delta > (ObjComm.QITimingParameters.t_Negotiate + ObjComm.QITimingParameters.t_Terminate))
                                        qITest_TTotal.UpdateTestResult(TestResult.FAIL);
                                    else
                                        qITest_TTotal.UpdateTestResult(TestResult.PASS);
                                    qITest_TTotal.UpdateTestDesc("Measured T_total is " + StaticHelpers.FormatTime(delta, Units.MICRO));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_TTotal, GRQ_Response.GlobalPktIndex, CFG.dStartTime, GRQ_Response.dStopTime);
                                    // The measurement is recorded under the same T_total name, so
                                    // callers cannot tell from the name which end point was used.
                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_total", CFG.dStartTime.ToString(), delta.ToString(), Measurement_Unit.Second, "None"));
                                    qITest.AddTest(qITest_TTotal);
                                }
                                else
                                {
                                    // Neither a later CPQ nor a later configuration phase means
                                    // the BSUT is reported as not detached, which is a FAIL.
                                    qITest_TTotal.UpdateTestDesc("BSUT failed to Detach,Verify the setup and re run");
                                    qITest_TTotal.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(qITest_TTotal);
                                }
                            }
                        }
                        else
                        {
                            // A GRQ without a proper response makes the GRQ sub-test Invalid, and
                            // no timing sub-test is added.
                            qITest_GRQ.UpdateTestDesc("No Response generated for GRQ/CAP packet,Verify the setup and re run");
                            qITest_GRQ.UpdateTestResult(TestResult.Invalid);
                            qITest.AddTest(qITest_GRQ);
                        }
                    }
                    else
                    {
                        qITest_GRQ.UpdateTestDesc("Tester unable to send GRQ/CAP packet,Verify the setup and re run");
                        qITest_GRQ.UpdateTestResult(TestResult.Invalid);
                        qITest.AddTest(qITest_GRQ);
                    }
                }
                else
                {
                    // Without a negotiation phase only the first sub-test is recorded, as Invalid
                    // rather than FAIL.
                    qITest_TotalPhase.UpdateTestDesc("Unable to measure T_total because BSUT could not enter into Negotiation phase,Verify the setup and re run");
                    qITest_TotalPhase.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(qITest_TotalPhase);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOLibs, (testCase.TestId.ToString() + " --> ValidateTest()" + ex));
            }
            // Exceptions are caught and only logged. Sub-results added before the throw remain in
            // qITest.
            return retVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // FOD_Status at position 1 is what the wait treats as the sign that the BSUT entered
            // negotiation. General_Request follows at position 2, and the count of 2 given to
            // StatusMessage matches the two elements.
            StatusMessageElement BSUTEntered_Negotiation_Data = new StatusMessageElement(MsgType.FOD_Status, false, 1, MsgDecodedEnum.Response_Received);
            BSUTEntered_Negotiation_Data.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            BSUTEntered_Negotiation_Data.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            statusMessageElements.Add(BSUTEntered_Negotiation_Data);

            StatusMessageElement GRQ_Data = new StatusMessageElement(MsgType.General_Request, false, 2, MsgDecodedEnum.Response_Received);
            GRQ_Data.strReceivedExpData = "Tester sent GRQ data packet.";
            GRQ_Data.strNotreceivedExpData = "Tester yet to send GRQ data packet, please adjust the coil!";
            statusMessageElements.Add(GRQ_Data);            

            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
