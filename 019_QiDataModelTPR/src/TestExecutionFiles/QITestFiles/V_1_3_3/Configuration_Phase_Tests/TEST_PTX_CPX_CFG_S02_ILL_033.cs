/*
 * Runs a test in which the tester sends a Prop/5 packet, built as the MsgPropPrTx_Type5 byte
 * followed by helper-made payload bytes, and checks the BSUT's reaction. ExecuteTestcase starts
 * the service, passes the frame to StartTestCase_V_1_3, stops and restarts the BSUT, waits using
 * the status text from AddStatusMsgs, and appends the capture to qIvalidationhelpers. ValidateTest
 * sends the first capture to ValidateSubTest. That method looks for the packet in the
 * identification and configuration phase and measures T_terminate from whichever follows it: a
 * coil-voltage-error assertion first, otherwise a termination message.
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
    /// TEST_PTX_CPX_CFG_S02_ILL_033 .
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_033 : TCExecutionAbstract
    {
        /// <summary>
        /// Replaced on each selected run by UpdatePayload's result for the Prop/5 type, so it keeps
        /// only the latest payload.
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
            // Never reassigned, so false is returned whether or not the test ran; the captured
            // data flows through qIvalidationhelpers.
            bool handle = false;

            //Start the Service
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            //Check if Test selected
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The frame is the Prop/5 type byte with the payload appended: for example,
                // payload [p0, p1, p2] becomes [type, p0, p1, p2].
                payload = ObjComm.objhelper.UpdatePayload((byte)MsgType.MsgPropPrTx_Type5);
                List<byte> _mSG = new List<byte>() { (byte)MsgType.MsgPropPrTx_Type5 };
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
            // A capture exists only if the selected branch of ExecuteTestcase reached its Add
            // call; otherwise the result is NA.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is used. The following line re-applies TestResultObject's
                // own TestResult after the child results are added.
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
                var _tvIllegal = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/5 packet", 1);
                var _tvTerm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                //First
                QIPhaseControl _qIphaseObj = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0);
                // If the configuration phase is absent, the test falls back to checking termination
                // by the Prop/5 message length.
                if (_qIphaseObj != null)
                {
                    // Searches the phase for the Prop/5 packet; if it is missing, _tvIllegal is
                    // set to NA and no T_terminate result is added.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_qIphaseObj, MsgType.MsgPropPrTx_Type5);
                    
                    if (Illegal_pkt != null)
                    {
                        // Attaches the packet's global index and timing to the sub-result; finding
                        // the packet is itself the PASS condition.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_tvIllegal, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        _tvIllegal.UpdateTestResult(TestResult.PASS);
                        _tvIllegal.UpdateTestDesc("Tester sent Prop/5 packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.unitS));
                        qITest.AddTest(_tvIllegal, true);


                        // Takes the first coil-voltage error that starts strictly later than the
                        // packet. For example, with the packet at 3.200 s, an assertion at 3.210 s
                        // qualifies and one at 3.200 s does not.
                        AssersionMsg _assertObj = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.MsgCoilVoltageError && x.dStartTime > Illegal_pkt.dStartTime);

                        if (_assertObj != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(_tvTerm, _assertObj, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only without a matching assertion, so an assertion-based
                            // measurement always wins over a termination message.
                            QIMsg term_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.MsgPTx_Termination && x.dStartTime > Illegal_pkt.dStartTime);

                            if (term_pkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(_tvTerm, term_pkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither kind of end event follows the packet, so T_terminate is
                                // recorded as FAIL with a fixed text.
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
                        _tvIllegal.UpdateTestDesc("Tester failed to send Proprietary packet,Verify the setup and rerun");
                        qITest.AddTest(_tvIllegal, true);
                    }
                }
                else
                {
                    // Validate Prop/5 termination.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(_tvIllegal, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.MsgPropPrTx_Type5));
                    qITest.AddTest(_tvIllegal, true);
                }

            }
            catch (System.Exception ax)
            {
                // The exception is logged and swallowed; partial sub-results stay on qITest, and
                // retVal is returned unchanged as false.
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
            StatusMessageElement _sme = new StatusMessageElement(MsgType.MsgPropPrTx_Type5, false, 1);
            _sme.strReceivedExpData = "Tester sent Prop/5 data packet.";
            _sme.strNotreceivedExpData = "Tester yet to send Prop/5 data packet, please adjust the coil!";
            _smeArray.Add(_sme);

            // The resulting status carries a single expected-packet element and is passed to
            // waitforvalidMsgs.
            StatusMessage _smm = new StatusMessage(_smeArray, 1);
            return _smm;
        }
        #endregion
    }
}
