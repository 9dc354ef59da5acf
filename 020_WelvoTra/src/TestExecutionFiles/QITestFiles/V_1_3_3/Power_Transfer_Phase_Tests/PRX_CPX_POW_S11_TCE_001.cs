/*
 * Runs one power-transfer-phase test case and judges the traffic it captured. For a selected case,
 * ExecuteTestcase starts the section test, waits for the Control_Error condition built by
 * AddStatusMsgs, and stores the captured messages as one QIvalidationhelper, all between
 * Start_Service and Stop_Service. ValidateTest must run afterwards. It passes the first stored
 * helper to ValidateSubtest, which counts Control_Error messages in the window returned by
 * GetAttachDetachPairMaxMsgs and adds a count result and a packet-rate result to the case's result
 * object. The constructor sets a static flag on ModuleHelperTPT that the other test classes here
 * also set.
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

    public class PRX_CPX_POW_S11_TCE_001 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_TCE_001()
        {
            // The flag is static on ModuleHelperTPT rather than on this instance, so it is already
            // set when the object is built, before any method here runs.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool operationSuccess = false;
            ObjComm.Start_Service(testCase.TestId, null, false);

            // An unselected case captures nothing, so qIvalidationhelpers stays empty and
            // ValidateTest reports INCONCLUSIVE; the service is still stopped below either way.
            if (testCase.TestResultObject.m_IsSelected)
            {                
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 3, 1);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Getupdatedmsgs is read only after the wait returns, so the helper holds whatever
                // was gathered up to that point.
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
                    // Sends the object's own current verdict back through UpdateTestResult, after
                    // ValidateSubtest has added its sub-results.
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
                // Exceptions are logged and not rethrown, so the result keeps whatever state it
                // had reached before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BUG_REPORT, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
            }
            return operationSuccess;
        }

        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper qiPktData)
        {
            QITestResult testResultA = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer phase", 1);
            QITestResult testResultB = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tinterval for first 100 CE data packets", 2);

            try
            {
                // 100 is both the smallest Control_Error count that gives PASS and the sample
                // count passed to the rate check; 350 is the limit passed to that check.
                int sampleCount = 100;
                int strictCheck = 350;
                List<iMsg> finalrcvdData = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(qiPktData.allmgs);
              
                
                if (finalrcvdData != null)
                {                    
                    List<iMsg> pdataCE = finalrcvdData.FindAll(x =>  x.msgType == MsgType.Control_Error) ?? new List<iMsg>();

                    // Only the count is judged here: 99 packets gives INCONCLUSIVE, and 100 or
                    // more gives PASS.
                    if (pdataCE.Count < sampleCount)//assume first 100 
                    {
                        testResultA.UpdateTestResult(TestResult.INCONCLUSIVE);
                    }
                    else
                    {
                        testResultA.UpdateTestResult(TestResult.PASS);
                    }
                    // The mapping runs from the first packet's start to the last packet's stop.
                    // The Count check keeps First and Last from throwing on an empty list.
                    if (pdataCE.Count > 0) ObjComm.objhelper.UpdateTestResultswithMapping(testResultA, pdataCE.First().GlobalPktIndex, (pdataCE.First().dStartTime), (pdataCE.Last().dStopTime), string.Format("TPT logged {0} CE data packets in Power Transfer phase", pdataCE.Count));
                    else testResultA.UpdateTestDesc("TPT didn't logged CE data packets in Power Transfer phase");


                    testobj.AddTest(testResultA, true);
                    // The rate check gets the whole window, not just pdataCE, along with the two
                    // values set above.
                    ObjComm.objhelper.ValidateCEDataPacketRate(testResultB, finalrcvdData, strictCheck, sampleCount, testCase.m_MeasurementObj);
                    testobj.AddTest(testResultB, true);
                }
                else
                {
                    // With no window, only result A is added and the rate result is not recorded.
                    testResultA.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testResultA.UpdateTestDesc("TPT didn't logged Digital Ping");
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
        /// These overrides do nothing or return true. The real checks live in ValidateSubtest,
        /// whose name differs only in letter case from the ValidateSubTest override.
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
