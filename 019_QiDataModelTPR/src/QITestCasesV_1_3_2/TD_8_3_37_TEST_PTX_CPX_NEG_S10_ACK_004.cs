/*
 * Runs one Qi compliance case in which the tester sends a chain of Specific Request packets, then
 * grades that chain and the unit's reply to the last packet, SRQ/en. ExecuteTestcase checks
 * potential load power, brackets the run with Start_Service and Stop_Service, drives the tester
 * and stores the captured messages in the validation list. ValidateTest reads the first stored
 * capture, finds the negotiation phase, walks the expected packets in order and adds header,
 * sequence, field-check and response results under the case's result object. testCase must be
 * assigned first, and ExecuteTestcase must run before ValidateTest has anything to grade.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using WelriNo;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase: the caller assigns testCase, calls ExecuteTestcase to capture traffic,
    /// then calls ValidateTest to grade it. The communication object is set in the constructor and
    /// can be replaced through ObjComm.
    /// </summary>
    class TD_8_3_37_TEST_PTX_CPX_NEG_S10_ACK_004: iTestCase
    {
        #region General Declarations

        // Communication object initialization
        QI_TesterCommCfg m_ObjComm = null;

        // Test case object Attributes
        TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the captures from ExecuteTestcase. Each run that reaches the capture step appends
        /// one entry, and ValidateTest grades only the entry at index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        // Constructor
        public TD_8_3_37_TEST_PTX_CPX_NEG_S10_ACK_004()
        {
            // Obtained with the argument false. All tester calls below go through this object, so
            // swapping it through ObjComm redirects every one of them.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Null until assigned. ExecuteTestcase and both ValidateTest overloads dereference it for
        /// TestId and TestResultObject without checking, so it must be set before either is called.
        /// </summary>
        public TestCaseDetails testCase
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
        #endregion General Declarations

        #region Execute and Validator

        /// <summary>
        /// Returns false on every path. The outcome lives in testCase.TestResultObject, set to NA
        /// here or filled in later by ValidateTest.
        /// </summary>
        public bool  ExecuteTestcase()
        {
            bool bResult = false;
            // Potential load power below 8 skips the tester and captures nothing. For example,
            // with 6 the case is marked NA. ValidateTest then finds an empty list and, since NA is
            // not PASS, overwrites it with NotDetected.
            if (CommonHelper.PotentialPowerValue >= 8)
            {
                // Started before the selection check and stopped after it. An unselected case
                // still starts and stops the service but stores no capture.
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Selects case 37 on the tester and issues Sendqf, then Sendced. It then waits
                    // for valid messages, passing iFWmsupdateCount and the status box from
                    // AddStatusMsgs for the operator.
                    ObjComm.StartTestCase_V_1_3(37);

                    // Query (send FOD) and prompt (send CED)
                    ObjComm.Pol_UserInteractions(TestAction.Sendqf);
                    ObjComm.Pol_UserInteractions(TestAction.Sendced);
                    // Wait until test is completed
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // The messages returned after the wait are wrapped as subtest Test_1 and
                    // appended. Whether they contain the expected packets is decided only in
                    // ValidateTest.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Test_1));


                }
                // Reached whenever Start_Service was called, selected or not.
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Testecase is applicable to EPP PTx with Potential load power >= 8W");
            }
            return bResult;
        }

        /// <summary>
        /// Grades only the first capture. Its flag is whatever the overload below returns.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;
            // With no capture, a result that is already PASS is left as it is. Any other result
            // becomes NotDetected with a rerun hint.
            if (qIvalidationhelpers.Count>0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies TestResultObject's current result after the overload has attached its
                // children.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult !=TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotDetected);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bResult;
        }

        /// <summary>
        /// Creates the header, sequence (qITest1), field-check (qITest2) and response (qITest3)
        /// results and attaches them under qITest. An exception is logged, and the results attached
        /// before it stay in place.
        /// </summary>
        public bool ValidateTest(QITestResult qITest,QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                //Verify Negotiation phase has been triggered
                QITestResult qITestResultHeader = new QITestResult("TD_8_3_37 : Verify Negotiation Phase", Convert.ToInt16(TestTreeLevel.Test));
                //Verify the Packet Structure - 1
                QITestResult qITest1 = new QITestResult("TD_8_3_37 : Verify Inserted Packet sequence", Convert.ToInt16(TestTreeLevel.Parameter));
                //Verify the Packet Structure - 2
                QITestResult qITest2 = new QITestResult("TD_8_3_37 : Validate Inserted Packet sequence", Convert.ToInt16(TestTreeLevel.Verification));
                //Verify if BSUT has responded to SRQ/en
                QITestResult qITest3 = new QITestResult("TD_8_3_37 : Verify Response of SRQ/en data packet", 5);

                // In RP application mode the four results are rebuilt with TD_8_3_43 labels, while
                // the checks stay the same.
                if (QIHelper.QIAppmode == QIAppMode.RP)
                {
                    qITestResultHeader = new QITestResult("TD_8_3_43 : Verify Negotiation Phase", Convert.ToInt16(TestTreeLevel.Test));
                    //Verify the Packet Structure - 1
                    qITest1 = new QITestResult("TD_8_3_43 : Verify Inserted Packet sequence", Convert.ToInt16(TestTreeLevel.Parameter));
                    //Verify the Packet Structure - 2
                    qITest2 = new QITestResult("TD_8_3_43 : Validate Inserted Packet sequence", Convert.ToInt16(TestTreeLevel.Verification));
                    //Verify if BSUT has responded to SRQ/en
                    qITest3 = new QITestResult("TD_8_3_43 : Verify Response of SRQ/en data packet", 5);
                }

                //Get the Qi negotiation phase with the required transmit message.
                QIPhaseControl qiphasenagotion = null;                
                // The negotiation phase is located in up to three steps. When a calibration phase
                // exists, the negotiation phase before its index is used. Otherwise the search
                // looks for a negotiation phase with a Specific Request decoded as
                // MSG_SRQ_FSK1_ld, first with the trailing true argument and then without it if
                // the first try returns null.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                                                      Phase_Type.Calibration_Phase, 0, 0, MsgType.NONE);
                if (qIPhase != null)
                {
                    qiphasenagotion = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                       Phase_Type.Negonn, qIPhase.index);
                }
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl,
                   Phase_Type.Negonn, MsgType.Specific_Request, 0, MsgDecodedEnum.MSG_SRQ_FSK1_ld, true) != null)
                {
                    // Calls the search from the condition again, with identical arguments, to keep
                    // its result.
                    qiphasenagotion = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl,
                       Phase_Type.Negonn, MsgType.Specific_Request, 0, MsgDecodedEnum.MSG_SRQ_FSK1_ld, true);
                }
                else
                {
                    qiphasenagotion = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl,
                       Phase_Type.Negonn, MsgType.Specific_Request, 0, MsgDecodedEnum.MSG_SRQ_FSK1_ld);
                }          
                //Negotiation Phase?
                if (qiphasenagotion != null)
                {
                    // The header is attached as PASS ahead of the packet results, so it is the
                    // first child added on this path.
                    qITestResultHeader.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestResultHeader, true);

                    //enter into neg phase
                    List<QIMsg> qIMsgs_NEG = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qiphasenagotion.qIMsgs, MsgType.Specific_Request);
                    //SRQ/fsk#2
                    QIMsg qiMessage_SRQ_FSK_2_ld = null;
                    //SRQ/gp#1
                    QIMsg qiMessage_SRQ_gp_1 = null;
                    //SRQ/rep#1
                    QIMsg qiMessage_SRQ_rep_1 = null;
                    //SRQ/rp#1
                    QIMsg qiMessage_SRQ_rp_1 = null;
                    //SRQ/rpres#1
                    QIMsg qiMessage_SRQ_rpres_1 = null;
                    //SRQ/gp#_2
                    QIMsg qiMessage_SRQ_gp_2 = null;
                    //SRQ/en#1
                    QIMsg qiMessage_SRQ_en_1 = null;
                    List<MsgType> lstMsgType = new List<MsgType>() { MsgType.SRQ_fsk, MsgType.SRQ_gp, MsgType.SRQ_rep, MsgType.SRQ_rp };

                    //Verify SRQ/fsk#2
                    qiMessage_SRQ_FSK_2_ld = ObjComm.objhelper.GetExpectedQIMessage(qiphasenagotion.qIMsgs,
                                                                                    MsgType.Specific_Request,
                                                                                    MsgDecodedEnum.MSG_SRQ_FSK1_ld,
                                                                                    3);                   

                    // The first packet comes from GetExpectedQIMessage with argument 3. Each later
                    // one comes from GetExpectedLastQIMessage, anchored on the previous hit's
                    // iMsgInd, with arguments 1, 5, 4, 2, 1 and 0. The first packet not found sets
                    // qITest1 to NotDetected, names that packet and stops the walk.
                    if (qiMessage_SRQ_FSK_2_ld != null && qiMessage_SRQ_FSK_2_ld.msgType == MsgType.Specific_Request)
                    {
                        // PASS is set on the first packet alone. Any later miss overwrites it with
                        // NotDetected, so PASS remains only when all seven packets are found.
                        // Every packet found adds a timestamped line.
                        qITest1.UpdateTestResult(TestResult.PASS);
                        qITest1.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(qiMessage_SRQ_FSK_2_ld.dStartTime, Units.TIME_ms));
                        //CHECK - 3
                        ObjComm.objhelper.VerifySpecificRequest(qITest2, qiMessage_SRQ_FSK_2_ld, 3, -1,
                                                                0, 
                                                                0);
                        // The timing link for qITest1 and qITest2 is made after the SRQ/fsk field
                        // check, and both point at that packet.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, qiMessage_SRQ_FSK_2_ld.GlobalPktIndex, qiMessage_SRQ_FSK_2_ld.dStartTime, qiMessage_SRQ_FSK_2_ld.dStopTime);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, qiMessage_SRQ_FSK_2_ld.GlobalPktIndex, qiMessage_SRQ_FSK_2_ld.dStartTime, qiMessage_SRQ_FSK_2_ld.dStopTime);
                        // The field checks go into qITest2 with arguments 3,-1,0,0 for SRQ/fsk,
                        // 1,-1,16,-1 for the first SRQ/gp, 5,-1,62,-1 for SRQ/rep, 4,-1,10,-1 for
                        // SRQ/rp, 1,-1,10,-1 for the second SRQ/gp and 0,2,-1,-1 for SRQ/en.
                        qiMessage_SRQ_gp_1 = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasenagotion.qIMsgs,
                                                                                        MsgType.Specific_Request,
                                                                                        MsgDecodedEnum.MSG_SRQ_FSK1_ld,
                                                                                        1, qiMessage_SRQ_FSK_2_ld.iMsgInd);

                        if (qiMessage_SRQ_gp_1 != null)
                        {
                            qITest1.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(qiMessage_SRQ_gp_1.dStartTime, Units.TIME_ms));
                            //CHECK - 4
                            ObjComm.objhelper.VerifySpecificRequest(qITest2, qiMessage_SRQ_gp_1, 1, -1,
                                                                    16,
                                                                    -1);
                            qiMessage_SRQ_rep_1 = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasenagotion.qIMsgs,
                                                                                             MsgType.Specific_Request,
                                                                                             MsgDecodedEnum.MSG_SRQ_FSK1_ld,
                                                                                             5, qiMessage_SRQ_gp_1.iMsgInd);

                            if (qiMessage_SRQ_rep_1 != null)
                            {
                                qITest1.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(qiMessage_SRQ_rep_1.dStartTime, Units.TIME_ms));
                                //CHECK - 5
                                ObjComm.objhelper.VerifySpecificRequest(qITest2, qiMessage_SRQ_rep_1, 5, -1,
                                                                        62,
                                                                        -1);

                                qiMessage_SRQ_rp_1 = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasenagotion.qIMsgs,
                                                                                                MsgType.Specific_Request,
                                                                                                MsgDecodedEnum.MSG_SRQ_FSK1_ld,
                                                                                                4, qiMessage_SRQ_rep_1.iMsgInd);

                                if (qiMessage_SRQ_rp_1 != null)
                                {
                                    qITest1.UpdateTestDesc("Tester sent SRQ/rp at " + StaticHelpers.FormatTime(qiMessage_SRQ_rp_1.dStartTime, Units.TIME_ms));
                                  
                                    //CHECK - 6
                                    ObjComm.objhelper.VerifySpecificRequest(qITest2, qiMessage_SRQ_rp_1, 4, -1,
                                                                            10,
                                                                            -1);

                                    qiMessage_SRQ_rpres_1 = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasenagotion.qIMsgs,
                                                                                                       MsgType.Specific_Request,
                                                                                                       MsgDecodedEnum.MSG_SRQ_FSK1_ld,
                                                                                                       2, qiMessage_SRQ_rp_1.iMsgInd);

                                    // SRQ/rpr is located and logged in the description only. No
                                    // field check is run on it.
                                    if (qiMessage_SRQ_rpres_1 != null)
                                    {
                                        qITest1.UpdateTestDesc("Tester sent SRQ/rpr at " + StaticHelpers.FormatTime(qiMessage_SRQ_rpres_1.dStartTime, Units.TIME_ms));
                                        //CHECK - 7
                                        qiMessage_SRQ_gp_2 = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasenagotion.qIMsgs,
                                                                                                        MsgType.Specific_Request,
                                                                                                        MsgDecodedEnum.MSG_SRQ_FSK1_ld,
                                                                                                        1, qiMessage_SRQ_rpres_1.iMsgInd);

                                        // The second SRQ/gp uses the same argument 1 as the first,
                                        // but it is anchored on SRQ/rpr's iMsgInd.
                                        if (qiMessage_SRQ_gp_2 != null)
                                        {
                                            qITest1.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(qiMessage_SRQ_gp_2.dStartTime, Units.TIME_ms));
                                            ObjComm.objhelper.VerifySpecificRequest(qITest2, qiMessage_SRQ_gp_2, 1, -1,
                                                                            10,
                                                                            -1);

                                            qiMessage_SRQ_en_1 = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasenagotion.qIMsgs,
                                                                                                            MsgType.Specific_Request,
                                                                                                            MsgDecodedEnum.MSG_SRQ_FSK1_ld,
                                                                                                            0, qiMessage_SRQ_gp_2.iMsgInd);
                                            // Only when SRQ/en is found does qITest1 get the
                                            // full-sequence line and qITest2 the SRQ/en field
                                            // check.
                                            if (qiMessage_SRQ_en_1 != null)
                                            {
                                                qITest1.UpdateTestDesc("Tester sent SRQ/en at " + StaticHelpers.FormatTime(qiMessage_SRQ_en_1.dStartTime, Units.TIME_ms));

                                                qITest1.UpdateTestDesc("Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/gp SRQ/en ");
                                                //CHECK - 8
                                                //Verify SRQ/en
                                                ObjComm.objhelper.VerifySpecificRequest(qITest2, qiMessage_SRQ_en_1, 0, 2, -1, -1);
                                            }
                                            else
                                            {
                                                qITest1.UpdateTestResult(TestResult.NotDetected);
                                                qITest1.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun");
                                            }
                                        }
                                        else
                                        {
                                            qITest1.UpdateTestResult(TestResult.NotDetected);
                                            qITest1.UpdateTestDesc("Tester unable to send SRQ/gp_2, Verify the setup and rerun");
                                        }
                                    }
                                    else
                                    {
                                        qITest1.UpdateTestResult(TestResult.NotDetected);
                                        qITest1.UpdateTestDesc("Tester unable to send SRQ/rpr, Verify the setup and rerun");
                                    }
                                }
                                else
                                {
                                    qITest1.UpdateTestResult(TestResult.NotDetected);
                                    qITest1.UpdateTestDesc("Tester unable to send SRQ/rp, Verify the setup and rerun");
                                }
                            }
                            else
                            {
                                qITest1.UpdateTestResult(TestResult.NotDetected);
                                qITest1.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun");
                            }
                        }
                        else
                        {
                            qITest1.UpdateTestResult(TestResult.NotDetected);
                            qITest1.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun");
                        }
                    }
                    else
                    {
                        // Without SRQ/fsk, no field checks reach qITest2, yet both it and qITest1
                        // are still attached below.
                        qITest1.UpdateTestResult(TestResult.NotDetected);
                        qITest1.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun");
                    }
                    // Attached on every path through the walk, after the header and before
                    // qITest3.
                    qITest.AddTest(qITest1, true);
                    qITest.AddTest(qITest2, true);
                    // qiMessage_SRQ_en_1 stays null unless every earlier packet was found, so the
                    // reply is graded only for a complete chain.
                    if (qiMessage_SRQ_en_1 != null)
                    {
                        // The reply is looked up across the whole capture, not only the
                        // negotiation phase, using the DECODED_AFTER_DIGITAL_PING decoding.
                        QIMsg QImeesageEn = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qiMessage_SRQ_en_1, MsgDecodedEnum.DECODED_AFTER_DIGITAL_PING);
                        if (QImeesageEn != null)
                        {
                            // Only an ACK answer counts as Pass. Any other decoded type fails
                            // and is named in the description.
                            if (QImeesageEn.msgType == MsgType.ACK)
                                qITest3.UpdateTestResult(TestResult.PASS);
                            else
                                qITest3.UpdateTestResult(TestResult.FAIL);
                            qITest3.UpdateTestDesc("Response obtained for SRQ/en data packet is " + QImeesageEn.msgType.ToString());
                        }

                        else
                        {
                            qITest3.UpdateTestResult(TestResult.NotDetected);
                            qITest3.UpdateTestDesc("No Response obtained for SRQ/en data packet");
                        }
                        // qITest3 is linked to the SRQ/en packet's index and timing whether a
                        // reply was found or not.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3,qiMessage_SRQ_en_1.GlobalPktIndex, qiMessage_SRQ_en_1.dStartTime, qiMessage_SRQ_en_1.dStopTime);
                    }
                    else
                    {
                        // Marked NotDetected with no timing link, since there is no SRQ/en packet.
                        qITest3.UpdateTestDesc("Tester unable to send SRQ/en packet, Verify the setup and rerun");
                        qITest3.UpdateTestResult(TestResult.NotDetected);
                    }
                    qITest.AddTest(qITest3, true);
                }
                else
                {
                    // No negotiation phase means only the header is attached. The sequence, field
                    // and response results are not added.
                    qITestResultHeader.UpdateTestResult(TestResult.NotDetected);
                    qITestResultHeader.UpdateTestDesc("BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.");
                    qITest.AddTest(qITestResultHeader, true);
                }
                

            }
            catch (Exception ex)
            {
                // Logs the exception with the test ID. Results already attached remain, and false
                // is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }


            return bResult;
        }
        #endregion  Execute and Validator

        #region helperFunctions
        /// <summary>
        /// Builds the status box shown while waiting. It has a single element for a Specific
        /// Request decoded as DECODED_AFTER_DIGITAL_PING, with texts for the received and the
        /// still-missing state.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Create a new status Message - which needs to be active while test is in progress
            List<StatusMessageElement> statusMsgElementInfo = new List<StatusMessageElement>();
            // add strings to be shown in box by using existing indices
            StatusMessageElement spSetupReq_I = new StatusMessageElement(MsgType.Specific_Request, false, Convert.ToInt32(1), MsgDecodedEnum.DECODED_AFTER_DIGITAL_PING, null);
            spSetupReq_I.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            spSetupReq_I.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";
            statusMsgElementInfo.Add(spSetupReq_I);
            //add the created class to a list which holds all the infor for UI
            return new StatusMessage(statusMsgElementInfo, 1);
        }
        
        #endregion helperFunctions
    }
}
