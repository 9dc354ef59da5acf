/*
 * Runs a power-transfer test case on a low-power coil and then checks the captured Qi message log.
 * ExecuteTestcase starts the service. Only when the test case is selected does it build the input
 * bytes, start the test, prompt the operator, wait for ping and charge-status messages, and store
 * the capture as one validation helper. ValidateTest passes that helper to ValidateSubTest, which
 * adds sub-results for the RP/0 packet, the number of charge-status packets and the ID packet
 * check. Execution must run before validation; when nothing was captured, validation reports a
 * communication error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    class PTX_CPX_POW_S11_OPT_019 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool results = false;

            // Start_Service and Stop_Service bracket the run with the same test id, and
            // Stop_Service runs whether or not the case is selected, so an unselected case only
            // opens and closes the service.
            ObjComm.Start_Service(testCase.TestId);           
           
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The empty list is replaced by the bytes EnumDecodeV_1_3 returns for
                // MainTestLine, and one more byte is appended to them before they go to
                // StartTestCase_V_1_3.
                List<byte> CHS_LB = new List<byte>();
                CHS_LB = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.MainTestLine, -1);

                //50%
                CHS_LB.Add(0x32);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Starts S11_OPT_019 on the low-power coil in the power-transfer section with the
                // decoded bytes plus the appended one, under spec version 2.0.1.
                ObjComm.StartTestCase_V_1_3(AdditionalTestcasesEnum_V_1_3.S11_OPT_019, CoilType.LowPower, SectionID.Power_Transfer_Phase, false, false, CHS_LB, false, -1, true, 0, true, false, -1, QISpecVersion.V_2_0_1);
                ObjComm.Pol_UserInteractions(TestAction.TestExecute, CoilType.Downg_ACC, true);
               
                ObjComm.WaitFor(500); // making sure for ping messages are captured

                ObjComm.Pol_UserInteractions(TestAction.USER_ADJUST_COIL, CoilType.LowPower, true);
                // After the coil-adjust prompt, waitforvalidMsgs waits on the ping and CHS status
                // elements built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages become the only helper, which ValidateTest later reads as
                // qIvalidationhelpers[0].
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BimodalTest_SingleTest, CoilType.LowPower));                
            }

            ObjComm.Stop_Service(testCase.TestId);
            return results;
        }

        /// <summary>
        /// Only the first captured helper is validated. ValidateSubTest adds its sub-results to
        /// TestResultObject, and the object's own TestResult is then passed back to
        /// UpdateTestResult. An empty helper list, as after an unselected run, gives
        /// COMMUNICATION_ERROR with a re-run hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return result;
        }

        /// <summary>
        /// A sub-result is added to qITest only after its outcome is set. If the power-transfer
        /// phase or its RP packet is missing, only the RP/0 result is added, as FAIL. Otherwise all
        /// three are added. If an exception is thrown, the sub-results added before it stay on
        /// qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool results = false;
            try
            {                
                QITestResult qiResult_RP_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);
                QITestResult qiResult_CHS = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Charge Status Packet", 1);
                QITestResult qiResult_ID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);

                #region RP/0
                QIPhaseControl qiPhase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PWR_CHARGE, 0, 0, MsgType.EPP);

                // Finding the PWR_CHARGE phase is enough to mark RP/0 as PASS, and that becomes
                // FAIL below if the phase holds no RP packet.
                if(qiPhase_PT != null)
                {
                    qiResult_RP_0.UpdateTestResult(TestResult.PASS);

                    // The RP packet's start time becomes the upper bound of the window used to
                    // count CHS packets.
                    QIMsg qIMsg_RP = ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhase_PT, MsgType.EPP, 1);

                    if(qIMsg_RP != null)
                    {
                        // The first message of the ping phase before the power-transfer phase sets
                        // the lower bound. If that phase is null or has no messages, the filter
                        // throws as soon as it tests a message, and the catch logs it before any
                        // sub-result is added.
                        QIPhaseControl qIPhase_Ping = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, qiPhase_PT.index);
                        // Both bounds are start times.
                        var qiPhasePkts = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_Ping.qIMsgs.First().dStartTime && x.dStartTime <= qIMsg_RP.dStartTime);

                        // The time is printed with at most two decimals, so 1234.5678 prints as
                        // "1234.57".
                        qiResult_RP_0.UpdateTestDesc("Tester sent RP/0 packet at " + qIMsg_RP.dStartTime.ToString("0.##"), -1);
                        qITest.AddTest(qiResult_RP_0);

                        // Counts the CHS packets inside the window. For example, with the first
                        // ping message at 120.0 and RP at 950.5, only packets starting from 120.0
                        // through 950.5 count.
                        List<QIMsg> qiMsg_CHS = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qiPhasePkts, MsgType.Charge_Status);

                        // Three or more CHS packets pass. Two packets give COMMUNICATION_ERROR
                        // rather than FAIL, with the description "Tester sent 2 CHS packets".
                        if (qiMsg_CHS.Count >= 3)
                        {
                            qiResult_CHS.UpdateTestResult(TestResult.PASS);
                            // The pass result points at the first CHS packet and uses its start
                            // time for both timing bounds.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiResult_CHS, qiMsg_CHS.First().GlobalPktIndex, qiMsg_CHS.First().dStartTime, qiMsg_CHS.First().dStartTime);
                        }
                        else
                            qiResult_CHS.UpdateTestResult(TestResult.COMMUNICATION_ERROR);

                        qiResult_CHS.UpdateTestDesc("Tester sent " + qiMsg_CHS.Count + " CHS packets", -1);
                        qITest.AddTest(qiResult_CHS);

                        // The ID packet is taken from the configuration phase that precedes the
                        // power-transfer phase.
                        QIPhaseControl qiPhase_CFG = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qiPhase_PT.index);

                        if (qiPhase_CFG != null)
                        {
                            // List.Find gives null when that phase has no individualMsg, and that
                            // value goes to VerifyIdentificationPacket unchanged.
                            ObjComm.objhelper.VerifyIdentificationPacket(qiResult_ID, qiPhase_CFG.qIMsgs.Find(x => x.msgType == MsgType.individualMsg), -1, 2, 1);

                        }
                        else
                        {
                            qiResult_ID.UpdateTestDesc("BSUT could not enter into Configuration Phase.", -1);
                            qiResult_ID.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                        }

                        // The ID result is added whether or not the configuration phase was found.
                        qITest.AddTest(qiResult_ID);
                    }
                    else
                    {
                        qiResult_RP_0.UpdateTestResult(TestResult.FAIL);
                        qiResult_RP_0.UpdateTestDesc("Tester failed to send RP/0 Packet .", -1);
                        qITest.AddTest(qiResult_RP_0);

                    }
                }
                else
                {
                    qiResult_RP_0.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.", -1);
                    qiResult_RP_0.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiResult_RP_0);
                }
                #endregion

            }
            catch (Exception err)
            {
                // An exception is only logged with the test id, so the method still returns and
                // keeps whatever sub-results were added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + err);
            }
            return results;
        }

        /// <summary>
        /// Builds the status set that waitforvalidMsgs works from: a ping element and a CHS
        /// element. Each has a text for received and one for not yet received, and the latter asks
        /// the operator to adjust the coil. The StatusMessage is built with 2, the number of
        /// elements in the list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            StatusMessageElement sme_1 = new StatusMessageElement(MsgType.I_Ping, false, 1, MsgDecodedEnum.DEC_GENERIC);
            sme_1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessages.Add(sme_1);

            StatusMessageElement sme_2 = new StatusMessageElement(MsgType.Charge_Status, false, 2, MsgDecodedEnum.DEC_GENERIC);
            sme_2.strReceivedExpData = "Tester sent CHS data packet.";
            sme_2.strNotreceivedExpData = "Tester yet to send CHS data packet, please adjust the coil!";
            statusMessages.Add(sme_2);            

            StatusMessage sm_Msg = new StatusMessage(statusMessages, 2);
            return sm_Msg;
        }

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Validation is never blocked by a pre-check.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
    }
}
