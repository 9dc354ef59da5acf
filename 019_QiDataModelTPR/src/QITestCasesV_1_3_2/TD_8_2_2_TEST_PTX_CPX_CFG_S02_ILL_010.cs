/*
 * Runs one compliance scenario against a tester over a primary coil, then grades the captured
 * traffic. ExecuteTestcase starts the service. Only when the test is selected, it sends a start
 * command carrying 22 plus the bytes from UpdatePayload(22), steps through the setup prompts,
 * waits for messages and stores one QIvalidationhelper built from what was captured. ValidateTest
 * later reads the first stored helper, looks for the ADT/1e packet in the identification and
 * configuration phase, and adds child results for that packet and for the termination time.
 * ExecuteTestcase must run first; otherwise validation finds no helper and reports NotCaptured.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_010 : iTestCase
    {
        #region "Private members" 
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one helper on each selected run, and ValidateTest reads only the
        /// entry at index 0. An empty list means nothing was captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Overwritten on each selected run with the bytes from UpdatePayload(22), which become the
        /// tail of the start command's additional bytes.
        /// </summary>
        private List<byte> payload = new List<byte> { }; 
        #endregion
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_010() 
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { 
            get { return m_ObjComm; } 
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
       

        public bool ExecuteTestcase()
        {
            bool rv = false;
            // The service is started here and stopped at the end whether or not the test is
            // selected, so an unselected run opens and closes it but stores no helper.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The additional bytes are the value 22 followed by the returned payload; for
                // example, a payload of {a, b} gives {22, a, b}.
                payload = ObjComm.objhelper.UpdatePayload(22);
                List<byte> validdata = new List<byte> { 22 };
                validdata.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.Section00, false, AdditionalBytes: validdata);
                // SetupStart and then SetupEnd run in that order, and the message wait below
                // begins only after both calls return.
                ObjComm.Pol_UserInteractions(TestAction.SetupStart, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.SetupEnd, CoilType.Primary, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSecondaryCoil, CoilType.Primary));


            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            // rv is never assigned, so this method returns false on every path; the run's outcome
            // is carried by the stored helper.
            return rv;
        }

        public bool ValidateTest()
        {
            bool rv = false;
            // An empty list, such as after an unselected run, forces the parent result to
            // NotCaptured with a prompt to rerun.
            if (qIvalidationhelpers.Count > 0)
            {
                rv = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the parent currently holds after the child tests have been
                // added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCaptured);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return rv;
        }
        /// <summary>
        /// Adds child results to qITest and returns false on every path. Exceptions are logged
        /// rather than rethrown, so children added before a failure remain in qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool rv = false;
            try
            {
                QITestResult testchild_IDPkt = new QITestResult("TD_8_2_2 : Verify Auxiliary Data 1 Even packet", 1);
                QITestResult testchild_term = new QITestResult("TD_8_2_2 : Measure T_terminate");
                double terminateTime = 0;

                QIPhaseControl TargetPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                // If the identification and configuration phase is found, the first ADT/1e packet
                // in it is graded. If it is not found, ValidateIllegalPacketsTermination_ID judges
                // the run using the ADT/1e message length and fills testchild_IDPkt.
                if (TargetPhase != null)
                {
                    QIMsg Illegal_pkt;
                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(TargetPhase, MsgType.AuxilliaryData_1e, 0);
                    if (Illegal_pkt != null)
                    {
                        // Copies the packet's global index and start and stop times onto the
                        // child. The packet's presence alone marks it PASS; its contents are not
                        // checked.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testchild_IDPkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                            testchild_IDPkt.UpdateTestResult(TestResult.PASS);
                            testchild_IDPkt.UpdateTestDesc("Tester sent ADT/1e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));

                            qITest.AddTest(testchild_IDPkt);

                        // List.Find returns the first match or null, so only the earliest
                        // coil-voltage-low assertion strictly after the packet's start counts. An
                        // assertion at the same start time is ignored.
                        AssersionMsg assmsg_Vt_idLow = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COIL_VOLTAGE_LOW && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assmsg_Vt_idLow != null)
                        {

                            // When that assertion exists, T_terminate is measured from it and the
                            // Standard1a fallback is not consulted.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(testchild_term, assmsg_Vt_idLow, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {

                            //check for detach status flag 
                            QIMsg pktA = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Standard1a && x.dStartTime > Illegal_pkt.dStartTime);
                            // Fallback: the first Standard1a packet after the illegal packet
                            // measures T_terminate. With neither that packet nor the assertion,
                            // the termination child fails outright.
                            if (pktA != null)
                            {
                                ObjComm.objhelper.GetT_terminate(testchild_term, pktA, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                testchild_term.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                testchild_term.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        // The termination child is added only when the illegal packet was found;
                        // the other branches add just the packet child.
                        qITest.AddTest(testchild_term);


                    }
                    else
                    {
                        // A phase found without the packet gives NotCaptured rather than FAIL, and
                        // no termination time is measured.
                        testchild_IDPkt.UpdateTestResult(TestResult.NotCaptured);
                        testchild_IDPkt.UpdateTestDesc("Tester failed to send ADT/1e packet,Verify the setup and rerun");
                        qITest.AddTest(testchild_IDPkt);
                    }

                }
                else
                {
                    //check for absence of illegal packet --Msg for pass testcase
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID( testchild_IDPkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.AuxilliaryData_1e));
                    qITest.AddTest(testchild_IDPkt);
                }
            }
            catch (Exception er)
            {
                // Logs the test id and the exception to the debug logger, and the method still
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + er);
            }
            return rv;
        }
        /// <summary>
        /// Builds the status message that ExecuteTestcase passes to waitforvalidMsgs. It has a
        /// single ADT/1e element with the texts for when that packet is received and when it is not
        /// yet received, and the element and the message are both constructed with the count 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> ElementMsgs = new List<StatusMessageElement> { };
            StatusMessageElement StE = new StatusMessageElement(MsgType.AuxilliaryData_1e, false, 1);
            StE.strReceivedExpData = "Tester sent ADT/1e data packet.";
            StE.strNotreceivedExpData = "Tester yet to send ADT/1e data packet, please adjust the coil!";
            ElementMsgs.Add(StE);
            return new StatusMessage(ElementMsgs, 1);
        }
        
    }
}
