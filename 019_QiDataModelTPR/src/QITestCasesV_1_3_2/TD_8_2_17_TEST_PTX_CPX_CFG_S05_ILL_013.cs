/*
 * Runs a negative test in which the tester sends an illegal power transmission mode control packet
 * with payload byte 85 after configuration, and then grades how the BSUT reacts. ExecuteTestcase
 * starts the service and hands the packet bytes to the tester. It then prompts the user to reset
 * and resume power transfer, waits for the status messages from AddStatusMsgs, and stores the
 * captured traffic as one QIvalidationhelper. ValidateTest reads that stored helper and fills
 * three sub-results: the illegal packet and its adjacency to the configuration packet,
 * T_terminate, and the configuration packet check. ExecuteTestcase must run first, or validation
 * finds an empty list and fails.
 */
using AppFrameWork;

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using QiDataResultsModel;


using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase has no default and is never set here, so the caller must assign it before
    /// ExecuteTestcase or ValidateTest, because both read TestId and TestResultObject from it.
    /// </summary>
    class TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_013 : iTestCase
    {
        /// <summary>
        /// This Test Provides Negative Scenario Validation for Illegal Packet 1e After GFC/Control PWM
        /// Also Provides Verification for Configuration Packet T_terminate to Determine BSUT Behaviour
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Object used to access tester communication functionalities
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// validation Object to access the Helper Functionalities
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }


        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Backs qIvalidationhelpers. ExecuteTestcase appends one helper per selected run, but
        /// ValidateTest reads only entry 0, so helpers added by later runs are never validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The list starts empty rather than null, so the Count check in ValidateTest works even
        /// when ExecuteTestcase captured nothing.
        /// </summary>
        public TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_013()
        {
            //get the Tester Communication Config Object
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Test Case Execution Function
        /// </summary>
        /// <returns>always false</returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Starts Sending the Wireless Configuration
            ObjComm.Start_Service(testCase.TestId);
            // Start_Service runs before this check and Stop_Service after it, so the service is
            // started and stopped even for an unselected test. Only a selected test sends the
            // packet and records a helper.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Build the Illegal Packet Data
                List<byte> ILLDataBytes = new List<byte>();
                ILLDataBytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ILL_PWR_Control_1e);
                // byte.Parse reads decimal text, so the appended payload is 85, which is 0x55.
                // ValidateTest requires exactly 85 in the decoded power control element and prints
                // it in hex.
                ILLDataBytes.Add(byte.Parse("85"));
                ObjComm.StartTestCase_V_1_3(17, AppFrameWork.CoilType.PrimaryCoil, SectionID.SECID59, false, true, ILLDataBytes);
                //Reset Power Transfer
                ObjComm.Pol_UserInteractions(TestAction.ResetPowerTransfer, AppFrameWork.CoilType.PrimaryCoil, true, true);
                //Resume Power Transfer
                ObjComm.Pol_UserInteractions(TestAction.ResumePowerTransfer, AppFrameWork.CoilType.PrimaryCoil, true, true);
                // Wait for UI Validation Messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Getupdatedmsgs is read only after waitforvalidMsgs has returned, so the helper
                // holds the traffic captured until the two status entries were seen or the wait
                // ended.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),0,AppFrameWork.CoilType.PrimaryCoil));
            }
            //Stop Wireless Communication
            ObjComm.Stop_Service(testCase.TestId,null,false);
            return bRetVal;
        }

        /// <summary>
        /// Validates all the testcases, used by Test Suite
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            // The list is filled only by a selected ExecuteTestcase run. An empty list means no
            // capture exists, so the test is failed with a setup message instead of being
            // validated.
            if (qIvalidationhelpers.Count > 0)
            {
                // The sub-results reach TestResultObject through AddTest inside the overload. The
                // flag it returns stays false on every path.
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetVal;
        }


        /// <summary>
        /// Locates the first global phase and the power transmission mode control packet inside it,
        /// then checks the packet's payload byte. It then takes the sub-phase before that phase and
        /// its configuration packet, and requires the illegal packet to be the very next message.
        /// Termination is timed from a later illegal-config assertion when one exists, or else from
        /// a later 3 kbit DSR message. Each sub-result is added only on the branches that set it,
        /// so a missing phase or packet leaves some of the three out of qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QITestResult qInterRetry = new QITestResult("TD_8_2_17 : Verify ADT/1e packet", 1);
                QITestResult qInterTerminate = new QITestResult("TD_8_2_17 : Measure T_terminate", 2);
                QITestResult qInterCFG = new QITestResult("TD_8_2_17 : Verify Configuration Packet", 3);

                #region Validate ILL Packet After GFC/Control PWM
                QIPhaseControl GFC_Control_PWM_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.GlobalPhase, 0);
                if (GFC_Control_PWM_Phase != null)
                {
                    // Validate Illegal Request after GFC/Control PWM
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(GFC_Control_PWM_Phase, MsgType.Power_transmission_mode_control_MSG);
                    if (Illegal_pkt != null)
                    {
                        QIMsgElement pwrCtrl = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.MsgPower_transmission_mode_control);
                        // A null element yields null, which never equals 85, so the verdict is
                        // FAIL. With a payload of 85 the description shows 0x55.
                        if (pwrCtrl?.ParamValue == 85)
                        {
                            qInterRetry.UpdateTestResult(TestResult.PASS);
                            qInterRetry.UpdateTestDesc("Tester sent ADT/1e data packet with payload as 0x" + pwrCtrl?.ParamValue.ToString("X"));
                        }
                        else
                        {
                            qInterRetry.UpdateTestResult(TestResult.FAIL);
                            qInterRetry.UpdateTestDesc("Tester sent ADT/1e data packet with payload as 0x" + pwrCtrl?.ParamValue.ToString("X"));
                        }
                        // Get the Phase before GFC/Control PWM
                        QIPhaseControl NegoPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.SubPhase, GFC_Control_PWM_Phase.index);
                        if (NegoPhase != null)
                        {
                            // Validate Subsequent immediate packet after cfg is Illegal packet
                            QIMsg Cfg_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(NegoPhase, MsgType.Configuration);
                            if (Cfg_Pkt != null)
                            {
                                // Only msgType is compared here. Any power transmission mode
                                // control packet directly after Cfg_Pkt passes, and the verdict
                                // set in this step is the one qInterRetry keeps.
                                QIMsg ImmIllpkt = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, Cfg_Pkt, true, MsgDecodedEnum.MsgConfigruationAC);
                                if (ImmIllpkt?.msgType == Illegal_pkt.msgType)
                                {
                                    qInterRetry.UpdateTestResult(TestResult.PASS);
                                    qInterRetry.UpdateTestDesc("ADT/1e packet is sent next immediate to CFG packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                                    qITest.AddTest(qInterRetry);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qInterRetry, ImmIllpkt.GlobalPktIndex, ImmIllpkt.dStartTime, ImmIllpkt.dStopTime);
                                }
                                else
                                {
                                    qInterRetry.UpdateTestResult(TestResult.FAIL);
                                    qInterRetry.UpdateTestDesc("ADT/1e packet is not sent next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qInterRetry);
                                }
                                // validate Termination of Configuration Packet

                                AssersionMsg Termination1 = qIvalidationhelper.FWassersionMsgs.Find(delegate (AssersionMsg x)
                                {
                                    // List.Find returns the first illegal-config assertion in list
                                    // order that starts after the illegal packet, or null when
                                    // none matches. A null result routes the code to the DSR
                                    // search below.
                                    return x.msgType == MsgType.DIGITALPING_ILLEGALCONFIG &&
                                    x.dStartTime > Illegal_pkt.dStartTime;
                                });
                                // validate Illegal Packet Termination
                                if (Termination1!=null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qInterTerminate, Termination1, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    QIMsg DSRCOIL2Or3 = qIvalidationhelper.qIMsgs.Find(delegate (QIMsg x)
                                    {
                                        return x.msgType == MsgType.Detach_1k_DSR_MSG_3KBits &&
                                        x.dStartTime > Illegal_pkt.dStartTime;
                                    });
                                    if (DSRCOIL2Or3 != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(qInterTerminate, DSRCOIL2Or3, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // With neither end point present, the sub-result is
                                        // NotTested rather than FAIL, and the text states the 28
                                        // ms limit.
                                        qInterTerminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        qInterTerminate.UpdateTestResult(TestResult.NotTested);
                                    }
                                }
                                qITest.AddTest(qInterTerminate);
                                // Validate Configuration packet to complete the flow
                                ObjComm.objhelper.VerifyConfigurationPacket(qInterCFG, Cfg_Pkt);
                                qITest.AddTest(qInterCFG);
                            }
                            else
                            {
                                qInterCFG.UpdateTestResult(TestResult.FAIL);
                                qInterCFG.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(qInterCFG);
                            }
                        }
                        else
                        {
                            qInterCFG.UpdateTestResult(TestResult.FAIL);
                            qInterCFG.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(qInterCFG);
                        }

                    }
                    else
                    {
                        qInterRetry.UpdateTestResult(TestResult.FAIL);
                        qInterRetry.UpdateTestDesc("Tester unable to send ADT/1e packet");
                        qITest.AddTest(qInterRetry);
                    }
                }
                else
                {
                    // When no first global phase exists, every packet check is skipped.
                    // ValidateIllegalPacketsTermination grades termination over the whole capture,
                    // using the message length of the power transmission mode control type.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qInterRetry, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Power_transmission_mode_control_MSG));
                    qITest.AddTest(qInterRetry);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // An exception leaves qITest with only the sub-results added before it. The
                // exception is logged with the test id, and false is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return bRetVal;
        }

        
        
       
        /// <summary>
        /// Builds the two entries that waitforvalidMsgs watches: the configuration packet as entry
        /// 1 and the illegal packet as entry 2. Each entry carries a text for the user when it is
        /// received and one when it is still awaited. Both entries pass MsgConfigruationAC as their
        /// decoded type, and the 2 given to StatusMessage equals the number of entries.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _msglist = new List<StatusMessageElement>();
            _msglist.Add(new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.MsgConfigruationAC)
            {
                strReceivedExpData = "Tester sent Configuration packet.",
                strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!"
            });
            _msglist.Add(new StatusMessageElement(MsgType.Power_transmission_mode_control_MSG, false, 2, MsgDecodedEnum.MsgConfigruationAC)
            {
                strReceivedExpData = "Tester sent ADT/1e data packet.",
                strNotreceivedExpData = "Tester yet to send ADT/1e data packet, please adjust the coil!"
            });
            return new StatusMessage(_msglist,2);
        }
    }
}
