/*
 * Runs one configuration-phase test on a power receiver: it checks the version fields and the
 * manufacturer code of the first Identification packet the tester logs. The framework calls
 * ExecuteTestcase first, which drives the tester and stores the captured packets in
 * qIvalidationhelpers. ValidateTest then reads only the first stored capture and passes it to
 * ValidateSubtest. ObjComm is the tester object returned by
 * QI_TesterCommCfg.GetTesterCommCfgObject, and the constructor sets configPhaseCheck on the shared
 * ModuleHelperTPT.testSpecificPhaseCheck object. Results are written into
 * testCase.TestResultObject as two numbered subtests, or as an Aborted result when there is no
 * capture or no ID packet.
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
    public class TD_8_2_2_PRX_CPX_CFG_S02_IDX_002 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Public field that also backs qIvalidationhelpers. ExecuteTestcase appends at most one
        /// capture per run, and ValidateTest reads only index 0.
        /// </summary>
        public List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_2_2_PRX_CPX_CFG_S02_IDX_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // The flag is set on an object reached through ModuleHelperTPT, not on this instance,
            // so it is in place before ExecuteTestcase runs.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool status = false;
            // Stop_Service below is reached whether or not the test is selected, so the service
            // started here is stopped on both paths.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the test is not selected, nothing is captured, qIvalidationhelpers stays empty
            // and ValidateTest reports Aborted.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                ObjComm.startTestCase_V201(SectionID_V201.MasterIdentificationSection, 2, 1, CoilType.Coil18);
                //Wait for  Identification packet. Post Power Receiver interchange coil SDP
                ObjComm.waitforvalidMsgs(10, 120,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the messages the tester logged together with the selected coil type.
                // ValidateSubtest later searches this capture's qIMsgs for the ID packet.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

            }

            ObjComm.Stop_Service(testCase.TestId, null);
            // The returned flag is false on every path. Outcomes are reported only through
            // testCase.TestResultObject.
            return status;
        }


        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                // An empty list means ExecuteTestcase captured nothing, for example because the
                // test was not selected.
                if (qIvalidationhelpers.Count > 0) 
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Passes the result object's current TestResult back through UpdateTestResult
                    // once ValidateSubtest has added its subtests.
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
                // Exceptions are only written to the debug log. The result object keeps whatever
                // subtests and results were set before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            // Subtest 1 covers both version fields and subtest 2 covers the manufacturer code.
            // Both are created before the try so that every branch can use them.
            QITestResult TD_8_2_2_02 = new QITestResult("Verify Major version and Minor version of ID data packet",1);
            QITestResult TD_8_2_2_03 = new QITestResult("Verify Manufacturer ID",2);
            try
            {
                // Only the first Identification packet in the capture is checked; any later ID
                // packets are ignored.
                var idmsg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Idpkt_Msg);
                if (idmsg != null)
                {
                    // Both fields are read before a branch is chosen. The PRx V1.3 branch does not
                    // use them and hands the whole packet to VerifyIdentificationPacket instead.
                    int minverobtained = (int)idmsg.iMsgElements.GetMsgElement(MsgDecodedEnum.MsgElement_MinorVer).DecodedVal;
                    int majverobtained = (int)idmsg.iMsgElements.GetMsgElement(MsgDecodedEnum.MsgElement_MajorVer).DecodedVal;
                    int majorver = -1;
                    int minorver = -1;

                    // First branch: VerifyBPPEPPCertification reports the DUT profile as PRx_V1_3
                    // under either the EPP V1.3 or the BPP V1.3 app mode. The expected version is
                    // then fixed at major 1, minor 3, and the check is delegated to
                    // VerifyIdentificationPacket with the final flag false.
                    if (StaticHelpers.VerifyBPPEPPCertification(ElteNor.QIHelper._dutProfileTPT, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.PRx_V1_3, QIAppMode.EppAppV13)
                        || StaticHelpers.VerifyBPPEPPCertification(ElteNor.QIHelper._dutProfileTPT, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.PRx_V1_3, QIAppMode.BppAppV13))
                    {
                        majorver = 1;
                        minorver = 3;
                        ObjComm.objhelper.VerifyIdentificationPacket(TD_8_2_2_02, idmsg, -1, minorver, majorver, 0u, false, null);
                    }
                    else if (ElteNor.QIHelper.QIAppmodeTPT == QIAppMode.EppApp)
                    {
                        // The EppApp branch accepts a set of version pairs rather than one
                        // expected pair. Packet timing is mapped before the verdict is written.
                        ModuleHelperTPT.Map_TestResult_Timing(TD_8_2_2_02, idmsg.dStartTime, idmsg.dStopTime);
                        // Example: major 1 with minor 2 passes, major 2 with minor 1 passes, major
                        // 2 with minor 2 fails, and major 3 fails whatever the minor is.
                        if (majverobtained == 1 || majverobtained == 2)
                        {
                            if (majverobtained == 1)
                            {
                                if (minverobtained == 1 || minverobtained == 2 || minverobtained == 3)
                                {
                                    TD_8_2_2_02.UpdateTestResult(TestResult.PASS);
                                    TD_8_2_2_02.UpdateTestDesc("Major Version is set to 1, the Minor Version is set to either 1, 2, or 3", -1);
                                }
                                else
                                {
                                    TD_8_2_2_02.UpdateTestResult(TestResult.FAIL);
                                    TD_8_2_2_02.UpdateTestDesc("Major Version is set to 1, the Minor Version is set to any value other than 1, 2, or 3", -1);
                                }
                                // The obtained pair is appended after the pass or fail text so
                                // that the report shows the actual values.
                                TD_8_2_2_02.UpdateTestDesc(string.Format("Major Version {0} and the Minor Version {1}", majverobtained, minverobtained), -1);
                            }
                            else
                            {
                                if (minverobtained == 0 || minverobtained == 1)
                                {
                                    TD_8_2_2_02.UpdateTestResult(TestResult.PASS);
                                    TD_8_2_2_02.UpdateTestDesc("Major Version is set to 2, the Minor Version is set to either 0 or 1", -1);
                                }
                                else
                                {
                                    TD_8_2_2_02.UpdateTestResult(TestResult.FAIL);
                                    TD_8_2_2_02.UpdateTestDesc("Major Version is set to 2, the Minor Version is set to any value other than 0 or 1", -1);
                                }
                                TD_8_2_2_02.UpdateTestDesc(string.Format("Major Version {0} and the Minor Version {1}", majverobtained, minverobtained), -1);
                            }
                        }
                        else
                        {
                            TD_8_2_2_02.UpdateTestDesc(string.Format("TPT received Major version field as {0}, Expected : 1 or 2", majverobtained), -1);
                            TD_8_2_2_02.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // Remaining app modes: the obtained minor selects the expected major
                        // (minor 0 expects major 2; minor 2 or 3 expects major 1). Any other
                        // minor, including 1, fails and leaves both expectations at -1.
                        switch (minverobtained)
                        {
                            case 0:
                                minorver = 0;
                                majorver = 2;
                                if (majverobtained == 2)
                                    TD_8_2_2_02.UpdateTestResult(TestResult.PASS);
                                else
                                    TD_8_2_2_02.UpdateTestResult(TestResult.FAIL);
                                break;
                            case 2:
                                minorver = 2;
                                majorver = 1;
                                if (majverobtained == 1)
                                    TD_8_2_2_02.UpdateTestResult(TestResult.PASS);
                                else
                                    TD_8_2_2_02.UpdateTestResult(TestResult.FAIL);
                                break;
                            case 3:
                                minorver = 3;
                                majorver = 1;
                                if (majverobtained == 1)
                                    TD_8_2_2_02.UpdateTestResult(TestResult.PASS);
                                else
                                    TD_8_2_2_02.UpdateTestResult(TestResult.FAIL);
                                break;
                            default:
                                TD_8_2_2_02.UpdateTestResult(TestResult.FAIL);
                                break;
                        }
                        // Example: minor 3 with major 1 gives PASS and both "expected" lines.
                        // Minor 1 with major 1 gives FAIL and only the plain received values,
                        // because no expectation was set.
                        if (majorver != -1 && minorver != -1)
                        {
                            TD_8_2_2_02.UpdateTestDesc(string.Format("TPT received Major version field as {0}, expected : {1}", majverobtained, majorver), -1);
                            TD_8_2_2_02.UpdateTestDesc(string.Format("TPT received Minor version field as {0}, expected : {1}", minverobtained, minorver), -1);
                        }
                        else
                        {
                            TD_8_2_2_02.UpdateTestDesc(string.Format("TPT received Major version field as {0}", majverobtained), -1);
                            TD_8_2_2_02.UpdateTestDesc(string.Format("TPT received Minor version field as {0}", minverobtained), -1);
                        }
                        // In this branch timing is mapped after the description; the EppApp branch
                        // maps it first.
                        ModuleHelperTPT.Map_TestResult_Timing(TD_8_2_2_02, idmsg.dStartTime, idmsg.dStopTime);
                    }
                    // Subtest 1 is added in every branch once an ID packet exists.
                    testobj.AddTest(TD_8_2_2_02);

                    //Check the manufacturer code.
                    string prmcCode;
                    // The expected manufacturer code comes from the project's ESDF configuration,
                    // not from the packet.
                    AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PRMC_Code, out prmcCode, null);
                    if (!string.IsNullOrEmpty(prmcCode))
                    {
                        // The ESDF string is parsed as hexadecimal, so "1A" gives 26. Text that is
                        // not valid hex throws, the catch below logs it, and subtest 2 is not
                        // added. Here the version arguments are -1 and the flag is true, the
                        // reverse of the version call above.
                        ObjComm.objhelper.VerifyIdentificationPacket(TD_8_2_2_03, idmsg, -1, -1, -1, Convert.ToUInt32(prmcCode, 16), true, null);
                    }
                    else
                    {
                        // An empty or missing code aborts only subtest 2; subtest 1 keeps its
                        // verdict.
                        TD_8_2_2_03.UpdateTestResult(TestResult.Aborted);
                        TD_8_2_2_03.UpdateTestDesc("Update PRMC Code in PRx information section", -1);
                    }
                    testobj.AddTest(TD_8_2_2_03);
                }
                else
                {
                    // Without an ID packet, neither subtest is added and the whole result is
                    // Aborted.
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc("TPT didn't logged ID packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }

        /// <summary>
        /// Builds the status list that waitforvalidMsgs uses while waiting. It has a single entry
        /// for the Identification packet, with one text for when it has been logged and one for
        /// when it has not.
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
