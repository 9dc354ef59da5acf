/*
 * Runs one compliance test on a PTx coil and then grades what the tester captured. ExecuteTestcase
 * sends a message made of the 0x56 byte followed by a payload generated for that same value, waits
 * for the illegal ADT/5e packet, and appends the captured traffic to qIvalidationhelpers.
 * ValidateTest must run afterwards. It walks the first capture from the idle phase to the
 * configuration phase to the illegal packet, and adds up to three sub-results to the test's result
 * object. All tester access goes through the object from QI_TesterCommCfg.GetTesterCommCfgObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Integrated testcase and logfile
    /// </summary>
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_031 : iTestCase
    {
         /// <summary>
         /// Tester link fetched in the constructor; every send, wait, lookup and measurement in
         /// this class uses it.
         /// </summary>
         QI_TesterCommCfg m_ObjComm = null;
         TestCaseDetails testObj = null;
         /// <summary>
         /// One capture is appended per selected run; ValidateTest grades only the first.
         /// </summary>
         List<QIvalidationhelper> _qivalidation = null;
         /// <summary>
         /// Reassigned on each selected run; the initial empty list is only kept when the test is
         /// not selected.
         /// </summary>
         List<byte> payload = new List<byte>();
    
        /// <summary>
        /// Must be set before either public method runs, because both read TestId and
        /// TestResultObject from it.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
    
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
    
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
    
         
        /// <summary>
        /// The capture list starts empty rather than null, so ValidateTest can check Count safely
        /// when nothing was stored.
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_031()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
    
        /// <summary>
        /// Executes Test case 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Start and stop share the TestId string and bracket the whole method, so the service
            // is stopped on both paths.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected test stores nothing, so ValidateTest will report NoTestExecuted.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Form CONFIG ADT/5e data message.
                payload = ObjComm.objhelper.UpdatePayload(0x56);
                // The message is the 0x56 byte followed by the payload generated for that same
                // value, so both must change together.
                List<byte> msg = new List<byte> { 0x56 };
                msg.AddRange(payload);
                // The assembled message goes in last, alongside the PTx coil and the CPx section.
                ObjComm.StartTestCase_V_1_3(6, CoilType.PTx, SectionID.CPx, false, true, msg);
                ObjComm.Pol_UserInteractions(TestAction.TestBegin, CoilType.PTx);
                ObjComm.Pol_UserInteractions(TestAction.PositionCoil, CoilType.PTx);
                // Waits using the one-minute limit and the expectations from AddStatusMsgs;
                // Getupdatedmsgs then supplies the capture that is stored.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Store the results
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PointofInitialInteraction, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
    
            return retval;
        }
    
        /// <summary>
        /// Validates useage model
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retval = false;
            // An empty list means nothing was captured, because the test was either not run or not
            // selected.
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results go straight into TestResultObject, after which its current
                // TestResult is passed back to UpdateTestResult.
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NoTestExecuted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retval;
        }
    
        /// <summary>
        /// validate testcase
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
    
            try
            {
                // Sub-results are numbered 1 to 3: packet check, identification check and
                // T_terminate. All three appear only when the illegal packet is found.
                QITestResult QITestResult_19 = new QITestResult("TD_8_2_6 : Verify ADT/5e packet", 1);
                QITestResult QITestResult_21 = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult QITestResult_22 = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                double Tterm = 0;
                
                //Get Idle Phase
                QIPhaseControl Ph_Idle = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.IdlePhase);
                // Without an idle phase, only sub-result 1 is recorded, as NoTestExecuted.
                if (Ph_Idle != null)
                {
                    // After coil detect - CONGIGURATION PHASE message. 
                    QIPhaseControl Ph_config = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Ph_Idle.index, 1, MsgType.ADT_ILLEGAL_ADT_CONFIG);
                    // Here the search is for Identification_And_Configuration_Phase, as in files 030 and 029.
                    if (Ph_config != null)
                    {
                        // The configuration phase was searched from the idle phase's index for
                        // ADT_ILLEGAL_ADT_CONFIG; here the packet itself is taken from it.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Ph_config, MsgType.ADT_ILLEGAL_ADT_CONFIG);
                        if (Illegal_pkt != null)
                        {
                            // Links sub-result 1 to the packet's global index and its start and
                            // stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult_19, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // Passes on the packet's presence alone; no decoded field values are
                            // compared.
                            QITestResult_19.UpdateTestResult(TestResult.PASS);//Update misc index 
                            QITestResult_19.UpdateTestDesc("Tester sent ADT/5e data packet at " + Illegal_pkt.dStartTime.FormatTime(Units.MILLI));
                            qITest.AddTest(QITestResult_19);
    
                            // WPT has identification phase after idle
                            QIMsg idnt = ObjComm.objhelper.GetExpectedPacketfromPhase(Ph_Idle, MsgType.Identification);
                            // The identification packet is taken from the idle phase and graded
                            // into sub-result 2.
                            ObjComm.objhelper.VerifyIdentificationPacket(QITestResult_21, idnt, 1);
                            qITest.AddTest(QITestResult_21);
    
                            // TO measure Tterminate able to use QI delay msg ,used both legacy coil and QI delay message
                            AssersionMsg coilvtgdeacitve = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.ADT0_PING_COIL_DEACTIVE && x.dStartTime > Illegal_pkt.dStartTime);
                            // Find takes the first assertion in list order that starts strictly
                            // after the packet. For example, with the packet at 200 and assertions
                            // at 180 and 230, the one at 230 is used.
                            if (coilvtgdeacitve != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(QITestResult_22, coilvtgdeacitve, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                 // Used only when no coil-deactive assertion follows the packet:
                                 // the first later Qi delay message becomes the end point.
                                 QIMsg QiDelayMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QIdelaymsg && x.dStartTime > Illegal_pkt.dStartTime);
                                if (QiDelayMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(QITestResult_22, QiDelayMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // With no end event after the packet, sub-result 3 fails
                                    // without a measurement.
                                    QITestResult_22.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    QITestResult_22.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            // Sub-result 3 is added in each of the three T_terminate outcomes.
                            qITest.AddTest(QITestResult_22);
                        }
                        else
                        {
                            //update que missed ADT5E illegal phase
                            QITestResult_19.UpdateTestResult(TestResult.NoTestExecuted);//Update misc index 
                            // A configuration phase was found but held no ADT/5e packet, so the
                            // run counts as not executed.
                            QITestResult_19.UpdateTestDesc("Tester unable to send ADT/5e packet, Verify the setup and rerun");
                            qITest.AddTest(QITestResult_19);
                        }                            
                    }
                    else
                    {
                        // Called from test class verify CQ-SUB-6-PP03-ICD-18: The PIU shall reject Illegal packet by terminating power transfer after the CFG phase of QiX.1 protocol
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(QITestResult_19, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.ADT_ILLEGAL_ADT_CONFIG));
                        // Without a matching configuration phase, the helper grades termination
                        // into sub-result 1 using the ADT_ILLEGAL_ADT_CONFIG length; sub-results 2
                        // and 3 are not added.
                        qITest.AddTest(QITestResult_19);
                    }
    
                }    
                else
                {
                    // Tester unable to enter configuration ,update as no test executed, due JIG mechnical issues
                    QITestResult_19.UpdateTestResult(TestResult.NoTestExecuted);//Update misc index 
                    // No idle phase was found, so the run is reported as not executed rather than
                    // failed.
                    QITestResult_19.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                    qITest.AddTest(QITestResult_19);
                }
                
            }
            catch (Exception ex)
            {
                // The first exception ends grading. Sub-results already added remain, and the
                // exception goes only to the deferred debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Defered, testCase.TestId + " --> ValidateTest()" + ex);
            }
    
            return retval;
        }
    
        /// <summary>
        /// Add Additional status msgs
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the single expectation for waitforvalidMsgs: ADT_ILLEGAL_ADT_CONFIG keyed on
            // the decoded Length, with texts for the received and the not-yet-received cases.
            List<StatusMessageElement> slist = new List<StatusMessageElement>();
    
            StatusMessageElement s1 = new StatusMessageElement(MsgType.ADT_ILLEGAL_ADT_CONFIG, false, 1,
                                      MsgDecodedEnum.Length, null);
            s1.strReceivedExpData = "Tester sent ADT/5e data packet.";
            s1.strNotreceivedExpData = "Tester yet to send ADT/5e data packet, please adjust the coil!";
            slist.Add(s1);
            return new StatusMessage(slist);
        }
    }
}
