/*
 * Runs one primary-coil session in which the tester sends a FOD status packet, then judges the
 * capture. ExecuteTestcase starts the service and, only for a selected case, starts a V_1_3_3
 * session with a decoded additional-test-case list. It then cycles PTx power, waits for messages
 * while AddStatusMsgs supplies the prompt, and stores the capture in qIvalidationhelpers.
 * ValidateTest must run afterwards: it reads the first stored helper, and ValidateSubTest checks
 * the packet payload and measures T_terminate from the next coil-voltage or DETACH event.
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
    class TEST_PTX_CPX_CFG_S04_ILL_012 : TCExecutionAbstract
    {
        #region ExecuteTest Function

        /// <summary>
        /// Returns false on every path, so the verdict comes only from ValidateTest reading the
        /// helper added here.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testStatus = false;
            // Started before the selection check, so an unselected case still starts and stops the
            // service; it stores no helper, and ValidateTest then reports NotTested.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // update the additional test case enum as required for the test case to execute
                List<byte> additionaltestcasesselected = new List<byte>();
                // Replaces the empty list from the line above; the decoded list is the byte-list
                // argument of StartTestCase_V_1_3.
                additionaltestcasesselected = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._2_7_4_11_1, -1);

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
        /// Only the first helper is validated even if several were stored. ValidateSubTest returns
        /// false on every path, so the real outcome is what it writes into TestResultObject.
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
        /// v1 records the packet check and v3 the termination time. v3 is added only when the
        /// packet itself was found.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool validationstatus = false;
            try
            {
                QITestResult v1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD/qf packet", 1);
                QITestResult v3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);



                QIMsg Illegal_pkt;
                // When this phase is missing, the final else branch judges termination through
                // ValidateIllegalPacketsTermination instead of a packet lookup.
                QIPhaseControl phasectrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1);
                if (phasectrl != null)
                {
                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phasectrl, MsgType.FOD_Status, 1);
                    if (Illegal_pkt != null)
                    {
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.FOD_PAYLOAD);
                        // Index and timing are mapped onto v1 before the verdict, so they are kept
                        // whether the payload passes or not.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(v1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Only 0x39 passes; any other value gives NotTested, not FAIL.
                        // ToString("X") prints uppercase hex without padding, so a value of 10 is
                        // shown as 0xA.
                        if (qIMsgElement.ParamValue == Convert.ToInt32(0x39))
                        {
                            v1.UpdateTestResult(TestResult.PASS);
                            v1.UpdateTestDesc("Tester sent FOD data packet with payload as 0x" + qIMsgElement.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        }
                        else
                        {
                            v1.UpdateTestResult(TestResult.NotTested);
                            v1.UpdateTestDesc("Tester sent FOD data packet with payload as 0x" + qIMsgElement.ParamValue.ToString("X"));
                        }
                        qITest.AddTest(v1, true);
                        // Find returns the first match in list order. The start time must be
                        // strictly later than the packet's, so an event that starts exactly when
                        // the packet starts is not matched.
                        AssersionMsg fwAssersion = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VOUT_OUT_OF_COIL && x.dStartTime > Illegal_pkt.dStartTime);
                        if (fwAssersion != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(v3, fwAssersion, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // When no coil voltage event is found, the first DETACH message after
                            // the packet is used as the end point of the measurement instead.
                            QIMsg UVlqiMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.DETACH && x.dStartTime > (Illegal_pkt.dStartTime));
                            if (UVlqiMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(v3, UVlqiMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither event after the packet, v3 fails and no time is
                                // measured.
                                v3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                v3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(v3, true);
                    }
                    else
                    {
                        // A phase with no FOD_Status packet adds only v1, as NotTested; no
                        // T_terminate subtest is recorded.
                        v1.UpdateTestResult(TestResult.NotTested);
                        v1.UpdateTestDesc("Tester unable to send FOD packet,Verify the setup and rerun");
                        qITest.AddTest(v1, true);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(v1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.FOD_Status));
                    qITest.AddTest(v1, true);
                }
            }
            catch (Exception ex)
            {
                // The error is logged under the test id and not rethrown. Any subtests already
                // added to qITest stay there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return validationstatus;
        }
        #endregion

        #region Supporting Functions

        #region Msg desc for UI

        /// <summary>
        /// Builds the single prompt element passed to waitforvalidMsgs, which tracks FOD_Status and
        /// holds the texts shown before and after the packet is seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement Att_startMsg;
            Att_startMsg = new StatusMessageElement(MsgType.FOD_Status, false, 1, MsgDecodedEnum.TX_MSG_INDEX);
            Att_startMsg.strReceivedExpData = "Tester sent FOD/qf data packet.";
            Att_startMsg.strNotreceivedExpData = "Tester yet to send FOD/qf data packet, please adjust the coil!";

            statusMessageElements.Add(Att_startMsg);

            return new StatusMessage(statusMessageElements, 1);
        }
        #endregion

        #endregion

    }
}
