/*
 * Runs one MPP test case in two stages: ExecuteTestcase asks the operator to do active
 * referencing, drives the tester through a 5V-mode MPP session and stores the captured messages in
 * qIvalidationhelpers, and ValidateTest later hands the first stored capture to ValidateSubTest.
 * ValidateSubTest walks that capture from a ping-phase control message to a negotiation-phase
 * specific request and its MPP_PTX_XID response, then passes or fails on one decoded element. A
 * missing step anywhere along that path gives Aborted with a reason, not FAIL. ExecuteTestcase
 * must run before ValidateTest, because only it fills the list.
 */
using AppFrameWork;
using System;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Compliance_with_Communications_Protocol_Requirements
{
    public class APP_PTx_Identifier : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool bReturnObj = false;
            // The position text comes from the test case enum and is placed in the operator
            // prompt.
            string sPosition = CommonHelper.GetPositionInfo_MPP(testCase.TestCaseEnum);
            // Only OK goes on. Cancel or closing the box takes the else branch, starts no service
            // and captures nothing, so ValidateTest later finds an empty list and reports Aborted.
            if (DialogResult.OK == FWAppObj.FWHost.ShowMessage("Please perform Active Referencing at the specified " + sPosition +
                    " position.\n\n Note: Please note that even though active alignment is previously carried out, it is still necessary to perform active alignment for this test case if Active Alignment feature is enabled in UUT ",
                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel))
            {
                // The service is opened before the selection check and closed after it, so a
                // deselected case still opens and closes the service without capturing anything.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {

                    CoilType mode = CoilType.ADCoil_5V;
                    // Starts the session in 5V mode. Alignment then runs with ADCoil_8V, while
                    // native testing and the stored capture both use the 5V mode.
                    ObjComm.startTestCase_MPP(3, mode, MPP_TestCase_Phase.Valmedex_251004_8, true, true, null, 0, 0, false, true);
                    ObjComm.Pol_UserInteractions(TestAction.Align, CoilType.ADCoil_8V, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.NativeTesting, mode, true, true, false);
                    // Waits for valid messages counted from iFWmsupdateCount before Getupdatedmsgs
                    // reads them. ValidateTest reads index 0 of the list filled here.
                    ObjComm.waitforvalidMsgs(1, 180, ObjComm.iFWmsupdateCount);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, mode));

                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                FWAppObj.FWHost.ShowMessage("Please enable PTx Support APP Identifier in SDF field, If PTx Support & Execute the test case again");
            }
            // Always returns false. The outcome is carried on TestResultObject, not in this flag.
            return bReturnObj;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            bool bReturnObj = false; // Assume failure 
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result that ValidateSubTest left on the same object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return bReturnObj;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false; // Assume failure 
            try
            {
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify  GET[PTx XID] data packet response");

                // The capture must contain a POL phase with a control message. Without one, the
                // whole test is Aborted and no sub-result is added.
                QIPhaseControl POL_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.POL, 0, 0, MsgType.Control, 0);
                if (POL_Phase != null)
                {
                    // The negotiation phase search starts from index 0, not from the POL phase
                    // found above.
                    QIPhaseControl qIPhase_NP = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.Specific_Request);

                    if (qIPhase_NP != null)
                    {
                        // Find returns the first renewal-power SRQ in that phase, or null when
                        // none exists.
                        QIMsg srqMessage = qIPhase_NP.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request
                           && x.MsgDecodedEnum == MsgDecodedEnum.SRQ_ReqRenewalPower
                           );

                        if (srqMessage != null)
                        {
                            // The response is looked up relative to that request within the same
                            // phase's messages. A response that is not of type DATA is treated the
                            // same as no response.
                            QIMsg responseMessage = ObjComm.obj_MPPhelper.
                                GetQImessageResponse(qIPhase_NP.qIMsgs, srqMessage, MsgDecodedEnum.MPP_PTX_XID);
                            if (responseMessage != null && responseMessage.msgType == MsgType.DATA)
                            {
                                QIMsgElement packetData = responseMessage.iMsgElements.GetMsgElement(MsgDecodedEnum.MPV_br);
                                if (packetData != null)
                                {
                                    // Passes only when the decoded value is exactly 1. For
                                    // example, DecodedVal 0 gives FAIL with the text "set to 0,
                                    // Expected: 1".
                                    itest1.UpdateTestResult(packetData.DecodedVal == 1 ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, responseMessage,
                                      $" b1 bit in byte B0 of the PTx XID data packet, is set to {packetData.DecodedVal}, Expected: 1");
                                }
                                else
                                {
                                    itest1.UpdateTestDesc("Expected PTx XID response for GET[PTx XID] data packet was not found");
                                    itest1.UpdateTestResult(TestResult.Aborted);
                                }

                            }
                            else
                            {
                                itest1.UpdateTestDesc("Expected PTx XID response for GET[PTx XID] data packet was not found");
                                itest1.UpdateTestResult(TestResult.Aborted);
                            }
                        }
                        else
                        {
                            itest1.UpdateTestDesc("Negotiation Phase with GET[PTx XID] data packet was not found");
                            itest1.UpdateTestResult(TestResult.Aborted);
                        }
                        // itest1 is attached only once a negotiation phase was found. The two
                        // outer failures write their reason directly onto testobj instead.
                        testobj.AddTest(itest1, true);

                    }
                    else
                    {
                        testobj.UpdateTestDesc("Negotiation Phase with GET[PTx XID] data packet was not found; verify setup and rerun");
                        testobj.UpdateTestResult(TestResult.Aborted);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc(" 128 kHz digital ping phase was not found; verify setup and rerun");
                    testobj.UpdateTestResult(TestResult.Aborted);
                }


            }
            catch (Exception ex)
            {
                // The exception is only logged. testobj keeps whatever was set before the throw,
                // and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }
            return bRetVal;

        }
    }
}
