/*
 * Tests how the BSUT handles an ADT/6e packet sent by the tester. The frame is the
 * Auxiliary_Data_Transport_6_Even type byte followed by payload bytes from the shared helper.
 * ExecuteTestcase starts the service, passes the frame to StartTestCase_V_1_3, stops then starts
 * the BSUT, waits for traffic, and appends the capture to qIvalidationhelpers before stopping the
 * service. ValidateTest validates the first capture with ValidateSubTest. That method looks for
 * the packet in PHASE_2 and measures T_terminate from the earliest later coil-voltage assertion,
 * or else from a termination message.
 */
using AppFrameWork;
using PelvoTec;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// TEST_PTX_CPX_CFG_S02_ILL_034 .
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_034 : TCExecutionAbstract
    {
        /// <summary>
        /// Each selected run overwrites this with the helper's payload for the ADT/6e type before
        /// it is copied into the frame.
        /// </summary>
        List<byte> payload = new List<byte>();
        #region " Pre-requisite "
        /// <summary>
        /// Pre Execution Check
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// PreValidationCheck
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }
        #endregion

        #region " Execute Test "
        /// <summary>
        /// Execute
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            // handle is not changed below, so the return is false on every path; the capture is
            // handed on via qIvalidationhelpers.
            bool handle = false;

            //Start the Service
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            //Check if Test selected
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The outgoing frame is the ADT/6e type byte followed by these bytes; a payload
                // [p0, p1] yields [type, p0, p1].
                payload = ObjComm.objhelper.UpdatePayload((byte)MsgType.Auxiliary_Data_Transport_6_Even);
                List<byte> _mSG = new List<byte>() { (byte)MsgType.Auxiliary_Data_Transport_6_Even };
                _mSG.AddRange(payload.ToList());

                ObjComm.StartTestCase_V_1_3((int)InbandCmdType.TxIBI, CoilType.COIL_WPC_PRIMARY, SectionID.CFG1_TPR_Transmitter_Block_Tests, false, true, _mSG);
                ObjComm.Pol_UserInteractions(TestAction.TEST_ACTION_STOP_BSUT, CoilType.COIL_WPC_PRIMARY, true, true);
                ObjComm.Pol_UserInteractions(TestAction.TEST_ACTION_START_BSUT, CoilType.COIL_WPC_PRIMARY, true, true);

                //Wait for valid messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Add test result to the list
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QiV1_3_x_NONE, CoilType.COIL_WPC_PRIMARY));
            }

            //Stop the service
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return handle;
        }
        #endregion

        #region " Validate Test "
        /// <summary>
        /// Validate Test results
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool retVal = false;
            // This list is empty if the test was unselected or the capture was never appended, and
            // that case is reported NA.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated. The next line re-applies the object's
                // TestResult once ValidateSubTest has added its sub-results.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //Update test results
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        /// <summary>
        /// Validate Sub-Tests
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                var _tvIllegal = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT 6 Even packet", 1);
                var _tvTerm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                //First
                QIPhaseControl _qIphaseObj = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_2, 0, 0);
                // With no PHASE_2 found, the else branch runs the length-based termination check
                // for ADT/6e, and _tvTerm is not added.
                if (_qIphaseObj != null)
                {
                    // A missing packet makes _tvIllegal NA and skips the T_terminate entry
                    // entirely.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_qIphaseObj, MsgType.Auxiliary_Data_Transport_6_Even);
                    
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_tvIllegal, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        _tvIllegal.UpdateTestResult(TestResult.PASS);
                        _tvIllegal.UpdateTestDesc("Tester sent ADT/6e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.unitS));
                        qITest.AddTest(_tvIllegal, true);


                        // Find returns the first coil-voltage error that starts strictly after the
                        // packet, or null. For example, with the packet at 4.000 s, an assertion
                        // at 4.012 s is used.
                        AssersionMsg _assertObj = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.MsgCoilVoltageError && x.dStartTime > Illegal_pkt.dStartTime);

                        if (_assertObj != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(_tvTerm, _assertObj, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Checked only when no later assertion exists, so a coil-voltage error
                            // is preferred over a termination message.
                            QIMsg term_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.MsgPTx_Termination && x.dStartTime > Illegal_pkt.dStartTime);

                            if (term_pkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(_tvTerm, term_pkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With no later assertion or termination message in the capture,
                                // T_terminate is marked FAIL with a fixed description.
                                _tvTerm.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                _tvTerm.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        //Add to the test collection
                        qITest.AddTest(_tvTerm, true);

                    }
                    else
                    {
                        _tvIllegal.UpdateTestResult(TestResult.NA);
                        _tvIllegal.UpdateTestDesc("Tester failed to send Auxiliary Data Transport packet,Verify the setup and rerun");
                        qITest.AddTest(_tvIllegal, true);
                    }
                }
                else
                {
                    // Validate ADT/6e termination.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(_tvIllegal, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_6_Even));
                    qITest.AddTest(_tvIllegal, true);
                }

            }
            catch (System.Exception ax)
            {
                // Exceptions are logged and not rethrown; whatever was added to qITest before the
                // error remains, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ax);
            }
            return retVal;
        }
        #endregion

        #region " Add Status msgs "
        /// <summary>
        /// Add Status message
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Array of status msg objects
            List<StatusMessageElement> _smeArray = new List<StatusMessageElement>();
            // Expected message list for this status message
            StatusMessageElement _sme = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_6_Even, false, 1);
            _sme.strReceivedExpData = "Tester sent ADT/6e data packet.";
            _sme.strNotreceivedExpData = "Tester yet to send ADT/6e data packet, please adjust the coil!";
            _smeArray.Add(_sme);

            // The single-element status built here is what ExecuteTestcase hands to
            // waitforvalidMsgs.
            StatusMessage _smm = new StatusMessage(_smeArray, 1);
            return _smm;
        }
        #endregion
    }
}
