/*
 * Runs sub-test 38 and checks that the unit logged at least ten Power_Transmitter_Capability
 * packets during the power transfer phase. ExecuteTestcase captures the traffic into
 * qIvalidationhelpers, and ValidateTest sends the first entry to ValidateSubtest, which adds one
 * sub-result. When too few capability packets appear, the number of tester capability responses
 * decides between FAIL and Warning.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class PRX_CPX_POW_S15_CAP_001 : TCExecutionAbstract
    {
        #region CONSTRUCTOR
        public PRX_CPX_POW_S15_CAP_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion
        #region Execution
        public override bool ExecuteTestcase()
        {
            bool executionSuccess = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Unlike the renegotiation test, the sub-test id here is fixed at 1 and the wait
                // is a single ten-minute delay.
                ObjComm.startTestCase_V201(SectionID_V201.secPhysicalLayer, 38, 1, CoilType.BPP);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CMP_NONE, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            return executionSuccess;
        }

      
        #endregion

        #region Validate Test
        public override bool ValidateTest()
        {
            // flag is never set, so this returns false; the verdict is written on
            // testCase.TestResultObject.
            bool flag = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject,qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }
        #endregion

        #region ValidateSubTest

        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify TPT logged 10 CAP data packet", 1);
            try
            {
                // Only packets of this type that are logged in the POW phase count, so capability
                // packets from any other phase are left out.
                List<QIMsg> capmsgs = QiPktData.qIMsgs.FindAll(s => s.msgType == MsgType.Power_Transmitter_Capability && s.phaseType == Phase_Type.POW);
                if (capmsgs.Count >= 10)
                {
                    // The mapping spans the first ten packets, from the start of the 1st to the
                    // stop of the 10th, even when more were logged.
                    capmsgs = capmsgs.GetRange(0, 10);
                    test1.UpdateTestResult(TestResult.PASS);
                    test1.UpdateTestDesc("TPT transmitted 10 CAP data packets");
                    ModuleHelperTPT.Map_TestResult_Index_Timing(test1, capmsgs.First().GlobalPktIndex, capmsgs.First().dStartTime, capmsgs.Last().dStopTime);
                }
                else
                {
                    List<QIMsg> qIMsg = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.msgCapabilityResponse);
                    // Fewer than 50 capability responses means the tester did not send enough, so
                    // the case fails. With none at all, only the description is set and no packet
                    // is mapped.
                    if (qIMsg.Count < 50)
                    {
                        if (qIMsg.Count > 0)
                            ObjComm.objhelper.UpdateTestResultswithMapping(test1, qIMsg.First(), "Tester failed to send 50 ATN Response Patterns");
                        else
                            test1.UpdateTestDesc("Tester failed to send ATN Response");
                        test1.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                    {
                        // With 50 or more responses the shortfall is treated as the unit's and
                        // marked as a Warning: 4 CAP packets and 60 responses report "only 4".
                        test1.UpdateTestResult(TestResult.Warning);
                        ObjComm.objhelper.UpdateTestResultswithMapping(test1, qIMsg.First(), string.Format("TPT transmitted only {0} CAP data packets", capmsgs.Count));
                    }
                }
                // test1 is added on every path that does not throw.
                testobj.AddTest(test1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex) ?? "");
            }
        }
        #endregion

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> status = new List<StatusMessageElement>();
            return new StatusMessage(status, 1);
        }

        #region InlineValidation
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        #endregion
    }
}
