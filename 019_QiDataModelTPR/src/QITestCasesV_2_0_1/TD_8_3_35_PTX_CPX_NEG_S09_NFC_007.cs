/*
 * Runs a tester session in which the tester should send GRQ/XCAP instead of GRQ/CAP and the BSUT
 * should answer with XCAP, with two NFC-A reference tags on the coil, and then grades the capture.
 * ExecuteTestcase confirms feature support with the operator, drives the power-transfer setup,
 * waits for the packets listed by AddStatusMsgs and stores the messages as one QIvalidationhelper.
 * ValidateTest() sends the first stored capture to the two-argument ValidateTest, which adds up to
 * six subtests to the case's result object. testCase must be assigned before ExecuteTestcase, and
 * ExecuteTestcase must run before ValidateTest().
 */
using System;

using System.Collections.Generic;

using System.Linq;


using System.Windows.Forms;


using QiDataResultsModel;


using AppFrameWork;



namespace QiDataModelTPR.QITestCasesV_2_0_1

{
    public class TD_8_3_35_PTX_CPX_NEG_S09_NFC_007 : iTestCase

    {

        #region Private Variables



        /// <summary>
        /// Obtained through GetTesterCommCfgObject in the constructor. It serves the service start
        /// and stop, the prompts, the packet wait and the validation helpers.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Has to be set through testCase before ExecuteTestcase, because both public methods read
        /// TestId and TestResultObject from it without a null check.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest(). It stays empty when the operator
        /// answers No or the case is not selected.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;



        #endregion



        #region Public Variables



        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }



        #endregion



        #region Constructor



        /// <summary>
        /// The list starts empty, so ValidateTest() can use Count to detect whether a capture
        /// happened.
        /// </summary>
        public TD_8_3_35_PTX_CPX_NEG_S09_NFC_007()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }



        #endregion



        #region Public Methods



        /// <summary>
        /// Returns false on every path; results go only into testCase.TestResultObject and
        /// qIvalidationhelpers. Both branches reach Stop_Service, so the service started above is
        /// always stopped when no exception occurs.
        /// </summary>
        public bool ExecuteTestcase()
        {

            bool ret = false;



            //Start Test Service

            ObjComm.Start_Service(testCase.TestId.ToString());



            // Yes continues to the capture, and No records Info and skips all coil handling.
            DialogResult dialResult = FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection and GRQ/xcap data packet ?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            if (dialResult == DialogResult.Yes)
            {

                // For an unselected case, nothing is captured here and ValidateTest() later
                // reports FAIL, because the result is not Info.
                if (testCase.TestResultObject.m_IsSelected)
                {

                    //BPP_PP Transition
                    ObjComm.StartTestCase_V_1_3(1, CoilType.Coil_10_6, SectionID._7_2_A_);

                    // The transition and the 500 wait happen before the operator is asked to place
                    // the coil with the two tags.
                    ObjComm.Pol_UserInteractions(TestAction.BPP_To_PPChange, CoilType.Coil_5_5);
                    ObjComm.WaitFor(500);

                    FWAppObj.FWHost.ShowMessage("Place the Coil along with Two NFC-A Reference Tags centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    ObjComm.Pol_UserInteractions(TestAction.PopUp, CoilType.Coil_10_6);
                    //Wait for packets 
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Stores the whole capture as one entry. Repeated runs append further entries,
                    // but only index 0 is validated.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Coil_10_6));

                }

            }
            else
            {

                // ValidateTest() checks for this Info result, so an unsupported PTx is not turned
                // into FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.Info);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection and GRQ/xcap packet");

            }



            //Stop Test Service:

            ObjComm.Stop_Service(testCase.TestId.ToString());



            return ret;

        }





        /// <summary>
        /// Grades only the first capture, and returns what the overload returns, which is false in
        /// the shown code.
        /// </summary>
        public bool ValidateTest()
        {

            bool ret = false;



            if (qIvalidationhelpers.Count > 0)
            {

                //DCP Validation

                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Passes the result object's current TestResult back to UpdateTestResult once the
                // subtests are in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);



            }
            else
            {

                // Example: answer No gives an empty list with Info, so the result is kept. Answer
                // Yes with the case unselected gives an empty list without Info, so the result
                // becomes FAIL.
                if (testObj.TestResultObject.TestResult != TestResult.Info)
                {

                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

                }

            }



            return ret;

        }



        /// <summary>
        /// Subtests are nested, so an early failure keeps the later ones from being added. For
        /// example, if a GRQ/CAP is observed, only subtest 1 is recorded. Exceptions are logged,
        /// and any subtests already added remain.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool ret = false;

            try
            {

                #region QITestReports



                //QITest1:
                QiDataResultsModel.QITestResult qITest1 = new QITestResult("TD_8_3_35 : Replace GRQ/CAP with GRQ/XCAP");

                //QITest2:
                QiDataResultsModel.QITestResult qITest2 = new QITestResult("TD_8_3_35 : Verify Response for GRQ/XCAP");

                //QITest3:
                QiDataResultsModel.QITestResult qITest3 = new QITestResult("TD_8_3_35 : Verify Reserved bits in XCAP");

                //QITest4:
                QiDataResultsModel.QITestResult qITest4 = new QITestResult("TD_8_3_35 : Verify TPS in XCAP");

                //QITest5:
                QiDataResultsModel.QITestResult qITest5 = new QITestResult("TD_8_3_35 : Verify TDE in XCAP");

                //QITest6:
                QiDataResultsModel.QITestResult qITest6 = new QITestResult("TD_8_3_35 : Verify TDS in XCAP");



                #endregion



                #region QITest1: Replace GRQ/CAP with GRQ/XCAP

                // Finds the first General_Request whose first element is the CAP request type.
                // Finding one fails subtest 1.
                QIMsg GRCAPmsg = qIvalidationhelper.qIMsgs.Find(x => (x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == (int)GeneralRequestType.CAP));
                if (GRCAPmsg == null)
                {

                    qITest1.UpdateTestResult(TestResult.PASS);
                    qITest1.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(qITest1);



                    #region QITest2: Verify Response for GRQ/XCAP

                    // Only the first GRQ/XCAP found is used to look up the reply.
                    QIMsg GRXCAP = qIvalidationhelper.qIMsgs.Find(x => (x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == (int)GeneralRequestType.XCAP));
                    if (GRXCAP != null)
                    {
                        qITest2.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(GRXCAP.dStartTime, Units.MILLI_SECS));



                        // The reply's message type is checked afterwards, since the returned
                        // packet need not be XCAP.
                        QIMsg XCAPMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, GRXCAP, MsgDecodedEnum.GlobalCompleteData);
                        if (XCAPMsg != null)
                        {

                            if (XCAPMsg.msgType == MsgType.pTxExtendedCapabilities)
                            {

                                qITest2.UpdateTestResult(TestResult.PASS);
                                qITest2.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(XCAPMsg.dStartTime, Units.MILLI_SECS));



                                #region QITest3: Verify reserved bits in XCAP

                                // Checks the first byte of the decoded pTxXCAP element against the
                                // value 0 passed in.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(qITest3, XCAPMsg, 0, MsgDecodedEnum.pTxXCAP, ByteInd.First);
                                qITest.AddTest(qITest3);

                                #endregion



                                #region QITest4: Verify TPS in XCAP

                                // Each VerifyXCAP call passes -1 in three of its last four
                                // positions; the other position carries the value for the field
                                // that the subtest names. Here that field is TPS, with 1.
                                ObjComm.objhelper.VerifyXCAP(qITest4, XCAPMsg, -1, 1, -1, -1);

                                qITest.AddTest(qITest4);

                                #endregion



                                //TDE and TDS are verified, only when TPS in XCAP is enabled i.e. TPS == 1
                                QIMsgElement TPS = ObjComm.objhelper.GetQIdecodedElement(XCAPMsg.iMsgElements, MsgDecodedEnum.pTxTPS);
                                // A null TPS element takes the else branch, the same as TPS not
                                // equal to 1.
                                if (TPS != null && TPS.ParamValue == 1)
                                {



                                    #region QITest5: Verify TDE in XCAP

                                    ObjComm.objhelper.VerifyXCAP(qITest5, XCAPMsg, -1, -1, 1, -1);

                                    qITest.AddTest(qITest5);

                                    #endregion



                                    #region QITest6: Verify TDS in XCAP

                                    // In this branch TDS is checked with 2, while TDE above is
                                    // checked with 1.
                                    ObjComm.objhelper.VerifyXCAP(qITest6, XCAPMsg, -1, -1, -1, 2);

                                    qITest.AddTest(qITest6);

                                    #endregion



                                }
                                else
                                { //if TPS is disabled then TDE and TDS should be zero


                                    #region QITest5: Verify TDE in XCAP

                                    // When TPS is not 1, both TDE and TDS are checked against 0.
                                    ObjComm.objhelper.VerifyXCAP(qITest5, XCAPMsg, -1, -1, 0, -1);

                                    qITest.AddTest(qITest5);

                                    #endregion



                                    #region QITest6: Verify TDS in XCAP

                                    ObjComm.objhelper.VerifyXCAP(qITest6, XCAPMsg, -1, -1, -1, 0);

                                    qITest.AddTest(qITest6);

                                    #endregion



                                }


                            }
                            else
                            {

                                // A non-XCAP reply gives CONDITIONAL_PASS and leaves out subtests
                                // 3 to 6.
                                qITest2.UpdateTestResult(TestResult.CONDITIONAL_PASS);
                                qITest2.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(GRXCAP.dStartTime, Units.MILLI_SECS));

                            }



                            // Reached for XCAP and non-XCAP replies alike, and binds subtest 2 to
                            // the reply packet's index and times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, XCAPMsg.GlobalPktIndex, XCAPMsg.dStartTime, XCAPMsg.dStopTime);
                            qITest.AddTest(qITest2);



                        }
                        else
                        {

                            // Without a reply, the request packet's index and times are used for
                            // subtest 2.
                            qITest2.UpdateTestResult(TestResult.FAIL);
                            qITest2.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(GRXCAP.dStartTime, Units.MILLI_SECS));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, GRXCAP.GlobalPktIndex, GRXCAP.dStartTime, GRXCAP.dStopTime);
                            qITest.AddTest(qITest2);
                        }



                    }
                    else
                    {

                        qITest2.UpdateTestResult(TestResult.FAIL);
                        qITest2.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(qITest2);

                    }



                    #endregion



                }
                else
                {

                    // Points subtest 1 at the GRQ/CAP packet; no later subtests are added.
                    qITest1.UpdateTestResult(TestResult.FAIL);
                    qITest1.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(GRCAPmsg.dStartTime, Units.MILLI_SECS));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, GRCAPmsg.GlobalPktIndex, GRCAPmsg.dStartTime, GRCAPmsg.dStopTime);
                    qITest.AddTest(qITest1);
                }



                #endregion





            }
            catch (Exception ex)
            {

                // Logs the exception and returns ret, still false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);

            }



            return ret;

        }



        /// <summary>
        /// Lists the packets waitforvalidMsgs expects, in order: the tester's General_Request, then
        /// the BSUT's XCAP, each with texts for the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {


            List<StatusMessageElement> para = new List<StatusMessageElement>();



            StatusMessageElement p2 = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.GlobalCompleteData);

            p2.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            p2.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            para.Add(p2);



            StatusMessageElement p3 = new StatusMessageElement(MsgType.pTxExtendedCapabilities, false, 2, MsgDecodedEnum.GlobalCompleteData);

            p3.strReceivedExpData = "BSUT sent XCAP packet.";
            p3.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            para.Add(p3);



            // Combines the two elements with the value 2 passed to the StatusMessage constructor.
            StatusMessage cmdInfo = new StatusMessage(para, 2);



            return cmdInfo;

        }

    }



        #endregion



}
