/*
 * Runs one primary-coil session in which the tester sends an ADT/2e packet built from a leading
 * 0x38 byte and the bytes from UpdatePayload, then checks how the capture ends. ExecuteTestcase,
 * for a selected case, passes that byte list to StartTestCase_V_1_3, cycles PTx power, waits for
 * messages using AddStatusMsgs, and stores a helper. ValidateTest, called afterwards, validates
 * the first helper through ValidateSubTest. That method accepts the packet on presence alone and
 * times termination from the next coil-voltage or DETACH event.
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
    class TEST_PTX_CPX_CFG_S04_ILL_014 : TCExecutionAbstract
    {
        #region ExecuteTest Function
        /// <summary>
        /// Reassigned on each selected run and read only when pkt_Payload is built.
        /// </summary>
        List<byte> payload = new List<byte>();

        public override bool ExecuteTestcase()
        {
            bool testStatus = false;
            // Runs before the selection check, so the service is also started and stopped for an
            // unselected case, which stores no helper and ends as NotTested.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload(0x38);
                // The list starts with 0x38 followed by the bytes UpdatePayload returned. If it
                // returned {a, b}, the list is {0x38, a, b}, and it goes in as the byte-list
                // argument of StartTestCase_V_1_3.
                List<byte> pkt_Payload = new List<byte>() { 0x38 };
                pkt_Payload.AddRange(payload);

                // start the session
                ObjComm.StartTestCase_V_1_3(8, CoilType.PRIMARY_COIL, SectionID.NONE, false, true, pkt_Payload, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);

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

            // Always false. ValidateTest, run later on this instance, produces the outcome from
            // the stored helper.
            return testStatus;

        }
        #endregion

        #region Validate Test Function

        /// <summary>
        /// Only the first stored helper is checked. ValidateSubTest returns false on every path, so
        /// this does too; the verdict is written into TestResultObject.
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
        /// v1 holds the packet check and v3 the termination time. v3 is only added after the packet
        /// is found.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool validationstatus = false;
            try
            {
                QITestResult v1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2e packet", 1);
                QITestResult v3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);



                QIMsg Illegal_pkt;
                // If the negotiation phase is absent, the final else branch calls
                // ValidateIllegalPacketsTermination with the Auxiliary_Data_Transport_2_Even
                // message length.
                QIPhaseControl phasectrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 1);
                if (phasectrl != null)
                {
                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phasectrl, MsgType.Auxiliary_Data_Transport_2_Even, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(v1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The packet contents are not inspected here; finding the ADT/2e packet in
                        // the phase is enough for PASS.
                        v1.UpdateTestResult(TestResult.PASS);
                        v1.UpdateTestDesc("Tester sent ADT/2e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        qITest.AddTest(v1, true);
                        // The coil voltage event after the packet is used first, and the DETACH
                        // message only when none is found.
                        AssersionMsg fwAssersion = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VOUT_OUT_OF_COIL && x.dStartTime > Illegal_pkt.dStartTime);
                        if (fwAssersion != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(v3, fwAssersion, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Find yields the first entry in list order, and only one starting
                            // strictly after the packet.
                            QIMsg UVlqiMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.DETACH && x.dStartTime > (Illegal_pkt.dStartTime));
                            if (UVlqiMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(v3, UVlqiMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // No event after the packet leaves v3 failed, with no time
                                // measured.
                                v3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                v3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(v3, true);
                    }
                    else
                    {
                        // If the packet is missing from the phase, only v1 is recorded, as
                        // NotTested.
                        v1.UpdateTestResult(TestResult.NotTested);
                        v1.UpdateTestDesc("Tester unable to send ADT/2e packet,Verify the setup and rerun");
                        qITest.AddTest(v1, true);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(v1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_2_Even));
                    qITest.AddTest(v1, true);
                }
            }
            catch (Exception ex)
            {
                // Logged under the test id and not rethrown. Subtests added before the error
                // remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return validationstatus;
        }
        #endregion

        #region Supporting Functions

        #region Msg desc for UI

        /// <summary>
        /// Returns a StatusMessage with one element watching Auxiliary_Data_Transport_2_Even,
        /// carrying the texts for seen and not-yet-seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement Att_startMsg;
            Att_startMsg = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_2_Even, false, 1, MsgDecodedEnum.TX_MSG_INDEX);
            Att_startMsg.strReceivedExpData = "Tester sent ADT/2e data packet.";
            Att_startMsg.strNotreceivedExpData = "Tester yet to send ADT/2e data packet, please adjust the coil!";

            statusMessageElements.Add(Att_startMsg);

            return new StatusMessage(statusMessageElements, 1);
        }
        #endregion

        #endregion

    }
}
