/*
 * Runs one compliance test case against a power receiver and grades the captured packet log for
 * quiet windows around Received Power measurements. The caller sets testCase, calls
 * ExecuteTestcase to drive the tester and store the capture in qIvalidationhelpers, then calls
 * ValidateTest. Validation reads twindow and toffset from the Configuration packet and tdelay from
 * the last hold-off packet. It passes those values, with the Received Power packets, to the shared
 * helper ValidateTmeasured_MInMax. Each sub-result is added to testCase.TestResultObject, and a
 * CSV of tmeasured rows is written when a host property asks for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;
using System.Reflection;
using System.Text;
using DorvoNor;
using System.IO;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_33_PRX_CPX_POW_S11_WDW_001 : iTestCase
    {
        /// <summary>
        /// Tester connection object from GetTesterCommCfgObject; every run, mapping and timing call
        /// below goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Holds captures added by ExecuteTestcase; ValidateTest only ever reads the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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
        public TD_8_4_33_PRX_CPX_POW_S11_WDW_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a static flag on ModuleHelperTPT, so merely constructing this test case changes
            // that shared state for any other code that reads it.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool result = false;

            // Start_Service and Stop_Service bracket the run; Stop_Service is reached even when
            // the test is not selected.
            ObjComm.Start_Service(testCase.TestId);

            // When the test is not selected nothing is captured, so ValidateTest later finds an
            // empty list and reports a rerun error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.V201Section_11, 7, 1, CoilType.Coil_LPP_PRx_CPx_I1);
                // Waits for the packets listed by AddStatusMsgs, bounded by the ten-minute timing
                // parameter, before the capture is read.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance_Subtest_DD_Device_Discovery, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            // The outcome is recorded in TestResultObject; the returned value stays false.
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;

            try
            {
                // An empty list means ExecuteTestcase captured nothing, either because the test
                // was not selected or because it was never run.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    // Feeds the object's own TestResult back through UpdateTestResult after the
                    // subtests have been added to it.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TpTata__ErrorNeedToRerun);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e)); }

            return result;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;

            QITestResult itest30 = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 0);
            QITestResult itest31 = new QITestResult("TD_8_4_33 : Verify that a Power Receiver ensures no communications occur during the time window reserved for Received Power measurements", 1);
            QITestResult itest32 = new QITestResult("TD_8_4_33 : Measure toffset and twindow from Configuration packet", 2);
            QITestResult itest33 = new QITestResult("TD_8_4_33 : Measure tdelay", 3);

            try
            {
                // A null return from GetAttachDetachPairMaxMsgs skips every timing check and
                // records only the Power Transfer Phase rerun error.
                List<iMsg> askList = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);

                if (askList != null)
                {
                    List<iMsg> tempList = askList.FindAll(x => x.msgCategory == MsgCategory.Msg_Category_ASK);

                    iMsg objCONFIG = tempList.Find(x => x.msgType == MsgType.Configuration);

                    // tdelay falls back to 5 ms when no hold-off packet was logged; twindow and
                    // toffset stay 0 only on the branch where they are never used.
                    double fTwindow = 0, fToffset = 0, fTdelay = 5;

                    if (objCONFIG != null)
                    {
                        fTwindow = ((QIMsg)objCONFIG).iMsgElements.GetMsgElement(MsgDecodedEnum.TWindow).DecodedVal;
                        fToffset = ((QIMsg)objCONFIG).iMsgElements.GetMsgElement(MsgDecodedEnum.TOffset).DecodedVal;

                        itest32.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest32, (QIMsg)objCONFIG, "Measured twindow " + fTwindow.ToString("0.###") + "ms , toffset " + fToffset.ToString("0.###") + "ms");
                        testobj.AddTest(itest32);

                        // If several hold-off packets exist, the last one wins: with three logged,
                        // the third one's decoded value becomes tdelay.
                        List<iMsg> tmpList = tempList.FindAll(x => x.msgType == MsgType.Power_Control_Hold_off);

                        if (tmpList.Count > 0)
                        {
                            iMsg objCONTROL_ERROR = tmpList.Last();

                            if (objCONTROL_ERROR != null)
                            {
                                fTdelay = ((QIMsg)objCONTROL_ERROR).iMsgElements.GetMsgElement(MsgDecodedEnum.RPPingPwrAdjustRes).DecodedVal;
                            }

                            ObjComm.objhelper.UpdateTestResultswithMapping(itest33, (QIMsg)objCONTROL_ERROR, "Measured tdelay is " + fTdelay.ToString("0.###") + "ms");
                        }
                        else
                            itest33.UpdateTestDesc("PCH packet is not logged, tdelay set to 5ms");

                        // itest33 passes whether tdelay was measured or defaulted; the description
                        // tells which case applied.
                        itest33.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(itest33);

                        // Only ASK packets are passed on; itest31 is filled in by the helper and
                        // added to the results inside VerifyRP8Mesaurement.
                        VerifyRP8Mesaurement(tempList, itest31, fTwindow, fToffset, fTdelay);
                    }
                    else
                    {
                        itest32.UpdateTestResult(TestResult.TpTata__ErrorNeedToRerun);
                        itest32.UpdateTestDesc("TPT didn't logged Configuration packet");
                        testobj.AddTest(itest32);
                    }
                }
                else
                {
                    itest30.UpdateTestResult(TestResult.TpTata__ErrorNeedToRerun);
                    itest30.UpdateTestDesc("TPT didn't logged atleast one RP8 packet");
                    testobj.AddTest(itest30);
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e)); }

            return result;
        }

        private void VerifyRP8Mesaurement(List<iMsg> askList, QITestResult itest, double tWindow, double tOffset, double tDelay)
        {
            try
            {
                // Read up front so the CSV step at the end knows whether to write.
                bool isTMeasured = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TMeasured_To_Excel);

                StringBuilder sb18 = new StringBuilder();

                QITestResult itest29 = new QITestResult("TD_8_4_33 : Verify minimum RP8 packets", 2);

                List<iMsg> rpList = new List<iMsg>();
                // Counting example: with 73 Received Power packets the first 50 go into rpList and
                // the check passes; with 30, all 30 are kept and the result asks for a rerun.
                List<iMsg> rpList1 = askList.FindAll(x => x.msgType == MsgType.ReceivedPower) ?? new List<iMsg>();
                if (rpList1.Count >= 50)
                {
                    rpList = rpList1.GetRange(0, 50);

                    itest29.UpdateTestResult(TestResult.PASS);
                    itest29.UpdateTestDesc("TPT logged more than 50 RP8 packets");
                }
                else
                {
                    rpList.AddRange(rpList1);

                    itest29.UpdateTestResult(TestResult.TpTata__ErrorNeedToRerun);
                    itest29.UpdateTestDesc(string.Format("TPT logged {0} RP8 packets", rpList1.Count));
                }

                // The packet-count result is added before the timing results, so it appears first
                // in the list.
                testCase.TestResultObject.AddTest(itest29);

                QITestResult itest26 = new QITestResult("TD_8_4_33 : Verify tmeasured ≥ tdelay + twindow + toffset + 24 ms", 0);
                QITestResult itest27 = new QITestResult("TD_8_4_33 : Verify tmeasured ≥ twindow + toffset + 6 ms", 1);
                QITestResult itest28 = new QITestResult("TD_8_4_33 : Measure tmeasured", 2);

                // Passes both the first-50 list and the full list; sb18 collects the rows that the
                // CSV step writes below.
                ObjComm.objhelper.ValidateTmeasured_MInMax(itest26, itest27, itest28, itest, askList, tWindow, tOffset, tDelay, sb18, rpList, rpList1);


                testCase.TestResultObject.AddTest(itest);

                if (isTMeasured)
                {
                    // The file name comes from the test case's short name, and opening a
                    // StreamWriter on the path replaces any earlier file of the same name.
                    string path = FWAppObj.FWHost.DirTempreport + "\\ReferenceData\\" + testCase.TestCaseEnum.GetTestCaseShortNameFromEnum() + "_tMeasured.csv";

                    using (StreamWriter sw = new StreamWriter(path))
                    {
                        sw.WriteLine("RP8 Preceding packet (sec), RP8 Header start (sec), tMeasured (msec)");
                        // WriteLine on the builder writes its accumulated text under the header
                        // row.
                        sw.WriteLine(sb18);
                    }
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e)); }
        }

        /// <summary>
        /// Builds the list of packets that waitforvalidMsgs watches for, each with the text shown
        /// once it is received and while it is still pending.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var s4 = new List<StatusMessageElement> { };

            s4.Add(new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.MessageDecodedCount)
            {
                strReceivedExpData = "TPT logged Configuration packet.",
                strNotreceivedExpData = "TPT yet to log Configuration packet, please wait until PRx sends Configuration packet!"
            });

            s4.Add(new StatusMessageElement(MsgType.Control_Error, false, 2, MsgDecodedEnum.MessageDecodedCount)
            {
                strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase",
                strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!"
            });
            return new StatusMessage(s4, 2);
        }
    }
}
