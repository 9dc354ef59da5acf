/*
 * Runs one compliance test case: the tester keeps sending an End Power Transfer packet whose
 * payload byte is 5, and the captured traffic is then checked. ExecuteTestcase opens the tester
 * service, loads the looping packet, starts the power transfer phase and waits for communication
 * and an EPT. It then stores the captured messages as a QIvalidationhelper. ValidateTest reads the
 * first stored helper and grades three sub-results: the EPT reason value, the spacing of
 * consecutive EPT packets, and T-terminate, the time until the power signal is removed.
 * ExecuteTestcase must run before ValidateTest, because validation sees only what the capture step
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;  
using LordeLix;
using System.IO.Compression;
using System.Xml.Serialization;
using System.Management;
using System.Net.Sockets;
using System.Windows.Forms;
using TelroTraTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The caller sets testCase before ExecuteTestcase runs, because the service calls and the
    /// selection check both dereference it.
    /// </summary>
    class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_006 : iTestCase
    {
        #region  Veriables

        /// <summary>
        /// Set in the constructor from QI_TesterCommCfg.GetTesterCommCfgObject, and used for every
        /// tester, helper and measurement call below.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        /// <summary>
        /// ExecuteTestcase adds one entry each time it runs with the test selected, and
        /// ValidateTest reads only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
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
       public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_006()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bResult = false;
            // The service is started before the selection check and stopped after it, so it opens
            // and closes even when the case is not selected and nothing is captured.
            ObjComm.Start_Service(this.testCase.TestId, null,false,223);
            if ((testCase.TestResultObject).m_IsSelected)
            {
                List<QiPacket> Packet_List = new List<QiPacket>();
                QiPacket obacket = new QiPacket(5D, 0, 2, 0, false, false);
                // This payload byte 5 is the same value that ValidateTest later expects in the
                // decoded ept_reason field.
                obacket.payload = new List<byte>() { 5 };
                obacket.PreambleCount = 0;
                Packet_List.Add(obacket);
                // The steps run in this order: clear the previous test case, load the looping
                // packet list, start the phase, then prompt for coil placement.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Baseline, Packet_List);
                ObjComm.StartTestCase_V_1_3((int)Phase_Type.Power_transfer_Phase, CoilType.Primary, SectionID.Primary, false, false, null, false, -1, true, 0);//Retry count 0 for EPT pkts
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.Primary);
                ObjComm.Pol_UserInteractions(TestAction.NONE, CoilType.Primary);
                // Waits on the two status checks from AddStatusMsgs, passing the one-minute delay
                // from QITimingParameters. Whatever Getupdatedmsgs then returns becomes the helper
                // that validation reads.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Primary));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            return bResult;
        }
        public bool ValidateTest()
        {
            bool bResult = false;
            // An empty list means no capture was stored, for example because the case was not
            // selected, so the whole test is marked Error.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-results have been added, the object's own current TestResult is
                // passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bResult;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                // The sub-results are numbered 1 to 3 but are added in the order EPT reason,
                // timing, T-terminate. On any early failure only the EPT reason result is added.
                QITestResult qEPT_oc = new QITestResult("TD_8_4_4 : Verify EPT/oc packet", 1);
                QITestResult qT_terimnate = new QITestResult("TD_8_4_4 : Verify T-terminate", 2);
                QITestResult qTiming = new QITestResult("TD_8_4_4 : Measure timing of EPT/oc packet", 3);
                double dDelay = 0;
                // The ContinuedPower phase found here is the base for every later lookup. If it,
                // its Configuration packet or its first EPT is missing, the closing branches put
                // Error on the EPT reason result alone.
                QIPhaseControl Qi = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ContinuedPower, 0, 5, MsgType.End_Power_Transfer);
                if (Qi != null)
                {
                    QIMsg cfg = ObjComm.objhelper.GetExpectedPacketfromPhase(Qi, MsgType.Configuration, 1);
                    if (cfg != null)
                    {
                        QIMsg qi = ObjComm.objhelper.GetExpectedPacketfromPhase(Qi, MsgType.End_Power_Transfer, 0);
                        if(qi!=null)
                        {
                            // If the decoded reason element is absent, reading ParamValue throws.
                            // The catch at the end only logs it, so sub-results already added stay
                            // and the rest are skipped.
                            QIMsgElement ept_oc = ObjComm.objhelper.GetQIdecodedElement(qi.iMsgElements, MsgDecodedEnum.ept_reason);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qEPT_oc, qi.GlobalPktIndex, qi.dStartTime, qi.dStopTime);
                            if (ept_oc.ParamValue == 5)//reason =5->oc
                            {
                                qEPT_oc.UpdateTestResult(TestResult.PASS);
                                qEPT_oc.UpdateTestDesc("Tester sent EPT/oc data packet at "+StaticHelpers.FormatTime(qi.dStartTime,Units.MILLI), -1);
                            }
                            else
                            {
                                qEPT_oc.UpdateTestResult(TestResult.Error);
                                qEPT_oc.UpdateTestDesc("Tester unable to send EPT/oc data packet at " + StaticHelpers.FormatTime(qi.dStartTime, Units.MILLI), -1);
                            }
                            qITest.AddTest(qEPT_oc);
                            // qi is reassigned to the last EPT in the phase, so the removal-phase
                            // search and both T-terminate measurements start from the final EPT
                            // rather than the first.
                            var EPTs = Qi.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                            if (EPTs.Count > 0) qi = EPTs.Last(); else qi = null;
                            qTiming.UpdateTestDesc("Tester sent " + EPTs.Count + " consecutive EPT packets.", -1);
                            // The EPT count is written to the description first.
                            // ValidateConsecutivePacketTiming then grades the spacing of the
                            // listed EPTs against the two limits passed.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qTiming, EPTs, 5000, 3000);//checking EPT timing
                            qITest.AddTest(qTiming);
                            // Searches for a RemovePowerSignal phase from the EPT phase's index
                            // onward. If none is found, T-terminate is set to Error in the else
                            // branch.
                            QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.RemovePowerSignal, Qi.index, 1, MsgType.Unknown);
                            if(qIPhaseControl!=null)
                            {
                                // Both lookups take the first matching entry that starts after the
                                // last EPT, and either may be null.
                                QIMsg renegotiation = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.PHY_L_POWER_DETECTED && x.dStartTime > qi.dStartTime);
                                 AssersionMsg vtgvalue=qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.PHY_L_COIL1_VTG && x.dStartTime > qi.dStartTime);
                                 // A coil voltage assertion, when present, is used as the end
                                 // point of T-terminate. Otherwise the power-detected message is
                                 // used, and that may itself be null.
                                 if(vtgvalue!=null)
                                 {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qT_terimnate, vtgvalue, qi, ObjComm.m_MeasurementObj);//Measure Time between CoilVtgAssert to 7msg
                                 }
                                 else
                                 {
                                    ObjComm.objhelper.GetT_terminate(qT_terimnate, renegotiation, qi, ObjComm.m_MeasurementObj);//Measure Time between CE bit enable to 7msg
                                 }
                                 // preQImsg is the outgoing PWE message found before the
                                 // power-detected message's index. It is null whenever the
                                 // power-detected message is null.
                                 var preQImsg = renegotiation == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PWE, MsgCategory.Outgoing, 0, renegotiation.iMsgInd);
                                 double? stopTime = renegotiation?.dStartTime;
                                 double? starttTime=preQImsg?.dStartTime;
                                 // Lifted nullable subtraction gives null if either time is
                                 // missing, and a null diffTime compares false with 60, so Error
                                 // is set only when both messages exist. Example: a PWE at 10 and
                                 // power detected at 75 give 65, which exceeds 60 and fails.
                                 double? diffTime=stopTime-starttTime;
                                 double timevalue = 60;
                                 if (diffTime > timevalue && diffTime!=null)
                                 {
                                    // This runs after the T-terminate measurement, so its Error
                                    // and description replace whatever that measurement set.
                                    qT_terimnate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet", -1);
                                    qT_terimnate.UpdateTestResult(TestResult.Error);
                                     if(preQImsg!=null)
                                   ModuleHelperTPR.Map_TestResult_Index_Timing(qT_terimnate, renegotiation.GlobalPktIndex, renegotiation.dStartTime, preQImsg.dStartTime);
                                 }
                                 qITest.AddTest(qT_terimnate);
                            }
                            else
                            {
                                qT_terimnate.UpdateTestDesc("BSUT didn't removed power signal", -1);
                                qT_terimnate.UpdateTestResult(TestResult.Error);
                                qITest.AddTest(qT_terimnate);
                            }

                        }
                        else
                        {
                            qEPT_oc.UpdateTestResult(TestResult.Error);
                            qEPT_oc.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run", -1);
                            qITest.AddTest(qEPT_oc);
                        }
                    }
                    else
                    {
                        qEPT_oc.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run", -1);
                        qEPT_oc.UpdateTestResult(TestResult.Error);
                        qITest.AddTest(qEPT_oc);
                    }
                }
                else
                {
                    qEPT_oc.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run", -1);
                    qEPT_oc.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(qEPT_oc);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and not rethrown, so the sub-results
                // added before the failure remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bResult;
        }
        /// <summary>
        /// Describes the two messages that waitforvalidMsgs watches for, communication with BSUT
        /// and an EPT from the tester, each with the text to show when it is seen or still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgstatuscontrol = new List<StatusMessageElement>();
            StatusMessageElement statuschk1 = new StatusMessageElement(MsgType.COMMUNICATION, false, 1, MsgDecodedEnum.Undefined, null);
            statuschk1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statuschk1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgstatuscontrol.Add(statuschk1);
            StatusMessageElement statuschk2 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 2, MsgDecodedEnum.Undefined, null);
            statuschk2.strReceivedExpData = "Tester sent EPT/oc data packet.";
            statuschk2.strNotreceivedExpData = "Tester yet to send EPT/oc, please adjust the coil!";
            msgstatuscontrol.Add(statuschk2);
            return new StatusMessage(msgstatuscontrol, 2);
        }
    }
}
