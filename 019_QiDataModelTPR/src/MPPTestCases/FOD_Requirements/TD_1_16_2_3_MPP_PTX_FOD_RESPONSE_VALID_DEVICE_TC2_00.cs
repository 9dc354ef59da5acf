/*
 * Runs a test of the transmitter's response to a valid receiver during power transfer.
 * ExecuteTestcase sets the advertised potential receive power to 0, runs MPP test case 3 to the
 * power transfer phase with place and remove prompts, and stores the captured messages.
 * ValidateSubtest first finds a null phase containing a Control_Error and the load-end assertion.
 * It then counts consecutive Control_Error messages after that assertion, looks for a later phase
 * carrying a shutdown message to show that power was removed, and checks that no Power Level
 * Advertise packet was answered with an end-power-transfer message. ValidateTest reads the first
 * stored entry, so ExecuteTestcase must run first.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.FOD_Requirements
{
    public class TD_1_16_2_3_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC2_00
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_1_16_2_3_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC2_00()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var _retVal = false;
            // Starts capture with a subsample argument of 1000; Stop_Service below runs whether or
            // not the test is selected.
            ObjComm.Start_Service(testCase.TestId,isubsample:1000);
            if (testCase.TestResultObject.m_IsSelected)
            {
                
                CoilType _CoilType = CoilType.LowerPower;
                //Establish valid power contract

                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(0); //set the potential rx power to 0
                // The fourth argument, false, is passed where other cases pass true; only the
                // first three arguments name the case number, coil and phase.
                ObjComm.startTestCase_MPP(3, _CoilType, MPP_TestCase_Phase._3_Power_Transfer, false);
                ObjComm.Pol_UserInteractions(TestAction.Plcae, CoilType.Upper, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Remove, _CoilType, true, true);
                // Waits for messages with a 180 limit argument before taking the capture.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSelection, _CoilType));
                   
            }
            ObjComm.Stop_Service(testCase.TestId);
            // Always returns false; results live in testCase.TestResultObject.
            return _retVal;
        }
        public bool ValidateTest()
        {
            var _retVal = false;
            //Validate test results  
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            // Always returns false.
            return _retVal;
        }//Validate step

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            var _retVal = false;
            // Exceptions are logged at Info level and swallowed, leaving whatever sub-tests were
            // already added.
            try
            {
                //TD_1_16_2_3 : Target load power
                QITestResult targetload_Test = new QITestResult("TD_1_16_2_3 : Establish communication with BSUT", 1);
                QITestResult targetload_powerTest = new QITestResult("TD_1_16_2_3 : Verify Target load power", 2);
                QITestResult powerRemoval_test = new QITestResult("TD_1_16_2_3 : Verify power signal removal", 3);
                QITestResult plaresponse_Test = new QITestResult("TD_1_16_2_3 : Verify PLA response", 4);
                //Start validation here
                var _360KhzPhse = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, expectedPhase: Phase_Type.Null, ExpectedmsginPhase: MsgType.Control_Error);

                if (_360KhzPhse != null)
                {
                    var msgAssersion_end = QIPktData.FWassersionMsgs.Find(new Predicate<AssersionMsg>(x => x.msgType == MsgType.Assersion_MSTXLOADEND));

                    if (msgAssersion_end != null)
                    {
                        // Keeps only Control_Error messages that come after the assertion. For
                        // example, with the assertion at iMsgInd 40, messages 41 and later are
                        // kept.
                        var ExpectedMsgs = _360KhzPhse.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error && x.iMsgInd > msgAssersion_end.iMsgInd);

                        //Finding the Consecutive XCE messages  
                        var XCEMsg = ObjComm.obj_MPPhelper.IsconsecutiveXCE(targetload_powerTest, out _, out _, ExpectedMsgs, 3, 5);
                        // A positive count sets PASS; otherwise the result stays as the helper
                        // left it. The sub-test is added in both cases.
                        if(XCEMsg>0)
                            targetload_powerTest.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(targetload_powerTest);

                        //Verify power signal removal

                        var PhseTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Unknown, _360KhzPhse.index, ExpectedmsginPhase: MsgType.BC_LD_Shutdown);

                        if (PhseTransferPhase != null)
                        {
                            powerRemoval_test.UpdateTestResult(TestResult.PASS);
                            // The detach time reported is the start time of the first message in
                            // the shutdown phase, formatted in milliseconds.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(powerRemoval_test,PhseTransferPhase.qIMsgs.First(), $"Detach found at {StaticHelpers.FormatTime(PhseTransferPhase.qIMsgs.First().dStartTime, Units.MILLI)}");
                            testobj.AddTest(powerRemoval_test);
                        }
                        else
                        {
                            powerRemoval_test.UpdateTestResult(TestResult.FAIL);
                            powerRemoval_test.UpdateTestDesc("DUT failed to detach after applying offset");
                            testobj.AddTest(powerRemoval_test);
                        }

                        //Verfiy the PLA response

                        var ExpectedMsg_PLA = _360KhzPhse.qIMsgs.FindAll(x => x.msgType == MsgType.PowerLevelAdvertise);

                        // FindAll returns an empty list rather than null when nothing matches, so
                        // the count test decides this branch.
                        if (ExpectedMsg_PLA != null && ExpectedMsg_PLA.Count > 0)
                        {
                            QIMsg Req_pkt = null;
                            // Each PLA packet is checked in order; the first EPT response (FAIL)
                            // or missing response (Error) stops the loop. For example, with three
                            // PLAs answered by normal, normal and EPT, the result goes PASS, PASS,
                            // then FAIL and stops.
                            for (int i = 0; i < ExpectedMsg_PLA.Count; i++)
                            {
                                // Looks up the packet in the phase that responds to this PLA,
                                // using the potential-receive-power element.
                                Req_pkt = ObjComm.obj_MPPhelper.GetQImessageResponse(_360KhzPhse.qIMsgs, ExpectedMsg_PLA[i], MsgDecodedEnum.MPPAdvPotentialRxPower);
                                if (Req_pkt != null)
                                {
                                    if(Req_pkt.msgType ==MsgType.End_Power_Transfer || Req_pkt.msgType == MsgType.EPT_req_MPP)
                                    {
                                        plaresponse_Test.UpdateTestResult(TestResult.FAIL);
                                        plaresponse_Test.UpdateTestDesc($"{Req_pkt.msgType} Response found for PLA packet at {StaticHelpers.FormatTime(Req_pkt.dStartTime, Units.MILLI)}");
                                        break;
                                    }
                                    else
                                        plaresponse_Test.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    plaresponse_Test.UpdateTestResult(TestResult.Error);
                                    plaresponse_Test.UpdateTestDesc($"Response message for PLA packet was not found, Verify sequence and rerun");
                                    break;
                                }
                            }

                            // Req_pkt holds the last response examined. It is null only when the
                            // loop stopped on a missing response, in which case no mapping is
                            // added.
                            if(Req_pkt!=null)
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(plaresponse_Test, Req_pkt.GlobalPktIndex, Req_pkt.dStartTime, Req_pkt.dStopTime, "");
                            testobj.AddTest(plaresponse_Test);

                        }
                        else
                        {
                            plaresponse_Test.UpdateTestResult(TestResult.Error);
                            plaresponse_Test.UpdateTestDesc($"PLA packet was not found, Verify sequence and rerun");
                            testobj.AddTest(plaresponse_Test);
                        }
                    }
                    else
                    {
                        // Without the load-end assertion, none of the load, removal or PLA checks
                        // run; only sub-test 1 is reported.
                        targetload_Test.UpdateTestResult(TestResult.Error);
                        targetload_Test.UpdateTestDesc($"Target load power was not regulated, Verify setup and rerun");
                        testobj.AddTest(targetload_Test);
                    }
                }
                else
                {
                    // No null phase with a Control_Error was found, so only sub-test 1 is
                    // reported, as Error.
                    targetload_Test.UpdateTestResult(TestResult.Error);
                    targetload_Test.UpdateTestDesc($"360KHz sequence Power transfer phase was not found verify setup and rerun");
                    testobj.AddTest(targetload_Test);
                }

            }

            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex); }
            // Always returns false.
            return _retVal;
        }//ValidateSubtest

    }//class TD_1_16_2_3_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC2_00
}//namespace
