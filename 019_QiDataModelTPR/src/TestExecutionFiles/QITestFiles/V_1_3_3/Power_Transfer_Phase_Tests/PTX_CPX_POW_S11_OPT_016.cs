/*
 * Runs an optional power-transfer test: a tester with the FO coil sends a prepared RP/0 payload
 * and the captured message stream is then graded. ExecuteTestcase drives the hardware and stores
 * one QIvalidationhelper built from the updated messages. ValidateTest hands that helper to
 * ValidateSubTest, which works backward from the power-transfer phase that holds the RP/0 packet.
 * From that phase it checks the preceding Calibration and Ping phases and writes three numbered
 * sub-results into the case's result. ExecuteTestcase must run first, because ValidateTest reports
 * NEEDS_RECHECK when no helper was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Security;
using LordeLix;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;

using PacketModuleLib;




using static LordeLix.QIHelper;
using static ElteNor.QIHelper;




namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class PTX_CPX_POW_S11_OPT_016 : TCExecutionAbstract
    {

        public override bool ExecuteTestcase()
        {
            bool functionRet = false;

            // The service is opened before the selection check and closed after it, so an
            // unselected case still starts and stops the service without running any steps.
            ObjComm.Start_Service(testCase.TestId, null, false,223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload list starts with the byte 228, followed by whatever UpdatePayload
                // returns for that same value.
                List<byte> RPP_228 = new List<byte>();
                RPP_228.Add(228);
                RPP_228.AddRange(ObjComm.objhelper.UpdatePayload(228));

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.StartTestCase_V_1_3(53, CoilType.FO_COIL, SectionID.TC_10, false, false, RPP_228, false, -1, true, 0, true, false, -1, QISpecVersion.V_1_3_3);
                // The MP coil is removed, and after a 500 wait the FO coil is placed, so the
                // exchange is captured on the FO coil that the test case was started with.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.MP_COIL, true, true, false);
                ObjComm.WaitFor(500, null, false);
                ObjComm.Pol_UserInteractions(TestAction.PLACE, CoilType.FO_COIL, true, true, false);
                // Waits until the status messages from AddStatusMsgs (SPP first, then
                // Charge_Status) are seen, or until the 3 * 60 limit passes, counting from
                // iFWmsupdateCount.
                ObjComm.waitforvalidMsgs(10, 3 * 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one helper is added here, and ValidateTest reads index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.OPTIONAL, CoilType.FO_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return functionRet;
        }

        public override bool ValidateTest()
        {
            bool functionRet = false;

            if (qIvalidationhelpers.Count > 0)
            {
                functionRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest left on the object, through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list means no capture was stored, so the case is flagged for a
                // re-run rather than failed.
                testCase.TestResultObject.UpdateTestResult(TestResult.NEEDS_RECHECK);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return functionRet;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool functionRet = false;

            try
            {
                // The second constructor argument (0, 1, 2) numbers the three sub-results in the
                // order they are added to qITest.
                QITestResult testresult0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);
                QITestResult testresult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved Packet", 1);
                QITestResult testresult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);


                // Looks up the power-transfer phase that carries an RP_0 message. Its index is the
                // anchor for the backward searches for the Calibration and Ping phases.
                QIPhaseControl RPPPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.RPP_0);
                if (RPPPhase != null)
                {

                    // PASS is set as soon as the phase exists. The branch at 130 overwrites it
                    // with FAIL if the packet itself cannot be taken out of that phase.
                    testresult0.UpdateTestResult(TestResult.PASS);

                    QIMsg RPP0pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(RPPPhase, MsgType.RPP_0);
                    if (RPP0pkt != null)
                    {
                        testresult0.UpdateTestDesc("Tester sent RP/0 packet at " + RPP0pkt.dStartTime.ToString("0.##"));
                        qITest.AddTest(testresult0, true);


                        // Searches for the Calibration phase before the RP/0 phase's index, so a
                        // later calibration phase is not counted.
                        QIPhaseControl CalibrationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, RPPPhase.index);
                        if (CalibrationPhase != null)
                        {
                            List<QIMsg> rRPPPkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(CalibrationPhase.qIMsgs, MsgType.Charge_Status);
                            // Three or more Charge_Status packets in that phase pass. For example,
                            // 2 packets give NEEDS_RECHECK with the description "Tester sent 2
                            // Reserved packets".
                            if (rRPPPkts.Count >= 3)
                            {
                                testresult1.UpdateTestResult(TestResult.PASS);
                                // The index and timing recorded are those of the first matching
                                // packet; its start time is passed for both time arguments.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testresult1, rRPPPkts.First().GlobalPktIndex, rRPPPkts.First().dStartTime, rRPPPkts.First().dStartTime);
                            }
                            else
                                testresult1.UpdateTestResult(TestResult.NEEDS_RECHECK);

                            testresult1.UpdateTestDesc("Tester sent " + rRPPPkts.Count.ToString() + " Reserved packets");

                        }
                        else
                        {
                            testresult1.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            testresult1.UpdateTestResult(TestResult.NEEDS_RECHECK);
                        }
                        qITest.AddTest(testresult1, true);

                        QIPhaseControl pingPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, RPPPhase.index);
                        if (pingPhase != null)
                        {
                            // Passes the first Identification message of the Ping phase, found
                            // with Find, together with fixed arguments to the shared verifier,
                            // which writes the third sub-result.
                            ObjComm.objhelper.VerifyIdentificationPacket(testresult2, pingPhase.qIMsgs.Find(x => x.msgType == MsgType.Identification), -1, 2, 1, 0);
                        }
                        else
                        {
                            testresult2.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            testresult2.UpdateTestResult(TestResult.NEEDS_RECHECK);
                        }
                        qITest.AddTest(testresult2, true);
                    }
                    else
                    {
                        // Sub-results 1 and 2 are only added when the RP/0 packet is found, so on
                        // this path the result holds sub-result 0 alone.
                        testresult0.UpdateTestResult(TestResult.FAIL);
                        testresult0.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(testresult0, true);
                    }
                }
                else
                {
                    testresult0.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    testresult0.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(testresult0, true);
                }


            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex); }

            // Any exception inside the checks is logged by the catch above and is not rethrown.
            // Sub-results already added remain on qITest.
            return functionRet;
        }


        #region -- StatusMessage --

        /// <summary>
        /// Each element pairs a message type and its position (1, 2) with the texts shown while it
        /// is received or still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgArray = new List<StatusMessageElement>();

            StatusMessageElement Msg = new StatusMessageElement(MsgType.SPP, false, 1, MsgDecodedEnum.NA);
            Msg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            Msg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgArray.Add(Msg);

            StatusMessageElement Msg1 = new StatusMessageElement(MsgType.Charge_Status, false, 2, MsgDecodedEnum.NA);
            Msg1.strReceivedExpData = "Tester sent Reserved data packet.";
            Msg1.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";
            StatusMsgArray.Add(Msg1);

            return new StatusMessage(StatusMsgArray, 2);
        }
        #endregion





        #region -- Execution Validity Checking functions --
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        #endregion





    }
}
