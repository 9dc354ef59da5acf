/*
 * Runs one power-transfer-phase check on the tester and then grades the captured traffic.
 * ExecuteTestcase starts the tester service and sends a start command whose payload is bytes
 * decoded from an enum entry plus two extra bytes. It then drives the coil place and remove
 * prompts, waits against the status messages from AddStatusMsgs, and stores the captured messages
 * in one QIvalidationhelper. ValidateTest() reads that helper back, so it has to follow
 * ExecuteTestcase on the same instance. The two-argument ValidateTest finds the power transfer
 * phase and confirms an ADC/rst packet. It then checks four occurrences of the RP/0, Control
 * Error, ADC sequence and the reply to each, adding sub-results to the given QITestResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_004: iTestCase
    {
        #region "Local variables"
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set  { testObj = value;   }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }


        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Each ExecuteTestcase run adds at most one helper here, and ValidateTest() reads it.
        /// Starting empty is what sends ValidateTest() to its skip branch when nothing was
        /// captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        /// <summary>
        /// Fetches the tester communication object and prepares an empty helper list. testCase is
        /// not set here and must be assigned before ExecuteTestcase or ValidateTest run, because
        /// both dereference it.
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the test is selected. Only
        /// a selected test sends commands and captures messages.
        /// </summary>
        public bool  ExecuteTestcase()
        {
            bool isTestsuccessfull = false;
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {

                List<byte> additionalData = new List<byte>();
                // The assignment replaces the empty list created above, so the payload starts with
                // the bytes decoded from this case's enum entry and the two bytes below follow
                // them.
                additionalData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_004_L1);
                additionalData.Add(0x28);
                additionalData.Add(0x00);
                CoilType TestCoil = CoilType.Test_A13;
                ObjComm.StartTestCase_V_1_3(3, TestCoil, SectionID._8_4_3_TEST_PTX_CPX_POW_S11, true, true, additionalData, false);
                // The prompts run in order after the case starts on Test_A13: place the PRU_A40
                // coil, then remove the Test_A13 coil.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.PRU_A40,true,true,false);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, TestCoil, true, true,false);                              
                // Waits against the status messages built by AddStatusMsgs using the two-minute
                // timing parameter. Getupdatedmsgs is read afterwards, however the wait ended.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Custom, TestCoil));

                                           

            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return isTestsuccessfull;
        }

        /// <summary>
        /// Grades only the first captured helper. With none captured, the whole case is marked
        /// skipped with a re-run hint instead of being validated.
        /// </summary>
        public bool ValidateTest()
        {
            bool isTestsucessfull = false;
            if (qIvalidationhelpers.Count > 0)
           {
                isTestsucessfull = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that the detailed validation left on the test result
                // object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.e_Skip);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }
            return isTestsucessfull;
        }

        /// <summary>
        /// Builds sub-results in order: A (power transfer phase found), D (an ADC/rst packet in
        /// it), then four pairs of F (inserted sequence) and E (reply to that ADC). A missing phase
        /// adds only A, as skipped. A missing ADC packet adds A as passed and D as skipped.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
              bool isTestsucessfull = false;
            
                QITestResult qITest_CaseA;
                QITestResult qITest_CaseD;
                QITestResult qITest_CaseE;
                QITestResult qITest_CaseF;
                
                QIPhaseControl CapturedQIcontrol;
                QIMsg msgCond12,msgCond_Ans;
                List<MsgType> msgTypeCheck, responseStates ;
                int loopCount,loopCount_Control;
                List<QIMsg> MsgCond_Seq;
                
                QIMsgElement testelement, adcElement;
                QIMsg msgFAMAns;
                try
                {
                    qITest_CaseA = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                    qITest_CaseD = new QITestResult("TD_8_4_3 : Verify ADC/rst Packet", 2);
                    qITest_CaseE = new QITestResult("TD_8_4_3 : Verify Response of ADC/rst Packet", 4);
                qITest_CaseF = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);

                //Phase Identification
                CapturedQIcontrol = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Control,5, MsgDecodedEnum.Maximum_Power_Transfer_Value_Watts_);
                    // The lookup above uses 5 and the maximum-power element as its match criteria.
                    // It only gates the checks: the phase is then replaced by the one
                    // GetMaxPhaseMsgs picks, and every later step reads that one.
                    if (CapturedQIcontrol != null)
                    {
                      CapturedQIcontrol= ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Control);
                        qITest_CaseA.UpdateTestResult(TestResult.e_Pass);
                        qITest.AddTest(qITest_CaseA);

                        // Looks up an ADC packet in the chosen phase with 1 as the last argument.
                        // Its start time and index go into D.
                        msgFAMAns = ObjComm.objhelper.GetExpectedPacketfromPhase(CapturedQIcontrol, MsgType.Auxiliary_Data_Control,1);
                        if (msgFAMAns != null)
                        {
                            qITest_CaseD.UpdateTestResult(TestResult.e_Pass);
                            qITest_CaseD.UpdateTestDesc("Tester sent ADC/rst packet at " + StaticHelpers.FormatTime(msgFAMAns.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_CaseD, msgFAMAns.GlobalPktIndex, msgFAMAns.dStartTime, msgFAMAns.dStopTime);
                        qITest.AddTest(qITest_CaseD);

                        // The expected order of the inserted sequence. Its count of three is what
                        // a complete match must reach below.
                        msgTypeCheck = new List<MsgType> { MsgType.RP_0, MsgType.Control_Error, MsgType.Auxiliary_Data_Control};
                        responseStates = new List<MsgType>();
                        loopCount_Control = 4;
                        // Four passes, where loopCount selects which occurrence of the sequence is
                        // searched. Each pass adds its own F and E, so qITest gains eight
                        // sub-results in this loop.
                        for (loopCount = 0; loopCount < loopCount_Control; loopCount++)
                        {
                            // responseStates is overwritten through the out argument on every
                            // pass, so the list created above is only an initial value.
                            MsgCond_Seq = ObjComm.objhelper.GetQImsgSequencefromList(CapturedQIcontrol.qIMsgs, msgTypeCheck, out responseStates, loopCount);
                            qITest_CaseF = new QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(loopCount + 1) + " Inserted Packet sequence", 3);
                            qITest_CaseE = new QITestResult("TD_8_4_3 : Verify Response of "+ StaticHelpers.nthDescription(loopCount+1) + " ADC/rst Packet", 4);
                            // A null sequence gives null for Count, which is not equal to 3.
                            // Missing and partial matches therefore both take the skip branch
                            // below.
                            if (MsgCond_Seq?.Count == msgTypeCheck.Count)
                            {
                                if (MsgCond_Seq[0].msgType == MsgType.RP_0)                                    
                            {
                                // The RP packet's command code element sets F's first mark: 0
                                // passes, and any other value skips with the decoded value in the
                                // text.
                                testelement = ObjComm.objhelper.GetQIdecodedElement(MsgCond_Seq[0].iMsgElements, MsgDecodedEnum.CommandErrorCode_CommandCode_);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_CaseF, MsgCond_Seq[0].GlobalPktIndex, MsgCond_Seq[0].dStartTime, MsgCond_Seq[0].dStopTime);

                                    if (testelement.ParamValue == 0)
                                {
                                    qITest_CaseF.UpdateTestResult(TestResult.e_Pass);
                                    qITest_CaseF.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(MsgCond_Seq.First().dStartTime, Units.MILLI));                                                                           
                                }
                                else
                                {
                                    qITest_CaseF.UpdateTestResult(TestResult.e_Skip);
                                    qITest_CaseF.UpdateTestDesc("Tester sent RP/" + testelement.DecodedVal + " in the sequence, at " + StaticHelpers.FormatTime(MsgCond_Seq.First().dStartTime, Units.MILLI));                                    
                                }
                              }
                            // Index 2 is the third expected type. The ADC's maximum-power element
                            // must equal 5. A missing element makes the null-conditional
                            // comparison false, so F is skipped.
                            if (MsgCond_Seq[2].msgType == MsgType.Auxiliary_Data_Control )
                            { 
                                adcElement = ObjComm.objhelper.GetQIdecodedElement(MsgCond_Seq[2].iMsgElements, MsgDecodedEnum.Maximum_Power_Transfer_Value_Watts_);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_CaseF, MsgCond_Seq[2].GlobalPktIndex, MsgCond_Seq[2].dStartTime, MsgCond_Seq[2].dStopTime);                                                              
                                             
                                if (adcElement?.ParamValue == 5)
                                {
                                qITest_CaseF.UpdateTestResult(TestResult.e_Pass);
                                    qITest_CaseF.UpdateTestDesc("Tester sent ADC/rst in the sequence, at " + StaticHelpers.FormatTime(MsgCond_Seq[2].dStartTime, Units.MILLI));
                                }
                                else
                                {
                                    qITest_CaseF.UpdateTestResult(TestResult.e_Skip);
                                    qITest_CaseF.UpdateTestDesc("Tester unable to send ADC/rst in the sequence, at " + StaticHelpers.FormatTime(MsgCond_Seq[2].dStartTime, Units.MILLI));
                                }
                            }

                            // Runs after the element checks and sets F's result again. More than
                            // one entry in responseStates skips F; otherwise F passes with the
                            // first packet's time.
                            if (responseStates.Count > 1)
                            {
                                qITest_CaseF.UpdateTestResult(TestResult.e_Skip);
                                qITest_CaseF.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/rst");
                            }
                            else
                            {
                                qITest_CaseF.UpdateTestResult(TestResult.e_Pass);
                                qITest_CaseF.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADC/rst at " + StaticHelpers.FormatTime(MsgCond_Seq.First().dStartTime, Units.MILLI));
                            }
                                // Takes the ADC packet from the sequence and looks for the reply
                                // after it. ADC_Rst_Ack or CommandComplete passes E, any other
                                // type fails it, and no reply skips E with the ADC's own time.
                                msgCond12 = MsgCond_Seq.Find(x => x.msgType == MsgType.Auxiliary_Data_Control);
                                if (msgCond12 != null)
                                {
                                    msgCond_Ans = ObjComm.objhelper.GetQImessageResponse(CapturedQIcontrol.qIMsgs, msgCond12, MsgDecodedEnum.ProductID_HardwareFWMajor_HardwareFWMiDecodedBytevorValueRevision_SoftwareFWMajor_SoftwareFWMinor_Revision_);
                                    if (msgCond_Ans != null)
                                    {


                                    if (msgCond_Ans.msgType == MsgType.ADC_Rst_Ack || msgCond_Ans.msgType == MsgType.CommandComplete)
                                        qITest_CaseE.UpdateTestResult(TestResult.e_Pass);
                                    else
                                                qITest_CaseE.UpdateTestResult(TestResult.E_Fail_);

                                    qITest_CaseE.UpdateTestDesc("BSUT generated " + msgCond_Ans.msgType + " response for ADC/rst packet at " + StaticHelpers.FormatTime(msgCond_Ans.dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_CaseE, msgCond_Ans.GlobalPktIndex, msgCond_Ans.dStartTime, msgCond_Ans.dStopTime);
                                    }
                                    else
                                    {
                                        qITest_CaseE.UpdateTestResult(TestResult.e_Skip);
                                        qITest_CaseE.UpdateTestDesc("No Response is observed for ADC/rst packet at " + StaticHelpers.FormatTime(msgCond12.dStartTime, Units.MILLI));
                                    }
                                }


                            }
                            else
                            {
                                qITest_CaseF.UpdateTestResult(TestResult.e_Skip);
                                qITest_CaseF.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/rst for " + StaticHelpers.nthDescription(loopCount + 1) + " time.");
                                qITest_CaseE.UpdateTestResult(TestResult.e_Skip);
                                

                            }
                            // Both results are added on every pass, including the skip branch,
                            // where E carries no description.
                            qITest.AddTest(qITest_CaseF);
                            qITest.AddTest(qITest_CaseE);

                        }


                    }
                        else
                        {
                            qITest_CaseD.UpdateTestResult(TestResult.e_Skip);
                            qITest_CaseD.UpdateTestDesc("Tester unable to send ADC/rst data packet.");
                            qITest.AddTest(qITest_CaseD);
                        }


                    }
                    else
                    {
                        qITest_CaseA.UpdateTestResult(TestResult.e_Skip);
                        qITest_CaseA.UpdateTestDesc("Tester unable to send ADC/rst data packet.");
                        qITest.AddTest(qITest_CaseA);
                    }

            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id. Sub-results already added to qITest
                // stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return isTestsucessfull;
        }


       

        /// <summary>
        /// Builds the two status messages ExecuteTestcase waits against: first a Control Error
        /// packet, then an ADC packet matched on the maximum-power element with 5. Each element
        /// carries a text for the received case and another for the not-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement establishCommunication = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.ProductID_HardwareFWMajor_HardwareFWMiDecodedBytevorValueRevision_SoftwareFWMajor_SoftwareFWMinor_Revision_);
            establishCommunication.strReceivedExpData = "Tester establishes Communication with BSUT.";
            establishCommunication.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(establishCommunication);
            StatusMessageElement sendCE = new StatusMessageElement(MsgType.Auxiliary_Data_Control, false, 2, MsgDecodedEnum.Maximum_Power_Transfer_Value_Watts_, 5);
            sendCE.strReceivedExpData = "Tester sent ADC/rst data packet.";
            sendCE.strNotreceivedExpData = "Tester yet to send ADC/rst, please adjust the coil!";
            statusMessageElements.Add(sendCE);
            return new StatusMessage(statusMessageElements, 2);

        }
    }
}
