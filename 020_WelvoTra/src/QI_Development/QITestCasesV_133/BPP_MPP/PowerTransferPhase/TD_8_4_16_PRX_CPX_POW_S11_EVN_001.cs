/*
 * Runs an authentication check during the power transfer phase, and only when the project's ESDF
 * configuration reports power transfer authentication as supported; otherwise the case is marked
 * NA. The constructor reads that setting, then ExecuteTestcase starts the tester service, captures
 * messages and stores them as a single validation helper. ValidateTest must run afterwards: it
 * passes that helper to ValidateSubtest. The first subtest checks that 1000 data packets were
 * logged. The second checks that the first ADT packet after each ADC/auth packet has an even
 * header byte.
 */
using AppFrameWork;
using DorvoNor;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms.DataVisualization.Charting;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_16_PRX_CPX_POW_S11_EVN_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private TestCaseDetails testObj = null;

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
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// isAuthSup is written only by the ESDF lookup in the constructor and decides whether
        /// ExecuteTestcase runs the capture at all.
        /// </summary>
        private bool isAuthSup, isCsvReq = false;
        private string runReferencePath = "";
        private bool isNewApproach = false;
        public TD_8_4_16_PRX_CPX_POW_S11_EVN_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a static flag on ModuleHelperTPT, so the power transfer phase check is switched
            // on in shared helper state as soon as this test case is constructed.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            
            isCsvReq = AppFrameWork.FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsCsvRequired);
            
            // The ReferenceData folder under the temporary report directory is created if it does
            // not exist, so constructing the test case touches the disk.
            runReferencePath = AppFrameWork.FWAppObj.FWHost.DirTempreport + @"\ReferenceData";
            if (!Directory.Exists(runReferencePath))
            {
                Directory.CreateDirectory(runReferencePath);
            }
            isNewApproach = true;
            AppFrameWork.AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.POWER_TRANSFER_AUTHENTICATION_SUPPORTED, out isAuthSup);
        }
        public bool ExecuteTestcase()
        {
            bool teststatus = false;
            // When authentication is not supported the service is never started and nothing is
            // added to qIvalidationhelpers, so ValidateTest later finds an empty list.
            if (isAuthSup)
            {
                // Start_Service and Stop_Service bracket the run by test ID even when the case is
                // not selected; only the capture itself depends on m_IsSelected.
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.startTestCase_V201(SectionID_V201.BPP_PowerTransferPhase, Res_EPP1.ID_21);
                    // Waits for messages using the ten-minute timing parameter and the empty
                    // running-mode status message built by AddStatusMsgs.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The captured messages become the helper that ValidateTest reads back at
                    // index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                testCase.TestResultObject.TestResult = TestResult.NA;
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable for Power Receiver Products supporting authentication");
            }
            // The return value stays false; the outcome travels in testCase.TestResultObject.
            return teststatus;
        }
        public bool ValidateTest()
        {
            const bool testresult = false;
            try
            {
                // Only the first helper is validated; any further helpers appended by repeated
                // runs are not read here.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the result keeps whatever subtests were
                // added before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return testresult;
        }

        #region V1.5 Validation Functions
        /// <summary>
        /// Sub Test Validation
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;

            bool testResult = false;
            try
            {
                #region Validation Subtest 1
                var TD_8_4_16_Test1 = new QITestResult("TD_8_4_16 : Log first 1000 received data packet");
                var TD_8_4_16_Test2 = new QITestResult("TD_8_4_16 : Verify ADT data packet following ADC/auth data packet");

                #region Subtest 1 Validation
                //Getting first 1000 data packets 
                List<QIMsg> DataPackets = QiPktData.qIMsgs.FindAll(s => s.msgCategory == MsgCategory.Data_Packet).Take(1000).ToList();
                // Take(1000) caps the list, so PASS needs exactly 1000 data packets; a capture
                // with 640 gives INCOMPLETE.
                TD_8_4_16_Test1.UpdateTestResult((DataPackets?.Count >= 1000) ? TestResult.PASS : TestResult.INCOMPLETE);
                
                // First and Last throw on an empty list, so the mapping call is made only when at
                // least one packet exists.
                if (DataPackets.Count > 0)
                {
                    ObjComm.objhelper.UpdateTestResultswithMapping(TD_8_4_16_Test1, DataPackets.First().GlobalPktIndex, DataPackets.First().dStartTime, DataPackets.Last().dStopTime, "TPT logged " + DataPackets?.Count + " received data packets");
                }
                else
                {
                    TD_8_4_16_Test1.UpdateTestResult(TestResult.INCOMPLETE);
                }
                TD_8_4_16_Test1.UpdateTestDesc(string.Format("TPT logged first {0} received data packets", DataPackets?.Count));
                testobj.AddTest(TD_8_4_16_Test1);
                #endregion
                #region Subtest 2 Validation
                //Getting every ADC/Auth packets, Started data packets
                List<QIMsg> AllADCauth = DataPackets.FindAll(s => s.msgType == MsgType.CertificateResponse && s.iMsgElements.GetMsgElement(MsgDecodedEnum.Auth_Req_Res).DecodedVal == 2);
                if ((AllADCauth?.Count > 0))
                {
                    for (int j = 0; j < AllADCauth.Count; j++)//start=node1,end=last
                    {
                        //getting ADT data packets following auh/ADC
                        if (!(AllADCauth.Count < (j + 1)))
                        {
                            // Each window runs from one ADC/auth packet to the next; the last
                            // window ends at the final data packet. For auth packets starting at
                            // 1.0 s and 3.0 s, the windows are (1.0, 3.0) and (3.0, start of last
                            // packet), exclusive at both ends.
                            QIMsg nextPkt = DataPackets.Last();
                            if (AllADCauth.Count > (j + 1))
                                nextPkt = AllADCauth[j + 1];

                            var Alladttpkts = DataPackets.FindAll(x => x.dStartTime > AllADCauth[j].dStartTime && x.dStartTime < nextPkt.dStartTime)?.Where(v => CommonHelper.allADTpackets.Contains(v.msgType))?.ToList();
                            if (Alladttpkts?.Count > 0)
                            {
                                // Only the first ADT packet in each window is checked, by whether
                                // its first byte, the header, is even.
                                if (Alladttpkts.First().PktByteList[0] % 2 == 0)
                                {
                                    // PASS is set per window and overwritten by later windows.
                                    // FAIL and INCOMPLETE both break out, so the result stays PASS
                                    // only when every window had an even-headed ADT packet.
                                    TD_8_4_16_Test2.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    TD_8_4_16_Test2.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(TD_8_4_16_Test2, Alladttpkts.First(), "logged ADT data packets have an odd header");
                                    break;
                                }
                            }
                            else
                            {
                                // An ADC/auth packet with no ADT packet before the next window
                                // boundary ends the check as INCOMPLETE, mapped to that time
                                // window.
                                TD_8_4_16_Test2.UpdateTestResult(TestResult.INCOMPLETE);
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(TD_8_4_16_Test2, AllADCauth[j].dStartTime, nextPkt.dStartTime, "TPT failed to log ADT data packet after ADC/auth");
                                break;
                            }
                        }
                    }
                    if (TD_8_4_16_Test2.TestResult == TestResult.PASS)
                    {
                        TD_8_4_16_Test2.UpdateTestDesc("All logged ADT data packet have an even header");
                        // On PASS the mapping spans from the first ADC/auth packet's header start
                        // to the last one's stop time.
                        ModuleHelperTPT.Map_TestResult_Index_Timing(TD_8_4_16_Test2, AllADCauth.First().GlobalPktIndex, AllADCauth.First().dStartheaderTime, AllADCauth.Last().dStopTime);
                    }
                    testobj.AddTest(TD_8_4_16_Test2);

                }
                else
                {
                    // With no qualifying ADC/auth packet among the first 1000 data packets, the
                    // ADT check is reported as INCOMPLETE.
                    TD_8_4_16_Test2.UpdateTestResult(TestResult.INCOMPLETE);
                    TD_8_4_16_Test2.UpdateTestDesc("TPT failed to log ADC/auth packets");
                    testobj.AddTest(TD_8_4_16_Test2);
                }
                #endregion

                #endregion

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// For Status message addition
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            return new StatusMessage(statusMsgs, (int)SPmode.Running);
        }
    }
}
