/*
 * Runs case 19 on the CPX_LOW_VIN coil and then checks how the device answers specific request
 * packets. ExecuteTestcase opens the service and, when the test is selected, starts the case, runs
 * the power-selection and BL user steps, waits for an SRQ/en status message, and keeps the
 * captured messages in one validation helper before closing the service. ValidateTest reads that
 * helper and finds a calibration phase with a 24-bit Received Power packet, then the negotiation
 * phase before it. It grades the Specific Request packets there whose decoded SRQ value is zero by
 * whether and how they were answered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using TelroTraTPR;
using LordeLix;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Callers must set testCase before ExecuteTestcase, since both methods read its TestId and
    /// TestResultObject. ExecuteTestcase must also run before ValidateTest so the helper list is
    /// filled.
    /// </summary>
    class TD_8_4_19_TEST_PTX_CPX_POW_S11_SRQ_036 : iTestCase
    {
        #region member Variables
        /// <summary>
        /// Shared tester communication object, fetched in the constructor; the ObjComm setter can
        /// replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        QiDataResultsModel.TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Starts empty in the constructor. ExecuteTestcase adds at most one helper, and
        /// ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TD_8_4_19_TEST_PTX_CPX_POW_S11_SRQ_036()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool flag = false;
            // The start/stop pair wraps the selection check, so the service is opened and closed
            // even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Case 19 starts on CPX_LOW_VIN with SectionID.PTX_V_1_3 and the flags false and
                // true. Unlike case 18, no packet loop is set up first.
                ObjComm.StartTestCase_V_1_3(19, CoilType.CPX_LOW_VIN, SectionID.PTX_V_1_3, false, true);
                // Power selection runs with the common PTx coil type, while BL uses CPX_LOW_VIN.
                ObjComm.Pol_UserInteractions(TestAction.POWERSELECTION_Action, CoilType.PTX_COMMON);
                ObjComm.Pol_UserInteractions(TestAction.BL_Action, CoilType.CPX_LOW_VIN);
                // Whatever Getupdatedmsgs returns is stored, because the outcome of the wait is
                // not checked.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NOT_APPLICABLE, CoilType.CPX_LOW_VIN));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return flag;
        }
        public bool ValidateTest()
        {
            bool flag = false;
            // An empty list means no capture was made, so the case is marked Error without
            // validation.
            if (qIvalidationhelpers.Count > 0)
            {
                flag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return flag;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            try
            {

                #region [Validation Tests]
                QiDataResultsModel.QITestResult nptc_8_4_19_1 = new QITestResult("TD_8_4_19 : Verify RP packet", 1);
                QiDataResultsModel.QITestResult nptc_8_4_19_2 = new QITestResult("TD_8_4_19 : Verify SRQ/en Responses", 2);
                QiDataResultsModel.QITestResult nptc_8_4_19_3 = new QITestResult("TD_8_4_19 : Verify Response patterns of SRQ/en packet", 3);

                // In the two PtxStack 2.0 app modes, the same checks are reported under the
                // TD_8_4_20 label.
                if (QIHelper.QIAppmode == QIAppMode.PtxStack_2_0 || QIHelper.QIAppmode == QIAppMode.PtxStack_2_0_Ext)
                {
                    nptc_8_4_19_1 = new QITestResult("TD_8_4_20 : Verify RP packet", 1);
                    nptc_8_4_19_2 = new QITestResult("TD_8_4_20 : Verify SRQ/en Responses", 2);
                    nptc_8_4_19_3 = new QITestResult("TD_8_4_20 : Verify Response patterns of SRQ/en packet", 3);
                }

                //NPTC 8.4.19- Test Steps 1-6 : Verify RP packet
                //Extract Calibration data object to check RP packet during callibration phase.
                QIPhaseControl nptc_8_4_19_calbr = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, 0, 0, MsgType._24_bit_Received_Power);
                // Sub-test 1 passes once such a phase exists, and the other checks run only inside
                // this branch.
                if (nptc_8_4_19_calbr != null)
                {
                    nptc_8_4_19_1.UpdateTestResult(TestResult.PASS);
                    // The reported time is that of the first 24-bit Received Power message found
                    // in the calibration phase.
                    nptc_8_4_19_1.UpdateTestDesc("Tester sent RP data packet at " + StaticHelpers.FormatTime(nptc_8_4_19_calbr.qIMsgs.Find(x => x.msgType == MsgType._24_bit_Received_Power).dStartTime, Units.SECONDS), -1);
                    qITest.AddTest(nptc_8_4_19_1, true);

                    // Looks for the negotiation phase that precedes the calibration phase, using
                    // the calibration phase index as the reference point.
                    QIPhaseControl nptc_8_4_19_neg = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, nptc_8_4_19_calbr.index);
                    if (nptc_8_4_19_neg != null)
                    {
                        //NPTC 8.4.19- Test Steps 7 : Verify SRQ/en Responses
                        List<QIMsg> nptc_8_4_19_versPackts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(nptc_8_4_19_neg.qIMsgs, MsgType.Specific_Request);
                        List<QIMsg> nptc_8_4_19_srqNotsupported = new List<QIMsg>();
                        List<QIMsg> nptc_8_4_19_srqPackets = new List<QIMsg>();
                        // Every Specific Request packet in the negotiation phase is decoded, but
                        // only those whose PTx_SEND_SRQ element equals 0 are counted and graded;
                        // the rest are skipped.
                        for (int nptc_8_4_19_i = 0; nptc_8_4_19_i < nptc_8_4_19_versPackts.Count; nptc_8_4_19_i++)
                        {
                            QIMsgElement nptc_8_4_19_srqVal = ObjComm.objhelper.GetQIdecodedElement(nptc_8_4_19_versPackts[nptc_8_4_19_i].iMsgElements, MsgDecodedEnum.PTx_SEND_SRQ);
                            if (nptc_8_4_19_srqVal.DecodedVal == 0)
                            {
                                nptc_8_4_19_srqNotsupported.Add(nptc_8_4_19_versPackts[nptc_8_4_19_i]);
                                //NPTC 8.4.19- Test Steps 8 : Verify Response pattern for SRQ packet
                                QIMsg nptc_8_4_19_response = ObjComm.objhelper.GetQImessageResponse(nptc_8_4_19_neg.qIMsgs, nptc_8_4_19_versPackts[nptc_8_4_19_i], MsgDecodedEnum.CENFC_CENELEC_ANALOG_PING);
                                // The response is searched for among the negotiation phase
                                // messages for this request. A UTP response passes sub-test 3 and
                                // any other type fails it, and each graded request updates the
                                // result and description again.
                                if (nptc_8_4_19_response != null)
                                {
                                    nptc_8_4_19_srqPackets.Add(nptc_8_4_19_response);
                                    nptc_8_4_19_3.UpdateTestDesc("Response observed for SRQ packet at " + StaticHelpers.FormatTime(nptc_8_4_19_versPackts[nptc_8_4_19_i].dStartTime, Units.SECONDS) + " is " + nptc_8_4_19_response.msgType.ToString(), -1);
                                    if (nptc_8_4_19_response?.msgType == MsgType.UTP)
                                        nptc_8_4_19_3.UpdateTestResult(TestResult.PASS);
                                    else
                                        nptc_8_4_19_3.UpdateTestResult(TestResult.FAIL);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(nptc_8_4_19_3, nptc_8_4_19_response.GlobalPktIndex, nptc_8_4_19_response.dStartTime, nptc_8_4_19_response.dStopTime);
                                }
                                else
                                {
                                    // No response also counts as a pass, and here the request
                                    // packet itself is linked to the result because there is no
                                    // response packet.
                                    nptc_8_4_19_3.UpdateTestResult(TestResult.PASS);
                                    nptc_8_4_19_3.UpdateTestDesc("No response is observed for SRQ/en data packet at " + StaticHelpers.FormatTime(nptc_8_4_19_versPackts[nptc_8_4_19_i].dStartTime, Units.SECONDS), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(nptc_8_4_19_3, nptc_8_4_19_versPackts[nptc_8_4_19_i].GlobalPktIndex, nptc_8_4_19_versPackts[nptc_8_4_19_i].dStartTime, nptc_8_4_19_versPackts[nptc_8_4_19_i].dStopTime);
                                }


                            }
                        }
                        // Sub-test 3 is added once after the loop. If no request was graded, its
                        // result and description were never updated.
                        qITest.AddTest(nptc_8_4_19_3, true);

                        // Sub-test 2 counts responses of any type. For example, three graded
                        // requests with two answered pass, even if neither answer was UTP, while
                        // only one answer fails.
                        if (nptc_8_4_19_srqPackets.Count < 2)
                            nptc_8_4_19_2.UpdateTestResult(TestResult.FAIL);
                        else
                            nptc_8_4_19_2.UpdateTestResult(TestResult.PASS);
                        // A response is only added right after its request is added to the
                        // not-supported list, so a non-empty response list means First() there
                        // finds the first graded request.
                        if (nptc_8_4_19_srqPackets.Count > 0)
                            ModuleHelperTPR.Map_TestResult_Index_Timing(nptc_8_4_19_2, nptc_8_4_19_srqNotsupported.First().GlobalPktIndex, nptc_8_4_19_srqNotsupported.First().dStartTime, nptc_8_4_19_srqNotsupported.First().dStopTime);
                        // Two descriptions are added: the number of graded requests, then the
                        // number of responses logged for them.
                        nptc_8_4_19_2.UpdateTestDesc("Tester sent " + nptc_8_4_19_srqNotsupported.Count.ToString() + " SRQ/en packets.", -1);
                        nptc_8_4_19_2.UpdateTestDesc("TPR logged " + nptc_8_4_19_srqPackets.Count.ToString() + " response packets for SRQ/en packets.", -1);
                        qITest.AddTest(nptc_8_4_19_2, true);
                    }
                    else
                    {
                        // With no earlier negotiation phase, sub-test 1 gets this description and
                        // Error and is added again.
                        nptc_8_4_19_1.UpdateTestDesc("BSUT could not able to enter into Negotiation Phase..", -1);
                        nptc_8_4_19_1.UpdateTestResult(TestResult.Error);
                        qITest.AddTest(nptc_8_4_19_1, true);
                    }
                }
                else
                {
                    // With no calibration phase holding an RP packet, only sub-test 1 is reported,
                    // as Error.
                    nptc_8_4_19_1.UpdateTestDesc("BSUT could not able to enter into Calibration phase with atleast one RP packet..", -1);
                    nptc_8_4_19_1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(nptc_8_4_19_1, true);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level with the test id; sub-results added before
                // the exception stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return flag;
        }

        /// <summary>
        /// Only one status element is watched: a Specific Request packet matched on its
        /// PTx_SEND_SRQ decoded field. The count argument 1 matches that single element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement conDetect = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.PTx_SEND_SRQ);
            conDetect.strReceivedExpData = "Tester sent SRQ/en data packet.";
            conDetect.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            statusMessageElements.Add(conDetect);

            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
