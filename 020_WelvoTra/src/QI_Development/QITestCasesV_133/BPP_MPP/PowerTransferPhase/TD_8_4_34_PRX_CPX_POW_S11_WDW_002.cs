/*
 * Runs a second variant of the Received Power quiet-window test, with the same flow as the
 * previous test case but on a different coil and test number, using ReceivedPower_RP packets.
 * ExecuteTestcase brackets a tester run with Start_Service and Stop_Service and stores the
 * capture. ValidateTest then checks the Configuration packet, derives tdelay and hands the packets
 * to ValidateTmeasured_MInMax. Unlike the previous case, the packet-count result is mapped to the
 * first and last RP packet's index and timing. The status list it waits on has no elements.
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
    public class TD_8_4_34_PRX_CPX_POW_S11_WDW_002 : iTestCase
    {
        /// <summary>
        /// Shared tester connection; runs, result mappings and the tmeasured helper all go through
        /// it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captures from ExecuteTestcase; only index 0 is validated.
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
        public TD_8_4_34_PRX_CPX_POW_S11_WDW_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Changes a static flag on ModuleHelperTPT as a side effect of construction, visible
            // to other code that reads that flag.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool result = false;

            ObjComm.Start_Service(testCase.TestId);

            // An unselected test captures nothing, which later yields the rerun error in
            // ValidateTest.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.V201Section_11, 34, 1, CoilType.Coil_LPP_PRx_CPx_I2);
                // The wait uses the empty status list from AddStatusMsgs, bounded by the
                // ten-minute timing parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance_Subtest_DD_Device_Discovery, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;

            try
            {
                // The list is empty when ExecuteTestcase was skipped or not selected; that case
                // gets a rerun result and description.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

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

            QITestResult itest34 = new QITestResult("TD_8_4_34 : Verify Power Transfer Phase", 0);
            QITestResult itest35 = new QITestResult("TD_8_4_34 : Verify that a Power Receiver ensures no communications occur during the time window reserved for Received Power measurements", 1);
            QITestResult itest36 = new QITestResult("TD_8_4_34 : Measure toffset and twindow from Configuration packet", 2);
            QITestResult itest37 = new QITestResult("TD_8_4_34 : Measure tdelay", 3);

            try
            {
                // A null return from GetAttachDetachPairMaxMsgs records only the Power Transfer
                // Phase rerun error; no timing checks run.
                List<iMsg> askList = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);

                if (askList != null)
                {
                    List<iMsg> tempList = askList.FindAll(x => x.msgCategory == MsgCategory.Msg_Category_ASK);

                    iMsg objCONFIG = tempList.Find(x => x.msgType == MsgType.Configuration);

                    // tdelay starts at 5 ms and is replaced only when a hold-off packet is found.
                    double fTwindow = 0, fToffset = 0, fTdelay = 5;

                    if (objCONFIG != null)
                    {
                        fTwindow = ((QIMsg)objCONFIG).iMsgElements.GetMsgElement(MsgDecodedEnum.TWindow).DecodedVal;
                        fToffset = ((QIMsg)objCONFIG).iMsgElements.GetMsgElement(MsgDecodedEnum.TOffset).DecodedVal;

                        itest36.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest36, (QIMsg)objCONFIG, "Measured twindow " + fTwindow.ToString("0.###") + "ms , toffset " + fToffset.ToString("0.###") + "ms");
                        testobj.AddTest(itest36);

                        List<iMsg> tmpList = tempList.FindAll(x => x.msgType == MsgType.Power_Control_Hold_off);

                        if (tmpList.Count > 0)
                        {
                            // The last hold-off packet in capture order supplies tdelay.
                            iMsg objCONTROL_ERROR = tmpList.Last();

                            if (objCONTROL_ERROR != null)
                            {
                                fTdelay = ((QIMsg)objCONTROL_ERROR).iMsgElements.GetMsgElement(MsgDecodedEnum.RPPingPwrAdjustRes).DecodedVal;
                            }

                            ObjComm.objhelper.UpdateTestResultswithMapping(itest37, (QIMsg)objCONTROL_ERROR, "Measured tdelay is " + fTdelay.ToString("0.###") + "ms");
                        }
                        else
                            itest37.UpdateTestDesc("PCH packet is not logged, Tdelay set to 5ms");

                        // itest37 passes in both branches; its description tells whether tdelay
                        // was measured or defaulted.
                        itest37.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(itest37);

                        // itest35 here becomes the itest parameter below; the local itest35
                        // declared there is a different result object.
                        VerifyRP8Mesaurement(tempList, itest35, fTwindow, fToffset, fTdelay);
                    }
                    else
                    {
                        // Without a Configuration packet no tdelay or tmeasured checks run, and
                        // only this rerun result is recorded.
                        itest36.UpdateTestResult(TestResult.TpTata__ErrorNeedToRerun);
                        itest36.UpdateTestDesc("TPT didn't logged Configuration packet");
                        testobj.AddTest(itest36);
                    }
                }
                else
                {
                    itest34.UpdateTestResult(TestResult.TpTata__ErrorNeedToRerun);
                    itest34.UpdateTestDesc("TPT didn't logged atleast one RP packet");
                    testobj.AddTest(itest34);
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e)); }

            return result;
        }

        private void VerifyRP8Mesaurement(List<iMsg> askList, QITestResult itest, double tWindow, double tOffset, double tDelay)
        {
            try
            {
                bool isTMeasured = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TMeasured_To_Excel);

                StringBuilder sb18 = new StringBuilder();

                // Packet-count result, not the same object as the itest35 passed in as itest.
                QITestResult itest35 = new QITestResult("TD_8_4_34 : Verify minimum RP packets", 2);

                List<iMsg> rpList = new List<iMsg>();
                // Example: 120 RP packets keep the first 50 in rpList and pass; 12 keep all 12 and
                // ask for a rerun.
                List<iMsg> rpList1 = askList.FindAll(x => x.msgType == MsgType.ReceivedPower_RP) ?? new List<iMsg>();

                if (rpList1.Count >= 50)
                {
                    rpList = rpList1.GetRange(0, 50);

                    itest35.UpdateTestResult(TestResult.PASS);
                    itest35.UpdateTestDesc("TPT logged more than 50 RP packets");
                }
                else
                {
                    rpList.AddRange(rpList1);

                    itest35.UpdateTestResult(TestResult.TpTata__ErrorNeedToRerun);
                    itest35.UpdateTestDesc(string.Format("TPT logged {0} RP packets", rpList1.Count));
                }

                // The guard is needed because First and Last throw on an empty list; the result
                // spans the first RP packet's start to the last one's stop.
                if(rpList1.Count > 0)
                    ModuleHelperTPT.Map_TestResult_Index_Timing(itest35, rpList1.First().GlobalPktIndex, rpList1.First().dStartTime, rpList1.Last().dStopTime );

                testCase.TestResultObject.AddTest(itest35);

                QITestResult itest32 = new QITestResult("TD_8_4_34 : Verify tmeasured ≥ tdelay + twindow + toffset + 24 ms", 0);
                QITestResult itest33 = new QITestResult("TD_8_4_34 : Verify tmeasured ≥ twindow + toffset + 6 ms", 1);
                QITestResult itest34 = new QITestResult("TD_8_4_34 : Measure tmeasured", 2);

                // The helper fills itest and the three new results from the window values; sb18
                // receives the CSV rows.
                ObjComm.objhelper.ValidateTmeasured_MInMax(itest32, itest33, itest34, itest, askList, tWindow, tOffset, tDelay, sb18, rpList, rpList1);

                testCase.TestResultObject.AddTest(itest);

                if (isTMeasured)
                {
                    // The CSV goes under ReferenceData, named from the test case's short name, and
                    // each run replaces any earlier file of that name.
                    string path1 = FWAppObj.FWHost.DirTempreport + "\\ReferenceData\\" + testCase.TestCaseEnum.GetTestCaseShortNameFromEnum() + "_tMeasured.csv";

                    using (StreamWriter sw1 = new StreamWriter(path1))
                    {
                        sw1.WriteLine("RP Preceding packet (sec), RP Header start (sec), tMeasured (msec)");
                        sw1.WriteLine(sb18);
                    }
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e)); }
        }

        /// <summary>
        /// Returns a status object with no watched packet types.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var s4 = new List<StatusMessageElement> { };

            return new StatusMessage(s4, 1);
        }
    }
}
