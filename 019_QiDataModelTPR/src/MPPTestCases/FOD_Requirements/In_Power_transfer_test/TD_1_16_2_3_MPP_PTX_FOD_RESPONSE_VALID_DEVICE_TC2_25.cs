/*
 * Runs one MPP foreign-object-detection scenario with 25 passed to
 * configureMPP_LoadForPTXPotentialPower, then grades the captured Qi messages. ExecuteTestcase
 * starts the service, starts the MPP sequence, takes a baseline, places the coil, waits for
 * messages, and keeps the capture as a single QIvalidationhelper. ValidateTest then hands that
 * helper to ValidateSubtest. ValidateSubtest checks modulation after the SetTargetLoad assertion,
 * the absence of a retract-power-signal phase, and responses to power loss accounting packets.
 * Results travel only through QITestResult objects added to the test's result object; the bool
 * returns stay false throughout.
 */
namespace QiDataModelTPR.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    using AppFrameWork;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class TD_1_16_2_3_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC2_25 : iTestCase
    {
        #region "Test Infrastructure"

        // These properties are required for the execution of a testcase
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// testCase must be set before either ExecuteTestcase or ValidateTest, because both read it
        /// without a null check.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read at index 0 by ValidateTest. A repeated
        /// ExecuteTestcase appends a second capture that is never validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Starts with an empty helper list, so validating before executing adds no results.
        /// </summary>
        public TD_1_16_2_3_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC2_25()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        /// <summary>
        /// This is the first method that Auto QA will call to execute your testcase.         
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetValue = false;
            // Stop_Service is reached whether or not the sub-test is selected, but only if nothing
            // in between throws.
            ObjComm.Start_Service(testCase.TestId);
            //Execute Subtest 1
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil is passed to startTestCase_MPP, to the place action and to the
                // helper.
                CoilType coil = CoilType.PTx_60ma_60cm;
                StatusMessage smsg;
                // Start the Sub-test
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(25);
                ObjComm.startTestCase_MPP(3, coil, MPP_TestCase_Phase.QI_60KHz);

                // Step2: Enter Baseline
                ObjComm.Pol_UserInteractions(TestAction.fw_EnterBaseline, CoilType.PRU_Base);

                //Step3:  Place MPP coil 
                ObjComm.Pol_UserInteractions(TestAction.fw_Place, coil);
                // The status message is created empty and is not read again here; the captured
                // messages are collected only after waitforvalidMsgs returns.
                smsg = new StatusMessage(new List<StatusMessageElement>(), 0);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, smsg);
                // Step 6: Collect all the messages
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest1, coil));

            }

            ObjComm.Stop_Service(testCase.TestId);
            // No path sets bRetValue, so this returns false.
            return bRetValue;
        }

        public bool ValidateTest()
        {
            bool bRetValue = false;
            // Skipped when the sub-test was not selected in ExecuteTestcase.
            if (qIvalidationhelpers.Count > 0)
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return bRetValue;
        }
        /// <summary>
        /// testResult1 appears alone when the power phase or the SetTargetLoad assertion is
        /// missing. Otherwise results 2, 3 and 4 are added in that order.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bRetValue = false;
            try
            {                
                QITestResult testResult1 = new QITestResult("TD_1_16_2_3 : Establish communication with BSUT", 1);
                QITestResult testResult2 = new QITestResult("TD_1_16_2_3 : Verify Target load power", 2);
                QITestResult testResult3 = new QITestResult("TD_1_16_2_3 : Verify power signal removal", 3);
                QITestResult testResult4 = new QITestResult("TD_1_16_2_3 : Verify PLA response", 4);
                // The power phase's index becomes the starting point for the retract-phase search
                // further down.
                QIPhaseControl power_Class = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.TargetLoadPowerModulationMSG);
                if (power_Class != null)
                {
                    // Uses the first SetTargetLoad assertion only; its iMsgInd is the lower bound
                    // for modulation messages.
                    AssersionMsg msgLOadEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.SetTargetLoad);
                    if (msgLOadEnd != null)
                    {
                        // Strictly greater. For example, if SetTargetLoad has iMsgInd 12 and
                        // modulation messages sit at 10, 12 and 15, only 15 is kept.
                        List<QIMsg> moduationMsgs = power_Class.qIMsgs.FindAll(x => x.msgType == MsgType.TargetLoadPowerModulationMSG && x.iMsgInd > msgLOadEnd.iMsgInd);
                        // IsconsecutiveXCE may write to testResult2 directly. A status above zero
                        // overrides it with FAIL, and both out values are ignored.
                        int status = ObjComm.obj_MPPhelper.IsconsecutiveXCE(testResult2, out _, out _, moduationMsgs, 3, 5);
                        if (status > 0)
                            testResult2.UpdateTestResult(TestResult.FAIL);

                        testobj.AddTest(testResult2);

                        // A retract phase found after the power phase means FAIL for testResult3;
                        // none found means PASS.
                        QIPhaseControl DetachClass = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.RetractPowerSignal, power_Class.index,0, MsgType.ETSIObjectDetectionStatusMSG);
                        if (DetachClass != null)
                        { 
                            testResult3.UpdateTestResult(TestResult.FAIL);
                            // An empty DetachClass.qIMsgs makes First() throw, which the catch
                            // logs, leaving testResult3 and testResult4 unadded.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult3,DetachClass.qIMsgs.First(), "Detach found at " + DetachClass.qIMsgs.First().dStartTime.FormatTime( Units.MILLI));
                            testobj.AddTest(testResult3);

                        }
                        else
                        {
                            testResult3.UpdateTestResult(TestResult.PASS);
                            testResult3.UpdateTestDesc("DUT failed to detach after applying offset");
                            testobj.AddTest(testResult3);
                        }

                        // Only the power phase's messages are searched for PLA packets.
                        List<QIMsg> PLAMsgs = power_Class.qIMsgs.FindAll(x => x.msgType == MsgType.Power_Loss_Accounting);
                        if (PLAMsgs != null && PLAMsgs.Count > 0)
                        {
                            QIMsg plamsg = null;
                            // An ACK or NAK response gives PASS and ends the loop, another
                            // response type gives FAIL and tries the next packet, and a missing
                            // response gives Info_11 and ends the loop. Example: FAIL on packet
                            // one, then no response on packet two, ends as Info_11.
                            for (int i = 0; i < PLAMsgs.Count; i++)
                            {
                                plamsg = ObjComm.obj_MPPhelper.GetQImessageResponse(power_Class.qIMsgs, PLAMsgs[i], MsgDecodedEnum.CE);
                                if (plamsg != null)
                                {
                                    if (plamsg.msgType == MsgType.DataReceivedACK || plamsg.msgType == MsgType.DataReceivedNAK)
                                    {
                                        testResult4.UpdateTestResult(TestResult.PASS);
                                        testResult4.UpdateTestDesc(string.Format("{0} Response found for PLA packet at {1}", plamsg.msgType, plamsg.dStartTime.FormatTime(Units.MILLI)));
                                        break;

                                    }
                                    else
                                        testResult4.UpdateTestResult(TestResult.FAIL);
                                }
                                else
                                {
                                    testResult4.UpdateTestResult(TestResult.Info_11);
                                    testResult4.UpdateTestDesc("Response message for PLA packet was not found, Verify sequence and rerun");
                                    break;
                                }
                            }
                            // After the loop plamsg is the last response looked at. It is null
                            // only after the Info_11 break, in which case no mapping is made.
                            if (plamsg != null)
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult4, plamsg.GlobalPktIndex, plamsg.dStartTime, plamsg.dStopTime);
                            testobj.AddTest(testResult4);

                        }
                        else
                        {
                            // FindAll never returns null, so this branch runs when the list is
                            // empty.
                            testResult4.UpdateTestResult(TestResult.Info_11);
                            testResult4.UpdateTestDesc("PLA packet was not found, Verify sequence and rerun");
                            testobj.AddTest(testResult4);
                        }
                    }
                    else
                    {
                        // Checks 2 to 4 are skipped here.
                        testResult1.UpdateTestResult(TestResult.Info_11);
                        testResult1.UpdateTestDesc("Target load power was not regulated, Verify setup and rerun");
                        testobj.AddTest(testResult1);

                    }
                }
                else
                {
                    testResult1.UpdateTestResult(TestResult.Info_11);
                    testResult1.UpdateTestDesc("360KHz sequence Power transfer phase was not found verify setup and rerun");
                    testobj.AddTest(testResult1);
                    
                }


            }
            catch (Exception exp)
            {
                // Logged and swallowed; anything already added to testobj remains.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + exp); ;
            }
            return bRetValue;
        }


    }

}
