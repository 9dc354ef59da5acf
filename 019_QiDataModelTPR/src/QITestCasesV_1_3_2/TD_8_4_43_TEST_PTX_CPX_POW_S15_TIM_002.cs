/*
 * Runs and judges an authentication timing test on a power transmitter. ExecuteTestcase first asks
 * the operator whether the transmitter supports authentication. On Yes it drives the tester
 * through one GET_CERTIFICATE sequence and stores the captured messages as a QIvalidationhelper;
 * on No it records NotTested. ValidateTest must run afterwards and passes the first stored helper
 * to ValidateSubTest. That method requires a power transfer phase, checks the GET_CERTIFICATE
 * fields through validateGetCertElements, and then times the gaps between ADT/ADC packets in the
 * certificate chain. Sub-results are attached to testCase.TestResultObject, and the three bool
 * methods return false on every path.
 */
using LordeLix;
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be set before ExecuteTestcase or ValidateTest runs, since both dereference it
    /// without a null check.
    /// </summary>
    class TD_8_4_43_TEST_PTX_CPX_POW_S15_TIM_002 : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
         public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// Holds one entry per captured run; ExecuteTestcase adds at most one and ValidateTest
        /// reads only index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #region Constructor
        public TD_8_4_43_TEST_PTX_CPX_POW_S15_TIM_002()
        {
            
            // Fetches the tester communication object through its static getter; every tester call
            // in this class goes through it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty so that ValidateTest can tell nothing was captured when ExecuteTestcase
            // skipped the run.
            _qivalidation = new List<QIvalidationhelper>();
           
        }
        #endregion
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            // Starts false, so the prompt below is always shown, and the operator's answer is the
            // only thing that can set it.
            bool blnAuthSupt = false;
            DialogResult dlgRes = DialogResult.None;
            if (!blnAuthSupt)
            {
                // Modal Yes/No question to the operator; any answer other than Yes leads to the
                // NotTested branch.
                dlgRes = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (dlgRes == DialogResult.Yes)
                    blnAuthSupt = true;
            }
            if (blnAuthSupt)
            {
                // The service is started only after a Yes and is stopped at the end of the same
                // block, whether or not the test case is selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                // An unselected test case starts and stops the service but captures nothing, so
                // qIvalidationhelpers stays empty.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Setup must precede StartTestCase_V_1_3: clear the previous test case, select
                    // the authentication coil, then configure a single GET_CERTIFICATE sequence.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(AppFrameWork.CoilType.AUTH_READ_WRITE_COIL, false);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureAuthGetCertSequence_count(1);
                    // Starts test 43 on the authentication coil with section
                    // MOST_RECENT_POLL_START_TIME.
                    ObjComm.StartTestCase_V_1_3(43, AppFrameWork.CoilType.AUTH_READ_WRITE_COIL, AppFrameWork.SectionID.MOST_RECENT_POLL_START_TIME, true, false, null, false, -1, true , 0, false, false, -1);
                    // Operator prompts in order: start playback, then place the transmitter on the
                    // authentication coil.
                    ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.START_TEST_PLAY, AppFrameWork.CoilType.NO_COIL, true, true,false);
                    ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PTX_ON_COIL, AppFrameWork.CoilType.AUTH_READ_WRITE_COIL, true, true,false);
                    // Waits for the status items listed by AddStatusMsgs, bounded by the
                    // five-minute delay from QITimingParameters, before the messages are read.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Snapshots the updated messages into a helper; ValidateSubTest later reads
                    // its phase control from it.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Complaince_AndroidTV_TRUE, AppFrameWork.CoilType.AUTH_READ_WRITE_COIL)); 

                }
                // Runs for selected and unselected cases alike, so the service started above is
                // always stopped.
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // The NotTested result set here lets ValidateTest recognise a declined run and
                // leave it as it is.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication", -1);
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
            }
            // blnRetVal is never changed, so the method returns false; the outcome travels through
            // testCase.TestResultObject instead.
            return blnRetVal;
        }
        public bool ValidateTest()
        {
            bool blnRetVal = false;
            // Only the first helper is validated; ExecuteTestcase adds at most one per run.
            if (qIvalidationhelpers.Count > 0)
            {
                blnRetVal = ValidateSubTest(testCase.TestResultObject,qIvalidationhelpers[0]);
                // Re-applies, through UpdateTestResult, the result that the sub-tests left in the
                // object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list after an operator No means NotTested was already recorded, so that
                // run is not marked Blocked.
                if (testCase.TestResultObject.TestResult != TestResult.NotTested)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }
            }
            return blnRetVal;
        }
        public bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRetVal = false;
            // Three sub-results: power transfer phase (1), GET_CERTIFICATE fields (2) and ADT/ADC
            // gap timing (3).
            QITestResult qITest = new QITestResult("TD 8_4_43 : Validate Power transfer phase", 1);
            QITestResult qITest1 = new QITestResult("TD 8_4_43 : Validate GET_CERTIFICATE", 2);
            QITestResult qITest2 = new QITestResult("TD 8_4_43 : Validate Tdts between ADC/ADT datat packets in Certificate_Chain", 3);
            // In EPPx_TPR and EPPx_PTx modes the same checks are reported under TD 8_4_44 instead
            // of TD 8_4_43; only the titles change.
            if (QIHelper.QIAppmode == QIAppMode.EPPx_TPR || QIHelper.QIAppmode == QIAppMode.EPPx_PTx)
            {
                qITest = new QITestResult("TD 8_4_44 : Validate Power transfer phase", 1);
                qITest1 = new QITestResult("TD 8_4_44 : Validate GET_CERTIFICATE", 2);
                qITest2 = new QITestResult("TD 8_4_44 : Validate Tdts between ADC/ADT datat packets in Certificate_Chain", 3);
            }
            // Without a power transfer phase in the capture, none of the authentication checks
            // run, and only qITest is reported, as Blocked.
            QIPhaseControl qiPhase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            AuthenticationHelper authHelper = new AuthenticationHelper();
            AuthMsg msgGetCertFirst = null;
            if (qiPhase_PT != null)
            {
                // Stays 0 for every ValidateAuthExpectedMsgs call below; it is incremented only
                // after the last lookup.
                int AuthCount = 0;
                List<QIMsg> Adt_Adc_Packets = new List<QIMsg>();
                // The first lookup records its outcome in qITest1. If it finds no GET_CERTIFICATE,
                // qITest1 is reported as that lookup left it and no timing check is made.
                if (ObjComm.objhelper.ValidateAuthExpectedMsgs(qITest1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, AuthCount) != null)
                {
                    // A throwaway result object, so the repeated lookup that fetches the message
                    // writes into qITemp rather than into qITest1 a second time.
                    QITestResult qITemp = new QITestResult("", 2);

                    msgGetCertFirst = ObjComm.objhelper.ValidateAuthExpectedMsgs(qITemp, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, AuthCount);
                    if (msgGetCertFirst != null)
                        validateGetCertElements(msgGetCertFirst, qITest1);
                    // qITest1 is attached only when it ended FAIL or Blocked; a passing
                    // GET_CERTIFICATE check is not added to testobj here.
                    if (qITest1.TestResult == TestResult.FAIL || qITest1.TestResult == TestResult.Blocked)
                        testobj.AddTest(qITest1, true);

                    // The CERT_CHAIN lookup reuses qITest1, so a missing chain can change that
                    // result, which is why it is checked again below.
                    AuthMsg CurrAuthMsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(qITest1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERT_CHAIN, AuthCount);
                    if (qITest1.TestResult == TestResult.FAIL || qITest1.TestResult == TestResult.Blocked)
                        testobj.AddTest(qITest1, true);
                    if (CurrAuthMsg != null)
                    {
                        AuthCount++;
                        Adt_Adc_Packets = new List<QIMsg>();
                       // Keeps, in their order within the chain, only ADT1 to ADT7 analog data
                       // table packets (plain and IDT forms) and ADC7_IDT_ANALOG_DATA_COLLECT
                       // packets whose category is ADC7_IDT_PROT.
                       for (int p = 0; p < CurrAuthMsg.QiMsgs.Count; p++)
                        {
                            if (CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT1_ANALOG_DATA_TABLE |
                               CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT1_IDT_ANALOG_DATA_TABLE |
                                CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT2_ANALOG_DATA_TABLE |
                                CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT2_IDT_ANALOG_DATA_TABLE |
                                 CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT3_ANALOG_DATA_TABLE |
                                  CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT3_IDT_ANALOG_DATA_TABLE |
                                   CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT4_ANALOG_DATA_TABLE |
                                    CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT4_IDT_ANALOG_DATA_TABLE |
                                     CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT5_ANALOG_DATA_TABLE |
                                      CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT5_IDT_ANALOG_DATA_TABLE |
                                       CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT6_ANALOG_DATA_TABLE |
                                        CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT6_IDT_ANALOG_DATA_TABLE |
                                         CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT7_ANALOG_DATA_TABLE |
                                          CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADT7_IDT_ANALOG_DATA_TABLE |
                                       (CurrAuthMsg.QiMsgs[p].msgType == MsgType.ADC7_IDT_ANALOG_DATA_COLLECT &&
                                           CurrAuthMsg.QiMsgs[p].msgCategory == MsgCategory.ADC7_IDT_PROT))
                            {
                                Adt_Adc_Packets.Add(CurrAuthMsg.QiMsgs[p]);
                            }

                        }
                       if (Adt_Adc_Packets.Count > 0)
                        {
                            // Compares each adjacent pair of packets. A pair over the limit fails
                            // qITest2, and a later pair within it does not undo that FAIL. Example:
                            // start times 2.000 s and 3.200 s give a gap of 1.2 s, which passes
                            // against the 1.5 s limit. With a single packet, no pair is compared
                            // and qITest2 keeps its initial state.
                            for (int i = 0; i < Adt_Adc_Packets.Count; i++)
                            {
                                if ((i + 1) < Adt_Adc_Packets.Count)
                                {
                                    // Start times are in seconds and 1.5 matches the 1500 ms limit
                                    // in the description; a gap of exactly 1.5 s passes, and 1.501
                                    // s fails.
                                    if (((Adt_Adc_Packets[i + 1]?.dStartTime - Adt_Adc_Packets[i]?.dStartTime) <=1.5))
                                       {
                                        qITest2.UpdateTestResult(TestResult.PASS);
                                        qITest2.UpdateTestDesc($"Measured Tdts between {Adt_Adc_Packets[i].msgType} at {Math.Round(Adt_Adc_Packets[i].dStartTime,3)}S and " +
                                         $"{Adt_Adc_Packets[i + 1].msgType} at {Math.Round(Adt_Adc_Packets[i + 1].dStartTime, 3)}S is within limit, Measured value: {Math.Round(Adt_Adc_Packets[i + 1].dStartTime- Adt_Adc_Packets[i].dStartTime,3)}S, Limit [<=1500ms]");
                                    }
                                    else
                                    {
                                        qITest2.UpdateTestResult(TestResult.FAIL);
                                        qITest2.UpdateTestDesc($"Measured Tdts between {Adt_Adc_Packets[i].msgType} at {Math.Round(Adt_Adc_Packets[i].dStartTime, 3)}S and " +
                                         $"{Adt_Adc_Packets[i + 1].msgType} at {Math.Round(Adt_Adc_Packets[i + 1].dStartTime, 3)}S is more than 1S, Measured value: {Math.Round(Adt_Adc_Packets[i + 1].dStartTime - Adt_Adc_Packets[i].dStartTime, 3)}S, Limit [<=1500ms]");
                                    }
                                }
                            } 
                        }
                        else
                        {
                            // A chain that contains no matching packets is Blocked rather than
                            // failed.
                            qITest2.UpdateTestResult(TestResult.Blocked);
                            qITest2.UpdateTestDesc("ADT/ADC packets are not found in Data Transport Stream");
                        }
                        }
                        else
                        {
                            qITest2.UpdateTestResult(TestResult.Blocked);
                            qITest2.UpdateTestDesc("No Certificate chain sent from BSUT");
                        }
                    
                        // Attached whenever GET_CERTIFICATE was found, carrying whatever state the
                        // steps above left in qITest2.
                        testobj.AddTest(qITest2, true);
                    }
                else
                    testobj.AddTest(qITest1, true);

            }
            else
            {
                qITest.UpdateTestResult(TestResult.Blocked);
                qITest.UpdateTestDesc("BSUT could not enter into Power Trasfer phase..");
                testobj.AddTest(qITest, true);
            }
            return blnRetVal;
        }
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> stsmsg = new List<StatusMessageElement>();
            StatusMessageElement smtemp;
            // A single expected item, an FSK data packet numbered 1, with the texts shown while it
            // is and is not yet received.
            smtemp = new StatusMessageElement(MsgType.FSK_DATA_PACKET, false, 1, MsgDecodedEnum.UNDEFINED,null);
            smtemp.strReceivedExpData = "Tester established Communication with BSUT.";
            smtemp.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stsmsg.Add(smtemp);
            // ExecuteTestcase passes this object to waitforvalidMsgs.
            StatusMessage MSgdisp = new StatusMessage(stsmsg, 3);
            return MSgdisp;
        }
        /// <summary>
        /// Checks the decoded GET_CERTIFICATE fields. Slot number, both offsets and Length98 must
        /// be 0, and Length70 must be 0x40 (64). A field that cannot be found gives a null element,
        /// which compares unequal and is reported as BLOCKED. A mismatch gives BLOCKED even over a
        /// PASS, unless the result is FAIL.
        /// </summary>
        public void validateGetCertElements(AuthMsg msgGetCert, QITestResult testRes)
        {
            QIMsgElement srNummsgElement = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_SLOT_NUMBER); 
            QIMsgElement offSet70msgElement = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_70OFFSET_VALUE);
            QIMsgElement offSet98msgElement = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_98OFFSET_VALUE);
            QIMsgElement length70msgElement = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_70LENGTH_VALUE); 
            QIMsgElement length98msgElement = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.GET_CERTIFICATE_98LENGTH_VALUE); 
            // The slot check runs first and sets PASS outright, while every later match sets PASS
            // only if no earlier check set Blocked. Example: slot 0 with Offset70 equal to 2 gives
            // Blocked, and matching Offset98, Length98 and Length70 values then leave it Blocked.
            if (srNummsgElement?.ParamValue == 0x00)
            {
                testRes.UpdateTestDesc($"Slot number field was updated as 0 Get_Certificate", -1);
                testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc($"Slot number was not updated as 0 Get_Certificate", -1);
                // A mismatch assigns the property directly instead of calling UpdateTestResult,
                // and it leaves a FAIL in place.
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.Blocked;
            }
            if (offSet70msgElement?.ParamValue == 0x00)
            {
                testRes.UpdateTestDesc($"Offset70 field was updated as 0 in Get_Certificate", -1);
                if (testRes.TestResult != TestResult.Blocked)
                    testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc($"Offset70 was not updated as 0 in Get_Certificate", -1);
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.Blocked;
            }
            if (offSet98msgElement?.ParamValue == 0x00)
            {
                testRes.UpdateTestDesc($"Offset98 field was updated as 0 in Get_Certificate", -1);
                if (testRes.TestResult != TestResult.Blocked)
                    testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc($"Offset98 was not updated as 0 in Get_Certificate", -1);
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.Blocked;
            }
            if (length98msgElement?.ParamValue == 0x00)
            {
                testRes.UpdateTestDesc($"Length98 field was updated as 0", -1);
                if (testRes.TestResult != TestResult.Blocked)
                    testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc($"Length98 was not updated as 0", -1);
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.Blocked;
            }
            if (length70msgElement?.ParamValue == 0x40)
            {
                testRes.UpdateTestDesc($"Length70 field was updated as 64", -1);
                if (testRes.TestResult != TestResult.Blocked)
                    testRes.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                testRes.UpdateTestDesc($"Length70 was not updated as 64", -1);
                if (testRes.TestResult != TestResult.FAIL)
                    testRes.TestResult = TestResult.Blocked;
            }
        }
    }
}
