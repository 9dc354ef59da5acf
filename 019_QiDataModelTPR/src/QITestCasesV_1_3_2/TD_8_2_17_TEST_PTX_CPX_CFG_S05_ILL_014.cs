/*
 * Runs a negative test in which the tester sends a DSR/poll data packet with data byte 51 where it
 * is illegal, after configuration, and then grades how the BSUT reacts. ExecuteTestcase starts the
 * service and hands the packet bytes to the tester. It then has the user reset and resume power
 * transfer, waits for the status entries from AddStatusMsgs, and stores the capture as one
 * QIvalidationhelper. ValidateTest grades that first helper into three sub-results: the packet's
 * data and its adjacency to the configuration packet, T_terminate, and the configuration packet
 * check. An empty helper list, as after an unselected run, fails the test outright.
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
    /// The caller must assign testCase before either main method runs, because TestId and
    /// TestResultObject are read from it and it starts as null.
    /// </summary>
    class TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_014: iTestCase
    {
        /// <summary>
        /// This Test Provides Negative Scenario Validation for Illegal Packet DSR/Polling After GFC/Control PWM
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
        /// Backs qIvalidationhelpers. ExecuteTestcase appends one helper for each selected run,
        /// while validation only ever reads entry 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Creating the list here means the Count check in ValidateTest never sees null, even if no
        /// capture was stored.
        /// </summary>
        public TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_014()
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
            // Start_Service and Stop_Service wrap this check, so both run for every test. Only a
            // selected test sends the illegal packet and stores a helper.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Build the Illegal Packet Data
                List<byte> ILLDataBytes = new List<byte>();
                ILLDataBytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ILL_Data_DSR_Poll);
                // byte.Parse reads the text as decimal, so the data byte is 51, which is 0x33.
                // ValidateTest compares the DataDSR element against exactly this value.
                ILLDataBytes.Add(byte.Parse("51"));
                ObjComm.StartTestCase_V_1_3(17, AppFrameWork.CoilType.PrimaryCoil, SectionID.SECID59, false, true, ILLDataBytes);
                //Reset Power Transfer
                ObjComm.Pol_UserInteractions(TestAction.ResetPowerTransfer, AppFrameWork.CoilType.PrimaryCoil, true, true);
                //Resume Power Transfer
                ObjComm.Pol_UserInteractions(TestAction.ResumePowerTransfer, AppFrameWork.CoilType.PrimaryCoil, true, true);
                // Wait for UI Validation Messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages are read only after waitforvalidMsgs returns, so the helper covers
                // the traffic up to the end of that wait.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),0, AppFrameWork.CoilType.PrimaryCoil));
            }
            //Stop Wireless Communication
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bRetVal;
        }

        /// <summary>
        /// Validates all the testcases, used by Test Suite
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            // Without a stored helper, nothing can be validated, and the result becomes FAIL with
            // a setup message.
            if (qIvalidationhelpers.Count > 0)
            {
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
        /// Finds the first global phase and a Detach_1k_DSR_MSG packet inside it, then checks its
        /// DataDSR value. It also takes the previous sub-phase's configuration packet and requires
        /// the DSR packet to follow it directly. T_terminate is timed from a later illegal-config
        /// assertion, or else from a later 3 kbit DSR message. Only the branches that set a
        /// sub-result add it to qITest. The method returns false on every path; the verdicts travel
        /// through qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QITestResult qInterRetry = new QITestResult("TD_8_2_17 : Verify DSR/poll packet", 1);
                QITestResult qInterTerminate = new QITestResult("TD_8_2_17 : Measure T_terminate", 2);
                QITestResult qInterCFG = new QITestResult("TD_8_2_17 : Verify Configuration Packet", 3);

                #region Validate ILL Packet After GFC/Control PWM
                // Index 0 selects the first global phase. If it is absent, the packet and
                // configuration checks are skipped for the termination-only fallback at the end.
                QIPhaseControl GFC_Control_PWM_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.GlobalPhase, 0);
                if (GFC_Control_PWM_Phase != null)
                {
                    // Validate Illegal Request after GFC/Control PWM
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(GFC_Control_PWM_Phase, MsgType.Detach_1k_DSR_MSG);
                    if (Illegal_pkt != null)
                    {
                        QIMsgElement Data = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.DataDSR);
                        // A null element makes this FAIL, and the adjacency check below keeps
                        // that verdict.
                        if (Data?.ParamValue == 51)
                        {
                            qInterRetry.UpdateTestResult(TestResult.PASS);
                            qInterRetry.UpdateTestDesc("Tester sent DSR/Poll data packet ");
                        }
                        else
                        {
                            qInterRetry.UpdateTestResult(TestResult.FAIL);
                            qInterRetry.UpdateTestDesc("Tester failed to send DSR/Poll data packet");
                        }
                        // Get the Phase before GFC/Control PWM
                        QIPhaseControl NegoPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.SubPhase, GFC_Control_PWM_Phase.index);
                        if (NegoPhase != null)
                        {
                            // Validate Subsequent immediate packet after cfg is Illegal packet
                            QIMsg Cfg_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(NegoPhase, MsgType.Configuration);
                            if (Cfg_Pkt != null)
                            {
                                QIMsg ImmIllpkt = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, Cfg_Pkt, true, MsgDecodedEnum.MsgConfigruationAC);
                                // Adjacency is judged by msgType alone, comparing the message
                                // directly after Cfg_Pkt with the DSR packet's type.
                                if (ImmIllpkt?.msgType == Illegal_pkt.msgType)
                                {
                                    // When the data byte is 51 and adjacency holds, the
                                    // description is replaced by the timestamped one. With a wrong
                                    // data byte, the earlier FAIL text stays, but the sub-result
                                    // is still added and mapped to the adjacent message's index
                                    // and times.
                                    if (Data?.ParamValue == 51)
                                    {
                                        qInterRetry.UpdateTestResult(TestResult.PASS);
                                        qInterRetry.UpdateTestDesc("DSR packet is sent immediate after to CFG packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                                    }
                                    qITest.AddTest(qInterRetry);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qInterRetry, ImmIllpkt.GlobalPktIndex, ImmIllpkt.dStartTime, ImmIllpkt.dStopTime);
                                }
                                else
                                {
                                    qInterRetry.UpdateTestResult(TestResult.FAIL);
                                    qInterRetry.UpdateTestDesc("DSR packet is not sent immediate after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qInterRetry);
                                }
                                // validate Termination of Configuration Packet

                                AssersionMsg Termination1 = qIvalidationhelper.FWassersionMsgs.Find(delegate (AssersionMsg x)
                                {
                                    // Find returns the first matching assertion in list order, or
                                    // null. Only assertions that start after the DSR packet count,
                                    // so an earlier one cannot serve as the end point.
                                    return x.msgType == MsgType.DIGITALPING_ILLEGALCONFIG &&
                                    x.dStartTime > Illegal_pkt.dStartTime;
                                });
                                // validate Illegal Packet Termination
                                if (Termination1 != null)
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
                                    // This is the second choice of end point, used only when no
                                    // illegal-config assertion follows the packet. GetT_terminate
                                    // then measures from the packet to this 3 kbit DSR message.
                                    if (DSRCOIL2Or3 != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(qInterTerminate, DSRCOIL2Or3, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // With no end point at all, the result is NotTested rather
                                        // than FAIL, and the text records the 28 ms limit.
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
                                qInterCFG.UpdateTestDesc("Tester unable to send CFG packet , verify the set up and rerun.");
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
                        qInterRetry.UpdateTestDesc("Tester unable to send DSR/poll data packet");
                        qITest.AddTest(qInterRetry);
                    }
                }
                else
                {
                    // When the first global phase is missing, ValidateIllegalPacketsTermination
                    // checks termination across the capture, using the Detach_1k_DSR_MSG length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qInterRetry, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Detach_1k_DSR_MSG));
                    qITest.AddTest(qInterRetry);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Sub-results added before an exception stay in qITest. The exception is only
                // logged with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return bRetVal;
        }

        
        
       
        /// <summary>
        /// Lists what waitforvalidMsgs waits for: the configuration packet as entry 1 and the DSR
        /// packet as entry 2, each with its own prompt text for the user. Both entries use
        /// MsgConfigruationAC as their decoded type, and the count of 2 passed to StatusMessage
        /// matches the two entries.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _msglist = new List<StatusMessageElement>();
            _msglist.Add(new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.MsgConfigruationAC)
            {
                strReceivedExpData = "Tester sent Configuration packet.",
                strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!"
            });
            _msglist.Add(new StatusMessageElement(MsgType.Detach_1k_DSR_MSG, false, 2, MsgDecodedEnum.MsgConfigruationAC)
            {
                strReceivedExpData = "Tester sent DSR data packet.",
                strNotreceivedExpData = "Tester yet to send DSR data packet, please adjust the coil!"
            });
            return new StatusMessage(_msglist,2);
        }
    }
}
