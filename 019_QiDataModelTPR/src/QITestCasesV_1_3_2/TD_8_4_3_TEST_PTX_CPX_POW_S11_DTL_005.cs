/*
 * Runs a power-transfer-phase check built around an ADC/prop packet, then grades the captured
 * traffic. ExecuteTestcase asks the helper for the properties getUnsupportedADCPropPacketLists
 * returns for QIHelper.supportedADCProps. If there are none, it marks the case passed and captures
 * nothing. Otherwise it starts the case with a payload built from the first returned property and
 * random data, drives the coil prompts, and stores the captured messages in one
 * QIvalidationhelper. ValidateTest() reads that helper and the property list back, so it must
 * follow ExecuteTestcase on the same instance. The two-argument ValidateTest walks the phase, the
 * ADC/prop packet, and four RP/0, Control Error, ADC sequences with their replies.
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
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_005: iTestCase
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
        /// Each ExecuteTestcase run adds at most one helper here. Starting empty routes
        /// ValidateTest() to its skip branch when nothing was captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read again in ValidateTest, whose ADC check compares
        /// against its first entry. That ties validation to the list chosen during execution on
        /// this instance.
        /// </summary>
        private  List<byte> unSupportedADCProp = new List<byte>();
        #endregion

        /// <summary>
        /// Fetches the tester communication object and prepares an empty helper list. testCase must
        /// be assigned before ExecuteTestcase or ValidateTest run, because both dereference it.
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_005()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the test is selected. Only
        /// a selected test computes the property list and may send commands.
        /// </summary>
        public bool  ExecuteTestcase()
        {
            bool isTestsuccessfull = false;
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Replaces the initial empty list. When the result is empty, no command is sent
                // and no helper is added, so ValidateTest() later finds nothing to grade.
                unSupportedADCProp=ObjComm.objhelper.getUnsupportedADCPropPacketLists(QIHelper.supportedADCProps);
                if (unSupportedADCProp.Count > 0)
                {
                    // The payload is 0x25, then the byte derived from the first property, then the
                    // random data appended below.
                    List<byte> additionalData = new List<byte> { 0x25 };
                    // Shift binds tighter than OR, and OR with 0x00 leaves the value unchanged. A
                    // property of 2 gives 2 << 3 = 16 (0x10). The byte cast keeps only the low
                    // eight bits, so 40 << 3 = 320 becomes 64.
                    var temp = (byte)(unSupportedADCProp.First() << 3 | 0x00);

                    // Whatever getrandomData(1) returns is appended after the property byte.
                    var adcPropData = ObjComm.objhelper.getrandomData(1);
                    additionalData.Add(temp);
                    additionalData.AddRange(adcPropData);
                    CoilType TestCoil = CoilType.Test_A13;
                    ObjComm.StartTestCase_V_1_3(3, TestCoil, SectionID._8_4_3_TEST_PTX_CPX_POW_S11, true, true, additionalData, false);
                    // The prompts run in order after the case starts on Test_A13: place the
                    // PRU_A40 coil, then remove the Test_A13 coil.
                    ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.PRU_A40, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, TestCoil, true, true, false);
                    // Waits against the status messages from AddStatusMsgs using the two-minute
                    // timing parameter. The captured messages are read afterwards, however the
                    // wait ended.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Custom, TestCoil));
                }
                else
                {
                    // Marks the whole case passed with a description, without sending a start
                    // command or capturing anything.
                    testObj.TestResultObject.UpdateTestResult(TestResult.e_Pass);
                    testObj.TestResultObject.UpdateTestDesc("BSUT supports all ADC/Prop packets");
                }



            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return isTestsuccessfull;
        }

        /// <summary>
        /// Grades only the first captured helper. With none captured, including the branch where no
        /// property was returned, the case is marked skipped with a re-run hint.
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
        /// Builds sub-results in order: A (power transfer phase found), D (an ADC/prop packet in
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
                    qITest_CaseD = new QITestResult("TD_8_4_3 : Verify ADC/prop Packet", 2);
                    qITest_CaseE = new QITestResult("TD_8_4_3 : Verify Response of ADC/prop Packet", 4);
                qITest_CaseF = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);

                //Phase Identification
                CapturedQIcontrol = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Control,-1, MsgDecodedEnum.ProductID_HardwareFWMajor_HardwareFWMiDecodedBytevorValueRevision_SoftwareFWMajor_SoftwareFWMinor_Revision_);
                    // The lookup above uses -1 and the product-id element as its criteria. It only
                    // gates the checks, because GetMaxPhaseMsgs then supplies the phase every
                    // later step reads.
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
                            qITest_CaseD.UpdateTestDesc("Tester sent ADC/prop packet at " + StaticHelpers.FormatTime(msgFAMAns.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_CaseD, msgFAMAns.GlobalPktIndex, msgFAMAns.dStartTime, msgFAMAns.dStopTime);
                        qITest.AddTest(qITest_CaseD);

                        // The expected order of the inserted sequence. A complete match must
                        // contain all three types.
                        msgTypeCheck = new List<MsgType> { MsgType.RP_0, MsgType.Control_Error, MsgType.Auxiliary_Data_Control};
                        responseStates = new List<MsgType>();
                        loopCount_Control = 4;
                        // Four passes, where loopCount selects which occurrence of the sequence is
                        // searched. Each pass adds its own F and E, so qITest gains eight
                        // sub-results in this loop.
                        for (loopCount = 0; loopCount < loopCount_Control; loopCount++)
                        {
                            // responseStates is overwritten through the out argument on every
                            // pass.
                            MsgCond_Seq = ObjComm.objhelper.GetQImsgSequencefromList(CapturedQIcontrol.qIMsgs, msgTypeCheck, out responseStates, loopCount);
                            qITest_CaseF = new QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(loopCount + 1) + " Inserted Packet sequence", 3);
                            qITest_CaseE = new QITestResult("TD_8_4_3 : Verify Response of "+ StaticHelpers.nthDescription(loopCount+1) + " ADC/prop Packet", 4);
                            // A null sequence gives null for Count, which never equals 3. Missing
                            // and partial matches therefore both take the skip branch below.
                            if (MsgCond_Seq?.Count == msgTypeCheck.Count)
                            {
                                if (MsgCond_Seq[0].msgType == MsgType.RP_0)
                                {
                                    // The RP packet's command code element sets F's first mark: 0
                                    // passes, and any other value skips with the decoded value in
                                    // the text.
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
                            if (MsgCond_Seq[2].msgType == MsgType.Auxiliary_Data_Control )
                            { 
                                // The element read is compared with the first property, the value
                                // that was shifted into the payload. For property 2, the payload
                                // byte is 16, but this check passes only when the element reads 2.
                                // A missing element makes the comparison false and skips F.
                                adcElement = ObjComm.objhelper.GetQIdecodedElement(MsgCond_Seq[2].iMsgElements, MsgDecodedEnum.Maximum_Power_Transfer_Value_Watts_);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_CaseF, MsgCond_Seq[2].GlobalPktIndex, MsgCond_Seq[2].dStartTime, MsgCond_Seq[2].dStopTime);                                                              
                                             
                                if (adcElement?.ParamValue == unSupportedADCProp.First())
                                {
                                qITest_CaseF.UpdateTestResult(TestResult.e_Pass);
                                    qITest_CaseF.UpdateTestDesc("Tester sent ADC/prop in the sequence, at " + StaticHelpers.FormatTime(MsgCond_Seq[2].dStartTime, Units.MILLI));
                                }
                                else
                                {
                                    qITest_CaseF.UpdateTestResult(TestResult.e_Skip);
                                    qITest_CaseF.UpdateTestDesc("Tester unable to send ADC/prop in the sequence, at " + StaticHelpers.FormatTime(MsgCond_Seq[2].dStartTime, Units.MILLI));
                                }
                            }

                            // Runs after the element checks and sets F's result again. More than
                            // one entry in responseStates skips F. Otherwise F passes and its
                            // timing is mapped to the first packet of the sequence.
                            if (responseStates.Count > 1)
                            {
                                qITest_CaseF.UpdateTestResult(TestResult.e_Skip);
                                qITest_CaseF.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/prop");
                            }
                            else
                            {
                                qITest_CaseF.UpdateTestResult(TestResult.e_Pass);
                                qITest_CaseF.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADC/prop at " + StaticHelpers.FormatTime(MsgCond_Seq.First().dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_CaseF, MsgCond_Seq.First().GlobalPktIndex, MsgCond_Seq.First().dStartTime, MsgCond_Seq.First().dStopTime);

                            }

                                // Takes the ADC packet from the sequence and looks for the reply
                                // after it. ADC_Prop_Ack or CommandComplete passes E, any other
                                // type fails it, and no reply skips E with the ADC's own time.
                                msgCond12 = MsgCond_Seq.Find(x => x.msgType == MsgType.Auxiliary_Data_Control);
                                if (msgCond12 != null)
                                {
                                    msgCond_Ans = ObjComm.objhelper.GetQImessageResponse(CapturedQIcontrol.qIMsgs, msgCond12, MsgDecodedEnum.ProductID_HardwareFWMajor_HardwareFWMiDecodedBytevorValueRevision_SoftwareFWMajor_SoftwareFWMinor_Revision_);
                                    if (msgCond_Ans != null)
                                    {

                                        if (msgCond_Ans.msgType == MsgType.ADC_Prop_Ack || msgCond_Ans.msgType == MsgType.CommandComplete)
                                            qITest_CaseE.UpdateTestResult(TestResult.e_Pass);
                                        else
                                            qITest_CaseE.UpdateTestResult(TestResult.E_Fail_);

                                        qITest_CaseE.UpdateTestDesc("BSUT generated " + msgCond_Ans.msgType + " response for ADC/prop packet at " + StaticHelpers.FormatTime(msgCond_Ans.dStartTime, Units.MILLI));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_CaseE, msgCond_Ans.GlobalPktIndex, msgCond_Ans.dStartTime, msgCond_Ans.dStopTime);
                                    }
                                    else
                                    {
                                        qITest_CaseE.UpdateTestResult(TestResult.e_Skip);
                                        qITest_CaseE.UpdateTestDesc("No Response is observed for ADC/prop packet at " + StaticHelpers.FormatTime(msgCond12.dStartTime, Units.MILLI));
                                    }
                                }


                            }
                            else
                            {
                                qITest_CaseF.UpdateTestResult(TestResult.e_Skip);
                                qITest_CaseF.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/prop for " + StaticHelpers.nthDescription(loopCount + 1) + " time.");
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
                            qITest_CaseD.UpdateTestDesc("Tester unable to send ADC/prop data packet.");
                            qITest.AddTest(qITest_CaseD);
                        }


                    }
                    else
                    {
                        qITest_CaseA.UpdateTestResult(TestResult.e_Skip);
                        qITest_CaseA.UpdateTestDesc("Tester unable to send ADC/prop data packet.");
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
        /// Builds the two status messages ExecuteTestcase waits against: a Control Error packet,
        /// then an ADC packet matched on the maximum-power element with 16. That value is fixed and
        /// does not depend on the property chosen in ExecuteTestcase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement establishCommunication = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.ProductID_HardwareFWMajor_HardwareFWMiDecodedBytevorValueRevision_SoftwareFWMajor_SoftwareFWMinor_Revision_);
            establishCommunication.strReceivedExpData = "Tester establishes Communication with BSUT.";
            establishCommunication.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(establishCommunication);
            StatusMessageElement sendCE = new StatusMessageElement(MsgType.Auxiliary_Data_Control, false, 2, MsgDecodedEnum.Maximum_Power_Transfer_Value_Watts_, 16);
            sendCE.strReceivedExpData = "Tester sent ADC/prop data packet.";
            sendCE.strNotreceivedExpData = "Tester yet to send ADC/prop, please adjust the coil!";
            statusMessageElements.Add(sendCE);
            return new StatusMessage(statusMessageElements, 2);

        }
    }
}
