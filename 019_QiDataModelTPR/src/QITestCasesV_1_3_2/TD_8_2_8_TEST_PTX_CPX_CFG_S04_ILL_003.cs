/*
 * Runs and grades the Extended Payload (EPT) variant of the S4 illegal-packet test. Execution
 * takes the packet content from EnumDecodeV_1_3 for this case id, starts the test, issues the
 * Start and Invalidate interactions, waits for an EXTENDED_PAYLOAD_TECH1_2 packet, and stores the
 * capture as a QIvalidationhelper. Validation reads that first helper and looks for the EPT packet
 * in the Operation phase. It passes when the decoded CurrentEPT value is 0, then measures
 * T_terminate from a later firmware assertion or, failing that, a later VCELL2 message.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_003 : iTestCase
    {
        /// <summary>
        /// Comm configuration fetched in the constructor and used for every tester call and lookup
        /// in this class.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Must be assigned before execution or validation, which both read it without a null
        /// check.
        /// </summary>
        private TestCaseDetails testObj = null;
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

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Shared between the two phases of use: ExecuteTestcase appends and ValidateTest reads
        /// index 0, so execution has to come first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The service is stopped even for an unselected case, which then leaves
        /// qIvalidationhelpers empty.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnRet = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> PTX_EPT_PacketContent = new List<Byte>();
                // The empty list created above is replaced by the EnumDecodeV_1_3 result for this
                // case id.
                PTX_EPT_PacketContent = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_003, -1);  //Extended Payload 0x00

                //Late override checkbox is true now for compatibility issue
                ObjComm.StartTestCase_V_1_3(8, CoilType.OBU, SectionID.S4, false, true, PTX_EPT_PacketContent, false, -1, true, 0, false, false, -1);

                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.OBU, true,true, false);  //DM/s10 -> Enter Configuration Phase (Send BH, BST, SS/BCE0)
                ObjComm.Pol_UserInteractions(TestAction.Invalidate, CoilType.OBU, true,true, false); //DM/s8 -> Send Valid BCE1

                // Waits with the EPT expectation from AddStatusMsgs and the one-minute timing
                // value before the capture is read.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Stores the capture for ValidateTest, tagged with the OBU coil type.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_8_2_4, CoilType.OBU));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnRet;
        }

        /// <summary>
        /// With no helper stored, the result is set to NotDone with a setup hint instead of being
        /// validated.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result object's TestResult once the sub-tests are in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", (int)Phases.UnKonwn);
            }
            return retValue;
        }
        //DM/s37 -> Verify validation of EPT packet in Op phase
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRet = false;
            try
            {
                // testResult covers the EPT packet and testResult2 the termination timing;
                // testResult2 is added only when the packet exists.
                QITestResult testResult = new QITestResult("TD_8_2_8 : Verify EPT packet", (int)Phases.OperationPhase);
                QITestResult testResult2 = new QITestResult("TD_8_2_8 : Measure T_terminate", (int)Phases.TerminationPhase);
                double Granultriggertime = 0;

                #region 
                // get Op phase
                QIPhaseControl OPPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.OperationPhase, 0, (int)Phases.OperationPhase, MsgType.Unknown);

                // Without an Operation phase, grading falls to ValidateIllegalPacketsTermination
                // with the EPT message length.
                if (OPPhase != null)
                {
                    //get EPT packet
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(OPPhase, MsgType.EXTENDED_PAYLOAD_TECH1_2, 1);
                    // A missing EPT packet is graded NotDone, since the tester did not send it.
                    if (Illegal_pkt != null)
                    {
                        // Records index and timing on the sub-result before the payload check, so
                        // they are present whether it passes or not.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        //get the EPT element 
                        QIMsgElement EPTPayload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.CurrentEPT);
                        //Validate the payload is equal to 0
                        if (EPTPayload.DecodedVal == 0)
                        {
                            // Pass only when CurrentEPT decodes to 0; any other value gives
                            // NotDone and a message without the value.
                            testResult.UpdateTestResult(TestResult.PASS);
                            testResult.UpdateTestDesc("Tester sent EPT/null data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SEC_MILLI), (int)Phases.UnKonwn);
                        }
                        else
                        {
                            testResult.UpdateTestResult(TestResult.NotDone);
                            testResult.UpdateTestDesc("Tester unable to send EPT/null data packet", (int)Phases.UnKonwn);
                        }
                        // Added before the timing search, so the packet check survives an
                        // exception in the steps below.
                        qITest.AddTest(testResult, true);

                        //Get the assertion high message occurred after illegal packet received
                        AssersionMsg FWassrt = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.ASSSERS_HIGH && x.dStartTime > Illegal_pkt.dStartTime);

                        // Find picks the first ASSSERS_HIGH assertion starting strictly after the
                        // packet; if present, T_terminate is measured from coil voltage.
                        if (FWassrt != null)
                        {
                            //Measure Tterminate with respect to coil voltage
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(testResult2, FWassrt, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            //TD_8_2_8:2.8.4 a) get the data for violating granularity trigger specified in 4.3.16
                            QIMsg vcell2501 = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.VCELL2 && x.dStartTime > Illegal_pkt.dStartTime);
                            // Despite the variable name vcell2501, this fallback searches for
                            // MsgType.VCELL2 starting strictly after the packet. With neither
                            // reference, termination is FAIL.
                            if (vcell2501 != null)
                            {
                                ObjComm.objhelper.GetT_terminate(testResult2, vcell2501, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                testResult2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", (int)Phases.UnKonwn);
                                testResult2.UpdateTestResult(TestResult.FAIL);
                            }

                        }
                        // The timing sub-result is added on every path where the EPT packet was
                        // found.
                        qITest.AddTest(testResult2, true);
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.NotDone);
                        testResult.UpdateTestDesc("Tester unable to send EPT packet,Verify the setup and rerun", (int)Phases.UnKonwn);
                        qITest.AddTest(testResult, true);
                    }

                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(testResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.EXTENDED_PAYLOAD_TECH1_2));
                    qITest.AddTest(testResult, true);
                }


                #endregion
            }
            catch (Exception ex)
            {
                // Logs any exception at Info level with the test id; earlier sub-results stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return blnRet;
        }

        /// <summary>
        /// Builds the single EXTENDED_PAYLOAD_TECH1_2 expectation in the Operation phase with
        /// expData false, plus the operator prompts waitforvalidMsgs uses while waiting.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            bool expData = false;
            List<StatusMessageElement> MyMessages = new List<StatusMessageElement>();

            #region 
            StatusMessageElement MyMessage1 = new StatusMessageElement(MsgType.EXTENDED_PAYLOAD_TECH1_2, expData, (int)Phases.OperationPhase);
            MyMessage1.strReceivedExpData = "Tester sent EPT data packet.";
            MyMessage1.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            MyMessages.Add(MyMessage1);
            #endregion

            StatusMessage MessagesCompleted = new StatusMessage(MyMessages, (int)Phases.OperationPhase);

            return MessagesCompleted;
        }

    }
}
