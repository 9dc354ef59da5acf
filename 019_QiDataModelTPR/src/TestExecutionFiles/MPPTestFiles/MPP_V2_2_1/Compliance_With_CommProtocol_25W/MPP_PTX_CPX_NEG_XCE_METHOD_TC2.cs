/*
 * Runs an MPP 25W compliance case, then grades a two-step request sequence captured in the second
 * of two negotiation phases. ExecuteTestcase captures messages only when the case is selected and
 * always stops the service afterwards. ValidateTest passes the first captured helper to
 * ValidateSubTest, which wraps TR1_ValidateSRQ_xceGain in a try block and always attaches the
 * single result. The check first expects a request whose configuration element decodes to 2. A
 * Data_Fault reply to that request passes at once; any other reply leads on to a second request,
 * matched by 169, which must be answered with ACK.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_CommProtocol_25W
{
    public class MPP_PTX_CPX_NEG_XCE_METHOD_TC2 : TCExecutionAbstract
    {
        /// <summary>
        /// This method will executed before test execution start
        /// </summary>
        public override void PreExecutionCheck()
        {
            return;
        }
        /// <summary>
        /// This method will execute while handshaking and start of test execution
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// This method will execute after test validation is over
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool termiantionflag = false;
            // The decimal product is cast to the integer 223, which is passed as the last argument
            // of Start_Service.
            ObjComm.Start_Service(testCase.TestId, null, false, (int)(1M * 223));
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilTobeUsed = CoilType.PTX_P9025AC_REV1;
                ObjComm.startTestCase_MPP_25W(3, coilTobeUsed, MPP_TestCase_Phase_25W.Power_Transfer_at_BPP_Mode, true, true, null, 0, 0, false, true);

                //If Coil-B is used, Put RX back on TX
                ObjComm.Pol_UserInteractions(TestAction.Place_u_on_T, CoilType.Tester, true, true, false);

                //User places the coil
                ObjComm.Pol_UserInteractions(TestAction.Place_RX_on_T, coilTobeUsed, true, true, false);

                //Waitfor Complete messages
                ObjComm.waitforvalidMsgs(10 * 60, 10, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
              
                // Only index 0 of this list is read later by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilTobeUsed));
            }
            // This call runs even when the case was not selected, so the service started above is
            // always stopped.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return termiantionflag; 
        }
        /// <summary>
        /// This method will execute after test execution is over
        /// </summary>
        public override bool ValidateTest()
        {
            bool termiantionflag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the object already holds once ValidateSubTest has added
                // its entry.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotVerified);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return termiantionflag;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ XCE response", 1);
            try
            {
                TR1_ValidateSRQ_xceGain(QiPktData.QIPhaseControl, itest1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Network, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // The finally block attaches itest1 even when the check throws, so the entry is
                // always reported.
                testobj.AddTest(itest1, true);
            }
            return false;
        }
        private void TR1_ValidateSRQ_xceGain(List<QIPhaseControl> phases, QITestResult itest1)
        {
            QIPhaseControl phaseFor360kHz = null;
            QIMsg xceMethodPacket = null;
            QIMsg qiMessage_xceMethod = null;
            QIMsgElement element41 = null;
            // Starts at -1, so a missing element can never match the expected value 2.
            double elementDeocded = -1;

            //get the last phase of 128khz
            QIPhaseControl phaseFor128kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(phases, Phase_Type.Negotiation_phase, 0, 0, MsgType.A5_A51000, 0);
            // The second negotiation phase is searched from the first phase's index, so the two
            // phases are taken in capture order.
            if (phaseFor128kHz != null)
            {
                //get the second phase of 360kHz
                phaseFor360kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(phases, Phase_Type.Negotiation_phase, phaseFor128kHz.index, 0, MsgType.A5_A51000, 0);
                // The request is found through GetExpectedQIMessage by the value 161 in its
                // ReceiveBuffSize_DecVal field; the xceGain packet below uses
                // GetExpectedLastQIMessage instead.
                if (phaseFor360kHz != null)
                    xceMethodPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(phaseFor360kHz.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.ReceiveBuffSize_DecVal, 161);
                if (xceMethodPacket != null)
                {
                    element41 = xceMethodPacket.iMsgElements.GetMsgElement(MsgDecodedEnum.XceConfig); //Get the byte 41 
                    // The reply is looked up only among the messages of the same phase as the
                    // request.
                    qiMessage_xceMethod = ObjComm.obj_MPPhelper.GetQImessageResponse(phaseFor360kHz.qIMsgs, xceMethodPacket, MsgDecodedEnum.Response_QI1p2);
                }
                if (element41 != null)
                    elementDeocded = element41.DecodedVal;
            }

            //validation 1: Is 128kHz phase found or not
            if (phaseFor128kHz == null)
            {
                itest1.UpdateTestResult(TestResult.NotVerified);
                itest1.UpdateTestDesc("TPR unable to find 128kHz negotiation phase sequence");

            }
            //validation 2: Is 360kHz phase found or not
            else if (phaseFor360kHz == null)
            {
                itest1.UpdateTestResult(TestResult.NotVerified);
                itest1.UpdateTestDesc("TPR unable to find 360kHz negotiation phase sequence");
            }
            // validation 3: SRQ xceMethod packet sent or not
            else if (xceMethodPacket == null)
            {
                itest1.UpdateTestResult(TestResult.NotVerified);
                itest1.UpdateTestDesc("TPR unable to send SRQ/xceMethod packet");
            }
            //validation 4: Sent ControlErrorcalculationMethod as "2" or not
            else if (element41 == null || (elementDeocded != 2.00))
            {
                // Any decoded value other than 2, for example 0, gives NotVerified, and the result
                // is mapped to the request packet.
                itest1.UpdateTestResult(TestResult.NotVerified);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, xceMethodPacket, "");
                itest1.UpdateTestDesc("TPR failed to configure ControlErrorCalculationMethod = 2 in SRQ/xceMethod packet");
            }
            // validation 5: PTx Responded for SRQ-xceGain packet or not
            else if (qiMessage_xceMethod == null)
            {
                // With no PTx reply, the result is FAIL and is mapped to the request packet.
                itest1.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, xceMethodPacket, "");
                itest1.UpdateTestDesc("PTx failed to respond for SRQ/xceMethod packet");
            }
            //validation 6 : PTx responded with Data_Fault for SRQ packet
            else if (qiMessage_xceMethod.msgType == MsgType.Data_Fault)
            {
                // A Data_Fault reply ends grading here with PASS; the xceGain packet is not
                // examined.
                itest1.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qiMessage_xceMethod, string.Format("PTx responded with {0} for SRQ/xceMethod packet", qiMessage_xceMethod.msgType));
            }

            //Validation 7 : Valid SRQ/xceGain packet send by TPR and PTx responed with ACK
            else
            {
                // Reached for every reply type other than Data_Fault, ACK included. phaseFor360kHz
                // is non-null here because validation 2 has already passed.
                QIMsg xceGainPacket = null;
                QIMsg qiMessage_xceGain = null;
                // Takes the last Specific_Request matched by 169 in the same phase, and looks up
                // its reply only when that packet exists.
                xceGainPacket = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseFor360kHz.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.ReceiveBuffSize_DecVal, 169, -1);
                if (xceGainPacket != null)
                    qiMessage_xceGain = ObjComm.obj_MPPhelper.GetQImessageResponse(phaseFor360kHz.qIMsgs, xceGainPacket, MsgDecodedEnum.Response_QI1p2);
                //If TPR unable to send SRQ/xceGain packet
                if (xceGainPacket == null)
                {
                    // No packet exists to map, so only the description and FAIL are set.
                    itest1.UpdateTestDesc("TPR did not sent SRQ/xceGain packet");
                    itest1.UpdateTestResult(TestResult.FAIL);
                }
                //If TPR not received responce for SRQ/xceGain packet
                else if (qiMessage_xceGain == null)
                {
                    itest1.UpdateTestDesc("PTx failed to respond for SRQ/xceGain packet");
                    // The FAIL result is mapped to the xceGain packet that received no reply.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, xceGainPacket, "");
                    itest1.UpdateTestResult(TestResult.FAIL);
                }
                else
                {
                    //Check If TPR Received Ack for SRQ/xceGain packet
                    itest1.UpdateTestResult((qiMessage_xceGain.msgType == MsgType.ACK) ? TestResult.PASS : TestResult.FAIL);
                    // For example, a decoded 2 answered by ACK, then an xceGain packet also
                    // answered by ACK, gives PASS. Any other type on the second reply gives FAIL,
                    // and the description names that type.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qiMessage_xceGain, string.Format("PTx responded with {0} for SRQ/xceGain packet, Expected response: ACK", qiMessage_xceGain.msgType));
                }
            }


        }
    }
}
