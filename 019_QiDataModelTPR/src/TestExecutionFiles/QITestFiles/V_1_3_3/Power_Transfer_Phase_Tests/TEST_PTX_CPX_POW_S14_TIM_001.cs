/*
 * Sets the tester to loop a single packet on a timer, captures a session, and checks
 * renegotiation. It checks that the BSUT entered a renegotiation phase, that the first NEGO
 * request came soon after the proprietary advertisement command, and that each NEGO packet in that
 * phase got a timely response. ExecuteTestcase must run before ValidateTest, since it fills
 * qIvalidationhelpers with the one capture that ValidateTest hands to ValidateSubTest. The
 * per-packet response checks run only when at least five NEGO packets are found, and each adds its
 * own child result and t_response measurement.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Template CLass.
    /// </summary>
    class TEST_PTX_CPX_POW_S14_TIM_001 : TCExecutionAbstract
    {
        /// <summary>Template method.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // As in the other timing tests, this flag stays false; results are carried by the
            // result object and the stored helper.
            bool testResultValue = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lstPackt = new List<QiPacket>();
                // The looped packet carries a single zero payload byte and a preamble count of
                // zero.
                QiPacket packet = new QiPacket(3, 0, 9, 0, false, false);
                packet.payload = new List<byte> { 0 };
                packet.PreambleCount = 0;
                lstPackt.Add(packet);
                // The tester is cleared and the timed packet loop is set in AFC4 mode before
                // StartTestCase_V_1_3, so the loop is already in place when the test case starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.MODE_AFC4, lstPackt);
                CoilType RefCoil = CoilType.Tester;
                // RefCoil is reused for the removal prompt and the helper, so capture and
                // validation both refer to the tester coil.
                ObjComm.StartTestCase_V_1_3(35, RefCoil, SectionID.Section_13_Timing, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.Power_Listener);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Adjust_Coil, RefCoil);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // A single helper tagged subtest 1 is stored; ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.numsubtest1, RefCoil));
                
            }
            ObjComm.Stop_Service(testCase.TestId);
            return testResultValue;
        }
        /// <summary>
        /// Template Method
        /// </summary>
        public override bool ValidateTest()
        {
            bool testResultValue = false;
            // No stored capture means the test is marked Error with a re-run hint instead of being
            // validated.
            if (qIvalidationhelpers.Count > 0)
            {
                testResultValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return testResultValue;
        }

        /// <summary>
        /// Uses three result records: one for entering renegotiation, Daa for NEGO timing and
        /// packet spacing, and one per-packet record for response time. If no renegotiation phase
        /// is found, only the first record is added, marked Error. Exceptions are logged and the
        /// method returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testResultValue = false;
            try
            {  
                 QITestResult QITestResultinitial = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase",1);
                QITestResult Daa = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify NEGO packet", 2);
                QITestResult QITestResultnormal = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_Response of NEGO packet", 3);
                QIPhaseControl QIPhase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase);
                if (QIPhase_PT != null)
                {
                    QITestResultinitial.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(QITestResultinitial);
                    // Messages after the first message of the renegotiation phase, narrowed on the
                    // next lines to end before the first message of a following D phase when one
                    // exists.
                    var QIPhase_PTMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime > QIPhase_PT.qIMsgs.First().dStartTime);
                    var QIPhase_Detach = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.D_Phase, QIPhase_PT.index);
                    if (QIPhase_Detach != null)
                        QIPhase_PTMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime > QIPhase_PT.qIMsgs.First().dStartTime && x.dStartTime < QIPhase_Detach.qIMsgs.First().dStartTime);
                    // Both lookups search the whole capture, not the phase window, and take the
                    // first matching message of each kind.
                    var qIMsg_PropAdvertiseSettings = ObjComm.objhelper.GetExpectedQIMessage(qIvalidationhelper.qIMsgs,  MsgType.One_byte_command_64561, MsgDecodedEnum.Prop_Advertisement_CMD, 0);
                    var qIMsg_Nego = ObjComm.objhelper.GetExpectedQIMessage(qIvalidationhelper.qIMsgs, MsgType.RenegotiationReqResp, MsgDecodedEnum.Srq, 0);
                    if (qIMsg_Nego != null)
                    {
                        if (qIMsg_PropAdvertiseSettings != null && qIMsg_Nego != null)
                        {
                            // Only the upper limit is tested: with the advertisement at 2.000 s, a
                            // NEGO at 6.400 s passes and one at 7.100 s is Error; the +1 s lower
                            // figure appears only in the description text. If the advertisement is
                            // missing, this block leaves Daa untouched.
                            if (qIMsg_Nego.dStartTime < qIMsg_PropAdvertiseSettings.dStartTime + 5)
                                Daa.UpdateTestResult(TestResult.PASS);
                            else
                                Daa.UpdateTestResult(TestResult.Error);
                            Daa.UpdateTestDesc("NEGO packet is observed at " + StaticHelpers.FormatTime(qIMsg_Nego.dStartTime, Units.MILLI) + " Limits[ " + StaticHelpers.FormatTime(qIMsg_PropAdvertiseSettings.dStartTime + 1, Units.MILLI) + "~" + StaticHelpers.FormatTime(qIMsg_PropAdvertiseSettings.dStartTime + 5, Units.MILLI) + " ]");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Daa, qIMsg_Nego.GlobalPktIndex, qIMsg_Nego.dStartTime, qIMsg_Nego.dStopTime);
                        }
                    }
                    else
                    {
                        Daa.UpdateTestResult(TestResult.Error);
                        Daa.UpdateTestDesc("Tester unable to send NEGO packet .");
                    }
                    List<QIMsg> qIMsgs_N = null;
                    // This window is inclusive at both ends: from the renegotiation phase's first
                    // message up to the first message of the next D phase, or to the end of the
                    // capture if none follows.
                    var QIPhase_D = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.D_Phase, QIPhase_PT.index);
                    if (QIPhase_D != null)
                        qIMsgs_N = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= QIPhase_PT.qIMsgs.First().dStartTime && x.dStartTime <= QIPhase_D.qIMsgs.First().dStartTime);
                    else
                        qIMsgs_N = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= QIPhase_PT.qIMsgs.First().dStartTime);
                    // The NEGO packets in this window feed both the spacing check and the
                    // per-packet response loop below.
                    var qIMsgs_packetListN = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIMsgs_N, MsgType.RenegotiationReqResp);
                    // The spacing helper writes onto Daa, so Daa is added to qITest only after
                    // both the first-packet timing and the spacing check.
                    ObjComm.objhelper.ValidateConsecutivePacketTiming_UpperBound(Daa, qIMsgs_packetListN, 5000, 1000);
                    qITest.AddTest(Daa);
                    QIProtocolTimeParams QIProtocolTimeParams = new QIProtocolTimeParams();
                    // Five is the minimum count of NEGO packets; fewer yields a single Error
                    // record and no response measurements.
                    if (qIMsgs_packetListN.Count >= 5)
                    {
                        double dT_response = 0;
                        for (int j = 0; j < qIMsgs_packetListN.Count; j++)
                        {
                            // A fresh record is built for each packet, so each NEGO packet gets
                            // its own child result in qITest.
                            QITestResultnormal = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_Response of NEGO packet", 3);
                            // The response is searched only within the renegotiation window,
                            // starting from this NEGO packet.
                            var qIMsg_Res = ObjComm.objhelper.GetQImessageResponse(qIMsgs_N,  qIMsgs_packetListN[j], MsgDecodedEnum.ssh_type_command_write_48bit);
                            if (qIMsg_Res != null)
                            {
                                dT_response = qIMsg_Res.dStartTime - qIMsgs_packetListN[j].dStopTime;
                                // Bounds are strict here; e.g. a NEGO stopping at 3.100 s with a
                                // reply starting at 3.106 s gives 0.006 s, stored below as 6 ms.
                                if (dT_response < QIProtocolTimeParams.t_Response_max && dT_response > QIProtocolTimeParams.t_Response_min)
                                    QITestResultnormal.UpdateTestResult(TestResult.PASS);
                                else
                                    QITestResultnormal.UpdateTestResult(TestResult.FAIL);
                                QITestResultnormal.UpdateTestDesc("Measured T_response for NEGO packet is " + StaticHelpers.FormatTime(dT_response, Units.MILLI) + " at " + StaticHelpers.FormatTime(qIMsg_Res.dStartTime, Units.MILLI));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResultnormal, qIMsg_Res.GlobalPktIndex, qIMsg_Res.dStartTime, qIMsg_Res.dStopTime);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_response, qIMsgs_packetListN[j]?.dStopTime.ToString(), dT_response * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                            }
                            else
                            {
                                QITestResultnormal.UpdateTestResult(TestResult.Error);
                                QITestResultnormal.UpdateTestDesc("Unable to measure Tresponse since no response is observed for NEGO packet at " + StaticHelpers.FormatTime(qIMsgs_packetListN[j].dStartTime, Units.MILLI));
                            }
                            qITest.AddTest(QITestResultnormal);
                        }
                    }
                    else
                    {
                        QITestResultnormal.UpdateTestResult(TestResult.Error);
                        QITestResultnormal.UpdateTestDesc("Tester unable to send atleast 5 NEGO packets.");
                        qITest.AddTest(QITestResultnormal);
                    }
                }
                else
                {
                    QITestResultinitial.UpdateTestResult(TestResult.Error);
                    QITestResultinitial.UpdateTestDesc("BSUT could not enter into Renegotiation Phase.");
                    qITest.AddTest(QITestResultinitial);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; records added before the exception stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NONE, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return testResultValue;
        }

        /// <summary>
        /// Two elements are watched in order: communication established (identification), then a
        /// NEGO packet; the total of 2 matches the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Status = new List<StatusMessageElement>();
            StatusMessageElement status1 = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.ssh_type_command_write_48bit, null);
            status1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            status1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            Status.Add(status1);
            StatusMessageElement status2 = new StatusMessageElement(MsgType.RenegotiationReqResp, false, 2, MsgDecodedEnum.ssh_type_command_write_48bit, null);
            status2.strReceivedExpData = "Tester sent NEGO data packet.";
            status2.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            Status.Add(status2);
            return new StatusMessage(Status, 2);
        }

        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
