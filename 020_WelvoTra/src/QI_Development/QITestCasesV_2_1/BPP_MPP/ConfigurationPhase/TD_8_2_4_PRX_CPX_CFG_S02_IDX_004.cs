/*
 * Checks the first Identification packet a power receiver sends during configuration against one
 * fixed version, major 2 and minor 1. It also compares the packet's manufacturer field with the
 * code held in ElteNor.QIHelper.objgetCap. ExecuteTestcase only waits for the ID packet between
 * Start_Service and Stop_Service and stores one capture in qIvalidationhelpers. ValidateTest
 * passes that first capture to ValidateSubtest, which adds up to three subtests to
 * testCase.TestResultObject, each mapped to the packet's global index and start and stop times.
 * The constructor sets configPhaseCheck on the shared ModuleHelperTPT.testSpecificPhaseCheck.
 */
using AppFrameWork;
using TelbeTix;
using ElteNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using static AppFrameWork.AppController;

namespace WelvoTra.QI_Development.QITestCasesV_2_1.BPP_MPP.ConfigurationPhase
{
    class TD_8_2_4_PRX_CPX_CFG_S02_IDX_004 : iTestCase
    {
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

        public TD_8_2_4_PRX_CPX_CFG_S02_IDX_004()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;

        }

        public bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the test is not selected, nothing is captured and ValidateTest reports Aborted.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Only the wait for the ID packet runs; no startTestCase_V201 call comes before
                // it.
                ObjComm.waitforvalidMsgs(10, 120,
                ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

            }

            ObjComm.Stop_Service(testCase.TestId, null);
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first capture is validated, even if the list holds more.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // Any exception from validation is only logged; subtests already added stay on the
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            try
            {
                // The three subtests are created inside the try and added one at a time, so an
                // exception partway through leaves only those added before it.
                QITestResult TD_8_2_4_01 = new QITestResult("Verify the Major Version");
                QITestResult TD_8_2_4_02 = new QITestResult("Verify the Minor Version");
                QITestResult TD_8_2_4_03 = new QITestResult("Verify the Manufacturer ID");

                var idmsg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Idpkt_Msg);
                if (idmsg != null)
                {
                    // A fixed expectation that does not depend on app mode or DUT profile: only a
                    // packet with major 2 and minor 1 passes both version subtests.
                    int majorver = 2;
                    int minorver = 1;
                    int minverobtained = (int)idmsg.iMsgElements.GetMsgElement(MsgDecodedEnum.MsgElement_MinorVer).DecodedVal;
                    int majverobtained = (int)idmsg.iMsgElements.GetMsgElement(MsgDecodedEnum.MsgElement_MajorVer).DecodedVal;

                    // The decoded manufacturer field of the packet. Its ParamValue is compared
                    // with the parsed configured code below.
                    var gval = ObjComm.objhelper.GetQIdecodedElement(idmsg.iMsgElements, MsgDecodedEnum.MsgElement_ManufacturerId);

                    // The major and minor subtests are judged separately. Example: major 2 with
                    // minor 0 passes subtest 01 and fails 02, while major 1 with minor 3 fails
                    // both.
                    if (majverobtained == majorver)
                    {
                        TD_8_2_4_01.UpdateTestResult(TestResult.PASS);
                        TD_8_2_4_01.UpdateTestDesc(string.Format("The Major Version is set to {0}", majorver),-1);
                    }
                    else
                    {
                        TD_8_2_4_01.UpdateTestResult(TestResult.FAIL);
                        TD_8_2_4_01.UpdateTestDesc(string.Format("The Major Version is set to any value other than {0}, Obtained Major Version {1}", majorver, majverobtained), -1);
                    }
                    // Every subtest is tied to the same packet index and time span, so all three
                    // point at the one ID packet.
                    ModuleHelperTPT.Map_TestResult_Index_Timing(TD_8_2_4_01, idmsg.GlobalPktIndex, idmsg.dStartTime, idmsg.dStopTime);
                    testobj.AddTest(TD_8_2_4_01);

                    if (minverobtained == minorver)
                    {
                        TD_8_2_4_02.UpdateTestResult(TestResult.PASS);
                        TD_8_2_4_02.UpdateTestDesc(string.Format("The Minor Version is set to {0}", minorver), -1);
                    }
                    else
                    {
                        TD_8_2_4_02.UpdateTestResult(TestResult.FAIL);
                        TD_8_2_4_02.UpdateTestDesc(string.Format("The Minor Version is set to any value other than {0}, Obtained Major Version {1}", minorver, majverobtained),-1);
                    }
                    ModuleHelperTPT.Map_TestResult_Index_Timing(TD_8_2_4_02, idmsg.GlobalPktIndex, idmsg.dStartTime, idmsg.dStopTime);
                    testobj.AddTest(TD_8_2_4_02);

                    //Check the manufacturer code.
                    if (ElteNor.QIHelper.objgetCap.manufacturerCode != "")
                    {
                        // A "0x" prefix is stripped before the text is parsed as hexadecimal, so
                        // "0x1A" and "1A" both give 26. Invalid hex throws into the catch and
                        // subtest 03 is not added.
                        int manufacturecodefromsdf = Convert.ToInt32(ElteNor.QIHelper.objgetCap.manufacturerCode.Replace("0x", ""), 16);
                        if (manufacturecodefromsdf == gval.ParamValue)
                        {
                            TD_8_2_4_03.UpdateTestResult(TestResult.PASS);
                            TD_8_2_4_03.UpdateTestDesc("Manufacturer ID is set to the value on the Self-Declaration Form", -1);
                            ModuleHelperTPT.Map_TestResult_Index_Timing(TD_8_2_4_03, idmsg.GlobalPktIndex, idmsg.dStartTime, idmsg.dStopTime);
                            testobj.AddTest(TD_8_2_4_03);
                        }
                        else
                        {
                            TD_8_2_4_03.UpdateTestResult(TestResult.FAIL);
                            TD_8_2_4_03.UpdateTestDesc("Manufacturer ID is set to a value other than the one on the Self-Declaration Form", -1);
                            TD_8_2_4_03.UpdateTestDesc(string.Format("Manufacturer ID obtained is {0} but value in the Self-Declaration Form is {1}", gval.ParamValue, manufacturecodefromsdf), -1);

                            ModuleHelperTPT.Map_TestResult_Index_Timing(TD_8_2_4_03, idmsg.GlobalPktIndex, idmsg.dStartTime, idmsg.dStopTime);
                            testobj.AddTest(TD_8_2_4_03);
                        }
                    }
                    else
                    {
                        // An empty code aborts only subtest 03; the version subtests already added
                        // keep their verdicts.
                        TD_8_2_4_03.UpdateTestResult(TestResult.Aborted);
                        TD_8_2_4_03.UpdateTestDesc("Manufacturer ID field is empty in SDF, Verify and Rerun testcase", -1);

                        ModuleHelperTPT.Map_TestResult_Index_Timing(TD_8_2_4_03, idmsg.GlobalPktIndex, idmsg.dStartTime, idmsg.dStopTime);
                        testobj.AddTest(TD_8_2_4_03);
                    }
                }
                else
                {
                    // Without an ID packet, no subtest is added and the whole result is Aborted.
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc("TPT didn't logged ID packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return status;
        }

        /// <summary>
        /// Builds the single-entry status list for the wait, naming the Identification packet and
        /// the texts for when it has and has not been logged.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MsgIds = new List<StatusMessageElement>();

            StatusMessageElement statusEntry1 = new StatusMessageElement(MsgType.Idpkt_Msg, false, 1, MsgDecodedEnum.MsgElement_ControlErrValue)
            {
                strReceivedExpData = "TPT logged Identification packet.",
                strNotreceivedExpData = "TPT yet to log Identification packet, please wait until PRx sends Identification packet!"
            };

            MsgIds.Add(statusEntry1);
            return new StatusMessage(MsgIds);
        }
    }
}
