/*
 * Checks that a receiver in the power transfer phase sends control error packets, and leaves the
 * check of the interval between them to ObjComm.objhelper.ValidateCEDataPacketRate.
 * ExecuteTestcase captures messages on test coil A and stores them as a QIvalidationhelper; its
 * wait uses a status element that tracks whether a Control_Error packet has been logged.
 * ValidateTest then passes the first stored helper to ValidateSubtest. ValidateSubtest narrows the
 * capture to one attach/detach pair, needs at least 100 control error packets for subtest 1 and
 * hands the whole pair to the rate check for subtest 2.
 */
#region Using directives
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

#endregion

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// Test Description : To verify the control error packet interval
    /// </summary>
    public class TD_8_4_22_PRX_CPX_POW_S11_TCE_001 : iTestCase
    {
        #region public properties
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
        #endregion


        #region private properties
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region constructor
        public TD_8_4_22_PRX_CPX_POW_S11_TCE_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // The flag is reached through the ModuleHelperTPT type, so it is shared state that
            // outlasts this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;

        }
        #endregion

        #region QITest Methods
        /// <summary>
        /// Executes the test case
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // The service bracket runs whether or not the test is selected; only the capture
            // depends on m_IsSelected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.SECTION_ID_POWER_TRANSFER, 3, 1,
               CoilType.WIRELESS_POWER_RECEIVER_TEST_COIL_A);
                // Waits, bounded by the ten-minute timing parameter, with the Control_Error status
                // element built in AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }
        /// <summary>
        /// Validates the test case results.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                // Only the first helper is validated; an empty list fails the case with a rerun
                // hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return result;
        }

        /// <summary>
        /// Validate Subtest If We have any Subtest for this test case.
        /// </summary>
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper qiPktData)
        {
            QITestResult subtest1 = new QITestResult("TD_8_4_22 : Verify Power Transfer phase", 1);
            QITestResult subtest2 = new QITestResult("TD_8_4_22 : Verify tinterval for first 100 CE data packets", 2);

            try
            {
                // 100 is the expected gap between control error packets in milliseconds, and 350
                // is the tolerance; both go to ValidateCEDataPacketRate unchanged.
                int CEmsgRate = 100;//Msg every 100ms
                int CEmsgTolerence = 350;
                // A null result means no attach/detach pair was found, and it is reported on
                // subtest 1 as no Digital Ping.
                var msgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(qiPktData.allmgs);

                if (msgs != null)
                {
                    var CEPackets = msgs.FindAll(x => x.msgType == MsgType.Control_Error) ?? new List<iMsg>();

                    // Example: 120 control error packets pass and 80 fail; the list is not
                    // trimmed, so the mapping below spans all of them.
                    if (CEPackets.Count < 100)
                        subtest1.UpdateTestResult(TestResult.FAIL);
                    else
                        subtest1.UpdateTestResult(TestResult.PASS);

                    // With no control error packets there is nothing to map, so only the
                    // description is set.
                    if (CEPackets.Count > 0)
                        ObjComm.objhelper.UpdateTestResultswithMapping(subtest1, CEPackets.First().GlobalPktIndex, CEPackets.First().dStartTime,
                        CEPackets.Last().dStopTime, string.Format("TPT logged {0} CE data packets in Power Transfer phase", CEPackets.Count));
                    else
                        subtest1.UpdateTestDesc("TPT didn't logged CE data packets in Power Transfer phase");
                    testobj.AddTest(subtest1);

                    // The rate check gets the full message list, not only CEPackets, so it makes
                    // its own selection; subtest 2 is added even when subtest 1 has failed.
                    ObjComm.objhelper.ValidateCEDataPacketRate(subtest2, msgs, CEmsgTolerence, CEmsgRate);
                    testobj.AddTest(subtest2);

                }
                else
                {
                    // Only subtest 1 is reported in this case; subtest 2 is not added.
                    subtest1.UpdateTestResult(TestResult.FAIL);
                    subtest1.UpdateTestDesc("TPT didn't logged Digital Ping");
                    testobj.AddTest(subtest1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; subtests added before the throw stay on the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release,
                    string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Method to insert the Status message into the list
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> liststatuselements = new List<StatusMessageElement>();
            // One Control_Error element keyed on the control-error identifier, with the texts
            // shown once a control error packet is logged and while one is still awaited.
            liststatuselements.Add(new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.ControlErrorPacketIdentifier)
            { strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase", strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!" });
            return new StatusMessage(liststatuselements);
        }
        #endregion





    }
}
