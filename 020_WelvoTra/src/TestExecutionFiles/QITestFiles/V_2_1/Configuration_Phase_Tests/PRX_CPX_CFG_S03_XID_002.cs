using AppFrameWork;
using WelvoTra.TestExecutionFiles.QITestFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_1.Configuration_Phase_Tests
{
    /// <summary>
    /// Not In Detection phase - XID Packet
    /// </summary>
    class PRX_CPX_CFG_S03_XID_002 : TCExecutionAbstract
    {
        public PRX_CPX_CFG_S03_XID_002()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool executed = false;
            //Start the service with the test id
            ObjComm.Start_Service(testCase.TestId);
            //Check if the testcase is selected in the UI or not
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Test number 15 on the configuration section selects this XID case on the tester.
                ObjComm.startTestCase_V201(
                    (int)SectionID.SectionID_V201_Configuration_Tests,
                    15,
                    (int)ConfigCommands.ConfigurationResponse,
                    testCase.TestResultObject.TestCoilType);
                //Monitor for the message to return a response. Allow for additional 3 secs
                ObjComm.waitforvalidMsgs(_TestResultTimeOut_Sec, _TestResultPollingPeriod_Sec, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Add the packets that monitored by the framework to list qIvalidationhelpers. This will be checked later
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, testCase.TestResultObject.TestCoilType));
            }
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
                    // Only the first captured helper is validated.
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
        /// Checks the logged XID data packet and adds the result to the test case
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool executed = false;
            try
            {
                QITestResult te = new QITestResult("Verify that a Power Receiver sends an XID data packet with the correct format");
                //Check XID packet
                QIMsg XIDMsg = QiPktData.qIMsgs.Find(x => (int)x.msgType == (int)0x81);
                if (XIDMsg != null)
                {
                    ModuleHelperTPT.Map_TestResult_Index_Timing(te, XIDMsg.GlobalPktIndex, XIDMsg.dStartTime, XIDMsg.dStopTime);
                    // Find returns null when no element has index B0, and reading ParamValue then
                    // throws; the catch only logs it, so the sub-result is never added.
                    int intValue = XIDMsg.iMsgElements.Find(x => x.ByteIndex == ByteInd.B0).ParamValue;
                    if (intValue == 0xFE)
                    {
                        te.UpdateTestResult(TestResult.PASS);
                        te.UpdateTestDesc($"The logged XID data packet byte B0 contains the value 0xFE");
                    }
                    else
                    {
                        te.UpdateTestResult(TestResult.FAIL);
                        te.UpdateTestDesc($"The logged XID data packet byte B0 does not contain the value 0xFE");
                    }
                    // The raw byte value is stored as a unitless measurement whether the check
                    // passed or failed.
                    testCase?.m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.XID_Value, XIDMsg.dStartTime, intValue,
                Measurement_Unit.value, Measurement_Unit_Prefix.None));
                }
                else
                {
                    // A missing XID packet is a Fail here, not Not_Complete as in the ID-packet
                    // tests.
                    te.UpdateTestResult(TestResult.FAIL);
                    te.UpdateTestDesc("The TPT does not receive an XID data packet");
                }                
                // Adds to the test case's own result object rather than the testobj parameter; the
                // two are the same object only when called from ValidateTest.
                testCase.TestResultObject.AddTest(te);                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return executed;
        }

        /// <summary>
        /// Additional status msgs needs to be added here
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsmsgelements = new List<StatusMessageElement>();
            // Waits for one Identification packet; 1 is the required count.
            StatusMessageElement statusmessageelement = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.Request_Not_attempted);
            statusmessageelement.strReceivedExpData = "TPT logged Identification packet.";
            statusmessageelement.strNotreceivedExpData = "TPT yet to log Identification packet, please wait until PRx sends Identification packet!";
            stsmsgelements.Add(statusmessageelement);

            return new StatusMessage(stsmsgelements, 1);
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
