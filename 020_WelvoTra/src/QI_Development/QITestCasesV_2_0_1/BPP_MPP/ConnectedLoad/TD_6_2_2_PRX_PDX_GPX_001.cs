/*
 * Checks that a power receiver stays in the power transfer phase for at least 300 time units,
 * which the result text calls 5 minutes. The constructor reads the extended power class flag from
 * the project's ESDF configuration. When the flag is set, ExecuteTestcase marks the test NA and
 * ValidateTest does nothing. Otherwise ExecuteTestcase starts the tester service, waits for a
 * control error packet and stores the captured messages as one helper. ValidateTest then scans
 * that helper's power transfer phases through ValidateSubtest.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static WelvoTra.QI_TesterCommCfg;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.ConnectedLoad
{
    public class TD_6_2_2_PRX_PDX_GPX_001 : iTestCase,iUpdateTestcaseReflection
    {
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Set once in the constructor; chooses between the NA path and the real test in both
        /// ExecuteTestcase and ValidateTest.
        /// </summary>
        private bool isExtendedProtocolSupported;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_6_2_2_PRX_PDX_GPX_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            // The boolean returned by TryExtractEsdfValue is discarded, so only the out value
            // steers the test.
            _ = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.ExtendedWirelessPowerClass, out isExtendedProtocolSupported,ESDFComboBoxEntries.BPPOnly);
        }

        public bool ExecuteTestcase()
        {
            bool retValue = false;
            if (!isExtendedProtocolSupported)
            {
                // Stop_Service below runs whether or not the test is selected, so every
                // Start_Service here is paired with a stop.
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.startTestCase_V201(SectionID_V201._6, 3, 1, CoilType.NONE);
                    // Blocks until the status messages from AddStatusMsgs are seen or the
                    // ten-minute delay elapses, then the captured packets are kept as a single
                    // helper.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotApplicable, testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // Extended-class products get an NA subresult here, and ValidateTest leaves it
                // untouched.
                QITestResult result = new QITestResult("Testcase is applicable only for BPP/EPP power receiver products", 1);
                result.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.AddTest(result);
            }

            return retValue;
        }

        /// <summary>
        /// Validate the test result
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            try
            {
                if (!isExtendedProtocolSupported)
                {
                    // Only the first helper is validated, since ExecuteTestcase adds at most one;
                    // an empty list means no capture and gives Undefined.
                    if (qIvalidationhelpers.Count > 0)
                    {
                        _ = ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retValue;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            QITestResult subTestObj = new QITestResult("TD_6_2_2 : Check Power Transfer Phase");
            try
            {
                // Any phase whose first-to-last message span reaches 300 is enough. For example,
                // start 12.0 and stop 320.5 give 308.5, which passes and ends the loop.
                List<QIPhaseControl> powerTransferPhase = QiPktData.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
                if (powerTransferPhase.Count > 0)
                {
                    foreach (var item in powerTransferPhase)
                    {
                        // An empty qIMsgs list makes First or Last throw; the catch then logs it
                        // and subTestObj is never added.
                        if ((item.qIMsgs.Last().dStopTime - item.qIMsgs.First().dStartTime) >= 5 * 60d)
                        {
                            subTestObj.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(subTestObj, item.qIMsgs.First().dStartTime, item.qIMsgs.Last().dStopTime, "PRx stayed in Power Transfer Phase for 5 min without interruption");
                            break;
                        }
                    }
                    // Reached when no phase met the threshold, so one FAIL subresult is added.
                    if (subTestObj.TestResult != TestResult.PASS)
                    {
                        subTestObj.UpdateTestResult(TestResult.FAIL);
                        subTestObj.UpdateTestDesc("PRx didn't stayed in Power Transfer Phase for 5 min");
                    }
                    testobj.AddTest(subTestObj);
                }
                else
                {
                    // With no power transfer phase at all, the parent result is set to Undefined
                    // and no subresult is added.
                    testobj.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets");
                    testobj.UpdateTestResult(TestResult.Undefined);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retValue;
        }

        /// <summary>
        /// Builds the single expected-message entry that waitforvalidMsgs watches for: a
        /// CONTROL_ERROR control packet, with texts shown while waiting and once it is seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            StatusMessageElement statusMessage = new StatusMessageElement(MsgType.CONTROL, false, 1, MsgDecodedEnum.CONTROL_ERROR);
            statusMessage.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            statusMessage.strNotreceivedExpData = string.Format("TPT yet to log Control error packet, please wait until PRx sends Control error packet!");
            list.Add(statusMessage);
            return new StatusMessage(list, 1);
        }

         /// <summary>
         /// Left empty, so grouped messages are ignored and qIvalidationhelpers holds only what
         /// ExecuteTestcase added.
         /// </summary>
         public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

    }
}
