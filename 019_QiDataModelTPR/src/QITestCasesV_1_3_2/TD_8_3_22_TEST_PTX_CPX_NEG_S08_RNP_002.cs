/*
 * Runs and grades a negative test in which one randomly chosen reserved packet is sent during
 * power transfer and the transmitter's reply is checked. ExecuteTestcase chooses the type, sends
 * it with its payload through the tester, walks the user through the coil interactions, waits, and
 * keeps the capture. ValidateTest locates the packet right after a ReceivedPowerReport and records
 * two sub-results: one for the packet and one for its reply. The reserved field carries the chosen
 * type between these calls, so ExecuteTestcase has to run first.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System.Linq;
using QiResultElement = QiDataResultsModel.QITestResult;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Reserved packets
    /// 1. Tester executes Qi handshake and starts Power transfer.
    /// 2. Tester sends a random reserved data packet next to an SRQ/rpr packet.
    /// 3. Expect Control Error as the response; Data, No Authentication or Not Supported fails the test.
    /// </summary>
    class TD_8_3_22_TEST_PTX_CPX_NEG_S08_RNP_002 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Empty until a selected ExecuteTestcase run assigns it. Both AddStatusMsgs and validation
        /// read its first element, which throws while the list is empty.
        /// </summary>
        List<MsgType> reserved = new List<MsgType>();


        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_3_22_TEST_PTX_CPX_NEG_S08_RNP_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase( )
        {
            bool blnİsSucccss = false;
            // The service is started and later stopped regardless of selection, so an unselected
            // case still releases it.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The single random reserved type drives the packet sent, the status prompt and
                // the search in validation.
                reserved = ObjComm.objhelper.getRandomReservedPacket(1);
                List<byte> bytlst = new List<byte>();
                bytlst.Add((byte)reserved.First());
                // The packet is laid out as the type byte followed by the payload UpdatePayload
                // builds for that type, and is passed to test 22 of section S08.
                bytlst.AddRange(ObjComm.objhelper.UpdatePayload((byte)reserved.First()));
                ObjComm.StartTestCase_V_1_3(22, CoilType.FATpPddTxCoil, SectionID.S08, false, true, bytlst);
                ObjComm.Pol_UserInteractions(TestAction.PowerTransfer_and_ChangeCoil, CoilType.FATpNonPddTxCoil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PowerTransferOnly, CoilType.FATpPddTxCoil, true, true);
                // The wait is bounded by _1_MinutesDelay. The capture is stored afterwards whether
                // or not the packet was seen.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI_tester_Protocol_Verification, CoilType.FATpPddTxCoil));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnİsSucccss;
        }

        public bool ValidateTest( )
        {
            bool IsSccess = false;
            if (qIvalidationhelpers.Count > 0)
            {
                IsSccess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return IsSccess;
        }

        public bool ValidateTest(QiResultElement qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool lsCheckSucceed = false;
            try
            {

                QiResultElement _rpr = new QiResultElement("TD_8_3_22 : Verify Reserved packet",1);
                QiResultElement _resfod2 = new QiResultElement("TD_8_3_22 : Verify Response of Reserved packet" ,2);
                QIMsg resM = null;
                // Among all messages of the chosen type, the first whose preceding
                // ReceivedPowerReport has Type_DP decoded as 2 is chosen. A missing report or null
                // element simply moves on to the next candidate.
                var rres_msgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == reserved.First());               
                foreach(var item in rres_msgs)
                {
                    var srq_rpr = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.ReceivedPowerReport, MsgCategory.PowerControl, 0, item.iMsgInd);
                    if(srq_rpr?.msgType == MsgType.ReceivedPowerReport)
                    {   
                        var ele = ObjComm.objhelper.GetQIdecodedElement(srq_rpr.iMsgElements, MsgDecodedEnum.Type_DP);
                        if(ele?.DecodedVal == 2 )
                        {
                            resM = item;
                            break;
                        }
                    }
                }
                if(resM !=null)
                {
                    _rpr.UpdateTestResult(TestResult.PASS);
                    _rpr.UpdateTestDesc("Tester sent Reserved data packet at " + StaticHelpers.FormatTime(resM.dStartTime, Units.mS));
                    // Same lookup as in the loop, used here only to pick the wording added to
                    // sub-result 1's description.
                    var prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.ReceivedPowerReport, MsgCategory.PowerControl, 0, resM.iMsgInd);
                    if(prevmsg.msgType == MsgType.ReceivedPowerReport)
                        _rpr.UpdateTestDesc("Reserved data packet is sent next immediate to SRQ/rpr packet");
                    else
                        _rpr.UpdateTestDesc("Reserved data packet is not sent next immediate to SRQ/rpr packet");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(_rpr, resM.GlobalPktIndex, resM.dStartTime, resM.dStopTime);
                    qITest.AddTest(_rpr);

                    // Grading of the reply found in the full capture: Control_Error is PASS; Data,
                    // NoAuthentication or NotSupported is FAIL; anything else is Invalid. No reply
                    // at all is also Invalid.
                    var resmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, resM);
                    if (resmsg != null)
                    {
                        
                        if (resmsg.msgType == MsgType.Control_Error)
                            _resfod2.UpdateTestResult(TestResult.PASS);
                        else if (resmsg.msgType == MsgType.Data || resmsg.msgType == MsgType.NoAuthentication || resmsg.msgType == MsgType.NotSupported)
                            _resfod2.UpdateTestResult(TestResult.FAIL);
                        else
                            _resfod2.UpdateTestResult(TestResult.Invalid);
                        _resfod2.UpdateTestDesc("Response for Reserved packet is "+ resmsg.msgType.ToString());
                        
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_resfod2, resmsg.GlobalPktIndex, resmsg.dStartTime,resmsg.dStopTime);
                    }
                    else
                    {
                        _resfod2.UpdateTestResult(TestResult.Invalid);
                        _resfod2.UpdateTestDesc("No response was generated for Reserved packet, verify the setup and rerun");
                    }
                    qITest.AddTest(_resfod2);
                }
                else
                {
                    _rpr.UpdateTestDesc("Could not find Reserved data packet next immediate to SRQ/rpr packet");
                    _rpr.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(_rpr);
                }
                 
            }
            catch(Exception ex)
            {
                // Any exception is written to the debug log with the test id and is not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger( DebugModeType.Debug_all, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return lsCheckSucceed;
        }
        /// <summary>
        /// Returns one status element for the chosen reserved type. It relies on reserved already
        /// being set, since First() throws on an empty list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _elelist = new List<StatusMessageElement>();
            StatusMessageElement Elemnet = new StatusMessageElement(reserved.First(), false, 1);
            Elemnet.strReceivedExpData = string.Format("Tester sent {0} data packet.",reserved.First());
            Elemnet.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", reserved.First());
            _elelist.Add(Elemnet);
            StatusMessage sMsg = new StatusMessage(_elelist, 1);
            return sMsg;

        }
    }
}
