/*
 * Runs one power-transfer-phase timing test case. ExecuteTestcase starts the section test, waits
 * for a Control_Error packet, and stores one QIvalidationhelper between Start_Service and
 * Stop_Service. ValidateTest later passes the first stored helper to ValidateSubtest.
 * ValidateSubtest measures tdelay over the Control-category messages, takes the first 100
 * Control_Error packets, judges their count, and passes them with the measured value to
 * UpdateTdelay_MinMAx. When a property-bag flag is set, it also writes a CSV file under the
 * temporary report folder.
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
    using System.Text;

    public class PRX_CPX_POW_S11_TIM_001 : TCExecutionAbstract
    {

        public PRX_CPX_POW_S11_TIM_001()
        {
            // Setting this static flag in the constructor puts it in place before ExecuteTestcase
            // runs.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool operationSuccess = false;
            ObjComm.Start_Service(testCase.TestId, null, false);

            // An unselected case stores no helper, so ValidateTest takes its INCONCLUSIVE branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 4, 1);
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
                    // Sends the object's current verdict back through UpdateTestResult once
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BUG_REPORT, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
            }
            return operationSuccess;
        }
        /// <summary>
        /// Adds sub-results in the order C (tdelay measurement), D (count), B (early-packet check).
        /// Result A is used only when no attach/detach window is found.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool operationSuccess = false;
            //First 100 CE packets

            QITestResult testCaseA = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 0);
            QITestResult testCaseB = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify that a Power Receiver does not send a next data packet too early", 1);
            QITestResult testCaseC = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure tdelay", 2);
            QITestResult testCaseD = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify minimum CE data packets", 3);
            try
            {
                // If the stored value is null or not a bool, this cast throws; the catch below
                // logs the error and no sub-result is added.
                bool into_pt_phase = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.en_intopt_phase);
                StringBuilder tdelay = new StringBuilder();
                double tdelayminus = 0;
                int sampleCount = 100;
                bool containsData = true;
                List<iMsg> finalrcvdData = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                
                if (finalrcvdData != null)
                {
                    List<iMsg> pdata = finalrcvdData.FindAll(x =>  x.msgCategory == MsgCategory.Control );

                    // MeasureTdelay gets the Control messages and the helper's qIMsgs. It starts
                    // from 0 and returns the value that UpdateTdelay_MinMAx uses below.
                    tdelayminus = ModuleHelperTPT.MeasureTdelay(testCaseC, pdata, QiPktData.qIMsgs, tdelayminus, testCase.m_MeasurementObj);
                    // Result C is added with false as the second argument, where the other
                    // sub-results pass true.
                    testobj.AddTest(testCaseC, false);
                   
                    List<iMsg> pdataCE = pdata.FindAll(x => x.msgType == MsgType.Control_Error) ?? new List<iMsg>();

                 

                    List<iMsg> CE_temp = new List<iMsg>();
                    if (pdataCE.Count > 0)
                    {
                        // Keeps at most the first 100 packets: 250 captured gives 100, and 40
                        // captured gives all 40.
                        CE_temp = pdataCE.GetRange(0, Math.Min(sampleCount, pdataCE.Count));
                    }

                    // Because CE_temp is capped at 100, PASS happens exactly when at least 100
                    // Control_Error packets were captured.
                    if (CE_temp.Count < 100)
                    {
                        testCaseD.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testCaseD.UpdateTestDesc(string.Format("TPT logged {0} CE data packets", CE_temp.Count));
                    }
                    else
                    {
                        testCaseD.UpdateTestResult(TestResult.PASS);
                        testCaseD.UpdateTestDesc("TPT logged more than 100 CE data packets");
                    }
                    // The mapping spans the first to the last of the kept packets; the Count guard
                    // keeps First and Last from throwing.
                    if(CE_temp.Count>0)ObjComm.objhelper.UpdateTestResultswithMapping(testCaseD, CE_temp.First().GlobalPktIndex, CE_temp.First().dStartTime, CE_temp.Last().dStopTime, "");
                    testobj.AddTest(testCaseD, true);
                    
                    // The early-packet check compares the kept Control_Error packets against all
                    // Control messages, using the tdelay measured above.
                    if(CE_temp.Count>0)ObjComm.objhelper.UpdateTdelay_MinMAx(testCaseB, CE_temp, pdata, tdelayminus, containsData, testCase.m_MeasurementObj);
                    else
                    { 
                    testCaseB.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCaseB.UpdateTestDesc(string.Format("TPT logged {0} CE data packets", CE_temp.Count));
                    }
                    testobj.AddTest(testCaseB, true);

                    // The CSV is produced only when the property-bag flag read at the top is true.
                    if (into_pt_phase)
                    {
                        // The file name is built from the test case's short name plus a fixed
                        // suffix, inside the ReferenceData folder under DirTempreport.
                        string path = FWAppObj.FWHost.DirTempreport + "\\ReferenceData\\" +  EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) + "_tdelay_tcontrol.csv";

                        // StreamWriter creates or overwrites the file. If the folder is missing,
                        // it throws, and the catch logs the error after the other sub-results were
                        // already added.
                        using (var writer = new System.IO.StreamWriter(path))
                        {
                            writer.WriteLine("Control Error Stop time (sec), Next Data packet Start time (sec), tdelay_tcontrol (sec)");
                            writer.WriteLine(tdelay);
                        }
                    }

                }
                else
                {
                    // With no window, only result A is added; results B, C and D are not recorded.
                    testCaseA.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCaseA.UpdateTestDesc("TPT didn't logged Digital Ping");
                    testobj.AddTest(testCaseA, true);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BUG_REPORT, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }
            return operationSuccess;
        }

        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: one element keyed on Control_Error, with
        /// texts for when it has and has not yet been logged.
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
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
    }
}
