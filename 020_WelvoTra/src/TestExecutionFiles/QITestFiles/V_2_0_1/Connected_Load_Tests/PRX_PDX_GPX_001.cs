using AppFrameWork;
using WelvoTra.TestExecutionFiles.QITestFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_0_1.Connected_Load_Tests
{
    public class PRX_PDX_GPX_001 : TCExecutionAbstract
    {
        public PRX_PDX_GPX_001()
        {
            //Currently the powertransferphase is not applicable for all classes, so covered as specific test cases
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool executed = false;
            //Start the service with the test id
            ObjComm.Start_Service(testCase.TestId);
            //Check if the testcase is selected in the UI or not
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Section Connected_Load, test 3, sub-test 1.
                ObjComm.startTestCase_V201((SectionID_V201)SectionID.SectionID_V201_Connected_Load_Tests, 3, 1, testCase.TestResultObject.TestCoilType);

                //Monitor for the message to return a response. Allow for additional 3 secs
                ObjComm.waitforvalidMsgs(_TestResultTimeOut_Sec, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Add the packets that monitored by the framework to list qIvalidationhelpers. This will be checked later
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, testCase.TestResultObject.TestCoilType));
            }
            //Stop the service with the test id
            ObjComm.Stop_Service(testCase.TestId);
            return executed;
        }

        /// <summary>
        /// Validate the number of test cases as per the configurations. If more than 1 test cases are required, then override this function
        /// Call the validateSubtest function from this for additional test cases
        /// </summary>
        public override bool ValidateTest()
        {
            bool valid = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]); //receive test result object
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);//workaround for maxforce
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_COMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return valid;
        }
        /// <summary>
        /// Add the test cases if applicable and log the test cases and update the result and description properly
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool executed = false;
            // The sub-result is created before the try so it exists even if validation throws,
            // though it is only added on the success path.
            QITestResult t1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "  : Check Power Transfer Phase", 1);
            try
            {
                // Every captured power-transfer phase is examined, not just the first.
                List<QIPhaseControl> qIPhaseControl = QiPktData.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
                if (qIPhaseControl.Count > 0)
                {
                    foreach (QIPhaseControl qiPh in qIPhaseControl)
                    {
                        // Times are compared in seconds: 300 is five minutes, measured from the
                        // first packet's start to the last packet's stop. First and Last throw on
                        // a phase with no messages.
                        if (qiPh.qIMsgs.Last().dStopTime - qiPh.qIMsgs.First().dStartTime >= 300)
                        {
                            t1.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(t1, qiPh.qIMsgs.First().dStartTime, qiPh.qIMsgs.Last().dStopTime, "PRx stayed in Power Transfer Phase for 5 min without interruption");
                            // One phase of five minutes or longer is enough to fail, so the
                            // remaining phases are skipped.
                            break;
                        }
                    }
                    // Pass is written only when no phase reached the limit.
                    if (t1.TestResult != TestResult.FAIL)
                    {
                        t1.UpdateTestResult(TestResult.PASS);
                        t1.UpdateTestDesc("PRx didn't stayed in Power Transfer Phase for 5 min");
                    }
                    testobj.AddTest(t1);
                }
                else
                {

                    // With no power-transfer phase at all, no sub-result is added and the case is
                    // Not_Complete.
                    testobj.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets");
                    testobj.UpdateTestResult(TestResult.NOT_COMPLETE);
                }

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return executed;
        }
        /// <summary>
        /// Additional status msgs needs to be added here
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsmsgelements = new List<StatusMessageElement>();
            // The wait treats the first Control Error packet as the sign that the receiver entered
            // power transfer.
            StatusMessageElement statusmessageelement = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Request_Not_attempted);
            statusmessageelement.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            statusmessageelement.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            stsmsgelements.Add(statusmessageelement);
            return new StatusMessage(stsmsgelements, 1);
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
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
    }
}
