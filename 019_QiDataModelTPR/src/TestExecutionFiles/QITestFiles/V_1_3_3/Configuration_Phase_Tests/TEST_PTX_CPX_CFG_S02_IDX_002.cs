/*
 * Runs one configuration-phase check. It starts the service and begins the test case with the Aui
 * coil, asks the user to put the coil on and then remove it, waits for a Configuration packet from
 * the tester, and stores the captured messages in a validation helper. ValidateTest passes that
 * stored capture to ValidateSubTest. ValidateSubTest looks for the Configuration packet inside the
 * Identification and Configuration phase and records one PASS or FAIL sub-result with the packet's
 * index and timing. ExecuteTestcase must run before ValidateTest because validation reads only the
 * first helper added there.
 */
using AppFrameWork;

using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

using System.Security.Cryptography;



namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    internal class TEST_PTX_CPX_CFG_S02_IDX_002 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            bool retVal = true;
            return retVal;
        }
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Start_Service and Stop_Service bracket the run, and Stop_Service also runs when the
            // case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            // An unselected case skips all interaction and adds no helper, so ValidateTest later
            // reports NOT_EXECUTED for it.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //_________________Required Pre-Validations are done__________
                //Call Start_testcase and wait for the validation messages
                ObjComm.StartTestCase_V_1_3((int)V1_3.TestCaseNo_Enum.PTX_CPX_CFG_S02_IDX_002, CoilType.Aui, SectionID.FULL_POWER, false, true, null);
                //Pol_UserInteractions (QiControllerTPR QIController)
                //( test action type is Put/Remove(null), the CoilType(null), isvalidationrequired (true), istimingmesrementneeded(true)
                ObjComm.Pol_UserInteractions(TestAction.put, CoilType.Aui, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.remove, CoilType.Aui, true, true, false);
                // Waits on the status elements built by AddStatusMsgs, with the one-minute timing
                // parameter as the delay; the captured messages are then read with Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This helper is the one ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.APP, CoilType.Aui));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            // retVal is not changed after its initial false; the outcome is carried by the result
            // objects.
            return retVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the object's current TestResult back through UpdateTestResult after
                // ValidateSubTest has added its sub-result.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no helper there is nothing to check, so the whole case is NOT_EXECUTED
                // rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal; ;
        }
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult QI_TT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet", 1);
                // Looks up the Identification and Configuration phase with the arguments 0 and 2;
                // null means the phase was not found, and the check fails.
                QIPhaseControl qIconfiguration = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 2, MsgType.NUL);
                if (qIconfiguration != null)
                {
                    
                    // Looks for a Configuration packet within that phase, with 1 as the last
                    // argument; null means none was found there.
                    QIMsg expected = ObjComm.objhelper.GetExpectedPacketfromPhase(qIconfiguration, MsgType.Configuration, 1);     //GetExpectedPacketfromPhase
                    if (expected != null)
                    {
                        QI_TT.UpdateTestResult(TestResult.PASS);
                        QI_TT.UpdateTestDesc("Tester sent Configuration packet at " + StaticHelpers.FormatTime(expected.dStartTime, Units.SECONDS), -1);
                        // Ties the sub-result to the packet's global index and its start and stop
                        // times so the report can point at the packet.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QI_TT, expected.GlobalPktIndex, expected.dStartTime, expected.dStopTime);
                    }
                    else
                    {
                        QI_TT.UpdateTestResult(TestResult.FAIL);
                        QI_TT.UpdateTestDesc("Tester unable to send Configuration packet.", -1);
                    }
                }
                else
                {
                    QI_TT.UpdateTestResult(TestResult.FAIL);
                    QI_TT.UpdateTestDesc("Tester unable to send Configuration packet.", -1);
                }
                // The sub-result is added after both PASS and FAIL; an exception before this line
                // is only logged, and no sub-result is added.
                qITest.AddTest(QI_TT, true);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + e);
            }

            return retVal;
        }
        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: one element that expects a Configuration
        /// packet, with the text shown when it arrives and the prompt shown while it is still
        /// missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement sme = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.MsgTypeDecode);
            sme.strReceivedExpData = "Tester sent Configuration data packet.";
            sme.strNotreceivedExpData = "Tester yet to send Configuration data packet, please adjust the coil!";
            statusMsgElements.Add(sme);
            StatusMessage statusMessage = new StatusMessage(statusMsgElements, 1);


            return statusMessage;
        }
    }
}
