/*
 * Drives one MPP test case that takes the tester through negotiation, captures the exchanged
 * messages, and then checks them as one long, ordered chain of steps. ExecuteTestcase starts the
 * service and, if the test is selected, starts the MPP stack for the negotiation phase. It then
 * removes the load, places the load in the data mesh and waits for valid messages. It stores one
 * QIvalidationhelper holding the captured messages before stopping the service. ValidateTest must
 * run after ExecuteTestcase, because it reads only the first stored helper and fails the whole
 * test when none exists. ValidateSubtest walks the phases in order (ID & config, first
 * negotiation, power transfer with EPT, then a second ID & config and negotiation ending in a
 * GET_PLAPX exchange), so a missing step records one failing subtest and skips every later step.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    //*************************************************************************************************************
    /// <summary>
    ///class <c> TD_1_11_13_1_CPX_NEG_MIN_NEG_FLOW_TC4</c> concerns with verification of negotiation flow as per FRS. 
    ///This testcase supports both FSK and megahertz frequencies
    ///TC ID Reference:1_11_13_1_CPX_NEG_MIN_NEG_FLOW_TC (1_11_13_1)
    /// </summary>
    //*************************************************************************************************************
    public class TD_1_11_13_1_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC4 : iTestCase
    {
        /// <summary>
        /// Shared communication object used by both ExecuteTestcase and ValidateSubtest; the
        /// ObjComm property reads and writes this same field, so assigning the property changes
        /// which object both methods use.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        //******************************************************************************
        /// <summary>
        /// variable to hold Testcase objects 
        /// </summary>
        //******************************************************************************
        private TestCaseDetails testObj = null;
        //******************************************************************************
        /// <summary>
        /// variable to hold complaince messages
        /// </summary>
        //******************************************************************************
        private List<QIvalidationhelper> _qivalidation = null;

        #region Iftestcase members

        //******************************************************************************
        /// <summary>
        /// property to assign & retrieve testcase object
        /// </summary>
        //******************************************************************************
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        //******************************************************************************
        /// <summary>
        /// Instance to the communication setup
        /// </summary>
        //******************************************************************************
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        //******************************************************************************
        /// <summary>
        /// property to assign & retrieve testcase object
        /// </summary>
        //******************************************************************************
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        //*****************************************************************************
        /// <summary>
        /// constructor
        /// Initialize testcase objects
        /// </summary>
        //*****************************************************************************
        public TD_1_11_13_1_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC4()
        {
            // The tester configuration object is fetched at construction, so the instance can run
            // ExecuteTestcase without any further setup.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Created empty here so the Count check in ValidateTest is valid even when
            // ExecuteTestcase never added a capture.
            _qivalidation = new List<QIvalidationhelper>();
        }

        //******************************************************************************
        /// <summary>
        /// Method -> ExecuteTestcase() will perform the following tasks: \n
        /// 1) collection of HW Referennce data via Fixeture Object \n
        /// 2) Execution of testcase
        /// 3) Initiation of validation of test case once execution is completed
        /// Returns boolean status to the caller.
        /// </summary>
        //******************************************************************************
        public bool ExecuteTestcase()
        {

            // Returned unchanged; the real pass or fail outcome is recorded on
            // testCase.TestResultObject, not in this value.
            bool status = false;

            // Start_Service runs before the selection check and Stop_Service runs after the block,
            // so the service is started and stopped for this test id whether or not the test is
            // selected.
            ObjComm.Start_Service(testCase.TestId);


            // When the test is not selected, nothing is captured and qIvalidationhelpers stays
            // empty, so a later ValidateTest takes its FAIL branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The MPP coil type is used to start the stack, to place the load in the data mesh
                // and to tag the stored capture; the load removal step in between passes the BPP
                // coil type instead.
                CoilType cTypeMPP = CoilType.eMPP_CoilType;

                //invoke stack for requested coil configuration
                m_ObjComm.startTestCase_MPP(9, cTypeMPP, MPP_TestCase_Phase.Negotiation_Phase, true, true);

                //Remove Load
                m_ObjComm.Pol_UserInteractions(TestAction.UserTouchAction_NONE, CoilType.eBPP_CoilType, true, true);

                //place the load in MEsh
                m_ObjComm.Pol_UserInteractions(TestAction.UserTouchAction_LOADDATAMESH, cTypeMPP, true, true);

                //wait for valid messages from BSUT
                m_ObjComm.waitforvalidMsgs(10, 180, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The message snapshot is taken only after waitforvalidMsgs returns and is wrapped
                // with the subtest id and coil type. ValidateTest reads only index 0, so a second
                // run of ExecuteTestcase on the same instance adds a capture at index 1 that is
                // never validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(),(ComplianceSubtestEnum)ComplianceSubtestEnum.TD_1_11_13_1_Subtc_1, cTypeMPP));



            }
            // Reached on both the selected and unselected paths, pairing with the Start_Service
            // call above.
            m_ObjComm.Stop_Service(testCase.TestId);
            // Always false here; callers judge the test by TestResultObject.
            return status;
        }//function

        //******************************************************************************
        /// <summary>
        /// Method -> ValidateTest() will validate the captured messages of the given MPP testcase
        /// Returns boolean status to the caller.
        /// </summary>
        //******************************************************************************
        public bool ValidateTest()
        {
            // Kept false on every path; the verdict is written into testCase.TestResultObject.
            bool status = false;

            // An empty list means ExecuteTestcase did not run for a selected test or captured
            // nothing, and that case is handled as a setup failure below.
            if (_qivalidation.Count > 0)
            {
                // Only the first capture is checked. ValidateSubtest adds its subtests straight
                // onto the test's result object, and the next line then re-applies that object's
                // current TestResult through UpdateTestResult.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                //update testcase
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without a capture, no subtests are created and the whole test is failed
                // directly.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                // The description points the operator at the setup, since no messages were
                // available to check.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }//function

        /// <summary>
        /// Validate the XCAP and ECAP.
        /// </summary>
        //******************************************************************************
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Never changed in this method, so callers always get false; the subtest results are
            // the output.
            bool status = false;
            // Any exception inside the chain is logged in the catch below and ends validation.
            // Subtests already added to testobj stay, and later ones are never added.
            try
            {
                //**************************************************************************
                //**Create all subtest items
                //**************************************************************************
                QITestResult IDPktTest = new QITestResult("TD_1_11_13_1 : Verify Tester ID Packet", 1);
                // Each subtest object is created up front with a description and an ordinal, but
                // it is added to testobj only when its step in the chain is reached.
                QITestResult XIDPkettest = new QITestResult("TD_1_11_13_1 : Verify Tester XID Request", 2);
                // Passes only when the last preferred-frequency SRQ in the first negotiation phase
                // carries the 360 kHz enum value.
                QITestResult SRQFreqTest = new QITestResult("TD_1_11_13_1 : Verify in 128khz, Tester sending 360khz request in Freq/sel packet", 3);
                // Passes only when the response found for that SRQ has the AFS message type.
                QITestResult ACKFreqSel = new QITestResult("TD_1_11_13_1 : Verify After PTx ACK", 4);
                // Despite covering the end-negotiation request, this subtest is set to PASS only
                // further down, once an EPT packet with value 12 is found in the power transfer
                // phase.
                QITestResult SRQENDNeg = new QITestResult("TD_1_11_13_1 :verify SRQ/en & EPT/re are sent from tester", 5);
                // Records the ID packet of the second pass, and also carries failures for a
                // missing power transfer phase, EPT packet or second ID & config phase.
                QITestResult IDPktTest360Nego = new QITestResult("TD_1_11_13_1 : Verify in 360khz ID Packet", 5);
                // Records the extended identification packet found in the second ID & config
                // phase.
                QITestResult XIDPktTest360Nego = new QITestResult("TD_1_11_13_1 : Verify in 360khz Extended_ID Packet", 6);
                // Covers both finding the last GET_PLAPX with value 4 in the second negotiation
                // phase and checking the XCAP/ECAP response to it.
                QITestResult Freqsel360 = new QITestResult("TD_1_11_13_1 : In 360khz MPP negotiation, verify tester is sending Get_request PTx ECAP & its response", 7);

                //**************************************************************************
                //**Get qiphase
                //**************************************************************************
                QIPhaseControl qIphase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Identification);

                //**************************************************************************
                //**Check if qiphase item is null
                //**************************************************************************
                if (qIphase != null)
                {
                    //**************************************************************************
                    //**Update test status
                    //**************************************************************************
                    IDPktTest.UpdateTestResult(TestResult.PASS);
                    // PASS is set as soon as the phase exists. The ID packet check below is then
                    // given this same object, and the not-found branch further down overwrites it
                    // with FAIL.
                    IDPktTest.UpdateTestDesc("Tester entered ID & Config phase Phase");


                    //**************************************************************************
                    //**Confirm Id packet 
                    //**************************************************************************
                    QIMsg IDMsg = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIphase.qIMsgs, MsgType.Identification, MsgDecodedEnum.DECODED_CORRECTLY);

                    //**************************************************************************
                    //**Check if qiphase item is null
                    //**************************************************************************
                    if (IDMsg != null)
                    {
                        //**************************************************************************
                        //**Verify the contents of id packet
                        //**************************************************************************
                        m_ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(IDPktTest, IDMsg, 2, 0, -1, 1);
                        // Added only once a correctly decoded ID packet exists and has been
                        // verified with the arguments 2, 0, -1, 1. The second-pass ID check
                        // repeats these same arguments.
                        testobj.AddTest(IDPktTest);

                        //**************************************************************************
                        //**Confirm Xid packet 
                        //**************************************************************************
                        QIMsg XIDMsg = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIphase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.DECODED_XID_MPP);

                        //**************************************************************************
                        //**Check if qiphase item is null
                        //**************************************************************************
                        if (XIDMsg != null)
                        {
                            //**************************************************************************
                            //**Verify the contents of Xid packet
                            //**************************************************************************
                            m_ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(XIDPkettest, XIDMsg, 254);
                            // The XID check uses the MPP XID decode filter and the value 254,
                            // matching the second-pass XID check further down.
                            testobj.AddTest(XIDPkettest);

                            //**************************************************************************
                            //**Get qiphase
                            //**************************************************************************
                            QIPhaseControl qIphase128Negotiation = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase);

                            //**************************************************************************
                            //**Check if qiphase item is null
                            //**************************************************************************
                            if (qIphase128Negotiation != null)
                            {
                                //**************************************************************************
                                //**Confirm SRQ/FreqSel packet 
                                //**************************************************************************
                                QIMsg SRQFreqSelpkt = m_ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIphase128Negotiation.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.DECODED_SRQ, (int)ReqEnum.PreferredFrequency_Request);

                                //**************************************************************************
                                //**Check if qiphase item is null
                                //**************************************************************************
                                if (SRQFreqSelpkt != null)
                                {
                                    // The element is read from the last Specific_Request carrying
                                    // the PreferredFrequency_Request code. GetMsgElement is not
                                    // null-checked here, so its result decides whether the
                                    // comparison below can run.
                                    QIMsgElement prefferedfreqsel = SRQFreqSelpkt.iMsgElements.GetMsgElement(MsgDecodedEnum.Preferred_Frequency);

                                    // The enum is cast to int to compare it with ParamValue. Any
                                    // other preferred frequency sets the subtest to NotTested
                                    // rather than FAIL and ends the chain at this point.
                                    if (prefferedfreqsel.ParamValue== (int)MPP_PrefroredFreqSelEnum.MA360KHz)
                                    {
                                        // PASS is set before the mapping call, and that call
                                        // receives the same object together with the SRQ message.
                                        SRQFreqTest.UpdateTestResult(TestResult.PASS);
                                        // The description records when the tester sent the
                                        // request, formatted from the message start time.
                                        m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SRQFreqTest, SRQFreqSelpkt, "Tester sent SRQ/freqsel set to 360khz  at " + StaticHelpers.FormatTime(SRQFreqSelpkt.dStartTime));
                                        // Added here only on the 360 kHz path; the other outcomes
                                        // add SRQFreqTest in their own branches.
                                        testobj.AddTest(SRQFreqTest);

                                        //**************************************************************************
                                        //**Confirm response for SRQ/FreqSel packet 
                                        //**************************************************************************
                                        AssersionMsg AFSpkt = m_ObjComm.obj_MPPhelper.GetQImessageResponse(qIphase128Negotiation.qIMsgs, SRQFreqSelpkt, MsgDecodedEnum.DECODED_CODE_MPPXCAPORECAPRESPONSE);

                                        //**************************************************************************
                                        //**Check if qiphase item is null
                                        //**************************************************************************
                                        if (AFSpkt != null)
                                        {
                                            // The response is looked up with the same decoded
                                            // filter used later for the XCAP/ECAP reply. It only
                                            // counts as an acknowledgement when its type's numeric
                                            // value equals MsgType.AFS, and any other type fails
                                            // ACKFreqSel.
                                            if ((int)AFSpkt.msgType == (int)MsgType.AFS)
                                            {
                                                // PASS here needs both a response and the AFS type;
                                                // either one missing adds ACKFreqSel as FAIL in the
                                                // branches below.
                                                ACKFreqSel.UpdateTestResult(TestResult.PASS);
                                                // The message type and start time of the
                                                // acknowledgement are written into the subtest
                                                // description.
                                                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ACKFreqSel, AFSpkt, $"PTx sent {AFSpkt.msgType} at {StaticHelpers.FormatTime(AFSpkt.dStartTime)}");
                                                // Added before the end-negotiation search, so this
                                                // result survives even if later steps fail or throw.
                                                testobj.AddTest(ACKFreqSel);

                                                //**************************************************************************
                                                //**Confirm SRQ/EndNeg packet 
                                                //**************************************************************************
                                               QIMsg SRQendneg = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIphase128Negotiation.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.DECODED_SRQ, 0);

                                                //**************************************************************************
                                                //**Check if qiphase item is null
                                                //**************************************************************************
                                                if (SRQendneg != null)
                                                {
                                                    // The end-negotiation request is the first
                                                    // Specific_Request with value 0 from
                                                    // GetExpectedQIMessage, whereas the frequency
                                                    // request above came from GetExpectedLastQIMessage.
                                                    // Its response is searched with the same filter as
                                                    // before.
                                                    AssersionMsg AFSpktEndNeg = m_ObjComm.obj_MPPhelper.GetQImessageResponse(qIphase128Negotiation.qIMsgs, SRQendneg, MsgDecodedEnum.DECODED_CODE_MPPXCAPORECAPRESPONSE);

                                                    //**************************************************************************
                                                    //**Check if qiphase item is null
                                                    //**************************************************************************
                                                    if (AFSpktEndNeg != null)
                                                    {
                                                        // As with the frequency request, only an AFS
                                                        // response lets the chain move on to the power
                                                        // transfer phase; other types fail SRQENDNeg.
                                                        if ((int)AFSpktEndNeg.msgType == (int)MsgType.AFS)
                                                        {
                                                            //**************************************************************************
                                                            //**Get qiphase
                                                            //**************************************************************************
                                                            QIPhaseControl qEPT_REP_phase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);

                                                            //**************************************************************************
                                                            //**Check if qiphase item is null
                                                            //**************************************************************************
                                                            if (qEPT_REP_phase != null)
                                                            {
                                                                //**************************************************************************
                                                                //**Confirm that tester sends EPT REP packet
                                                                //**************************************************************************
                                                                QIMsg EPT_Rep = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(qEPT_REP_phase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.DECODED_EPT, 12);

                                                                //**************************************************************************
                                                                //**Check if qiphase item is null
                                                                //**************************************************************************
                                                                if (EPT_Rep != null)
                                                                {
                                                                    // The EPT packet searched for here
                                                                    // (End_Power_Transfer with value 12) is what marks
                                                                    // SRQENDNeg; its type and start time go into the
                                                                    // description.
                                                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SRQENDNeg, EPT_Rep, $"Tester sent {EPT_Rep.msgType} packet at {StaticHelpers.FormatTime(EPT_Rep.dStartTime)}");
                                                                    // PASS is set after the mapping call on this path,
                                                                    // which is the reverse of the order used for the
                                                                    // earlier subtests.
                                                                    SRQENDNeg.UpdateTestResult(TestResult.PASS);
                                                                    // SRQENDNeg is added only here on the success path;
                                                                    // the power transfer phase lookup failing instead
                                                                    // puts its FAIL on IDPktTest360Nego.
                                                                    testobj.AddTest(SRQENDNeg);


                                                                    //**************************************************************************
                                                                    //**Find power transfer status after EPT/rep
                                                                    //**************************************************************************
                                                                    AssersionMsg powertransfer = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > EPT_Rep.iMsgInd && (int)x.msgType == (int)AssertionMsgType.POWER_TRANSFER_STATUS && x.MsgDesc.Contains("Depth") != true);

                                                                    //**************************************************************************
                                                                    //**Get qiphase
                                                                    //**************************************************************************
                                                                    QIPhaseControl qIphase360Negotiation = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.NONE, 1);

                                                                    //**************************************************************************
                                                                    //**Check if qiphase item is null
                                                                    //**************************************************************************
                                                                    if (qIphase360Negotiation != null)
                                                                    {
                                                                        //**************************************************************************
                                                                        //**Confirm Id packet 
                                                                        //**************************************************************************
                                                                        QIMsg IDMsg360 = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIphase360Negotiation.qIMsgs, MsgType.Identification, MsgDecodedEnum.DECODED_CORRECTLY);

                                                                        //**************************************************************************
                                                                        //**Check if qiphase item is null
                                                                        //**************************************************************************
                                                                        if (IDMsg360 != null)
                                                                        {

                                                                            //**************************************************************************
                                                                            //**Verify the contents of id packet
                                                                            //**************************************************************************
                                                                            m_ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(IDPktTest360Nego, IDMsg360, 2, 0, -1, 1);
                                                                            IDPktTest360Nego.UpdateTestResult(TestResult.PASS);
                                                                            // The second-pass ID result is added before its XID
                                                                            // packet is looked up, so it remains even if the
                                                                            // steps after it fail.
                                                                            testobj.AddTest(IDPktTest360Nego);

                                                                            //**************************************************************************
                                                                            //**Confirm Xid packet 
                                                                            //**************************************************************************
                                                                            QIMsg XIDMsg360 = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIphase360Negotiation.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.DECODED_XID_MPP);

                                                                            //**************************************************************************
                                                                            //**Check if qiphase item is null
                                                                            //**************************************************************************
                                                                            if (XIDMsg360 != null)
                                                                            {
                                                                                //**************************************************************************
                                                                                //**Verify the contents of Xid packet
                                                                                //**************************************************************************
                                                                                m_ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(XIDPktTest360Nego, XIDMsg360, 254);
                                                                                // Added once the second-pass extended identification
                                                                                // has been verified; the second negotiation phase
                                                                                // lookup comes next.
                                                                                testobj.AddTest(XIDPktTest360Nego);

                                                                                //**************************************************************************
                                                                                //**Get qiphase
                                                                                //**************************************************************************
                                                                                QIPhaseControl qIphase360PT = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.NONE, 1);

                                                                                //**************************************************************************
                                                                                //**Check if qiphase item is null
                                                                                //**************************************************************************
                                                                                if (qIphase360PT != null)
                                                                                {
                                                                                    //**************************************************************************
                                                                                    //**Confirm Get_Req packet 
                                                                                    //**************************************************************************
                                                                                    QIMsg GETREQPLAPX_4080 = m_ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIphase360PT.qIMsgs, MsgType.GET_PLAPX, MsgDecodedEnum.Decode_Complete_MPP, 4);

                                                                                    //**************************************************************************
                                                                                    //**Check if qiphase item is null
                                                                                    //**************************************************************************
                                                                                    if (GETREQPLAPX_4080 != null)
                                                                                    {
                                                                                        // The response is looked up for the last GET_PLAPX
                                                                                        // with value 4 in the second negotiation phase,
                                                                                        // using the same decoded filter as the
                                                                                        // acknowledgements earlier.
                                                                                        AssersionMsg XCAP_ECAPpkt = m_ObjComm.obj_MPPhelper.GetQImessageResponse(qIphase360PT.qIMsgs, GETREQPLAPX_4080, MsgDecodedEnum.DECODED_CODE_MPPXCAPORECAPRESPONSE);
                                                                                        // When no response is found, the else branch sets
                                                                                        // FAIL without a description, and Freqsel360 is
                                                                                        // still added after this if/else.
                                                                                        if (XCAP_ECAPpkt != null)
                                                                                        {
                                                                                            //**************************************************************************
                                                                                            //**Verify the contents of XCAP/ECAP response
                                                                                            //**************************************************************************
                                                                                            m_ObjComm.obj_MPPhelper.Verify_XCAP_PacketResponse(Freqsel360, XCAP_ECAPpkt, true);
                                                                                            // The response is checked by
                                                                                            // Verify_XCAP_PacketResponse with the flag true, and
                                                                                            // its type and start time are then mapped into the
                                                                                            // same subtest.
                                                                                            m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Freqsel360, XCAP_ECAPpkt, $"PTX sent{XCAP_ECAPpkt.msgType} at{StaticHelpers.FormatTime(XCAP_ECAPpkt.dStartTime)} ");
                                                                                        }
                                                                                        else
                                                                                            Freqsel360.UpdateTestResult(TestResult.FAIL);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // No GET_PLAPX with value 4 was found in the second
                                                                                        // negotiation phase.
                                                                                        Freqsel360.UpdateTestResult(TestResult.FAIL);
                                                                                        // This description covers only the missing request,
                                                                                        // not a missing response.
                                                                                        Freqsel360.UpdateTestDesc("GET_PLAPX Packet was not found, verify & rerun");
                                                                                    }
                                                                                    // A single add here covers all three outcomes: a
                                                                                    // verified response, a missing response and a
                                                                                    // missing request.
                                                                                    testobj.AddTest(Freqsel360);
                                                                                }
                                                                                else
                                                                                {
                                                                                    // The second Negotiation_phase lookup, made with the
                                                                                    // extra arguments 0, 0, MsgType.NONE, 1, returned
                                                                                    // null.
                                                                                    Freqsel360.UpdateTestResult(TestResult.FAIL);
                                                                                    // The description treats this missing phase as the
                                                                                    // 360 kHz negotiation.
                                                                                    Freqsel360.UpdateTestDesc("360KHZ Negotiation is missing, verify setup & rerun");
                                                                                    // Added here because the shared add above is only
                                                                                    // reached when the phase exists.
                                                                                    testobj.AddTest(Freqsel360);

                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // The second ID & config phase had no extended
                                                                                // identification packet with the MPP XID decode.
                                                                                XIDPktTest360Nego.UpdateTestResult(TestResult.FAIL);
                                                                                // Names the 360 kHz pass, which tells it apart from
                                                                                // the first-pass XID failure.
                                                                                XIDPktTest360Nego.UpdateTestDesc("Extended id packet missing in 360khz MPP Power Negotiation");
                                                                                // The second-pass ID result was already added, so
                                                                                // both subtests appear.
                                                                                testobj.AddTest(XIDPktTest360Nego);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // No correctly decoded ID packet was found in the
                                                                            // second ID & config phase.
                                                                            IDPktTest360Nego.UpdateTestResult(TestResult.FAIL);
                                                                            // Recorded on the second-pass ID subtest, and
                                                                            // nothing later in the chain is checked.
                                                                            IDPktTest360Nego.UpdateTestDesc("ID packet missing in 360khz MPP Power Negotiation");
                                                                            // Ends the chain, since the XID and GET steps depend
                                                                            // on this ID packet.
                                                                            testobj.AddTest(IDPktTest360Nego);
                                                                        }

                                                                    }
                                                                    else
                                                                    {
                                                                        // The second ID & config phase lookup, made with the
                                                                        // extra arguments 0, 0, MsgType.NONE, 1, returned
                                                                        // null.
                                                                        IDPktTest360Nego.UpdateTestResult(TestResult.FAIL);
                                                                        // Reported on IDPktTest360Nego, since the whole
                                                                        // second pass depends on that phase.
                                                                        IDPktTest360Nego.UpdateTestDesc("Identification & configuration phase is missing in 360KHZ ");
                                                                        // SRQENDNeg was already added as PASS on this path,
                                                                        // so only the second pass shows a failure.
                                                                        testobj.AddTest(IDPktTest360Nego);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // A missing EPT packet gives NotTested, not FAIL,
                                                                    // and is recorded on the second-pass ID subtest.
                                                                    // SRQENDNeg is not added at all in this case.
                                                                    IDPktTest360Nego.UpdateTestResult(TestResult.NotTested);
                                                                    // Only the EPT packet is named, because the power
                                                                    // transfer phase itself was found.
                                                                    IDPktTest360Nego.UpdateTestDesc("EPT/rep packet was not found");
                                                                    // Only this subtest is added on this path.
                                                                    testobj.AddTest(IDPktTest360Nego);
                                                                }

                                                            }
                                                            else
                                                            {
                                                                // Reached when both end-negotiation steps passed but
                                                                // no power transfer phase was found. SRQENDNeg is
                                                                // not added, and the failure is carried by
                                                                // IDPktTest360Nego instead.
                                                                IDPktTest360Nego.UpdateTestResult(TestResult.FAIL);
                                                                // The description tells the operator to check the
                                                                // setup and rerun.
                                                                IDPktTest360Nego.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun");
                                                                // Ends the chain here.
                                                                testobj.AddTest(IDPktTest360Nego);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Reached when a response to the end-negotiation SRQ
                                                            // exists but its type is not AFS.
                                                            SRQENDNeg.UpdateTestResult(TestResult.FAIL);
                                                            // The wording matches the branch below, where no
                                                            // response exists at all; the two cases can only be
                                                            // told apart by the code path.
                                                            SRQENDNeg.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg Packet packet");
                                                            // Added here because SRQENDNeg is otherwise added
                                                            // only on the EPT success path.
                                                            testobj.AddTest(SRQENDNeg);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No response was found for the end-negotiation SRQ.
                                                        SRQENDNeg.UpdateTestResult(TestResult.FAIL);
                                                        // The description notes the missing ACK for the
                                                        // SRQ/EndNeg packet.
                                                        SRQENDNeg.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg packet");
                                                        // Ends the chain with SRQENDNeg failed.
                                                        testobj.AddTest(SRQENDNeg);
                                                    }
                                                }
                                                else
                                                {
                                                    // No Specific_Request with value 0 was found in the
                                                    // first negotiation phase.
                                                    SRQENDNeg.UpdateTestResult(TestResult.FAIL);
                                                    // The description tells the operator to check the
                                                    // setup and rerun.
                                                    SRQENDNeg.UpdateTestDesc("SRQ/EndNeg Packet was not found, verify setup and rerun");
                                                    // ACKFreqSel was already added as PASS, so this is
                                                    // the first failing subtest on this path.
                                                    testobj.AddTest(SRQENDNeg);
                                                }

                                            }
                                            else
                                            {
                                                // A response to the frequency SRQ exists but is not
                                                // AFS.
                                                ACKFreqSel.UpdateTestResult(TestResult.FAIL);
                                                // The description notes the missing ACK for the
                                                // SRQ/Freqsel packet.
                                                ACKFreqSel.UpdateTestDesc("PTx failed to respond ACK for SRQ/Freqsel packet");
                                                // Ends the chain; the end-negotiation and
                                                // second-pass steps are not checked.
                                                testobj.AddTest(ACKFreqSel);
                                            }
                                        }
                                        else
                                        {
                                            // No response of any type was found for the frequency
                                            // SRQ.
                                            ACKFreqSel.UpdateTestResult(TestResult.FAIL);
                                            // This wording, unlike the branch above, does not
                                            // mention an ACK.
                                            ACKFreqSel.UpdateTestDesc("PTx failed to respond for SRQ/Freqsel packet");
                                            // SRQFreqTest was already added as PASS before this
                                            // failure.
                                            testobj.AddTest(ACKFreqSel);
                                        }

                                    }
                                    else
                                    {
                                        // The frequency request exists but asks for something
                                        // other than 360 kHz, so the subtest is marked NotTested,
                                        // not FAIL.
                                        SRQFreqTest.UpdateTestResult(TestResult.NotTested);
                                        // The description states that the preferred frequency was
                                        // not set to 360 kHz.
                                        SRQFreqTest.UpdateTestDesc("Preferred frequency not set to 360khz in SRQ/freqsel packet");
                                        // Ends the chain; no response lookup is made for this
                                        // request.
                                        testobj.AddTest(SRQFreqTest);
                                    }
                                }
                                else
                                {
                                    // The first negotiation phase contains no Specific_Request
                                    // carrying the preferred-frequency code.
                                    SRQFreqTest.UpdateTestResult(TestResult.FAIL);
                                    // The description states that the SRQ/FreqSelection packet was
                                    // not found.
                                    SRQFreqTest.UpdateTestDesc("SRQ/FreqSelection packet was not found");
                                    // Ends the chain at the frequency request step.
                                    testobj.AddTest(SRQFreqTest);
                                }

                            }
                            else
                            {
                                // The first Negotiation_phase lookup, made without extra
                                // arguments, returned null. Its failure is recorded on
                                // SRQFreqTest, the first subtest that needs this phase.
                                SRQFreqTest.UpdateTestResult(TestResult.FAIL);
                                // The description points to the setup as the likely cause.
                                SRQFreqTest.UpdateTestDesc("Negotiation phase was not found, Verify the setup & rerun ");
                                // ID and XID results were already added as checked, so only the
                                // negotiation step shows a failure.
                                testobj.AddTest(SRQFreqTest);
                            }



                        }
                        else
                        {
                            // The ID & config phase exists but holds no extended identification
                            // packet with the MPP XID decode.
                            XIDPkettest.UpdateTestResult(TestResult.FAIL);
                            // The description states that the XID packet was not found in ID &
                            // config.
                            XIDPkettest.UpdateTestDesc("XID packet not found in ID & CFG, verify setup and rerun");
                            // IDPktTest was already added, so this subtest is the first failure on
                            // this path.
                            testobj.AddTest(XIDPkettest);
                        }
                    }
                    else
                    {
                        // Reached when the phase exists but holds no correctly decoded ID packet;
                        // the PASS set on IDPktTest earlier is overwritten here.
                        IDPktTest.UpdateTestResult(TestResult.FAIL);
                        // Uses the same wording as the outer branch below, where the phase itself
                        // is missing.
                        IDPktTest.UpdateTestDesc("Identification and Configuration Phase was not found, verify setup and rerun");
                        // Only IDPktTest is added, and the rest of the chain is skipped.
                        testobj.AddTest(IDPktTest);
                    }
                }
                else
                {
                    // The first ID & config phase lookup (the 0, 0, MsgType.Identification
                    // arguments) returned null, so no subtests past the ID test are created in
                    // testobj.
                    IDPktTest.UpdateTestResult(TestResult.FAIL);
                    // The description matches the inner branch above.
                    IDPktTest.UpdateTestDesc("Identification and Configuration Phase was not found, verify setup and rerun");
                    // This is the only subtest added on this path.
                    testobj.AddTest(IDPktTest);
                }

            }
            catch (Exception ex)
            {
                // The exception is written only to the file log with the test id; no subtest
                // result is set here, so the test shows only the subtests added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FILE_ONLY, $"{ testCase.TestId } --> ValidateSubtest()" + ex);
            }
            // Returned on both the normal and the exception path.
            return status;
        }//function
    }
}
