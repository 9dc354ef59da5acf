/*
 * Executes a Power Transfer Phase compliance check whose two stages depend on call order.
 * ExecuteTestcase opens a capture session, waits for the traffic that AddStatusMsgs describes and
 * puts the captured messages into the inherited qIvalidationhelpers list. ValidateTest then passes
 * the first entry to ValidateSubtest. That method passes the step only if the power transfer phase
 * lasts more than 60 past the RP3 message of the earlier Digital Ping phase, and then runs the
 * estimated power level check on that phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using System.Reflection;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class Data_packet_content_South : TCExecutionAbstract
    {
        #region "Constructor"

        public Data_packet_content_South()
        {
            // Sets a flag on the shared ModuleHelperTPT object when the test is created, before
            // either stage; this class does not clear it.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        #endregion


        #region "Protocol sequence"

        public override bool ExecuteTestcase()
        {
            bool retstatus = false;

            // The service starts even when the test is unselected, and the Stop_Service call below
            // ends it on each normal return path.
            ObjComm.Start_Service(testCase.TestId, IsTempSensorEnable: false, isubsample: 223);

            // For an unselected test nothing is stored; an empty helper list then makes
            // ValidateTest report FAIL and ask for a rerun.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase_Requests,
                              1,
                              1, CoilType.Rx_Coil);

                // The wait relies on the description from AddStatusMsgs. What it gathered is then
                // fetched by Getupdatedmsgs and stored as subtest Number1.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, 
                                            ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                                ComplianceSubtestEnum.Number1, 
                                                testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId, isMainTest: false);

            return retstatus;
        }

        #endregion


        #region "Validation Section"

        /// <summary>
        /// The verdict is recorded on testCase.TestResultObject; the returned flag does not carry
        /// it. A thrown exception is logged with the method name and swallowed, so the result stays
        /// as far as it got.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retstatus = false;

            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Runs the result that ValidateSubtest set back through UpdateTestResult, so
                    // that method handles the final value.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, " +
                                                              "Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}",
                                               MethodBase.GetCurrentMethod().Name, ex));
            }
            return retstatus;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retstatus = false;
            
            // qiCeRes records the phase-duration verdict and is added to testobj below; qiEstRes
            // only goes to QI_Helper.VerifyEstimatedPR_Pt.
            QITestResult qiCeRes = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Power Transfer Phase", 1);
            QITestResult qiEstRes = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Log Estimated Transmitted/Received Power Level pairs with 350mW", 2);
                        
            try
            {
                // Null here means no Power Transfer phase with 8-bit Received Power messages
                // exists in the capture. The else branch then fails the step and skips the power
                // level check.
                QIPhaseControl qiSSPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, 
                                                                MsgType._8_bit_Received_Power, true);
                if (qiSSPhaseControl != null)
                {
                    // If no Digital Ping phase precedes this index, the step fails while the power
                    // level check still runs.
                    QIPhaseControl prevPT = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, 
                                                            Phase_Type.Digital_Ping_Phase, qiSSPhaseControl.index);
                    if (prevPT != null)
                    {
                        QIMsg ptMsg = prevPT.qIMsgs.Find(x => x.msgType == AppFrameWork.MsgType.RP3);
                        if (ptMsg != null)
                        {
                            // Only a gap above 60 passes. For example, 130 for the last power
                            // transfer stop time and 65 for the RP3 stop time give 65, a pass; a
                            // gap of exactly 60 fails.
                            if ((qiSSPhaseControl.qIMsgs.Last().dStopTime - ptMsg.dStopTime)>60)
                            {
                                qiCeRes.UpdateTestDesc("PRx stayed in Power Transfer Phase for atleast 1min", -1);
                                qiCeRes.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                qiCeRes.UpdateTestDesc("PRx failed to stay Power Transfer Phase for atleast 1min", -1);
                                qiCeRes.UpdateTestResult(TestResult.FAIL);
                            }
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(qiCeRes,
                                ptMsg.dStopTime, qiSSPhaseControl.qIMsgs.Last().dStopTime);
                        }
                        else
                        {
                            qiCeRes.UpdateTestDesc("TPT unable to log Configuration packet", -1);
                            qiCeRes.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        qiCeRes.UpdateTestDesc("PRx unable to enter Configuration phase", -1);
                        qiCeRes.UpdateTestResult(TestResult.FAIL);
                    }
                    
                    testobj.AddTest(qiCeRes); // update overall subtest result, add steps

                    // verify estimated tp_t, tp_r levels
                    QI_Helper.VerifyEstimatedPR_Pt(testCase, QiPktData, qiEstRes, null, null,
                                                    qiSSPhaseControl, testCase.m_MeasurementObj);
                }
                else
                {
                    qiCeRes.UpdateTestDesc("TPT didn't logged atleast one RP8 packet", -1);
                    qiCeRes.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(qiCeRes);
                }
            }
            catch (Exception ex)
            {
                // An empty message list in the chosen phase makes Last() throw and ends up here.
                // qiCeRes then never reaches testobj and no power level check runs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}",
                                           MethodBase.GetCurrentMethod().Name, ex));
            }
            return retstatus;
        }

        /// <summary>
        /// Gives the wait in ExecuteTestcase one packet to look for: an 8-bit Received Power packet
        /// decoded as Control Error. It has separate texts for the received case and the
        /// still-waiting case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // add msg attributes that you need for control purpose, ex: intervals
            List<StatusMessageElement> msgAttributeList = new List<StatusMessageElement>();

            StatusMessageElement stMsgCtrlError = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 1, MsgDecodedEnum.ControlError);

            stMsgCtrlError.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            stMsgCtrlError.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";

            msgAttributeList.Add(stMsgCtrlError);

            return new StatusMessage(msgAttributeList, 1);

        }

        #endregion


        #region "Unused Section"

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns true without using its arguments; validation actually happens in
        /// ValidateSubtest, reached from ValidateTest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        #endregion
    }
}
