/*
 * Runs one compliance test case and then grades the captured trace. ExecuteTestcase starts the
 * service, sends a configuration whose payload starts with byte 88, walks the operator through the
 * coil steps, waits for traffic using the prompts built by AddStatusMsgs, and stores the capture
 * in qIvalidationhelpers. ValidateTest must run after that. It passes the first stored capture to
 * ValidateSubTest. ValidateSubTest looks for an RP/0 power packet, counts PROP/5 packets in the
 * calibration phase found from the power phase's index, and checks the ID packet of the
 * configuration phase.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Linq;
using QiDataModelTPR;
using System.Windows.Forms;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Verify that the Tester sends PROP/5 packets before the BSUT enters the Power Transfer Phase with RP/0.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_OPT_026 : TCExecutionAbstract
    {
        #region Implementation of TCExecutionAbstract

        /// <summary>
        /// Test Case Execute
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool bStatus = false;
            // The service starts before the selection check and stops at the end, so it also runs
            // when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> lstByte = new List<Byte>();
                // The first payload byte is 88. The same value goes to UpdatePayload, and the
                // bytes it returns make up the rest of the payload.
                lstByte.Add(88);
                lstByte.AddRange(ObjComm.objhelper.UpdatePayload(88));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(
                                            53,
                                            CoilType.Coil_5,
                                            SectionID.Proximity,
                                            false,
                                            false,
                                            lstByte,
                                            false,
                                            -1,
                                            true,
                                            0
                                           );
                // The steps run in this order: the start prompt, a WaitFor pause, then the coil
                // action for Coil_5, the same coil given to StartTestCase_V_1_3.
                ObjComm.Pol_UserInteractions(TestAction.TestStart);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.Action, CoilType.Coil_5);
                // Waits for captured traffic, showing the operator the two expectations from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // A capture is stored only when the test is selected, and ValidateTest reads only
                // the first entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BASIC_TEST, CoilType.Coil_5));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // bStatus is never changed here, so ExecuteTestcase returns false. The outcome is
            // recorded on TestResultObject during validation.
            return bStatus;
        }
        /// <summary>
        /// Grades only the first stored capture. When nothing is stored, the whole test is marked
        /// INCONCLUSIVE with a re-run hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bStatus;
        }
        /// <summary>
        /// Builds up to three child results with indices 0 to 2 and appends them to qITest in that
        /// order. If the power phase or the RP/0 packet is missing, only result 1 is appended, with
        /// FAIL. Any exception is logged, and results appended before it stay in place.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bStatus = false;
            QiDataResultsModel.QITestResult qITestResult1;
            QiDataResultsModel.QITestResult qITestResult2;
            QiDataResultsModel.QITestResult qITestResult3;
            try
            {
                qITestResult1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0); //TestCaseInof 1 - Verifing if BSUT Entered Power Phase 
                qITestResult2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PROP/5 Packet", 1);
                qITestResult3 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);
                // A null result here means no matching POWER phase was found in the capture, and
                // result 1 fails.
                QIPhaseControl power = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.POWER, 0, 0, MsgType.Power_Transfer);
                if (power != null)
                {
                    // Result 1 is set to NONE as soon as the phase exists. It becomes FAIL only if
                    // the packet lookup below returns null.
                    qITestResult1.UpdateTestResult(TestResult.NONE);
                    QIMsg lastValPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(power, MsgType.Power_Transfer, 1);
                    if (lastValPkt != null)
                    {
                        // The time is formatted with at most two decimals, so 3.14159 prints as
                        // 3.14 and 12.5 as 12.5.
                        qITestResult1.UpdateTestDesc("Tester sent RP/0 packet at " + lastValPkt.dStartTime.ToString("0.##"));
                        qITest.AddTest(qITestResult1);
                        // Calibration Phase Validation
                        QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, power.index);
                        // The calibration phase is found relative to power.index. If it is
                        // missing, the PROP/5 check is INCONCLUSIVE, not FAIL.
                        if (qIPhaseControl != null)
                        {
                            List<QIMsg> lstPropContainingFP = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType.Proprietary_0x58);
                            // At least three PROP/5 packets are needed. With 2, the check is
                            // INCONCLUSIVE. With 4, it is NONE and its timing is mapped to the
                            // first packet. The count text is written in both cases.
                            if (lstPropContainingFP.Count >= 3)
                            {
                                qITestResult2.UpdateTestResult(TestResult.NONE);
                                // The index and both time arguments come from the first packet, so
                                // the start and end times are the same.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, lstPropContainingFP.First().GlobalPktIndex, lstPropContainingFP.First().dStartTime, lstPropContainingFP.First().dStartTime);
                            }
                            else
                                qITestResult2.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITestResult2.UpdateTestDesc("Tester sent " + lstPropContainingFP.Count + " PROP/5 packets");

                        }
                        else
                        {
                            qITestResult2.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            qITestResult2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        }
                        // Result 2 is appended whether or not the calibration phase was found.
                        qITest.AddTest(qITestResult2);
                        // Configuration Phase Validation
                        qIPhaseControl = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, power.index);
                        // The ID check runs even when the calibration check was inconclusive,
                        // because the two phase lookups are independent.
                        if (qIPhaseControl != null)
                        {
                            // List.Find gives null when the phase has no Identification message,
                            // and that null is passed on to VerifyIdentificationPacket.
                            ObjComm.objhelper.VerifyIdentificationPacket(qITestResult3, qIPhaseControl.qIMsgs.Find(t => t.msgType == MsgType.Identification), -1, 2, 1);
                        }
                        else
                        {
                            qITestResult3.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            qITestResult3.UpdateTestResult(TestResult.INCONCLUSIVE);
                        }
                        qITest.AddTest(qITestResult3);
                    }
                    else
                    {
                        // A missing RP/0 packet fails result 1 and skips the calibration and ID
                        // checks.
                        qITestResult1.UpdateTestResult(TestResult.FAIL);
                        qITestResult1.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(qITestResult1);
                    }
                }
                else
                {
                    qITestResult1.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    qITestResult1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITestResult1);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id and is not rethrown, so bStatus is
                // still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STACKTRACE, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bStatus;
        }
        /// <summary>
        /// Builds the expectations shown while ExecuteTestcase waits: communication first, then the
        /// PROP/5 packet. Each one has a text for received and a text for not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStsMsgs = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Communication, false, 1, MsgDecodedEnum.ReceivedPacket);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStsMsgs.Add(statusMessageElement);
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Proprietary_0x58, false, 2, MsgDecodedEnum.ReceivedPacket);
            statusMessageElement1.strReceivedExpData = "Tester sent Prop/5 data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send Prop/5 data packet, please adjust the coil!";
            lstStsMsgs.Add(statusMessageElement1);
            // The count passed here matches the two elements added above.
            return new StatusMessage(lstStsMsgs, 2);
        }
        #endregion
    }
}
