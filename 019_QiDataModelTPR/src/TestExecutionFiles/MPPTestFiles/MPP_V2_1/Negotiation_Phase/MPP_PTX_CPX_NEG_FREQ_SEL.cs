/*
 * Defines two MPP negotiation-phase test cases that run a capture on the tester and then grade the
 * recorded Qi traffic. Each ExecuteTestcase starts the service and runs the MPP sequence up to CE
 * negotiation. It then prompts the operator to remove and re-place the unit, waits for messages
 * and stores one QIvalidationhelper. Stop_Service runs whether or not the case is selected.
 * ValidateTest later passes the first stored helper to ValidateSubTest, which finds protocol
 * phases and packets one after another, each lookup tied to the one before, and records a row of
 * subtest results on the parent result object. The first class checks the operating frequency
 * before a frequency-select request and again after EPT renegotiation; the second checks the power
 * removal, new digital ping and second identification and negotiation that follow the
 * renegotiation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Negotiation_Phase
{
    /// <summary>
    /// Test case for a frequency-selection negotiation. It checks the identification and XID
    /// packets, the operating frequency before the request, the SRQ/freqsel and SRQ/en requests
    /// with their ACKs, the EPT/rep packet and the operating frequency after it.
    /// </summary>
    public class MPP_PTX_CPX_NEG_FREQ_SEL : TCExecutionAbstract
    {
        /// <summary>
        /// Nothing is prepared before execution for this case.
        /// </summary>
        public override void PreExecutionCheck()
        {
            // No implementation
        }

        /// <summary>
        /// Reports ready without checking anything, so no pre-check here can block validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Captures one run of traffic for later grading. The capture and the helper it stores are
        /// made only when the test is selected, while the service is started and stopped on both
        /// paths.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blnResult = false;
            // This call is paired with Stop_Service at the end of the method, so the tester
            // commands in between run inside a started service.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.ALL;
                // Runs the MPP sequence for all coil types up to the CE negotiation stage; the
                // second class makes the same call with 9 instead of 8 as the first argument.
                ObjComm.startTestCase_MPP(8, coilType, MPP_TestCase_Phase.until_CE_NEG, true, true);
                // The operator is asked to remove the unit from the K coil and then place it again
                // with all coil types, in that order, before the wait for messages starts.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Unit, CoilType.K_COIL, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_Unit, coilType, true, true, false);

                //wait until expected messages are found or timeout occurs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Wraps the gathered messages with no compliance subtest. ValidateTest reads only
                // index 0 of this list, so this capture is the one that gets graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return blnResult;
        }

        /// <summary>
        /// Grades the stored capture. If ExecuteTestcase stored nothing, for example because the
        /// test was not selected, it marks the whole case NA with a rerun hint instead.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blnResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Subtests are added to the case's own result object, and the overall result that
                // object then holds is written back through UpdateTestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify the setup and rerun.");
            }
            return blnResult;
        }

        /// <summary>
        /// Follows the capture in a fixed chain: ID phase, ID packet, XID, FOP1, negotiation phase,
        /// SRQ/freqsel and its ACK, SRQ/en and its ACK, EPT/rep phase and packet, then FOP2. Each
        /// step runs only when the step before it was found, so a missing anchor adds one NA or
        /// FAIL subtest and none of the later ones. Any exception is written to the debug log with
        /// the test id, and subtests already added stay in place.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool testResult = false;
            // All seven subtests are built up front with fixed display rows (second to fourth,
            // then sixth to ninth). Only those reached in the chain below are added to testobj.
            QiDataResultsModel.QITestResult test1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Ext field", (int)QiDataResultsModel.ListViewItemOrderEnum.SecondRow);
            QiDataResultsModel.QITestResult test2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID packet selctor, restricted and frequency change bits", (int)QiDataResultsModel.ListViewItemOrderEnum.ThirdRow);
            QiDataResultsModel.QITestResult test3 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Fop1 range", (int)QiDataResultsModel.ListViewItemOrderEnum.FourthRow);
            QiDataResultsModel.QITestResult test4 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/freqsel and verify it's ACK response", (int)QiDataResultsModel.ListViewItemOrderEnum.SixthRow);
            QiDataResultsModel.QITestResult test5 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en ", (int)QiDataResultsModel.ListViewItemOrderEnum.SeventhRow);
            QiDataResultsModel.QITestResult test6 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/re packet", (int)QiDataResultsModel.ListViewItemOrderEnum.EighthRow);
            QiDataResultsModel.QITestResult test7 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Fop2 range", (int)QiDataResultsModel.ListViewItemOrderEnum.NinthRow);
            try
            {
                // Finds the identification and configuration phase that holds an Identification
                // message; its index is passed on to the negotiation phase lookup further down.
                QIPhaseControl IDconfigphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Identification, 0);
                if (IDconfigphase != null)
                {
                    QIMsg IDPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDconfigphase.qIMsgs, MsgType.Identification, MsgDecodedEnum.IdPacket_All);
                    if (IDPkt != null)
                    {
                        // The helper sets test1's result from the ID packet, and test1 is then
                        // added whatever that result is.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(test1, IDPkt, -1, -1, -1, 1);
                        testobj.AddTest(test1, true);

                        // The XID comes from the same ID phase, and its message index is the lower
                        // bound for the FOP1 search below.
                        QIMsg Msg_XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDconfigphase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.XidPacketsV10);
                        if(Msg_XID != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(test2, Msg_XID, 254, 0);
                            testobj.AddTest(test2, true);

                            // FOP1 is the first FOD ACK assertion after the XID whose description
                            // does not contain "Depth". Assertions at or before the XID index are
                            // ignored.
                            AssersionMsg fop1range = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ACK_FOD && !x.MsgDesc.Contains("Depth") && x.iMsgInd > Msg_XID.iMsgInd);
                            if (fop1range != null)
                            {
                                // The value is rounded to three decimals before the range check,
                                // so 128.4996 becomes 128.5 and fails the strict upper bound. This
                                // rounded value is also the one FOP2 is later compared against.
                                double fopMeasured = Math.Round(fop1range.F_operatingFreq_kHz, 3);

                                // Both limits are exclusive: 127.5 and 128.5 fail, while 128.0
                                // passes. Both branches write the same measured-value text, and
                                // only the FAIL branch adds a description.
                                if (fopMeasured > 127.5 && fopMeasured < 128.5)
                                {
                                    test3.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test3, fop1range, "Measured operating frequency is " + fopMeasured + "kHz at " + fop1range.dStartTime.FormatTime(Units.MicroSeconds) + ", limit[127.5 - 128.5]kHz");
                                }
                                else
                                {
                                    test3.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test3, fop1range, "Measured operating frequency is " + fopMeasured + "kHz at " + fop1range.dStartTime.FormatTime(Units.MicroSeconds) + ", limit[127.5 - 128.5]kHz");
                                    test3.UpdateTestDesc("Operating frequency was not in expected range");
                                }
                                testobj.AddTest(test3, true);

                                // The ID phase index is passed in, tying this negotiation lookup
                                // to the ID phase found above. If no phase is found, test4 is
                                // recorded as NA and the chain stops.
                                QIPhaseControl Negeocphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, IDconfigphase.index);
                                if (Negeocphase != null)
                                {
                                    // Takes the last Specific_Request decoded with this descriptor
                                    // and argument 240 as SRQ/freqsel; the SRQ/en lookup below
                                    // differs only in passing 0.
                                    QIMsg SRQEn = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Negeocphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_AT_PR_ID_CFG_DESCRIPTOR, 240);
                                    if (SRQEn != null)
                                    {
                                        QIMsgElement element1 = SRQEn.iMsgElements.GetMsgElement(MsgDecodedEnum.GP_Label);
                                        // The GP_Label value must be exactly 1. Any other value
                                        // fails test4 and ends the chain, and the failure text
                                        // links this check to a 360 kHz preferred frequency.
                                        if (element1.ParamValue == 1)
                                        {
                                            // Looks in the same negotiation phase for the PTx
                                            // reply to this SRQ. A missing reply gives NA, and a
                                            // reply other than ACK also gives NA through the
                                            // branch further down.
                                            QIMsg ack1 = ObjComm.obj_MPPhelper.GetQImessageResponse(Negeocphase.qIMsgs, SRQEn, MsgDecodedEnum.SRQ_Response);
                                            if (ack1 != null)
                                            {
                                                if (ack1.msgType == MsgType.ACK)
                                                {
                                                    test4.UpdateTestResult(TestResult.PASS);
                                                    // The mapping links test4 to the ACK message and its
                                                    // start time.
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test4, ack1, "PTx sent " + ack1.msgType + " response at " + ack1.dStartTime.FormatTime(Units.MilliSeconds) + ".");
                                                    testobj.AddTest(test4, true);
                                                    
                                                    QIMsg SRQ2 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Negeocphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_AT_PR_ID_CFG_DESCRIPTOR, 0);
                                                    if (SRQ2 != null)
                                                    {
                                                        // For SRQ/en, a missing reply and a non-ACK reply
                                                        // both give NA rather than FAIL, and only an ACK
                                                        // passes. test5 is added on every path, and the
                                                        // EPT/rep checks below run whether or not SRQ/en was
                                                        // acknowledged.
                                                        QIMsg Ack2 = ObjComm.obj_MPPhelper.GetQImessageResponse(Negeocphase.qIMsgs, SRQ2, MsgDecodedEnum.SRQ_Response);
                                                        if (Ack2 != null)
                                                        {
                                                            if (Ack2.msgType == MsgType.ACK)
                                                                test5.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                test5.UpdateTestResult(TestResult.NA);

                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test5, Ack2, "PTx sent " + Ack2.msgType + " response for SRQ/en packet.");
                                                            testobj.AddTest(test5, true);
                                                        }
                                                        else
                                                        {
                                                            test5.UpdateTestResult(TestResult.NA);
                                                            test5.UpdateTestDesc("PTx did not respond to ACK for SRQ/en packet. Verify setup and rerun.");
                                                            testobj.AddTest(test5, true);
                                                        }

                                                        // The EPT/rep phase is searched from index 0 rather
                                                        // than after the negotiation phase; the lookup asks
                                                        // for a first power transfer phase that contains an
                                                        // EPT_Renegotiate message.
                                                        QIPhaseControl eptrepPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_Transfer_Phase1, 0, 0, MsgType.EPT_Renegotiate, 0);
                                                        if (eptrepPhase != null)
                                                        {
                                                            //Tester is sending EPT/rep
                                                            QIMsg EPT_Rep = ObjComm.obj_MPPhelper.GetExpectedQIMessage(eptrepPhase.qIMsgs, MsgType.EPT_Renegotiate, MsgDecodedEnum.EPT_RENEGOTIATE, 12);
                                                            // A missing EPT/rep packet fails test6, while a
                                                            // missing phase only gives NA. In both cases test7
                                                            // is never added.
                                                            if (EPT_Rep != null)
                                                            {
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test6, EPT_Rep, "Tester sent " + EPT_Rep.msgType + " packet at " + EPT_Rep.dStartTime.FormatTime(Units.MilliSeconds) + ".");
                                                                test6.UpdateTestResult(TestResult.PASS);
                                                                testobj.AddTest(test6, true);

                                                                //Expecting Fop2 phase range , assertion message v2.0
                                                                AssersionMsg fop2range = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > EPT_Rep.iMsgInd && x.msgType == MsgType.ACK_FOD && !x.MsgDesc.Contains("Depth"));
                                                                // FOP2 was found with the same filter as FOP1, but
                                                                // only among assertions after the EPT/rep message
                                                                // index, so the FOP1 assertion cannot be picked
                                                                // again.
                                                                if (fop2range != null)
                                                                {
                                                                    // PASS needs the value to fall inside the exclusive
                                                                    // 359.4 to 360.5 kHz range and to differ from the
                                                                    // rounded FOP1. For example, 360.0 passes, 359.4
                                                                    // fails, and a value equal to fopMeasured fails even
                                                                    // when it is in range. Unlike FOP1, this value is
                                                                    // not rounded before the check.
                                                                    test7.UpdateTestResult((fop2range.F_operatingFreq_kHz > 359.4 && fop2range.F_operatingFreq_kHz < 360.5) && fopMeasured != fop2range.F_operatingFreq_kHz ? TestResult.PASS : TestResult.FAIL);
                                                                    // The "###.##" format shows at most two decimals and
                                                                    // drops trailing zeros, so 360.0 prints as 360 and
                                                                    // 359.987 as 359.99.
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test7, fop2range, "Measured operating frequency is " + fop2range.F_operatingFreq_kHz.ToString("###.##") + "kHz at " + fop2range.dStartTime.FormatTime(Units.MicroSeconds) + ", limit[359.4 - 360.5]kHz");
                                                                }
                                                                else
                                                                {
                                                                    test7.UpdateTestResult(TestResult.NA);
                                                                    test7.UpdateTestDesc("FOP2 frequency data was not found. Verify setup and rerun.");
                                                                }
                                                                testobj.AddTest(test7, true);
                                                            }
                                                            else
                                                            {
                                                                test6.UpdateTestResult(TestResult.FAIL);
                                                                test6.UpdateTestDesc("EPT/rep packet was not found.");
                                                                testobj.AddTest(test6, true);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            test6.UpdateTestResult(TestResult.NA);
                                                            test6.UpdateTestDesc("Power transfer phase was not found. Verify setup and rerun.");
                                                            testobj.AddTest(test6, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        test5.UpdateTestResult(TestResult.NA);
                                                        test5.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                                        testobj.AddTest(test5, true);
                                                    }
                                                }
                                                else
                                                {
                                                    test4.UpdateTestResult(TestResult.NA);
                                                    test4.UpdateTestDesc("PTx did not respond to ACK for SRQ/freqsel packet. Verify setup and rerun.");
                                                    testobj.AddTest(test4, true);
                                                }
                                            }
                                            else
                                            {
                                                test4.UpdateTestResult(TestResult.NA);
                                                test4.UpdateTestDesc("PTX did not respond to for SRQ/freqsel packet. Verify setup and rerun.");
                                                testobj.AddTest(test4, true);
                                            }
                                        }
                                        else
                                        {
                                            test4.UpdateTestResult(TestResult.FAIL);
                                            test4.UpdateTestDesc("Preferred frequency was not set to 360kHz in SRQ/freqsel packet. Verify setup and rerun.");
                                            testobj.AddTest(test4, true);
                                        }
                                    }
                                    else
                                    {
                                        test4.UpdateTestResult(TestResult.NA);
                                        test4.UpdateTestDesc("SRQ/freqsel packet is not found. Verify setup and rerun.");
                                        testobj.AddTest(test4, true);
                                    }
                                }
                                else
                                {
                                    test4.UpdateTestResult(TestResult.NA);
                                    test4.UpdateTestDesc("Negotiation phase was not found. Verify the setup & rerun.");
                                    testobj.AddTest(test4, true);
                                }
                            }
                            else
                            {
                                test3.UpdateTestResult(TestResult.FAIL);
                                test3.UpdateTestDesc("FOP frequency data was not found.");
                                testobj.AddTest(test3, true);
                            }
                        }
                        else
                        {
                            test2.UpdateTestResult(TestResult.NA);
                            test2.UpdateTestDesc("XID packet was not found in identification and configuration phase. Verify setup and rerun.");
                            testobj.AddTest(test2, true);
                        }
                        
                    }
                    else
                    {
                        test1.UpdateTestResult(TestResult.NA);
                        test1.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                        testobj.AddTest(test1, true);
                    }
                }
                else
                {
                    test1.UpdateTestResult(TestResult.NA);
                    test1.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                    testobj.AddTest(test1, true);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id and lets the method return normally;
                // subtests added before the exception remain on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return testResult;
        }
    }

    /// <summary>
    /// Test case for the minimal negotiation flow at a changed frequency. It checks the XID,
    /// SRQ/freqsel and SRQ/en with their ACKs, EPT/rep, power removal and a new digital ping. It
    /// then checks a second identification with its XID and a GetX request answered by a
    /// configuration DataX in the negotiation that follows.
    /// </summary>
    public class MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// Nothing is prepared before execution for this case.
        /// </summary>
        public override void PreExecutionCheck()
        {
           // No implementation
        }

        /// <summary>
        /// Reports ready without checking anything, so no pre-check here can block validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// PTX_CPX_NEG_MIN_NEG_FLOW_TC1
        /// </summary>
        /// <returns>True/False</returns>
        public override bool ExecuteTestcase()
        {
            bool blnResult = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.ALL;
                // Same capture sequence as the frequency-selection case, with 9 instead of 8 as
                // the first argument.
                ObjComm.startTestCase_MPP(9, coilType, MPP_TestCase_Phase.until_CE_NEG, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Unit, CoilType.K_COIL, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_Unit, coilType, true, true, false);

                //wait until expected messages are found or timeout occurs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Only index 0 of this list is graded later by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return blnResult;
        }

        /// <summary>
        /// Same grading flow as the other case: only the first stored capture is checked, and an
        /// empty list marks the case NA with a rerun hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blnResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify the setup and rerun.");
            }
            return blnResult;
        }


        /// <summary>
        /// To check the XID packet Extended messaging bit.
        /// </summary>
        /// <returns>bool result</returns>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Follows the capture through the first ID phase, negotiation, EPT/rep, power removal,
            // digital ping, second ID phase and second negotiation. Unlike the other case,
            // subtests 2, 3, 4 and 7 are graded inside helper calls that both find a packet and
            // check it. Subtests 2 to 5 and 7 are added on every path once their parent phase is
            // found.
            bool testResult = false;
            try
            {
                // Subtests are created inside the try, so an exception while building them is also
                // logged instead of escaping the method.
                QiDataResultsModel.QITestResult test1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tester XID request", (int)QiDataResultsModel.ListViewItemOrderEnum.FirstRow);
                QiDataResultsModel.QITestResult test2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/Freqsel packet and it's ACK response", (int)QiDataResultsModel.ListViewItemOrderEnum.SecondRow);
                QiDataResultsModel.QITestResult test3 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en data packet and it's ACK response", (int)QiDataResultsModel.ListViewItemOrderEnum.ThirdRow);
                QiDataResultsModel.QITestResult test4 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep", (int)QiDataResultsModel.ListViewItemOrderEnum.FourthRow);
                QiDataResultsModel.QITestResult test5 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify PTxDUT removes the power signal and restarts the Digital Ping at 360 kHz", (int)QiDataResultsModel.ListViewItemOrderEnum.FifthRow);
                QiDataResultsModel.QITestResult test6 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360kHz XID packet", (int)QiDataResultsModel.ListViewItemOrderEnum.SixthRow);
                QiDataResultsModel.QITestResult test7 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : In 360kHz MPP negotiation, verify tester is sending Get request for PTx XID and its response", (int)QiDataResultsModel.ListViewItemOrderEnum.SeventhRow);


                QIPhaseControl IDconfigphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Identification, 0);
                if (IDconfigphase != null)
                {
                    QIMsg XIDPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDconfigphase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.XidPacketsV10);
                    if (XIDPkt != null)
                    {
                        // Uses the same XID arguments as the other case; the helper sets test1's
                        // result before test1 is added.
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(test1, XIDPkt, 254, 0);
                        testobj.AddTest(test1, true);

                        // This lookup also asks for a Specific_Request message in the phase,
                        // unlike the second negotiation lookup below, which passes MsgType.NONE.
                        QIPhaseControl Negeocphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, IDconfigphase.index, 0, MsgType.Specific_Request, 0);
                        if (Negeocphase != null)
                        {
                            // The helper looks for the Specific_Request whose GP_Label is 1 and
                            // expects an ACK reply, writing the outcome into test2. The returned
                            // message is not used afterwards, and test2 is added on every path.
                            QIMsg SRQ_FreqPkt = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(test2, Negeocphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.GP_Label, 1, MsgType.ACK, true, true);
                            testobj.AddTest(test2, true);

                            #region verify  SRQ/EN and SRQ/T packets
                            // The same helper handles the SRQ with descriptor value 0, again
                            // expecting an ACK. test3 is added regardless of the outcome, so a
                            // missing SRQ/en does not stop the chain.
                            QIMsg SRQEN = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(test3, Negeocphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_AT_PR_ID_CFG_DESCRIPTOR, 0, MsgType.ACK, true, true);
                            testobj.AddTest(test3, true);
                            #endregion

                            // Power transfer phase lookup with no start index or required message
                            // type. Its index anchors both the power removal search and the second
                            // ID phase search.
                            QIPhaseControl eptrepPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_Transfer_Phase1);
                            if (eptrepPhase != null)
                            {
                                // The helper grades the EPT_Renegotiate packet with the same value
                                // 12 used in the other case and an empty string as its last
                                // argument; test4 is added whatever the outcome.
                                ObjComm.obj_MPPhelper.verifyExpectedPacketWithUpdateItest(test4, eptrepPhase.qIMsgs, MsgType.EPT_Renegotiate, MsgDecodedEnum.EPT_RENEGOTIATE, 12, true, "");
                                testobj.AddTest(test4, true);

                                // Power removal is looked up from the EPT/rep phase index and the
                                // ping from the power removal index, so test5 passes only when all
                                // three phases are found in that chain.
                                QIPhaseControl powerRemovedPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_Removal, eptrepPhase.index);
                                if (powerRemovedPhase != null)
                                {
                                    QIPhaseControl pingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, powerRemovedPhase.index);
                                    if(pingPhase != null)
                                    {
                                        test5.UpdateTestResult(TestResult.PASS);
                                        // The first message of the ping phase is used as the
                                        // mapping anchor. The 360 kHz in the text is not checked
                                        // here; only the presence of the ping phase is.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test5, pingPhase.qIMsgs.FirstOrDefault(), "Digital ping 360kHz was found");
                                    }
                                    else
                                    {
                                        test5.UpdateTestResult(TestResult.NA);
                                        test5.UpdateTestDesc("Digital ping 360kHz not found, verify setup and rerun");
                                    }
                                }
                                else
                                {
                                    test5.UpdateTestResult(TestResult.NA);
                                    test5.UpdateTestDesc("Power signal not removed after EPT/rep");
                                }
                                testobj.AddTest(test5, true);

                                #region Negotiation 360kHz

                                // Anchored on the EPT/rep phase index rather than on the power
                                // removal or ping phase, so this lookup looks for an
                                // identification phase using that index instead of 0 as the first
                                // one did. It runs whether or not test5 passed.
                                QIPhaseControl identificationPhase_360kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, eptrepPhase.index);
                                if (identificationPhase_360kHz != null)
                                {
                                    QIMsg XIDPkt_360kHz = ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase_360kHz.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.XidPacketsV10);
                                    if(XIDPkt_360kHz != null)
                                    {
                                        // Same XID check as test1, applied to the second
                                        // identification.
                                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(test6, XIDPkt_360kHz, 254, 0);
                                        testobj.AddTest(test6, true);

                                        // MsgType.NONE is passed here, where the first negotiation
                                        // lookup passed Specific_Request.
                                        QIPhaseControl Negeocphase_360kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, identificationPhase_360kHz.index, 0, MsgType.NONE, 0);
                                        if (Negeocphase_360kHz != null)
                                        {
                                            // Expects a GetX from the tester answered by a
                                            // DataX_Config. The helper writes the result into
                                            // test7, and the return value is not used.
                                            QIMsg GetXPkt2 = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(test7, Negeocphase_360kHz.qIMsgs, MsgType.GetX, MsgDecodedEnum.GetX, 0, MsgType.DataX_Config, true, true);
                                        }
                                        else
                                        {
                                            test7.UpdateTestResult(TestResult.NA);
                                            test7.UpdateTestDesc("Negotiation phase at 360kHz operating frequency was not found. Verify setup and rerun.");
                                        }
                                        testobj.AddTest(test7, true);
                                    }
                                    else
                                    {
                                        test6.UpdateTestResult(TestResult.NA);
                                        test6.UpdateTestDesc("XID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
                                        testobj.AddTest(test6, true);
                                    }
                                }
                                else
                                {
                                    test6.UpdateTestResult(TestResult.NA);
                                    test6.UpdateTestDesc("Identification and configuration phase at 360kHz operating frequency was found. Verify setup and rerun."); 
                                    testobj.AddTest(test6, true);
                                }
                                #endregion
                            }
                            else
                            {
                                test4.UpdateTestResult(TestResult.NA);
                                test4.UpdateTestDesc("Power transfer phase was not found. Verify setup and rerun.");
                                testobj.AddTest(test4, true);
                            }
                        }
                        else
                        {
                            test2.UpdateTestResult(TestResult.NA);
                            test2.UpdateTestDesc("Negotiation phase was not found. Verify the setup & rerun.");
                            testobj.AddTest(test2, true);
                        }
                    }
                    else
                    {
                        test1.UpdateTestResult(TestResult.NA);
                        test1.UpdateTestDesc("XID packet not found in identification and configuration phase. Verify setup and rerun.");
                        testobj.AddTest(test1, true);
                    }
                }
                else
                {
                    // With no first ID phase, no subtest is added. The NA result and description
                    // go straight onto the parent result object, unlike the other case, which
                    // records them on test1.
                    testobj.UpdateTestResult(TestResult.NA);
                    testobj.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id and lets the method return normally;
                // subtests added before the exception remain on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return testResult;
        }


    }
}
