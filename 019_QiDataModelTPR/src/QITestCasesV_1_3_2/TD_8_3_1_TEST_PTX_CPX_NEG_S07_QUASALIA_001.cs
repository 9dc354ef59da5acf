/*
 * Runs one Qi tester scenario that places a PTx coil, waits for the tester to report Configuration
 * and RP8 packets, and then grades the capture. ExecuteTestcase brackets the run with
 * Start_Service and Stop_Service. While the case is selected, it appends the captured messages to
 * qIvalidationhelpers as a QIvalidationhelper. ValidateTest later reads the first entry of that
 * list and hands it to ValidateTest1, which adds a "second RP8 packet" result and, when a power
 * transfer phase is found, a "Configuration packet" result to the test's result object.
 * AddStatusMsgs supplies the packet list that waitforvalidMsgs watches for, so ExecuteTestcase
 * must run before ValidateTest for any grading to happen.
 */
using AppFrameWork;
using LordeLix;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_1_TEST_PTX_CPX_NEG_S07_QUASALIA_001 : iTestCase
    {
        #region Properties

        /// <summary>
        /// Tester communication object, filled in the constructor from GetTesterCommCfgObject;
        /// every tester and helper call in this class goes through it via ObjComm.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;

        /// <summary>
        /// Captured message sets, one appended per selected run of ExecuteTestcase; ValidateTest
        /// only looks at index 0.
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
        #endregion  
        #region Functions
        /// <summary>
        /// Constuctor for TD_8_3_1_TEST_PTX_CPX_NEG_S07_QUASALIA_001 module to get Communication object
        /// </summary>
        public TD_8_3_1_TEST_PTX_CPX_NEG_S07_QUASALIA_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// This function starts the Service indicator, enable Slpt if testcase is selected, disable Slpt after testcase execution
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Keeps the global DUT profile so it can be put back after Stop_Service; the profile
            // is set to NONE only while the tester waits for messages.
            DutProfile _dutprofile = QIHelper._dutProfile;
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected case still starts and stops the service but captures nothing, which
            // leaves qIvalidationhelpers empty for ValidateTest.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Start Testcase
                ObjComm.StartTestCase_V_1_3(1, CoilType.PTx_Coil, SectionID.V_Section, false, true, null, false, -1, true, 0, false, false, -1);
                // The operator first sees a message for the CPx coil and is then asked to place
                // the PTx coil, both before the wait for packets starts.
                ObjComm.Pol_UserInteractions(TestAction.MessageDisplay, CoilType.CPx_Coil);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.PTx_Coil);
                QIHelper._dutProfile = DutProfile.NONE;
                // Blocks until the packets listed by AddStatusMsgs are seen or the two-minute
                // delay from QITimingParameters runs out; the capture is read right after with
                // Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            // Restores the profile saved at entry, also on the unselected path where it was never
            // changed.
            QIHelper._dutProfile = _dutprofile;
            return flag;
        }
        /// <summary>
        /// This function validates the testcase
        /// </summary>
        public bool ValidateTest()
        {
            bool flag = false;
            // With a capture present, sub-results are added through ValidateTest1 and the current
            // overall result is passed back through UpdateTestResult. Without one, the result is
            // marked NotTested only if it is not already PASS, so an earlier PASS survives an
            // empty capture.
            if (qIvalidationhelpers.Count > 0)
            {
                flag = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS) 
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return flag;
        }
        /// <summary>
        /// The outcome is carried by the sub-results added to qITest; the returned flag is never
        /// set and stays false. Any exception is caught and written to the debug log, which can
        /// leave only part of the sub-results added.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            try
            {
                QITestResult SecondRP8result = new QITestResult("TD_8_3_1 : Verify Second RP8 packet", 1),
                    configresult = new QITestResult("TD_8_3_1 : Verify Configuration packet", 2);
                // Locates the power transfer phase in which an RP8 packet is expected; null sends
                // control to the fallback branch that only grades the RP8 result.
                QIPhaseControl QphaseFlag = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.baserp_8);
                if (QphaseFlag != null)
                {
                    List<QIMsg> RP8_pkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QphaseFlag.qIMsgs, MsgType.baserp_8);
                    // The second RP8 in the phase decides the result; for example, with three RP8
                    // packets, index 1 supplies the reported start time and the mapped packet
                    // index. With one packet the result fails but still maps the first packet's
                    // timing so it can be located.
                    if (RP8_pkts.Count >= 2)
                    {
                        SecondRP8result.UpdateTestResult(TestResult.PASS);
                        SecondRP8result.UpdateTestDesc("Tester sent second RP8 packet at " + RP8_pkts[1].dStartTime.FormatTime(Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SecondRP8result, RP8_pkts[1].GlobalPktIndex, RP8_pkts[1].dStartTime, RP8_pkts[1].dStopTime);
                        qITest.AddTest(SecondRP8result, true);
                    }
                    else
                    {
                        SecondRP8result.UpdateTestResult(TestResult.FAIL);
                        SecondRP8result.UpdateTestDesc("Tester unable to send atleast 2 RP8 packets,Verify the setup and rerun");
                        if (RP8_pkts.Count > 0)
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SecondRP8result, RP8_pkts.First().GlobalPktIndex,
                        RP8_pkts.First().dStartTime, RP8_pkts.First().dStopTime);
                        qITest.AddTest(SecondRP8result, true);
                    }

                    // The Configuration packet is searched in the identification and configuration
                    // phase that comes before the power transfer phase found above, using that
                    // phase's index.
                    QIPhaseControl ID_Config_Phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, QphaseFlag.index);
                    if (ID_Config_Phase != null)
                    {
                        QIMsg cfg_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ID_Config_Phase, MsgType.Configuration, 1);
                        if (cfg_Pkt != null)
                        {
                            QIMsgElement eleNEGflag = ObjComm.objhelper.GetQIdecodedElement(cfg_Pkt.iMsgElements, MsgDecodedEnum.NegotiatedPowerSupport);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(configresult, cfg_Pkt.GlobalPktIndex, cfg_Pkt.dStartTime, cfg_Pkt.dStopTime);
                            // A NEG flag of 1 passes; any other value gives NotTested rather than
                            // FAIL, and the observed value is written into the description either
                            // way.
                            if (eleNEGflag.ParamValue == 1)
                                configresult.UpdateTestResult(TestResult.PASS);
                            else
                                configresult.UpdateTestResult(TestResult.NotTested);
                            configresult.UpdateTestDesc("Tester send configuration packet with NEG bit as " + eleNEGflag.ParamValue.ToString());
                            qITest.AddTest(configresult, true);
                        }
                        else
                        {
                            configresult.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and rerun");
                            configresult.UpdateTestResult(TestResult.NotTested);
                            qITest.AddTest(configresult, true);
                        }
                    }
                    else
                    {
                        configresult.UpdateTestDesc("Tester unable to send configuration packet,Verify the setup and rerun");
                        configresult.UpdateTestResult(TestResult.NotTested);
                        qITest.AddTest(configresult, true);
                    }
                }
                else
                {
                    // No RP8 phase was found, so the search is repeated with
                    // MsgType.Identification. Finding such a phase means power transfer was
                    // reached without two RP8 packets (FAIL), while finding none means NotTested.
                    // The Configuration result is not added on this path.
                    QphaseFlag = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Identification);
                    if (QphaseFlag == null)
                    {
                        SecondRP8result.UpdateTestResult(TestResult.NotTested);
                        SecondRP8result.UpdateTestDesc("Tester unable to send first RP8 packet.");
                    }
                    else
                    {
                        SecondRP8result.UpdateTestResult(TestResult.FAIL);
                        SecondRP8result.UpdateTestDesc("Tester entered PT phase and unable to send atleast 2 RP8 packets.");
                    }
                    qITest.AddTest(SecondRP8result, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, $"{testCase.TestCaseEnum.ToString()} --> ValidateTest()" + ex);
            }
            return flag;
        }
        /// <summary>
        /// This function create status messages based on decoded enum
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the checklist that waitforvalidMsgs shows the operator: each element names a
            // packet type, its position (1, 2) and the texts for received and not yet received.
            List<StatusMessageElement> lstMsglistout = new List<StatusMessageElement>();

            StatusMessageElement CONFIGMsgReceive = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.NotReceived);
            CONFIGMsgReceive.strReceivedExpData = "Tester sent configuration data packet.";
            CONFIGMsgReceive.strNotreceivedExpData = "Tester yet to send configuration data packet, please adjust the coil!";
            lstMsglistout.Add(CONFIGMsgReceive);

            StatusMessageElement RP8MsgReceive = new StatusMessageElement(MsgType.baserp_8, false, 2, MsgDecodedEnum.NotReceived);
            RP8MsgReceive.strReceivedExpData = "Tester sent packet RP8 data packet.";
            RP8MsgReceive.strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!";
            lstMsglistout.Add(RP8MsgReceive);

            // The count passed here, 2, equals the number of elements added above.
            StatusMessage objstatusmsg = new StatusMessage(lstMsglistout, 2);
            return objstatusmsg;
        }
        #endregion
    }
}
