/*
 * Runs and grades a negative protocol test: after a target-specific handshake, the tester sends
 * three FixedIDParameter packets during power transfer, and the transmitter's replies to the
 * second and third are judged. ExecuteTestcase drives the tester through a start, two coil and
 * power-transfer interactions and a bounded wait, then stores the captured messages in a
 * QIvalidationhelper. ValidateTest later reads the first stored helper and attaches up to three
 * numbered sub-results to the test's result object. AddStatusMsgs supplies the per-packet prompts
 * shown during the wait. ExecuteTestcase must run first, because ValidateTest marks the test
 * Invalid when no capture has been stored.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using QiResultElement =   QiDataResultsModel.QITestResult;
using AppFrameWork;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// FOD2 msgs after FOD/rf
    /// 1. Tester executes a correct target-specific Qi handshake.
    /// 2. Tester transmits Fixed ID Parameter message FOD/rf, then FOD/2, then FOD/3.
    /// Expect Control Error as the response to each of the FOD2 messages; Data, No Authentication or Not Supported fails the test.
    /// </summary>
    class TD_8_3_15_TEST_PTX_CPX_NEG_S08_FOD_001:iTestCase
    {
        /// <summary>
        /// Tester connection obtained from GetTesterCommCfgObject in the constructor; every tester
        /// and helper call in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captures added by ExecuteTestcase, one per selected run; ValidateTest only ever grades
        /// the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_3_15_TEST_PTX_CPX_NEG_S08_FOD_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            
        }

        public bool ExecuteTestcase()
        {
            bool blnİsSucccss = false;
            // Start_Service and Stop_Service bracket the run whether or not the test is selected,
            // so the service is stopped even when nothing is captured.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts test 15 of section S08 on the PDD coil. The user is then taken through a
                // power transfer with a coil change on the non-PDD coil, followed by a power
                // transfer only on the PDD coil.
                ObjComm.StartTestCase_V_1_3(15, CoilType.FATpPddTxCoil, SectionID.S08, false, true);
                ObjComm.Pol_UserInteractions(TestAction.PowerTransfer_and_ChangeCoil, CoilType.FATpNonPddTxCoil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PowerTransferOnly, CoilType.FATpPddTxCoil, true, true);
                // Waits, bounded by the 10 and 180 arguments, for the three FixedIDParameter
                // packets listed by AddStatusMsgs. The next line reads whatever was captured,
                // whether or not all three arrived.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is tagged as protocol verification on the PDD coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI_tester_Protocol_Verification, CoilType.FATpPddTxCoil));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnİsSucccss;
        }

        public bool ValidateTest()
        {
            bool IsSccess = false;
            // An empty list means no selected run was captured, so the overall result is set to
            // Invalid with a setup hint instead of being graded.
            if (qIvalidationhelpers.Count > 0)
            {              
                IsSccess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies the result object's own current TestResult after the inner
                // ValidateTest has added its sub-results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return IsSccess;
        }

        /// <summary>
        /// Grades one capture into qITest. Sub-result 1 checks that three FixedIDParameter packets
        /// were sent in a row, and sub-results 2 and 3 grade the replies to the second and third.
        /// Exceptions are logged, and any sub-results already added stay on qITest.
        /// </summary>
        public bool ValidateTest(QiResultElement qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool lsCheckSucceed = false;
            try
            {

                QiResultElement _FOD1 = new QiResultElement("TD_8_3_15 : Verify the inserted sequence",1);
                QiResultElement _resfod2 = new QiResultElement("TD_8_3_15 : Verify the logged Response of FOD_02" ,2);
                QiResultElement _resfod3 = new QiResultElement("TD_8_3_15 : Verify the logged Response of FOD_03",3);

                // Looks in the power-transfer (PT_HiPower) phase for FixedIDParameter packets
                // matched by decoded Type, passing 3 as the count argument. A null phase reports
                // only sub-result 1, as Invalid.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_HiPower, MsgType.FixedIDParameter, 3, MsgDecodedEnum.Type);

                if(qIPhaseControl != null)
                {
                    QIMsg fr_msg = null; 
                    QIMsg fod2_msg = null;
                    QIMsg fod3_msg = null;
                    // The final argument picks the first, second and third FixedIDParameter of the
                    // phase, which are graded here as FOD/rf, FOD/2 and FOD/3.
                    fr_msg =ObjComm.objhelper.GetExpectedQIMessage( qIPhaseControl.qIMsgs, MsgType.FixedIDParameter, MsgDecodedEnum.Type, 1);
                    fod2_msg = ObjComm.objhelper.GetExpectedQIMessage( qIPhaseControl.qIMsgs, MsgType.FixedIDParameter, MsgDecodedEnum.Type, 2);
                    fod3_msg = ObjComm.objhelper.GetExpectedQIMessage( qIPhaseControl.qIMsgs, MsgType.FixedIDParameter, MsgDecodedEnum.Type, 3);

                    if( fr_msg != null && fod2_msg != null && fod3_msg != null)
                    {
                        List<MsgType> _missingpkts = new List<MsgType>();
                        // The sequence check runs on the whole capture rather than the phase,
                        // starting at index 0. Only the count of _missingpkts is used: an empty
                        // list makes sub-result 1 PASS, and anything else makes it Invalid.
                        var seqmsgs = ObjComm.objhelper.GetQImsgSequencefromList( qIvalidationhelper.qIMsgs, new List<MsgType>() { MsgType.FixedIDParameter, MsgType.FixedIDParameter,  MsgType.FixedIDParameter }, out _missingpkts, 0);
                        if(_missingpkts.Count == 0)
                        {
                            _FOD1.UpdateTestResult(TestResult.PASS);
                            _FOD1.UpdateTestDesc("Tester sent the seqence of QImessages i.e, FOD/rf FOD2 FOD3");
                        }
                        else
                        {
                            _FOD1.UpdateTestResult(TestResult.Invalid);
                            _FOD1.UpdateTestDesc("Tester unable to send the seqence of QImessages i.e, FOD/rf FOD2 FOD3");
                        }
                        qITest.AddTest(_FOD1); 

                        // The reply is searched among the phase's messages. Control_Error passes;
                        // Data, NoAuthentication or NotSupported fail. Any other reply type sets
                        // no result here, so sub-result 2 keeps the state its constructor gave it,
                        // while the description still names the reply.
                        var resmsg = ObjComm.objhelper.GetQImessageResponse( qIPhaseControl.qIMsgs, fod2_msg);
                        if (resmsg != null)
                        {
                            if (resmsg.msgType == MsgType.Control_Error)
                                _resfod2.UpdateTestResult(TestResult.PASS);

                            else if (resmsg.msgType == MsgType.Data || resmsg.msgType == MsgType.NoAuthentication || resmsg.msgType == MsgType.NotSupported)
                                _resfod2.UpdateTestResult(TestResult.FAIL);

                            _resfod2.UpdateTestDesc("Response for FOD/2 packet is "+ resmsg.msgType.ToString());
                            
                            // Ties the sub-result to the reply's global packet index and its start
                            // and stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_resfod2, resmsg.GlobalPktIndex, resmsg.dStartTime,resmsg.dStopTime);
                        }
                        else
                        {
                            _resfod2.UpdateTestResult(TestResult.Invalid);
                            _resfod2.UpdateTestDesc("No response was generated for FOD/2 packet, verify the setup and rerun");
                        }
                        qITest.AddTest(_resfod2);

                        // The FOD/3 reply is graded with the same rules as FOD/2 and recorded on
                        // sub-result 3.
                        var resmsg3 = ObjComm.objhelper.GetQImessageResponse( qIPhaseControl.qIMsgs, fod3_msg);
                        if (resmsg3 != null)
                        {
                            if (resmsg3.msgType == MsgType.Control_Error)
                                _resfod3.UpdateTestResult(TestResult.PASS);

                            else if (resmsg3.msgType == MsgType.Data || resmsg3.msgType == MsgType.NoAuthentication || resmsg3.msgType == MsgType.NotSupported)
                                _resfod3.UpdateTestResult(TestResult.FAIL);

                            _resfod3.UpdateTestDesc("Response for FOD/3 packet is "+ resmsg3.msgType.ToString());
                            
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_resfod3, resmsg3.GlobalPktIndex, resmsg3.dStartTime,resmsg3.dStopTime);
                        }
                        else
                        {
                            _resfod3.UpdateTestResult(TestResult.Invalid);
                            _resfod3.UpdateTestDesc("No response was generated for FOD/3 packet, verify the setup and rerun");
                        }
                        qITest.AddTest(_resfod3);
                           
                    }
                    else
                    {
                        // Only the first missing packet is reported, checked in the order FOD/rf,
                        // FOD/2, FOD/3. For example, with FOD/2 and FOD/3 both missing, only
                        // sub-result 2 is added, as Invalid.
                        if( fr_msg ==null)
                        {
                            _FOD1.UpdateTestResult(TestResult.Invalid);
                            _FOD1.UpdateTestDesc("Tester unable to send FOD/1 packet,Verify the set up and rerun");
                            qITest.AddTest(_FOD1);
                        }
                        else if( fod2_msg == null)
                        {
                            _resfod2.UpdateTestResult(TestResult.Invalid);
                            _resfod2.UpdateTestDesc("Tester unable to send FOD/2 packet,Verify the set up and rerun");
                            qITest.AddTest(_resfod2);
                        }
                        else if(fod3_msg == null)
                        {
                            _resfod3.UpdateTestResult(TestResult.Invalid);
                            _resfod3.UpdateTestDesc("Tester unable to send FOD/3 packet,Verify the set up and rerun");
                            qITest.AddTest(_resfod3);
                        }

                    }                        
                }
                else
                {
                    _FOD1.UpdateTestResult(TestResult.Invalid);
                    _FOD1.UpdateTestDesc("Tester unable to send sequnce of FOD/rf - FOD/2 - FOD/3 packets, Verify the setup and rerun");
                    qITest.AddTest(_FOD1);
                }              
                 
            }
            catch(Exception ex)
            {
                // Exceptions go only to the debug log with the test id, and the method then
                // returns normally.
                FWAppObj.FWHost.WriteToDebugLogger( DebugModeType.Debug_all, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return lsCheckSucceed;
        }
        /// <summary>
        /// Lists FixedIDParameter packets 1 to 3, each with prompt text for the received and
        /// not-yet-received states. The 3 passed to StatusMessage matches the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _elelist = new List<StatusMessageElement>();
            StatusMessageElement Elemnet = new StatusMessageElement(MsgType.FixedIDParameter, false, 1);
            Elemnet.strReceivedExpData = "Tester sent FOD/rf data packet.";
            Elemnet.strNotreceivedExpData = "Tester yet to send FOD/rf data packet, please adjust the coil!";
            _elelist.Add(Elemnet);
            StatusMessageElement Elemnet2 = new StatusMessageElement(MsgType.FixedIDParameter, false, 2);
            Elemnet2.strReceivedExpData = "Tester sent FOD/2 data packet.";
            Elemnet2.strNotreceivedExpData = "Tester yet to send FOD/2 data packet, please adjust the coil!";
            _elelist.Add(Elemnet2);
            StatusMessageElement Elemnet3 = new StatusMessageElement(MsgType.FixedIDParameter, false, 3);
            Elemnet3.strReceivedExpData = "Tester sent FOD/3 data packet";
            Elemnet3.strNotreceivedExpData = "Tester yet send FOD/3 data packet, please adjust the coil!";
            _elelist.Add(Elemnet3);
            StatusMessage sMsg = new StatusMessage(_elelist, 3);
            return sMsg;
        }
    }
}
