/*
 * Drives one compliance scenario on a primary coil and grades the captured traffic.
 * ExecuteTestcase starts the service. When the test is selected, it sends a start command carrying
 * 25 followed by UpdatePayload(25), handles the setup prompts, waits for messages and stores a
 * QIvalidationhelper. ValidateTest uses the first stored helper to locate the data phase and the
 * Proprietary_Ext_1o packet, and verifies that the packet's decoded ID matches. It then measures
 * the termination time from a later coil-voltage-low assertion or Standard1a packet. Without a
 * prior selected execution there is no helper, and the result is NotCaptured.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_013 : iTestCase
    {
        #region "Private members" 
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Gains one helper per selected run; only index 0 is validated, and an empty list yields
        /// NotCaptured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Overwritten on each selected run by UpdatePayload(25), then appended after 25 in the
        /// start command.
        /// </summary>
        private List<byte> payload = new List<byte> { };  
        #endregion
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_013() //TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_013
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
            // The service is opened and closed whether or not the test is selected; only a
            // selected run captures messages.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The additional bytes become 25 followed by the payload; for example {a, b}
                // becomes {25, a, b}.
                payload = ObjComm.objhelper.UpdatePayload(25);
                List<byte> validdata = new List<byte> { 25 };
                validdata.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.Section00, false, AdditionalBytes:validdata);
                // Both setup interactions finish, SetupStart first and SetupEnd second, before the
                // message wait starts.
                ObjComm.Pol_UserInteractions(TestAction.SetupStart, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.SetupEnd, CoilType.Primary, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSecondaryCoil, CoilType.Primary));


            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            // rv is never set, so false is returned on every path; the outcome is carried by the
            // stored helper.
            return rv;
        }

        public bool ValidateTest()
        {
            bool rv = false;
            // An empty helper list, for example after an unselected run, marks the test
            // NotCaptured with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                rv = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the parent's own current result after the children have been added.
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
        /// Adds the packet and termination children to qITest and returns false on every path. A
        /// caught exception is logged, and any children added before it remain.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool rv = false;
            try
            {
                QITestResult testchild_IDPkt = new QITestResult("TD_8_2_2 : Verify Proprietary/1o packet", 1);
                QITestResult testchild_term = new QITestResult("TD_8_2_2 : Measure T_terminate");
                double terminateTime = 0;

                QIPhaseControl TargetPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Data_phase);
                // When the data phase is missing, ValidateIllegalPacketsTermination_ID judges the
                // run from the Proprietary_Ext_1o message length instead.
                if (TargetPhase != null)
                {
                    QIMsg Illegal_pkt;
                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(TargetPhase, MsgType.Proprietary_Ext_1o, 0);
                    if (Illegal_pkt != null)
                    {
                        // The ID element is decoded before the timing is mapped, but the verdict
                        // uses only its decoded value, compared with the integer value of
                        // Proprietary_Ext_1o.
                        QIMsgElement decoded = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ID);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testchild_IDPkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        if (decoded.DecodedVal == (int)MsgType.Proprietary_Ext_1o)
                        {

                            testchild_IDPkt.UpdateTestResult(TestResult.PASS);
                            testchild_IDPkt.UpdateTestDesc("Tester sent Prop/1o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));

                            qITest.AddTest(testchild_IDPkt);

                        }
                        else
                        {
                            // On a mismatch the child is NotCaptured, and ParamValue is printed in
                            // hexadecimal; for example, 26 appears as 1A.
                            testchild_IDPkt.UpdateTestResult(TestResult.NotCaptured);
                            testchild_IDPkt.UpdateTestDesc("Tester sent PROP data packet 0xis " + decoded.ParamValue.ToString("X") + ", expected 0x19");
                            qITest.AddTest(testchild_IDPkt);
                        }

                        // Termination is measured whether or not the ID matched. Find returns the
                        // earliest coil-voltage-low assertion whose start is strictly later than
                        // the packet's start, or null.
                        AssersionMsg assmsg_Vt_idLow = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COIL_VOLTAGE_LOW && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assmsg_Vt_idLow != null)
                        {

                            // When such an assertion exists, it alone gives T_terminate.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(testchild_term, assmsg_Vt_idLow, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {

                            //check for detach status flag 
                            QIMsg pktA = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Standard1a && x.dStartTime > Illegal_pkt.dStartTime);
                            // The fallback is the first Standard1a packet after the illegal
                            // packet. Without it, the termination child fails with the detach
                            // message.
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

                        // This child is added only when the packet was found.
                        qITest.AddTest(testchild_term);


                    }
                    else
                    {
                        // A data phase without the packet gives NotCaptured, and no termination
                        // time is measured.
                        testchild_IDPkt.UpdateTestResult(TestResult.NotCaptured);
                        testchild_IDPkt.UpdateTestDesc("Tester failed to send Proprietary packet,Verify the setup and rerun");
                        qITest.AddTest(testchild_IDPkt);
                    }

                }
                else
                {
                    //check for absence of illegal packet --Msg for pass testcase
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID( testchild_IDPkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_Ext_1o));
                    qITest.AddTest(testchild_IDPkt);
                }
            }
            catch (Exception er)
            {
                // Logs the test id and the exception text; the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + er);
            }
            return rv;
        }
        /// <summary>
        /// Supplies the status message for the wait in ExecuteTestcase: a single Proprietary_Ext_1o
        /// element with received and not-yet-received texts, and a count of 1 on both the element
        /// and the message.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> ElementMsgs = new List<StatusMessageElement> { };
            StatusMessageElement StE = new StatusMessageElement(MsgType.Proprietary_Ext_1o, false, 1);
            StE.strReceivedExpData = "Tester sent Prop/1o data packet.";
            StE.strNotreceivedExpData = "Tester yet to send Prop/1o data packet, please adjust the coil!";
            ElementMsgs.Add(StE);
            return new StatusMessage(ElementMsgs, 1);
        }
        
    }
}
