/*
 * Drives one illegal-packet test case on section S4 and grades the recording it captures.
 * ExecuteTestcase starts the tester service. Only when the case is selected does it configure S4
 * for the OBU coil with 0x03 followed by random data, issue the Start and Invalidate user
 * interactions, wait for a Control Error packet, and store the captured messages as a
 * QIvalidationhelper. ValidateTest must run after that, because it reads only the first stored
 * helper. It finds the packet in the Operation phase, then measures T_terminate from a later
 * firmware assertion or VCELL2_501 message, and writes the sub-results into the case's result
 * object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_001 : iTestCase
    {
        /// <summary>
        /// Comm configuration fetched in the constructor; every tester call in this class goes
        /// through it, and ObjComm can replace it before execution.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest runs, because both read
        /// testCase.TestId and TestResultObject without a null check.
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
        /// Filled by ExecuteTestcase with one entry per selected run; ValidateTest grades only
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Overwritten with new random bytes on each selected execution, not appended to.
        /// </summary>
        private List<byte> payload = new List<byte>();

        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Stop_Service runs whether or not the case is selected, so each call pairs one
        /// Start_Service with one Stop_Service. An unselected case adds no helper and later
        /// validates as NotDone.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnRet = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.getrandomData(1);
                // 0x03 is placed first and the random bytes after it, so the order of these two
                // lines fixes the byte layout handed to StartTestCase_V_1_3.
                List<Byte> payload1 = new List<Byte>() { 0x03 };
                payload1.AddRange(payload);
                
                ObjComm.StartTestCase_V_1_3(8, CoilType.OBU, SectionID.S4, false, true, payload1, false,-1, true, 0, false, false, -1);

                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.OBU, true,true, false);  //DM/s10 -> Enter Configuration Phase (Send BH, BST, SS/BCE0)
                ObjComm.Pol_UserInteractions(TestAction.Invalidate, CoilType.OBU, true,true, false); //DM/s8 -> Send Valid BCE1

                // Receives the expectation from AddStatusMsgs and the one-minute timing value;
                // Getupdatedmsgs is read only after this returns, so the capture covers whatever
                // arrived during the wait.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Wraps the captured messages for ValidateTest, tagged with the OBU coil type.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_8_2_4, CoilType.OBU));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnRet;
        }

        /// <summary>
        /// Grades the capture of the first helper. With no helper, because the case was not
        /// selected or ExecuteTestcase never ran, the case is set to NotDone with a setup hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's current TestResult after the sub-tests have been
                // added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", (int)Phases.UnKonwn);
            }
            return retValue;
        }
        //Verify validation of CE packet in Op phase
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRet = false;
            try
            {
                // testResult covers the packet check and testResult2 the termination timing;
                // testResult2 is added only when the packet was found.
                QITestResult testResult = new QITestResult("TD_8_2_8 : Verify Control Error packet", (int)Phases.OperationPhase);

                QITestResult testResult2 = new QITestResult("TD_8_2_8 : Measure T_terminate", (int)Phases.TerminationPhase);
                double Granultriggertime = 0;

                #region 

                // get Op phase
                QIPhaseControl OPPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.OperationPhase, 0, (int)Phases.OperationPhase, MsgType.Unknown);

                // Without an Operation phase, grading is handed to
                // ValidateIllegalPacketsTermination with the Control Error packet length from
                // EnumHelper.
                if (OPPhase != null)
                {
                    //get Control Error packet
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(OPPhase, MsgType.CONTROL_ERROR_PACKET2, 1);
                    // A null packet means the tester never sent the Control Error packet, so this
                    // is graded NotDone rather than FAIL.
                    if (Illegal_pkt != null)
                    {
                        // Records the packet's global index and start and stop times on the
                        // sub-result so the report can point at it.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        testResult.UpdateTestResult(TestResult.PASS);
                        testResult.UpdateTestDesc("Tester sent CE data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SEC_MILLI), (int)Phases.UnKonwn);
                        qITest.AddTest(testResult, true);

                        //Get the assertion high message occurred after illegal packet received
                        AssersionMsg FWassrt = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.ASSSERS_HIGH && x.dStartTime > Illegal_pkt.dStartTime);

                        // List.Find returns the first ASSSERS_HIGH assertion whose start is
                        // strictly later than the packet's start, so one with an equal timestamp
                        // is skipped. When one exists, T_terminate is measured against coil
                        // voltage.
                        if (FWassrt != null)
                        {
                            //Measure Tterminate with respect to coil voltage
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(testResult2, FWassrt, Illegal_pkt, ObjComm.m_MeasurementObj);

                        }
                        else
                        {
                            //TD_8_2_8:2.8.4 a) get the data for violating granularity specified in 4.3.16
                            QIMsg vcell2501 = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.VCELL2_501 && x.dStartTime > Illegal_pkt.dStartTime);
                            // With no assertion, a VCELL2_501 message after the packet is the
                            // fallback timing reference. With neither reference, termination is
                            // recorded as FAIL.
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
                        // Added on every path where the packet was found, whether the timing
                        // passed or failed.
                        qITest.AddTest(testResult2, true);
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.NotDone);
                        testResult.UpdateTestDesc("Tester unable to send CE packet,Verify the setup and rerun", (int)Phases.UnKonwn);
                        qITest.AddTest(testResult, true);
                    }

                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(testResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.CONTROL_ERROR_PACKET2));
                    qITest.AddTest(testResult, true);
                }


                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level with the test id. Sub-results added before
                // the throw stay in qITest, and the method still returns.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnRet;
        }

        /// <summary>
        /// Builds the one expectation that waitforvalidMsgs watches: a CONTROL_ERROR_PACKET2 in the
        /// Operation phase with expData false, plus the operator prompts for the received and
        /// not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            bool expData = false;
            List<StatusMessageElement> MyMessages = new List<StatusMessageElement>();

            #region 
            StatusMessageElement MyMessage1 = new StatusMessageElement(MsgType.CONTROL_ERROR_PACKET2,expData,(int)Phases.OperationPhase);
            MyMessage1.strReceivedExpData = "Tester sent CE data packet.";
            MyMessage1.strNotreceivedExpData= "Tester yet to send CE data packet, please adjust the coil!";
            MyMessages.Add(MyMessage1);
            #endregion

            StatusMessage MessagesCompleted = new StatusMessage(MyMessages, (int)Phases.OperationPhase);
            
            return MessagesCompleted;
        }

    }
}
