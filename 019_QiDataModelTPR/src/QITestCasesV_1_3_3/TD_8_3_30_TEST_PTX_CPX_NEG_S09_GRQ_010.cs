/*
 * Runs a negotiation-phase check in which the tester sends a packet and judges the PTx's answer.
 * ExecuteTestcase asks the operator whether the PTx supports NFC object protection and the
 * GRQ/xcap packet. On Yes it starts the service and, if the test is selected, configures the
 * tester, cycles power, waits for the messages described by AddStatusMsgs and stores what was
 * captured as one helper. ValidateTest reads that helper, finds the tester's packet and its
 * response, and adds two numbered sub-results to the test result object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    class TD_8_3_30_TEST_PTX_CPX_NEG_S09_GRQ_010 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm;}
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
       
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// No wrapped test is used here, and the list starts empty, so ValidateTest reports
        /// INCONCLUSIVE when nothing was captured.
        /// </summary>
        public TD_8_3_30_TEST_PTX_CPX_NEG_S09_GRQ_010()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool bResult = false;

            // The operator's answer controls the whole run: on No, the service is never started
            // and the test is marked NOT_EXECUTED.
            DialogResult Dialogresult = FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection and supports GRQ/xcap packet ?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

            if (Dialogresult == DialogResult.Yes)
            {
                // Start_Service and Stop_Service enclose the Yes branch, and both take the test id
                // string, whether or not the test is selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null);

                // If the test is not selected, the service is only started and stopped, and the
                // helper list stays empty.
                if (testCase.TestResultObject.m_IsSelected )
                {
                    List<byte> objadditionalcfgbytes = new List<byte>();
                    // The returned config bytes replace the empty list made just above; the 50
                    // appended next is the same value ValidateTest later matches as a power-down
                    // PrimaryReason.
                    objadditionalcfgbytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.NFCObjectProtectionCfg);
                    objadditionalcfgbytes.Add(50);

                    ObjComm.StartTestCase_V_1_3(30, CoilType.InductionPri, SectionID.Sec_9, false, true, objadditionalcfgbytes, false);
                    // Power is removed on PrimaryCoil, followed by WaitFor(500), and then restored
                    // on InductionPri, all after the test case start above.
                    ObjComm.Pol_UserInteractions(TestAction.RemovePower, CoilType.PrimaryCoil, true, true, false);
                    ObjComm.WaitFor(500);

                    ObjComm.Pol_UserInteractions(TestAction.StartPower, CoilType.InductionPri, true, true, false);


                    // Waits for the messages described by AddStatusMsgs, using the two-minute
                    // timing parameter, before the updated messages are collected.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());

                    // Only one helper is added, and ValidateTest reads index 0 only.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.InductionPri));
                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            }
            else
            {
                // The helper list stays empty in this branch, so a later ValidateTest falls into
                // its INCONCLUSIVE branch.
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection and supports GRQ/xcap packet");
            }
                return bResult;
        }

        public bool ValidateTest()
        {
            bool bResult = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // The overload writes its sub-results into TestResultObject, and the overall
                // result that object then holds is applied again.
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE );
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bResult;
        }

        /// <summary>
        /// This overload returns false on every path; its findings exist only as the sub-results
        /// added to qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            // Any exception in the search or in building the results is logged under the test case
            // enum name, and any sub-result not yet added through AddTest is left out.
            try
            {
                QITestResult H_1_19_1_Response = new QITestResult("TD_8_3_30 : Verify GRQ/xcap packet", 1);
                QITestResult H_16_14_2_GRQ_Res = new QITestResult("TD_8_3_30 : Verify Response of GRQ/xcap packet", 2);

                QIMsg objGRQ = null;
                // The first SS_PwrDwn in list order is taken when its PrimaryReason is 50 and the
                // earlier incoming PT_NEG carries PrimaryReason 2. For example, with power-downs A
                // (50, prior PT_NEG 1) and B (50, prior PT_NEG 2), B is chosen.
                List<QIMsg> objPowerTransferLst = qIvalidationhelper.qIMsgs.FindAll(delegate(QIMsg x) { return x.msgType == MsgType.SS_PwrDwn; });

                foreach (QIMsg objPowerTranfer in objPowerTransferLst)
                {
                    QIMsgElement objReason = ObjComm.objhelper.GetQIdecodedElement(objPowerTranfer.iMsgElements, MsgDecodedEnum.PrimaryReason);
                    if (objReason.DecodedVal == 50)
                    {

                        // Looks up an incoming PT_NEG before this power-down's message index; a
                        // null result or a different type skips the candidate.
                        QIMsg objNegmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PT_NEG, MsgCategory.Incoming, 0, objPowerTranfer.iMsgInd);

                        if (objNegmsg != null && objNegmsg.msgType == MsgType.PT_NEG)
                        {
                            QIMsgElement objNegResCode = ObjComm.objhelper.GetQIdecodedElement(objNegmsg.iMsgElements, MsgDecodedEnum.PrimaryReason);
                            if (objNegResCode != null && objNegResCode.DecodedVal == 2)
                            {
                                objGRQ = objPowerTranfer;
                                break;
                            }
                        }                        

                    }

                }

                if (objGRQ != null)
                {
                    H_1_19_1_Response.UpdateTestResult(TestResult.PASS);
                    H_1_19_1_Response.UpdateTestDesc("Tester sent GRQ/xcap data packet at " + StaticHelpers.FormatTime(objGRQ.dStartTime, Units.MILLI));

                    QIMsg objNeg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PT_NEG, MsgCategory.Incoming, 0, objGRQ.iMsgInd);
                    if (objNeg.msgType == MsgType.PT_NEG)
                        H_1_19_1_Response.UpdateTestDesc("GRQ/xcap data packet is sent next immediate to SRQ/rpr packet");
                    else
                        H_1_19_1_Response.UpdateTestDesc("GRQ/xcap data packet is not sent next immediate to SRQ/rpr packet");

                    ModuleHelperTPR.Map_TestResult_Index_Timing(H_1_19_1_Response
                    , objGRQ.GlobalPktIndex, objGRQ.dStartTime, objGRQ.dStopTime);

                    qITest.AddTest(H_1_19_1_Response, true);


                    if (objGRQ != null)
                    {
                        // The response is located through its ResponseCode element. It passes only
                        // when its message type, taken as an int, equals 65330. Any other type
                        // fails, and no response gives INCONCLUSIVE.
                        QIMsg objGRQ_Res = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, objGRQ
                            ,MsgDecodedEnum.ResponseCode
                            );
                        if (objGRQ_Res != null)
                        {
                            if ((int)objGRQ_Res.msgType == 65330)
                                H_16_14_2_GRQ_Res.UpdateTestResult(TestResult.PASS);
                            else
                                H_16_14_2_GRQ_Res.UpdateTestResult(TestResult.FAIL);

                            H_16_14_2_GRQ_Res.UpdateTestDesc("Response for GRQ/xcap packet is " + objGRQ_Res.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(H_16_14_2_GRQ_Res, objGRQ_Res.GlobalPktIndex, objGRQ_Res.dStartTime, objGRQ_Res.dStopTime);
                        }
                        else
                        {
                            H_16_14_2_GRQ_Res.UpdateTestResult(TestResult.INCONCLUSIVE);
                            H_16_14_2_GRQ_Res.UpdateTestDesc("No response was generated for GRQ/xcap packet");
                        }
                    }
                    else
                    {
                        H_16_14_2_GRQ_Res.UpdateTestDesc("Tester unable to send GRQ/xcap packet ,Verify the setup and rerun");
                        H_16_14_2_GRQ_Res.UpdateTestResult(TestResult.INCONCLUSIVE);
                    }

                    // Sub-result 2 is added only when the packet was found; otherwise only
                    // sub-result 1 is recorded, as INCONCLUSIVE.
                    qITest.AddTest(H_16_14_2_GRQ_Res, true);

                }
                else
                {
                    H_1_19_1_Response.UpdateTestDesc("Tester unable to send GRQ/xcap data packet next immediate to SRQ/rpr packet, Verfy the setup and rerun.");
                    H_1_19_1_Response.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.AddTest(H_1_19_1_Response, true);
                }                
            }
            catch (Exception exp) { FWAppObj.FWHost.WriteToDebugLogger( DebugModeType.FULL, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + exp); }
            return bResult;
        }

        /// <summary>
        /// Builds the status message that waitforvalidMsgs waits on: a single SS_PwrDwn element
        /// read through ResponseCode. It carries texts for the received and not-yet-received cases
        /// and is wrapped with a count of 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> objStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement _StatusMessageElement = new StatusMessageElement(MsgType.SS_PwrDwn, false, 1, MsgDecodedEnum.ResponseCode, null);
            _StatusMessageElement.strReceivedExpData = "Tester sent GRQ/xcap data packet.";
            _StatusMessageElement.strNotreceivedExpData = "Tester yet to send GRQ/xcap data packet, please adjust the coil!";            

            objStatusMsgs.Add(_StatusMessageElement);
            
            return new StatusMessage(objStatusMsgs, 1);
        }

    }//class
}//namespace
