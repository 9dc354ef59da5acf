/*
 * Runs and grades a power-check test case. ExecuteTestcase starts the tester service, drives the
 * coil interactions, waits for the expected messages and stores the captured packets as a
 * QIvalidationhelper. ValidateTest then passes the first stored helper to ValidateTest1.
 * ValidateTest1 walks the captured negotiation-phase packets and firmware assertion messages in a
 * fixed nested order: 5.5 V regulation, the 250 mA and 500 mA load steps, control error counts,
 * the proprietary requests and their responses, two authentication checks, 11 V regulation, the
 * 1300 mA and 500 mA loads, and a return to 5500 mV. It adds a sub-result for each step it reaches
 * to the case's QITestResult; when a step's packet or assertion is missing, that step is marked
 * NotTestedNS and the steps nested under it are skipped. The helper list is the only state the two
 * public methods share, so ExecuteTestcase must run before ValidateTest.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

using TelbeTix;
using AppFrameWork;
using QiDataResultsModel;
using PacketModuleLib;
using LordeLix;

namespace QiDataModelTPR.QuavilorPPDEV2._0.PowerCheck
{
    /// <summary>
    ///Algorithm : TD_10_7_POWER_Check_TX_POW_CTRL_TC2
    /// </summary>
    public class TD_10_7_Power_Check_TX_POW_CTRL_TC2 : iTestCase
    {
        #region Property

        /// <summary>
        /// ExecuteTestcase and ValidateTest both read testCase.TestId and testCase.TestResultObject
        /// without a null check, so this must be assigned before either is called. ValidateTest
        /// hands TestResultObject to ValidateTest1 as the result that collects every sub-result.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
       
        /// <summary>
        /// Wraps m_ObjComm, which the constructor fills. Every tester call, the message lookup
        /// helpers (objhelper) and the authentication message list (m_StrmSrv) are reached through
        /// this object.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Shared between the two phases. ExecuteTestcase appends one helper per selected run, and
        /// ValidateTest grades only index 0, so extra entries from repeated runs don't affect the
        /// result. The list must stay non-null, because ValidateTest reads its Count outside any
        /// try block.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Field

        private QI_TesterCommCfg m_ObjComm = null;
     
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
    
        #endregion

        #region Contructor
        /// <summary>
        /// Constructor
        /// </summary>
        public TD_10_7_Power_Check_TX_POW_CTRL_TC2()
        {
            // Obtains the communication configuration at construction, so ObjComm is ready before
            // ExecuteTestcase runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
  
          // Starts empty. If ExecuteTestcase skips capture because the case isn't selected, the
          // list stays empty and ValidateTest reports NotTestedNS instead of indexing into it.
          _qivalidation=new List<QIvalidationhelper>();
        }
        #endregion

        #region PublicMethod

        /// <summary>
        /// ExecuteTestcase function
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
                // Opens the tester service under this case's id before anything else. The matching
                // Stop_Service comes after the selected-case block, so it is reached whether or
                // not the case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223); //First test id

                // Only a selected case drives the tester and captures messages. An unselected case
                // goes straight to Stop_Service and leaves qIvalidationhelpers unchanged.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Starts the case on coil CoilE18 for section Sec_10_0_3. The interactions and
                    // the capture below use this same coil type, except the OP < SP change, which
                    // targets the standard primary coil.
                    ObjComm.startTestCaseZaldeTec(7, CoilType.CoilE18, SectionID_PPDE_2_0.Sec_10_0_3, true, true, true);

                    //Perform change OP < SP condition
                    ObjComm.Pol_UserInteractions(TestAction.Change_OP_SP, CoilType.StandardPrimaryCoil, true, true, false);

                    ObjComm.WaitFor(500);

                    //Pass part to BSUT
                    ObjComm.Pol_UserInteractions(TestAction.Pass_Part, CoilType.CoilE18, true, true, false);

                    //Wait for validmsgs, here timeOut is 5 minutes
                    ObjComm.waitforvalidMsgs(60,ObjComm.QITimingParameters._5_MinutesDelay,ObjComm.iFWmsupdateCount,AddStatusMsgs());
                   
                    // Snapshots the messages gathered during the wait into a new helper tagged
                    // with no compliance subtest and coil CoilE18. Its QIPhaseControl and
                    // FWassersionMsgs are what ValidateTest1 searches later. Capture happens only
                    // after waitforvalidMsgs returns, so whatever arrived by then is what gets
                    // graded.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.CoilE18));

                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            // The returned value is false on every path. The outcome of the run is written into
            // testCase.TestResultObject during validation.
            return retVal;
        }

        /// <summary>
        /// ValidateTest function
        /// </summary>
        public bool ValidateTest()
        {
            // Only the first captured helper is graded. The overall result comes from the
            // sub-results that ValidateTest1 adds to testCase.TestResultObject, and retVal takes
            // ValidateTest1's return value.
            bool retVal = false;

            //If the count is greater than zero
            if (qIvalidationhelpers.Count > 0)
            {                
                //Validate the messages to decide the pass fail
                retVal = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);

                //Update the test result in html logger
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else // Update the test result to NS if captured messages are null
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTestedNS);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return retVal;
        }
        #endregion


        /// <summary>
        /// Validation Function
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;

            // An exception thrown by any lookup or LINQ call below is caught at the end and
            // logged. Sub-results already added to qITest stay, later steps are skipped, and the
            // method returns false.
            try
            {
                //Test Results
                QITestResult VerifyRegulationto5_5v = new QITestResult("TD_10_7 : Regulate to 5.5V", 1);

                // Every sub-result is created here up front. Each one is added to qITest only when
                // the nested checks below reach its step, so the report lists just the steps
                // evaluated up to the first missing prerequisite in each branch.
                QITestResult SwitchLoadCurrent250mA = new QITestResult("TD_10_7 : Switch load current to 250mA", 19);

                QITestResult VerifyCtrlErrorPacketsBtw250_500 = new QITestResult("TD_10_7 : Verify 10 consequent control error packets between Load", 20);

                QITestResult SwitchLoadCurrent500mA = new QITestResult("TD_10_7 : Switch load current to 500mA", 2);

                QITestResult VerifyCtrlErrorPackets500mA = new QITestResult("TD_10_7 : Verify 10 consequent control error packets", 3);

                QITestResult VerifyProprietary280C00 = new QITestResult("TD_10_7 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4);

                QITestResult VerifyProprietary020100 = new QITestResult("TD_10_7 : Verify PP_TX(0x02 0x01)", 5);

                QITestResult VerifyCtrlErrorPacketstx = new QITestResult("TD_10_7 : Verify 10 consequent control error packets", 6);

                QITestResult VerifyProprietary280100 = new QITestResult("TD_10_7 : Verify Request_PP_ID(0x28 0x01 0x00)", 7);

                QITestResult VerifyProprietary01B0 = new QITestResult("TD_10_7 : Verify PP_ID(0x01 0xB0)", 8);

                // There are two separate authentication items. This one is graded from the
                // firmware's DisplaySignature assertion; the next one is graded by verifying the
                // chip signature carried in the key response.
                QITestResult VerifyAuthenticationsequenceChipSignature= new QITestResult("TD_10_7 : Verify Authentication", 17);

                QITestResult VerifyAuthenticationsequenceChipSignature2=new QITestResult("TD_10_7 : Verify Chip Signature", 18);

                QITestResult VerifyProprietary280669 = new QITestResult("TD_10_7 : Verify Request_PP_SET(0x28 0x06 0x69)", 9);

                QITestResult VerifyProprietary0A96 = new QITestResult("TD_10_7 : Verify PP_SET(0x0A 0x96)", 10);

                QITestResult VerifyRegulationto11v = new QITestResult("TD_10_7 : Verify Rectified Voltage V1", 11);

                QITestResult VerifyLoadCurrent = new QITestResult("TD_10_7 : Verify Load current 1300mA", 15);

                QITestResult VerifyCtrlErrorPacketsLoad=new QITestResult("TD_10_7 : Verify 10 consequent control error packets", 16);

                QITestResult VerifyLoadCurrent500 = new QITestResult("TD_10_7 : Verify Load current 500mA", 12);

                QITestResult VerifyProprietary280605 = new QITestResult("TD_10_7 : Verify Request_PP_SET(0x28 0x06 0x05)", 13);
           
                QITestResult VerifyRegulationto5v = new QITestResult("TD_10_7 : Verify Rectified Voltage V2", 14);
                 

                //Identify the Expected block
                QIPhaseControl objQIphasectrl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase,
                                    MsgType.QI_PROP, 0x0006, MsgDecodedEnum.PROPRIETARY_28_06_STANDARD, false);

                // The phase block is found by searching the negotiation phase for the expected
                // proprietary message. If none is found, only the 5.5 V item is reported, as
                // NotTestedNS. All later packet searches and control error windows run over this
                // block's qIMsgs, while load steps and voltage assertions come from the helper's
                // FWassersionMsgs.
                if (objQIphasectrl != null)
                {
                    // Verify 5.5V regulation
                    ObjComm.objhelper.validateVR(VerifyRegulationto5_5v, objQIphasectrl.qIMsgs, 5.5, 5, true);

                    // validateVR has already written the 5.5 V outcome from this block's messages
                    // into the item, which is added whatever that outcome is.
                    qITest.AddTest(VerifyRegulationto5_5v, true);

                    // There is no else branch. When 5.5 V regulation doesn't pass, its item is the
                    // only sub-result added and every later step is skipped.
                    if (VerifyRegulationto5_5v.TestResult == TestResult.PASS)
                    {
                        // Verify 250 mA __ load change
                        AssersionMsg asr250mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 250);

                        // If load message found
                        if (asr250mA != null)
                        {
                            // The 250 mA step was looked up by exact value only, with no tolerance
                            // fallback. If it is missing, only SwitchLoadCurrent250mA is reported
                            // and the rest of the sequence is skipped. Its start time opens the
                            // first control error window below.
                            SwitchLoadCurrent250mA.UpdateTestResult(TestResult.PASS);
                            SwitchLoadCurrent250mA.UpdateTestDesc("Tester applied 250mA load current at " + StaticHelpers.FormatTime(asr250mA.dStartTime, Units.mS), -1);
                            // Links the item to the assertion's packet index and its start and
                            // stop times. Each passing load and packet item below uses the same
                            // mapping.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SwitchLoadCurrent250mA, asr250mA.GlobalPktIndex, asr250mA.dStartTime, asr250mA.dStopTime);
                            qITest.AddTest(SwitchLoadCurrent250mA, true);
                            
                            // Verify 500mA load change
                            AssersionMsg asr500mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500);

                            // If no exact 500 mA assertion exists, a step anywhere from 490 to 510
                            // mA is accepted. That range is 500 mA ± 2% (500 × 0.02 = 10).
                            if(asr500mA==null)
                                asr500mA=ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs,490,510);
                           
                            //Check for load message
                            if (asr500mA != null)
                            {
                                SwitchLoadCurrent500mA.UpdateTestResult(TestResult.PASS);
                                SwitchLoadCurrent500mA.UpdateTestDesc("Tester applied 500mA load current at " + StaticHelpers.FormatTime(asr500mA.dStartTime, Units.mS), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(SwitchLoadCurrent500mA, asr500mA.GlobalPktIndex, asr500mA.dStartTime, asr500mA.dStopTime);
                                qITest.AddTest(SwitchLoadCurrent500mA, true);

                                // Verify 10 control error packets between 250, 500mA load change
                                List<QIMsg> lstCtrlMsgErrPktsBtwLds = objQIphasectrl.qIMsgs.FindAll(x => x.dStartTime >= asr250mA.dStartTime && x.dStartTime <= asr500mA.dStartTime && x.msgType == MsgType.QI_CONTROL_ERROR);

                                //Update test results
                                if (lstCtrlMsgErrPktsBtwLds.Count >= 10)
                                {
                                    // The window is inclusive at both ends, from the 250 mA step's
                                    // start to the 500 mA step's start, and counts every control
                                    // error packet that starts inside it. Ten or more passes.
                                    // Fewer is reported as NotTestedNS, not FAIL, and the sequence
                                    // continues either way.
                                    VerifyCtrlErrorPacketsBtw250_500.UpdateTestResult(TestResult.PASS);
                                    VerifyCtrlErrorPacketsBtw250_500.UpdateTestDesc("Tester sent 10 consequent control error packets between 250mA and 500mA", -1);
                                    // The count check guarantees at least ten elements for First()
                                    // and Last(). The mapped span runs from the first packet's
                                    // start to the last packet's stop.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyCtrlErrorPacketsBtw250_500, lstCtrlMsgErrPktsBtwLds.First().GlobalPktIndex, lstCtrlMsgErrPktsBtwLds.First().dStartTime, lstCtrlMsgErrPktsBtwLds.Last().dStopTime);
                                    qITest.AddTest(VerifyCtrlErrorPacketsBtw250_500, true);
                                }
                                else
                                {
                                    VerifyCtrlErrorPacketsBtw250_500.UpdateTestResult(TestResult.NotTestedNS);
                                    VerifyCtrlErrorPacketsBtw250_500.UpdateTestDesc("Tester failed to send 10 consequent control error packets between 250mA and 500mA", -1);
                                    qITest.AddTest(VerifyCtrlErrorPacketsBtw250_500, true);
                                }

                                //Verify Assertion: Proprietary packet for 280C.00
                                QIMsg objProprietaryPacket = ObjComm.objhelper.GetExpectedQIMessage(objQIphasectrl.qIMsgs, MsgType.QI_PROP, MsgDecodedEnum.PROPRIETARY_28_06_STANDARD, 12);

                                //If expected message found
                                if (objProprietaryPacket != null)
                                {
                                    // This is the packet the result labels call Request_PP_TX.
                                    // When it is found, control errors are counted from the 500 mA
                                    // step's start up to the request's start. The request item
                                    // itself passes regardless of that count.
                                    List<QIMsg> lstCtrlMsgErr500mA = objQIphasectrl.qIMsgs.FindAll(x => x.dStartTime >= asr500mA.dStartTime && x.dStartTime <= objProprietaryPacket.dStartTime && x.msgType == MsgType.QI_CONTROL_ERROR);

                                    //Check for 10 control error packets
                                    if (lstCtrlMsgErr500mA.Count >= 10)
                                    {
                                        VerifyCtrlErrorPackets500mA.UpdateTestResult(TestResult.PASS);
                                        VerifyCtrlErrorPackets500mA.UpdateTestDesc("Tester sent 10 consequent control error packets before sending Request_PP_TX", -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyCtrlErrorPackets500mA, lstCtrlMsgErr500mA.First().GlobalPktIndex, lstCtrlMsgErr500mA.First().dStartTime, lstCtrlMsgErr500mA.Last().dStopTime);
                                        qITest.AddTest(VerifyCtrlErrorPackets500mA, true);
                                    }
                                    else
                                    {
                                        VerifyCtrlErrorPackets500mA.UpdateTestResult(TestResult.NotTestedNS);
                                        VerifyCtrlErrorPackets500mA.UpdateTestDesc("Tester failed to send 10 consequent control error packets before sending Request_PP_TX", -1);
                                        qITest.AddTest(VerifyCtrlErrorPackets500mA, true);
                                    }

                                    VerifyProprietary280C00.UpdateTestResult(TestResult.PASS);
                                    VerifyProprietary280C00.UpdateTestDesc("Tester sent Request_PP_TX at " + StaticHelpers.FormatTime(objProprietaryPacket.dStartTime, Units.mS), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyProprietary280C00, objProprietaryPacket.GlobalPktIndex, objProprietaryPacket.dStartTime, objProprietaryPacket.dStopTime);
                                    qITest.AddTest(VerifyProprietary280C00, true);

                                    // Finds the proprietary message that answers this request.
                                    // Verify_PPDE_2_0_Response then grades it against the
                                    // QI_PROP_PPEX kind and writes the outcome into
                                    // VerifyProprietary020100 before that item is added.
                                    QIMsg Proprietary020100 = ObjComm.objhelper.GetQImessageResponse_PPDE(objQIphasectrl.qIMsgs, MsgType.QI_PROP, objProprietaryPacket);

                                    //Identify response packet
                                    if (Proprietary020100 != null)
                                    {
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(Proprietary020100, MsgType.QI_PROP_PPEX,VerifyProprietary020100,false);
                                        qITest.AddTest(VerifyProprietary020100, true);
                                    }
                                    else
                                    {
                                        // A missing response is reported as NotTestedNS and
                                        // doesn't stop the later steps.
                                        VerifyProprietary020100.UpdateTestDesc("Response message for Request_PPTX was not found.", -1);
                                        VerifyProprietary020100.UpdateTestResult(TestResult.NotTestedNS);
                                        qITest.AddTest(VerifyProprietary020100, true);
                                    }
                                }
                                else
                                {
                                    // A missing Request_PP_TX doesn't stop the sequence, because
                                    // the Request_PP_ID lookup below runs either way.
                                    VerifyProprietary280C00.UpdateTestResult(TestResult.NotTestedNS);
                                    VerifyProprietary280C00.UpdateTestDesc("Tester failed to Request_PP_TX packet, verify the setup and rerun.", -1);
                                    qITest.AddTest(VerifyProprietary280C00, true);
                                }

                                //Verify Assertion: Proprietary packet for 2801.00
                                QIMsg objProprietaryPacket1 = ObjComm.objhelper.GetExpectedQIMessage(objQIphasectrl.qIMsgs, MsgType.QI_PROP, MsgDecodedEnum.PROPRIETARY_28_06_STANDARD, 1);

                                //If expected message found
                                if (objProprietaryPacket1 != null)
                                {
                                    // The window runs from Request_PP_TX's start to
                                    // Request_PP_ID's start. When Request_PP_TX wasn't found, the
                                    // ternary substitutes an empty list instead of touching a null
                                    // packet, so the count is 0 and the item becomes NotTestedNS.
                                    // If Request_PP_ID starts before Request_PP_TX, the window is
                                    // also empty.
                                    List<QIMsg> lstCtrlMsgErrPktsID = objProprietaryPacket == null ? new List<QIMsg>() : objQIphasectrl.qIMsgs.FindAll(x => x.dStartTime >= objProprietaryPacket.dStartTime && x.dStartTime <= objProprietaryPacket1.dStartTime && x.msgType == MsgType.QI_CONTROL_ERROR);

                                    //Check for 10 control error packets
                                    if (lstCtrlMsgErrPktsID.Count >= 10)
                                    {
                                        VerifyCtrlErrorPacketstx.UpdateTestResult(TestResult.PASS);
                                        VerifyCtrlErrorPacketstx.UpdateTestDesc("Tester sent 10 consequent control error packets inbetween Proprietary packets", -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyCtrlErrorPacketstx, lstCtrlMsgErrPktsID.First().GlobalPktIndex, lstCtrlMsgErrPktsID.First().dStartTime, lstCtrlMsgErrPktsID.Last().dStopTime);
                                        qITest.AddTest(VerifyCtrlErrorPacketstx, true);
                                    }
                                    else
                                    {
                                        VerifyCtrlErrorPacketstx.UpdateTestResult(TestResult.NotTestedNS);
                                        VerifyCtrlErrorPacketstx.UpdateTestDesc("Tester failed to send 10 consequent control error packets inbetween Proprietary packets", -1);
                                        qITest.AddTest(VerifyCtrlErrorPacketstx, true);
                                    }

                                    // Request_PP_ID passes as soon as it is found. Authentication,
                                    // PP_SET, the voltage steps and the later loads are all nested
                                    // in this branch, so a missing Request_PP_ID ends the sequence
                                    // with that single NotTestedNS item.
                                    VerifyProprietary280100.UpdateTestResult(TestResult.PASS);
                                    VerifyProprietary280100.UpdateTestDesc("Tester sent Request_PP_ID at " + StaticHelpers.FormatTime(objProprietaryPacket1.dStartTime, Units.mS), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyProprietary280100, objProprietaryPacket1.GlobalPktIndex, objProprietaryPacket1.dStartTime, objProprietaryPacket1.dStopTime);
                                    qITest.AddTest(VerifyProprietary280100, true);

                                    // This response is graded the same way as the PP_TX response,
                                    // but against the QI_PROP_PPID kind.
                                    QIMsg Proprietary01B0 = ObjComm.objhelper.GetQImessageResponse_PPDE(objQIphasectrl.qIMsgs, MsgType.QI_PROP, objProprietaryPacket1);

                                    //Identify response packet
                                    if (Proprietary01B0 != null)
                                    {
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(Proprietary01B0, MsgType.QI_PROP_PPID,VerifyProprietary01B0,false);
                                        qITest.AddTest(VerifyProprietary01B0, true);
                                    }
                                    else
                                    {
                                        VerifyProprietary01B0.UpdateTestDesc("Response message for Request_PPID was not found.", -1);
                                        VerifyProprietary01B0.UpdateTestResult(TestResult.NotTestedNS);
                                        qITest.AddTest(VerifyProprietary01B0, true);
                                    }
                                    
                                    #region Verify Authentication Sequence

                                    // Searches the stream service's authentication message list
                                    // for the key response. The QITestResult passed in is a
                                    // throwaway, so only the returned message is used. Both
                                    // authentication items are added on every path once this point
                                    // is reached, and neither check depends on the other.
                                    AuthMsg kvp = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.KEY_RESPONSE);
                                    
                                    if (kvp != null)
                                    {
                                        CertificateEngine objnew = new CertificateEngine();
                                        
                                            // An empty element collection counts as an invalid
                                            // signature (FAIL), not as a missing packet.
                                            // NotTestedNS is used only when the key response
                                            // itself is missing.
                                            if (kvp.msgElements.Count > 0)
                                            {
                                                // Checks the chip signature payload against the
                                                // session id and negotiation id payloads from the
                                                // same key response. True passes the item and false
                                                // fails it.
                                                if (objnew.VerifyQuavilorChipSignature(kvp.msgElements.GetMsgElement(MsgDecodedEnum.QUAVILOR_SID_CHIP_SIGNATURE).PayloadBytes,
                                                    kvp.msgElements.GetMsgElement(MsgDecodedEnum.QUAVILOR_SID_AUTH_SESSION_ID).PayloadBytes, kvp.msgElements.GetMsgElement(MsgDecodedEnum.QUAVILOR_SID_AUTH_NEGO_ID).PayloadBytes))

                                                {
                                                    VerifyAuthenticationsequenceChipSignature2.UpdateTestResult(TestResult.PASS);
                                                    // Timing is mapped to the first packet of the key
                                                    // response.
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyAuthenticationsequenceChipSignature2,
                                                        kvp.QiMsgs.First().GlobalPktIndex, kvp.QiMsgs.First().dStartTime, kvp.QiMsgs.First().dStopTime);
                                                    VerifyAuthenticationsequenceChipSignature2.UpdateTestDesc("Chip Signature found in the Authentication sequence was Valid", -1);
                                                    qITest.AddTest(VerifyAuthenticationsequenceChipSignature2, true);
                                                }
                                                else
                                                {
                                                    VerifyAuthenticationsequenceChipSignature2.UpdateTestResult(TestResult.FAIL);
                                                    VerifyAuthenticationsequenceChipSignature2.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.", -1);
                                                    qITest.AddTest(VerifyAuthenticationsequenceChipSignature2, true);
                                                }
                                            }
                                            else
                                            {
                                                VerifyAuthenticationsequenceChipSignature2.UpdateTestResult(TestResult.FAIL);
                                                VerifyAuthenticationsequenceChipSignature2.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.", -1);
                                                qITest.AddTest(VerifyAuthenticationsequenceChipSignature2, true);
                                            }
                                        }

                                    else
                                    {
                                        VerifyAuthenticationsequenceChipSignature2.UpdateTestResult(TestResult.NotTestedNS);
                                        VerifyAuthenticationsequenceChipSignature2.UpdateTestDesc("Key Response is not found in protocol, Verify setup and rerun.", -1);
                                        qITest.AddTest(VerifyAuthenticationsequenceChipSignature2, true);
                                    }
                                    // Uses the first firmware assertion of DisplaySignature type.
                                    // It passes only when its AuthStat is Valid and fails for any
                                    // other status. If no such assertion exists, the item is
                                    // NotTestedNS.
                                    AssersionMsg objAsrAuthSignvalid = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.DisplaySignature);
                                    if (objAsrAuthSignvalid != null)
                                    {
                                        if (objAsrAuthSignvalid.AuthPktType == Auth_Pkt_Type.DisplaySignature && objAsrAuthSignvalid.AuthStat == Auth_Status.Valid)
                                        {
                                            VerifyAuthenticationsequenceChipSignature.UpdateTestResult(TestResult.PASS);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyAuthenticationsequenceChipSignature, objAsrAuthSignvalid.GlobalPktIndex, objAsrAuthSignvalid.dStartTime, objAsrAuthSignvalid.dStopTime);
                                            VerifyAuthenticationsequenceChipSignature.UpdateTestDesc("Signature found in the Authentication sequence was Valid", -1);
                                            qITest.AddTest(VerifyAuthenticationsequenceChipSignature, true);
                                        }
                                        else
                                        {
                                            VerifyAuthenticationsequenceChipSignature.UpdateTestResult(TestResult.FAIL);
                                            VerifyAuthenticationsequenceChipSignature.UpdateTestDesc("Signature contained in the Authentication sequence was Not Valid.", -1);
                                            qITest.AddTest(VerifyAuthenticationsequenceChipSignature, true);
                                        }
                                    }
                                    else
                                    {
                                        VerifyAuthenticationsequenceChipSignature.UpdateTestResult(TestResult.NotTestedNS);
                                        VerifyAuthenticationsequenceChipSignature.UpdateTestDesc("Authentication Signature was not found, Verify the setup and rerun", -1);
                                        qITest.AddTest(VerifyAuthenticationsequenceChipSignature, true);
                                    }
                                    #endregion

                                    // Declared outside the next branch because the later
                                    // Request_PP_SET lookup needs this response's iMsgInd. It
                                    // stays null when the request or the response is missing, and
                                    // that later use is reached only when it has been set.
                                    QIMsg objProprietaryPackethReq2806 = null;

                                    // This is the first Request_PP_SET lookup. The later one uses
                                    // the same decoded kind and argument, but also receives a
                                    // message index.
                                    QIMsg objProprietaryPacketReq2806 = ObjComm.objhelper.GetExpectedQIMessage(objQIphasectrl.qIMsgs, MsgType.QI_PROP, MsgDecodedEnum.PROPRIETARY_28_06_STANDARD, 6);

                                    #region PPDECodeList for 2806 67x control

                                    if (objProprietaryPacketReq2806 != null)
                                    {
                                        VerifyProprietary280669.UpdateTestResult(TestResult.PASS);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyProprietary280669, objProprietaryPacketReq2806.GlobalPktIndex,
                                            objProprietaryPacketReq2806.dStartTime, objProprietaryPacketReq2806.dStopTime);
                                        VerifyProprietary280669.UpdateTestDesc("Tester sent Request_PP_SET message at " + StaticHelpers.FormatTime(objProprietaryPacketReq2806.dStartTime, Units.SECONDS), -1);
                                        qITest.AddTest(VerifyProprietary280669, true);

                                        // The response is graded against the QI_PROP_PPSET kind.
                                        // Only when a response is found do the 11 V, load and 5500
                                        // mV steps run.
                                        objProprietaryPackethReq2806 = ObjComm.objhelper.GetQImessageResponse_PPDE(objQIphasectrl.qIMsgs, MsgType.QI_PROP, objProprietaryPacketReq2806);

                                        //Identify the response packet
                                        if (objProprietaryPackethReq2806 != null)
                                        {
                                            ObjComm.objhelper.Verify_PPDE_2_0_Response(objProprietaryPackethReq2806, MsgType.QI_PROP_PPSET,VerifyProprietary0A96,false);
                                            qITest.AddTest(VerifyProprietary0A96, true);

                                            #region Regulation To 11V

                                            // The voltage is matched as text.
                                            // expectedVolt_mv.ToString() gives "11000", and the
                                            // search takes the first LV_RCVR assertion whose
                                            // description contains that substring.
                                            int expectedVolt_mv = 11000;

                                            //Verify Assertion: Proprietary packet for Req set 11.0V
                                            AssersionMsg msg11V = qIvalidationhelper.FWassersionMsgs.Find
                                                (x => x.msgType == MsgType.LV_RCVR && x.MsgDesc.Contains(expectedVolt_mv.ToString()));
                                            // Without that assertion, only the 11 V item is
                                            // reported, as NotTestedNS, and all load and later
                                            // voltage steps are skipped.
                                            if (msg11V != null)
                                            {
                                                //Verify 11V regulation
                                                double readvolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, msg11V.dStartTime + 0.1, 2, out double mn, out double mx);

                                                // The reading averages real-time data starting 0.1
                                                // after the assertion's start, in dStartTime's
                                                // units, and the min and max outputs are not used.
                                                // The window is 11 V ± 5%: 11 × 0.95 = 10.45 and 11
                                                // × 1.05 = 11.55, both inclusive, so a reading of
                                                // 10.45 passes and 11.56 fails.
                                                if (readvolt >= 10.45 && readvolt <= 11.55)
                                                    VerifyRegulationto11v.UpdateTestResult(TestResult.PASS);
                                                else
                                                    VerifyRegulationto11v.UpdateTestResult(TestResult.FAIL);
                                                VerifyRegulationto11v.UpdateTestDesc("Measured TPR regulated voltage is: " + StaticHelpers.FormatVolt(readvolt, Units.VOLTS)
                                                    + " Limit[10.45V ~ 11.55V], measured at: " + StaticHelpers.FormatTime(msg11V.dStartTime, Units.mS), -1);
                                                qITest.AddTest(VerifyRegulationto11v, true);

                                                #region 1300mA Testing

                                                // Looks for exactly 1300 mA first, then accepts
                                                // anything from 1274 to 1326 mA, which is 1300 ± 2%
                                                // (1300 × 0.02 = 26). A miss is reported as
                                                // NotTestedNS but doesn't block the 500 mA step that
                                                // follows.
                                                AssersionMsg asr1300mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 1300);
                                                if (asr1300mA == null)
                                                    asr1300mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 1274, 1326);

                                                //Check for load message
                                                if (asr1300mA != null)
                                                {
                                                    VerifyLoadCurrent.UpdateTestResult(TestResult.PASS);
                                                    VerifyLoadCurrent.UpdateTestDesc("Tester applied 1300mA load current at " + StaticHelpers.FormatTime(asr1300mA.dStartTime, Units.mS), -1);
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyLoadCurrent, asr1300mA.GlobalPktIndex, asr1300mA.dStartTime, asr1300mA.dStopTime);
                                                    qITest.AddTest(VerifyLoadCurrent, true);
                                                }
                                                else // Failed to find message for 1300mA at 11V
                                                {
                                                    VerifyLoadCurrent.UpdateTestResult(TestResult.NotTestedNS);
                                                    VerifyLoadCurrent.UpdateTestDesc("Tester failed to apply 1300mA load current, verify the setup and rerun.", -1);
                                                    qITest.AddTest(VerifyLoadCurrent, true);
                                                }

                                                #endregion

                                                #region 500mA Testing

                                                // Unlike the first 500 mA lookup, this exact search
                                                // also passes ConstantCurrent mode and two more
                                                // arguments. The 490 to 510 mA fallback is the same
                                                // as before.
                                                AssersionMsg asr500mA1 = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500, EloadMode.ConstantCurrent, -1, 1);
                                                if (asr500mA1 == null)
                                                    asr500mA1 = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 490, 510);

                                                //Check for load message
                                                if (asr500mA1 != null)
                                                {
                                                    //Verify control error packets between 11V regulation and 500mA
                                                    List<QIMsg> lstCtrlMsgErrLds1 = new List<QIMsg>();

                                                    // Counts control errors from the 11 V assertion's
                                                    // start to this 500 mA step's start. If the step
                                                    // found starts before that assertion, the window is
                                                    // empty and the item is NotTestedNS.
                                                    lstCtrlMsgErrLds1 = objQIphasectrl.qIMsgs.FindAll(x => x.dStartTime >= msg11V.dStartTime && x.dStartTime <= asr500mA1.dStartTime && x.msgType == MsgType.QI_CONTROL_ERROR);

                                                    if (lstCtrlMsgErrLds1.Count >= 10)
                                                    {
                                                        VerifyCtrlErrorPacketsLoad.UpdateTestResult(TestResult.PASS);
                                                        VerifyCtrlErrorPacketsLoad.UpdateTestDesc("Tester sent 10 consequent control error packets inbetween Proprietary packets", -1);
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyCtrlErrorPacketsLoad, lstCtrlMsgErrLds1.First().GlobalPktIndex, lstCtrlMsgErrLds1.First().dStartTime, lstCtrlMsgErrLds1.Last().dStopTime);
                                                        qITest.AddTest(VerifyCtrlErrorPacketsLoad, true);
                                                    }
                                                    else
                                                    {
                                                        VerifyCtrlErrorPacketsLoad.UpdateTestResult(TestResult.NotTestedNS);
                                                        VerifyCtrlErrorPacketsLoad.UpdateTestDesc("Tester failed to send 10 consequent control error packets inbetween Proprietary packets", -1);
                                                        qITest.AddTest(VerifyCtrlErrorPacketsLoad, true);
                                                    }

                                                    // The 500 mA item passes once the step is found,
                                                    // independent of the control error count above.
                                                    VerifyLoadCurrent500.UpdateTestDesc("Tester applied 500mA load current at " + StaticHelpers.FormatTime(asr500mA1.dStartTime, Units.mS), -1);
                                                    VerifyLoadCurrent500.UpdateTestResult(TestResult.PASS);
                                                    qITest.AddTest(VerifyLoadCurrent500, true);

                                                    #region Proprietary 2806 = 05

                                                    //Verify Assertion: Proprietary (0x28 0x06 0x05)
                                                    QIMsg objProprietaryPacketReq2806_05 = ObjComm.objhelper.GetExpectedLastQIMessage(objQIphasectrl.qIMsgs, MsgType.QI_PROP, MsgDecodedEnum.PROPRIETARY_28_06_STANDARD, 6, objProprietaryPackethReq2806.iMsgInd);
                                                    // This second Request_PP_SET lookup also receives
                                                    // the earlier PP_SET response's iMsgInd. Its own
                                                    // iMsgInd bounds the voltage assertion search below.
                                                    // When it is missing, only its NotTestedNS item is
                                                    // added.
                                                    if (objProprietaryPacketReq2806_05 != null)
                                                    {
                                                        VerifyProprietary280605.UpdateTestResult(TestResult.PASS);
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyProprietary280605, objProprietaryPackethReq2806.GlobalPktIndex,
                                                            objProprietaryPackethReq2806.dStartTime, objProprietaryPackethReq2806.dStopTime);
                                                        VerifyProprietary280605.UpdateTestDesc("Tester Initiated Request_PP_SET with(0x28 0x06 0x05) at " + StaticHelpers.FormatTime(objProprietaryPacketReq2806_05.dStartTime, Units.SECONDS), -1);
                                                        qITest.AddTest(VerifyProprietary280605, true);

                                                        #region Regulation to 5V

                                                        // Reuses the variable, so the text searched for
                                                        // becomes "5500".
                                                        expectedVolt_mv = 5500;

                                                        //Verify Assertion: Proprietary packet for Req set 5.5V
                                                        AssersionMsg msg5V = qIvalidationhelper.FWassersionMsgs.Find
                                                            (x => x.msgType == MsgType.LV_RCVR && x.MsgDesc.Contains(expectedVolt_mv.ToString())
                                                            && x.iMsgInd > objProprietaryPacketReq2806_05.iMsgInd);

                                                        // Only an assertion with a larger iMsgInd than the
                                                        // second request counts. A matching description that
                                                        // appears earlier in the list is passed over.
                                                        if (msg5V != null)
                                                        {
                                                            //Verify 5V regulation
                                                            double readvolt5v = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, msg5V.dStartTime + 0.1, 2, out double mn5v, out double mx5v);

                                                            // The window is 5.22 to 5.77 V inclusive, close to
                                                            // 5.5 V ± 5% (5.225 to 5.775). A reading of 5.5
                                                            // passes and 5.8 fails. The averaging is the same as
                                                            // in the 11 V step.
                                                            if (readvolt5v >= 5.22 && readvolt5v <= 5.77)
                                                                VerifyRegulationto5v.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                VerifyRegulationto5v.UpdateTestResult(TestResult.FAIL);
                                                            ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyRegulationto5v, msg5V.GlobalPktIndex, msg5V.dStartTime,msg5V.dStopTime);
                                                            VerifyRegulationto5v.UpdateTestDesc("Measured TPR regulated voltage is: " + StaticHelpers.FormatVolt(readvolt5v, Units.VOLTS)
                                                                + " Limit[5.2V ~ 5.7V], measured at: " + StaticHelpers.FormatTime(msg5V.dStartTime, Units.mS), -1);
                                                        }
                                                        else
                                                        {
                                                            VerifyRegulationto5v.UpdateTestResult(TestResult.NotTestedNS);
                                                            VerifyRegulationto5v.UpdateTestDesc("TPR voltage is not regulated to 5V, verify the setup and rerun.", -1);
                                                        }

                                                        // Added after both branches, so the item appears
                                                        // whether the voltage was measured or the assertion
                                                        // was missing.
                                                        qITest.AddTest(VerifyRegulationto5v, true);

                                                        #endregion
                                                    }
                                                    else
                                                    {
                                                        VerifyProprietary280605.UpdateTestResult(TestResult.NotTestedNS);
                                                        VerifyProprietary280605.UpdateTestDesc("Tester failed to send Request_PP_SET with(0x28 0x06 0x05).", -1);
                                                        qITest.AddTest(VerifyProprietary280605, true);
                                                    }

                                                    #endregion
                                                }
                                                else // Failed to find message for 500mA at 11V
                                                {
                                                    VerifyLoadCurrent500.UpdateTestDesc("Tester failed to apply 500mA load current, verify the setup and rerun.", -1);
                                                    VerifyLoadCurrent500.UpdateTestResult(TestResult.NotTestedNS);
                                                    qITest.AddTest(VerifyLoadCurrent500, true);
                                                }

                                                #endregion
                                            }
                                            else
                                            {
                                                VerifyRegulationto11v.UpdateTestResult(TestResult.NotTestedNS);
                                                VerifyRegulationto11v.UpdateTestDesc("TPR voltage is not regulated to 11V, verify the setup and rerun.", -1);
                                                qITest.AddTest(VerifyRegulationto11v, true);
                                            }

                                            #endregion
                                        }
                                        else
                                        {
                                            VerifyProprietary0A96.UpdateTestDesc("Response message PP_SET was not found.", -1);
                                            VerifyProprietary0A96.UpdateTestResult(TestResult.NotTestedNS);
                                            qITest.AddTest(VerifyProprietary0A96, true);
                                        }
                                    }
                                    else
                                    {
                                        VerifyProprietary280669.UpdateTestDesc("Tester failed to initiate Request_PP_SET.", -1);
                                        VerifyProprietary280669.UpdateTestResult(TestResult.NotTestedNS);
                                        qITest.AddTest(VerifyProprietary280669, true);
                                    }

                                    #endregion

                                }
                                else
                                {
                                    VerifyProprietary280100.UpdateTestResult(TestResult.NotTestedNS);
                                    VerifyProprietary280100.UpdateTestDesc("Tester failed to Request_PP_ID packet, verify the setup and rerun.", -1);
                                    qITest.AddTest(VerifyProprietary280100, true);
                                }
                            }
                            else // Failed to find message for 500mA
                            {
                                SwitchLoadCurrent500mA.UpdateTestResult(TestResult.NotTestedNS);
                                SwitchLoadCurrent500mA.UpdateTestDesc("Tester failed to apply 500mA load current, Verify the setup and rerun.", -1);
                                qITest.AddTest(SwitchLoadCurrent500mA, true);
                            }
                        }
                        else // Failed to find message for 250mA
                        {
                            SwitchLoadCurrent250mA.UpdateTestResult(TestResult.NotTestedNS);
                            SwitchLoadCurrent250mA.UpdateTestDesc("Tester failed to apply 250mA load current, Verify the setup and rerun.", -1);
                            qITest.AddTest(SwitchLoadCurrent250mA, true);
                        }
                    }
                }
                else
                {
                    VerifyRegulationto5_5v.UpdateTestDesc("Request_PPSET message was not found, Verify the setup and rerun.", -1);
                    VerifyRegulationto5_5v.UpdateTestResult(TestResult.NotTestedNS);
                    qITest.AddTest(VerifyRegulationto5_5v, true);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id to the debug logger. Nothing is rethrown, so
                // the caller sees the false return along with whatever sub-results were added
                // before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }

            return retVal;
        }

        #region add status message

        /// <summary>
        /// Builds the status list that ExecuteTestcase passes to waitforvalidMsgs. One element
        /// watches for a control error packet and one for a proprietary packet. Each holds the text
        /// to show once its packet is seen and the prompt to show while it hasn't been.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstMsgelem = new List<StatusMessageElement>();

            // The two elements share the same decoded kind and a null last argument. They differ
            // in message type, the third argument (1, then 2) and their texts.
            StatusMessageElement objmsg2 = new StatusMessageElement(MsgType.QI_CONTROL_ERROR, false, 1, MsgDecodedEnum.CHIP_ID_DEVICE_ID_PROT, null);
            objmsg2.strReceivedExpData = "Tester established communication with BSUT.";
            objmsg2.strNotreceivedExpData = "Tester yet to establish communication, please adjust the coil!";
            lstMsgelem.Add(objmsg2);

            StatusMessageElement objmsg = new StatusMessageElement(MsgType.QI_PROP, false, 2, MsgDecodedEnum.CHIP_ID_DEVICE_ID_PROT, null);
            objmsg.strReceivedExpData = "Tester sent Proprietary 0x28 data packet.";
            objmsg.strNotreceivedExpData = "Tester yet to send Proprietary 0x28 data packet, please adjust the coil!";
            lstMsgelem.Add(objmsg);

            return new StatusMessage(lstMsgelem, 2);
        }

        #endregion

    }
}
