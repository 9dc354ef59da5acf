/*
 * Captures one certificate-length exchange on the 6.78 uH coil and hands the whole check to
 * PTX_APX_CRT_LEN_Helper. ExecuteTestcase starts the service and starts the run. It then begins
 * reading, pauses, triggers intervention, waits for messages and stores the capture as one
 * QIvalidationhelper. The service is stopped whether or not the test was selected. ValidateTest
 * passes the first capture to ValidateSubTest, which builds the helper and lets it write results
 * onto the test result object.
 */
using AppFrameWork;
using LordeLix;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.CommonTCHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Authentication_Tests
{
    public class PTX_APX_CRT_LEN_005 : TCExecutionAbstract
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
            bool ret_value = false;


            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, QIDataPackets.Extensions.Standard);
            if (testCase.TestResultObject.m_IsSelected)
            {

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType._6_78uHCoil, false, true);

                // Starts the authentication-section run for spec V2_2_1 with no custom payload
                // (null).
                ObjComm.StartTestCase_V_1_3(19, CoilType._6_78uHCoil, SectionID.AuthenticationTestsTPR, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V2_2_1);
                ObjComm.Pol_UserInteractions(TestAction.StartReadingData, CoilType._6_78uHCoil, true, true);
                // The WaitFor(500) pause sits between starting to read and the intervention, so
                // reading is already running when intervention begins.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.Intervention, CoilType._6_78uHCoil, true, true);
                // The checklist from AddStatusMsgs has no elements, so the wait has no specific
                // message to tick off within its _10_MinutesDelay limit.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType._6_78uHCoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return ret_value;
        }
        public override bool ValidateTest()
        {
            bool ret_value = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest returns false on every path, so ret_value stays false; the
                // verdict is what the helper writes into TestResultObject, which the next line
                // passes back through UpdateTestResult.
                ret_value = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            else
            {
                // An empty list means no capture was stored; a FAIL already recorded is kept, and
                // anything else becomes Error.
                if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }

            }



            return ret_value;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper QiPktData)
        {
            bool ret_value = false;
            // The helper receives ObjComm and the capture both as properties and as call
            // arguments.
            PTX_APX_CRT_LEN_Helper obj = new PTX_APX_CRT_LEN_Helper() { ObjComm = ObjComm, QiPktData = QiPktData };
            try
            {
                obj.ValidateSubTest(qITest, QiPktData, testCase);


            }
            catch (Exception ex)
            {
                // Exceptions from the helper are logged at ERROR level with the test-case enum and
                // method name, and the result stays as the helper last left it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestCaseEnum.ToString() + System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return ret_value;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsmsgs = new List<StatusMessageElement>();

            // The list is left empty, so the StatusMessage carries no element to wait for.
            StatusMessage stsmsg = new StatusMessage(stsmsgs, 1);
            return stsmsg;
        }
    }
}
