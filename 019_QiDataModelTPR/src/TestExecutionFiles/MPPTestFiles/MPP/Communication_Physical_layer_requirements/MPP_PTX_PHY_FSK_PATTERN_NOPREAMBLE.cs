/*
 * Runs an MPP test with an extra capture configuration and checks that the PTx's FSK responses
 * carry no preamble. ExecuteTestcase stores the capture in qIvalidationhelpers, and ValidateTest
 * passes the first entry to ValidateSubTest along with the test's result object. ValidateSubTest
 * follows a chain of phase lookups, each starting from the index of the phase before it. The chain
 * runs from the 128 kHz power transfer phase with the LDO-enable packet, to the
 * identification/configuration phase with the identify packet and its response, to the power
 * transfer phase with the negotiation config packet. It then takes the downlinks from a 15-second
 * window after the identity assertion. It checks preamble counts on MPP-type responses and grades
 * Ntotal and Npass, adding each step's result to the result object. A missing link fails only that
 * step, and the checks after it are skipped.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Linq;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    public class MPP_PTX_PHY_FSK_PATTERN_NOPREAMBLE : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            
        }

        public override bool PreValidationCheck()
        {
            
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bResult = false;

            // Start_Service and Stop_Service bracket the run; Stop_Service is reached even when
            // the test case is not selected.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType phasecoiltype = CoilType.multimodecoil;

                ObjComm.startTestCase_MPP(8, phasecoiltype, MPP_TestCase_Phase.MPP_Currentlimit_Phase, true, true, null, 0, 0, false, true);

                ObjComm.Pol_UserInteractions(TestAction.TryAigainIfFail);
                ObjComm.Pol_UserInteractions(TestAction.Ok, phasecoiltype);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
                // The capture is stored as subtest 1; ValidateTest uses only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.SubTest_1,phasecoiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bResult;
        }

        public override bool ValidateTest()
        {
            var bresult = false;
            // No stored capture means ExecuteTestcase did not run or was not selected, so the test
            // fails with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bresult;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            var bResult = false;
            try
            {
                // Several of these results share a section ID; each is added only on the branch
                // that reports it.
                QITestResult Verify128kHzPTPhase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify 128kHz_PT_Phase", (int)sectionID.preambleisnotdetected_1);
                QITestResult ValidatePTx360 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx begins 360kHz", (int)sectionID.preambleisnotdetected_2);
                QITestResult PreambleNotDetected = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify FSK response patterns in configuration phase.", (int)sectionID.preambleisnotdetected_2);
                QITestResult ValidateResponsepattern = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify FSK Response Patterns in power transfer phase", (int)sectionID.preambleisnotdetected_2);
                QITestResult MPPresponsepass = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify MPPResponsepass", (int)sectionID.preambleisnotdetected_3);
                QITestResult Ntotalcount = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Calculate Ntotal", (int)sectionID.preambleisnotdetected_4);
                QITestResult Npasscount = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Calculate Npass", (int)sectionID.preambleisnotdetected_5);


                //Verify 128kHz_PT_Phase
                QIPhaseControl qIPhase_PT128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.ldoenablepacket); //Sending LDO Enable packet  
                if (qIPhase_PT128 != null)
                {
                    System.Collections.Generic.List<QIMsg> FSKResponses = new System.Collections.Generic.List<QIMsg>();

                    //Verify PTx begins 360kHz
                    QIPhaseControl qIPhase_PT360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIPhase_PT128.index, 0, MsgType.xceidentify);
                    // The identification/configuration phase is searched starting from the index
                    // of the 128 kHz phase, so it must follow it in the capture.
                    if (qIPhase_PT360 != null)
                    {
                        AppFrameWork.QIMsg negpkt = qIPhase_PT360.qIMsgs.Find(x => x.msgType == MsgType.xceidentify);
                        if (negpkt != null)
                        {
                            // Looks for the PTx response to the identify packet; when found, it
                            // becomes the first entry of FSKResponses and the configuration-phase
                            // check passes.
                            QIMsg confresp = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, negpkt, MsgDecodedEnum.MPP_HI_NEGO_RTR);
                            if (confresp != null)
                            {
                                PreambleNotDetected.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PreambleNotDetected, confresp, $"FSK response was found at " + StaticHelpers.FormatTime(confresp.dStartTime, Units.MILLI));
                                FSKResponses.Add(confresp);
                            }
                            else
                            {
                                PreambleNotDetected.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PreambleNotDetected, negpkt, "");
                                PreambleNotDetected.UpdateTestDesc($"Expected FSK response message for configuration packet is not found. Verify setup and rerun");
                            }
                        }
                        else
                        {
                            PreambleNotDetected.UpdateTestResult(TestResult.FAIL);
                            PreambleNotDetected.UpdateTestDesc($"Configuartion packet was not found. Verify setup and rerun");
                        }
                        // The configuration-phase result is added whether it passed or failed, and
                        // the power transfer checks continue either way.
                        testobj.AddTest(PreambleNotDetected);

                        QIPhaseControl qIPhase_PT360negpkt = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhase_PT360.index, 0, MsgType.negconfigpacket); //Sending Neg config packet  
                        if (qIPhase_PT360negpkt != null)
                        {
                            //Validate response pattern                            

                            AssersionMsg xceIdeal = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_PT360negpkt.qIMsgs.First().iMsgInd && x.msgType == MsgType.xceIdentityPkt);
                            if (xceIdeal != null)
                            {
                                // Keeps downlinks after the assertion that start no later than 15
                                // after its start time. For example, an assertion at 42.0 gives a
                                // window ending at 57.0.
                                var powerTransfer = qIPhase_PT360negpkt.qIMsgs.FindAll(x => x.iMsgInd > xceIdeal.iMsgInd && x.msgCategory == MsgCategory.Downlink && x.dStartTime <= xceIdeal.dStartTime + 15);//Powertransfer phase message
                                if (powerTransfer.Count > 0)
                                {
                                    ValidateResponsepattern.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ValidateResponsepattern, xceIdeal.GlobalPktIndex, xceIdeal.dStartTime, xceIdeal.dStartTime + 15, $"FSK response after power stabilization for 15 seconds");
                                    testobj.AddTest(ValidateResponsepattern);

                                    FSKResponses.AddRange(powerTransfer);

                                    // Only downlinks of the MPP command, negotiation, RTR,
                                    // HI_NEGO_RTR and NAK types are checked for a preamble.
                                    var fskresps = FSKResponses.FindAll(x => x.msgCategory == MsgCategory.Downlink && (x.msgType == MsgType.MPPCMD || x.msgType == MsgType.MPPNeg || x.msgType == MsgType.MPPRTR || x.msgType == MsgType.MPP_HI_NEGO_RTR || x.msgType == MsgType.MPPNak));

                                    bool preamblefound = false;
                                    QIMsg qim = null;
                                    int preamcount = 0;
                                    // Any response with a non-zero preamble count fails the check.
                                    // qim ends as the last such response and preamcount as their
                                    // number.
                                    foreach (var msg in fskresps)
                                    {
                                        if (msg.PreambleCount != 0)
                                        {
                                            preamblefound = true;
                                            qim = msg;
                                            preamcount++;
                                        }
                                    }

                                    MPPresponsepass.UpdateTestResult(preamblefound?TestResult.FAIL: TestResult.PASS);
                                    if (preamblefound)
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPPresponsepass, qim, $"FSK response pattern with incorrect preamble count is {preamcount}");
                                    else
                                    {
                                        MPPresponsepass.UpdateTestDesc($"FSK response pattern with incorrect preamble count is {preamcount}");
                                        // No window is mapped when none of the responses has an
                                        // MPP type.
                                        if (fskresps.Count > 0)
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPPresponsepass, fskresps.First().GlobalPktIndex, fskresps.First().dStartTime, fskresps.Last().dStartTime);
                                    }
                                    testobj.AddTest(MPPresponsepass);

                                    // Ntotal counts the configuration response, if found, plus
                                    // every power transfer downlink; it needs at least 2 to pass.
                                    // First and Last are used here because powerTransfer holds at
                                    // least one message.
                                    Ntotalcount.UpdateTestResult(FSKResponses.Count > 1 ? TestResult.PASS : TestResult.FAIL);
                                    Ntotalcount.UpdateTestDesc($"Ntotal count is {FSKResponses.Count} , Limit[Ntotal ≥ 2]");
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Ntotalcount, FSKResponses.First().GlobalPktIndex, FSKResponses.First().dStartTime, FSKResponses.Last().dStartTime);
                                    testobj.AddTest(Ntotalcount);

                                    // The threshold is floor(Ntotal × 95/100.0), raised to 1 if
                                    // lower. For example, Ntotal 10 gives 9, Ntotal 3 gives
                                    // floor(2.85) = 2, and Ntotal 1 gives 0, which becomes 1.
                                    // Npass is the number of MPP-type responses.
                                    int minpasscount = (int)Math.Floor(FSKResponses.Count * 95 / 100.0);
                                    if (minpasscount < 1)
                                        minpasscount = 1;
                                    Npasscount.UpdateTestResult(fskresps.Count >= minpasscount ? TestResult.PASS : TestResult.FAIL);
                                    Npasscount.UpdateTestDesc($"Npass count is {fskresps.Count} , Limit[Npass ≥ max( floor(Ntotal * 95%), 1 )]");
                                    if (fskresps.Count > 0)
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Npasscount, fskresps.First().GlobalPktIndex, fskresps.First().dStartTime, fskresps.Last().dStartTime);
                                    testobj.AddTest(Npasscount);
                                }
                                else
                                {
                                    // Reached when no downlink falls inside the 15-second window
                                    // after the identity assertion.
                                    ValidateResponsepattern.UpdateTestResult(TestResult.FAIL);
                                    ValidateResponsepattern.UpdateTestDesc("PTX Response pattern was not found after stabilized power level , Verify setup and rerun");
                                    testobj.AddTest(ValidateResponsepattern);
                                }
                            }
                            else
                            {
                                ValidateResponsepattern.UpdateTestResult(TestResult.FAIL);
                                ValidateResponsepattern.UpdateTestDesc("Power not stabilized, Verify setup and rerun");
                                testobj.AddTest(ValidateResponsepattern);
                            }
                        }
                        else
                        {
                            ValidateResponsepattern.UpdateTestResult(TestResult.FAIL);
                            ValidateResponsepattern.UpdateTestDesc(" 360kHz Power transfer phase sequence not found, verify setup and rerun");
                            testobj.AddTest(ValidateResponsepattern);
                        }
                    }
                    else
                    {
                        ValidatePTx360.UpdateTestResult(TestResult.FAIL);
                        ValidatePTx360.UpdateTestDesc(" 360kHz ID phase not found, verify setup and rerun");
                        testobj.AddTest(ValidatePTx360);
                    }
                }
                else
                {
                    Verify128kHzPTPhase.UpdateTestResult(TestResult.FAIL);
                    Verify128kHzPTPhase.UpdateTestDesc(" 128kHz Power transfer phase not found, verify setup and rerun");
                    testobj.AddTest(Verify128kHzPTPhase);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged; results already added to testobj remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId} --> ValidateSubtest(){ex}");
            }
            return bResult;
        }
    }
}
