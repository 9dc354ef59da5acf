/*
 * Drives one compliance scenario on a primary coil and grades the captured messages.
 * ExecuteTestcase starts the service. When the test is selected, it sends a start command whose
 * additional bytes are 24 followed by UpdatePayload(24), runs the setup prompts, waits for
 * messages and stores a QIvalidationhelper. ValidateTest then takes the first helper, finds the
 * data phase, and checks that the Proprietary_Ext_1e packet is present and carries the matching
 * ID. After that it measures the termination time from a later coil-voltage-low assertion or
 * Standard1a packet. ValidateTest depends on ExecuteTestcase having stored a helper; otherwise it
 * reports NotCaptured.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_012 : iTestCase
    {
        #region "Private members" 
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Receives one helper per selected execution; validation reads only the first entry, and
        /// an empty list leads to NotCaptured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Replaced on each selected run by the bytes returned from UpdatePayload(24).
        /// </summary>
        private List<byte> payload = new List<byte> { };

       
        #endregion
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_012()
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
            // Start_Service and Stop_Service wrap the body unconditionally, so an unselected test
            // still starts and stops the service without capturing anything.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The start command's extra bytes are 24 followed by the payload; a two-byte
                // payload {a, b} yields {24, a, b}.
                payload = ObjComm.objhelper.UpdatePayload(24);
                List<byte> validdata = new List<byte> { 24 };
                validdata.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.Section00, false, AdditionalBytes: validdata);
                // The SetupStart and SetupEnd prompts complete in this order before the wait
                // begins.
                ObjComm.Pol_UserInteractions(TestAction.SetupStart, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.SetupEnd, CoilType.Primary, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSecondaryCoil, CoilType.Primary));


            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            // rv is never changed, so false is returned on every path; the result of the run is
            // carried by the stored helper.
            return rv;
        }

        public bool ValidateTest()
        {
            bool rv = false;
            // No stored helper, as after an unselected run, makes the whole test NotCaptured with
            // a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                rv = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the parent's current result once the child tests have been attached.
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
        /// Builds the child results in qITest; the returned value stays false on every path. A
        /// thrown exception is only logged, so children already added stay in place.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool rv = false;
            try
            {
                QITestResult testchild_IDPkt = new QITestResult("TD_8_2_2 : Verify Proprietary/1e packet", 1);
                QITestResult testchild_term = new QITestResult("TD_8_2_2 : Measure T_terminate");
                double terminateTime = 0;

                // Unlike the ADT variants, this search targets the data phase. If that phase is
                // missing, ValidateIllegalPacketsTermination_ID judges the run from the
                // Proprietary_Ext_1e message length.
                QIPhaseControl TargetPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Data_phase);
                if (TargetPhase != null)
                {
                    QIMsg Illegal_pkt;
                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(TargetPhase, MsgType.Proprietary_Ext_1e, 0);
                    if (Illegal_pkt != null)
                    {
                        // Records the packet's global index and timing on the child before its
                        // verdict is set.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testchild_IDPkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Takes the ID element of the packet. The verdict depends on whether its
                        // decoded value equals the integer value of Proprietary_Ext_1e.
                        QIMsgElement decoded = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ID);
                        

                        if (decoded.DecodedVal == (int)MsgType.Proprietary_Ext_1e)
                        {

                            testchild_IDPkt.UpdateTestResult(TestResult.PASS);
                            testchild_IDPkt.UpdateTestDesc("Tester sent Prop/1e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));

                            qITest.AddTest(testchild_IDPkt);

                        }
                        else
                        {
                            // A mismatch is reported as NotCaptured, and the text prints
                            // ParamValue in hexadecimal; for example, a value of 26 prints as
                            // 0x1A.
                            testchild_IDPkt.UpdateTestResult(TestResult.NotCaptured);
                            testchild_IDPkt.UpdateTestDesc("Tester sent PROP data packet is 0x" + decoded.ParamValue.ToString("X") + ", expected 0x18");
                            qITest.AddTest(testchild_IDPkt);
                        }

                        // The packet child was added in either branch above, and termination is
                        // measured regardless of the ID check. List.Find takes the first
                        // coil-voltage-low assertion strictly after the packet starts, or null.
                        AssersionMsg assmsg_Vt_idLow = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COIL_VOLTAGE_LOW && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assmsg_Vt_idLow != null)
                        {

                            // With such an assertion, T_terminate comes from the coil voltage, and
                            // the Standard1a packet is not looked at.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(testchild_term, assmsg_Vt_idLow, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {

                            //check for detach status flag 
                            QIMsg pktA = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Standard1a && x.dStartTime > Illegal_pkt.dStartTime);
                            // Otherwise the first Standard1a packet after the illegal packet is
                            // used. If there is none, the termination child is set to FAIL.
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

                        // Added only on the path where the packet was found; the missing-packet
                        // and missing-phase paths add the packet child alone.
                        qITest.AddTest(testchild_term);


                    }
                    else
                    {
                        // The phase exists but holds no Proprietary_Ext_1e packet, so the packet
                        // child is NotCaptured and no timing is measured.
                        testchild_IDPkt.UpdateTestResult(TestResult.NotCaptured);
                        testchild_IDPkt.UpdateTestDesc("Tester failed to send Proprietary packet,Verify the setup and rerun");
                        qITest.AddTest(testchild_IDPkt);
                    }

                }
                else
                {
                    //check for absence of illegal packet --Msg for pass testcase
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID( testchild_IDPkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_Ext_1e));
                    qITest.AddTest(testchild_IDPkt);
                }
            }
            catch (Exception er)
            {
                // The error log line carries the test id, so the failing case can be told apart
                // from the others.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + er);
            }
            return rv;
        }
        /// <summary>
        /// Produces the status message for waitforvalidMsgs. It has a single element for
        /// Proprietary_Ext_1e with received and not-yet-received texts, and both the element and
        /// the message take the count 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> ElementMsgs = new List<StatusMessageElement> { };
            StatusMessageElement StE = new StatusMessageElement(MsgType.Proprietary_Ext_1e, false, 1);
            StE.strReceivedExpData = "Tester sent Prop/1e data packet.";
            StE.strNotreceivedExpData = "Tester yet to send Prop/1e data packet, please adjust the coil!";
            ElementMsgs.Add(StE);
            return new StatusMessage(ElementMsgs, 1);
        }
        
    }
}
