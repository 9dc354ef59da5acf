/*
 * Captures subtest 2 of the packet controller section and checks the identification packet's
 * version fields and manufacturer code. ExecuteTestcase waits for an identification packet and
 * stores the capture. ValidateTest passes the first stored capture to ValidateSubtest.
 * ValidateSubtest judges the first identification packet found: it compares the version against a
 * fixed expectation or against values derived from the received minor version. It then compares
 * the manufacturer code against the PRMC value from the project's ESDF configuration.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using ElteNor;
using static ElteNor.QIHelper;
using static WelvoTra.ModuleHelperTPT;
using QiDataResultsModel;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase
{
    public class TD_8_2_2_PRX_CPX_CFG_S02_IDX_002 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        /// <summary>
        /// Public field behind qIvalidationhelpers; ValidateTest reads only its first entry.
        /// </summary>
        public List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Automated Test case Implementation
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }

            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_2_2_PRX_CPX_CFG_S02_IDX_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Enables the static config-phase flag on ModuleHelperTPT for code that runs
            // afterwards.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool retstatus = false;
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.POWER_TRANSFER_PACKET_CONTROLLER, 2, 1);
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retstatus;
        }

        public bool ValidateTest()
        {
            bool retstatus = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAILED_TO_RUN);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retstatus;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retstatus = false;
            QITestResult MajorVerResults = new QITestResult("Verify Major version and Minor version of ID data packet", 1);
            QITestResult ManuIDResults = new QITestResult("Verify Manufacturer ID", 2);
            try
            {
                // Only the first identification packet in the capture is judged; later ones are
                // ignored.
                QIMsg IDObj = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Identification);
                if (IDObj != null)
                {
                    int minorversion = (int)IDObj.iMsgElements.GetMsgElement(MsgDecodedEnum.Minor_Version_Web).DecodedVal;
                    int majorversion = (int)IDObj.iMsgElements.GetMsgElement(MsgDecodedEnum.Major_Version_Web).DecodedVal;
                    int expIDmajor = -1, expIDminor = -1;
                    // For a BPP/EPP certification, or EPP in MPP mode, the expected version is
                    // fixed at major 1, minor 3. Checking is left to VerifyIdentificationPacket,
                    // and this branch adds no description or timing of its own.
                    if (StaticHelpers.VerifyBPPEPPCertification(_dutProfileTPT, QIAppmodeTPT)
                        || StaticHelpers.VerifyBPPEPPCertification(_dutProfileTPT, QIAppmodeTPT, DutProfile.EPP, QIAppMode.MPP))
                    {
                        expIDmajor = 1; expIDminor = 3;
                        ObjComm.objhelper.VerifyIdentificationPacket(MajorVerResults, IDObj, -1, expIDminor, expIDmajor);
                    }
                    else
                    {
                        // The expected major version is derived from the received minor version: 0
                        // expects 2, and 2 or 3 expects 1. Example: minor 2 with major 1 passes,
                        // and minor 3 with major 2 fails. Any other minor fails and leaves both
                        // expected values at -1, which selects the descriptions without expected
                        // values.
                        switch (minorversion)
                        {
                            case 0:
                                expIDminor = 0; expIDmajor = 2;
                                if (majorversion == 2)
                                    MajorVerResults.UpdateTestResult(TestResult.PASS);
                                else
                                    MajorVerResults.UpdateTestResult(TestResult.FAIL);
                                break;
                            case 2:
                                expIDminor = 2; expIDmajor = 1;
                                if (majorversion == 1)
                                    MajorVerResults.UpdateTestResult(TestResult.PASS);
                                else
                                    MajorVerResults.UpdateTestResult(TestResult.FAIL);
                                break;
                            case 3:
                                expIDminor = 3; expIDmajor = 1;
                                if (majorversion == 1)
                                    MajorVerResults.UpdateTestResult(TestResult.PASS);
                                else
                                    MajorVerResults.UpdateTestResult(TestResult.FAIL);
                                break;
                            default:
                                MajorVerResults.UpdateTestResult(TestResult.FAIL);
                                break;
                        }
                        if (expIDmajor != -1 && expIDminor != -1)
                        {
                            MajorVerResults.UpdateTestDesc(string.Format("TPT received Major version field as {0}, expected : {1}", majorversion, expIDmajor));
                            MajorVerResults.UpdateTestDesc(string.Format("TPT received Minor version field as {0}, expected : {1}", minorversion, expIDminor));
                        }
                        else
                        {
                            MajorVerResults.UpdateTestDesc(string.Format("TPT received Major version field as {0}", majorversion));
                            MajorVerResults.UpdateTestDesc(string.Format("TPT received Minor version field as {0}", minorversion));
                        }
                        // Timing is mapped only in this branch, not in the certification branch.
                        ModuleHelperTPT.Map_TestResult_Timing(MajorVerResults, IDObj.dStartTime, IDObj.dStopTime);
                    }
                    testobj.AddTest(MajorVerResults);

                    string esdfValuePRMC = "";
                    // Reads the PRMC code from the project's ESDF configuration; an empty or
                    // missing value leads to FAILED_TO_RUN below.
                    AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.PRMC, out esdfValuePRMC);

                    if (!string.IsNullOrEmpty(esdfValuePRMC))
                    {
                        // The code is parsed as hexadecimal, so "1A" becomes 26. Text that is not
                        // hex, or a value above 0xFFFFFFFF, makes Convert.ToUInt32 throw. The
                        // outer catch then logs it before ManuIDResults is added.
                        ObjComm.objhelper.VerifyIdentificationPacket(ManuIDResults, IDObj, -1, -1, -1, Convert.ToUInt32(esdfValuePRMC, 16), true);
                    }
                    else
                    {
                        ManuIDResults.UpdateTestResult(TestResult.FAILED_TO_RUN);
                        ManuIDResults.UpdateTestDesc("Update PRMC Code in PRx information section");
                    }
                    testobj.AddTest(ManuIDResults);
                }
                else
                {
                    // Without an identification packet, the whole test is FAILED_TO_RUN and
                    // neither sub-result is added.
                    testobj.UpdateTestResult(TestResult.FAILED_TO_RUN);
                    testobj.UpdateTestDesc("TPT didn't logged ID packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retstatus;
        }

        /// <summary>
        /// Waits only for the identification packet, the single packet this validation reads.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> objstatus = new List<StatusMessageElement>();
            StatusMessageElement objIDhex = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.Defaultvalue);
            objIDhex.strReceivedExpData = "TPT logged Identification packet.";
            objIDhex.strNotreceivedExpData = "TPT yet to log Identification packet, please wait until PRx sends Identification packet!";
            objstatus.Add(objIDhex);
            return new StatusMessage(objstatus, 1);
        }
    }
}
