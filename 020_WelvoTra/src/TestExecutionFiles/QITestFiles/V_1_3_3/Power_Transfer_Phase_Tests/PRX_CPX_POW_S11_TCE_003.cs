/*
 * Runs one power-transfer-phase test case with three checks on the captured window.
 * ExecuteTestcase starts the section test, waits for a Control_Error packet, and stores one
 * QIvalidationhelper between Start_Service and Stop_Service. ValidateTest later passes the first
 * stored helper to ValidateSubtest. ValidateSubtest first uses ValidateFSKResponse to find Attach,
 * ADT-set and DigitalSignal_Ping messages and to count those followed by a Data_Link message, then
 * checks that at least 100 Control_Error packets were logged, then runs the rate check with a 350
 * limit. The three sub-results are added in that order, and only when a window exists.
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

    public class PRX_CPX_POW_S11_TCE_003 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_TCE_003()
        {
            // The static flag on ModuleHelperTPT is set as soon as the object exists.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool operationSuccess = false;
            ObjComm.Start_Service(testCase.TestId, null, false);

            // If the case is not selected, no helper is stored and ValidateTest reports
            // INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 28, 1);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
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
                    // Sends the object's current verdict back through UpdateTestResult after the
                    // three sub-results are added.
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
                // Errors are logged only, so any sub-results added before the throw stay on the
                // result object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BUG_REPORT, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
            }
            return operationSuccess;
        }

        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper qiPktData)
        {
            //Do not respond to ADC, ADT and DSR received 


            QITestResult testCaseA = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Do not respond ADC, ADT and DSR ");

            // Results testCaseA and testResultA are built without the index argument that result B
            // receives.
            QITestResult testResultA = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify 100 CE packets received ");

            QITestResult testResultB = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify 95% of CE packets satisfies tinterval <= 350 ms", 2);

            try
            {
                // 100 is the least Control_Error count for PASS and the sample count for the rate
                // check; 350 is the limit passed to that check.
                int sampleCount = 100;
                int strictCheck = 350;
                List<iMsg> finalrcvdData = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(qiPktData.allmgs);
                if (finalrcvdData != null)
                {
                    List<iMsg> LstADTADC;

                    // LstADTADC receives every flagged message; responseCount counts only those
                    // followed by a Data_Link message.
                    var responseCount = ValidateFSKResponse(finalrcvdData, out LstADTADC);
                    // Even one response gives INCONCLUSIVE, not FAIL; zero gives PASS.
                    if (responseCount > 0)
                    {
                       testCaseA.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testCaseA.UpdateTestDesc("TPT Responded to ADC, ADT and DSR packets");
                    }
                    else
                    {
                        testCaseA.UpdateTestResult(TestResult.PASS);
                        testCaseA.UpdateTestDesc("TPT didn't Responded to ADC, ADT and DSR packets");
                    }
                    // The mapping starts at the first flagged message and ends at the stop time of
                    // the last message in the full capture qiPktData.allmgs, not in the trimmed
                    // window. Each missing value falls back to 0.
                    if (LstADTADC.Count > 0)
                        ObjComm.objhelper.UpdateTestResultswithMapping(testCaseA, LstADTADC.FirstOrDefault()?.GlobalPktIndex ?? 0, LstADTADC.FirstOrDefault()?.dStartTime ?? 0, qiPktData.allmgs?.LastOrDefault()?.dStopTime ?? 0, "");
                    testobj.AddTest(testCaseA, true);

                    // Filters on type only, so Control_Error messages of any category are counted.
                    List<iMsg> pdataCE = finalrcvdData.FindAll(x => x.msgType == MsgType.Control_Error) ?? new List<iMsg>();

                    // For example, 80 packets gives INCONCLUSIVE with the count in the text, and
                    // 100 or more gives PASS.
                    if (pdataCE.Count < sampleCount)
                    {                        
                        testResultA.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testResultA.UpdateTestDesc(string.Format("TPT logged {0} CE data packets in Power Transfer phase", pdataCE.Count));
                    }
                    else
                    {                        
                        testResultA.UpdateTestResult(TestResult.PASS);
                        testResultA.UpdateTestDesc(string.Format("TPT logged more than 100 CE data packets in Power Transfer phase"));
                    }
                    // The Count guard keeps First and Last from throwing on an empty list.
                    if (pdataCE.Count > 0)
                        ObjComm.objhelper.UpdateTestResultswithMapping(testResultA, pdataCE.First().GlobalPktIndex, pdataCE.First().dStartTime, pdataCE.Last().dStopTime, "");
                    testobj.AddTest(testResultA, true);

                    // The rate check receives the whole window and the two values set above.
                    ObjComm.objhelper.ValidateCEDataPacketRate(testResultB, finalrcvdData, strictCheck, sampleCount, testCase.m_MeasurementObj);
                    testobj.AddTest(testResultB, true);
                }
                else
                {                    
                    // With no window, only result A is added; the response and rate results are
                    // not recorded.
                    testResultA.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testResultA.UpdateTestDesc("TPT didn't logged Control error packet");
                    testobj.AddTest(testResultA, true);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BUG_REPORT, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }
        }
        /// <summary>
        /// Scans messages in order and flags each Attach, ADT-set or DigitalSignal_Ping message. A
        /// flag counts as a response when the very next message has category Data_Link. For
        /// example, the list Attach, Data_Link message, Control_Error gives one flagged message and
        /// a count of 1. An empty list runs no iterations and returns 0.
        /// </summary>
        public int ValidateFSKResponse(List<iMsg> attachdetach, out List<iMsg> listof_ADC_ADT_DSR)
        {
            // The out list is always assigned, even when nothing matches, so callers can read its
            // Count.
            listof_ADC_ADT_DSR = new List<iMsg>();
            int rspCount = 0;
            // The loop stops one short of the end because each hit inspects index + 1. A flagged
            // message in the last position is therefore neither listed nor counted.
            for (int index = 0; index < attachdetach.Count - 1; index++)
            {
                var item = attachdetach[index];
                // The ADT-set test uses CommonHelper.allADTpackets, so membership depends on that
                // shared collection.
                if ((item.msgType == MsgType.Attach || QiDataResultsModel.CommonHelper.allADTpackets.Contains(item.msgType)) || item.msgType == MsgType.DigitalSignal_Ping)
                {
                    listof_ADC_ADT_DSR.Add(item);
                    if (attachdetach[index + 1].msgCategory == MsgCategory.Data_Link)
                    {
                        rspCount++;
                    }
                }
            }
            return rspCount;
        }

        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: one element keyed on Control_Error, with
        /// the text to show once it has been logged and the text to show before that.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsges = new List<StatusMessageElement>();
            StatusMessageElement DigitalSignal1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.CHECK_NOT_ENOUGH_MESSAGES);
            DigitalSignal1.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            DigitalSignal1.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            statusMsges.Add(DigitalSignal1);
            return new StatusMessage(statusMsges, 1);
        }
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
        /// <summary>
        /// These overrides are empty; the real checks run in ValidateSubtest, which differs from
        /// the ValidateSubTest override only in letter case.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
    }
}
