/*
 * Runs a test case in which the tester sends a Configuration packet in the ILL section on the AC
 * primary coil, then validates the captured traffic. The packet bytes come from
 * ObjComm.EnumDecodeV_1_3 for the TPC_CFG_CLASS_5 case, not from random data. Service start and
 * stop wrap every run. Only a selected case sends, prompts the user, waits and stores its capture
 * in qIvalidationhelpers. ValidateTest reads that capture afterwards and falls back to manual
 * selection when there is none.
 */
using System;
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    /// <summary>
    /// Test case class on TCExecutionAbstract, which supplies ObjComm, testCase and
    /// qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_PNG_S01_ILL_026 : TCExecutionAbstract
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

            // Runs before the selection check, so an unselected case still starts and stops the
            // service.
            ObjComm.Start_Service(testCase.TestId.ToString());


            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> plist = new List<byte>();
                    // Takes the packet bytes from the decode of TPC_CFG_CLASS_5 with arrayitem 5.
                    plist = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TPC_CFG_CLASS_5, arrayitem: 5);
                // Starts the run with those bytes before the user is asked for power-transmitter
                // setup and milliwatt power.
                ObjComm.StartTestCase_V_1_3((byte)ParallelOptionsFlags.RX, CoilType.AC_Primary_Coil, SectionID.ILLTest, false, true, plist);
                ObjComm.Pol_UserInteractions(TestAction.ConfigForPowerTx, CoilType.AC_Primary_Coil);
                ObjComm.Pol_UserInteractions(TestAction.MilliwattPower, CoilType.AC_Primary_Coil, true, true);
                // Waits with the one-minute timing parameter for the CFG entry from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                // Saves the captured messages; this is the only place this class adds a helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.AC_Primary_Coil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bResult;
        }

        public override bool ValidateTest()
        {
            bool validated = false;
            // Without a capture there is nothing to validate, so the test is marked for manual
            // selection with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked.
                validated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Records the TestResult the result object holds after the check.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.ManualSelect);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return validated;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool validated = false;
            try
            {
                QITestResult DataCountTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet");
                QITestResult TimeoutTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);
                double theorytime = 0;
                // Checks for a Configuration packet with CFG decoding, passing 0 as the value
                // argument; the results go into testCase.TestResultObject.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Configuration, 0, MsgDecodedEnum.CFG, testCase.m_MeasurementObj);
            }
            catch (Exception e)
            {
                // Exceptions from the check are logged with the test id and kept from propagating.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }
            return validated;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            // Watches only for the Configuration message; the strings are its seen and awaited
            // texts.
            StatusMessageElement statusMsgEle = new StatusMessageElement(MsgType.Configuration, false);
            statusMsgEle.strReceivedExpData = "Tester sent CFG packet.";
            statusMsgEle.strNotreceivedExpData = "Tester yet to send CFG packet!";
            statusMsgs.Add(statusMsgEle);

            return new StatusMessage(statusMsgs, 1);
        }
    }
}
