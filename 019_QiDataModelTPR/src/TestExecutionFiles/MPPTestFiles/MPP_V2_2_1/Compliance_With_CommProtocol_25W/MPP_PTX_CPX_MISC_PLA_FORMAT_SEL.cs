using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_CommProtocol_25W
{
    /// <summary>
    /// Summary description for MPP_PTX_CPX_MISC_PLA_FORMAT_SEL
    /// </summary>
    public class MPP_PTX_CPX_MISC_PLA_FORMAT_SEL : TCExecutionAbstract
    {
        /// <summary>
        /// Certain Actions need to be executed before the execution all the test cases/calling the execute test case function.
        /// Certain pre-requsites can be done through this function.
        /// Ex : Explore test is renamed to In Power Transfer Phase. Therefore the PC API Register Map is written at this phase.
        /// Ensure this function is called once.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// All the validations can be done in this function.

        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        // This test case verifies that the test device uses SRQ/PLA and PLA formats expected by the Power Transmitter.If the Power receiver PLA format does not match the expected PLA format, then the Power Transmitter shall send SRQ/PLA will trigger to move from SRQ/PLA format to whatever the Power Receiver is able to support as specified in Section 5.5.2
        //STEP1: Configure the PTU to enter the MPP PTx Continuous power phase and internal Load = 0% of PTU power capability.
        // STEP3: Configure BPP PRU as per FOD PRU prototype1( see 8.2.3.34 )
        public override bool ExecuteTestcase()
        {
            bool success = false;
            ObjComm.Start_Service(testCase.TestId, null);

            // Start the Test                        
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil value is used for the test start, the ConnectCoil prompt and the
                // capture helper.
                CoilType coilType = CoilType.Coil2;

                #region Start Test Case

                // Start Actual Test
                ObjComm.startTestCase_MPP_25W((int)QIPhase_WPC_MPP_25W.MPP_PTX_CPX_MISC_PLA_FORMAT_SEL, coilType, MPP_TestCase_Phase_25W.TC_MPP_PTX_Cpx_MISC_IN_PT, startPingObj: true, isPollStatusEnabled: true);
                #endregion Start Test Case



                #region Give Power Loss configuration internal TPR
                // The power-loss setup prompt comes before the coil connection, so the TPR is
                // configured before the PTx sees a receiver.
                ObjComm.Pol_UserInteractions(TestAction.SetPowerLossConfiguration);
                #endregion

                #region PTU PRU Config
                ObjComm.Pol_UserInteractions(TestAction.ConnectCoil, coilType);
                #endregion

                //Wait for Packets
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));


                // Only the first helper is validated later, so each run should add exactly one
                // capture.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coilType));


            }

            // Stop the service
            ObjComm.Stop_Service(testCase.TestId);
            return success;
        }

        /// <summary>
        /// Validate the Test
        /// </summary>
        /// <returns></returns>


        // This test case verifies that the test device uses SRQ/PLA and PLA formats expected by the Power Transmitter.If the Power receiver PLA format does not match the expected PLA format, then the Power Transmitter shall send SRQ/PLA will trigger to move from SRQ/PLA format to whatever the Power Receiver is able to support as specified in Section 5.5.2
        //STEP1: Configure the PTU to enter the MPP PTx Continuous power phase and internal Load = 0% of PTU power capability.
        // STEP3: Configure BPP PRU as per FOD PRU prototype1( see 8.2.3.34 )
        public override bool ValidateTest()
        {
            bool success = false;


            // Without a capture, the result is forced to OPERATOR_ABORT with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Validate All the Test Cases at one go.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Just Print Test Cases Results as is.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.OPERATOR_ABORT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return success;
        }

        // This test case verifies that the test device uses SRQ/PLA and PLA formats expected by the Power Transmitter.If the Power receiver PLA format does not match the expected PLA format, then the Power Transmitter shall send SRQ/PLA will trigger to move from SRQ/PLA format to whatever the Power Receiver is able to support as specified in Section 5.5.2
        //STEP1: Configure the PTU to enter the MPP PTx Continuous power phase and internal Load = 0% of PTU power capability.
        // STEP3: Configure BPP PRU as per FOD PRU prototype1( see 8.2.3.34 )
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool success = false; ;

            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PLA Format selection", 1);

            #region TR_1
            try
            {
                TR1_Validate_PLAPktFormat(QiPktData, itest1);
            }
            catch (Exception ex)
            {
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
                }
            }
            finally
            {
                // Runs even after an exception, so itest1 is always reported, possibly still
                // NotCompleted.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1 });
            }
            #endregion

            return success;
        }

        private void TR1_Validate_PLAPktFormat(QIvalidationhelper QiPktData, QITestResult itest1)
        {
            QIPhaseControl PT360 = null;
            //get 360khz phase
            QIPhaseControl Neg360 = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase);

            if (Neg360 == null)
            {
                itest1.UpdateTestResult(TestResult.OPERATOR_ABORT);
                itest1.UpdateTestDesc("TPR did not enter 360kHz Negotiation phase");
                return;
            }

            // The power transfer phase is searched only after the negotiation phase index, so a
            // power transfer phase from earlier in the capture is not picked.
            if (((PT360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, Neg360.index)) == null))
            {
                itest1.UpdateTestResult(TestResult.OPERATOR_ABORT);
                itest1.UpdateTestDesc("TPR did not enter 360kHz Power transfer phase");
                return;
            }
            ValidateTestResult(Neg360, PT360, itest1, QiPktData);
        }

        private void ValidateTestResult(QIPhaseControl Neg360, QIPhaseControl PT360, QITestResult itest1, QIvalidationhelper QiPktData)
        {
            QIMsg SRQPlaMessage = null;
            QIMsg SRQPlaResPonse = null;

            bool isACKResponse = false;
            bool isNAKResponse = false;

            // Uses the last BPP_ST that matches both decoded values and starts before power
            // transfer. That is the request the PTx answered most recently before the PLA format
            // took effect.
            if ((SRQPlaMessage = QiPktData.qIMsgs.FindLast(x => x.msgType == MsgType.BPP_ST &&
                x.iMsgElements.GetMsgElement(MsgDecodedEnum.MODE_STATUS).DecodedVal == 160 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EXT_RECT_TYPE).DecodedVal == 2
                && x.dStartTime < PT360.qIMsgs.FirstOrDefault().dStartTime)) == null)
            {
                itest1.UpdateTestResult(TestResult.OPERATOR_ABORT);
                itest1.UpdateTestDesc("TPR did not sent SRQ/PLA packet");
                return;
            }
            //IF SRQ_PLA packet is observed check for the response
            else if ((SRQPlaResPonse = VerifySRQPLAResponse(itest1, SRQPlaMessage, Neg360, out isACKResponse, out isNAKResponse)) == null)
            {
                itest1.UpdateTestResult(TestResult.OPERATOR_ABORT);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, SRQPlaMessage, "TPR did not received response to SRQ/PLA packet");
                return;
            }

            VerifyTestCaseResult(isACKResponse, isNAKResponse, PT360, SRQPlaResPonse, itest1);
        }

        private QIMsg VerifySRQPLAResponse(QITestResult itest1, QIMsg SRQ_Pla, QIPhaseControl Neg360, out bool isACKResponse, out bool isNAKResponse)
        {
            isACKResponse = false;
            isNAKResponse = false;
            // The response is looked for only in the negotiation phase, paired to this specific
            // request.
            QIMsg SRQPlaResPonse = ObjComm.obj_MPPhelper.GetQImessageResponse(Neg360.qIMsgs, SRQ_Pla, MsgDecodedEnum.PLA_BACKSCTR_RESP_DETECTED);

            // Only ACK_2 and NAK_2 set a flag. Any other response type is recorded as an abort but
            // still returned, so the caller goes on with both flags false.
            if (SRQPlaResPonse != null && SRQPlaResPonse.msgType == MsgType.ACK_2)
                isACKResponse = true;
            else if (SRQPlaResPonse != null && SRQPlaResPonse.msgType == MsgType.NAK_2)
                isNAKResponse = true;
            else if (SRQPlaResPonse != null)
            {
                itest1.UpdateTestResult(TestResult.OPERATOR_ABORT);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, SRQPlaResPonse, $"TPR received {SRQPlaResPonse.msgType} response to SRQ/PLA packet. Expected : ACK/NAK");
            }

            return SRQPlaResPonse;
        }

        private void VerifyTestCaseResult(bool isACKResponse, bool isNAKResponse, QIPhaseControl PT360, QIMsg SRQPlaResPonse, QITestResult itest1)
        {
            //Get the first PLA packet received
            QIMsg PLARecivedPacket = PT360.qIMsgs.Find(s => s.msgType == MsgType.Power_Loss_Accounting || s.msgType == MsgType.BPP_IID);
            MsgType ExpectedPTXPLAPacket = MsgType.NOT_SET;

            if (PLARecivedPacket == null)
            {
                itest1.UpdateTestResult(TestResult.OPERATOR_ABORT);
                itest1.UpdateTestDesc("TPR did not receive the expected PLA packet format");
                return;
            }

            // An ACK means BPP_IID is expected, and a NAK means PLA. With neither flag set, the
            // earlier abort result is left as it is.
            ExpectedPTXPLAPacket = isACKResponse ? MsgType.BPP_IID : isNAKResponse ? MsgType.Power_Loss_Accounting : MsgType.NOT_SET;

            if (ExpectedPTXPLAPacket != MsgType.NOT_SET)
            {
                CheckPLAPacketType(ExpectedPTXPLAPacket, PLARecivedPacket, itest1);
            }

        }

        private void CheckPLAPacketType(MsgType expectedMsgType, QIMsg RecievedMessage, QITestResult itest1)
        {
            // Any expected type other than PLA is labelled PLA_2, which here covers BPP_IID.
            string PLAtype= expectedMsgType == MsgType.Power_Loss_Accounting? "PLA":"PLA_2";
            bool isMsgPresentForExpectedPacket = false;
            isMsgPresentForExpectedPacket = RecievedMessage.msgType == expectedMsgType;
            // PASS or FAIL depends only on whether the first data packet type matches the expected
            // one.
            itest1.UpdateTestResult(isMsgPresentForExpectedPacket ? TestResult.PASS : TestResult.FAIL);
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, RecievedMessage.GlobalPktIndex, RecievedMessage.dStartTime, RecievedMessage.dStopTime,
                "PTx DUT received data packet is " + (isMsgPresentForExpectedPacket ? "appropriate" : "inappropriate") + " to the selected PLA Format, Expected: "+ PLAtype+" packet" );
        }
    }
}
