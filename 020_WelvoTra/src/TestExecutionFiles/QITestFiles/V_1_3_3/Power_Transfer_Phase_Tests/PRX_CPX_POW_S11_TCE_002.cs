/*
 * Runs one power-transfer-phase test case that needs at least 200 Control_Error packets.
 * ExecuteTestcase starts the section test, waits for the condition from AddStatusMsgs, and stores
 * one QIvalidationhelper between Start_Service and Stop_Service. ValidateTest, called later,
 * passes the first stored helper to ValidateSubtest, which filters the attach/detach window to
 * Control-category Control_Error messages. It then records a count result and a rate result with a
 * 700 limit. The structure matches the 100-packet variant except that an empty packet list gets
 * its own branch, and in that branch the rate check is skipped.
 */
namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    using AppFrameWork;
    using ElteNor;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    public class PRX_CPX_POW_S11_TCE_002 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_TCE_002()
        {
            // The static ModuleHelperTPT flag is set on construction, so it is in place before
            // ExecuteTestcase runs.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool operationSuccess = false;
            ObjComm.Start_Service(testCase.TestId, null, false);

            // When the case is not selected, no helper is stored and ValidateTest falls into its
            // INCONCLUSIVE branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                
                // Only the middle argument differs from the other test classes here; the section
                // and last argument are the same.
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 27, 1);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Building the helper after the wait means it contains only messages gathered by
                // the time the wait returned.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, testCase.TestResultObject.TestCoilType));
            }
            
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return operationSuccess;
        }

        public override bool ValidateTest()
        {
            bool operationSuccess = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Sends the object's own verdict back through UpdateTestResult once the
                    // sub-results are attached.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception exp)
            {
                // The exception is only logged, so a failure part-way leaves a partly filled
                // result object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BUG_REPORT, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
            }
            return operationSuccess;
        }

        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper qiPktData)
        {
            QITestResult testResultA = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify 200 CE packets received ", 1);
            QITestResult testResultB = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify 95% of CE packets satisfies tinterval <= 700 ms ", 2);

            try
            {
                // 200 is the least packet count for PASS and the sample count for the rate check;
                // 700 matches the tinterval limit named in result B's title.
                int sampleCount = 200;
                int strictCheck = 700;
                List<iMsg> finalrcvdData = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(qiPktData.allmgs);
                              
                if (finalrcvdData != null)
                {                    
                    // Both category and type must match, unlike the type-only filter used by the
                    // 100-packet variants.
                    List<iMsg> pdataCE = finalrcvdData.FindAll(x => x.msgCategory == MsgCategory.Control && x.msgType == MsgType.Control_Error);
                   
                    // Testing for an empty list first lets the code below call First and Last
                    // without a check.
                    if (pdataCE.Count > 0)
                    {
                        // For example, 150 packets gives INCONCLUSIVE and 200 or 250 gives PASS;
                        // the rate result is recorded in both cases.
                        if (pdataCE.Count < sampleCount)
                        {
                            testResultA.UpdateTestResult(TestResult.INCONCLUSIVE);
                        }
                        else
                        {
                            testResultA.UpdateTestResult(TestResult.PASS);
                        }
                        // The mapping covers the span from the first packet's start time to the
                        // last packet's stop time.
                        ObjComm.objhelper.UpdateTestResultswithMapping(testResultA, pdataCE.First().GlobalPktIndex, (pdataCE.First().dStartTime), (pdataCE.Last().dStopTime), string.Format("TPT logged {0} CE data packets in Power Transfer phase", pdataCE.Count));
                        
                        testobj.AddTest(testResultA, true);
                        // The rate check is given the full window, not the filtered list.
                        ObjComm.objhelper.ValidateCEDataPacketRate(testResultB, finalrcvdData, strictCheck, sampleCount, testCase.m_MeasurementObj);
                        
                        testobj.AddTest(testResultB, true);
                    }
                    else
                    {
                        // With no Control_Error packets, result B is never created as a
                        // sub-result.
                        testResultA.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testResultA.UpdateTestDesc("PRx didn't send CE packets");
                        testobj.AddTest(testResultA, true);
                    }
                }
                else
                {
                    // A null window means GetAttachDetachPairMaxMsgs found nothing to validate;
                    // only result A is added.
                    testResultA.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testResultA.UpdateTestDesc("PRx failed to log Digital Ping");
                    testobj.AddTest(testResultA, true);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BUG_REPORT, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsges = new List<StatusMessageElement>();
            StatusMessageElement DigitalSignal1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.CHECK_NOT_ENOUGH_MESSAGES);
            DigitalSignal1.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            DigitalSignal1.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            statusMsges.Add(DigitalSignal1);
            return new StatusMessage(statusMsges, 1);
        }
        /// <summary>
        /// These overrides are empty. ValidateTest calls the ValidateSubtest method above, not the
        /// ValidateSubTest override.
        /// </summary>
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
    }
}
