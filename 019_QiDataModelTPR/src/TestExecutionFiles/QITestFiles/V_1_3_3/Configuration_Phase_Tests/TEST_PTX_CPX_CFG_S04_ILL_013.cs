/*
 * Runs one primary-coil session in which the tester sends an ADC/auth packet, then judges the
 * capture. ExecuteTestcase starts the service and, for a selected case only, starts a V_1_3_3
 * session with a decoded additional-test-case list. It then toggles PTx power, waits for messages
 * with the prompt from AddStatusMsgs, and stores the capture as a helper. ValidateTest, run after
 * it, passes the first helper to ValidateSubTest, which looks for the packet in the negotiation
 * phase and times termination.
 */
using AppFrameWork;
using TelroTra;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests

{
    class TEST_PTX_CPX_CFG_S04_ILL_013 : TCExecutionAbstract
    {
        #region ExecuteTest Function

        /// <summary>
        /// Always returns false. The stored helper is the real output, and ValidateTest must follow
        /// on the same instance.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testStatus = false;
            // This runs before the m_IsSelected test, so even an unselected case starts and stops
            // the service; with no helper stored, ValidateTest gives NotTested.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // update the additional test case enum as required for the test case to execute
                List<byte> additionaltestcasesselected = new List<byte>();
                // The decoded list overwrites the empty one and is handed to StartTestCase_V_1_3
                // as its byte list.
                additionaltestcasesselected = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._2_7_4_12, -1);

                // start the session
                ObjComm.StartTestCase_V_1_3(8, CoilType.PRIMARY_COIL, SectionID.NONE, false, true, additionaltestcasesselected, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);

                // make sure provide the action as stop and start for individual test cases
                // below code are called after the service started

                ObjComm.Pol_UserInteractions(TestAction.Power_Off_PTx, CoilType.PRIMARY_COIL);
                // provide the TPP as required.
                ObjComm.Pol_UserInteractions(TestAction.Power_On_PTx, CoilType.PRIMARY_COIL);
                // below code are called when ready to collect the messages - minimum 1 min
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // validation is called after the messages updated from the service
                // make sure validation of messages are called here
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRIMARY_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return testStatus;


        }
        #endregion

        #region Validate Test Function

        /// <summary>
        /// Reads only qIvalidationhelpers[0]. The return value is always false because
        /// ValidateSubTest never returns true; results live in TestResultObject.
        /// </summary>
        public override bool ValidateTest()
        {
            bool testStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {

                testStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);


            }
            else // if no packets are updated, NT result is updated.
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }

            return testStatus;
        }

        #endregion

        #region Sub test wise validation of msgs collected
        /// <summary>
        /// v1 covers the ADC/auth packet and v3 the T_terminate measurement. v3 is recorded only
        /// once the packet is found.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool validationstatus = false;
            try
            {
                QITestResult v1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADC/auth packet", 1);
                QITestResult v3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);



                QIMsg Illegal_pkt;
                // Searches for the negotiation phase. A null result sends the check to
                // ValidateIllegalPacketsTermination with the Auxiliary_Data_Control message
                // length.
                QIPhaseControl phasectrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 1);
                if (phasectrl != null)
                {
                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phasectrl, MsgType.Auxiliary_Data_Control, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(v1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // VerifyADCPacket receives v1 and the packet with 2 and 16. PASS and the
                        // description are then written to v1 unconditionally once the packet
                        // exists.
                        ObjComm.objhelper.VerifyADCPacket(v1, Illegal_pkt, 2, 16);
                        v1.UpdateTestResult(TestResult.PASS);
                        v1.UpdateTestDesc("Tester sent ADC/auth data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        qITest.AddTest(v1, true);
                        // The coil voltage drop after the packet is preferred; a DETACH message
                        // is the fallback.
                        AssersionMsg fwAssersion = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VOUT_OUT_OF_COIL && x.dStartTime > Illegal_pkt.dStartTime);
                        // The search needs a start strictly after the packet's start. List.Find
                        // takes the first such entry in list order.
                        if (fwAssersion != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(v3, fwAssersion, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            QIMsg UVlqiMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.DETACH && x.dStartTime > (Illegal_pkt.dStartTime));
                            if (UVlqiMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(v3, UVlqiMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // When neither event follows the packet, v3 is failed without a
                                // measurement.
                                v3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                v3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(v3, true);
                    }
                    else
                    {
                        // A negotiation phase without the packet records v1 as NotTested and skips
                        // v3 entirely.
                        v1.UpdateTestResult(TestResult.NotTested);
                        v1.UpdateTestDesc("Tester unable to send ADC/auth packet,Verify the setup and rerun");
                        qITest.AddTest(v1, true);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(v1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Control));
                    qITest.AddTest(v1, true);

                }
            }

            catch (Exception ex)
            {
                // Exceptions are logged with the test id and not rethrown. The method still
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return validationstatus;
        }
        #endregion

        #region Supporting Functions

        #region Msg desc for UI

        /// <summary>
        /// Supplies waitforvalidMsgs with one element tracking Auxiliary_Data_Control, plus the
        /// texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement Att_startMsg;
            Att_startMsg = new StatusMessageElement(MsgType.Auxiliary_Data_Control, false, 1, MsgDecodedEnum.TX_MSG_INDEX);
            Att_startMsg.strReceivedExpData = "Tester sent ADC/auth data packet.";
            Att_startMsg.strNotreceivedExpData = "Tester yet to send ADC/auth data packet, please adjust the coil!";

            statusMessageElements.Add(Att_startMsg);

            return new StatusMessage(statusMessageElements, 1);
        }
        #endregion

        #endregion

    }
}
