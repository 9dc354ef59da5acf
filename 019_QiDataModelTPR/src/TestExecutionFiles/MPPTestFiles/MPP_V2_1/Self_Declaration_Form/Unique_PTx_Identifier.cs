/*
 * Checks that a transmitter reports a unique identifier in its PTx XID data packet, provided the
 * self-declaration form says it supports one. The constructor reads that setting once.
 * ExecuteTestcase captures messages only when the setting is on and otherwise shows the operator a
 * message. ValidateTest passes the first captured helper to ValidateSubTest, which finds the
 * power-transfer phase with a GET[PTx XID] request, that request and the matching PTx XID
 * response, and passes if the UID element decodes to 1.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using System.Windows.Forms;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Self_Declaration_Form
{
    public class Unique_PTx_Identifier : TCExecutionAbstract
    {
        /// <summary>
        /// Set in the constructor from the Unique_PTx_Identifier ESDF entry; it decides both
        /// whether execution captures anything and which NotTested text ValidateTest writes.
        /// </summary>
        bool isUIDSupported = false;
        public Unique_PTx_Identifier()
        {
            AppFrameWork.AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.Unique_PTx_Identifier, out isUIDSupported);
        }

        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool status = false;

            // When unsupported, the service is never started and no helper is added, so
            // ValidateTest later reports "Unsupported PTx Unique Identifier".
            if (isUIDSupported)
            {
                // Start the service
                ObjComm.Start_Service(testCase.TestId, null, false, 223);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType selectedCoiltype = CoilType.Transmitter_Qi_Spec_Device;

                    // Starts MPP test case 3 for the transmitter coil in the short discovery
                    // phase.
                    ObjComm.startTestCase_MPP(3, selectedCoiltype, MPP_TestCase_Phase.Discovery_Short, true, true, null, 0, 0, false, true);
                    ObjComm.Pol_UserInteractions(TestAction.Move_TCAParkedMovingCoilIC, CoilType.Receiver_Qi_Spec_Device, true, true, false);// Remove and Power Cycle
                    ObjComm.Pol_UserInteractions(TestAction.Move_TCForCommsMovingCoilI, selectedCoiltype, true, true, false);
                    // Waits with the values 1 and 180 as given, starting from the current firmware
                    // update count.
                    ObjComm.waitforvalidMsgs(1, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, selectedCoiltype));
                }

                //execute Needed Step
                ObjComm.Stop_Service(testCase.TestId, null, false);

            }
            else
                FWAppObj.FWHost.ShowMessage("Please enable the PTx Support Unique Identifier in the SDF field if PTx support is available, and then execute the test case again.");


            return status;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                // The two NotTested texts tell an unsupported identifier apart from a failed
                // capture.
                if (!isUIDSupported)
                    testCase.TestResultObject.UpdateTestDesc("Unsupported PTx Unique Identifier");
                else
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return status;
        }
    

        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;


            try
            {
                QITestResult packetSupport = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify  GET[PTx XID] data packet response", 1);

                // Finds the power-transfer phase that contains a GET[PTx XID] data request.
                QIPhaseControl Qiphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.DR_GET_PTX_XID);

                if (Qiphase != null)
                {
                    QIMsg lastQImsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Qiphase.qIMsgs, MsgType.DR_GET_PTX_XID, MsgDecodedEnum.GetPTxUIDCount, PaddingPkt_TimePeriod.None);

                    if (lastQImsg != null)
                    {
                        // The request found above is the anchor for the PTx XID response lookup.
                        QIMsg resppkt = ObjComm.obj_MPPhelper.GetQImessageResponse(Qiphase.qIMsgs, lastQImsg, MsgDecodedEnum.PTX_XID);

                        // A response of any other message type is treated the same as no response.
                        if (resppkt != null && resppkt.msgType == MsgType.DR_PTX_XID)
                        {
                            QIMsgElement uniqueID = resppkt.iMsgElements.GetMsgElement(MsgDecodedEnum.UID);

                            if (uniqueID != null)
                            {
                                // A UID value of 1 passes and any other value, such as 0, fails;
                                // the value is shown in the mapping text.
                                packetSupport.UpdateTestResult(uniqueID.DecodedVal == 1 ? TestResult.PASS : TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(packetSupport, resppkt, string.Format(" b0 bit in byte B0 of the PTx XID data packet, is set to {0}, Expected: 1", uniqueID.DecodedVal));
                            }
                            else
                            {
                                packetSupport.UpdateTestDesc("Expected PTx XID response for GET[PTx XID] data packet was not found");
                                packetSupport.UpdateTestResult(TestResult.NotTested);
                            }
                        }
                        else
                        {
                            packetSupport.UpdateTestDesc("Expected PTx XID response for GET[PTx XID] data packet was not found");
                            packetSupport.UpdateTestResult(TestResult.NotTested);
                        }
                    }
                    else
                    {
                        packetSupport.UpdateTestDesc("Negotiation Phase with GET[PTx XID] data packet was not found");
                        packetSupport.UpdateTestResult(TestResult.NotTested);
                    }

                    // packetSupport is added on every path once the phase is found, including the
                    // NotTested ones.
                    testobj.AddTest(packetSupport, true);
                }
                else
                {
                    // Without the phase no sub-test is added; only the top-level result is marked.
                    testobj.UpdateTestDesc("Negotiation Phase with GET[PTx XID] data packet was not found; verify setup and rerun");
                    testobj.UpdateTestResult(TestResult.NotTested);
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return status;

        }
    }

}
