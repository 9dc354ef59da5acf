/*
 * Runs one CPX negotiation case against a live tester and then judges the captured packet traffic.
 * ExecuteTestcase opens the service and, only when the case is selected, prompts the user to
 * remove the BLM coil and adjust the Primary_CPX coil. It then waits on the status messages built
 * by AddStatusMsgs and stores the capture as one QIvalidationhelper. ValidateTest later reads that
 * first helper, checks that a power transfer phase exists, and measures Tstart from the
 * configuration response to the negotiation phase located relative to it. The helper list is the
 * only state handed from execution to validation.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_10_TEST_PTX_CPX_NEG_S07_TIM_001 : iTestCase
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

        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest. It starts empty, so its Count stays
        /// 0 when the case was not selected, which sends ValidateTest to its Invalid branch.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_3_10_TEST_PTX_CPX_NEG_S07_TIM_001()
        {
            // The tester communication object comes from GetTesterCommCfgObject. testCase itself
            // must be assigned before ExecuteTestcase or ValidateTest runs, because both
            // dereference it immediately.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            this._qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected case still opens and closes the service but adds no helper.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                this.ObjComm.StartTestCase_V_1_3(10, AppFrameWork.CoilType.Primary_CPX);
                // The user is asked to remove the BLM coil before adjusting Primary_CPX, so the
                // capture that follows comes from the CPX coil alone.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.BLM, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Adjust, CoilType.Primary_CPX, true, true);
                // Waits for the Control_Error response described by AddStatusMsgs before the
                // capture is taken. The numeric arguments are passed as given, and
                // iFWmsupdateCount is read at the moment of the call.
                ObjComm.waitforvalidMsgs(10, 20, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the messages captured so far, tagged as the CPX subtest on the
                // Primary_CPX coil. ValidateTest only ever reads index 0.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CPX, CoilType.Primary_CPX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retVal = false;
            // An empty helper list means nothing was captured. The case is then marked Invalid
            // with a setup hint instead of being validated.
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
                // The CE sub-test is added on both sides of the power transfer check. The Tstart
                // sub-test is added only when a power transfer phase was found.
                QITestResult qITest_CE_Pkt = new QITestResult("TD_8_3_10 : Verify Control Error packet", 1);
                QITestResult qITest_Tstart = new QITestResult("TD_8_3_10 : Verify Tstart", 2);
                double deltatstart = 0;

                //10.1 Verify Communications is established.
                //• Verify that Tester sends (CE) packet.
                //• Verify that BSUT does not send CE

                QIPhaseControl CE_Phase_CPX_BLM = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                // A power transfer phase in the capture is taken as proof that the CE exchange
                // happened, so its presence alone passes sub-test 1. Its absence is a FAIL, not
                // Invalid, because the BSUT is reported as detached.
                if (CE_Phase_CPX_BLM != null)
                {
                    qITest_CE_Pkt.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest_CE_Pkt);

                    QIPhaseControl CFG_Phase_CPX_BLM = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, CE_Phase_CPX_BLM.index);
                    // The code walks configuration phase, CFG packet, negotiation phase and CFG
                    // response in that order. Any missing step marks Tstart Invalid rather than
                    // FAIL, since the interval could not be measured at all.
                    if (CFG_Phase_CPX_BLM != null)
                    {
                        //This is for loose or high resistant coil scenario.
                        QIMsg CFG_CPX_BLM = ObjComm.objhelper.GetExpectedPacketfromPhase(CFG_Phase_CPX_BLM, MsgType.Configuration, 1);
                        if (CFG_CPX_BLM != null)
                        {
                            QIPhaseControl Negotiation_CPX_BLM = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, CE_Phase_CPX_BLM.index);
                            if (Negotiation_CPX_BLM != null)
                            {
                                // The response is searched only among the configuration phase's
                                // own messages, paired to the first CFG packet found there.
                                QIMsg CfgResp1 = ObjComm.objhelper.GetQImessageResponse(CFG_Phase_CPX_BLM.qIMsgs, CFG_CPX_BLM, MsgDecodedEnum.Response_Received);
                                if (CfgResp1 != null)
                                {
                                    //10.2 Measure Tstart
                                    ObjComm.objhelper.validateTimingbetweenMsgs(qITest_Tstart, CfgResp1, Negotiation_CPX_BLM.qIMsgs[0], 0.299, true, 0.001, false);

                                    // Ties the Tstart result to the response packet's global index
                                    // and its start and stop times.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Tstart, CfgResp1.GlobalPktIndex, CfgResp1.dStartTime, CfgResp1.dStopTime);
                                    qITest.AddTest(qITest_Tstart);
                                }
                                else
                                {
                                    qITest_Tstart.UpdateTestDesc("No response is generated for CFG packet");
                                    qITest_Tstart.UpdateTestResult(TestResult.Invalid);
                                    qITest.AddTest(qITest_Tstart);
                                }
                            }
                            else
                            {
                                qITest_Tstart.UpdateTestDesc("Unable to measure Tstart because BSUT unable to enter into Negotiation phase,Verify the setup and re run");
                                qITest_Tstart.UpdateTestResult(TestResult.Invalid);
                                qITest.AddTest(qITest_Tstart);
                            }
                        }
                        else
                        {
                            qITest_Tstart.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and re run");
                            qITest_Tstart.UpdateTestResult(TestResult.Invalid);
                            qITest.AddTest(qITest_Tstart);
                        }
                    }
                    else
                    {
                        qITest_Tstart.UpdateTestDesc("Unable to measure Tstart because BSUT unable to enter into Configuration phase,Verify the setup and re run");
                        qITest_Tstart.UpdateTestResult(TestResult.Invalid);
                        qITest.AddTest(qITest_Tstart);
                    }

                }
                else
                {
                    qITest_CE_Pkt.UpdateTestDesc("BSUT detached before sending CE packet,Verify the setup and re run");
                    qITest_CE_Pkt.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITest_CE_Pkt);
                }
            }
            catch (Exception ex)
            {
                // An exception ends validation with only a debug log entry. Sub-results already
                // added to qITest stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IOLibs, (testCase.TestId.ToString() + " --> ValidateTest()" + ex));
            }
            return retVal;
        }

        /// <summary>
        /// Builds a single expected element: a Control_Error with a received response at position
        /// 1, with the text shown to the user while waiting. The count of 1 passed to StatusMessage
        /// matches that one element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement TesterDiscovered_Data = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Response_Received);
            TesterDiscovered_Data.strReceivedExpData = "Tester established Communication with BSUT.";
            TesterDiscovered_Data.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(TesterDiscovered_Data);

            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
