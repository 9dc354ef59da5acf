/*
 * Runs one MPP negotiation-phase capture with a WPC coil and then grades it. ExecuteTestcase
 * starts the service, starts the test case, has the user remove and re-place the coil, waits for
 * valid messages and stores the capture in qIvalidationhelpers. ValidateTest hands the first
 * stored helper to ValidateSubTest. ValidateSubTest anchors on a power-transfer phase that holds
 * an End Power Transfer, then checks the configuration and negotiation phases that follow it,
 * adding up to four child results. ExecuteTestcase must run before ValidateTest, since an empty
 * helper list is reported as FAIL.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.IO.Compression;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Negotiation_Phase
{
    public class MPP_PTX_CPX_NEG_PCH_TC3 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            
        }

        public override bool ExecuteTestcase()
        {
            bool res = false;
            // The service is started before the selection check and stopped after it, so
            // Start_Service and Stop_Service stay paired even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                var coil = CoilType.WPC;
                ObjComm.startTestCase_MPP(14, coil, MPP_TestCase_Phase.Negotiation_Phase, true, true, null);
                // The user is prompted to remove the coil and then place it again, so the capture
                // that follows covers a fresh placement.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, coil);

                // Getupdatedmsgs is read only after this wait returns.
                ObjComm.waitforvalidMsgs();
                // Only one helper is added, and it is tagged SubTest01. ValidateTest reads it back
                // as index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest01, coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return res;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // An empty list means ExecuteTestcase stored nothing, for example because the test was
            // not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the object's current TestResult back through UpdateTestResult after
                // ValidateSubTest has added its child results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.", -1);
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result = false;
            try
            {
                // Each child name is prefixed with the spec test ID. A child is attached to
                // testobj only when its branch runs, so a missing phase leaves fewer children.
                QITestResult testResult_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power control hold-off value to 5 ms. ", 3);
                QITestResult testResult_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CFG data packet count to 1. ", 3);
                QITestResult testResult_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx DUT responds for SRQ/PCH- 5 ms with ACK ", 3);
                QITestResult testResult_4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx DUT responds to SRQ/ en with NAK. ", 3);

                // Searches from index 0 for a power-transfer phase containing End Power Transfer.
                // Its index is the start point for both later phase searches.
                var ptPacket = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer);
                if (ptPacket != null)
                {
                    // Looks for an identification and configuration phase holding a Configuration
                    // message, starting from ptPacket.index.
                    var listOfMessages = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, ptPacket.index, 0, MsgType.Configuration);
                    if(listOfMessages != null)
                    {
                        // Checks that the Power Control Hold-off packet's hold-off limit equals 5,
                        // the 5 ms named in testResult_1, and writes the outcome into
                        // testResult_1.
                        var pchPacket = ObjComm.obj_MPPhelper.verifyExpectedPacketWithUpdateItest(testResult_1, listOfMessages.qIMsgs, MsgType.Power_Control_Hold_off, MsgDecodedEnum.PowerControlHoldOffLimit, 5, false);
                        testobj.AddTest(testResult_1);
                        // The same helper checks the Configuration packet's optional data length
                        // against 1.
                        var noOfCFGData = ObjComm.obj_MPPhelper.verifyExpectedPacketWithUpdateItest(testResult_2, listOfMessages.qIMsgs, MsgType.Configuration, MsgDecodedEnum.CFGOptionalDataLength, 1, false);
                        testobj.AddTest(testResult_2);
                    }
                    else
                    {
                        // A missing configuration phase fails the parent directly, and
                        // testResult_1 and testResult_2 are not attached.
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc($"{EnumHelper.GetEnumDescription(MsgType.Configuration, true)} packet was not found.", -1);
                    }

                    // This search also starts at ptPacket.index, not at the configuration phase,
                    // so it runs even when the configuration lookup failed.
                    var cfgPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ptPacket.index, 0, MsgType.Specific_Request);
                    if (cfgPhase != null)
                    {
                        // Looks for a Specific Request carrying hold-off limit 5 that is followed
                        // by an ACK. The packet it returns decides whether testResult_4 is checked
                        // at all.
                        var ackAfterSRQ = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(testResult_3, cfgPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.PowerControlHoldOffLimit, 5, MsgType.ACK, false);
                        testobj.AddTest(testResult_3);

                        // When no ACK pattern was found, testResult_4 is never evaluated or added.
                        if (ackAfterSRQ != null)
                        {
                            // Both calls write into the same testResult_4. The first looks for a
                            // Specific Request with detailed error code 2. The second looks for a
                            // Specific Request with re-ping desired 0 followed by RPT_Depth.
                            var nakAfterSRQ_EN = ObjComm.obj_MPPhelper.verifyExpectedPacketWithUpdateItest(testResult_4, cfgPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.DetailedErrorCode, 2, true);
                            var resAfterNAK = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(testResult_4, cfgPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.RePingDesired, 0, MsgType.RPT_Depth, true);
                            testobj.AddTest(testResult_4);

                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx did not enter negotiation phase at 360kHz operating frequency. Verify setup and rerun.", -1);
                    }
                    
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc($"{EnumHelper.GetEnumDescription(MsgType.End_Power_Transfer, true)} packet was not found in 128KHz. Verify setup and rerun.", -1);
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString()); }
            return result;
        }
    }
}
