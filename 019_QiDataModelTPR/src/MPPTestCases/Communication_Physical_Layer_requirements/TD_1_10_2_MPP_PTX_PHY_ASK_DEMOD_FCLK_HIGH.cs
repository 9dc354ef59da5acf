/*
 * Runs and checks one MPP power transfer test on the tester. ExecuteTestcase starts the tester
 * service, drives the run and the operator prompts, waits for firmware messages and stores the
 * captured messages as a QIvalidationhelper before stopping the service. ValidateTest must run
 * afterwards; it hands the first stored helper to ValidateSubtest, which checks four things: the
 * power transfer phase, the 1071 mA load step, the firmware message carrying the Fclk setting, and
 * a stable run of power measurements with Vrect and Prect limits. Each check becomes a child
 * QITestResult added to the test's result object, and the qIvalidationhelpers list is the only
 * state shared between the run and the validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using System.Runtime;

using System.Security.Cryptography;

// MPP Include

using AppFrameWork;

namespace QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements
{
    /// <summary>
    /// Implements iTestCase; the tester comm object comes from
    /// QI_TesterCommCfg.GetTesterCommCfgObject in the constructor and can be replaced through
    /// ObjComm before ExecuteTestcase runs.
    /// </summary>
    public class TD_1_10_2_MPP_PTX_PHY_ASK_DEMOD_FCLK_HIGH : iTestCase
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
        /// Holds the captured data of each executed run; ValidateTest reads only index 0, and an
        /// empty list means nothing is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; } set { _qivalidation = value; }
        }

        public TD_1_10_2_MPP_PTX_PHY_ASK_DEMOD_FCLK_HIGH()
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
                // The order is fixed: start the MPP run in the power transfer phase, show the
                // running state, prompt the operator for full power transfer, then block in
                // waitforvalidMsgs before reading the collected messages.
                this.ObjComm.startTestCase_MPP(2, coilType, MPP_TestCase_Phase.Power_Transfer_Phase, true, true,null,1,0,false);
                this.ObjComm.Pol_UserInteractions(TestAction.TEST_RUNNING, CoilType.WPC3_TPR_12_74, true, true);
                this.ObjComm.Pol_UserInteractions(TestAction.FULL_POWER_TRANSFER, coilType, true, true); // Prompt to put Pri.
                this.ObjComm.waitforvalidMsgs(10, 180, this.ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0)); // this is the expect count, will change based on test

                // Getupdatedmsgs is read only after the wait so the helper holds the messages
                // gathered during the run; nothing is added when the test is not selected, which
                // makes ValidateTest skip validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mppsubtestcase, coilType));
            }
            // Call stop the service, try to catch as much resource clean up as possible here
            this.ObjComm.Stop_Service(this.testCase.TestId);
                
                
            // Reached after Stop_Service whether or not the test was selected, so the service
            // started above is stopped on both paths; the verdict travels through
            // qIvalidationhelpers, not this value.
            return iStatus;
        }

        public bool ValidateTest()
        {
            bool iStatus = false;

            // Validation needs a prior ExecuteTestcase on a selected test; otherwise the list is
            // empty and the result object is left as it was.
            if(_qivalidation.Count>0)
            {
                // call validate
                ValidateSubtest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult after ValidateSubtest has added
                // its child checks.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }


            return iStatus;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool iStatus = false;
            try
            {

                // A check is added to testobj only when the branch that decides it is reached, so
                // a report holds whichever subset of these checks the captured data allowed.
                QITestResult VerifyComms = new QITestResult("TD_1_10_2 : Establish communication with BSUT", 1);
                QITestResult Verifyloadcurrent = new QITestResult("TD_1_10_2 : Verify power level 15W", 2);
                QITestResult VerifyfclkASKdemod = new QITestResult("TD_1_10_2 : Verify ASK modulation clock rate Fclk of 2.1KHz", 3);
                QITestResult VerifyOpeningpoint = new QITestResult("TD_1_10_2 : Verify power transfer reaches stable operating point", 4);
                QITestResult VerifyVrect = new QITestResult("TD_1_10_2 : Verify Vrect", 5);
                QITestResult VerifyPrect = new QITestResult("TD_1_10_2 : Verify and Prect", 6);

                // All later checks depend on finding a power transfer phase that contains
                // WS_SS_PTMeasurements packets; without it only the communication check is
                // reported, as Inconclusive.
                QIPhaseControl phasectrlPT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.WS_SS_PTMeasurements);
                if (phasectrlPT != null)
                {
                    // Looks for the firmware message that set the electronic load to 1071 mA;
                    // finding it passes the 15 W load check and maps the check to that message's
                    // time.
                    AssersionMsg loadRampStrt = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 1071, EloadMode.EloadSettingValue, -1);
                    if (loadRampStrt != null)
                    {
                        Verifyloadcurrent.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Verifyloadcurrent, loadRampStrt, "Load current changed 1071mA at " + StaticHelpers.FormatTime(loadRampStrt.dStartTime));
                        testobj.AddTest(Verifyloadcurrent);

                    }
                    else
                    {
                        Verifyloadcurrent.UpdateTestResult(TestResult.INCONCLUSIVE);
                        Verifyloadcurrent.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun");
                        testobj.AddTest(Verifyloadcurrent);
                    }
                    //check fclk value from assersion message of msgType 4103
                    AssersionMsg asskmsg = QIPktData.FWassersionMsgs.Find(x => x.msgType == (MsgType)MsgType.BSU_MPP_FMODOUT_Specified);
                    // Only the first BSU_MPP_FMODOUT_Specified message is used, because List.Find
                    // returns the first match or null.
                    if (asskmsg != null)
                    {
                        // Passes only when MPP_FCLR equals 2.00 under floating-point equality; any
                        // other value, however close, is recorded as a failure.
                        if (asskmsg.MPP_FCLR == 2.00)
                        {
                            VerifyfclkASKdemod.UpdateTestDesc("Configured Fclk to 2.1 KHz");
                            VerifyfclkASKdemod.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(VerifyfclkASKdemod);
                        }
                        else
                        { 
                            VerifyfclkASKdemod.UpdateTestDesc("Configure Fclk value was not 2.1 KHz");
                            VerifyfclkASKdemod.UpdateTestResult(TestResult.FAIL);
                            testobj.AddTest(VerifyfclkASKdemod);
                        }
                    }
                    else
                    {
                        VerifyfclkASKdemod.UpdateTestDesc("Tester unable to measure Fclk");
                        VerifyfclkASKdemod.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testobj.AddTest(VerifyfclkASKdemod);
                    }

                    //check for power transfer sequence  messages of type WS_SS_PTMeasurements

                    if (phasectrlPT!=null)
                    {
                        // The first TDMM_LoadTestRend message marks the end of the load ramp, and
                        // only power measurement packets with a higher iMsgInd are searched for
                        // the stable point.
                        AssersionMsg laodRampEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == (MsgType)MsgType.TDMM_LoadTestRend);
                        if (laodRampEnd != null)
                        {
                            List<QIMsg> msg = phasectrlPT.qIMsgs.FindAll(x => x.iMsgInd > laodRampEnd.iMsgInd && x.msgType == (MsgType)MsgType.WS_SS_PTMeasurements);
                            // A positive return is used as the iMsgInd of the packet where the
                            // stable operating point was found; zero or below counts as not found
                            // and fails the check.
                            int Imsgind = ObjComm.obj_MPPhelper.IsconsecutiveXCE(VerifyOpeningpoint, out _, out _, msg, 3, 10);
                            if (Imsgind > 0)
                            {
                                VerifyOpeningpoint.UpdateTestResult(TestResult.PASS);
                                QIMsg msg5 = msg.Find(x => x.iMsgInd == Imsgind);
                                if (msg5 != null)
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(VerifyOpeningpoint, msg5, "Power level stable operating point found at " + StaticHelpers.FormatTime((double)msg5.dStartTime));
                                testobj.AddTest(VerifyOpeningpoint);

                                // Averages the Vrect channel over 10 ms (10.0/1000.0 s) starting
                                // at that packet's time; the mapping below marks the same 0.01 s
                                // window.
                                double dVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)Ch_List.CH_VRECT, (double)msg5.dStartTime, 10.0 / 1000.0);
                                VerifyVrect.UpdateTestResult(dVrect >= 13.7 ? TestResult.PASS : TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(VerifyVrect, msg5.GlobalPktIndex, msg5.dStartTime, msg5.dStartTime + 0.01, "Measured Vrect is " + StaticHelpers.FormatVolt(dVrect, Units.AUTO, 3));
                                testobj.AddTest(VerifyVrect);
                                // Prect is Vrect times the 1071 mA load in amps; for example 13.7
                                // V gives 13.7 × 1.071 = 14.67 W and passes the 14.6 W limit,
                                // while 13.6 V gives 14.57 W and fails.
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
                        VerifyOpeningpoint.UpdateTestResult(TestResult.INCONCLUSIVE);
                        VerifyOpeningpoint.UpdateTestDesc("360KHz PTPhase packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(VerifyOpeningpoint);
                    }

                }
                else
                {
                    VerifyComms.UpdateTestResult(TestResult.INCONCLUSIVE);
                    VerifyComms.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(VerifyComms);
                }
            }
            catch(Exception e)
            {
                // Any exception ends validation and is only logged with the test id; checks
                // already added to testobj stay in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()"+ e.ToString());
            }


            return iStatus;
        }
    }
}
