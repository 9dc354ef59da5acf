/*
 * Runs a TPR startup test that gives the tester a random version byte, a random manufacturer code
 * and random reserved bytes, then checks the capture for a configuration packet and an
 * identification response that carries those values back. ExecuteTestcase builds the 8-byte
 * test-type payload and drives the tester and the operator's coil prompts. It then waits for the
 * packet listed by AddStatusMsgs and stores the captured messages in a QIvalidationhelper.
 * ValidateTest reads the first stored helper and fills three numbered subtests. The random version
 * byte and code are held in fields between the two calls, so validation must follow execution on
 * the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be set before ExecuteTestcase or either ValidateTest runs, since all of them
    /// read its TestId and TestResultObject.
    /// </summary>
    class TD_8_2_5_TEST_PTX_CPX_CFG_S02_VMC_004 : iTestCase
    {
        #region iTestCase Members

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

        #endregion

        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// The random manufacturer code from ExecuteTestcase; only its low 16 bits go into the
        /// payload, while ValidateTest compares the decoded code against the whole value.
        /// </summary>
        private UInt32 mancode = 0;
        /// <summary>
        /// The version byte requested with a count of 1; ValidateTest splits it into nibbles, so
        /// First() would throw if it were read before ExecuteTestcase fills it.
        /// </summary>
        private List<Byte> MajorMinor = new List<byte>();
        public TD_8_2_5_TEST_PTX_CPX_CFG_S02_VMC_004()
        {
            // ObjComm is taken from GetTesterCommCfgObject(false) here, and the setter can replace
            // it before execution.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Start_Service runs before the selection check and Stop_Service after it, so the
            // service is started and stopped even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Payload order is 0x71, the version byte, the code's high byte then low byte,
                // then four reserved bytes: eight bytes in all. For a code of 0x1234 the middle
                // bytes are 0x12, 0x34.
                List<Byte> testTypes = new List<Byte>() { 0x71 };
                MajorMinor = ObjComm.objhelper.getrandomData_nonzero(1);
                testTypes.AddRange(MajorMinor);

                mancode = ModuleHelperTPR.GetRandomPRMC();
                testTypes.Add((byte)((mancode >> 8) & 0xFF));
                testTypes.Add((byte)((mancode) & 0xFF));

                List<Byte> Reserved = ObjComm.objhelper.getrandomData(4);
                // Only the top bit of the first reserved byte is cleared, e.g. 0xC3 becomes 0x43.
                Reserved[0] &= 0x7F;
                testTypes.AddRange(Reserved);

                ObjComm.StartTestCase_V_1_3(5, CoilType.defaultcoil, SectionID.T_STRTUP_Auto, false, true, testTypes, false, -1);

                // The operator is asked to remove the coil and then adjust it, in that order,
                // before the wait starts.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.defaultcoil, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.Adjust_Coil, CoilType.defaultcoil, true, true, false);
                // The wait uses the list from AddStatusMsgs to tell the operator whether the
                // configuration packet has arrived. Its return value is ignored, and
                // Getupdatedmsgs is read whatever the wait yielded.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper is added per run, and ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._1_3_Mandatory_Tests, CoilType.defaultcoil));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            // An empty list means ExecuteTestcase did not run or the test was not selected, so the
            // overall result becomes NA without validating.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the subtests are added, the parent's own current TestResult is passed back
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return retval;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;

            try
            {
                // Subtests are numbered 1 to 3 and are added to qITest only on the paths below. A
                // missing identification response leaves the code subtest out.
                QITestResult qIT_CFGpkt = new QITestResult("TD_8_2_5 : Verify configuration packet", 1);
                QITestResult qIT_VerMajorMinor = new QITestResult("TD_8_2_5 : Verify major and minor version", 2);
                QITestResult qIT_MC = new QITestResult("TD_8_2_5 : Verify Manufacturer code", 3);

                // Finds the approach phase that contains a TPRDiscoveryReq. Both the configuration
                // packet and the identification response are then searched in this same phase.
                QIPhaseControl qI_Cfg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TPRDApproachPhase, 0, 2, MsgType.TPRDiscoveryReq);
                if (qI_Cfg != null)
                {
                    QIMsg cfg_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qI_Cfg, MsgType.TPRD_Config, 1);
                    if (cfg_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIT_CFGpkt, cfg_pkt.GlobalPktIndex, cfg_pkt.dStartTime, cfg_pkt.dStopTime);
                        qIT_CFGpkt.UpdateTestResult(TestResult.PASS);
                        qIT_CFGpkt.UpdateTestDesc("Tester sent Configuration packet at " + StaticHelpers.FormatTime(cfg_pkt.dStartTime));
                        qITest.AddTest(qIT_CFGpkt);//1

                    }
                    else
                    {
                        // A missing configuration packet fails only subtest 1, and the
                        // identification checks below still run.
                        qIT_CFGpkt.UpdateTestResult(TestResult.FAIL);
                        qIT_CFGpkt.UpdateTestDesc("Tester failed to send Configuration packet");
                        qITest.AddTest(qIT_CFGpkt);//2
                    }

                    QIMsg ID_cmplt = ObjComm.objhelper.GetExpectedPacketfromPhase(qI_Cfg, MsgType.TPRDQueryResponse, 1);
                    if (ID_cmplt != null)
                    {
                        // Passes the low nibble first and the high nibble second; for a version
                        // byte of 0x35 the call gets 5 and 3.
                        ObjComm.objhelper.VerifyIdentificationPacket(qIT_VerMajorMinor, ID_cmplt, -1, MajorMinor.First() & 0x0F, ((MajorMinor.First() >> 4) & 0x0F), 0);
                        qITest.AddTest(qIT_VerMajorMinor);//4

                        // The result is NA when the code is 0, 36, 51914 or 65535. Any other code
                        // passes only when the identification response carries it.
                        if (!(mancode != 0 && mancode != 36 && mancode != 51914) || mancode == 65535)
                        {
                            qIT_MC.UpdateTestResult(TestResult.NA);
                        }
                        else
                        {
                            // If no Manufacturer_Code element is decoded, the null-conditional
                            // makes the comparison false and the subtest fails.
                            qIT_MC.UpdateTestResult(ObjComm.objhelper.GetQIdecodedElement(ID_cmplt.iMsgElements, MsgDecodedEnum.Manufacturer_Code)?.ParamValue == mancode ? TestResult.PASS : TestResult.FAIL);
                        }
                        // Codes above 255 are printed in uppercase hex as they are, so 0x1234
                        // gives "0x1234". Smaller ones get a 00 prefix, so 0x24 gives "0x0024".
                        if (mancode > 255)
                        {
                            qIT_MC.UpdateTestDesc("Tester set PRMC field is 0x" + Convert.ToString(mancode, 16).ToUpper()); 
                        }
                        else
                        {
                            qIT_MC.UpdateTestDesc("Tester set PRMC field is 0x00" + Convert.ToString(mancode, 16).ToUpper()); 
                        }
                        qITest.AddTest(qIT_MC);
                    }
                    else
                    {
                        qIT_VerMajorMinor.UpdateTestResult(TestResult.NA);
                        qIT_VerMajorMinor.UpdateTestDesc("Tester failed to send ID packet, Verify the setup and rerun");
                        qITest.AddTest(qIT_VerMajorMinor);//5
                    }
                }
                else
                {
                    // Without the approach phase nothing else is checked, and subtest 1 alone is
                    // recorded as FAIL.
                    qIT_CFGpkt.UpdateTestResult(TestResult.FAIL);
                    qIT_CFGpkt.UpdateTestDesc("Tester failed to send configuration packet,verify the setup and rerun");
                    qITest.AddTest(qIT_CFGpkt);//3
                }
            }
            catch (Exception ex)
            {
                // An exception is logged with the test id and not rethrown; subtests added before
                // it stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " --> ValidateTest()" + ex);
            }

            return retval;
        }
        /// <summary>
        /// Builds the wait list for ExecuteTestcase: one entry for the TPRD_Config packet, with the
        /// text shown to the operator once it is received and while it is not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> FSM = new List<StatusMessageElement>();
            StatusMessageElement SME = new StatusMessageElement(MsgType.TPRD_Config, false, 1, MsgDecodedEnum.NA);
            SME.strReceivedExpData = "Tester sent Configuration data packet.";
            SME.strNotreceivedExpData = "Tester yet to send Configuration data packet, please adjust the coil!";
            FSM.Add(SME);
            StatusMessage SF = new StatusMessage(FSM, 1);
            return SF;
        }

    }
}
