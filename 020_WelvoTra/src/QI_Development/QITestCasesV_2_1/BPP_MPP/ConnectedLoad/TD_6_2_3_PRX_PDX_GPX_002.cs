/*
 * Checks that a power receiver stays in the Power Transfer Phase for at least 300 seconds without
 * a break, and runs only when the ESDF says extended protocol is not supported. The constructor
 * reads that ESDF flag once into isExtendedProtocolSupported and sets pTPhaseCheck on the shared
 * ModuleHelperTPT.testSpecificPhaseCheck. When the flag is set, ExecuteTestcase records an
 * INCONCLUSIVE subtest without using the tester, and ValidateTest does nothing. Otherwise
 * ExecuteTestcase runs the power transfer section, waits for a Control Error packet and stores one
 * capture, which ValidateTest hands to ValidateSubtest.
 */
using AppFrameWork;
using TelbeTix;
using ElteNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static AppFrameWork.AppController;

namespace WelvoTra.QI_Development.QITestCasesV_2_1.BPP_MPP.ConnectedLoad
{
    public class TD_6_2_3_PRX_PDX_GPX_002 : iTestCase, iUpdateTestcaseReflection
    {
        /// <summary>
        /// Set only in the constructor. ExecuteTestcase and ValidateTest both branch on it, so they
        /// agree on whether the test runs.
        /// </summary>
        private bool isExtendedProtocolSupported;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_6_2_3_PRX_PDX_GPX_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            bool legacyProtocolDual;
            // ESDFComboBoxEntries.Yes is passed as the last argument of the lookup, and the
            // extracted bool is copied into isExtendedProtocolSupported.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.Extended_protocol_supported, out legacyProtocolDual, ESDFComboBoxEntries.Yes);
            isExtendedProtocolSupported = legacyProtocolDual;
        }
        public bool ExecuteTestcase()
        {
            bool status = false;

            if (!isExtendedProtocolSupported)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if(testCase.TestResultObject.m_IsSelected == true)
                {
                    ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 3, 1, CoilType.Coil13);
                    // The wait limit is the 10-minute delay from QITimingParameters, which is
                    // longer than the 300 seconds the validation requires.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay,
                        ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId, null);
            }
            else
            {
                // On this path no service is started and nothing is captured. ValidateTest skips
                // its Aborted branch because it checks the same flag, so the INCONCLUSIVE subtest
                // is the only outcome.
                QITestResult TD_622_F = new QITestResult("Testcase is applicable only for BPP/EPP power receiver products", 1);
                TD_622_F.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.AddTest(TD_622_F);
            }
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                if(!isExtendedProtocolSupported)
                {
                    if (qIvalidationhelpers.Count > 0)
                    {
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            QITestResult TD_621_02 = new QITestResult("TD_6_2_2 : Check Power Transfer Phase", 1);
            try
            {
                // Every Power Transfer Phase segment in the capture is a candidate, not only the
                // first one.
                var pttmsgs = QiPktData.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
                if (pttmsgs.Count > 0)
                {
                    foreach (var item in pttmsgs)
                    {
                        // The duration runs from the first packet's start to the last packet's
                        // stop. Example: 12.0 to 318.5 gives 306.5, which is at least 300.0, so
                        // the test passes; the pass text reports 300.0 as 5 minutes. A segment
                        // with no packets makes First() throw, which ends in the catch.
                        if (item.qIMsgs.Last().dStopTime - item.qIMsgs.First().dStartTime >= 300.0)
                        {
                            TD_621_02.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(TD_621_02, item.qIMsgs.First().dStartTime, item.qIMsgs.Last().dStopTime, "PRx stayed in Power Transfer Phase for 5 min without interruption");
                            // The first segment that is long enough decides the result, and the
                            // remaining segments are not checked.
                            break;
                        }
                    }
                    // Reached after the loop whether or not a segment passed; any result other
                    // than PASS is turned into FAIL here.
                    if (TD_621_02.TestResult != TestResult.PASS)
                    {
                        TD_621_02.UpdateTestResult(TestResult.FAIL);
                        TD_621_02.UpdateTestDesc("PRx didn't stayed in Power Transfer Phase for 5 min", -1);
                    }
                    testobj.AddTest(TD_621_02);
                }
                else
                {
                    // No Power Transfer Phase segment was logged, so the whole result is Aborted
                    // and no subtest is added.
                    testobj.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets",-1);
                    testobj.UpdateTestResult(TestResult.Aborted);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}",MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MsgIds = new List<StatusMessageElement>();

            StatusMessageElement statusEntry1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.MsgElement_ControlErrValue, null)
            {
                strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase",
                strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!"
            };

            MsgIds.Add(statusEntry1);
            return new StatusMessage(MsgIds);
        }


        /// <summary>
        /// Required by iUpdateTestcaseReflection. The body is empty, so a call changes no state.
        /// </summary>
        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
