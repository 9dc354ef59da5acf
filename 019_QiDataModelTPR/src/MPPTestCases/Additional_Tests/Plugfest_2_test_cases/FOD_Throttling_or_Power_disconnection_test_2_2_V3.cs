/*
 * Runs one MPP load-step and FOD-offset check on coil type 5 and then grades the captured traffic
 * into report fields and a test result. ExecuteTestcase starts the tester service, applies the FOD
 * offset and guaranteed power held in QIHelper, drives coil selection and object search, waits for
 * firmware updates, and stores the captured messages as a QIvalidationhelper. ValidateTest then
 * passes the first stored helper to ValidateSubtest. ValidateSubtest checks that every XCE and PLA
 * packet got an ACK, checks the PRECT value after the guaranteed-load step, and checks for a
 * detach or NAK after the FOD event. It writes every outcome into the shared
 * QIHelper.MppReportDataFields dictionary. The QIHelper offset and power values are read in both
 * phases, so they must not change between execution and validation.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR.Helpers;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_2_test_cases
{
    /// <summary>
    /// This test case runs the five coil portion of the Parameterize Load Rejection algorithm for the MPP MFG Test Procedure. The test equipment monitors the RX’s response to a changing load that can simulate large (normal) impedance and small (FOD) impedance.
    /// </summary>
    /// <seealso cref="QiDataModelTPR.iTestCase" />
    public class FOD_Throttling_or_Power_disconnection_test_2_2_V3 : iTestCase
    {
        /// <summary>
        /// Backed by testObj; it must be set before either ExecuteTestcase or ValidateTest runs,
        /// because both read TestId or TestResultObject from it.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// Set by the constructor from QI_TesterCommCfg.GetTesterCommCfgObject; every tester call
        /// and MPP helper call in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one entry per selected run, and ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Creates the comm object and an empty helper list, so ValidateTest indexing before a
        /// selected execution would find no entry.
        /// </summary>
        public FOD_Throttling_or_Power_disconnection_test_2_2_V3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            // Nothing in this method assigns this value; outcomes reach the caller through
            // qIvalidationhelpers and the test result object.
            bool retValue = false;
          

            // Start_Service runs even when the test is not selected, and Stop_Service below closes
            // it on both paths.
            ObjComm.Start_Service(testCase.TestId, null, false, (int)QiFWCmdMsgs.StartMppTestCase);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Type5;
                // Offset and power are sent to the tester before startTestCase_MPP.
                // ValidateSubtest later reads the same QIHelper values to choose ranges and report
                // keys.
                ObjComm.objTester.ObjTesterAPI.ConfigureMPP_FODOffset(QIHelper.mppFODOffset);
                ObjComm.objTester.ObjTesterAPI.ConfigureMPP_GuranteedPower_CTS(QIHelper.mppGuranteedPower);
                ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.MPPTest_LoadTransient);
                // Get coil 5 on the charger
                ObjComm.Pol_UserInteractions(TestAction.CoilSel, coilType, true, true);

                // Check coil 5 communication 
                ObjComm.Pol_UserInteractions(TestAction.SearchObject, coilType, true, true);

                // Weit for all updated messages
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Snapshots the updated messages together with the subtest kind and coil type;
                // this object is what ValidateSubtest receives as QiPktData.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SUBMPP, coilType));

            }

            // Reached whether or not the test was selected, pairing with Start_Service above.
            ObjComm.Stop_Service(testCase.TestId);

            return retValue;
        }

        public bool ValidateTest()
        {
            bool retValue = false;
            // Requires ExecuteTestcase to have run with the test selected first; with an empty
            // list, the indexer throws ArgumentOutOfRangeException.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return retValue;
        }

        /// <summary>
        /// Each check writes its own report field and calls UpdateTestResult in turn, so later
        /// checks can overwrite the result set by earlier ones. Example: a PASS from the PRECT step
        /// followed by an unexpected NAK at offset 116 ends as FAIL.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;

            // Combined with a Y or N prefix below, these give report strings such as "N,Pass" or
            // "Y,Fail".
            string sPass = ",Pass";
            string sFail = ",Fail";
            

            // A fresh dictionary per validation drops fields from any earlier run. Each key may be
            // added only once, because Dictionary.Add throws on a duplicate key, and the catch
            // below would then skip the remaining steps.
            QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();
            try
            {
                // Validate 360kHz default test sequence
                ObjComm.obj_MPPhelper.ValidateMPP_Default_Sequence_DataFields_V3(testobj, QiPktData);

                // Looks up the power transfer phase by its TxAveraging message. If none is found,
                // only the NA filling at the end runs.
                QIPhaseControl qIPhase_PT360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.TxAveraging);
                if (qIPhase_PT360 != null)
                {
                    bool IsXCEresponseFound = false;
                    bool IsPLAresponseFound = false;

                    // Step 10.3  Verify the PMSG round trip time is less than  200ms. or unexpected detach or a NAK packet, whichever comes first.  
                    // expected 360kHz , XCE will observed in phase 3 
                    //Locate the XCE packets in the current phase
                    // Affirm the round trip timing
                    List<QIMsg> msgList_XCE = QiPktData.qIMsgs.FindAll(x => (int)x.msgType == (int)MsgType.TxAveraging);
                    // The XCE list is taken from all captured messages, but responses are searched
                    // only among the phase's messages. FindAll returns an empty list rather than
                    // null, so no XCE packets means the flag stays false and no report field is
                    // written.
                    IsXCEresponseFound = VerifyXCEResponse(testobj, qIPhase_PT360, IsXCEresponseFound, msgList_XCE);

                    // Step 10.4 Verify the CE value observed is no less than zero, if done also verify the CE value is within +/5 CME packet ±5 Compare the CE value in the last  CME packet exchanged in the current phase. 
                    // Expected 360kHz , PLA will observed in phase 3 
                    // Locate the PLA packets in the current phase
                    List<QIMsg> msgList_PLA = QiPktData.qIMsgs.FindAll(x => (int)x.msgType == (int)MsgType.Proprietary1);
                    // Same check as for XCE, but over Proprietary1 packets and written to
                    // ValidRspResult_360_400.
                    IsPLAresponseFound = VerifyPLAResponse(testobj, qIPhase_PT360, IsPLAresponseFound, msgList_PLA);

                    // Step 10.5 Verify the final PRECT value of coil 5 after the CTS load step is within the ranges below: 4.5W to 5.5W
                    double min = 0, max = 0;
                    // Maps the configured guaranteed power to an accepted PRECT band; for example,
                    // 10 gives 9 to 11, so a reading of 10.4 is in band. Any other power leaves
                    // min and max at 0.
                    if (QIHelper.mppGuranteedPower == 5)
                    {
                        min = 4.5;
                        max = 5.5;
                    }
                    else if (QIHelper.mppGuranteedPower == 10)
                    {
                        min = 9;
                        max = 11;
                    }
                    else if (QIHelper.mppGuranteedPower == 15)
                    {
                        min = 14;
                        max = 16;
                    }

                    // Simulating Guarentee Load
                    AssersionMsg msg_Load = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == (int)QiFWMessages.MPP_A9_CmdGuaranteedPower);
                    // The firmware assertion marks when the guaranteed load was applied; its
                    // iMsgInd splits the trace into before and after.
                    if (msg_Load != null)
                    {
                        // Find returns the first Proprietary1 packet in the phase whose index is
                        // past the load assertion, so this is the first PLA after the load step.
                        QIMsg qiMsg_final_PLA_40h = qIPhase_PT360.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Proprietary1 && x.iMsgInd > msg_Load.iMsgInd);

                        if (qiMsg_final_PLA_40h != null)
                        {
                            QIMsgElement FinalPRECT_ele = qiMsg_final_PLA_40h.iMsgElements.GetMsgElement(MsgDecodedEnum.PowerReceived);
                            if (FinalPRECT_ele != null)

                            {
                                // PASS is set whenever the PRECT element exists; the min/max check
                                // below only decides whether the report field reads PASS or FAIL.
                                testobj.UpdateTestResult(TestResult.PASS);
                                if (FinalPRECT_ele.DecodedVal >= min && FinalPRECT_ele.DecodedVal <= max)
                                {
                                    // The 15 W case writes to RXGuPowLoad15_400, while 5 W and 10
                                    // W use the _360 keys. Update_Plugfest2Fields_NA skips exactly
                                    // the key for the configured power, so no key is added twice.
                                    if (QIHelper.mppGuranteedPower == 5)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RXGuPowLoad5_360, FinalPRECT_ele.DecodedVal + ",PASS");
                                    else if (QIHelper.mppGuranteedPower == 10)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RXGuPowLoad10_360, FinalPRECT_ele.DecodedVal + ",PASS");
                                    else if (QIHelper.mppGuranteedPower == 15)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RXGuPowLoad15_400, FinalPRECT_ele.DecodedVal + ",PASS");

                                }
                                else
                                {
                                    // Example: with power 5 and a PRECT of 5.8 W, this adds
                                    // "5.8,FAIL" to RXGuPowLoad5_360, while the test result stays
                                    // PASS from above.
                                    if (QIHelper.mppGuranteedPower == 5)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RXGuPowLoad5_360, FinalPRECT_ele.DecodedVal + ",FAIL");
                                    else if (QIHelper.mppGuranteedPower == 10)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RXGuPowLoad10_360, FinalPRECT_ele.DecodedVal + ",FAIL");
                                    else if (QIHelper.mppGuranteedPower == 15)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RXGuPowLoad15_400, FinalPRECT_ele.DecodedVal + ",FAIL");

                                }
                            }
                            else
                            {
                                // Wrong Guarantee load needs to repeat the Guarentee load
                                testobj.UpdateTestResult(TestResult.AnalyzingExistingData);
                                // No report field is written on this path, so the power-specific
                                // PRECT key stays absent from the report.
                                testobj.UpdateTestDesc("PRECT data was not found in PLA packet, verify sequence and rerun");
                            }
                        }
                        else
                        {
                            // Did not get PLA packets after simulating Guarentee Load
                            // Wrong Guarantee load needs to repeat the Guarentee load
                            testobj.UpdateTestResult(TestResult.AnalyzingExistingData);
                            // Reached when the load assertion exists but no Proprietary1 packet
                            // follows it within the phase.
                            testobj.UpdateTestDesc("PLA packet after final load was not found, verify setup and rerun");

                        }
                    }
                    else
                    {
                        // Did not get Guarentee load message
                        testobj.UpdateTestResult(TestResult.AnalyzingExistingData);
                        // Without the guaranteed-power assertion, the PRECT check is skipped
                        // entirely and the flow continues to the FOD check.
                        testobj.UpdateTestDesc("Final max load was not found, verify setup and rerun");
                    }


                    //Check if receiver unexpectedly detached or NAKed PLAX packer. -- Pass (NA )
                    //To create this condition, we must outstep the guaranteed load threshold

                    AssersionMsg msg_MPPFOD = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == (int)QiFWMessages.MPPFODEvent);
                    if (msg_MPPFOD != null)
                    {
                        // The detach search covers the whole phase, not only the span after the
                        // FOD event.
                        QIMsg qiMsg_Detach = qIPhase_PT360.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Detach);
                        // loop thorugh all PLAX (16734209) packets with iMsgInd greater than the FODOffset iMsgInd
                        List<QIMsg> PLAX_msgs = qIPhase_PT360.qIMsgs.FindAll(x => (int)x.msgType == (int)MsgType.Proprietary1
                                                                               && x.iMsgInd > msg_MPPFOD.iMsgInd);

                        // Set if any PLAX packet after the FOD event got a NAK; other response
                        // types and missing responses leave it false.
                        bool nakResponsefound = false;
                        // for each QIMsg in QIMsgList, 
                        foreach (QIMsg msg in PLAX_msgs)
                        {
                            // feet the QImessageResponse
                            QIMsg msg_Response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, msg, MsgDecodedEnum.DecodedBits);

                            // A null response is ignored here, unlike in VerifyPLAResponse, so a
                            // missing reply neither passes nor fails this check.
                            if (msg_Response != null)
                            {
                                //if Response was NAK
                                if ((int)msg_Response.msgType == (int)MsgType.NAK)
                                    nakResponsefound = true;

                            }
                        }

                        //if there was no qiMsg_Detach and no NAK Response,
                        if (qiMsg_Detach == null && nakResponsefound == false)
                        {
                            // Outcome table for the "no detach and no NAK" case. Offset 116 with 5
                            // W or 10 W, and 148 with 15 W, expect no reaction and pass; 414 or
                            // 622 with their listed powers expect a reaction and fail. Any other
                            // pair writes no field and leaves the earlier result.
                            if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 5)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect116mW_5, "N" + sPass);
                                testobj.UpdateTestResult(TestResult.PASS);
                            }
                            else if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect116mW_10, "N" + sPass);
                                testobj.UpdateTestResult(TestResult.PASS);
                            }
                            else if (QIHelper.mppFODOffset == 148 && QIHelper.mppGuranteedPower == 15)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect148mW_15, "N" + sPass);
                                testobj.UpdateTestResult(TestResult.PASS);
                            }
                            
                            else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 5)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect414mW_5, "N" + sFail);
                                testobj.UpdateTestResult(TestResult.FAIL);
                            }
                            else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect414mW_10, "N" + sFail);
                                testobj.UpdateTestResult(TestResult.FAIL);
                            }
                            else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect622mW_10, "N" + sFail);
                                testobj.UpdateTestResult(TestResult.FAIL);
                            }
                            else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 15)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect622mW_15, "N" + sFail);
                                testobj.UpdateTestResult(TestResult.FAIL);
                            }

                            // This description is written for every offset, including pairs not in
                            // the table above.
                            testobj.UpdateTestDesc($"Detach or NAK response for PLAX packet was not observed for the offset value {QIHelper.mppFODOffset}mW");
                        }
                        //if there was a qiMsg_Detach and/or NAK Response,
                        else
                        {
                            // Mirror of the table above for the case where a detach or NAK was
                            // seen. For example, offset 414 with 5 W stores "Y,Pass" and sets
                            // PASS, while offset 116 with 5 W stores "Y,Fail".
                            if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 5)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect116mW_5, "Y" + sFail);
                                testobj.UpdateTestResult(TestResult.FAIL);
                            }
                            else if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect116mW_10, "Y" + sFail);
                                testobj.UpdateTestResult(TestResult.FAIL);
                            }
                            else if (QIHelper.mppFODOffset == 148 && QIHelper.mppGuranteedPower == 15)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect148mW_15, "Y" + sFail);
                                testobj.UpdateTestResult(TestResult.FAIL);
                            }
                            
                            else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 5)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect414mW_5, "Y" + sPass);
                                testobj.UpdateTestResult(TestResult.PASS);
                            }
                            else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect414mW_10, "Y" + sPass);
                                testobj.UpdateTestResult(TestResult.PASS);
                            }
                            else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect622mW_10, "Y" + sPass);
                                testobj.UpdateTestResult(TestResult.PASS);
                            }
                            else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 15)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLAX_Unexpect622mW_15, "Y" + sPass);
                                testobj.UpdateTestResult(TestResult.PASS);
                            }

                            // The detach search and the NAK search are combined, so the
                            // description does not say which of the two was observed.
                            testobj.UpdateTestDesc($"Detach or NAK response for PLAX packet was observed for the offset value {QIHelper.mppFODOffset}mW");
                            

                        }



                    }
                    else
                    {
                        // Did not get Proper Offset value
                        testobj.UpdateTestResult(TestResult.AnalyzingExistingData);
                        // Without a FOD event assertion, no PLAX field is written and the result
                        // becomes AnalyzingExistingData.
                        testobj.UpdateTestDesc("offset not found, verify setup and rerun");
                    }



                }
                else
                {
                    testobj.UpdateTestResult(TestResult.AnalyzingExistingData);
                    // Reached when GetExpectedQIphase found no matching phase; all XCE, PLA, PRECT
                    // and FOD checks are skipped.
                    testobj.UpdateTestDesc("360kHz PTphase sequence was not found, verify setup and rerun");
                }

                // Update Null data if the gurenteed Power does not match, since the next guaranteed power is running by sep step repetition
                Update_Plugfest2Fields_NA();
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Guaranteed_Load_Power_10W_0_0 --> ValidateSubtest()" + e); }

            // Any exception thrown inside the try is only logged with the fixed label, and the
            // field filling after the failing step does not run.
            return retValue;
        }

        /// <summary>
        /// Walks the PLA packets in order and stops at the first non-ACK or missing response, so
        /// the flag ends true only if every packet before the end got an ACK. Example: ACK, ACK,
        /// NAK adds "NAK,FAIL" and returns false. The incoming flag is the result for an empty
        /// list; the caller passes false.
        /// </summary>
        private bool VerifyPLAResponse(QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsPLAresponseFound, List<QIMsg> msgList_PLA)
        {
            // The caller builds the list with FindAll, which always returns a list, so this guard
            // does not skip the loop for that caller.
            if (msgList_PLA != null)
            {
                foreach (QIMsg qiMsg_PLA in msgList_PLA)
                {
                    //Verify expected/valid response to the PLA is found
                    QIMsg msg_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, qiMsg_PLA, MsgDecodedEnum.DecodedBits);
                    if (msg_Resp != null)
                    {
                        // NAK will fail test case
                        if ((int)msg_Resp.msgType == (int)MsgType.ACK)
                            IsPLAresponseFound = true;
                        else
                        {
                            IsPLAresponseFound = false;
                            // The failure entry is added before break, and the flag is false
                            // afterwards, so the PASS entry below is not also added for the same
                            // key.
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ValidRspResult_360_400, $"{msg_Resp.msgType}" + ",FAIL");
                            break;
                        }
                    }
                    else
                    {
                        IsPLAresponseFound = false;
                        // A missing response marks the data for re-analysis and writes no report
                        // field, unlike a non-ACK response.
                        testobj.UpdateTestResult(TestResult.AnalyzingExistingData);
                        // The packet's start time is formatted in milliseconds so the operator can
                        // find the unanswered packet in the trace.
                        testobj.UpdateTestDesc($"Response message was not found for PLA packet at " + StaticHelpers.FormatTime(qiMsg_PLA.dStartTime, Units.MILLI) + ", verify sequence and rerun");
                        break;
                    }
                }
                // Only reached true when the loop ran to completion with ACKs, so
                // ValidRspResult_360_400 gets exactly one entry.
                if (IsPLAresponseFound)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ValidRspResult_360_400, $"ACK" + ",PASS");
            }
            return IsPLAresponseFound;
        }

        /// <summary>
        /// Same walk as VerifyPLAResponse, applied to TxAveraging packets and reported under
        /// ValidRsp_Result_Tx. Example: a single XCE answered by ACK adds "ACK,PASS" and returns
        /// true.
        /// </summary>
        private bool VerifyXCEResponse(QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsXCEresponseFound, List<QIMsg> msgList_XCE)
        {
            if (msgList_XCE != null)
            {
                foreach (QIMsg qiMsg_XCE in msgList_XCE)
                {
                    //Verify expected/valid response to the XCE is found
                    QIMsg msg_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, qiMsg_XCE, MsgDecodedEnum.DecodedBits);
                    if (msg_Resp != null)
                    {
                        if ((int)msg_Resp.msgType == (int)MsgType.ACK)
                            IsXCEresponseFound = true;
                        else                            
                        {
                            IsXCEresponseFound = false;
                            // Records the actual response type with FAIL, for example "NAK,FAIL",
                            // then stops, so later XCE packets are not checked.
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ValidRsp_Result_Tx, $"{msg_Resp.msgType},FAIL");
                            break;
                        }
                    }
                    else
                    {
                        IsXCEresponseFound = false;
                        testobj.UpdateTestResult(TestResult.AnalyzingExistingData);
                        // Like the PLA case, a missing reply sets AnalyzingExistingData and leaves
                        // ValidRsp_Result_Tx unset.
                        testobj.UpdateTestDesc($"Response message was not found for XCE packet at " + StaticHelpers.FormatTime(qiMsg_XCE.dStartTime, Units.MILLI) + ", verify sequence and rerun");
                        break;
                    }
                }
                // Skipped for an empty list, because the flag keeps the false value passed in by
                // the caller.
                if (IsXCEresponseFound == true)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ValidRsp_Result_Tx, $"ACK" + ",PASS");
            }
            return IsXCEresponseFound;
        }

        /// <summary>
        /// Fills NA for every report field this test does not measure, so the report has a value
        /// for each one. It must run after the measured fields are added, or Add would throw on the
        /// shared keys.
        /// </summary>
        public void Update_Plugfest2Fields_NA()
        {
            // Only the guaranteed-power keys for powers other than the configured one get NA; for
            // example, with 10 W the keys 5_360 and 15_400 get NA, and 10_360 keeps its measured
            // value or stays absent.
            if(QIHelper.mppGuranteedPower != 5)
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RXGuPowLoad5_360, "NA");
            if (QIHelper.mppGuranteedPower != 10)
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RXGuPowLoad10_360, "NA");
            if (QIHelper.mppGuranteedPower != 15)
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RXGuPowLoad15_400, "NA");

            // The remaining fields are filled unconditionally, since none of the checks above
            // writes to them.
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CEValueResult_360, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CEValueResult_400, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RoundTripTime_360, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RXGuPowLoad5_400, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RXGuPowLoad10_400, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RXGuPowLoad15_360, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.FODOffset116mW, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.FODOffset148mW, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.FODOffset414mW, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.FODOffset622mW, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.FODOffsetResult, "NA");


        }


    }
}
