/*
 * Checks that a power receiver which declares PCH support in its configuration sends a Power
 * Control Hold-off packet with a PCH time of 5 to 100 ms. The constructor reads PCH support once.
 * ExecuteTestcase then drives the tester and stores the captured messages in qIvalidationhelpers.
 * ValidateTest reads that list afterwards and passes its first entry to ValidateSubtest, which
 * adds subresults to the test's result object. The list is the only state passed between the two
 * phases, so ExecuteTestcase must run before ValidateTest.
 */
using AppFrameWork;
using WelvoTra;
using static WelvoTra.ModuleHelperTPT;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase
{
    public class TD_8_2_7_PRX_CPX_CFG_S04_PCH_002 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set once in the constructor. It decides whether anything is captured and whether an
        /// empty capture counts as an error.
        /// </summary>
        private bool isPCHSupported;

        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_7_PRX_CPX_CFG_S04_PCH_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // The flag is reached through the type ModuleHelperTPT, not this instance, so it stays
            // set after this object is gone.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            // The ConfigPCHSupport element of the project's SDF model becomes isPCHSupported,
            // which gates ExecuteTestcase, ValidateTest and the info line in ValidateSubtest.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.ConfigPCHSupport, out isPCHSupported);
        }

        public bool ExecuteTestcase()
        {
            bool IsStartTx = false;
            // Without PCH support no service is started and nothing is captured, so ValidateTest
            // later finds an empty list and keeps the Inconclusive result.
            if (isPCHSupported)
            {
                // The service is started before the selection check and stopped unconditionally
                // below, so every start is paired with a stop even when the test is not selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.startTestCase_V201(SectionID_V201.BPP_MPP, 7, 1, CoilType.MPP_Position_4);
                    // The wait uses the list from AddStatusMsgs, whose only entry is the PCH
                    // packet; the numeric arguments are passed as given.
                    ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Only one entry is ever added per run, and ValidateTest reads only index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testObj.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                testObj.TestResultObject.TestResult = TestResult.INCONCLUSIVE;
                testObj.TestResultObject.UpdateTestDesc("Testcase is applicable to PRx, which supports PCH packet", 1);
            }
            return IsStartTx;
        }

        public bool ValidateTest()
        {
            bool testResult = false;
            try
            {
                // A non-empty list implies PCH support, because ExecuteTestcase adds entries only
                // inside the isPCHSupported branch.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Runs after ValidateSubtest has added its subresults, passing the current
                    // result back through UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }

                else if (isPCHSupported)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Informative, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }

            return testResult;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool testResult = false;
            QiDataResultsModel.QITestResult subtest = new QITestResult("Verify PCH packet", 1);
            // Reached from ValidateTest only with a captured list, so this normally reads
            // "Enabled".
            string PCHstatus = (isPCHSupported) ? "Enabled" : "Disabled";
            QITestResult enhancedlog = new QITestResult($"Info : PCH field is {PCHstatus} in SDF", 2);
            enhancedlog.UpdateTestResult(TestResult.Info);
            testobj.AddTest(enhancedlog);
            try
            {
                //Check whether QIPhaseControl has AD msgs
                List<List<iMsg>> attachDetachPair = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                // Without an attach/detach pair, no PCH check is made and the whole test is marked
                // Error with the Digital Ping description.
                if (attachDetachPair.Count > 0)
                {
                    //Check QIM has PCH packet and validate it
                    QIMsg pchPkt = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Power_Control_Hold_off);
                    if (pchPkt != null)
                    {
                        var pchTimeElem = pchPkt.iMsgElements.GetMsgElement(MsgDecodedEnum.PCH_Time);
                        // Both limits are inclusive: a decoded time of 4 fails, 5 and 100 pass,
                        // and 101 fails.
                        if (pchTimeElem.DecodedVal >= 5 && pchTimeElem.DecodedVal <= 100)
                            subtest.UpdateTestResult(TestResult.PASS);
                        else
                            subtest.UpdateTestResult(TestResult.FAIL);
                        // Ties the verdict to the packet's global index and start/stop times so
                        // the result can be located in the capture.
                        ObjComm.objhelper.UpdateTestResultswithMapping(subtest, pchPkt.GlobalPktIndex, pchPkt.dStartTime, pchPkt.dStopTime, $"TPT logged PCH Time is {pchTimeElem.DecodedVal} ms, limit is 5 to 100 (both inclusive)");
                        testobj.AddTest(subtest);
                    }
                    else
                    {

                        // A missing PCH packet adds an Error entry at level 0 instead of adding
                        // the PCH subtest.
                        var log = new QITestResult($"Tester didn't received PCH data packet ,Eventhough PCH field is enabled in SDF", 0);
                        log.UpdateTestResult(TestResult.Error);
                        testobj.AddTest(log);
                    }
                }

                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Informative, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }

            return testResult;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();
            // Msg5 is the only entry. Its two strings are the texts for when the PCH packet has
            // been seen and while it is still awaited.
            StatusMessageElement Msg5 = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 1, MsgDecodedEnum.Unrecognised_Data_Packet);
            Msg5.strReceivedExpData = "TPT logged PCH packet.";
            Msg5.strNotreceivedExpData = "TPT yet to log PCH packet, please wait until PRx sends PCH packet!";
            msgs.Add(Msg5);
            StatusMessage sts = new StatusMessage(msgs, 1);
            return sts;
        }
    }
}
