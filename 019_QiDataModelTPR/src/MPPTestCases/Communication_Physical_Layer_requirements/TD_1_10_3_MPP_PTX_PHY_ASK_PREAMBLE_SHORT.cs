/*
 * Runs and checks an MPP test of ASK packet preamble length. ExecuteTestcase starts the tester
 * service, runs the test in the power transfer phase, prompts the operator, waits for firmware
 * messages and stores them as a QIvalidationhelper, then stops the service. ValidateTest passes
 * the first stored helper to ValidateSubTest. ValidateSubTest requires a power transfer phase with
 * power measurements and checks the 1071 mA load step. Through Verify_ASKPreambleLength it then
 * requires a 10-bit preamble on every ASK packet of the ID and configuration, negotiation and
 * power transfer phases, and again on phases looked up with the PTX_SRQ phase's index. It ends
 * with the stable operating point, Vrect and Prect checks, each verdict being a child QITestResult
 * on the test's result object.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using System.Runtime;


using AppFrameWork;

namespace QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements
{
    /// <summary>
    /// Implements iTestCase; the tester comm object comes from
    /// QI_TesterCommCfg.GetTesterCommCfgObject in the constructor and can be replaced through
    /// ObjComm before the run.
    /// </summary>
    public class TD_1_10_3_MPP_PTX_PHY_ASK_PREAMBLE_SHORT : iTestCase
    {

        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Filled by ExecuteTestcase only when the test is selected; ValidateTest reads only the
        /// first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; } set { _qivalidation = value; }
        }

        public TD_1_10_3_MPP_PTX_PHY_ASK_PREAMBLE_SHORT()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(); // use QIdriver set it up by default;
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool iStatus = false;

            // start the service for this test case - make sure the result obj is logging details, on which we can save the captured data with reference to TestCaseID
            this.ObjComm.Start_Service(this.testCase.TestId, null, false, 223); // 223 = MPP use case

            // select the test results object that we will use to execute.
            if(testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.WPC3_TPR_24_74; // is used to establish comm, so send a valid one
                // Same sequence as the other power transfer runs: start the run with this test's
                // arguments, show the running state, prompt for full power transfer, then block in
                // waitforvalidMsgs until messages arrive.
                this.ObjComm.startTestCase_MPP(3, coilType, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null, 0, 0, false);
                this.ObjComm.Pol_UserInteractions(TestAction.TEST_RUNNING, CoilType.WPC3_TPR_12_74, true, true);
                this.ObjComm.Pol_UserInteractions(TestAction.FULL_POWER_TRANSFER, coilType, true, true); // Prompt to put Pri.
                this.ObjComm.waitforvalidMsgs(10, 180, this.ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0)); // this is the expect count, will change based on test

                // Messages are read only after the wait, so the helper holds what was captured
                // during the run; an unselected test adds nothing and ValidateTest then does no
                // validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mppsubtestcase, coilType));
            }
            // Call stop the service, try to catch as much resource clean up as possible here
            this.ObjComm.Stop_Service(this.testCase.TestId);


            // Reached after Stop_Service on both the selected and unselected paths; the outcome is
            // carried by qIvalidationhelpers rather than this value.
            return iStatus;
        }

        public bool ValidateTest()
        {
            bool iStatus = false;

            // An empty list, from a skipped or unselected run, leaves the result object untouched.
            if(_qivalidation.Count>0)
            {
                // call validate
                ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult after the child checks have been
                // added.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }


            return iStatus;
        }


        public bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool iStatus = false;

            try
            {
                // A check is added to testobj only when its deciding branch is reached, so the
                // report holds whichever subset of these checks the captured data allowed.
                QITestResult VerifyComms = new QITestResult("TD_1_10_3 : Establish communication with BSUT", 1);
                QITestResult Verifyloadcurrent = new QITestResult("TD_1_10_3 : Verify power level 15W", 2);
                QITestResult VerifypreambleLengthID = new QITestResult("TD_1_10_3 : Verify ASK packet preamble length: ID phase", 3);
                QITestResult VerifypreambleLengthNEG = new QITestResult("TD_1_10_3 : Verify ASK packet preamble length: NEG phase", 4);
                QITestResult VerifypreambleLengthPT = new QITestResult("TD_1_10_3 : Verify ASK packet preamble length: PT phase", 5);
                QITestResult VerifyIDphase = new QITestResult("TD_1_10_3 : Verify ASK packet preamble length: ID phase", 6);
                QITestResult VerifyNEGphase = new QITestResult("TD_1_10_3 : Verify ASK packet preamble length: NEG phase", 7);
                QITestResult VerifyPTphase = new QITestResult("TD_1_10_3 : Verify ASK packet preamble length: PT phase", 8);
                QITestResult VerifyOpeningpoint = new QITestResult("TD_1_10_3 : Verify power transfer reaches stable operating point", 9);
                QITestResult VerifyVrect = new QITestResult("TD_1_10_3 : Verify Vrect", 5);
                QITestResult VerifyPrect = new QITestResult("TD_1_10_3 : Verify and Prect", 6);

                // The whole validation depends on a power transfer phase containing
                // WS_SS_PTMeasurements packets; without it only the communication check is
                // reported, as Inconclusive.
                QIPhaseControl phasectrlPT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.WS_SS_PTMeasurements);
                if (phasectrlPT != null)
                {
                    // Finding the firmware message that set the load to 1071 mA passes the 15 W
                    // check and maps it to that message's time; otherwise the check is
                    // Inconclusive and validation continues.
                    AssersionMsg loadmsg = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 1071, EloadMode.EloadSettingValue, -1);
                    if (loadmsg != null)
                    {
                        Verifyloadcurrent.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Verifyloadcurrent, loadmsg, "Load current changed 1071mA at " + StaticHelpers.FormatTime(loadmsg.dStartTime));
                        testobj.AddTest(Verifyloadcurrent);
                    }
                    else
                    {
                        Verifyloadcurrent.UpdateTestResult(TestResult.INCONCLUSIVE);
                        Verifyloadcurrent.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun");
                        testobj.AddTest(Verifyloadcurrent);
                    }
                    // verfiy preamble length during ASK Demodulation, in ID&Config, negotiation, and power transfer phase.
                    // get  the specified mode ID phase packets
                    QIPhaseControl phasectrlID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.IDandConfig);
                    QIPhaseControl phasectrlNEG = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
                    // For the preamble checks the power transfer phase is chosen by PTX_SRQ
                    // packets, not by the WS_SS_PTMeasurements packets that selected phasectrlPT.
                    QIPhaseControl phasectrlPTx = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.PTX_SRQ);
                    // A phase that is not found makes only its own check Inconclusive; the other
                    // preamble checks still run.
                    if (phasectrlID != null)
                    {
                        Verify_ASKPreambleLength(phasectrlID.qIMsgs, VerifypreambleLengthID);
                        testobj.AddTest(VerifypreambleLengthID);
                    }
                    else
                    {
                        VerifypreambleLengthID.UpdateTestResult(TestResult.INCONCLUSIVE);
                        VerifypreambleLengthID.UpdateTestDesc("ID&Config packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(VerifypreambleLengthID);
                    }
                    if (phasectrlNEG != null)
                    {
                        Verify_ASKPreambleLength(phasectrlNEG.qIMsgs, VerifypreambleLengthNEG);
                        testobj.AddTest(VerifypreambleLengthNEG);
                    }
                    else
                    {
                        VerifypreambleLengthNEG.UpdateTestResult(TestResult.INCONCLUSIVE);
                        VerifypreambleLengthNEG.UpdateTestDesc("128KHz Negotiation packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(VerifypreambleLengthNEG);
                    }
                    if (phasectrlPTx != null)
                    {
                        Verify_ASKPreambleLength(phasectrlPTx.qIMsgs, VerifypreambleLengthPT);
                        testobj.AddTest(VerifypreambleLengthPT);

                        // Runs only when the PTX_SRQ phase was found: another ID and configuration
                        // phase and another negotiation phase are requested with that phase's
                        // index as an extra argument, and their preambles are recorded under
                        // VerifyIDphase and VerifyNEGphase.
                        QIPhaseControl phasectrlID1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.IDandConfig, phasectrlPTx.index);
                        QIPhaseControl phasectrlNEG1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, phasectrlPTx.index);
                        // Requested with the same arguments as phasectrlPT; the stable point
                        // search below still reads its packets from phasectrlPT.
                        QIPhaseControl phasectrlPT1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.WS_SS_PTMeasurements);
                        if (phasectrlID1 != null)
                        {
                            Verify_ASKPreambleLength(phasectrlID1.qIMsgs, VerifyIDphase);
                            testobj.AddTest(VerifyIDphase);
                        }
                        else
                        {
                            VerifyIDphase.UpdateTestResult(TestResult.INCONCLUSIVE);
                            VerifyIDphase.UpdateTestDesc("ID&Config packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(VerifyIDphase);
                        }

                        if (phasectrlNEG1 != null)
                        {
                            Verify_ASKPreambleLength(phasectrlNEG1.qIMsgs, VerifyNEGphase);
                            testobj.AddTest(VerifyNEGphase);
                        }
                        else
                        {
                            VerifyNEGphase.UpdateTestResult(TestResult.INCONCLUSIVE);
                            VerifyNEGphase.UpdateTestDesc("360KHz Neg phase packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(VerifyNEGphase);
                        }

                        if (phasectrlPT1 != null)
                        {
                            Verify_ASKPreambleLength(phasectrlPT1.qIMsgs, VerifyPTphase);
                            testobj.AddTest(VerifyPTphase);
                            // The first TDMM_LoadTestRend message marks the end of the load ramp;
                            // without it the stable point check is Inconclusive and Vrect and
                            // Prect are not reported.
                            AssersionMsg laodRampEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == (MsgType)MsgType.TDMM_LoadTestRend);
                            if (laodRampEnd != null)
                            {
                                // Only power measurement packets after the load ramp end, by
                                // iMsgInd, are passed to the stable point search.
                                List<QIMsg> msg = phasectrlPT.qIMsgs.FindAll(x => x.iMsgInd > laodRampEnd.iMsgInd && x.msgType == (MsgType)MsgType.WS_SS_PTMeasurements);
                                // A positive return is used as the iMsgInd of the packet at the
                                // stable operating point; zero or below fails the check.
                                int Imsgind = ObjComm.obj_MPPhelper.IsconsecutiveXCE(VerifyOpeningpoint, out _, out _, msg, 3, 10);
                                if (Imsgind > 0)
                                {
                                    QIMsg msg5 = msg.Find(x => x.iMsgInd == Imsgind);
                                    if (msg5 != null)
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(VerifyOpeningpoint, msg5, "Power level stable operating point found at " + StaticHelpers.FormatTime((double)msg5.dStartTime));
                                    VerifyOpeningpoint.UpdateTestResult(TestResult.PASS);
                                    testobj.AddTest(VerifyOpeningpoint);

                                    // Averages the Vrect channel over the 10 ms (10.0/1000.0 s)
                                    // after that packet's start, the same 0.01 s window marked by
                                    // the mapping below.
                                    double dVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)Ch_List.CH_VRECT, (double)msg5.dStartTime, 10.0 / 1000.0);
                                    VerifyVrect.UpdateTestResult(dVrect >= 13.7 ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(VerifyVrect, msg5.GlobalPktIndex, msg5.dStartTime, msg5.dStartTime + 0.01, "Measured Vrect is " + StaticHelpers.FormatVolt(dVrect, Units.AUTO, 3));
                                    testobj.AddTest(VerifyVrect);
                                    // Prect is Vrect times the 1071 mA load in amps; for example
                                    // 13.7 V gives 13.7 × 1.071 = 14.67 W and passes the 14.6 W
                                    // limit, while 13.6 V gives 14.57 W and fails.
                                    double prect = dVrect * 1071 / 1000.0;
                                    VerifyPrect.UpdateTestResult(prect >= 14.6 ? TestResult.PASS : TestResult.FAIL);
                                    VerifyPrect.UpdateTestDesc("Measured Prect is" + StaticHelpers.FormatPower(prect, Units.WATT));
                                    testobj.AddTest(VerifyPrect);

                                }
                                else
                                {
                                    VerifyOpeningpoint.UpdateTestResult(TestResult.FAIL);
                                    VerifyOpeningpoint.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                    testobj.AddTest(VerifyOpeningpoint);
                                }

                            }
                            else
                            {
                                VerifyOpeningpoint.UpdateTestResult(TestResult.INCONCLUSIVE);
                                // add this a message for misconfiguration in the load.
                                VerifyOpeningpoint.UpdateTestDesc("1071mA configuration was failed, Verify setup and rerun");
                                testobj.AddTest(VerifyOpeningpoint);
                            }
                        }
                        else
                        {
                            VerifyPTphase.UpdateTestResult(TestResult.INCONCLUSIVE);
                            VerifyPTphase.UpdateTestDesc("360KHz PTPhase packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(VerifyPTphase);
                        }
                    }
                    else
                    {
                        VerifypreambleLengthPT.UpdateTestResult(TestResult.INCONCLUSIVE);
                        VerifypreambleLengthPT.UpdateTestDesc("128KHz PTphase packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(VerifypreambleLengthPT);
                    }
                }
                else
                {
                    VerifyComms.UpdateTestResult(TestResult.INCONCLUSIVE);
                    VerifyComms.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(VerifyComms);
                }
            }
            catch (Exception e)
            {
                // Any exception ends validation and is only logged with the test id; checks
                // already added to testobj remain in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e.ToString());
            }

            return iStatus;
        }

        /// <summary>
        /// Returns true only if every ASK packet in the list has a preamble count of 10; non-ASK
        /// packets are skipped and an empty list or one with no ASK packets returns false. The
        /// verdict is set on testres: Passed, or Inconclusive when a packet fails or none is found.
        /// </summary>
        private bool Verify_ASKPreambleLength(List<QIMsg> msgList, QITestResult testres)
        {
            bool iStatus = false;
            // Example: for packets [non-ASK, ASK with 10, ASK with 12] the second sets iStatus
            // true, the third resets it to false and maps that packet into testres, so the verdict
            // is Inconclusive.
            for (int i = 0; i < msgList.Count; i++)
            {
                if (msgList[i].msgCategory == MsgCategory.ASK)
                {
                    if (msgList[i].PreambleCount == 10)
                        iStatus = true;
                    else
                    {
                        iStatus = false;
                        testres.UpdateTestResult(TestResult.INCONCLUSIVE);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testres, msgList[i], string.Format("Preamble bit length for ASK packet {0} is not set to 10 bits at {1}", msgList[i].msgType, StaticHelpers.FormatTime(msgList[i].dStartTime)));
                        // Stops at the first ASK packet with a wrong count, so only that packet's
                        // time and type are mapped into testres.
                        break;
                    }
                }
            }
            // The else-if keeps the description already mapped for a failing packet; the not-found
            // text is written only when no ASK packet was seen at all.
            if (iStatus)
                testres.UpdateTestResult(TestResult.PASS);
            else if (testres.TestResult != TestResult.INCONCLUSIVE)
            {
                testres.UpdateTestResult(TestResult.INCONCLUSIVE);
                testres.UpdateTestDesc("ASK packet was not found, Verify setup and rerun");
            }
            return iStatus;
        }

    }
}
