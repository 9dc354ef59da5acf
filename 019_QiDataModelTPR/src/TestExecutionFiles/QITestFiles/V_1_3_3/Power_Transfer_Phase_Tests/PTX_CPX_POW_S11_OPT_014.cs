/*
 * Runs one Qi power-transfer test on the load coil and then evaluates the captured traffic.
 * ExecuteTestcase starts the service and issues a start command with a proprietary payload. It
 * then has the operator align and remove the coil, waits on the status messages defined by
 * AddStatusMsgs, and stores the captured messages as a QIvalidationhelper. ValidateTest takes the
 * first stored helper and passes it to ValidateSubTest, which grades three things: the RP/0 packet
 * in power transfer, the count of proprietary packets in the earlier calibration phase, and the
 * identification packet in the earlier configuration phase. ExecuteTestcase must run first,
 * because it is what fills qIvalidationhelpers.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class PTX_CPX_POW_S11_OPT_014 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // This call is paired with Stop_Service at the end of the method, which is reached
            // whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // If the case is not selected, no helper is added in this run, and ValidateTest fails
            // the case when the list is empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is the header byte 0xC4 followed by the result of UpdatePayload for
                // that byte, and it is passed as AdditionalBytes.
                List<byte> payload = new List<byte>();
                payload.Add(0xC4);
                payload.AddRange(ObjComm.objhelper.UpdatePayload(0xC4));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(53, CoilType.LoadCoil, SectionID.BUTTON_COIL,AdditionalBytes: payload);
                // The operator steps run in this sequence: align the load coil, pause with
                // WaitFor(500), then the removal action.
                ObjComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.Load);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.RemoveOp, CoilType.LoadCoil);
                // Waits for the two status messages from AddStatusMsgs, counting from the current
                // iFWmsupdateCount.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This stores the captured messages for grading; ValidateTest uses only the first
                // element.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLAINCE, CoilType.LoadCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            // An empty list means nothing was captured, so the case fails with a setup hint and
            // ValidateSubTest is skipped.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        /// <summary>
        /// Adds sub-results to qITest in order. A missing RP/0 phase or RP/0 packet adds test1
        /// alone, with NONE; otherwise test1, test2 and test3 are all added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);
                QITestResult test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PROP/16 Packet", 1);
                QITestResult test3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);
                // Finds the power transfer phase with RP/0; its index is used to search backward
                // for the calibration and configuration phases.
                QIPhaseControl qIPhase0 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.RP_0);
                if (qIPhase0 != null)
                {
                    // PASS is set before the packet lookup and becomes NONE if msg0 is null.
                    test1.UpdateTestResult(TestResult.PASS);
                    QIMsg msg0 = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase0, MsgType.RP_0, 1);
                    if (msg0 != null)
                    {
                        // The "0.##" format rounds to two decimals at most, so 7.005 prints as
                        // 7.01 and 7.5 prints as 7.5.
                        test1.UpdateTestDesc("Tester sent RP/0 packet at " + msg0.dStartTime.ToString("0.##"));
                        qITest.AddTest(test1);
                        QIPhaseControl qIPhaseCalibration = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, qIPhase0.index);
                        if (qIPhaseCalibration != null)
                        {
                            var proplists = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseCalibration.qIMsgs, MsgType.Proprietary_0xC4);
                            // At least three PROP/16 packets are required. Two found gives FAIL
                            // with "Tester sent 2 PROP/16 packets", and three or more gives PASS.
                            if (proplists.Count >= 3)
                            {
                                 test2.UpdateTestResult(TestResult.PASS);
                                // The first packet's start time fills both timing arguments, so
                                // the mapped span is a single point.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test2, proplists.First().GlobalPktIndex, proplists.First().dStartTime, proplists.First().dStartTime);
                            }
                            else test2.UpdateTestResult(TestResult.FAIL);
                            // The description records the count whatever the verdict.
                            test2.UpdateTestDesc("Tester sent " + proplists.Count.ToString() + " PROP/16 packets");
                        }
                        else
                        {
                            test2.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            test2.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(test2);
                        QIPhaseControl qPhaseConfiguration = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIPhase0.index);
                        if (qPhaseConfiguration != null)
                        {
                            // List.Find returns null when there is no Identification message;
                            // test3's verdict is set by VerifyIdentificationPacket.
                            ObjComm.objhelper.VerifyIdentificationPacket(test3, qPhaseConfiguration.qIMsgs.Find(x => x.msgType == MsgType.Identification), coilType: CoilType.Load);
                        }
                        else
                        {
                            test3.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            test3.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(test3);
                    }
                    else
                    {
                        test1.UpdateTestResult(TestResult.NONE);
                        test1.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(test1);
                    }
                }
                else
                {
                    test1.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    test1.UpdateTestResult(TestResult.NONE);
                    qITest.AddTest(test1);
                }

            }
            catch (Exception ex)
            {
                // The exception is logged only. Sub-results already added to qITest are kept, and
                // the remaining ones are not added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> ValidateTest()" + ex?.ToString());

            }
            return retVal;

        }
        /// <summary>
        /// Lists the two awaited messages, COMPLETE first and then the proprietary packet. Each has
        /// texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var qIMsgs = new List<StatusMessageElement>();
            StatusMessageElement statusMsg1= new StatusMessageElement(MsgType.COMPLETE, false, 1, MsgDecodedEnum.PHASE_CONTINUE);
            statusMsg1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            qIMsgs.Add(statusMsg1);

            StatusMessageElement statusMsg2 = new StatusMessageElement(MsgType.Proprietary_0xC4, false, 2, MsgDecodedEnum.PHASE_CONTINUE);
            statusMsg2.strReceivedExpData = "Tester sent Prop/16 data packet.";
            statusMsg2.strNotreceivedExpData = "Tester yet to send Prop/16 data packet, please adjust the coil!";
            qIMsgs.Add(statusMsg2);

            return new StatusMessage(qIMsgs, 2);
        }
    }
}
