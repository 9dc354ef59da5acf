/*
 * Measures the receiver's tdelay in the power transfer phase and checks that it does not send the
 * next data packet too early after a control error packet. ValidateTest passes ValidateSubtest the
 * first helper captured by ExecuteTestcase on test coil A. ValidateSubtest takes tdelay from the
 * last Power_Control_Hold_off packet or defaults it to 5 ms, keeps up to the first 100 control
 * error packets, and passes both, with all data packets, to ObjComm.objhelper.UpdateTdelay_MinMAx.
 * Subtests are added in the order 2, 3, 1, because the early-packet check needs the tdelay and
 * packet list built by the other two. In dev mode a reference CSV is also written.
 */
using AppFrameWork;
using Microsoft.AspNetCore.Http.Features;
using QiDataResultsModel;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;


namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// Test Description: To verify Measure tdelay
    /// </summary>
    public class TD_8_4_25_PRX_CPX_POW_S11_TIM_001 : iTestCase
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
        public TD_8_4_25_PRX_CPX_POW_S11_TIM_001()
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
                ObjComm.startTestCase_V201(SectionID_V201.SECTION_ID_POWER_TRANSFER, 4, 1,
               CoilType.WIRELESS_POWER_RECEIVER_TEST_COIL_A);
                // Waits, bounded by the ten-minute timing parameter, with the Control_Error status
                // element from AddStatusMsgs.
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
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            QITestResult subtest0 = new QITestResult("TD_8_4_25 : Verify Power Transfer Phase", 0);
            QITestResult subtest1 = new QITestResult("TD_8_4_25 : Verify that a Power Receiver does not send a next data packet too early", 1);
            QITestResult subtest2 = new QITestResult("TD_8_4_25 : Measure tdelay", 2);
            QITestResult subtest3 = new QITestResult("TD_8_4_25 : Verify minimum CE data packets", 3);


            StringBuilder sb;

            try
            {
                // Read once per validation; it decides only whether the reference CSV is written
                // at the end.
                bool devMode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DevMode);
                sb = new StringBuilder();
                double tdelay_ms = 0;
                // The upper limit on how many control error packets are passed to the tdelay
                // check.
                int count = 100;
                // A null result is reported on subtest 0 as no Digital Ping.
                var allMsgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);

                if (allMsgs != null)
                {
                    var dataPackets = allMsgs.FindAll(v => v.msgCategory == MsgCategory.DataPackets);
                    #region TD_8_4_25_PRX_CPX_POW_S11_TIM_001 verify tdelay
                    // Hold-off packets are taken from the data packets of the chosen attach/detach
                    // pair.
                    var pchPackets = dataPackets.FindAll(x => x.msgType == MsgType.Power_Control_Hold_off);

                    if (pchPackets.Count == 0)
                    {
                        // Without a hold-off packet, 5 ms is used as tdelay.
                        tdelay_ms = 5;
                        subtest2.UpdateTestDesc("PCH packet is not logged, tdelay set to 5ms");
                    }
                    else
                    {
                        // Only the last hold-off packet counts, and its CommandExtension decoded
                        // value is used as tdelay in milliseconds. Example: a decoded value of
                        // 7.25 gives "Measured tdelay is 7.25ms" through the 0.### format.
                        QIMsg pchLastPacket = (QIMsg)pchPackets.Last();
                        var tdelay = pchLastPacket.iMsgElements.Find(x => x.msgDecoded.Equals(MsgDecodedEnum.CommandExtension));
                        tdelay_ms = tdelay.DecodedVal;

                        ObjComm.objhelper.UpdateTestResultswithMapping(subtest2, pchLastPacket, "Measured tdelay is " + tdelay_ms.ToString("0.###") + "ms");

                    }
                    // Subtest 2 passes in both branches; it records which tdelay is used rather
                    // than testing it.
                    subtest2.UpdateTestResult(TestResult.PASS);
                    testobj.AddTest(subtest2);
                    #endregion

                    var CEPackets = dataPackets.FindAll(x => x.msgType == MsgType.Control_Error) ?? new List<iMsg>();
                    var logPackets = new List<iMsg>();

                    string description = "";
                    // Example: 140 control error packets keep the first 100 and pass, while 60
                    // keep all 60 and fail with "TPT logged 60 CE data packets".
                    if (CEPackets.Count >= 100)
                    {
                        logPackets = CEPackets.GetRange(0, count);
                        subtest3.UpdateTestResult(TestResult.PASS);
                        description = "TPT logged more than 100 CE data packets";
                    }
                    else
                    {
                        logPackets.AddRange(CEPackets);
                        subtest3.UpdateTestResult(TestResult.FAIL);
                        description = $"TPT logged {CEPackets.Count} CE data packets";
                    }

                    // With no control error packets the description is set without a mapping.
                    if (logPackets.Count > 0)
                        ObjComm.objhelper.UpdateTestResultswithMapping(subtest3, logPackets.First().GlobalPktIndex, logPackets.First().dStartTime,
                        logPackets.Last().dStopTime, description);
                    else
                        subtest3.UpdateTestDesc(description);

                    testobj.AddTest(subtest3);

                    // This call must come after tdelay_ms and logPackets are set; it gets the kept
                    // control error packets, all data packets and the tdelay, and fills subtest 1.
                    ObjComm.objhelper.UpdateTdelay_MinMAx(subtest1, logPackets, dataPackets, tdelay_ms, true);

                    testobj.AddTest(subtest1);


                    if (devMode)
                    {
                        // The path is built from the temp report directory, a ReferenceData folder
                        // and the test case's short name; StreamWriter replaces any existing file
                        // of that name.
                        string filePath = FWAppObj.FWHost.DirTempreport + "\\ReferenceData\\" + EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) + "_tdelay_tcontrol.csv";
                        // The using block closes the writer even if writing throws.
                        using (StreamWriter sw = new StreamWriter(filePath))
                        {
                            sw.WriteLine("Control Error Stop time (sec), Next Data packet Start time (sec), tdelay_tcontrol (sec)");
                            sw.WriteLine(sb);

                        }
                    }

                }
                else
                {
                    subtest0.UpdateTestResult(TestResult.FAIL);
                    subtest0.UpdateTestDesc("TPT didn't logged Digital Ping");
                    testobj.AddTest(subtest0);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; subtests added before the throw stay on the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return result;
        }



        /// <summary>
        /// Method to insert the Status message into the list
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> liststatuselements = new List<StatusMessageElement>();
            // One Control_Error element keyed on the control-error identifier, with the texts
            // shown once a control error packet is logged and while one is still awaited.
            liststatuselements.Add(new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.ControlErrorPacketIdentifier, null)
            {
                strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase",
                strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!"
            });

            return new StatusMessage(liststatuselements);
        }
        #endregion





    }
}
