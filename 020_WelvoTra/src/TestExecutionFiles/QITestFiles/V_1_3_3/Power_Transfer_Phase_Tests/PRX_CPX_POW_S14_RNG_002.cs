/*
 * Runs one compliance sub-test and judges the captured traffic around a renegotiation request.
 * ExecuteTestcase starts the service, runs sub-test 37, waits for messages and stores them in
 * qIvalidationhelpers. ValidateTest then passes the first stored helper to ValidateSubtest.
 * ValidateSubtest picks the expected response type from the test enum, and ResponseCheck builds up
 * to four numbered sub-results on the test result object. CheckADTResult decides whether the
 * packet that follows an accepted renegotiation is one of the allowed types.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S14_RNG_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets the phase-check and multiple-condition flags on the helper objects as soon as the
        /// test object is built, so they are in place before ExecuteTestcase runs.
        /// </summary>
        public PRX_CPX_POW_S14_RNG_002()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            MPP_Helper.isMultipleCondition = true;
        }

        #region Execution
        /// <summary>
        /// executionSuccess is never changed, so this returns false on every path; the outcome of
        /// the run is the content of qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool executionSuccess = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.secPhysicalLayer, 37, MPP_Helper.subTestId, CoilType.BPP);
                // The timeout grows with the number of selected cases: with 3 cases selected the
                // wait is three times the ten-minute delay.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay * MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Every captured message is wrapped with no compliance sub-test and the coil type
                // of the result object; ValidateTest later reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CMP_NONE, testCase.TestResultObject.TestCoilType));
            }

            // Stop_Service runs whether or not the case was selected, so a started service is
            // always stopped.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return executionSuccess;
        }

        #endregion

        #region Validate Test
        /// <summary>
        /// Exceptions are logged and swallowed, and success stays false, so callers must read the
        /// verdict from testCase.TestResultObject rather than from the return value.
        /// </summary>
        public override bool ValidateTest()
        {
            bool success = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes the result object's own current verdict back to itself after
                    // ValidateSubtest has added its sub-results.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // With no captured helper there is nothing to validate, so the whole case
                    // fails with a setup hint.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return success;
        }
        #endregion

        #region ValidateSubTest
        /// <summary>
        /// Distinct from the ValidateSubTest override further down, which only returns true. This
        /// method does the real check and always returns false.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool success = false;

            try
            {
                var MsgType = GetRespectiveRequestField(testCase.TestCaseEnum);
                ResponseCheck(testobj, QiPktData, MsgType);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex);
            }
            return success;
        }

        private void ResponseCheck(QITestResult testobj, QIvalidationhelper QiPktData, MsgType ExpectedResponse)
        {
            // The four sub-results are numbered 1 to 4. Each one is added to testobj only on the
            // branches below that set it.
            QITestResult test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify PRx sent 500 data packets", 1);
            QITestResult test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Nego data packet", 2);
            QITestResult test3 = new QITestResult(string.Format("{0} : Verify {1} response", testCase.TestDetailsfromSpecVersion._testID, ExpectedResponse), 3);
            QITestResult test4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify logged data packets", 4);
            try
            {
                // With no attach/detach pair found, the code treats it as the tester never
                // starting the Digital Ping and fails the whole case.
                List<iMsg> AttachAndDetach = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (AttachAndDetach.Count > 0)
                {
                    List<iMsg> DtMsgs = AttachAndDetach.FindAll(x => x.msgCategory == MsgCategory.DT);
                    // Fewer than 500 DT packets fails test1 with the actual count, and tests 2 to
                    // 4 are never added.
                    if (DtMsgs.Count >= 500)
                    {
                        //---Test 1: Verify PRx Sent 500 data packets---//
                        ObjComm.objhelper.UpdateTestResultswithMapping(test1, DtMsgs.First().GlobalPktIndex, DtMsgs.First().dStartTime, DtMsgs.Last().dStopTime, "TPT logged more than 500 data packet");
                        test1.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(test1);

                        // These are the message types after which the following packet is not
                        // checked against the allowed set for test4.
                        List<MsgType> RespCapMsg = CommonHelper.allPropMsgTypes;
                        // Only the first 500 DT packets are examined, so a renegotiation at
                        // position 501 or later is ignored.
                        DtMsgs = DtMsgs.GetRange(0, 500);
                        if (DtMsgs?.Count > 0)
                        {
                            // If no renegotiation appears among the 500, test2 fails and tests 3
                            // and 4 are never added.
                            List<iMsg> ReneMessages = DtMsgs.FindAll(s => s.msgType == MsgType.msgTypeRenegotiateCap);

                            if (ReneMessages.Count > 0)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(test2, (QIMsg)ReneMessages.First(), "TPT logged Reneg data packet");
                                test2.UpdateTestResult(TestResult.PASS);
                                testobj.AddTest(test2);

                                // Each renegotiation overwrites test3, so the final verdict
                                // reflects the last one. With two requests, the first answered as
                                // expected and the second not, test3 ends as FAIL.
                                foreach (QIMsg iMsgNego in ReneMessages)
                                {
                                    // Looks up the tester's reply to this renegotiation in the
                                    // full qIMsgs list, not in the 500-packet slice.
                                    QIMsg QiresponseMsg = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, iMsgNego, MsgDecodedEnum.REWR);
                                    if (QiresponseMsg.msgType == ExpectedResponse)
                                    {
                                        test3.UpdateTestResult(TestResult.PASS);
                                        // The bounds check keeps a next packet in range: a
                                        // renegotiation at index 499 has no successor, so it
                                        // leaves test4 unchanged.
                                        int data = DtMsgs.IndexOf(iMsgNego);
                                        if (data >= 0 && data < DtMsgs.Count - 1)
                                        {
                                            iMsg nextmsg = DtMsgs[data + 1];
                                            // test4 is touched only when the reply matched and the
                                            // next packet is not one of the RespCapMsg types;
                                            // otherwise it keeps whatever result it already had.
                                            if (!RespCapMsg.Contains(nextmsg.msgType))
                                            {
                                                bool rest = CheckADTResult(nextmsg);
                                                if (rest)
                                                {
                                                    test4.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    test4.UpdateTestResult(TestResult.Warning);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        test3.UpdateTestResult(TestResult.FAIL);
                                    }
                                }



                                //---Test 4: Verify TPT Logged all data packets are in the set { ADC, ADT, CE, CHS, DSR,RP} ---//
                                if (test4.TestResult == TestResult.PASS)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(test4, ReneMessages.First().GlobalPktIndex, ReneMessages.First().dStartTime, ReneMessages.Last().dStopTime, "All logged data packets are in the set { ADC, ADT, CE, CHS, DSR, RP }");
                                    testobj.AddTest(test4);
                                }
                                else if (test4.TestResult == TestResult.Warning)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(test4, ReneMessages.First().GlobalPktIndex, ReneMessages.First().dStartTime, ReneMessages.Last().dStopTime, "All logged data packets are not in the set { ADC, ADT, CE, CHS, DSR, RP }");
                                    testobj.AddTest(test4);
                                }


                                //---Test 3: Verify TPT logs Nego with expected response---//
                                if (test3.TestResult == TestResult.PASS)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(test3, ReneMessages.First().GlobalPktIndex, ReneMessages.First().dStartTime, ReneMessages.Last().dStopTime, string.Format("TPT has logged Nego data packet with {0} response", ExpectedResponse));
                                    testobj.AddTest(test3);
                                }
                                else if (test3.TestResult == TestResult.FAIL)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(test3, ReneMessages.First().GlobalPktIndex, ReneMessages.First().dStartTime, ReneMessages.Last().dStopTime, string.Format("TPT has not logged Nego data packet with {0} response ", ExpectedResponse));
                                    testobj.AddTest(test3);
                                }
                            }
                            else
                            {
                                test2.UpdateTestResult(TestResult.FAIL);
                                test2.UpdateTestDesc("TPT has not logged an Reneg data packet");
                                testobj.AddTest(test2);
                            }
                        }
                        else
                        {
                            // After taking the first 500 packets the slice is not empty, so this
                            // branch is not reached once test1 has passed.
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("TPT unable to log data packets");
                        }
                    }
                    else
                    {
                        test1.UpdateTestResult(TestResult.FAIL);
                        test1.UpdateTestDesc("TPT logged " + DtMsgs.Count + " data packet");
                        testobj.AddTest(test1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        #endregion
        #region GetRespectiveRequestField
        /// <summary>
        /// BPP expects a Capability Response, EPP an Ack and MPP a Nak; any other enum value falls
        /// through and returns MsgType 0.
        /// </summary>
        private MsgType GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            MsgType respMsgType = 0;
            switch (testEnum)
            {
                case ComplianceTestEnum.S14_RNG_002_BPP:
                    respMsgType = MsgType.msgCapabilityResponse;
                    break;
                case ComplianceTestEnum.S14_RNG_002_EPP:
                    respMsgType = MsgType.msgCapabilityAck;
                    break;
                case ComplianceTestEnum.S14_RNG_002_MPP:
                    respMsgType = MsgType.msgCapabilityNak;
                    break;
            }
            return respMsgType;
        }
        #endregion
        /// <summary>
        /// Builds a status message with no elements and the value 1, for the wait call in
        /// ExecuteTestcase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> status = new List<StatusMessageElement>();
            return new StatusMessage(status, 1);
        }

        #region InlineValidation
        /// <summary>
        /// These overrides do no checking: the pre-checks and ValidateSubTest accept everything,
        /// and updateValidationHelper leaves the groups unchanged.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        #endregion
        /// <summary>
        /// The allowed set is six fixed types plus every type in CommonHelper.allADTpackets; the
        /// result is true when the packet's type appears anywhere in the combined list.
        /// </summary>
        internal static bool CheckADTResult(iMsg msg)
        {
            List<MsgType> ADTs = CommonHelper.allADTpackets;
            List<MsgType> msg_enum_types = new List<MsgType> { MsgType.Auxiliary_Data_Control, MsgType.Control_Error, MsgType.Charge_Status, MsgType.Data_Stream_Response, MsgType.msgTypeRP0, MsgType._24_bit_Received_Power };
            List<MsgType> arri_all = Enumerable.Concat(msg_enum_types, ADTs)?.ToList();
            return arri_all.Contains(msg.msgType);
        }
    }
}
