/*
 * Checks that after the tester's identification and configuration packets the BSUT answers the CFG
 * and then reaches a CPQ within t_Negotiate plus t_Terminate. ExecuteTestcase uses the same start,
 * prompt, wait and capture sequence as the Tstart case, but waits on IDN and CFG messages with a
 * longer second wait argument. ValidateTest walks identification phase, CFG packet, CFG response,
 * negotiation phase and CPQ in that order. Each step that finds nothing records its own sub-test
 * and stops the descent, so later sub-tests are never added. The measured T_total is judged
 * against the limit and also appended to the shared measurement list on ObjComm.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_11_TEST_PTX_CPX_NEG_S07_TIM_002 : iTestCase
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

        public TD_8_3_11_TEST_PTX_CPX_NEG_S07_TIM_002()
        {
            // Takes the shared communication object. testCase must be set by the caller before
            // either public method runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            this._qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // The service is opened regardless of selection and closed afterwards. An unselected
            // case therefore leaves the helper list empty.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                this.ObjComm.StartTestCase_V_1_3(11, AppFrameWork.CoilType.Primary_CPX);
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.BLM, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Adjust, CoilType.Primary_CPX, true, true);
                // Waits on the IDN and Configuration elements from AddStatusMsgs. The numeric
                // arguments are passed as given.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The helper stored here is the only input ValidateTest uses, and only its first
                // entry is read.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CPX, CoilType.Primary_CPX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retVal = false;
            // With no capture the whole case is Invalid with a setup hint, and no sub-tests are
            // added.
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
                // The three sub-tests are numbered 1 to 3 and added in that order. A sub-test is
                // only added once its preceding check has passed.
                QITestResult qITest_idPhase = new QITestResult("Verify Identification Phase", 1);
                QITestResult qITest_cfg = new QITestResult("Verify Configuration Packet", 2);
                QITestResult qITest_T_Total = new QITestResult("Verify Timings", 3);
                double deltatiming = 0;
                // Searches the captured phases for an identification and configuration phase. The
                // extra arguments 0 and 3 are passed through as given.
                QIPhaseControl Identification_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 3);
                if (Identification_Phase != null)
                {
                    //1.1. Power level (PTX) requirements = CPX << BLM. 
                    //→ Verify that Tester send Identification (IDN) and Configuration (CFG) messages.

                    qITest_idPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest_idPhase);

                    // Takes the first Configuration packet found inside the identification phase.
                    QIMsg CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(Identification_Phase, MsgType.Configuration, 1);

                    if (CFG != null)
                    {
                        //we are expecting only RSP packet from BSUT.
                        QIMsg CFG_Response = ObjComm.objhelper.GetQImessageResponse(Identification_Phase.qIMsgs, CFG, MsgDecodedEnum.Response_Received);
                        // A response that exists but is not in the Response category is treated
                        // the same as no response and leads to the Invalid branch.
                        if (CFG_Response != null && CFG_Response.msgCategory == MsgCategory.Response)
                        {
                            qITest_cfg.UpdateTestResult(TestResult.PASS);
                            qITest_cfg.UpdateTestDesc("Response received for CFG packet is " + CFG_Response.msgType);
                            // Ties the CFG sub-test to the response packet's index and its own
                            // start and stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_cfg, CFG_Response.GlobalPktIndex, CFG_Response.dStartTime, CFG_Response.dStopTime);
                            qITest.AddTest(qITest_cfg);
                            //1.2. Start power transmission (PCQ, PTQ and PTA) →

                            //Verify that BSUT not respond
                            //Verify that BSUT stop transmit power
                            //1.3 Measure Timings :

                            //i. The time when BSUT stop Tx power to the time when Tester sends CPQ (T_total).
                            //ii. The time when BSUT return to Configuration Phase
                            //iii. No SSQs are to be measured

                            //T_total = Disable Power(even AC Power) to the time when Tester sends CPQ or UPI to the time when Tester sends CPQ
                            //iv. BSUT shall return into Configuration Phase after sending Terminate Packet.
                            //OR
                            //v. Verify BSUT detach occurred  ( by checking BSUT stopped sending power).

                            QIPhaseControl Negotiaiton_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, Identification_Phase.index);
                            // The negotiation phase lookup uses the identification phase's index
                            // as its reference point.
                            if (Negotiaiton_Phase != null)
                            {
                                QIMsg CPQ_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Negotiaiton_Phase, MsgType.CPQ, 1);
                                // A Negotiation phase without a CPQ is reported as a failed
                                // timing sub-test.
                                if (CPQ_Pkt == null)
                                {
                                    qITest_T_Total.UpdateTestDesc("No CPQ packet detected in Negotiation phase,Verify the setup and re run");
                                    qITest_T_Total.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(qITest_T_Total);
                                    // T_total is the last sub-test, so this early return skips no
                                    // further checks.
                                    return retVal;
                                }
                                // Worked example: a CFG response that stops at 2.000 and a CPQ
                                // that starts at 2.180 give a delta of 0.180. If t_Negotiate plus
                                // t_Terminate were 0.200 this passes. A delta exactly equal to the
                                // sum also passes, because only a strictly greater value fails.
                                deltatiming = CPQ_Pkt.dStartTime - CFG_Response.dStopTime;
                                if (deltatiming > (ObjComm.QITimingParameters.t_Negotiate + ObjComm.QITimingParameters.t_Terminate))
                                    qITest_T_Total.UpdateTestResult(TestResult.FAIL);
                                else
                                    qITest_T_Total.UpdateTestResult(TestResult.PASS);
                                // The delta is formatted in micro units for the description, while
                                // the stored measurement below uses the raw value.
                                qITest_T_Total.UpdateTestDesc("Measured T_total is " + StaticHelpers.FormatTime(deltatiming, Units.MICRO));
                                // Maps T_total to the CFG response's packet index, using the two
                                // time points that bound the interval.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_T_Total, CFG_Response.GlobalPktIndex, CPQ_Pkt.dStartTime, CFG_Response.dStopTime);
                                // Appends a named measurement whose time stamp is the CPQ start
                                // and whose value is the delta. Both are default double-to-string
                                // forms and are recorded with unit Second.
                                m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_total", CPQ_Pkt.dStartTime.ToString(), deltatiming.ToString(), Measurement_Unit.Second, "None"));
                                qITest.AddTest(qITest_T_Total);

                                //Qi.PrimaryExposure.PrimaryExposure_Identification_CPX = "CFG + RSP"
                                //Zero < Tm(t+int1) - Tm(t) <= T_Negotiation + T_Terminate
                            }
                            else
                            {
                                // No negotiation phase after identification is reported as FAIL,
                                // using the detach wording of the description.
                                qITest_T_Total.UpdateTestDesc("BSUT failed to Detach,Verify the setup and re run");
                                qITest_T_Total.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITest_T_Total);
                            }
                        }
                        else
                        {
                            qITest_cfg.UpdateTestDesc("No Response detected for Configuration packet,Verify the setup and re run");
                            qITest_cfg.UpdateTestResult(TestResult.Invalid);
                            qITest.AddTest(qITest_cfg);
                        }
                    }
                    else
                    {
                        qITest_cfg.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and re run");
                        qITest_cfg.UpdateTestResult(TestResult.Invalid);
                        qITest.AddTest(qITest_cfg);
                    }
                }
                else
                {
                    // When no identification phase is found, only the CFG sub-test is added, as
                    // Invalid. The phase sub-test is never recorded on this path.
                    qITest_cfg.UpdateTestDesc("Tester unable to send configuration packet and No BSUT's response is observed ,Verify the setup and re run");
                    qITest_cfg.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(qITest_cfg);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Any sub-results added before the throw remain in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOLibs, (testCase.TestId.ToString() + " --> ValidateTest()" + ex));
            }

            return retVal;
        }

        /// <summary>
        /// Builds two expected elements in order: IDN at position 1 and Configuration at position
        /// 2, each waiting for a received response. The count of 2 passed to StatusMessage matches
        /// them.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement TesterSentID_Data = new StatusMessageElement(MsgType.IDN, false, 1, MsgDecodedEnum.Response_Received);
            TesterSentID_Data.strReceivedExpData = "Tester sent identification data packet.";
            TesterSentID_Data.strNotreceivedExpData = "Tester yet to send identification data packet, please adjust the coil!";
            statusMessageElements.Add(TesterSentID_Data);

            StatusMessageElement TesterSentCfg_Data = new StatusMessageElement(MsgType.Configuration, false, 2, MsgDecodedEnum.Response_Received);
            TesterSentCfg_Data.strReceivedExpData = "Tester sent configuration data packet.";
            TesterSentCfg_Data.strNotreceivedExpData = "Tester yet to send configuration data packet, please adjust the coil!";
            statusMessageElements.Add(TesterSentCfg_Data);

            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
