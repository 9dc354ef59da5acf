/*
 * Runs the GET_CERTIFICATE and certificate-chain timing check on coil CoilA11 and grades the
 * captured stream. ExecuteTestcase sets up the tester, drives the user through coil placement,
 * waits for status messages and stores the captured messages in qIvalidationhelpers. ValidateTest
 * passes the first stored helper to ValidateSubTest. ValidateSubTest finds the power transfer
 * phase, checks the GET_CERTIFICATE fields through validateGetCertElements, and measures the gap
 * between each pair of consecutive ADT and sent ADC packets in the CERTIFICATE_CHAIN reply against
 * a 1.5 s limit. Results are kept as subtests on the test result object, not in the returned bool.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S15_TIM_002 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            // status is never set to true here; the outcome is carried by
            // testCase.TestResultObject.
            bool status = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // Only a selected test drives the hardware; an unselected one still starts and stops
            // the service but adds no helper, so ValidateTest finds the list empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.CoilA11, false, true);
                // Sets the GET_CERTIFICATE sequence count to 1, which fits ValidateSubTest looking
                // only at authentication message index 0.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureAuthGetCertSequence_count(1);

                ObjComm.StartTestCase_V_1_3(43, CoilType.CoilA11, SectionID.Section_15, true, false, null, false, -1, true);
                // Asks for the proprietary-connector coil to be placed first, then to be removed
                // and reconfigured as CoilA11, the coil named in StartTestCase_V_1_3 above.
                ObjComm.Pol_UserInteractions(TestAction.CoilPlacement, CoilType.CoilA1 | CoilType.Coil1_ProprietaryConnector, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Reconfigure_Coil, CoilType.CoilA11, true, true, false);

                // Wait till 30s for Received Idle State
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The helper is tagged as a Required subtest for CoilA11; ValidateTest reads only
                // the first entry of qIvalidationhelpers.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Required, CoilType.CoilA11));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return status;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies the result as it stands after ValidateSubTest has added its subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.Aborted)
            {
                // This branch runs only when the run was not Aborted, so an aborted result is kept
                // rather than replaced by InCompleteOperation.
                testCase.TestResultObject.UpdateTestResult(TestResult.InCompleteOperation);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return status;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            // Three subresults numbered 1 to 3. The first is reported only when the power transfer
            // phase is missing.
            QITestResult SettlingdigitalpingTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Power transfer phase", 1);
            QITestResult GetCertificateTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate GET_CERTIFICATE", 2);
            QITestResult GetCertificateAuthMsg_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Tdts between ADC/ADT datat packets in Certificate_Chain", 3);

            // A CannotReceiveCompleteStream assertion marks the whole test InCompleteOperation,
            // but validation still goes on and its subtests are added.
            if (qIvalidationhelper.FWassersionMsgs.Find(x => x.MsgDesc == TestStatus.CannotReceiveCompleteStream_MsgAssertions.ToString()) != null)
            {
                testobj.UpdateTestResult(TestResult.InCompleteOperation);
                testobj.UpdateTestDesc("TPR cannot receive a complete data transport stream", -1);
            }

            AuthenticationHelper AuthObjhelper = new AuthenticationHelper();

            // Finds the power transfer phase in the phase record with start values 0 and no
            // expected message type; null means the device never reached it.
            var PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Unknown);
            AuthMsg iMsg_GET_CERT = null;
            if (PowerTransferPhase != null)
            {
                int iAuthMsgInd = 0;
                List<QIMsg> Expected_t_packets_Msgs = new List<QIMsg>();

                // Looks for the first GET_CERTIFICATE (index 0) in the stream's authentication
                // list and records any failure in GetCertificateTest.
                var GetCert_ExpectedClassMsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(GetCertificateTest, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, iAuthMsgInd, true);
                if (GetCert_ExpectedClassMsg != null)
                {
                    QITestResult tempUnimplementedRP = new QITestResult("", 2);
                    // The same lookup again, but its verdict is written to a throwaway result.
                    // GetCertificateTest therefore receives only the first lookup's outcome plus
                    // the field checks.
                    iMsg_GET_CERT = ObjComm.objhelper.ValidateAuthExpectedMsgs(tempUnimplementedRP, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, iAuthMsgInd, true);
                    if (iMsg_GET_CERT != null)
                        validateGetCertElements(iMsg_GET_CERT, GetCertificateTest);

                    // Reports GetCertificateTest only when it failed or was incomplete; a passing
                    // GET_CERTIFICATE check is not listed on its own.
                    if (GetCertificateTest.TestResult == TestResult.FAIL || GetCertificateTest.TestResult == TestResult.InCompleteOperation)
                        testobj.AddTest(GetCertificateTest);

                    // The CERTIFICATE_CHAIN reply is looked up at the same index 0, and its
                    // outcome is also written into GetCertificateTest.
                    var Certchain_ExpectedMsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(GetCertificateTest, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE_CHAIN, iAuthMsgInd, true);
                    if (GetCertificateTest.TestResult == TestResult.FAIL || GetCertificateTest.TestResult == TestResult.InCompleteOperation)
                        testobj.AddTest(GetCertificateTest);
                    if (Certchain_ExpectedMsg != null)
                    {
                        iAuthMsgInd++;
                        Expected_t_packets_Msgs = new List<QIMsg>();
                        // Collects, in stream order, every ADT packet of the listed types plus
                        // every Auxiliary_Data_Control that has category Sent; any other message
                        // in the chain is skipped.
                        for (int j = 0; j < Certchain_ExpectedMsg.QiMsgs.Count; j++)
                        {
                            if (Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_16
                                || Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_17
                                || Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_26
                                || Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_27
                                || Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_36
                                || Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_37
                                || Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_46
                                || Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_47
                                || Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_56
                                || Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_57
                                || Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_66
                                || Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_67
                                || Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_76
                                || Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.ADT_77
                                || (Certchain_ExpectedMsg.QiMsgs[j].msgType == MsgType.Auxiliary_Data_Control && Certchain_ExpectedMsg.QiMsgs[j].msgCategory == MsgCategory.Sent))
                            {
                                Expected_t_packets_Msgs.Add(Certchain_ExpectedMsg.QiMsgs[j]);
                            }
                        }
                        // With n collected packets there are n-1 consecutive gaps. A single packet
                        // gives no gap and leaves the result untouched.
                        if (Expected_t_packets_Msgs.Count > 0)
                        {
                            for (int i = 0; i < Expected_t_packets_Msgs.Count; i++)
                            {
                                if (i + 1 < Expected_t_packets_Msgs.Count)
                                {
                                    // The gap is the difference of start times. For example, a
                                    // packet at 2.100 s followed by one at 3.400 s gives 1.3 s.
                                    // The null-conditional makes the difference null if either
                                    // entry is null, and that pair is skipped.
                                    double? TdtsDiff = Expected_t_packets_Msgs[i + 1]?.dStartTime - Expected_t_packets_Msgs[i]?.dStartTime;

                                    if (TdtsDiff.HasValue)
                                    {
                                        // 1.3 s is within the 1.5 s limit and gives PASS, while
                                        // 1.6 s gives FAIL. Every pair writes to the same
                                        // subresult.
                                        if (TdtsDiff <= 1.5)
                                        {
                                            GetCertificateAuthMsg_Test.UpdateTestResult(TestResult.PASS);
                                            GetCertificateAuthMsg_Test.UpdateTestDesc(string.Format("Measured Tdts between {0} at {1}S and {2} at {3}S is within limit, Measured value: {4}S, Limit [<=1500ms]",
                                                                                                    Expected_t_packets_Msgs[i]?.msgType, Math.Round(Expected_t_packets_Msgs[i]?.dStartTime ?? 0, 3),
                                                                                                    Expected_t_packets_Msgs[i + 1]?.msgType, Math.Round(Expected_t_packets_Msgs[i + 1]?.dStartTime ?? 0, 3),
                                                                                                    Math.Round(TdtsDiff.Value, 3)), -1);
                                        }
                                        else
                                        {
                                            GetCertificateAuthMsg_Test.UpdateTestResult(TestResult.FAIL);
                                            GetCertificateAuthMsg_Test.UpdateTestDesc(string.Format("Measured Tdts between {0} at {1}S and {2} at {3}S is more than 1S, Measured value: {4}S, Limit [<=1500ms]",
                                                                                                    Expected_t_packets_Msgs[i]?.msgType, Math.Round(Expected_t_packets_Msgs[i]?.dStartTime ?? 0, 3),
                                                                                                    Expected_t_packets_Msgs[i + 1]?.msgType, Math.Round(Expected_t_packets_Msgs[i + 1]?.dStartTime ?? 0, 3),
                                                                                                    Math.Round(TdtsDiff.Value, 3)), -1);
                                        }

                                        // Records each gap in milliseconds, keyed by the earlier
                                        // packet's stop time; 1.3 s is stored as 1300.
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_dts, Expected_t_packets_Msgs[i]?.dStopTime.ToString(), TdtsDiff.Value * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Chain found but with no ADT or sent ADC packets in it.
                            GetCertificateAuthMsg_Test.UpdateTestResult(TestResult.InCompleteOperation);
                            GetCertificateAuthMsg_Test.UpdateTestDesc("ADT/ADC packets are not found in Data Transport Stream", -1);
                        }
                    }
                    else
                    {
                        GetCertificateAuthMsg_Test.UpdateTestResult(TestResult.InCompleteOperation);
                        GetCertificateAuthMsg_Test.UpdateTestDesc("No Certificate chain sent from BSUT", -1);
                    }

                    // Added whenever GET_CERTIFICATE was found, whatever the chain outcome, so
                    // incomplete chain cases are reported too.
                    testobj.AddTest(GetCertificateAuthMsg_Test);
                }
                else
                    testobj.AddTest(GetCertificateTest);
            }
            else
            {
                // Reported only when no power transfer phase was found; the authentication
                // subtests are then not produced.
                SettlingdigitalpingTest.UpdateTestResult(TestResult.InCompleteOperation);
                SettlingdigitalpingTest.UpdateTestDesc("BSUT could not enter into Power Trasfer phase..", -1);
                testobj.AddTest(SettlingdigitalpingTest);
            }

            return status;
        }

        /// <summary>
        /// Builds the single status element that waitforvalidMsgs watches for: a received
        /// Idle_State, with the texts shown to the operator once it has or has not been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ele = new List<StatusMessageElement>();

            StatusMessageElement ele1 = new StatusMessageElement(MsgType.Received_Idle_State,
                false, 1, MsgDecodedEnum.Idle_State);
            ele1.strReceivedExpData = "Tester established Communication with BSUT.";
            ele1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            ele.Add(ele1);

            StatusMessage msgElement = new StatusMessage(ele, 3);
            return msgElement;
        }

        /// <summary>
        /// Expects slot 0, both offsets 0, Length98 0 and Length70 64. Each check adds its
        /// description; a failed check gives InCompleteOperation even over a PASS, unless the
        /// result is FAIL, and a later passing check does not undo it. A missing element compares
        /// as not equal and gives InCompleteOperation.
        /// </summary>
        public void validateGetCertElements(AuthMsg msgGetCert, QITestResult testRes)
        {
            // Each field is fetched by its decoded enum; a missing element comes back as null and
            // fails its equality check.
            var SlotNumBool = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.CERT_SLOT_NUMBER);
            var Oset70Bool = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Offset70);
            var Oset98Bool = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.OFFSET98);
            var Length70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Length70);
            var Length98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.LENGTH98);

            // On a match the slot check sets PASS directly, replacing whatever result the lookups
            // left in testRes. The later checks set PASS only when the result is not already
            // InCompleteOperation.
            if (SlotNumBool?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Slot number field was updated as 0 Get_Certificate", -1);
                testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Slot number was not updated as 0 Get_Certificate", -1);
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.InCompleteOperation;
            }
            if (Oset70Bool?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Offset70 field was updated as 0 in Get_Certificate", -1);
                if (testRes.TestResult != TestResult.InCompleteOperation)
                    testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Offset70 was not updated as 0 in Get_Certificate", -1);
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.InCompleteOperation;
            }
            if (Oset98Bool?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Offset98 field was updated as 0 in Get_Certificate", -1);
                if (testRes.TestResult != TestResult.InCompleteOperation)
                    testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Offset98 was not updated as 0 in Get_Certificate", -1);
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.InCompleteOperation;
            }
            if (Length98?.ParamValue == 0)
            {
                testRes.UpdateTestDesc("Length98 field was updated as 0", -1);
                if (testRes.TestResult != TestResult.InCompleteOperation)
                    testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Length98 was not updated as 0", -1);
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.InCompleteOperation;
            }
            // Length70 is the only field expected to be non-zero.
            if (Length70?.ParamValue == 64)
            {
                testRes.UpdateTestDesc("Length70 field was updated as 64", -1);
                if (testRes.TestResult != TestResult.InCompleteOperation)
                    testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc("Length70 was not updated as 64", -1);
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.InCompleteOperation;
            }
        }

        /// <summary>
        /// No preparation is done before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
