/*
 * Runs an MPP negotiation-flow case and checks a chain of events in the capture. The chain covers
 * the first XID, SRQ freqselect and SRQ ReqPower with their response patterns, EPT/rep in power
 * transfer, a power-off followed by a new ping, and then a second identification with XID and a
 * negotiation where GET ECAP is answered by DATA. Seven sub-results are created up front. Each one
 * is added to testobj when its step is reached. The chain stops at the first missing phase, so
 * later sub-results are never added. Most phase lookups pass the index of the previous phase, so
 * the phases must appear in that order in the capture. ExecuteTestcase fills qIvalidationhelpers,
 * and ValidateTest only reads its first entry.
 */
using AppFrameWork;
using System;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Negotiation_Phase
{
    public class MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC4 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool bReturnObj = false;
            // The service is opened before the selection check and closed at the end either way,
            // so a deselected case captures nothing and validation reports Aborted.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType mode = CoilType.ADCoil_5V;
                // Uses case number 9 and phase Valmedex_251004_9. Alignment then uses ADCoil_8V,
                // while native testing and the stored capture use the 5V mode.
                ObjComm.startTestCase_MPP(9, mode, MPP_TestCase_Phase.Valmedex_251004_9, true, true, null, 0, 0, false, true);
                ObjComm.Pol_UserInteractions(TestAction.Align, CoilType.ADCoil_8V, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.NativeTesting, mode, true, true, false);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, mode));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bReturnObj;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            // The returned flag is always false. The outcome lives on TestResultObject.
            bool bReturnObj = false; // Assume failure 
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the aggregate result that ValidateSubTest left on TestResultObject.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }
            return bReturnObj;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bRetVal = false;
            try
            {
                // Each sub-result gets a distinct trailing number from 0 to 6, in the order the
                // checks run.
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tester XID request", 0);
                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/Freqsel packet and it's ACK response", 1);
                QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en data packet and it's ACK response", 2);
                QITestResult itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep", 3);
                QITestResult itest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify PTxDUT removes the power signal and restarts the Digital Ping at 360 kHz", 4);
                QITestResult itest6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360kHz XID packet", 5);
                QITestResult itest7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : In 360kHz MPP negotiation, verify tester is sending Get request for PTx ECAP and its response", 6);

                // The anchor is the first identification phase holding an Identification message,
                // searched from index 0. Without it, the whole test is Aborted and no sub-result
                // is added.
                QIPhaseControl qIPhase_ID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Identification);
                if (qIPhase_ID != null)
                {

                    QIMsg qIMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.MPP_TX_XID);
                    if (qIMsg != null)
                    {
                        // Checks the XID against the byte arguments 0xFE and 0x00. The same pair
                        // is used again for the second XID check.
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(itest1, qIMsg, 0xFE, 0x00);
                        testobj.AddTest(itest1, true);
                        //verify  SRQ fx 360 
                        QIPhaseControl qIPhase_NP = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhase_ID.index, 0, MsgType.Specific_Request);
                        if (qIPhase_NP != null)
                        {
                            // Checks the freqselect request and its response pattern with the
                            // argument 1.0, where the ReqPower check below passes 0.0. The helper
                            // writes the outcome into itest2.
                            QIMsg qIMsg4 = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest2, qIPhase_NP.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_freqselect, 1.0,
                        MsgType.WHATWEREYOUDOING, true, true);
                            testobj.AddTest(itest2, true);
                            //verify SRQ data packet
                            QIMsg qIMsg5 = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest3, qIPhase_NP.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_ReqPower, 0.0,
                        MsgType.WHATWEREYOUDOING, true, true);
                            testobj.AddTest(itest3, true);
                            // This lookup passes no start index, so it is not tied to the
                            // negotiation phase found above.
                            QIPhaseControl qIPhase_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                            if (qIPhase_PT != null)
                            {
                                // EPT/rep
                                ObjComm.obj_MPPhelper.verifyExpectedPacketWithUpdateItest(itest4, qIPhase_PT.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.MPP_EPTRep, 12, true);
                                testobj.AddTest(itest4, true);
                                // Ptx Removes power siganl and restart digital Ping at 360 kHz
                                QIPhaseControl qiPowerOff = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerOff, qIPhase_PT.index);
                                if (qiPowerOff != null)
                                {
                                    QIPhaseControl qiDigitalPing360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, qiPowerOff.index);
                                    if (qiDigitalPing360 != null)
                                    {
                                        itest5.UpdateTestResult(TestResult.PASS);
                                        // Links the pass to the first message of that ping phase
                                        // as its evidence.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, qiDigitalPing360.qIMsgs.FirstOrDefault(), "Digital ping 360kHz was found");
                                    }
                                    else
                                    {
                                        // Digital ping 360kHz not found,verify setup and rerun
                                        itest5.UpdateTestResult(TestResult.Aborted);
                                        itest5.UpdateTestDesc("Digital ping 360kHz not found, verify setup and rerun");
                                    }
                                }
                                else
                                {
                                    // Power signal not removed after EPT/rep
                                    itest5.UpdateTestResult(TestResult.Aborted);
                                    itest5.UpdateTestDesc("Power signal not removed after EPT/rep");
                                }
                                // itest5 is added whether it passed or was aborted.
                                testobj.AddTest(itest5, true);
                                //360 tester comm trails
                                QIPhaseControl qiConfiguration = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIPhase_PT.index);
                                if (qiConfiguration != null)
                                {
                                    QIMsg qiMsg360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiConfiguration.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.MPP_TX_XID);
                                    if (qiMsg360 != null)
                                    {
                                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(itest6, qiMsg360, 0xFE, 0x00);
                                        testobj.AddTest(itest6, true);
                                        // The second negotiation phase must follow the second
                                        // identification phase.
                                        QIPhaseControl qiNegotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qiConfiguration.index);
                                        if (qiNegotiation != null)
                                        {
                                            // Expects a GET request for ECAP answered by a DATA
                                            // packet, with the argument 4. The helper fills
                                            // itest7.
                                            QIMsg qIMsg1 = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest7, qiNegotiation.qIMsgs, MsgType.Get_Request,
                                        MsgDecodedEnum.MPP_GET_ECAP, 4, MsgType.DATA, true, true);
                                        }
                                        else
                                        {
                                            itest7.UpdateTestResult(TestResult.Aborted);
                                            itest7.UpdateTestDesc("Negotiation phase at 360kHz operating frequency was not found. Verify setup and rerun.");
                                        }
                                        // itest7 is added only when the second XID was found.
                                        // Otherwise the chain ends at itest6.
                                        testobj.AddTest(itest7, true);
                                    }
                                    else
                                    {
                                        itest6.UpdateTestResult(TestResult.Aborted);
                                        itest6.UpdateTestDesc("XID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
                                        testobj.AddTest(itest6, true);
                                    }
                                }
                                else
                                {
                                    itest6.UpdateTestResult(TestResult.Aborted);
                                    itest6.UpdateTestDesc("Identification and configuration phase at 360kHz operating frequency was found. Verify setup and rerun.");
                                    testobj.AddTest(itest6, true);
                                }
                            }
                            else
                            {
                                // With no power transfer phase, itest5 to itest7 are never added.
                                itest4.UpdateTestResult(TestResult.Aborted);
                                itest4.UpdateTestDesc("Power transfer phase was not found. Verify setup and rerun.");
                                testobj.AddTest(itest4, true);
                            }
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.Aborted);
                            itest2.UpdateTestDesc("Negotiation phase was not found. Verify the setup & rerun.");
                            testobj.AddTest(itest2, true);
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.Aborted);
                        itest1.UpdateTestDesc("XID packet not found in identification and configuration phase. Verify setup and rerun.");
                        testobj.AddTest(itest1, true);
                    }
                }
                else
                {
                    // Failing here adds no sub-results. The whole test is Aborted.
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. Sub-results added before the throw stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateSubtest()" + ex);
            }
            return bRetVal;
        }
    }
}
