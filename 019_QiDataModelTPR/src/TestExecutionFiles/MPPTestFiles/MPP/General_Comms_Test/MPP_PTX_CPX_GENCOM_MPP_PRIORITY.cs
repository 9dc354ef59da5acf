/*
 * Runs one communication test on the tester and then grades the captured traffic. ExecuteTestcase
 * starts the service and, only when the test case is selected, starts the case on the universal
 * coil type, sends START for the BSUT coil and EXEC for the test coil, waits for messages and
 * stores them in one validation helper. ValidateTest hands the first stored helper to
 * ValidateSubTest, or marks the case IS when there is none. ValidateSubTest finds the
 * communication phase that holds an Identification message and records sub-results for the MPP
 * support message, the CFG packet with Neg set to 1, and the PTx response to that packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using TelroTraTPR;
using LordeLix;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.General_Comms_Test
{
    public class MPP_PTX_CPX_GENCOM_MPP_PRIORITY : TCExecutionAbstract
    //TPR-PTX-CPX-TXGENCOM-XID-TC1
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
            bool returnValue = false;
            // The service starts before the selection check, and Stop_Service runs after that
            // branch either way, so each start is paired with a stop.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var txcoiltype = CoilType.MPP_Universal;
                ObjComm.startTestCase_MPP(1, txcoiltype, MPP_TestCase_Phase.Full_Test);
                ObjComm.Pol_UserInteractions(TestAction.START, CoilType.MPP_BSUT, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.EXEC, txcoiltype, true, true, false);
                // Getupdatedmsgs is called only after this wait returns, so the helper holds
                // whatever was captured up to then.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // At most one helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Verify_Load_Power, txcoiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return returnValue;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // The list is empty when the case was not selected, because ExecuteTestcase adds a
            // helper only inside that branch.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Sends the result left on the object by the subtests back through
                // UpdateTestResult after all sub-results were added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.IS);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool returnValue = false;
            try
            {
                // Every sub-result is built up front, but each one is added to testobj only on the
                // path that sets its outcome.
                QITestResult phase_packet_neg_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish Communication with PTx", 1);
                QITestResult config_packet_MPP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID packet", 4);
                QITestResult config_packet_NEG_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CFG packet NEG bit configured as 1", 2);
                QITestResult MPP_ACK_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify MPP-ACK from PTx", 3);
                // A null phase means no communication phase with an Identification message was
                // captured, and then only the communication sub-result is reported, as IS.
                QIPhaseControl tx_Control = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Communication, 0, 0, MsgType.Identification);
                if (tx_Control != null)
                {
                    // Searches that phase for a reserved-type message whose MPP_Support element
                    // equals 0xFE; if it is absent the sub-result is IS, not FAIL.
                    QIMsg xid_packet = ObjComm.obj_MPPhelper.GetExpectedQIMessage(tx_Control.qIMsgs, MsgType.MPP_Spec_ReservedFA, MsgDecodedEnum.MPP_Support, 0xFE);
                    if (xid_packet != null)
                    {
                        config_packet_MPP.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(config_packet_MPP, xid_packet, "PRX advertised MPP support in XID packet");
                        testobj.AddTest(config_packet_MPP);
                    }
                    else
                    {
                        config_packet_MPP.UpdateTestResult(TestResult.IS);
                        config_packet_MPP.UpdateTestDesc("PRx failed to send the XID packet with MPP support");
                        testobj.AddTest(config_packet_MPP);
                    }

                    // Looks for an Identification message whose Neg element is 1; the same element
                    // is read again below to build the description.
                    QIMsg qIMsg_cfg_packet = ObjComm.obj_MPPhelper.GetExpectedQIMessage(tx_Control.qIMsgs, MsgType.Identification, MsgDecodedEnum.Neg, 1);
                    if (qIMsg_cfg_packet != null)
                    {
                        QIMsgElement negotiationMsg = qIMsg_cfg_packet.iMsgElements.GetMsgElement(MsgDecodedEnum.Neg);  
                        // If the Neg element cannot be read back, no Neg sub-result is added, but
                        // the response check still runs.
                        if (negotiationMsg != null)
                        {
                           // A Neg value other than 1 gives IS, not FAIL.
                           config_packet_NEG_Test.UpdateTestResult(negotiationMsg.ParamValue == 1 ? TestResult.PASS : TestResult.IS);
                           ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(config_packet_NEG_Test, qIMsg_cfg_packet , $"Tester initiated CFG packet with Neg bit [{negotiationMsg.ParamValue }]");
                           testobj.AddTest(config_packet_NEG_Test);
                        }

                        // The response to the CFG packet is looked up in the same phase. An ACK
                        // passes, any other response type fails, and no response at all is IS.
                        QIMsg qIMsg_ACK = ObjComm.obj_MPPhelper.GetQImessageResponse(tx_Control.qIMsgs, qIMsg_cfg_packet, MsgDecodedEnum.ACK);
                        if (qIMsg_ACK != null)
                        {
                            MPP_ACK_Test.UpdateTestResult(qIMsg_ACK.msgType == MsgType.ACK ? TestResult.PASS : TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPP_ACK_Test, qIMsg_ACK, $"PTx responded with {qIMsg_ACK.msgType} message at {StaticHelpers.FormatTime(qIMsg_ACK.dStartTime, Units.MILLI)}");
                            testobj.AddTest(MPP_ACK_Test);
                        }
                        else
                        {
                            MPP_ACK_Test.UpdateTestResult(TestResult.IS);
                            MPP_ACK_Test.UpdateTestDesc("Response message for the configuration packet is not found. Verify setup and rerun");
                            testobj.AddTest(MPP_ACK_Test);
                        }
                    }
                    else
                    {
                        // Without a CFG packet the ACK check is skipped, so only the Neg
                        // sub-result is reported.
                        config_packet_NEG_Test.UpdateTestResult(TestResult.IS);
                        config_packet_NEG_Test.UpdateTestDesc("PRx failed to send the configuration packet with the Neg bit set to 1.");
                        testobj.AddTest(config_packet_NEG_Test);
                    }
                }
                else
                {
                    phase_packet_neg_Test.UpdateTestResult(TestResult.IS);
                    phase_packet_neg_Test.UpdateTestDesc("Tester could not establish communication with PTx.");
                    testobj.AddTest(phase_packet_neg_Test);
                }
            }
            catch (Exception ex)
            { AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ALWAYS, testCase.TestId + " --> ValidateSubtest()" + ex); }

            return returnValue;
        }
    }
}
