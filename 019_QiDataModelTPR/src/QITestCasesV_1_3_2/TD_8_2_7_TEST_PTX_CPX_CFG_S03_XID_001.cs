/*
 * Runs and judges the TD_8_2_7 case on the HPP coil. The tester sends a flags byte decoded from an
 * enum value, followed by a payload built from 129, and the run waits without a status message.
 * ValidateTest reads the first stored helper and finds the identification and configuration phase
 * containing PRU_CFG. It then checks, in turn, that the configuration packet is present, the Ext
 * bit of the identification packet, and the presence of the PRU_PROP_TYPE129 packet, adding three
 * numbered sub-results. ExecuteTestcase must run first, or validation records NO_RESULTCODE.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_7_TEST_PTX_CPX_CFG_S03_XID_001 : iTestCase
    {
        #region"Local variables"
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region "Constructor"
       
        public TD_8_2_7_TEST_PTX_CPX_CFG_S03_XID_001() 
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region "ExecuteTestcase"
        /// <summary>
        /// This function executes the test step defined
        /// for the particular test case loaded in test
        /// engine.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnSucess = false;
            m_ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                //custom payload for flags byte
                List<Byte> custompayload = new List<Byte>();
                // The flags byte comes first: EnumDecodeV_1_3 returns it as a list, and
                // UpdatePayload(129) appends the rest after it.
                custompayload = m_ObjComm.EnumDecodeV_1_3((AppFrameWork.AdditionalTestcasesEnum_V_1_3.TESTCFG03XID001_FLAGBYTE),-1);
                custompayload.AddRange(m_ObjComm.objhelper.UpdatePayload(129));

                // 7 is the case number within section 8.2, with the assembled bytes as custom
                // payload.
                m_ObjComm.StartTestCase_V_1_3(7,
                    CoilType.HPP, SectionID._8_2, false, true, custompayload, false,
                    -1, true, 0, false, false, -1);
                m_ObjComm.Pol_UserInteractions(TestAction.MovetoValidPosition, CoilType.HPP, true, true, false);
                m_ObjComm.Pol_UserInteractions(TestAction.AlertSystem, CoilType.HPP, true, true, false);
                // The null status message means the wait does not watch for a particular element;
                // it runs on the one-minute delay.
                m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._1_MinutesDelay, m_ObjComm.iFWmsupdateCount, null);
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.EXEC, CoilType.HPP));
            }
            m_ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return blnSucess;
        }
        #endregion

        #region "Validate Test"
        public bool ValidateTest()
        {
            bool _validate = false;
            if (qIvalidationhelpers.Count > 0)
            {
                   // Only helper 0 is validated, and the result it leaves on TestResultObject is
                   // re-applied.
                   _validate = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult( TestResult.NO_RESULTCODE);
                testCase.TestResultObject.UpdateTestDesc( "Could not capture complete messages, verify setup and re-run",-1);
            }
            return _validate;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _validate = false;
            try
            {
                QITestResult Config = new QITestResult("TD_8_2_7 : Verify configuration packet", 1);
                QITestResult Ext = new QITestResult("TD_8_2_7 : Verify Ext bit field", 2);
                QITestResult qitest = new QITestResult("TD_8_2_7 : Verify Extended Identification packet", 3);

                // The phase lookup keys on PRU_CFG. If no identification and configuration phase
                // holds one, the verdict is a single FAIL on sub-result 3.
                QIPhaseControl qicontrol = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.PRU_CFG);
                
               if (qicontrol!=null)
               {
                   // Both packets are fetched up front from the same phase. Each is checked on its
                   // own below, so one missing packet does not stop the other check.
                   QIMsg Config_pkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qicontrol, MsgType.PRU_CFG,1);
                   QIMsg XID_data = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qicontrol, MsgType.PRU_PROP_TYPE129,1);

                   // A missing configuration packet is FAIL here, while a missing XID packet below
                   // is NO_RESULTCODE.
                   if (Config_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Config, Config_pkt.GlobalPktIndex, Config_pkt.dStartTime, Config_pkt.dStopTime);
                        Config.UpdateTestDesc("Tester sent configuration packet", -1);
                        Config.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(Config, true);
                    }
                    else
                    {
                        Config.UpdateTestResult((TestResult.FAIL));
                        Config.UpdateTestDesc("Tester unable to send configuration packet ,Verify the setup and rerun", -1);
                        qITest.AddTest(Config, true);
                    }


                    //inspecting the extension bit 

                    QIMsg extpkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qicontrol, MsgType.PRU_EID, 1);

                    // Sub-result 2 is judged from the first PRU_EID packet of the phase with
                    // argument 1. It is added whatever the configuration outcome.
                    m_ObjComm.objhelper.VerifyIdentificationPacket(Ext, extpkt, 1);
                    qITest.AddTest(Ext, true);

                    // A PASS records the XID packet's index and timing, and its start time is
                    // shown in milliseconds in the description.
                    if (XID_data != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qitest, XID_data.GlobalPktIndex, XID_data.dStartTime, XID_data.dStopTime);
                        qitest.UpdateTestResult(TestResult.PASS);
                        qitest.UpdateTestDesc("Tester sent XID packet at "+StaticHelpers.FormatTime(XID_data.dStartTime,Units.mS), -1);
                        qITest.AddTest(qitest, true);
                    }
                    else
                    {
                        qitest.UpdateTestResult(TestResult.NO_RESULTCODE);
                        qitest.UpdateTestDesc("Tester unable able to send XID packet ,Verify the setup and rerun", -1);
                        qITest.AddTest(qitest, true);
                    }

                }
               else
               {
                   // The outer failure is written to qitest (sub-result 3) even though it reports
                   // the CFG packet. Config and Ext are not added on this path.
                   qitest.UpdateTestResult(TestResult.FAIL);
                   qitest.UpdateTestDesc("Tester unable to send CFG data packet", -1);
                   qITest.AddTest(qitest, true);
               }
              

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + ex);
                _validate = false;
            }

            return _validate;

        }


        /// <summary>
        /// Builds one status element for PRU_PROP_TYPE129 with the XID operator texts, wrapped in a
        /// StatusMessage with count 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smerecord = new List<StatusMessageElement>();

            StatusMessageElement smr = new StatusMessageElement(MsgType.PRU_PROP_TYPE129, false, 1, MsgDecodedEnum.PCH_CE, null);
            smr.strReceivedExpData = "Tester sent XID data packet.";
            smr.strNotreceivedExpData = "Tester yet to send XID data packet, please adjust the coil!";
            smerecord.Add(smr);


            StatusMessage sm = new StatusMessage(smerecord, 1);
            return sm;
        
        }
        #endregion
    }
}
