/*
 * Runs one Qi MPP FOD test on the 360 kHz coil and grades the captured packets into a shared
 * report dictionary. ExecuteTestcase sets up the tester with the configured guaranteed power and
 * FOD offset, powers the DUT through two prompts, waits for traffic and stores the captured
 * messages as one QIvalidationhelper. ValidateTest then passes that helper to ValidateSubtest.
 * ValidateSubtest rebuilds QIHelper.MppReportDataFields and fills it with XCE and PLA response
 * checks, a PRect power-window check after the final load step, and a detach/NAK check after the
 * FOD assertion. The run ends by marking the fields that do not apply to this power level as NA.
 */
using QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_2_test_cases;
using System.Collections.Generic;
using System.Linq;
using System;
using WelriNo;
using PelvoTec;
using TelroTra;
using System.Windows.Forms;
using LordeLix;
using QiDataModelTPR;
using AppFrameWork;
using System.Diagnostics.Eventing.Reader;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;
using Newtonsoft.Json;
namespace QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_2_test_cases
{
    /// <summary>
    /// The test case's lifecycle methods and three settable properties; validation reads the helper
    /// list that execution fills, so ExecuteTestcase must run first on the same instance.
    /// </summary>
    public class FOD_Throttling_or_Power_disconnection_test_0_0_V2 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Test case details
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }

        /// <summary>
        /// Qi tester plc communication object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        /// <summary>
        /// List of Qi packet validation objects
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public FOD_Throttling_or_Power_disconnection_test_0_0_V2()
        {
            // The communication object comes from the tester's own factory call rather than being
            // built here; every later step goes through it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty, and each selected run of ExecuteTestcase appends one helper.
            // ValidateTest reads only index 0, so further runs on the same instance keep
            // validating the first capture.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Test case execution function
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool stsFlag = false;

            // starting ethernet
            ObjComm.Start_Service(testCase.TestId, null, false);


            //Execute PTX(360kHz)
            if (testCase.TestResultObject.m_IsSelected)
            {

                // check spec version
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Spec_Version(QIAppMode.ExtdPowerProfile, true);

                // resonant frequency
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil_360_kHz, false);

                // ConfigureMPP_GuranteedPower_CTS
                ObjComm.objTester.ObjTesterAPI.ConfigureMPP_GuranteedPower_CTS(QIHelper.mppGuranteedPower);

                // The offset written here is the same QIHelper.mppFODOffset that ValidateSubtest
                // later matches against 116, 148, 414 and 622 to choose a report field and the
                // expected reaction.
                ObjComm.objTester.ObjTesterAPI.ConfigureMPP_FODOffset(QIHelper.mppFODOffset);

                // prepare PTx
                ObjComm.startTestCase_MPP(1, CoilType.Coil_360_kHz);
                //irrespective of the result pop up records
                ObjComm.Pol_UserInteractions(TestAction.CLICKED_NO, CoilType.Coil_100_kHz, true, true, false);

                // Power on ,in reality If the PTx not respond the DUT will go to off and show the waiting with red color.
                ObjComm.Pol_UserInteractions(TestAction.CLICKED_YES, CoilType.Coil_360_kHz, true, true, false);

                // Captured packets are collected only after this waiting call returns, so the
                // validation helper below sees only traffic recorded up to that point.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The helper is tagged with no compliance subtest and with the 360 kHz coil, and
                // it becomes the entry that ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, CoilType.Coil_360_kHz));

            }

            // stopping ethernet
            ObjComm.Stop_Service(testCase.TestId);
            return stsFlag;
        }

        /// <summary>
        /// Test case result validation function
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retVal = false;

            // Requires at least one helper in the list. If the test case was not selected,
            // ExecuteTestcase adds nothing and this index has no element.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return retVal;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            // These suffixes are appended to "N" or "Y" in the FOD section, giving report values
            // such as "N,Pass" or "Y,Fail".
            string P = ",Pass";
            string F = ",Fail";
            // A fresh dictionary is used for each validation. Every later step uses Add, which
            // throws on a key already present, so running again without this reset would raise a
            // duplicate-key exception.
            QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();
            // Any exception, including a duplicate-key ArgumentException from a report Add, goes
            // to the catch below. The remaining checks and the NA marking are then skipped.
            try
            {
                ObjComm.obj_MPPhelper.ValidateMPP_Default_Sequence_DataFields(testobj, QiPktData);
                // A null phase means the expected power-transfer phase was not found in the
                // capture, and the whole check drops to the Invalid branch at the end.
                QIPhaseControl qIPhase_PT360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Extended_Control_Error, 0);

                if (qIPhase_PT360 != null)
                {
                    //1.XCE
                    bool IsXCEresponseFound = false;
                    // XCE packets are taken from the whole capture, while their responses are
                    // looked up only among the 360 kHz phase's messages.
                    List<QIMsg> msgList_XCE = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error);
                    IsXCEresponseFound = VerifyXCEResponse(testobj, qIPhase_PT360, IsXCEresponseFound, msgList_XCE);

                    //2.PLA
                    bool IsPLAresponseFound = false;
                    List<QIMsg> msgList_PLA = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Power_Loss_Accounting);
                    IsPLAresponseFound = VerifyPLAResponse(testobj, qIPhase_PT360, IsPLAresponseFound, msgList_PLA);

                    ////************************************ PowerPrectOut test from Plugfest2 test cases     *******************
                    double Ev = 0;
                    double Fv = 0;
                    // Picks an inclusive PRect window around the guaranteed power. For example, at
                    // 10 W the window is 9 to 11, so a decoded 10.4 writes "10.4,PASS" to Item54.
                    // For any other power level both bounds stay 0 and no PRect field is written.
                    if (QIHelper.mppGuranteedPower == 5)
                    {
                        Fv = 4.5;
                        Ev = 5.5;
                    }
                    else if (QIHelper.mppGuranteedPower == 10)
                    {
                        Fv = 9;
                        Ev = 11;
                    }
                    else if (QIHelper.mppGuranteedPower == 15)
                    {
                        Fv = 14;
                        Ev = 16;
                    }
                    // List.Find returns the first Load_Ramp_End assertion. Its message index marks
                    // where the final load begins.
                    AssersionMsg msg_Load = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Load_Ramp_End);
                    if (msg_Load != null)
                    {
                        // Takes the first PLA packet in the phase whose index is after that load
                        // assertion, so PLA packets from earlier load steps are ignored.
                        QIMsg PLAX = qIPhase_PT360.qIMsgs.Find(x => x.msgType == MsgType.Power_Loss_Accounting && x.iMsgInd > msg_Load.iMsgInd) as QIMsg;
                        if (PLAX != null)
                        {
                            QIMsgElement PLA_PowerPrect = PLAX.iMsgElements.GetMsgElement(MsgDecodedEnum.PRect_IDAC);
                            if (PLA_PowerPrect != null)
                            {
                                // The result is set to information-only whenever PRect is decoded,
                                // in or out of the window. The window only decides whether the
                                // report text says PASS or FAIL.
                                testobj.UpdateTestResult(TestResult.INFORMATION_ONLY);
                                if ((PLA_PowerPrect.DecodedVal >= Fv) && (PLA_PowerPrect.DecodedVal <= Ev))
                                {

                                    // Each guaranteed power has its own report field: 5 W uses
                                    // Item53, 10 W uses Item54 and 15 W uses Item55.
                                    // Update_Plugfest2Fields_NA fills the other two with NA.
                                    if (QIHelper.mppGuranteedPower == 5)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item53, PLA_PowerPrect.DecodedVal + ",PASS");
                                    else if (QIHelper.mppGuranteedPower == 10)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item54, PLA_PowerPrect.DecodedVal + ",PASS");
                                    else if (QIHelper.mppGuranteedPower == 15)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item55, PLA_PowerPrect.DecodedVal + ",PASS");
                                }
                                else
                                {
                                    if (QIHelper.mppGuranteedPower == 5)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item53, PLA_PowerPrect.DecodedVal + ",FAIL");
                                    else if (QIHelper.mppGuranteedPower == 10)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item54, PLA_PowerPrect.DecodedVal + ",FAIL");
                                    else if (QIHelper.mppGuranteedPower == 15)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item55, PLA_PowerPrect.DecodedVal + ",FAIL");
                                }
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Invalid);
                                testobj.UpdateTestDesc("PRECT data was not found in PLA packet, verify sequence and rerun");
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Invalid);
                            testobj.UpdateTestDesc("PLA packet after final load was not found, verify setup and rerun");
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Invalid);
                        testobj.UpdateTestDesc("Final max load was not found, verify setup and rerun");
                    }

                    // The MPP_FOD assertion marks where the offset took effect. Without it, the
                    // reaction check cannot start and the result is Invalid.
                    AssersionMsg msg_MPPFOD = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MPP_FOD);
                    if (msg_MPPFOD != null)
                    {
                        // The Shutdown search covers the whole phase, not only the part after the
                        // FOD assertion, so an earlier shutdown also counts as a reaction.
                        var Eocmessage = qIPhase_PT360.qIMsgs.Find(x => x.msgType == MsgType.Shutdown);
                        // Only PLA packets whose index is after the FOD assertion are checked for
                        // a DET or NAK1b reply.
                        var messages_Plamultiple = qIPhase_PT360.qIMsgs.FindAll(x => x.msgType == MsgType.Power_Loss_Accounting && x.iMsgInd > msg_MPPFOD.iMsgInd);
                        bool Detachfound = false;
                        // A reply of any other type, or a PLA packet with no reply, leaves
                        // Detachfound unchanged.
                        foreach (QIMsg Plamultiple in messages_Plamultiple)
                        {
                            QIMsg NAKresponse = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, Plamultiple, MsgDecodedEnum.PT_Response);
                            if (NAKresponse != null)
                            {
                                // An ACK reply does not count as a reaction here. A NAK1b or
                                // DET reply sets Detachfound, and a PLA packet with no reply is
                                // ignored.
                                if (NAKresponse.msgType == MsgType.ACK)
                                {
                                    continue;
                                }
                                else if (NAKresponse.msgType == MsgType.DET || NAKresponse.msgType == MsgType.NAK1b)
                                    Detachfound = true;

                            }

                        }
                        // No shutdown and no detach/NAK means no reaction. Offsets 116 (at 5 W and
                        // 10 W) and 148 (at 15 W) expect none and score "N,Pass". Offsets 414 (at
                        // 5 W and 10 W) and 622 (at 10 W and 15 W) expect one and score "N,Fail"
                        // with a FAIL result.
                        if (Eocmessage == null && !Detachfound)
                        {
                            if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 5)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item60, "N" + P);
                                testobj.UpdateTestResult(TestResult.INFORMATION_ONLY);
                            }
                            else if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item61, "N" + P);
                                testobj.UpdateTestResult(TestResult.INFORMATION_ONLY);
                            }
                            else if (QIHelper.mppFODOffset == 148 && QIHelper.mppGuranteedPower == 15)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item62, "N" + P);
                                testobj.UpdateTestResult(TestResult.INFORMATION_ONLY);
                            }
                            else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 5)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item63, "N" + F);
                                testobj.UpdateTestResult(TestResult.FAIL);
                            }
                            else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item64, "N" + F);
                                testobj.UpdateTestResult(TestResult.FAIL);


                            }
                            else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item65, "N" + F);
                                testobj.UpdateTestResult(TestResult.FAIL);
                            }
                            else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 15)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item66, "N" + F);
                                testobj.UpdateTestResult(TestResult.FAIL);
                            }
                            // The description is written even when the offset and power pair
                            // matches no branch above. In that case no report field is added and
                            // the result is left as it was.
                            testobj.UpdateTestDesc($"Detach or NAK response for PLAX packet was not observed for the offset value {QIHelper.mppFODOffset}mW");
                        }
                        else
                        {
                            // A reaction was seen, so the table above flips: the low offsets score
                            // "Y,Fail" with FAIL, and the high offsets score "Y,Pass" as
                            // information only.
                            if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 5)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item60, "Y" + F);
                                testobj.UpdateTestResult(TestResult.FAIL);
                            }
                            else if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item61, "Y" + F);
                                testobj.UpdateTestResult(TestResult.FAIL);
                            }
                            else if (QIHelper.mppFODOffset == 148 && QIHelper.mppGuranteedPower == 15)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item62, "Y" + F);
                                testobj.UpdateTestResult(TestResult.FAIL);
                            }
                            else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 5)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item63, "Y" + P);
                                testobj.UpdateTestResult(TestResult.INFORMATION_ONLY);
                            }
                            else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item64, "Y" + P);
                                testobj.UpdateTestResult(TestResult.INFORMATION_ONLY);
                            }
                            else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item65, "Y" + P);
                                testobj.UpdateTestResult(TestResult.INFORMATION_ONLY);
                            }
                            else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 15)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item66, "Y" + P);
                                testobj.UpdateTestResult(TestResult.INFORMATION_ONLY);
                            }
                            testobj.UpdateTestDesc($"Detach or NAK response for PLAX packet was observed for the offset value {QIHelper.mppFODOffset}mW");
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Invalid);
                        testobj.UpdateTestDesc("offset not found, verify setup and rerun");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Invalid);
                    testobj.UpdateTestDesc("360kHz PTphase sequence was not found, verify setup and rerun");
                }
                // Runs after every branch above, including the Invalid ones. It must come after
                // the power-window Adds, because it adds NA only for the power fields not already
                // written.
                Update_Plugfest2Fields_NA();
            }
            catch (Exception ex)
            {
                // The exception is only logged, and the result and description keep whatever
                // earlier steps set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "Guaranteed_Load_Power_10W_0_0 --> ValidateSubtest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Checks that every PLA packet in the capture got an ACK from the transmitter. Item52 gets
        /// "ACK,PASS" if all did, or the first non-ACK type with FAIL. A missing reply marks the
        /// result Invalid and adds no Item52 entry. An empty list adds nothing and returns the flag
        /// passed in.
        /// </summary>
        private bool VerifyPLAResponse(QiDataResultsModel.QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsPLAresponseFound, List<QIMsg> msgList_PLA)
        {
            if (msgList_PLA != null)
            {
                foreach (QIMsg PLAmsg in msgList_PLA)
                {
                    // The reply is searched within the 360 kHz phase's messages, using the
                    // PT_Response decoding.
                    QIMsg PLAmsg_res = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, PLAmsg, MsgDecodedEnum.PT_Response);
                    if (PLAmsg_res != null)
                    {
                        if (PLAmsg_res.msgType == MsgType.ACK)
                            IsPLAresponseFound = true;
                        else
                        {
                            IsPLAresponseFound = false;
                            // Writes Item52 once and stops at the first non-ACK reply, so the
                            // ACK,PASS entry below cannot also be added.
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item52, $"{PLAmsg_res.msgType},FAIL");
                            break;
                        }
                    }
                    else
                    {
                        // A PLA packet with no reply at all makes the sequence unusable. The
                        // message gives the packet's start time in milliseconds so the trace can
                        // be checked.
                        IsPLAresponseFound = false;
                        testobj.UpdateTestResult(TestResult.Invalid);
                        testobj.UpdateTestDesc("Response message was not found for PLA packet at " + StaticHelpers.FormatTime(PLAmsg.dStartTime, Units.MilliSeconds) + ", verify sequence and rerun");
                        break;
                    }
                }
                // True here only if the loop saw at least one reply and every reply was an ACK.
                if (IsPLAresponseFound)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item52, $"ACK,PASS");

            }
            return IsPLAresponseFound;
        }

        /// <summary>
        /// Same procedure as VerifyPLAResponse, applied to Extended_Control_Error packets and
        /// reporting into Item51 instead of Item52.
        /// </summary>
        private bool VerifyXCEResponse(QiDataResultsModel.QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsXCEresponseFound, List<QIMsg> msgList_XCE)
        {
            if (msgList_XCE != null)
            {
                foreach (QIMsg XCEmsg in msgList_XCE)
                {
                    // The reply is looked up in the 360 kHz phase's messages, even though the XCE
                    // list came from the whole capture.
                    QIMsg XCEmsg_res = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, XCEmsg, MsgDecodedEnum.PT_Response);
                    if (XCEmsg_res != null)
                    {
                        if (XCEmsg_res.msgType == MsgType.ACK)
                            IsXCEresponseFound = true;
                        else
                        {
                            IsXCEresponseFound = false;
                            // The first non-ACK reply is recorded with its message type and ends
                            // the loop, so Item51 is written at most once.
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item51,$"{XCEmsg_res.msgType},FAIL");
                            break;
                        }
                    }
                    else
                    {
                        IsXCEresponseFound = false;
                        testobj.UpdateTestResult(TestResult.Invalid);
                        // A missing reply marks the result Invalid, and the packet's start time is
                        // given in milliseconds to locate it.
                        testobj.UpdateTestDesc("Response message was not found for XCE packet at " + StaticHelpers.FormatTime(XCEmsg.dStartTime, Units.MilliSeconds) + ", verify sequence and rerun");
                        break;
                    }
                }
                // The pass entry is added only when no break happened and at least one ACK was
                // seen.
                if (IsXCEresponseFound)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item51, $"ACK,PASS");
            }
            return IsXCEresponseFound;
        }

        /// <summary>
        /// Writes NA into report fields this test does not measure. Because it uses Add, it must
        /// run on a dictionary that does not yet hold these keys; calling it twice without the
        /// reset in ValidateSubtest throws.
        /// </summary>
        public void Update_Plugfest2Fields_NA()
        {           
            //All other power levels should be marked as NA
            if (QIHelper.mppGuranteedPower != 5)
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item53, $"NA");
            // Of Item53 to Item55, only the field for the current guaranteed power is left for the
            // PRect check. For example, at 10 W, Item53 and Item55 become NA.
            if (QIHelper.mppGuranteedPower != 10)
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item54, $"NA");
            if (QIHelper.mppGuranteedPower != 15)
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item55, $"NA");
            
            // Items 56 to 59 and 67 to 73 are always NA here. Items 60 to 66 are not touched, so
            // only the one matching the offset and power pair gets a value.
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item56, $"NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item57, $"NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item58, $"NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item59, $"NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item67, $"NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item68, $"NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item69, $"NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item70, $"NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item71, $"NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item72, $"NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Item73, $"NA");
        }
    }
}
