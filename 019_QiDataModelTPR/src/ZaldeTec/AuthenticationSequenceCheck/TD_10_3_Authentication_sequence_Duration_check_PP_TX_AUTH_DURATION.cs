/*
 * Runs and grades one tester case that measures how long an authentication sequence takes after
 * two proprietary request packets. ExecuteTestcase drives the tester through the QI_TesterCommCfg
 * object, waits for traffic and stores the capture as a QIvalidationhelper in qIvalidationhelpers.
 * ValidateTest passes the first stored helper to ValidateTest1. ValidateTest1 walks the capture
 * stage by stage: 5.5 V regulation, the 250 mA and 500 mA load steps, the control-error runs, both
 * requests and their responses, the key and final authentication exchange, the signatures and the
 * duration limit. testCase must be assigned first, and ExecuteTestcase must run before
 * ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.ZaldeTec.AuthenticationSequenceCheck

{
    /// <summary>
    /// An instance carries state across calls. ExecuteTestcase fills qIvalidationhelpers and
    /// ValidateTest reads it, so both must run on the same instance, in that order.
    /// </summary>
    public class TD_10_3_Authentication_sequence_Duration_check_PP_TX_AUTH_DURATION : iTestCase
    {
        //
        //	GROUPED_COMMENT_START{AssociatedFWTestDefinitions}
        //	*This test case is supported by the following FW test definitions*
        //	TD_10_3_10_1___Authentication_sequence_Duration_check
        //	GROUPED_COMMENT_END{AssociatedFWTestDefinitions}
        //


        #region  Private Variable Declaration
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase. It stays null until the setter runs, and both
        /// ExecuteTestcase and ValidateTest dereference it, so it must be set before either is
        /// called.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the captures made by ExecuteTestcase; each selected run adds one entry, and
        /// ValidateTest only reads index 0. The constructor creates it empty, so ValidateTest can
        /// test Count before any run.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public Propeties

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        /// <summary>
        /// Every hardware, wait and capture call goes through this object. The constructor fills
        /// it, and the setter lets a caller replace it before execution.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        /// <summary>
        /// Must not be set to null, because ValidateTest reads Count without a null check.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region Constructor
        public TD_10_3_Authentication_sequence_Duration_check_PP_TX_AUTH_DURATION()
        {
            // Takes the communication object from the static accessor on QI_TesterCommCfg instead
            // of constructing one here.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion
        #region Execution Method
        /// <summary>
        /// Function used to Execute the TestCase
        /// </summary>
        /// <returns>True - If the Execution Passed</returns>
        public bool ExecuteTestcase()
        {

            bool boolStatus = false;

            //Start the service
            ObjComm.Start_Service(testCase.TestId.ToString());


            #region Step 1 - Measure Authentication Duration w.r.t Request_PPTX 

            // The stimulus block runs only when the result object is marked selected. Otherwise
            // the service is still started and stopped but nothing is added to
            // qIvalidationhelpers, so ValidateTest later reports Invalid because the list is
            // empty.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Opens the case with coil TX_L58_4_BPP and section PP_TX_AUTH_3_0. The same coil
                // type is applied below and stored in the helper, so all three must change
                // together if the coil changes.
                ObjComm.startTestCaseZaldeTec(8, CoilType.TX_L58_4_BPP, SectionID_PPDE_2_0.PP_TX_AUTH_3_0);

                // Set Tx reference Voltage
                ObjComm.Pol_UserInteractions(TestAction.SET_TX_VTG, CoilType.TPR_1A, true);
                // Keeps the reference-voltage setting and the coil application apart in time by
                // waiting 500 between the two interactions.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.APPLY_COIL, CoilType.TX_L58_4_BPP, true);


                #region Validate VR response with 1 second for effective VR measurement and self terminate on successful capture the Request_PPSET packet
                // Hands the wait the status conditions from AddStatusMsgs, the five-minute delay
                // parameter and the firmware update count. The capture read on the next line is
                // whatever this wait leaves in the communication object.
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                #endregion

                // Snapshots the updated messages into a helper tagged BPP_350 and the coil type.
                // This is the entry that ValidateTest later passes to ValidateTest1 as
                // qIvalidationhelpers[0].
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BPP_350, CoilType.TX_L58_4_BPP));



            }

            #endregion

            //Stop the service
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return boolStatus;
        }

        #endregion
        #region Validation Methods
        /// <summary>
        /// Grades only the first captured helper. With an entry, ValidateTest1 adds its sub-results
        /// to the result object. With no entry, for example when the case was not selected, the
        /// overall result becomes Invalid with a setup hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool boolStatus = false;

            if (qIvalidationhelpers.Count > 0)
            {
                boolStatus = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's current TestResult back through UpdateTestResult
                // after ValidateTest1 has added all its sub-results.
                testCase.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return boolStatus;
        }

        /// <summary>
        /// Checks one capture as a chain of stages, and each later stage is reached only when the
        /// stage it depends on was found. A missing prerequisite marks that stage Invalid or FAIL
        /// and stops the descent down that branch. A sub-result reaches the report only through
        /// qITest.AddTest, so a result object that is never added never appears.
        /// </summary>
        public bool ValidateTest1(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool boolStatus = false;
            // All sub-results are created up front with a label and a number. The numbers do not
            // follow step order: the 250 mA items use 16 and 17, although they are checked before
            // item 02.
            QITestResult VR55 = new QITestResult("TD_10_3 : Regulate to 5.5V", 01);
            QITestResult VR250 = new QITestResult("TD_10_3 : Switch load current to 250mA", 16);
            QITestResult Err250 = new QITestResult("TD_10_3 : Verify 10 consequent control error packets between Load", 17);
            QITestResult VR500 = new QITestResult("TD_10_3 : Switch load current to 500mA", 02);
            QITestResult Err500 = new QITestResult("TD_10_3 : Verify 10 consequent control error packets", 03);
            QITestResult V28C = new QITestResult("TD_10_3 : Verify Request_PPTX(0x28 0x0C 0x00)", 04);
            QITestResult VPPTX2 = new QITestResult("TD_10_3 : Verify PPTX(0x02 0x01)", 05);
            QITestResult ErrPPTX = new QITestResult("TD_10_3 : Verify 10 consequent control error packets", 06);
            QITestResult V28R = new QITestResult("TD_10_3 : Verify Request_PPID(0x28 0x01 0x00)", 07);
            QITestResult VPPID01B0 = new QITestResult("TD_10_3 : Verify PPID(0x01 0xB0)", 08);
            QITestResult Key_Request = new QITestResult("TD_10_3 : Verify Key Request", 09);
            QITestResult Key_Response = new QITestResult("TD_10_3 : Verify Key Response", 10);
            QITestResult FinalAuthReq = new QITestResult("TD_10_3 : Verify Final Authentication Request", 11);
            QITestResult FinalAuthRes = new QITestResult("TD_10_3 : Verify Final Authentication Response", 12);
            QITestResult Signature = new QITestResult("TD_10_3 : Verify Signature is valid in the Response", 13);
            QITestResult Auth_duration = new QITestResult("TD_10_3 : Verify Authentication Duration", 14);
            QITestResult ChipSignature = new QITestResult("TD_10_3 : Verify Chip Signature", 15);

            // Any exception in the chain is logged as Critical and swallowed. Sub-results added to
            // qITest before the throw remain there, and later ones are never added.
            try
            {
                #region 4.	Send Set_PPTX and PPID messages from the Chip 

                // Scopes the analysis to the BPP power-transmitter negotiation phase that contains
                // a PPDE set message. The later message searches and control-error windows run
                // over this scoped list. The load steps and the signature come from the firmware
                // assertion list instead.
                var Prop280C_Scopedmsgs = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_BPP_PowerTx, MsgType.QIPPDE, 6, MsgDecodedEnum.PpdeSetMsg);

                if (Prop280C_Scopedmsgs != null)
                {
                    #region Regulate to 5.5V
                    // Checks regulation at 5.5 against the scoped messages. The outcome is
                    // recorded on VR55, and only a PASS there lets the load-step stages run.
                    ObjComm.objhelper.validateVR(VR55, Prop280C_Scopedmsgs.qIMsgs, 5.5, 5, true);
                    qITest.AddTest(VR55, true);
                    #endregion

                    if (VR55.TestResult == TestResult.PASS)
                    {
                        #region apply 250mA load current
                        // Looks for a firmware assertion of exactly 250 mA. Its start time opens
                        // the window for the first control-error count.
                        AssersionMsg asr250mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 250);
                        if (asr250mA != null)
                        {
                            VR250.UpdateTestResult(TestResult.PASS);
                            VR250.UpdateTestDesc(string.Format("Tester applied 250mA load current at {0}", StaticHelpers.FormatTime(asr250mA.dStartTime)));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(VR250, asr250mA.GlobalPktIndex, asr250mA.dStartTime, asr250mA.dStopTime);
                            qITest.AddTest(VR250, true);

                            #region apply 500mA load current
                            // The exact 500 match is tried first, so the range search only applies
                            // when no exact match exists. For example, an assertion at 495 mA is
                            // accepted, but one at 480 mA leaves VR500 Invalid.
                            AssersionMsg asr500mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500);
                            if (asr500mA == null) //Check for any +-10mA error around 500mA
                                asr500mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 490, 510);

                            if (asr500mA != null)
                            {
                                VR500.UpdateTestResult(TestResult.PASS);
                                VR500.UpdateTestDesc(string.Format("Tester applied 500mA load current at {0}", StaticHelpers.FormatTime(asr500mA.dStartTime)));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(VR500, asr500mA.GlobalPktIndex, asr500mA.dStartTime, asr500mA.dStopTime);
                                qITest.AddTest(VR500, true);


                                #region Validate 10 Control error packets between Load 250mA and 500mA
                                // Counts control messages whose start time lies in the inclusive
                                // window from the 250 mA step to the 500 mA step; any ten or more
                                // in that span pass. For example, 12 messages give PASS, with
                                // timing mapped from the first to the last of the 12. Nine
                                // messages give Invalid rather than FAIL.
                                var errpktsbetween250500 = Prop280C_Scopedmsgs.qIMsgs.FindAll(x => x.dStartTime >= asr250mA.dStartTime && x.dStartTime <= asr500mA.dStartTime && x.msgType == MsgType.QICNTL);
                                if (errpktsbetween250500.Count >= 10)
                                {
                                    Err250.UpdateTestResult(TestResult.PASS);
                                    Err250.UpdateTestDesc(string.Format("Tester sent 10 consequent control error packets between 250mA and 500mA"));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Err250, errpktsbetween250500.First().GlobalPktIndex, errpktsbetween250500.First().dStartTime, errpktsbetween250500.Last().dStopTime);
                                    qITest.AddTest(Err250, true);
                                }
                                else
                                {
                                    Err250.UpdateTestResult(TestResult.Invalid);
                                    Err250.UpdateTestDesc(string.Format("Tester failed to send 10 consequent control error packets between 250mA and 500mA"));
                                    qITest.AddTest(Err250, true);
                                }

                                #endregion
                                QIMsg Prop280C_xpektd = null;
                                #region Send OEM Proprietary Request_Msg (0x28 0x0C) 
                                //find expected PP_Request message
                                QIMsg Prop280C = ObjComm.objhelper.GetExpectedQIMessage(Prop280C_Scopedmsgs.qIMsgs, MsgType.QIPPDE, MsgDecodedEnum.PpdeSetMsg, 12);
                                // When Request_PPTX is not found, only V28C is marked Invalid. The
                                // Request_PPID stage below still runs because it sits outside this
                                // branch.
                                if (Prop280C != null)
                                {
                                    #region Validate 10 Control error packets post apply of load and pre Request_PPTX packet
                                    //validate 10 consequent control error packets after QIleagacy message w.r.t Request_PPTX (0x28 0x0C)
                                    var pcktsafterQIlegacy = Prop280C_Scopedmsgs.qIMsgs.FindAll(x => x.dStartTime >= asr500mA.dStartTime && x.dStartTime <= Prop280C.dStartTime && x.msgType == MsgType.QICNTL);
                                    // This window runs from the 500 mA step to the Request_PPTX
                                    // start, inclusive at both ends. A control message starting
                                    // exactly at the 500 mA step is therefore counted both here
                                    // and in the previous window.
                                    if (pcktsafterQIlegacy.Count >= 10)
                                    {
                                        Err500.UpdateTestResult(TestResult.PASS);
                                        Err500.UpdateTestDesc(string.Format("Tester sent 10 consequent control error packets before sending Request_PPTX"));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Err500, pcktsafterQIlegacy.First().GlobalPktIndex, pcktsafterQIlegacy.First().dStartTime, pcktsafterQIlegacy.Last().dStopTime);
                                        qITest.AddTest(Err500, true);
                                    }
                                    else
                                    {
                                        Err500.UpdateTestResult(TestResult.Invalid);
                                        Err500.UpdateTestDesc(string.Format("Tester failed to send 10 consequent control error packets before sending Request_PPTX"));
                                        qITest.AddTest(Err500, true);
                                    }

                                    // Request_PPTX is marked PASS whenever it was found, whether
                                    // or not the control-error count before it passed.
                                    V28C.UpdateTestResult(TestResult.PASS);
                                    V28C.UpdateTestDesc(string.Format("Tester sent Request_PPTX at {0}", StaticHelpers.FormatTime(Prop280C.dStartTime)));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(V28C, Prop280C.GlobalPktIndex, Prop280C.dStartTime, Prop280C.dStopTime);
                                    qITest.AddTest(V28C, true);
                                    #endregion
                                    // Pairs the response with the Request_PPTX message within the
                                    // same scoped list. A missing response marks VPPTX2 Invalid
                                    // but does not block the PPID stage.
                                    Prop280C_xpektd = ObjComm.objhelper.GetQImessageResponse_PPDE(Prop280C_Scopedmsgs.qIMsgs, MsgType.QIPPDE, Prop280C);
                                    if (Prop280C_xpektd != null)
                                    {
                                        #region Validate PPTX_RespMsg
                                        //find proprietary PPTX Response message (0x02 01)
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(Prop280C_xpektd, MsgType.PP_TX, VPPTX2, false);
                                        qITest.AddTest(VPPTX2, true);
                                        #endregion 
                                    }
                                    else
                                    {//Still can capture PPID-0XB0
                                        VPPTX2.UpdateTestDesc("Response message for Request_PPTX was not found.");
                                        VPPTX2.UpdateTestResult(TestResult.Invalid);
                                        qITest.AddTest(VPPTX2, true);
                                    }
                                }
                                else
                                {
                                    V28C.UpdateTestResult(TestResult.Invalid);
                                    V28C.UpdateTestDesc(string.Format("Tester failed to send Request_PPTX packet, verify the setup and rerun."));
                                    qITest.AddTest(V28C, true);
                                }
                                #endregion
                                QIMsg vr28 = null;
                                #region Send OEM Proprietary Request_Msg (0x28 0x01) 
                                //find expected PP_Request message
                                QIMsg Prop28_Identification = ObjComm.objhelper.GetExpectedQIMessage(Prop280C_Scopedmsgs.qIMsgs, MsgType.QIPPDE, MsgDecodedEnum.PpdeSetMsg, 01);
                                // Request_PPID is searched independently of Request_PPTX, so this
                                // stage can pass even when the earlier request was missing.
                                if (Prop28_Identification != null)
                                {
                                    #region Validate 10 Control error packets post Proprietary packet and pre Request_PPID packet
                                    //validate 10 consequent control error packets after Proprietary packet (0x28 0x0C) w.r.t Request_PPID (0x28 0x01)
                                    var pcktsafterProprietaryx = Prop280C == null ? new List<QIMsg>() : Prop280C_Scopedmsgs.qIMsgs.FindAll(x => x.dStartTime >= Prop280C.dStartTime && x.dStartTime <= Prop28_Identification.dStartTime && x.msgType == MsgType.QICNTL);
                                    // This window is anchored on Request_PPTX. When that request
                                    // was missing, an empty list is used instead of reading a null
                                    // start time, so the count is 0 and ErrPPTX becomes Invalid.
                                    if (pcktsafterProprietaryx.Count >= 10)
                                    {
                                        ErrPPTX.UpdateTestResult(TestResult.PASS);
                                        ErrPPTX.UpdateTestDesc(string.Format("Tester sent 10 consequent control error packets inbetween Proprietary packets"));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(ErrPPTX, pcktsafterProprietaryx.First().GlobalPktIndex, pcktsafterProprietaryx.First().dStartTime, pcktsafterProprietaryx.Last().dStopTime);
                                        qITest.AddTest(ErrPPTX, true);
                                    }
                                    else
                                    {
                                        ErrPPTX.UpdateTestResult(TestResult.Invalid);
                                        ErrPPTX.UpdateTestDesc(string.Format("Tester failed to send 10 consequent control error packets inbetween Proprietary packets"));
                                        qITest.AddTest(ErrPPTX, true);
                                    }

                                    V28R.UpdateTestResult(TestResult.PASS);
                                    V28R.UpdateTestDesc(string.Format("Tester sent Request_PPID at {0}", StaticHelpers.FormatTime(Prop28_Identification.dStartTime)));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(V28R, Prop28_Identification.GlobalPktIndex, Prop28_Identification.dStartTime, Prop28_Identification.dStopTime);
                                    qITest.AddTest(V28R, true);
                                    #endregion

                                    // Unlike the PPTX case, a missing PPID response is graded FAIL
                                    // and ends the chain, so no authentication stage is checked.
                                    vr28 = ObjComm.objhelper.GetQImessageResponse_PPDE(Prop280C_Scopedmsgs.qIMsgs, MsgType.QIPPDE, Prop28_Identification);
                                    if (vr28 != null)
                                    {
                                        #region Validate PPID_RespMsg
                                        //find proprietary PPID Response message (0x01 B0)
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(vr28, MsgType.QIPPDE_Respon, VPPID01B0, false);
                                        qITest.AddTest(VPPID01B0, true);
                                        #endregion

                                        #region Authentication Sequence
                                        #region  Verify Initiate Request
                                        // Authentication messages are read from the stream
                                        // service's AuthMsgList, not from the scoped phase. The
                                        // key request result is added whether or not the request
                                        // is found, but only a found request lets the rest of the
                                        // sequence run.
                                        var InitReq = ObjComm.objhelper.ValidateAuthExpectedMsgs(Key_Request, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.KEY_REQUEST, 0, true);
                                        qITest.AddTest(Key_Request, true);
                                        #endregion

                                        if (InitReq != null)
                                        {
                                            #region  Verify Initiate Response
                                            // The key response is searched with the last flag set
                                            // to false where the request used true. Key_Response
                                            // is added whether or not the response was found.
                                            var InitResp = ObjComm.objhelper.ValidateAuthExpectedMsgs(Key_Response, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.KEY_RESPONSE, 0, false);
                                            qITest.AddTest(Key_Response, true);
                                            #endregion

                                            #region Validation of the Chip signature
                                            // The chip-signature check is skipped when the key
                                            // response is missing. The final authentication stages
                                            // below still run because they sit outside this
                                            // branch.
                                            if (InitResp != null)
                                            {
                                                CertificateEngine certEngine = new CertificateEngine();
                                                // An empty element list is graded FAIL without
                                                // calling the engine, because the three payloads
                                                // could not be read from it.
                                                if (InitResp.msgElements.Count > 0)
                                                {
                                                    // Passes the unique ID and the transmitter x and y
                                                    // coordinate payloads from the key response to the
                                                    // certificate engine. On PASS, timing is mapped to
                                                    // the first QI message of the response.
                                                    if (certEngine.VerifyQuavilorChipSignature((InitResp.msgElements.GetMsgElement(MsgDecodedEnum.Unique_ID)).PayloadBytes, (InitResp.msgElements.GetMsgElement(MsgDecodedEnum.Transmitter_x_coord)).PayloadBytes, (InitResp.msgElements.GetMsgElement(MsgDecodedEnum.Transmitter_y_coord)).PayloadBytes))
                                                    {
                                                        ChipSignature.UpdateTestResult(TestResult.PASS);
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(ChipSignature, InitResp.QiMsgs.First().GlobalPktIndex, InitResp.QiMsgs.First().dStartTime, InitResp.QiMsgs.First().dStopTime);
                                                        ChipSignature.UpdateTestDesc("Chip Signature found in the Authentication sequence was Valid");
                                                        qITest.AddTest(ChipSignature, true);
                                                    }
                                                    else
                                                    {
                                                        ChipSignature.UpdateTestResult(TestResult.FAIL);
                                                        ChipSignature.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.");
                                                        qITest.AddTest(ChipSignature, true);
                                                    }
                                                }
                                                else
                                                {
                                                    ChipSignature.UpdateTestResult(TestResult.FAIL);
                                                    ChipSignature.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.");
                                                    qITest.AddTest(ChipSignature, true);
                                                }
                                            }
                                            #endregion

                                            #region  Verify Final Authentication Request
                                            // Unlike the other authentication stages, FinalAuthReq
                                            // is added to qITest only when the request is found. A
                                            // missing final request leaves no entry for it or for
                                            // any later stage.
                                            var FinalReq = ObjComm.objhelper.ValidateAuthExpectedMsgs(FinalAuthReq, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Final_Request, 0, true);
                                            #endregion
                                            if (FinalReq != null)
                                            {
                                                qITest.AddTest(FinalAuthReq, true);

                                                #region  Verify Final Authentication Response
                                                // The final response is optional for the duration
                                                // check. Its absence is recorded on FinalAuthRes,
                                                // but the signature and duration checks still run.
                                                var FinalRes = ObjComm.objhelper.ValidateAuthExpectedMsgs(FinalAuthRes, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Final_Response, 0, false);
                                                qITest.AddTest(FinalAuthRes, true);
                                                #endregion

                                                #region Validate Signature
                                                // Takes the first firmware assertion whose type is
                                                // Signature. PASS needs its status to be Valid; any
                                                // other status gives FAIL.
                                                AssersionMsg Sign = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.Signature);
                                                if (Sign != null)
                                                {
                                                    if (Sign.AuthPktType == Auth_Pkt_Type.Signature && Sign.AuthStat == Auth_Status.Valid)
                                                    {
                                                        Signature.UpdateTestResult(TestResult.PASS);
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Signature, Sign.GlobalPktIndex, Sign.dStartTime, Sign.dStopTime);
                                                        Signature.UpdateTestDesc("Signature found in the Authentication sequence was Valid");
                                                        qITest.AddTest(Signature, true);
                                                    }
                                                    else
                                                    {
                                                        Signature.UpdateTestResult(TestResult.FAIL);
                                                        Signature.UpdateTestDesc("Signature contained in the Authentication sequence was Not Valid.");
                                                        qITest.AddTest(Signature, true);
                                                    }

                                                    #region Validate Authentication duration i.e Key Request Msg "start of packet" to Signature or Final Response Msg "End of Packet" 
                                                    // The measured span ends at the final response's
                                                    // stop time, or at the signature assertion's stop
                                                    // time when no final response was found.
                                                    double EndTime = 0;
                                                    if (FinalRes != null)
                                                        EndTime = FinalRes.dStopTime;
                                                    else
                                                        EndTime = Sign.dStopTime;

                                                    // The duration runs from the key request's start to
                                                    // that end point and passes at 40 or less,
                                                    // inclusive. For example, a key request at 100 and a
                                                    // final response ending at 135 give 35, which is
                                                    // PASS; an end at 141 gives 41, which is FAIL. The
                                                    // limit uses the same units as dStartTime and
                                                    // dStopTime.
                                                    double FinalDelta = EndTime - InitReq.dStartTime;
                                                    if (FinalDelta <= 40)
                                                        Auth_duration.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        Auth_duration.UpdateTestResult(TestResult.FAIL);

                                                    Auth_duration.UpdateTestDesc(string.Format("Measured Authentication duration is {0}", StaticHelpers.FormatTime(FinalDelta)));
                                                    // Maps timing only, without a packet index, because
                                                    // the span covers two messages. The end time is
                                                    // passed before the start time in this call.
                                                    ModuleHelperTPR.Map_TestResult_Timing(Auth_duration, EndTime, InitReq.dStartTime);

                                                    qITest.AddTest(Auth_duration, true);
                                                    #endregion
                                                }
                                                else
                                                {
                                                    // With no signature assertion, neither the signature
                                                    // nor the duration is graded. Auth_duration is never
                                                    // added in that case.
                                                    Signature.UpdateTestResult(TestResult.Invalid);
                                                    Signature.UpdateTestDesc("Authentication Signature was not found, Verify the setup and rerun");
                                                    qITest.AddTest(Signature, true);
                                                }
                                                #endregion
                                            }
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        VPPID01B0.UpdateTestDesc("Response message PPID not found, Verify the setup and rerun");
                                        VPPID01B0.UpdateTestResult(TestResult.FAIL);
                                        qITest.AddTest(VPPID01B0, true);
                                    }
                                }
                                else
                                {
                                    // A missing Request_PPID ends the chain for this capture, so
                                    // none of the authentication stages are checked.
                                    V28R.UpdateTestResult(TestResult.Invalid);
                                    V28R.UpdateTestDesc(string.Format("Tester failed to send Request_PPID packet, verify the setup and rerun."));
                                    qITest.AddTest(V28R, true);
                                }
                                #endregion
                            }
                            else
                            {
                                // Without the 500 mA step, no control-error window, proprietary
                                // request or authentication stage is checked.
                                VR500.UpdateTestResult(TestResult.Invalid);
                                VR500.UpdateTestDesc("Tester failed to apply 500mA load current, Verify the setup and rerun.");
                                qITest.AddTest(VR500, true);
                            }
                            #endregion
                        }
                        else
                        {
                            // A missing 250 mA step stops before the 500 mA search, so VR500 never
                            // appears in the report.
                            VR250.UpdateTestResult(TestResult.Invalid);
                            VR250.UpdateTestDesc("Tester failed to apply 250mA load current, Verify the setup and rerun.");
                            qITest.AddTest(VR250, true);
                        }
                        #endregion
                    }
                }
                else
                {
                    //Request_PPSET was not captured at all
                    VR55.UpdateTestDesc("Request_PPSET message was not found, Verify the setup and rerun.");
                    // When the negotiation phase itself was not found, VR55 is the only sub-result
                    // added.
                    VR55.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(VR55, true);
                }
                #endregion               
            }
            catch (Exception e)
            {
                // Only the class and method name plus the exception text reach the log. The
                // returned flag is whatever it held when the exception was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "TD_10_3_Authentication_sequence_Duration_check_PP_TX_AUTH_DURATION -> ValidateTest1()" + e);
            }
            return boolStatus;
        }

        /// <summary>
        /// Builds the wait condition used by ExecuteTestcase: a single element expecting a control
        /// message decoded as PP_SET. One text is shown when the message arrives, and another asks
        /// for a coil adjustment while it has not. The element list and the value 10 go into the
        /// StatusMessage as given.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Statusmsgs = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.QICNTL, false, 01, MsgDecodedEnum.PP_SET)
            {
                strReceivedExpData = "Tester established Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            Statusmsgs.Add(element);

            StatusMessage msg = new StatusMessage(Statusmsgs, 10);
            return msg;
        }
        #endregion
    }



}
