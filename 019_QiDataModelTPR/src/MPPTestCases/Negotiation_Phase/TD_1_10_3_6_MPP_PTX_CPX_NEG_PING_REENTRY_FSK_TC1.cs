/*
 * Runs and grades one MPP negotiation-phase compliance case against a BSUT through the tester
 * link. ExecuteTestcase starts the tester service, places and removes coils, waits for messages
 * and stores the capture as one QIvalidationhelper in the shared list. ValidateTest must run
 * afterwards: it reads that list and hands the helper to ValidateSubtest. ValidateSubtest follows
 * the captured phases in order (identification, negotiation, ping, a second identification, a
 * second negotiation, power transfer and ping again) and records up to eight QITestResult items.
 * All three methods return false, so outcomes are carried only by the result objects.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// Implements iTestCase. testCase starts null and both ExecuteTestcase and ValidateTest
    /// dereference it, so the runner must set it before calling either method.
    /// </summary>
    public class TD_1_10_3_6_MPP_PTX_CPX_NEG_PING_REENTRY_FSK_TC1 : iTestCase
    {
        /// <summary>
        /// TD 1.10.3.6, QI-WPC-DLD-V2.6.1_2025.11
        /// PTx sends MPP-ACK FSK response to CPx NEG when it reenters ping phase on ExitTo_Ping.
        /// CPx IUT FSK: Requested value = 1, tolerance = +-10%
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Created once in the constructor and never cleared in this class. Each ExecuteTestcase
        /// run that passes the selection check appends one more helper, and ValidateTest reads only
        /// the one at the Test_1 position.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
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
        public TD_1_10_3_6_MPP_PTX_CPX_NEG_PING_REENTRY_FSK_TC1()
        {
            // The comm object comes from a static accessor. The ObjComm setter can later replace
            // it, and every tester call in this class goes through that property.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// To implement all necessary procedure steps to be performed
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // Nothing assigns true to this flag, so the method always returns false. Callers learn
            // the outcome only from the stored helper and the result object.
            bool msgFound = false;
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case still starts and stops the service but stores no helper.
            // ValidateTest then finds an empty list and reports NotCompleted.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Currently Testing with Rx32
                CoilType _pwrCoilId = CoilType.Rx32;
                //Set MPP_TestCase based on the coil MPP coil sensors Rx32
                ObjComm.startTestCase_MPP(6, _pwrCoilId, AppFrameWork.MPP_TestCase_Phase.MPP_TCase_Negotiation);
               //Trigger TLowPowerExit
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.UserDefined1);
                //Remove MPP Coil
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, _pwrCoilId);
                //Wait for MPP_Coil Negotiation to Pass
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Snapshots the decoded messages into a helper tagged with Test_1 and the Rx32
                // coil. This helper is the only input ValidateSubtest receives.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Test_1, _pwrCoilId));
            }
            // Stop_Service runs whether or not the case was selected, so each Start_Service above
            // is paired with a stop on the normal path.
            ObjComm.Stop_Service(testCase.TestId);
            return msgFound;
        }
        /// <summary>
        /// Implement validation procedure steps to be performed
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool msgFound = false;
            // A non-empty list means ExecuteTestcase captured at least once. An empty list, as
            // after an unselected run, takes the else branch.
            if (_qivalidation.Count > 0)
            {
                // The list position is the integer value of ComplianceSubtestEnum.Test_1. The
                // helper must therefore have been added at that position, or the indexer throws
                // ArgumentOutOfRangeException.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[(int)ComplianceSubtestEnum.Test_1]);
                // Passes the result object's own current TestResult back into UpdateTestResult
                // after ValidateSubtest has added its items to that object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reports the whole case as NotCompleted without running any sub-item checks.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }
            return msgFound;
        }
        // Test item descriptions and details
        // ID: 1_10_3_6c, Q: 159, TRef: 1.2.1, TDCat: Test, Ver: 1
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Like the other two methods, this one returns false on every path, including after an
            // exception.
            bool msgFound = false;
            try
            {
                //==[Common declarations]==//
                QITestResult _Item1 = new QITestResult("TD_1_10_3_6 : Verify Major and Minor versions and Ext field", 1);
                QITestResult _Item2 = new QITestResult("TD_1_10_3_6 : Verify XID selector and restricted bit", 2);
                QITestResult _Item3 = new QITestResult("TD_1_10_3_6 : Verify GET request for PTx XID and its response", 3);
                QITestResult _Item4 = new QITestResult("TD_1_10_3_6 : Verify BSUT entering ping phase", 4);
                QITestResult _Item5 = new QITestResult("TD_1_10_3_6 : Verify MPP 512 cycle", 5);
                QITestResult _Item6 = new QITestResult("TD_1_10_3_6 : Verify SRQ/freq sel and its response",6 );
                QITestResult _Item7 = new QITestResult("TD_1_10_3_6 : Verify SRQ/en and its response",6 );
                QITestResult _Item8 = new QITestResult("TD_1_10_3_6 : Verify EPT/rep",7 );

                //==[Items]==//
                //** Identification ** //
                //Check if Ident phase exists
                QIPhaseControl _qIPhase_ID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase,0,0);
                // With no identification phase, none of the later phases are searched. Only item 1
                // is added, with a communication failure note.
                if (_qIPhase_ID != null)
                {
                    //--> Step 3
                    //Check Ident packet exists                    
                    QIMsg _qImsgIdent = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_qIPhase_ID.qIMsgs, MsgType.AnalogPing_FoD_Identification,MsgDecodedEnum.Decoded_AnalogPing_FoD_Identification);
                    // The ident packet is matched by both message type and decoded kind. Item 1 is
                    // verified against it with the literal argument given here.
                    if (_qImsgIdent != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(_Item1, _qImsgIdent, 2);
                    }
                    else
                    {
                        _Item1.UpdateTestResult(TestResult.NotCompleted);
                        _Item1.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                    }
                    // Item 1 is added whether the packet was verified or marked NotCompleted. Item
                    // 2 below follows the same pattern.
                    testobj.AddTest(_Item1);

                    //-->Step 4
                    //Check XID packet exists                    
                    QIMsg qImsgXID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(_qIPhase_ID.qIMsgs, MsgType.ExtendedAnalogPing_FoD_Identification, MsgDecodedEnum.Decoded_ExtendedAnalogPing_FoD_Identification);
                    if (qImsgXID != null)
                    {
                        //Verify the contents                        
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(_Item2, qImsgXID, 254);
                    }
                    else
                    {
                        _Item2.UpdateTestResult(TestResult.NotCompleted);
                        _Item2.UpdateTestDesc("XID packet was not sent. Verify setup and rerun.");
                    }
                    testobj.AddTest(_Item2);

                    //** Negotiation ** //                    
                    //Check Negotiation phase exists
                    QIPhaseControl _qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase,_qIPhase_ID.index,0);
                    if (_qIPhase_Neg != null)
                    {
                        //-->Step 5
                        //Check if negotiation phase initiated by Get_PTX_XID
                        QIMsg _qImsgGetXID = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(_qIPhase_Neg.qIMsgs, MsgType.ControlByte, MsgDecodedEnum.Decoded_Get_PTX_XID,0,-1);
                        if (_qImsgGetXID != null)
                        {
                            QIMsg _resp = ObjComm.obj_MPPhelper.GetQImessageResponse(_qIPhase_Neg.qIMsgs, _qImsgGetXID, MsgDecodedEnum.Decoded_ACK);
                            // Both conditions are needed: a decoded ACK must exist and must have
                            // come as a PTx ACK byte. Otherwise item 3 becomes NotCompleted and
                            // steps 6 to 9 are skipped.
                            if (_resp != null && _resp.msgType== MsgType.AckBytePTX)
                            {
                                _Item3.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_Item3, _resp, String.Format("Tester sent {0} at {1}", _resp.msgType, StaticHelpers.FormatTime(_resp.dStartTime)));
                                testobj.AddTest(_Item3);

                                //-->Step 6
                                //Check BSUT enters Ping after Get_PTX_XID
                                QIPhaseControl _qIPhase_ping =  ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, _qIPhase_Neg.index);
                                if (_qIPhase_ping != null)
                                {
                                    _Item4.UpdateTestResult(TestResult.PASS);
                                    // First() throws on an empty message list. The catch below
                                    // would log that, and the items already added would stay on
                                    // testobj.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_Item4,_qIPhase_ping.qIMsgs.First(), "BSUT entered ping phase at "+StaticHelpers.FormatTime(_qIPhase_ping.qIMsgs.First().dStartTime)+".");
                                    testobj.AddTest(_Item4);

                                    //-->Step 7
                                    //Check BSUT enters identification phase after Ping phase                        
                                    QIPhaseControl _qIPhase_ID1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, _qIPhase_ping.index);
                                    if (_qIPhase_ID1 != null)
                                    {
                                        //Decoded message for ACK
                                        QIMsg _respackFSK = ObjComm.obj_MPPhelper.GetQImessageResponse(_qIPhase_ID1.qIMsgs, MsgType.AckBitPTX, 0);
                                        if (_respackFSK != null)
                                        {
                                            // MPP ACK FSK response found, now verify parameters
                                            if (_respackFSK.msgType == MsgType.MPPpulseSeq)
                                            {
                                                // Maps the response time, formatted in microseconds,
                                                // into item 5 before the pass or fail decision, so
                                                // both outcomes carry it.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_Item5, _respackFSK, "PTx sent MPP-ACK response at "+ StaticHelpers.FormatTime(_respackFSK.dStartTime, Units.MICRO) + ".");
                                                //Get FOP message after last MPPfskMessage
                                                QIPhaseControl _qiNextPhase = QIPktData.QIPhaseControl.Find(x => x.index > _qIPhase_ID1.index);
                                               // Looks for a firmware assertion message tied to the
                                               // ACK pulse sequence, using the firmware assertions
                                               // and the second identification phase's messages.
                                               AssersionMsg _fopmsg= ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(_respackFSK, QIPktData.FWassersionMsgs, _qIPhase_ID1.qIMsgs, _qiNextPhase);
                                                if(_fopmsg != null)
                                                {
                                                    //Check in 512Bits range
                                                    if (_fopmsg.F_switchingCycle == 0)
                                                    {
                                                        _Item5.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_Item5, _respackFSK, "Measured one bit length in the MPP-ACK response is in 512 range.");
                                                    }
                                                    else
                                                    {
                                                        _Item5.UpdateTestResult(TestResult.FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_Item5, _respackFSK, "Measured one bit length in the MPP-ACK response is not in 512 range.");
                                                    }
                                                }
                                                else
                                                {
                                                    // No matching assertion message means timing could
                                                    // not be measured, so the item is NotCompleted
                                                    // rather than FAIL.
                                                    _Item5.UpdateTestResult(TestResult.NotCompleted);
                                                    _Item5.UpdateTestDesc("Frequency data packet was not found in 128KHz sequence");
                                                }
                                               
                                            }
                                            else
                                            {
                                                _Item5.UpdateTestResult(TestResult.NotCompleted);
                                                _Item5.UpdateTestDesc("MPP-ACK response was not found. Verify setup and rerun.");
                                               
                                            }
                                            testobj.AddTest(_Item5);
                                        }
                                        else
                                        {
                                            _Item5.UpdateTestResult(TestResult.NotCompleted);
                                            _Item5.UpdateTestDesc("MPP ACK FSK response was not found. Verify setup and rerun.");
                                            testobj.AddTest(_Item5);
                                        }                            
                                        
                                        //-->Step 8
                                        QIPhaseControl _Neg_Phase_afterPing = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, _qIPhase_ID1.index, 0, MsgType.SetResourceQuery, 0);
                                        if(_Neg_Phase_afterPing!=null)
                                        {
                                            //SRQ freqsel packet and RESP
                                            QIMsg _srqFreq = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(_Neg_Phase_afterPing.qIMsgs, MsgType.SetResourceQuery, MsgDecodedEnum.Decoded_SRQ_SetFrequency,1);
                                            if (_srqFreq != null)
                                            {                                    
                                                QIMsg _resp2 = ObjComm.obj_MPPhelper.GetQImessageResponse(_Neg_Phase_afterPing.qIMsgs, _srqFreq, MsgDecodedEnum.Decoded_ACK);
                                                if (_resp2 != null)
                                                {
                                                    // The ACK must arrive as an MPP FSK response. Item 7
                                                    // is evaluated only inside this passing branch, so a
                                                    // failed item 6 leaves item 7 unreported.
                                                    if (_resp2.msgType == MsgType.MPPfskResponse)
                                                    {
                                                        _Item6.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_Item6, _resp2, "");
                                                        testobj.AddTest(_Item6);

                                                        //SRQ en packet and RESP
                                                        QIMsg _srqEn = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(_Neg_Phase_afterPing.qIMsgs, MsgType.SetResourceQuery, MsgDecodedEnum.Decoded_SRQ_EN,0);
                                                        if (_srqEn != null)
                                                        {
                                                            QIMsg _resp1 = ObjComm.obj_MPPhelper.GetQImessageResponse(_Neg_Phase_afterPing.qIMsgs, _srqEn, MsgDecodedEnum.Decoded_ACK);
                                                            if (_resp1 != null)
                                                            {
                                                                // A decoded ACK of any other message type makes item
                                                                // 7 NotCompleted rather than FAIL.
                                                                if (_resp1.msgType == MsgType.MPPfskResponse)
                                                                {
                                                                    _Item7.UpdateTestResult(TestResult.PASS);
                                                                }
                                                                else
                                                                {
                                                                    _Item7.UpdateTestResult(TestResult.NotCompleted);
                                                                    _Item7.UpdateTestDesc("SRQ/en response ACK not found. Verify setup and rerun.");
                                                                }
                                                                // Records mapping for item 7 whenever a response
                                                                // exists, whether it passed or not.
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_Item7, _resp1 ?? _srqEn, "");
                                                            }
                                                            else
                                                            {
                                                                _Item7.UpdateTestResult(TestResult.NotCompleted);
                                                                _Item7.UpdateTestDesc("SRQ/freqsel response was not found. Verify setup and rerun.");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            _Item7.UpdateTestResult(TestResult.NotCompleted);
                                                            _Item7.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                                        }
                                                        // Item 7 is added on each path under a passed item
                                                        // 6, including when the enable packet or its
                                                        // response is missing.
                                                        testobj.AddTest(_Item7);
                                                    }
                                                    else
                                                    {
                                                        _Item6.UpdateTestResult(TestResult.NotCompleted);
                                                        _Item6.UpdateTestDesc("ACK response to SRQ/freqsel was not found");
                                                        testobj.AddTest(_Item6);
                                                    }
                                                }
                                                else
                                                {
                                                    _Item6.UpdateTestResult(TestResult.NotCompleted);
                                                    _Item6.UpdateTestDesc("SRQ/freqsel response was not found. Verify setup and rerun.");
                                                    testobj.AddTest(_Item6);
                                                }

                                            }
                                            else
                                            {
                                                _Item6.UpdateTestResult(TestResult.NotCompleted);
                                                _Item6.UpdateTestDesc("SRQ/freqsel packet was not found. Verify setup and rerun.");
                                                testobj.AddTest(_Item6);
                                            }                              

                                        }
                                        else
                                        {
                                            _Item6.UpdateTestResult(TestResult.NotCompleted);
                                            _Item6.UpdateTestDesc("Negotiation phase was not found after MPP Pattern. Verify setup and rerun.");
                                            testobj.AddTest(_Item6);
                                        }

                                        //-->Step 9
                                        QIPhaseControl _pwrtransfer = _Neg_Phase_afterPing != null ? ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, _Neg_Phase_afterPing.index,0,MsgType.RECP_Fragment,0) : null;
                                        if(_pwrtransfer!=null)
                                        {
                                            // Check EPT received
                                            QIMsg EPT_rep = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(_pwrtransfer.qIMsgs, MsgType.RECP_Fragment, MsgDecodedEnum.Decoded_End_Power_Transfer, 12);
                                            if(EPT_rep!=null)
                                            {
                                                // Searches for a ping phase after power transfer,
                                                // with AnalogPing passed as a filter argument.
                                                QIPhaseControl _qIPhase_afterEPT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, _pwrtransfer.index, 0, MsgType.AnalogPing, 0);
                                                AssersionMsg _respPingMsg = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd> EPT_rep.iMsgInd && x.msgType == MsgType.AnalogPingFrequencyMeasurement && !x.MsgDesc.Contains("Depth"));
                                                // Item 8 passes whenever a ping phase follows the
                                                // power transfer phase. Its mapping uses the first
                                                // message of that phase.
                                                if (_qIPhase_afterEPT != null)
                                                {
                                                    _Item8.UpdateTestResult(TestResult.PASS);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_Item8, _qIPhase_afterEPT.qIMsgs.First(), "After EPT/rep PTx repings at 360kHz.");
                                                }
                                                else
                                                {
                                                    _Item8.UpdateTestResult(TestResult.NotCompleted);
                                                    _Item8.UpdateTestDesc("After EPT/rep PTx did not reping at 360kHz. Verify setup and rerun.");
                                                }
                                            }
                                            else
                                            {
                                                _Item8.UpdateTestResult(TestResult.NotCompleted);
                                                _Item8.UpdateTestDesc("EPT/rep packet was not found. Verify setup and rerun.");
                                            }
                                        }
                                        else
                                        {
                                            _Item8.UpdateTestResult(TestResult.NotCompleted);
                                            _Item8.UpdateTestDesc("Power transfer phase at 128kHz operating frequency was not found. Verify setup and rerun.");
                                        }
                                        // Item 8 is added on each path once the second
                                        // identification phase was found.
                                        testobj.AddTest(_Item8);
                                    }
                                    else
                                    {
                                        // Without a second identification phase, steps 7 to 9
                                        // cannot run. Item 5 alone records that, and items 6 to 8
                                        // are not added.
                                        _Item5.UpdateTestResult(TestResult.NotCompleted);
                                        _Item5.UpdateTestDesc("BSUT did not enter identification phase hence unable to verify MPP ACK FSK Pattern. Verify setup and rerun.");
                                        testobj.AddTest(_Item5);
                                    }
                                }
                                else
                                {
                                    _Item4.UpdateTestResult(TestResult.NotCompleted);
                                    _Item4.UpdateTestDesc("BSUT did not enter ping phase. Verify setup and rerun.");
                                    // A missing ping re-entry stops the chain here, so item 4 is
                                    // the last item added.
                                    testobj.AddTest(_Item4);
                                }
                            }
                            else
                            {
                                _Item3.UpdateTestResult(TestResult.NotCompleted);
                                _Item3.UpdateTestDesc("PTx did not send response for GET request. Verify setup and rerun.");
                                // Covers a missing response or one of the wrong message type. Both
                                // cases end the chain with item 3.
                                testobj.AddTest(_Item3);
                            }
                        }
                        else
                        {
                            _Item3.UpdateTestResult(TestResult.NotCompleted);
                            _Item3.UpdateTestDesc("GET request PTX XID packet was not found. Verify setup and rerun.");
                            // Without a GET request in the negotiation phase there is no exchange
                            // to check, so the chain ends with item 3.
                            testobj.AddTest(_Item3);
                        }
                    }
                    else
                    {
                        _Item3.UpdateTestResult(TestResult.NotCompleted);
                        // This message belongs to the branch where the negotiation phase after the
                        // first identification was not found. That outcome is recorded against
                        // item 3, the step that needs that phase.
                        _Item3.UpdateTestDesc("BSUT did not enter negotiation phase. Verify setup and rerun.");
                        testobj.AddTest(_Item3);
                    }
                }
                else
                {
                    _Item1.UpdateTestResult(TestResult.NotCompleted);
                    _Item1.UpdateTestDesc("Tester could not establish communication with BSUT. Verify setup and rerun.");
                    // Only the first identification phase's absence reaches this branch, and it is
                    // the only case reported as a communication failure.
                    testobj.AddTest(_Item1);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id to the framework debug logger. Items already
                // added to testobj stay, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return msgFound;
        }
    }
}
