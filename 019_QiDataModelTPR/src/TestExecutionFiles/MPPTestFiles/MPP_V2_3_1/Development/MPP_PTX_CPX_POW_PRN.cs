/*
 * Runs an MPP 25W active-phase test on the PTx HPM coil and then checks how the receiver reacts to
 * the first request packet that got a response. ExecuteTestcase captures the traffic into
 * qIvalidationhelpers. ValidateTest passes the first capture to ValidateSubTest, or marks the test
 * INCONCLUSIVE if nothing was captured. ValidateSubTest finds the power transfer phase and locates
 * the first msg_type_request that has an SDSR response. It then compares an average measured on
 * channel 2 after that request with one taken just before it, moving the later window when a Power
 * Control Hold-off packet is present.
 */
using System;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Development
{
    public class MPP_PTX_CPX_POW_PRN : TCExecutionAbstract
    {
        public MPP_PTX_CPX_POW_PRN() : base() { }

        public override void PreExecutionCheck()
        { }

        public override bool PreValidationCheck()
        { return (true); }

        public override bool ExecuteTestcase()
        {
            bool IsTCExecuted = (false);
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType eTestCoil = CoilType.PTxHPM;

                // All twelve arguments are positional and passed as they stand; the call starts
                // the 25W variant in its active phase.
                ObjComm.startTestCase_MPP_25W(1, eTestCoil, MPP_TestCase_Phase_25W.MPP_25W_ActivePhase, true, true, null, 0, 0, false, true, -1, false);


                ObjComm.Pol_UserInteractions(TestAction.UpdateCouplingCoil, CoilType.PRx15W);
                ObjComm.Pol_UserInteractions(TestAction.UpdateTestCoil, eTestCoil);
                // This waits longer than the cloak test's 180, using the same first argument and
                // firmware update counter.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), eTestCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return IsTCExecuted;
        }

        public override bool ValidateTest()
        {
            bool IsTCExecuted = (false);
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once ValidateSubTest has added its sub-results, the object's current TestResult
                // is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return IsTCExecuted;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool IsValidSubTest = (false);
            // These values are offsets added to message timestamps to place the two averaging
            // windows. before_sp0 can later be replaced by a hold-off time.
            double ticktime = 0.021;
            double before_sp0 = 0.005;
            double after_sp0 = 0.020;
            QIMsg sp0 = null;
            QIMsg SP0RSP = null;
            bool Isholdoff = false; double maxholdofftime = 0;
            // These two sub-results are numbered 2 and 3. The second one is only added when a
            // request with a response is found.
            QITestResult SP0TR1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : verify SP0 response", 2);
            QITestResult SP0TR2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : verify Uro", 3);

            try
            {
                // The helper looks for the power transfer phase that contains msg_type_request
                // packets. A null result means no such phase was decoded, and only SP0TR1 is
                // reported, as INCONCLUSIVE.
                var ptPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.msg_type_request);
                if (ptPhase == null)
                {
                    SP0TR1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    SP0TR1.UpdateTestDesc("Power Transfer Phase not found. Verify setup and rerun.");
                    testobj.AddTest(SP0TR1);
                }
                else
                {
                    // If the phase holds no request packets, neither sub-result is added to
                    // testobj.
                    var SP0values = ptPhase.qIMsgs.Where(x => x.msgType == MsgType.msg_type_request).ToList();
                    if (SP0values != null && SP0values.Count > 0)
                    {
                        // The first request that has an SDSR response is kept, and the loop stops
                        // there. Later requests are not looked at.
                        foreach (var sp0val in SP0values)
                        {
                            var sp0rsp = ObjComm.obj_MPPhelper.GetQImessageResponse(ptPhase.qIMsgs, sp0val, MsgDecodedEnum.SDSR_VALUE);
                            if (sp0rsp != null)
                            {
                                sp0 = sp0val;
                                SP0RSP = sp0rsp;
                                break;
                            }
                        }
                        (bool Isholdoff, double maxholdofftime) end = PowecontrolHoldoffcheck(QiPktData);
                        Isholdoff = end.Isholdoff;
                        maxholdofftime = end.maxholdofftime;
                        if (sp0 != null)
                        {
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SP0TR1, SP0RSP, "SP0 response found");
                            SP0TR1.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(SP0TR1);
                            if (Isholdoff)
                            {
                                // A decoded hold-off time replaces the default 0.005 margin, which
                                // moves the after-window start further past the request.
                                before_sp0 = maxholdofftime;
                            }
                            // Worked example: if sp0.dStopTime is 1.000, then 1.000 + 0.021 +
                            // 0.005 gives 1.026. If sp0.dStartTime is 0.990, startTime is 0.980,
                            // with a 0.002 window length for the earlier average.
                            double endtimestamp = sp0.dStopTime + ticktime + before_sp0;
                            double startTime = sp0.dStartTime - 0.010;
                            double duration = 0.002;
                            // The comparison below uses the out value Urx_avgafsp0 from this call,
                            // while the earlier window is read with the shorter overload.
                            double valafsp0 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, endtimestamp, after_sp0, out double avgAfterSP0, out double Urx_avgafsp0);
                            double avgbefsp0 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, startTime, duration);
                            // The test passes only if the later average is strictly lower. Equal
                            // values fall to FAIL.
                            if (Urx_avgafsp0 < avgbefsp0)
                            {
                                SP0TR2.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SP0TR2, SP0RSP.GlobalPktIndex, startTime, endtimestamp, $"Measured Uro after SP0 {Urx_avgafsp0}V and before SP0 {avgbefsp0}V");
                                testobj.AddTest(SP0TR2);
                            }
                            else
                            {
                                SP0TR2.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SP0TR2, SP0RSP.GlobalPktIndex, startTime, endtimestamp, $"Measured Uro after SP0 {Urx_avgafsp0}V and before SP0 {avgbefsp0}V");
                                testobj.AddTest(SP0TR2);
                            }

                        }
                        else
                        {
                            // Request packets were found, but none had an SDSR response.
                            SP0TR1.UpdateTestResult(TestResult.FAIL);
                            SP0TR1.UpdateTestDesc("SP0 response not found.");
                            testobj.AddTest(SP0TR1);
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed. Sub-results added before the failure stay
                // in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + e);
            }
            return IsValidSubTest;
        }

        /// <summary>
        /// Returns true with the decoded hold-off time of the first Power Control Hold-off packet
        /// found, skipping null entries. Returns (false, 0) when no such packet exists.
        /// </summary>
        private (bool Isholdoff, double maxholdofftime) PowecontrolHoldoffcheck(QIvalidationhelper QiPktData)
        {
            foreach (var item in QiPktData.qIMsgs)
            {
                if (item != null)
                {
                    if (item.msgType == MsgType.Power_Control_Hold_off)
                    {
                        double holdofftime = ObjComm.obj_MPPhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Power_Control_Hold_Off_Time).DecodedVal;
                        return (true, holdofftime);
                    }
                }
            }
            return (false, 0);
        }
    }
}
