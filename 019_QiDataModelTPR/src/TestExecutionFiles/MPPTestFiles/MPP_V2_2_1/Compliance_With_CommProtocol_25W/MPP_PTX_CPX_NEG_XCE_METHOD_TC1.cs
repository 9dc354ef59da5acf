/*
 * Runs one MPP 25W compliance case that drives the tester through negotiation, then grades a
 * single captured request and its reply. ExecuteTestcase starts the service, runs the case only
 * when it is selected, waits for the captured message stream and stores it as one validation
 * helper; the service is stopped whether or not the case ran. ValidateTest later hands the first
 * stored helper to ValidateSubTest, which builds one result entry and passes the phase list to
 * TR1_ValidateSRQ_XceResponse. That method finds two negotiation phases in capture order, the
 * request inside the second one and its reply, and grades the outcome.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_CommProtocol_25W
{
    public class MPP_PTX_CPX_NEG_XCE_METHOD_TC1 : TCExecutionAbstract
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
            // When the case is not selected, no helper is added here, so ValidateTest takes its
            // NotVerified branch unless the list already holds an entry.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilTobeUsed = CoilType.PTX_P9025AC_REV1;
                ObjComm.startTestCase_MPP_25W(2, coilTobeUsed, MPP_TestCase_Phase_25W.Power_Transfer_at_BPP_Mode, true, true, null, 0, 0, false, true);

                //If Coil-B is used, Put RX back on TX
                ObjComm.Pol_UserInteractions(TestAction.Place_u_on_T, CoilType.Tester, true, true, false);

                //User places the coil
                ObjComm.Pol_UserInteractions(TestAction.Place_RX_on_T, coilTobeUsed, true, true, false);

                //Waitfor Complete messages
                ObjComm.waitforvalidMsgs(10 * 60, 10, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
              
                // The captured messages are stored together with the coil that was used;
                // ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilTobeUsed));
            }
            // This call sits outside the selection check, so the service started above is always
            // stopped.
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
                TR1_ValidateSRQ_XceResponse(QiPktData.QIPhaseControl, itest1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Network, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // The finally block attaches itest1 even when the check throws, so the entry is
                // always reported, left in whatever state it had reached.
                testobj.AddTest(itest1, true);
            }
            return false;
        }
        private void TR1_ValidateSRQ_XceResponse(List<QIPhaseControl> phases, QITestResult itest1)
        {
            QIPhaseControl phaseFor360kHz = null;
            QIMsg xceMethodPacket = null;
            QIMsg qiMessage_xceMethod = null;
            QIMsgElement element41 = null;
            // Starts at -1, so a missing element can never look like the expected value 0.
            double elementDeocded = -1;

            //get the last phase of 128khz
            QIPhaseControl phaseFor128kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(phases, Phase_Type.Negotiation_phase, 0, 0, MsgType.A5_A51000, 0);
            // The first search starts at phase index 0 and looks for a negotiation phase carrying
            // an A5_A51000 message; the second search starts from that phase's index, so the two
            // phases are taken in capture order.
            if (phaseFor128kHz != null)
            {
                //get the second phase of 360kHz
                phaseFor360kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(phases, Phase_Type.Negotiation_phase, phaseFor128kHz.index, 0, MsgType.A5_A51000, 0);
                // The request is the last Specific_Request whose ReceiveBuffSize_DecVal field
                // matches 161. If the second phase is missing, the request, element41 and the
                // reply all stay null, and grading stops at validation 2.
                if (phaseFor360kHz != null)
                    xceMethodPacket = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phaseFor360kHz.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.ReceiveBuffSize_DecVal, 161, -1);
                if (xceMethodPacket != null)
                {
                    element41 = xceMethodPacket.iMsgElements.GetMsgElement(MsgDecodedEnum.XceConfig); //Get the byte 41 
                    // The reply is searched for only among the messages of the same phase as the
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
            //validation 4: Sent ControlErrorcalculationMethod as "0" or not
            else if (element41 == null || (elementDeocded != 0.00))
            {
                // Reached when the element is missing or decodes to any value other than 0. This
                // gives NotVerified, not FAIL, and the result is mapped to the request packet.
                itest1.UpdateTestResult(TestResult.NotVerified);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, xceMethodPacket, "");
                itest1.UpdateTestDesc("TPR failed to configure ControlErrorCalculationMethod = 0 in SRQ/xceMethod packet");
            }
            // validation 5: PTx Responded for SRQ-xceGain packet or not
            else if (qiMessage_xceMethod == null)
            {
                // Only a missing PTx reply counts as FAIL at this stage; the result is mapped to
                // the request packet because there is no reply to map.
                itest1.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, xceMethodPacket, "");
                itest1.UpdateTestDesc("PTx failed to respond for SRQ/xceMethod packet");
            }
            //validation 6: PTx responded with ACK/Data Fault for SRQ Packet
            else
            {
                // Both ACK and Data_Fault pass. For example, a decoded 0 answered by Data_Fault
                // gives PASS, while any other reply type gives FAIL, and the description names
                // that type.
                itest1.UpdateTestResult((qiMessage_xceMethod.msgType == MsgType.ACK) || (qiMessage_xceMethod.msgType == MsgType.Data_Fault) ? TestResult.PASS : TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qiMessage_xceMethod, string.Format("PTx responded with {0} for SRQ/xceMethod packet", qiMessage_xceMethod.msgType));
            }

        }
    }
}
