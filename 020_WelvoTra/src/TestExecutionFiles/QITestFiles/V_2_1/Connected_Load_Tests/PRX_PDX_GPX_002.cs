/*
 * Runs power transfer phase section 4 on the PRx coil, waits for a Control Error packet, and then
 * grades two subtests from the captured messages. ExecuteTestcase stores the capture as the first
 * validation helper. ValidateTest hands it to ValidateSubtest, which runs the power transfer
 * duration check and then the packet check, in that order. Each check appends its own subtest to
 * the main result. Setup problems such as a missing phase or packet set the main result to Error
 * rather than failing a subtest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using ElteNor;
using static WelvoTra.ModuleHelperTPT;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_1.Connected_Load_Tests
{
    /// <summary>
    /// PRX_PDX_GPX_002
    /// </summary>
    public class PRX_PDX_GPX_002 : TCExecutionAbstract
    {
        public PRX_PDX_GPX_002()
        {
            testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            this.ObjComm.Start_Service(this.testCase.TestId);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                this.ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 4, coilType: CoilType.PRX_SIDE);

                // The wait is bounded by the framework's _10_MinutesDelay timing parameter and
                // watches for the Control Error element defined in AddStatusMsgs.
                ObjComm.waitforvalidMsgs(iEstTimeSecs: ObjComm.QITimingParameters._10_MinutesDelay, iPrevIndex: this.ObjComm.iFWmsupdateCount, statusmsgdatalst: AddStatusMsgs());
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            return retValue;
        }

        public override bool ValidateTest()
        {
            bool retValue = false;
            try
            {
                if (this.qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, this.qIvalidationhelpers[0]);

                    this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
                }
                else
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return retValue;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            // Both subtest names are prefixed with the spec test ID and numbered 1 and 2, in the
            // order they are added.
            QITestResult subTestResult_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Check Power Transfer Phase", 1);
            QITestResult subTestResult_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Check RP8 data packets", 2);
            try
            {
                CheckPowerTransferPhase(testobj, QiPktData, subTestResult_0);
                CheckRP8DataPacket(testobj, QiPktData, subTestResult_1);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }
            return retValue;
        }

        /// <summary>
        /// Checks the data packets logged from the first raw RP8 data packet onward
        /// PASS: If the logged data packets contain RP8 data packets.
        /// FAIL: If no RP8 data packet is found.
        /// </summary>
        private void CheckRP8DataPacket(QITestResult mainTestResult, QIvalidationhelper validationHelper, QITestResult subTestResult)
        {
            try
            {
                // The raw RP8 packet is required inside the phase returned for
                // Phase_Type.IDENTIFIACTION. If that phase or the packet is missing, the main
                // result becomes Error, and the subtest is still added without a result set here.
                QIPhaseControl ph0 = ObjComm.obj_MPPhelper.GetExpectedQIphase(validationHelper.QIPhaseControl,Phase_Type.IDENTIFIACTION, 0, 0, MsgType.NOTYPE);
                if(ph0 != null)
                {
                    QIMsg raw_RP8 = ph0.qIMsgs.FirstOrDefault(x => x.msgType == MsgType.RP_8_RAW_PWR_DATA);
                    if (raw_RP8 == null)
                    {
                        mainTestResult.UpdateTestResult(TestResult.Error);
                        mainTestResult.UpdateTestDesc($"{MsgType.RP_8_RAW_PWR_DATA} is missing. Please verify the setup and rerun the test.");
                    }
                    else
                    {
                        // Index of the first raw RP8 packet in the whole captured list, not in the
                        // phase. A negative value means the packet is absent from the full list
                        // even though the phase held one.
                        int i = validationHelper.qIMsgs.FindIndex(x => x.msgType == MsgType.RP_8_RAW_PWR_DATA);
                        if (i >= 0)
                        {
                            //Taking only the logging messages.
                            List<QIMsg> qIMsgs = validationHelper.qIMsgs.Skip(i).ToList();
                            // The pass condition is at least one message of type RP_4 at or after
                            // that index. For example, with the raw RP8 packet at index 40,
                            // messages 40 onward are searched.
                            List<QIMsg> tempList = qIMsgs.FindAll(x => x.msgType == MsgType.RP_4);
                            if (tempList != null && tempList.Count > 0)
                            {
                                subTestResult.UpdateTestResult(TestResult.PASS);
                                subTestResult.UpdateTestDesc("The logged data packets contain RP8 data packets.");
                            }
                            else
                            {
                                subTestResult.UpdateTestResult(TestResult.FAIL);
                                subTestResult.UpdateTestDesc("The logged data packets do not contain RP8 data packets.");
                            }
                        }
                        else
                        {
                            mainTestResult.UpdateTestResult(TestResult.Error);
                            mainTestResult.UpdateTestDesc("Unable to locate the configuration message in the sequence. Verify the message list.");
                        }
                    }
                }
                else
                {
                    mainTestResult.UpdateTestResult(TestResult.Error);
                    mainTestResult.UpdateTestDesc($"Identification phase is missing. Please verify the setup and rerun the test.");
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} encountered an exception: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }

            // Added after the try block, so the subtest is attached even when an Error path or an
            // exception left it without its own result.
            mainTestResult.AddTest(subTestResult);
        }

        private void CheckPowerTransferPhase(QITestResult testobj, QIvalidationhelper QiPktData, QITestResult itest1)
        {
            try
            {


                QIMsg ptQIMsg = null;
                QIMsg nextPtQIMsg = null;
                // A null result or an empty message list is treated as no power transfer packets
                // logged, which marks this subtest Error.
                QIPhaseControl qIPhaseContril = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, MsgType.NOTYPE, true);
                if (qIPhaseContril != null && qIPhaseContril.qIMsgs != null && qIPhaseContril.qIMsgs.Count > 0)
                {
                    ptQIMsg = qIPhaseContril.qIMsgs.First();
                    nextPtQIMsg = qIPhaseContril.qIMsgs.Last();

                    // If GetPreviousQIPhase finds a non-empty TERMINATION phase relative to this
                    // phase's index, the measurement start moves back to that phase's first
                    // message. Otherwise the span starts at the power transfer phase's first
                    // message.
                    QIPhaseControl prevQIPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.TERMINATION, qIPhaseContril.index);
                    if (prevQIPhase != null && prevQIPhase.qIMsgs != null && prevQIPhase.qIMsgs.Count > 0)
                    {
                        ptQIMsg = prevQIPhase.qIMsgs.First();
                    }

                    // Duration is the last message's stop time minus the chosen start time, in
                    // seconds given the 5-minute wording. Start 12.0 and stop 330.5 give 318.5,
                    // which is at least 300 and fails, while a span of 299.9 passes. An
                    // uninterrupted stay of 5 minutes is therefore the failing case.
                    if (nextPtQIMsg.dStopTime - ptQIMsg.dStartTime >= 300) //mentioned in the TPT doc - please note spec is mentioning test time later
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        // The failure records the start and stop times alongside the description,
                        // so the result maps back to that time window.
                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest1, ptQIMsg.dStartTime, nextPtQIMsg.dStopTime,"PRx stayed in Power Transfer Phase for 5 min without interruption");
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.PASS);
                        itest1.UpdateTestDesc($"PRx didn't stayed in Power Transfer Phase for 5 min");
                    }
                }
                else
                {
                    itest1.UpdateTestDesc("TPT didn't logged any Power Transfer Phase packets");
                    itest1.UpdateTestResult(TestResult.Error);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }
            // As in the packet check, the subtest is appended whichever path was taken, including
            // after an exception.
            testobj.AddTest(itest1);
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgToCheck = new List<StatusMessageElement>();
            // The single element watches for MsgType.Control_Error. The two strings are the texts
            // for the received and not-yet-received states, and the other constructor arguments
            // are passed through as given.
            StatusMessageElement msg_0 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.PACKET_INDEX);
            msg_0.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            msg_0.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            msgToCheck.Add(msg_0);
            return new StatusMessage(msgToCheck, 1);
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
