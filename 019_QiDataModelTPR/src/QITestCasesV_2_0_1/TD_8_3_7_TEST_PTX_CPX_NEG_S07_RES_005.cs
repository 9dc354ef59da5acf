/*
 * Drives one negotiation-phase case over the tester link itself instead of through an inner
 * object. ExecuteTestcase starts the comm service, builds a payload and steps the tester through
 * two user interactions. It then polls for messages and stores them as one QIvalidationhelper; the
 * service is stopped whether or not the case was selected. ValidateTest checks the first helper in
 * three stages (phase found, initialisation packet after the last set request, reply to it) and
 * adds each stage as a sub-result. An empty helper list makes validation report SetupError, so
 * ExecuteTestcase must run first.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System.Windows.Forms;
using static QiDataResultsModel.QITestResult;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_8_3_7_TEST_PTX_CPX_NEG_S07_RES_005 : iTestCase
    {

        private QI_TesterCommCfg m_ObjComm = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase with one entry per selected run; ValidateTest reads only the
        /// first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_3_7_TEST_PTX_CPX_NEG_S07_RES_005()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executes the PTx/PRx Testcase
        /// Utilizes the TesterCommLib functionalities to:
        /// 1) Start the CommServiceLib service.
        /// 2) Scan/Connect the Comm Port. With COMPort(BSUT)
        /// 3) BSUT and Tester communication.
        /// 4) Stop the CommServiceLib service.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // The service is started before the selection check, so unselected cases still start
            // and stop it. The test id string is the key for both the start and the stop call.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // On a fresh instance an unselected case adds no helper, so ValidateTest later takes
            // the SetupError path.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Create QI data packets with necessary parameters and call StartTestCase function, 
                // the data packets has to be added in a list of byte
                List<byte> iFullPHPayload = new List<byte>();
                // The payload is the byte list that EnumDecodeV_1_3 returns for this enum value,
                // with two fixed bytes appended after it. The whole list is then passed to
                // StartTestCase_V_1_3.
                iFullPHPayload = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3.NFCIP_1_Mode_Not_Configured_F1_F2_F3), -1);
                iFullPHPayload.Add(0x03);
                iFullPHPayload.Add(0xE0);
                //Each TC has their own sequence of packets, so update the function with SectionID 
                ObjComm.StartTestCase_V_1_3(7, CoilType.FB500_Sense, SectionID.PTX_CPX_NEG, false, true, iFullPHPayload);

                //Once placing the BSUT inside the Coil(In required position), the below function has to be called while user plays with Tester UI.
                ObjComm.Pol_UserInteractions(TestAction.ExecuteNext, CoilType.RefCoil, true, true);
                // Runs after the Next step on the reference coil. This Proceed step uses the FB500
                // sense coil that the case was started with.
                ObjComm.Pol_UserInteractions(TestAction.ExecuteProceed, CoilType.FB500_Sense, true, true);

                //poll fr the quick interval constantly to get the messages in TestCase UI
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the messages the poll collected, with no compliance subtest and the FB500
                // sense coil. A second run on the same instance appends another entry that
                // validation never reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.FB500_Sense));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            // Always false; ValidateTest writes the verdict into the test result object.
            return flag;
        }

        /// <summary>
        /// Function to validate the TestCase.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool flag = false;
            // A count of zero means execution captured nothing. The detailed checks are then
            // skipped and the case is marked SetupError with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload always returns false, so flag stays false here. Its verdict is the
                // set of sub-results it adds to TestResultObject.
                flag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SetupError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return flag;
        }

        /// <summary>
        /// Inner function Of ValidateTest for a Specific testcase logic
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            // Three sub-results, numbered 1 to 3, each added to qITest only on paths that reach
            // it. A missing phase adds stage one alone, a missing set request adds stages one and
            // two, and otherwise all three are added.
            QITestResult objValidateTest = new QITestResult("TD_8_3_7 : Verify Negotiation Phase", 1);
            QITestResult objValidateTest2 = new QITestResult("TD_8_3_7 : Verify SRQ packet", 2);
            QITestResult objValidateTest3 = new QITestResult("TD_8_3_7 : Verify the Response of SRQ packet", 3);
            try
            {
                // Looks for the reference-coil transmit phase that contains a PTX_CPX_DET_SetReq.
                // If none is found, the case fails at stage one.
                QIPhaseControl objQIPhasectrl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.TransmitType_RefCoil, MsgType.PTX_CPX_DET_SetReq,0, MsgDecodedEnum.Payload);
                if (objQIPhasectrl != null)
                {
                    objValidateTest.UpdateTestResult(TestResult.Info);
                    qITest.AddTest(objValidateTest, true);
                    // lastSubsetInitialisationData stays null unless the next message passes both
                    // checks below, and stage three branches on that null.
                    QIMsg lastSubsetInit = null, lastSubsetInitialisationData = null;
                    // The last set request in the phase, as the helper picks it by subset-number
                    // code. If there is none, stage two fails and stage three is never evaluated.
                    lastSubsetInit = ObjComm.objhelper.GetExpectedLastQIMessage(objQIPhasectrl.qIMsgs, MsgType.PTX_CPX_DET_SetReq, MsgDecodedEnum.PayloadSBSTNumCode, 2);
                    if (lastSubsetInit != null)
                    {
                        QIMsg immediatemsg = ObjComm.objhelper.GetImmediateQImsg(objQIPhasectrl.qIMsgs, lastSubsetInit,true, MsgDecodedEnum.PayloadSBSTNumCode);
                        // A missing next message gives null here and fails just like a message of
                        // another type.
                        if (immediatemsg?.msgType == MsgType.PTX_CPX_DATA_MsgInitialisation)
                        {
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(immediatemsg.iMsgElements, MsgDecodedEnum.PayloadSBSTNumCode);

                            // Example: an initialisation message whose subset number decodes to 3
                            // is kept, and stage two is marked Info. One that decodes to 2 or 4
                            // fails stage two, and stage three then reports that the tester sent
                            // nothing.
                            if (qIMsgElement.DecodedVal == 3)
                            {
                                lastSubsetInitialisationData = immediatemsg;
                                ObjComm.objhelper.VerifySpecificRequest_V3(objValidateTest2, lastSubsetInitialisationData, 3, 7, 0x00, -1, -1,-1);
                                objValidateTest2.UpdateTestResult(TestResult.Info);
                                objValidateTest2.UpdateTestDesc("Tester send SRQ/PSICC data packet at " + StaticHelpers.FormatTime(lastSubsetInitialisationData.dStartTime));
                                objValidateTest2.UpdateTestDesc("SRQ/PSICC is sent next immediate to SRQ/PSMR packet");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(objValidateTest2, lastSubsetInitialisationData.GlobalPktIndex, lastSubsetInitialisationData.dStartTime, lastSubsetInitialisationData.dStartTime);

                            }
                            else
                            {
                                objValidateTest2.UpdateTestResult(TestResult.FAIL);
                                objValidateTest2.UpdateTestDesc("SRQ/PSICC is not sent next immediate to SRQ/PSMR packet");
                            }
                        }
                        else
                        {
                            objValidateTest2.UpdateTestResult(TestResult.FAIL);
                            objValidateTest2.UpdateTestDesc("SRQ/PSICC is not sent next immediate to SRQ/PSMR packet");
                        }
                        // Stage two is added on both its Info and FAIL paths before stage three is
                        // looked at.
                        qITest.AddTest(objValidateTest2, true);

                        if (lastSubsetInitialisationData != null)
                        {
                            // Searches the helper's full message list, not only the phase's
                            // messages, for the reply to the initialisation packet.
                            QIMsg lastSubsetInitResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, lastSubsetInitialisationData, MsgDecodedEnum.CommonPayloadCodes);
                            if (lastSubsetInitResponse != null)
                            {
                                // A reject reply gives Info, and RFU_2, an EOB notification or a
                                // data request give PASS. Any other reply type sets no result, but
                                // its type is still written to the description.
                                if (lastSubsetInitResponse.msgType == MsgType.PTX_CPX_DATA_MsgReject) objValidateTest3.UpdateTestResult(TestResult.Info);
                                else if (lastSubsetInitResponse.msgType == MsgType.PTX_CPX_DATA_RFU_2 || lastSubsetInitResponse.msgType == MsgType.PTX_CPX_DATA_EOBNotification || lastSubsetInitResponse.msgType == MsgType.PTX_CPX_DATA_MsgDataReq) objValidateTest3.UpdateTestResult(TestResult.PASS);
                                objValidateTest3.UpdateTestDesc("Response for SRQ/PSICC packet is " + lastSubsetInitResponse.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(objValidateTest3, lastSubsetInitResponse.GlobalPktIndex, lastSubsetInitResponse.dStartTime, lastSubsetInitResponse.dStartTime);
                            }
                            else
                            {
                                objValidateTest3.UpdateTestResult(TestResult.FAIL);
                                objValidateTest3.UpdateTestDesc("No response was generated for SRQ/PSICC packet , verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // Reached when the next message was missing, was of another type, or
                            // had a subset number other than 3.
                            objValidateTest3.UpdateTestDesc("Tester unable to send SRQ/PSICC packet , Verify the setup and rerun");
                            objValidateTest3.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(objValidateTest3, true);
                    }
                    else
                    {
                        objValidateTest2.UpdateTestDesc("Tester unable to send Specific request packet , Verify the set up and rerun");
                        objValidateTest2.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(objValidateTest2, true);
                    }

                }
                else
                {
                    objValidateTest.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packet , Verify the setup and rerun");
                    objValidateTest.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(objValidateTest, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the case name and not rethrown. Sub-results added
                // before the throw stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }

            return flag;
        }
        /// <summary>
        /// Builds the status description handed to waitforvalidMsgs: one element for
        /// PTX_CPX_DET_SetReq, decoded by request code. It carries the texts to show once the
        /// message has arrived or while it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusMsgElement = new List<StatusMessageElement>();
            StatusMessageElement negInit = new StatusMessageElement(AppFrameWork.MsgType.PTX_CPX_DET_SetReq, false, 1, AppFrameWork.MsgDecodedEnum.PayloadReqCode);
            negInit.strReceivedExpData = "Tester sent SRQ/FSK data packet.";
            negInit.strNotreceivedExpData = "Tester yet to send SRQ/FSK data packet, please adjust the coil!";
            lststatusMsgElement.Add(negInit);
            return new StatusMessage(lststatusMsgElement, 1);
        }
    }
}
