/*
 * Sets the tester to a guaranteed power and an FOD offset, runs an MPP sequence at max load, and
 * grades whether the receiver answered with a detach or a NAK. ExecuteTestcase drives the tester
 * between Start_Service and Stop_Service and appends one QIvalidationhelper holding the captured
 * messages. ValidateTest hands the first such helper to ValidateSubtest. ValidateSubtest rebuilds
 * the shared static QIHelper.MppReportDataFields dictionary and checks the XCE and PLA responses,
 * the value after the final load and the responses after the FOD assertion, writing results
 * through testobj. The report dictionary is filled with Add, so each key may be written only once
 * per validation, and the order of the writes and the final N/A fill matters.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR.MPPTestCases;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_2_test_cases
{
    /// <summary>
    /// Implements iTestCase. It holds the comm object, the test details set by the caller, and the
    /// list of captured message sets that ExecuteTestcase fills and ValidateTest reads.
    /// </summary>
    public class FOD_Throttling_or_Power_disconnection_test_0_0_V3 : iTestCase
    {
        #region virtual Properties

        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest, since both read TestId and
        /// TestResultObject from it.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Each ExecuteTestcase run with the test selected appends one entry, and ValidateTest
        /// reads only index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion virtual Properties

        #region Declarations

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion Declarations

        #region Constructor

        /// <summary>
        /// Starts with an empty helper list, so ValidateTest cannot index entry 0 until a selected
        /// run has added one.
        /// </summary>
        public FOD_Throttling_or_Power_disconnection_test_0_0_V3() : base()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion Constructor

        #region Product Specific Test Cases

        /// <summary>
        /// The return value is not derived from the run; the captured messages go to
        /// qIvalidationhelpers for ValidateTest to grade.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;


            // Start_Service and Stop_Service bracket the run, and Stop_Service is reached whether
            // or not the test is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, TesterCommV2.SourceCaller_enum.FOD_Throttling_or_Power_disconnection_test_0_0_V3);

            // When the test is not selected, nothing is configured or captured, so no helper is
            // added.
            if (testCase.TestResultObject.m_IsSelected)
            {

                CoilType coi = CoilType.CoilD;
                // The same QIHelper power and offset values are read again in ValidateSubtest to
                // pick the ranges and report keys, so they must stay unchanged between the run and
                // the validation.
                ObjComm.objTester.ObjTesterAPI.ConfigureMPP_GuranteedPower_CTS(QIHelper.mppGuranteedPower);
                ObjComm.objTester.ObjTesterAPI.ConfigureMPP_FODOffset(QIHelper.mppFODOffset);

                // Starts the MPP sequence in the MaxLoad phase on the coil chosen above.
                ObjComm.startTestCase_MPP(1, coi, MPP_TestCase_Phase.MaxLoad, false, true, null, 0, 0, false, true, -1);

                ObjComm.Pol_UserInteractions(TestAction.PowerOn, CoilType.CoilA1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Waitfor_sec, coi, true, true, false);
                // Waits for messages; the captured set is collected right after this by
                // Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                //Add to list
                 qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coi));
                
            }
            ObjComm.Stop_Service(testCase.TestId);

            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;

            // Precondition: a selected ExecuteTestcase run must have added at least one helper,
            // since only the first entry is validated.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

            return status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            string passsR = ",Pass";
            string failresult = ",Fail";

            // A fresh dictionary per validation keeps the Add calls here and in the helpers from
            // clashing with keys from an earlier run. Within one call each key may be added only
            // once, or Add throws and the catch below logs it.
            QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();

            try{

            ObjComm.obj_MPPhelper. ValidateMPP_Default_Sequence_DataFields_V3(testobj, QiPktData);

            // If no max-load phase is found, the whole check ends as NA with a description, and
            // the N/A fill below still runs.
            QIPhaseControl qiphase_maxload = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PTMaxLoad, 0, 0, MsgType.Extended_Control_Error, 0);
            if (qiphase_maxload != null)
            {
                bool IsXCEresponseFound = false;
                bool IsPLAresponseFound = false;

                // XCE and PLA messages are taken from the full capture, while their responses are
                // searched only among the max-load phase's messages.
                List<QIMsg> msgList_XCE = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error);
                IsXCEresponseFound = VerifyXCEResponse(testobj, qiphase_maxload, IsXCEresponseFound, msgList_XCE);

                List<QIMsg> msgList_PLA = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.PLA_Max);
                IsPLAresponseFound = VerifyPLAResponse(testobj, qiphase_maxload, IsPLAresponseFound, msgList_PLA);

                // The accepted range is ±10% of the guaranteed power at 5 W and 10 W, and ±1 at 15
                // W. For example, 10 gives [9, 11], so a decoded 10.4 is reported with ",PASS" and
                // 11.2 with ",FAIL". Any other power leaves both bounds at 0, and no max-load
                // field is added.
                double min_RPP_Value = 0.0;
                double max_RPP_Value = 0.0;
                if (QIHelper.mppGuranteedPower == 5)
                {
                    min_RPP_Value = 4.5;
                    max_RPP_Value = 5.5;
                }
                else if (QIHelper.mppGuranteedPower == 10)
                {
                    min_RPP_Value = 9;
                    max_RPP_Value = 11;
                }
                else if (QIHelper.mppGuranteedPower == 15)
                {
                    min_RPP_Value = 14;
                    max_RPP_Value = 16;
                }

                // The first tester_load assertion marks the final load. The first PLA_Max after it
                // by message index supplies the value that is compared.
                AssersionMsg msg_Load = QiPktData.FWassersionMsgs.Find(x => x.msgType == FW_MsgType.tester_load);
                if (msg_Load != null)
                {
                    QIMsg msg_LoadMaxResponse = qiphase_maxload.qIMsgs.Find(x => x.msgType == MsgType.PLA_Max && x.iMsgInd > msg_Load.iMsgInd);
                    if (msg_LoadMaxResponse != null)
                    {
                        // The tx_Vrect_min element of that packet is the value checked against the
                        // range; if the element is absent, the result is NA.
                        QIMsgElement msgElment_RPP_Max = msg_LoadMaxResponse.iMsgElements.GetMsgElement(MsgDecodedEnum.tx_Vrect_min);
                        if (msgElment_RPP_Max != null)
                        {
                            // The result is set to PASS as soon as the element exists. The range
                            // check below only chooses the ",PASS" or ",FAIL" suffix of the report
                            // field.
                            testobj.UpdateTestResult(TestResult.PASS);
                            if (msgElment_RPP_Max.DecodedVal >= min_RPP_Value && msgElment_RPP_Max.DecodedVal <= max_RPP_Value)
                            {
                                if (QIHelper.mppGuranteedPower == 5)
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.TestMaxLoadPowerorRPP_5W, msgElment_RPP_Max.DecodedVal + ",PASS");
                                else if (QIHelper.mppGuranteedPower == 10)
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.TestMaxLoadPowerorRPP_10W, msgElment_RPP_Max.DecodedVal + ",PASS");
                                else if (QIHelper.mppGuranteedPower == 15)
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.TestMaxLoadPowerorRPP_15W, msgElment_RPP_Max.DecodedVal + ",PASS");
                            }
                            else
                            {
                                if (QIHelper.mppGuranteedPower == 5)
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.TestMaxLoadPowerorRPP_5W, msgElment_RPP_Max.DecodedVal + ",FAIL");
                                else if (QIHelper.mppGuranteedPower == 10)
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.TestMaxLoadPowerorRPP_10W, msgElment_RPP_Max.DecodedVal + ",FAIL");
                                else if (QIHelper.mppGuranteedPower == 15)
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.TestMaxLoadPowerorRPP_15W, msgElment_RPP_Max.DecodedVal + ",FAIL");
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.NA);
                            testobj.UpdateTestDesc("PRECT data was not found in PLA packet, verify sequence and rerun");
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PLA packet after final load was not found, verify setup and rerun");

                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NA);
                    testobj.UpdateTestDesc("Final max load was not found, verify setup and rerun");
                }


                // The tester_MPPFOD assertion marks when the offset applies. Only PLA_Max packets
                // after it are checked for a NAK response, while a TEA message anywhere in the
                // phase also counts as a detach.
                AssersionMsg msg_MPPFOD = QiPktData.FWassersionMsgs.Find(x => x.msgType == FW_MsgType.tester_MPPFOD);
                if (msg_MPPFOD != null)
                {
                    QIMsg msg_MaxPreg_Reached = qiphase_maxload.qIMsgs.Find(x => x.msgType == MsgType.TEA);
                    List<QIMsg> msg_list_PREGs = qiphase_maxload.qIMsgs.FindAll(x => x.msgType == MsgType.PLA_Max && x.iMsgInd > msg_MPPFOD.iMsgInd);
                    bool NAK_FOund = false;
                    foreach (QIMsg msg_MPPREG in msg_list_PREGs)
                    {
                        // NCN and NCR replies are skipped and a NAK sets the flag. A null
                        // response, or any other type, leaves the flag as it was.
                        QIMsg msgResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(qiphase_maxload.qIMsgs, msg_MPPREG, MsgDecodedEnum.NC);
                        if (msgResponse != null)
                        {
                            if (msgResponse.msgType == MsgType.NCN || msgResponse.msgType == MsgType.NCR) 
                                continue;
                            else if (msgResponse.msgType == MsgType.NAK)
                                NAK_FOund = true;
                        }
                    }
                    // Seeing neither a TEA nor a NAK means no detach or NAK occurred. For offsets
                    // 116 (5 W, 10 W) and 148 (15 W) that is a PASS; for 414 and 622 it is a FAIL,
                    // so offset 414 at 10 W writes "N,Fail". Other offset and power pairs add no
                    // field and no result, yet the description is still written.
                    if (msg_MaxPreg_Reached == null && NAK_FOund == false)
                    {
                       
                        // update FOD results
                        if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 5)
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_116_5W, "N" + passsR);
                            testobj.UpdateTestResult(TestResult.PASS);
                        }
                        else if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 10)
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_116_10W, "N" + passsR);
                            testobj.UpdateTestResult(TestResult.PASS);
                        }
                        else if (QIHelper.mppFODOffset == 148 && QIHelper.mppGuranteedPower == 15)
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_148_15W, "N" + passsR);
                            testobj.UpdateTestResult(TestResult.PASS);
                        }
                        else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 5)
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_414_5W, "N" + failresult);
                            testobj.UpdateTestResult(TestResult.FAIL);
                        }
                        else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 10)
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_414_10W, "N" + failresult);
                            testobj.UpdateTestResult(TestResult.FAIL);
                        }
                        else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 10)
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_622_10W, "N" + failresult);
                            testobj.UpdateTestResult(TestResult.FAIL);
                        }
                        else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 15)
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_622_15W, "N" + failresult);
                            testobj.UpdateTestResult(TestResult.FAIL);
                        }
                        testobj.UpdateTestDesc("Detach or NAK response for PLAX packet was not observed for the offset value " + QIHelper.mppFODOffset + "mW");

                    }
                    else
                    {
                        //update FOD results
                        if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 5)
                        {
                            // The mapping is the inverse here: an observed detach or NAK is a FAIL
                            // for 116 and 148 and a PASS for 414 and 622. For example, offset 622
                            // at 15 W writes "Y,Pass".
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_116_5W, "Y" + failresult);
                            testobj.UpdateTestResult(TestResult.FAIL);
                        }
                        else if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 10)
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_116_10W, "Y" + failresult);
                            testobj.UpdateTestResult(TestResult.FAIL);
                        }
                        else if (QIHelper.mppFODOffset == 148 && QIHelper.mppGuranteedPower == 15)
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_148_15W, "Y" + failresult);
                            testobj.UpdateTestResult(TestResult.FAIL);
                        }
                        else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 5)
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_414_5W, "Y" + passsR);
                            testobj.UpdateTestResult(TestResult.PASS);
                        }
                        else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 10)
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_414_10W, "Y" + passsR);
                            testobj.UpdateTestResult(TestResult.PASS);
                        }
                        else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 10)
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_622_10W, "Y" + passsR);
                            testobj.UpdateTestResult(TestResult.PASS);
                        }
                        else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 15)
                        {
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_Throttling_622_15W, "Y" + passsR);
                            testobj.UpdateTestResult(TestResult.PASS);
                        }
                        testobj.UpdateTestDesc("Detach or NAK response for PLAX packet was observed for the offset value " + QIHelper.mppFODOffset + "mW");
                      }
                }
                else
                {
                    // Without a tester_MPPFOD assertion the offset step cannot be located, so the
                    // result is NA.
                    testobj.UpdateTestResult(TestResult.NA);
                    testobj.UpdateTestDesc("offset not found, verify setup and rerun");
                }
            }
            else
            {
                testobj.UpdateTestResult(TestResult.NA);
                testobj.UpdateTestDesc("360kHz PTphase sequence was not found, verify setup and rerun");
            }

            // For unused fields, update N/A manually
            Update_Plugfest2Fields_NA();
        }
        catch (Exception ex)
        {

            // An exception is logged here and skips Update_Plugfest2Fields_NA. The report
            // dictionary then keeps only the fields added before the throw, and status is returned
            // as false either way.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Guaranteed_Load_Power_10W_0_0 --> ValidateSubtest()" + ex);

        }
             return status;
        }

        /// <summary>
        /// Returns true only if every PLA_Max in the list has an NCN response within the phase; for
        /// an empty list the incoming flag, false from the caller, is returned unchanged. The first
        /// response of another type writes "&lt;type&gt;,FAIL" and stops. A missing response sets
        /// NA with the packet time and stops without writing a report field. Only the all-NCN case
        /// writes "ACK,PASS". The key is the 5W field whatever the guaranteed power.
        /// </summary>
        private bool VerifyPLAResponse(QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsPLAresponseFound, List<QIMsg> msgList_PLA)
        {
            if (msgList_PLA != null)
            {
                foreach (QIMsg msg_MPPREG in msgList_PLA)
                {
                    QIMsg msgResponse_Sub = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, msg_MPPREG, MsgDecodedEnum.NC);
                    if (msgResponse_Sub != null)
                    {
                        if (msgResponse_Sub.msgType == MsgType.NCN)
                        {
                            IsPLAresponseFound = true;
                        }
                        else
                        {
                            IsPLAresponseFound = false;
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_PLAResponse_5W, msgResponse_Sub.msgType + ",FAIL");
                            break;
                        }
                    }
                    else
                    {
                        IsPLAresponseFound = false;
                        testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("Response message was not found for PLA packet at " + StaticHelpers.FormatTime(msg_MPPREG.dStartTime) + ", verify sequence and rerun");
                        break;
                    }
                }
                if (IsPLAresponseFound)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_PLAResponse_5W, "ACK,PASS");

            }
            return IsPLAresponseFound;
        }

        /// <summary>
        /// Applies the same rule as VerifyPLAResponse to Extended_Control_Error packets and writes
        /// the XCE report field. Because every failure breaks out of the loop, that key is written
        /// at most once per call.
        /// </summary>
        private bool VerifyXCEResponse(QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsXCEresponseFound, List<QIMsg> msgList_XCE)
        {
            if (msgList_XCE != null)
            {
                foreach (QIMsg msg_MPPREG in msgList_XCE)
                {
                    QIMsg msgResponse_Sub = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, msg_MPPREG, MsgDecodedEnum.NC);
                    if (msgResponse_Sub != null)
                    {
                        if (msgResponse_Sub.msgType == MsgType.NCN)
                        {
                            IsXCEresponseFound = true;
                        }
                        else
                        {
                            IsXCEresponseFound = false;
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_XCEResponse_5W, msgResponse_Sub.msgType + ",FAIL");
                            break;
                        }
                    }
                    else
                    {
                        IsXCEresponseFound = false;
                        testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("Response message was not found for XCE packet at " + StaticHelpers.FormatTime(msg_MPPREG.dStartTime) + ", verify sequence and rerun");
                        break;
                    }
                }
                if (IsXCEresponseFound)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_XCEResponse_5W, "ACK,PASS");

            }
            return IsXCEresponseFound;
        }

        /// <summary>
        /// Fills "NA" for report fields this test does not measure. It skips the max-load field for
        /// the current guaranteed power, because ValidateSubtest may already have added it and Add
        /// would throw on a duplicate. With a power other than 5, 10 or 15, all three max-load
        /// fields get "NA".
        /// </summary>
        public void Update_Plugfest2Fields_NA()
        {
            // these are unused fields, update N/A manually
            if (!(QIHelper.mppGuranteedPower == 5))
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.TestMaxLoadPowerorRPP_5W, "NA");
            if (!(QIHelper.mppGuranteedPower == 10))
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.TestMaxLoadPowerorRPP_10W, "NA");
            if (!(QIHelper.mppGuranteedPower == 15))
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.TestMaxLoadPowerorRPP_15W, "NA");

            // These Test_Detach_FOD keys are added unconditionally, so calling this method twice
            // on the same dictionary throws on the first duplicate.
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_414_5W, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_414_10W, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_622_10W, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_622_15W, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_195_15W, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_245_15W, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_310_15W, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_385_15W, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_128_20W, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_206_20W, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Test_Detach_FOD_262_20W, "NA");
        }

        #endregion
    }
}
