/*
 * Runs one compliance scenario on a primary coil and grades the captured messages. ExecuteTestcase
 * starts the service. When the test is selected, it sends a start command with 39 followed by
 * UpdatePayload(39), runs the setup prompts, waits and stores a QIvalidationhelper. ValidateTest
 * reads the first helper, finds the identification and configuration phase, and grades the first
 * AuxilDataTransport packet in it. It then measures the termination time from a later
 * coil-voltage-low assertion or Standard1a packet. ExecuteTestcase must have stored a helper
 * first, or the result is NotCaptured.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_018 : iTestCase
    {
        #region "Private members" 
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One helper is appended per selected run; ValidateTest looks only at index 0, and an
        /// empty list yields NotCaptured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Replaced on each selected run by the bytes from UpdatePayload(39).
        /// </summary>
        private List<byte> payload = new List<byte> { };

       
    #endregion
    public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_018()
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
            // Start and stop wrap the body unconditionally, so an unselected run changes nothing
            // but the service state.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The extra bytes are 39 followed by the payload; for example {a, b} gives {39, a,
                // b}.
                payload = ObjComm.objhelper.UpdatePayload(39);
                List<byte> validdata = new List<byte> { 39 };
                validdata.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.Section00, false, AdditionalBytes:validdata);
                // SetupStart runs and then SetupEnd, and both return before the wait begins.
                ObjComm.Pol_UserInteractions(TestAction.SetupStart, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.SetupEnd, CoilType.Primary, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSecondaryCoil, CoilType.Primary));


            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            // Always false, since rv is never assigned; the outcome is carried by the stored
            // helper.
            return rv;
        }

        public bool ValidateTest()
        {
            bool rv = false;
            // With no helper, for example after an unselected run, the test becomes NotCaptured
            // with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                rv = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the parent's current result after the children have been added.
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
        /// Adds children to qITest and returns false on every path. Exceptions are logged, and
        /// children added before one is thrown remain.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool rv = false;
            try
            {
                QITestResult testchild_IDPkt = new QITestResult("TD_8_2_2 : Verify ADT/2o packet", 1);
                QITestResult testchild_term = new QITestResult("TD_8_2_2 : Measure T_terminate");
                double terminateTime = 0;

                QIPhaseControl TargetPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                // If the identification and configuration phase is absent,
                // ValidateIllegalPacketsTermination_ID judges the run from the AuxilDataTransport
                // message length.
                if (TargetPhase != null)
                {
                    QIMsg Illegal_pkt;
                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(TargetPhase, MsgType.AuxilDataTransport, 0);
                    if (Illegal_pkt != null)
                    {
                        // Maps the packet's index and timing onto the child. Presence alone yields
                        // PASS, and the packet's contents are not checked.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testchild_IDPkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                            testchild_IDPkt.UpdateTestResult(TestResult.PASS);
                            testchild_IDPkt.UpdateTestDesc("Tester sent ADT/2o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));

                            qITest.AddTest(testchild_IDPkt);

                        // Find picks the first coil-voltage-low assertion that starts strictly
                        // after the packet, or null.
                        AssersionMsg assmsg_Vt_idLow = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COIL_VOLTAGE_LOW && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assmsg_Vt_idLow != null)
                        {

                            // With that assertion, T_terminate is taken from the coil voltage, and
                            // the Standard1a packet is not consulted.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(testchild_term, assmsg_Vt_idLow, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {

                            //check for detach status flag 
                            QIMsg pktA = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Standard1a && x.dStartTime > Illegal_pkt.dStartTime);
                            // Otherwise the first later Standard1a packet is used. With neither,
                            // the termination child fails.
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

                        // Added only when the packet was found; the other paths report only the
                        // packet child.
                        qITest.AddTest(testchild_term);


                    }
                    else
                    {
                        // A missing packet in the phase gives NotCaptured, and no timing is
                        // measured.
                        testchild_IDPkt.UpdateTestResult(TestResult.NotCaptured);
                        testchild_IDPkt.UpdateTestDesc("Tester failed to send Auxiliary Data Transport packet,Verify the setup and rerun");
                        qITest.AddTest(testchild_IDPkt);
                    }

                }
                else
                {
                    //check for absence of illegal packet --Msg for pass testcase
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID( testchild_IDPkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.AuxilDataTransport));
                    qITest.AddTest(testchild_IDPkt);
                }
            }
            catch (Exception er)
            {
                // Logs the test id and the exception; false is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + er);
            }
            return rv;
        }
        /// <summary>
        /// Builds the status message passed to waitforvalidMsgs: a single AuxilDataTransport
        /// element with received and not-yet-received texts, and a count of 1 on both the element
        /// and the message.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> ElementMsgs = new List<StatusMessageElement> { };
            StatusMessageElement StE = new StatusMessageElement(MsgType.AuxilDataTransport, false, 1);
            StE.strReceivedExpData = "Tester sent ADT/2o data packet.";
            StE.strNotreceivedExpData = "Tester yet to send ADT/2o data packet, please adjust the coil!";
            ElementMsgs.Add(StE);
            return new StatusMessage(ElementMsgs, 1);
        }
        
    }
}
