/*
 * Grades captured traffic for the cloak illegal-response test in two variants, chosen by test
 * enum: 1_10_4_6 and 1_10_4_7, each with a CALIB twin. ExecuteTestcase captures messages with a
 * fixed coil type and stores one helper, which ValidateTest then sends to ValidateSubtestTC1 or
 * ValidateSubtestTC2. Both variants check the firmware assertions, then run CommonCheckCase. That
 * method walks a chain of steps over a shared start index, each step starting where the previous
 * one left off, and returns the report packet. ValidateReportResponse then expects
 * CTRL_UNKNOWN_0xAAEE in TC1 and CTRL_UNKNOWN_0xAAEF in TC2. TC2 also reads the PTx XID device
 * identifier before and after the cloak, and it passes only if the two differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;
namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Cloak_Phase_Test
{   // TestCaseId : TC_1_10_4
    public class TD_1_10_4_8_MPP_PRX_CPX_CLOAK_ILLEGAL_RESPONSE : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// These assertion fields are overwritten from the helper's parameters on every call to
        /// either subtest method.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// -1 is the value VerifyPTxXID returns when it finds no identifier, and TC2 stops its
        /// chain on it.
        /// </summary>
        double NegDeviceIdentifier = -1;

        public TD_1_10_4_8_MPP_PRX_CPX_CLOAK_ILLEGAL_RESPONSE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;
        }

        public bool ExecuteTestcase()
        {
            bool bresult = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait budget scales with the number of selected test cases, so three selected
            // cases give three times the constant.
            int maxwaitcount = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // The coil type is fixed here rather than taken from the test result object.
            CoilType coilType = CoilType.MPP_Type_4_Rx_Set2_359kHz;
            ObjComm.startTestCase_MPP(8, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.ASK_CLOAK_RESPONSE_TEST_PROC);
            ObjComm.waitforvalidMsgs(10, maxwaitcount,
                                       ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SN_ALL, coilType));
            ObjComm.Stop_Service(testCase.TestId);
            return bresult;
        }

        public bool ValidateTest()
        {
            bool bresult = false;
            // An empty list means no capture was stored, so the result is marked inconclusive with
            // a hint to rerun.
            if (qIvalidationhelpers.Count > 0)
            {
                if (testCase.TestCaseEnum == ComplianceTestEnum.MPP_1_10_4_6__PRX_CPX_CLOAK_ILLEGAL_RESPONSE ||
                    testCase.TestCaseEnum == ComplianceTestEnum.MPP_CALIB_1_10_4_6__PRX_CPX_CLOAK_ILLEGAL_RESPONSE)
                {
                    ValidateSubtestTC1(testCase.TestResultObject, qIvalidationhelpers[0]);
                }
                else if (testCase.TestCaseEnum == ComplianceTestEnum.MPP_1_10_4_7__PRX_CPX_CLOAK_ILLEGAL_RESPONSE ||
                    testCase.TestCaseEnum == ComplianceTestEnum.MPP_CALIB_1_10_4_7__PRX_CPX_CLOAK_ILLEGAL_RESPONSE)
                {
                    ValidateSubtestTC2(testCase.TestResultObject, qIvalidationhelpers[0]);
                }
                // For an enum that matches neither pair, no subtest runs, and the result already
                // on the object is re-applied unchanged.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }

            return bresult;
        }

        /// <summary>
        /// Checks eight steps in order, and each step runs only if the one before it produced what
        /// it needs. The finally block merges all eight into testobj, including steps that never
        /// ran.
        /// </summary>
        public bool ValidateSubtestTC1(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bresult = false;
            QITestResult itest1 = new QITestResult("Verify Power Transfer Phase", 1);
            QITestResult itest2 = new QITestResult("Verify ATN and its response", 2);
            QITestResult itest3 = new QITestResult("Verify FSK Cloak: Coex Mitigation", 3);
            QITestResult itest4 = new QITestResult("Verify ASK CLOAK and its response", 4);
            QITestResult itest5 = new QITestResult("Verify 3 cycles of tcloak-cloak ping with Response", 5);
            QITestResult itest6 = new QITestResult("Validate REPORT[PRx ID] or ASK Cloak/force and response", 6);
            QITestResult itest7 = new QITestResult("Verify No ASK cloak response for cloak Ping", 7);
            QITestResult itest8 = new QITestResult("Validate Signal strength packet", 8);

            try
            {
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;

                //Validate FW assertion
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                // Both assertion checks write into itest1. If either fails, the method returns
                // early, and the finally block still merges all eight results.
                bool assertionCheckResult = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
                if (!assertionCheckResult) return bresult;
                assertionCheckResult = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!assertionCheckResult) return bresult;

                // CommonCheckCase fills itest1 to itest6 and advances StInd. It returns null if
                // any step fails, or if the PRx sent an ASK cloak instead of the report.
                var QIMsg_321 = CommonCheckCase(QiPktData, itest1, itest2, itest3, itest4, itest5, itest6, ref StInd, SpInd);
                if (QIMsg_321 != null)
                {
                    //Validate REPORT[PRx ID] response
                    StInd = ValidateReportResponse(QiPktData, itest6, QIMsg_321, MsgType.CTRL_UNKNOWN_0xAAEE);
                    // ValidateReportResponse sets FAIL and returns -1 when the response type does
                    // not match, so both conditions guard the steps that follow.
                    if (itest6.TestResult == TestResult.PASS && StInd != -1)
                    {
                        //Validate No ASK Cloak response for Cloak Ping
                        var lstAssMsg = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd &&
                                                                   x.msgType == MsgType.AssertionTable);
                        if (lstAssMsg?.Count > 0)
                        {
                            StInd = lstAssMsg[0].iMsgInd;
                            // The last assertion packet returned here anchors the signal-strength
                            // check.
                            var lastAssertionPkt = ObjComm.obj_MPPhelper.VerifyNoASKCloakRec(QiPktData, itest7, StInd, SpInd);
                            //Validate Signal strength received
                            ObjComm.obj_MPPhelper.VerifySIGPktRec(QiPktData, lastAssertionPkt, itest8, StInd);
                        }
                        else
                        {
                            // When no assertion table follows the response, itest7 is inconclusive
                            // and itest8 keeps its initial state.
                            itest7.UpdateTestResult(TestResult.INCONCLUSIVE);
                            itest7.UpdateTestDesc("[INC]:PTx failed to send cloak ping after Nak response for Report", -1);
                        }
                    }
                }
            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} --> {MethodBase.GetCurrentMethod().Name}{e}"); }
            finally
            {
                //update main testObj
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2, itest3, itest4, itest5, itest6, itest7, itest8 });
            }
            return bresult;
        }

        /// <summary>
        /// Same chain as TC1, shifted by one result. itest1 holds the assertions and the first PTx
        /// XID read, itest2 to itest7 go to CommonCheckCase, and itest8 holds the second XID read,
        /// which must differ from the first.
        /// </summary>
        public bool ValidateSubtestTC2(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bresult = false;
            QITestResult itest1 = new QITestResult("Verify Power Transfer Phase", 1);
            QITestResult itest2 = new QITestResult("Verify Power Transfer Phase", 2);
            QITestResult itest3 = new QITestResult("Verify ATN and its response", 3);
            QITestResult itest4 = new QITestResult("Verify FSK Cloak: Coex Mitigation", 4);
            QITestResult itest5 = new QITestResult("Verify ASK CLOAK and its response", 5);
            QITestResult itest6 = new QITestResult("Verify 3 cycles of tcloak-cloak ping with Response", 6);
            QITestResult itest7 = new QITestResult("Validate REPORT[PRx ID] or ASK Cloak/force and response", 7);
            QITestResult itest8 = new QITestResult("Validate PTx XID Identifier", 8);
            QITestResult itest9 = new QITestResult("Verify No ASK cloak response for cloak Ping", 9);
            QITestResult itest10 = new QITestResult("Validate Signal strength packet", 10);

            try
            {
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;

                //Validate FW assertion
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool assertionCheckResult = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
                if (!assertionCheckResult) return bresult;
                assertionCheckResult = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!assertionCheckResult) return bresult;

                // The first identifier is kept in NegDeviceIdentifier so it can be compared after
                // the cloak. A value of -1 means the request or the response was missing, and the
                // chain stops.
                NegDeviceIdentifier = VerifyPTxXID(itest1, QiPktData, ref StInd, SpInd);
                if (NegDeviceIdentifier != -1)
                {
                    var QIMsg_321 = CommonCheckCase(QiPktData, itest2, itest3, itest4, itest5, itest6, itest7, ref StInd, SpInd);
                    if (QIMsg_321 != null)
                    {
                        //Validate REPORT[PRx ID] response
                        StInd = ValidateReportResponse(QiPktData, itest7, QIMsg_321, MsgType.CTRL_UNKNOWN_0xAAEF);
                        if (itest7.TestResult == TestResult.PASS && StInd != -1)
                        {
                            //Validate PTx XID Identifier
                            VerifyPTxXID(itest8, QiPktData, ref StInd, SpInd, refdeviceId: NegDeviceIdentifier);

                            if (itest8.TestResult == TestResult.PASS)
                            {
                                //Validate No ASK Cloak response for Cloak Ping
                                var lastAssertionPkt = ObjComm.obj_MPPhelper.VerifyNoASKCloakRec(QiPktData, itest9, StInd, SpInd);
                                ObjComm.obj_MPPhelper.VerifySIGPktRec(QiPktData, lastAssertionPkt, itest10, StInd);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} --> {MethodBase.GetCurrentMethod().Name}{e}"); }
            finally
            {
                //update main testObj
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2, itest3, itest4, itest5, itest6, itest7, itest8,itest9, itest10 });
            }
            return bresult;
        }

        /// <summary>
        /// Finds the first Get/PTx XID request (CTRL_PACKET_0xFF0200) between StInd and SpInd in
        /// allmgs, then finds its response in qIMsgs and reads the device identifier from it. With
        /// refdeviceId at -1, finding the identifier is enough to pass. Otherwise the two
        /// identifiers are compared: 5 and 5 give FAIL, while 5 and 9 give PASS. The method returns
        /// -1 when the request or the response is missing, or when an exception is caught.
        /// </summary>
        double VerifyPTxXID(QITestResult itest, QIvalidationhelper QiPktData, ref int StInd, int SpInd, double refdeviceId = -1)
        {
            double DeviceIdentifier = -1;
            try
            {
                QIMsg qIMsg;
                QIMsgElement qIMsgElement;
                //PRx to send Get/PTx XID and expect result from module:: 
                qIMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.CTRL_PACKET_0xFF0200,
                    MsgDecodedEnum.ASK_REQID_GET_PTx_XID_OPERATING_MODE, 0.0, out qIMsgElement, StInd, SpInd, false, MsgCategory.CTRL_EXNTENTED);
                if (qIMsg != null)
                {
                    // to find the message on pTx is a response message on which requesting .
                    var res3 = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, qIMsg,
                                                                                     MsgDecodedEnum.ASK_RESPID_PTX_XID_OPERATING_MODE,MsgDecodedEnum.ASK_RESPID_PTX_XID_OPERATING_MODE);

                    // A response with no decoded elements counts the same as no response.
                    if (res3 != null && res3.iMsgElements?.Count > 0)
                    {
                        var DeviceIden = ObjComm.obj_MPPhelper.GetQIdecodedElement(res3.iMsgElements, MsgDecodedEnum.ASK_RESPID_PTX_XID_OPERATING_MODE_Device_Identifier);
                        DeviceIdentifier = DeviceIden.DecodedVal;
                        // -1 marks the first read, where there is nothing to compare against yet.
                        if (refdeviceId == -1)
                        {
                            itest.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, res3, $"PTx XID found at {StaticHelpers.FormatTime(res3.dStartTime)}");
                        }
                        else
                        {
                            itest.UpdateTestDesc($"PTx Device Identifier: 1st: {refdeviceId}, 2nd: {DeviceIdentifier}");
                            // Equal identifiers mean the PTx kept the same identifier across the
                            // cloak entry, so the step fails.
                            if (refdeviceId == DeviceIdentifier)
                            {
                                itest.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, res3, $"[FAIL] PTx failed to set random Identifier at {StaticHelpers.FormatTime(res3.dStartTime)}");
                            }
                            else
                            {
                                itest.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, res3, $"PTx XID found at {StaticHelpers.FormatTime(res3.dStartTime)}" +
                                    $"\nPTx XID Identifiers were different before and after entry of Cloak");
                            }
                        }
                    }
                    else
                    {
                        // Inconclusive here means the PRx request was found but no usable PTx
                        // response followed it.
                        itest.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest.UpdateTestDesc("PTx failed to send Get/PTx XID packet");
                    }
                }
                else
                {
                    // Inconclusive here means the PRx never sent the request inside the window.
                    itest.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest.UpdateTestDesc("PRx failed to send Get/PTx XID packet");
                }
            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} --> {MethodBase.GetCurrentMethod().Name}{e}"); }
            return DeviceIdentifier;
        }

        /// <summary>
        /// Looks up the PTx reply to the report packet. It passes only when the reply's type equals
        /// responseType, and it returns the reply's index as the next start. It returns -1 on a
        /// wrong type, a missing reply or an exception.
        /// </summary>
        int ValidateReportResponse(QIvalidationhelper QiPktData, QITestResult itest6, QIMsg Report, MsgType responseType)
        {
            int StInd = -1;
            try
            {
                //Verify PTx ACK/NAK/ATN for cloak received
                var res5 = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, Report, MsgDecodedEnum.Reserved,MsgDecodedEnum.Reserved);
                if (res5?.msgType == responseType)
                {
                    StInd = res5.iMsgInd;
                    itest6.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, res5, $"PTx Responded {responseType} for Report packet at {StaticHelpers.FormatTime(res5.dStartTime)}");
                }
                else
                {
                    itest6.UpdateTestResult(TestResult.FAIL);
                    // With no reply, the failure is mapped to the report packet, and its time is
                    // used in place of the reply's.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, Report, $"[FAIL] PTx failed to respond {responseType} for Report at {StaticHelpers.FormatTime(res5?.dStartTime ?? Report.dStartTime)}");
                }
            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} --> {MethodBase.GetCurrentMethod().Name}{e}"); }
            return StInd;
        }

        /// <summary>
        /// Steps in order: PT phase, ATN with DSR poll after the PT packets, FSK and ASK cloak,
        /// three cloak-ping cycles, ATN after the cloak ping, and finally the report or cloak/force
        /// choice. StInd is passed by reference, so the caller continues from wherever the last
        /// completed step left it. The method returns null unless a report packet was found.
        /// </summary>
        QIMsg CommonCheckCase(QIvalidationhelper QiPktData, QITestResult itest1, QITestResult itest2, QITestResult itest3, QITestResult itest4, QITestResult itest5, QITestResult itest6, ref int StInd, int SpInd)
        {
            QIMsg QIMsg_321 = null;
            try
            {
                bool bresult = false;
                (bresult, StInd) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1, StInd, SpInd, false, true);
                if (bresult)
                {
                    //validate ATN after PT
                    StInd = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest2, StInd, SpInd, Constants_MPP_TPT.PTphasePkts, false, MsgCategory.CTRL_DEFAULT, false);
                    if (StInd != -1)
                    {
                        //Validate FSK and ASK cloak pkt
                        bresult = ObjComm.obj_MPPhelper.ValidateFSK_ASK_Cloak(QiPktData, itest3, itest4, ref StInd, SpInd);
                        if (bresult)
                        {
                            //Validate 3 Cco ping
                            (bresult, StInd) = ObjComm.obj_MPPhelper.Verify3CycleCloakPassRec(QiPktData, itest5, StInd, SpInd);
                            if (bresult)
                            {
                                //Validate ATN response after Cloak Ping
                                int remIStInd = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest6, StInd, SpInd,
                                                                                              new List<MsgType> { MsgType.AskCloak }, true, MsgCategory.CTRL_DEFAULT,false);
                                if (remIStInd != -1)
                                {
                                    QIMsg_321 = ValidateReportPRxID(QiPktData, itest6, ref StInd);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} --> {MethodBase.GetCurrentMethod().Name}{e}"); }
            return QIMsg_321;
        }

        /// <summary>
        /// Finds the message whose iMsgInd equals StInd. After its start time, it takes the first
        /// default-category CTRL_PACKET_0xFF0201 whose decoded Device_Class is 2, and the first ASK
        /// cloak whose CloakTime decodes to 1. The report wins when both exist: StInd moves to it
        /// and it is returned. If only the cloak exists, the ATN replies are graded instead and
        /// null is returned. If no message carries that index, FindIndex gives -1 and the indexer
        /// throws; the catch logs it, null is returned and itest6 is left untouched.
        /// </summary>
        QIMsg ValidateReportPRxID(QIvalidationhelper QiPktData, QITestResult itest6, ref int StInd)
        {
            QIMsg QIMsg_321 = null;
            try
            {
                var firstIndex = StInd;
                var index = QiPktData.qIMsgs.FindIndex(x => x.iMsgInd == firstIndex);

                //To Find PRx ID response
                var qimsg_PRxID = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.CTRL_PACKET_0xFF0201 &&
                x.dStartTime > QiPktData.qIMsgs[index].dStartTime && x.msgCategory == MsgCategory.CTRL_DEFAULT && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ASK_RESPID_PRx_XID_Device_Class)?.DecodedVal == 2);

                var qimsg_Cloak = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.AskCloak &&
                                x.dStartTime > QiPktData.qIMsgs[index].dStartTime && x.msgCategory == MsgCategory.CTRL_DEFAULT &&
                                x.iMsgElements.GetMsgElement(MsgDecodedEnum.CloakTime)?.DecodedVal == 1);

                //For CPX REPORT[PRx ID] response after time out, need to validate cloak pkt instead of Report pkt
                if (qimsg_PRxID != null)
                {
                    StInd = qimsg_PRxID.iMsgInd;
                    QIMsg_321 = qimsg_PRxID;
                }
                else if (qimsg_Cloak != null)
                {
                    ValidateATNASKResponse(QiPktData, itest6, index);
                }
                else
                {
                    itest6.UpdateTestResult(TestResult.INCONCLUSIVE);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, QiPktData.qIMsgs[index], "[INC] PRx failed to send either cloak/force or Report packet");
                }
            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} --> {MethodBase.GetCurrentMethod().Name}{e}"); }
            return QIMsg_321;
        }

        /// <summary>
        /// Collects every default-category ASK cloak that starts after the reference message, and
        /// looks up the reply to each one. The first cloak whose reply is missing or is anything
        /// other than CTRL_ACK_0xAA ends the loop and makes the step inconclusive. If no cloak ends
        /// the loop, the step passes. The mapping spans from the first collected cloak to the last.
        /// </summary>
        void ValidateATNASKResponse(QIvalidationhelper QiPktData, QITestResult itest6, int index)
        {
            try
            {
                //If PRx ID message response has failed, need to validate ATN response for all ASK cloak sent after 2 Sec
                //For ref:MPP_Communication requirement > Communication - Phy requirements > MPP_PRx_PHY_ASK_Cloak > MPP 1.9.2.4 Covert Soft Start
                //Last point in the test steps

                var lstAskMsgAfterTimeout = QiPktData.qIMsgs.FindAll(x => x.dStartTime > QiPktData.qIMsgs[index].dStartTime &&
                                                   x.msgCategory == MsgCategory.CTRL_DEFAULT && x.msgType == MsgType.AskCloak);
                QIMsg qIMsgresponse = null;

                // FindAll returns an empty list rather than null. With no cloaks, the step is set
                // to PASS and then First() throws, so the catch logs it and no mapping is
                // attached.
                if (lstAskMsgAfterTimeout != null)
                {
                    foreach (var item in lstAskMsgAfterTimeout)
                    {
                        var sendCloakPktResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, item, MsgDecodedEnum.Reserved, MsgDecodedEnum.Reserved, -1);
                        if (sendCloakPktResponse?.msgType != MsgType.CTRL_ACK_0xAA)
                        {
                            // If PRx responded with NAK for Cloak/force pkt, need to validate We will break loop
                            qIMsgresponse = item; break;
                        }
                    }
                    string strDisp = string.Empty;
                    if (qIMsgresponse == null)
                    {
                        itest6.UpdateTestResult(TestResult.PASS);
                        strDisp = "[PASS] PTx responded ATN for all ASK Cloak after cloak/force";
                    }
                    else
                    {
                        itest6.UpdateTestResult(TestResult.INCONCLUSIVE);
                        strDisp = "[INC] PTx failed to respond ATN for all ASK Cloak after cloak/force";
                    }
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, lstAskMsgAfterTimeout.First().GlobalPktIndex,
                        lstAskMsgAfterTimeout.First().dStartTime, lstAskMsgAfterTimeout.Last().dStartTime,
                        strDisp);
                }
            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} --> {MethodBase.GetCurrentMethod().Name}{e}"); }
        }
    }
}
