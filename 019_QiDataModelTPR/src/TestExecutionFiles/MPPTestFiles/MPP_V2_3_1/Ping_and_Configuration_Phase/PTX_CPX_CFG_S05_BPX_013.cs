/*
 * Runs one MPP ping-and-configuration check against a TPR. ExecuteTestcase puts the tester in MPP
 * mode with coil KIT_BPP_Coil6, starts test-chip case 8, has the operator swap coils, waits for
 * traffic and stores the capture as a QIvalidationhelper. ValidateTest needs that stored capture
 * and hands the first helper to ValidateSubTest. ValidateSubTest runs two checks in order and
 * attaches both sub-results to the test result. The first check passes when no PTx-category packet
 * starts after the configuration packet ends, and the second passes when the power transfer phase
 * holds at least two 8-bit received power packets. A missing phase or packet gives INCONCLUSIVE
 * rather than FAIL.
 */
using System;
using System.Linq;
using AppFrameWork;
using TelroTra;
using System.Windows.Forms;
using System.Collections.Generic;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Ping_and_Configuration_Phase
{
    public class PTX_CPX_CFG_S05_BPX_013 : TCExecutionAbstract
    {
        #region Call Back methods
        /// <summary>
        /// PreExecutionCheck: This function verifies if the test case is eligible for execution
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// PreValidationCheck:This function checks if the the test case needs operator assisted
        /// validation
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            // Returns true unconditionally.
            return true;
        }

        /// <summary>
        /// ExecuteTestcase: This function executes the test case
        /// </summary>
        /// <returns>boolean based on success of test case</returns>
        public override bool ExecuteTestcase()
        {
            // Stays false on every path; the outcome is carried by qIvalidationhelpers and the
            // test result, not by this return value.
            bool bReturn = false;
            //Initializing
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            //Start the Test execution
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Place Spec coil
                CoilType CoilID = CoilType.KIT_BPP_Coil6;
                // Setup runs in this order before the case starts: MPP spec mode, then the default
                // loss table for the chosen coil, then coil selection.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Spec_Version(QIAppMode.MPP, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SendLossTableDefaultValuesMPP(CoilID);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilID, false, false);

                (byte app_mode_maj, byte app_mode_min) = ObjComm.obj_MPPhelper.GetAPPModeVersion();

                // Hands the application-mode major and minor version read from the MPP helper to
                // the tester API.
                ObjComm.objTester.ObjTesterAPI.configureMajor_MinorVersion(app_mode_maj, app_mode_min);
                // Starts MPP case 8 in the test-chip phase with the same coil that was just
                // configured.
                ObjComm.startTestCase_MPP(8, CoilID, MPP_TestCase_Phase.MPP_TP_Test_Chip, false, false);

                // The operator removes the Dynamic_QI120 coil first and then places the configured
                // coil, so messages are captured from that placement onward.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.Dynamic_QI120, true, true);

                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilID, true, true);

                //Wait for expected messages to get captured
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
                //Append the QI Validation Helper
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoTest, CoilID));

            }

            //Stop Service
            ObjComm.Stop_Service(testCase.TestId);

            return bReturn;
        }

        /// <summary>
        /// ValidateTest: This function validates the test case
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool bReturn = false;

            //Check if there is atleast one instance of QI Validation helper
            if (qIvalidationhelpers.Count > 0)
            {
                //Call to method to Validate the test
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the test result object already holds, after the
                // sub-results have been added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored no capture, for example when the test case
                // was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bReturn;
        }

        /// <summary>
        /// ValidateSubTest:This function calls the sub test cases for validation
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bReturn = false;
            // Sub-result number 1 holds the configuration-packet check and number 2 holds the RP8
            // check.
            QITestResult _90_test_ReceivedDataAfterCfgPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify TPR receives any data packet after sending Configuration packet", 1);
            QITestResult _91_test_TPR_sendData = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify TPR can send its second RP8 data packet", 2);

            try
            {
                // TR1 runs before TR2, so an exception in TR1 skips TR2, and TR2's sub-result is
                // still attached in the state it was created with.
                ValidateTR1(_90_test_ReceivedDataAfterCfgPkt, QiPktData);
                ValidateTR2(_91_test_TPR_sendData, QiPktData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateSubTest()" + ex);
            }
            finally
            {
                // Placed in finally so that both sub-results are attached even when a check
                // throws.
                testobj.AddTest(new List<QITestResult> { _90_test_ReceivedDataAfterCfgPkt, _91_test_TPR_sendData });
            }
            return bReturn;
        }
        #endregion

        #region TESTING BY PASSING THE VALUES
        private void ValidateTR1(QITestResult itest1, QIvalidationhelper QiPktData)
        {
            //Get the phase control
            QIPhaseControl IDPhaseControl = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.msg_TPconfiguration_packet);
            // Without an identification and configuration phase containing a configuration packet,
            // there is nothing to measure against.
            if (IDPhaseControl == null)
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("ID phase with Configuration data packet not found. Verify setup and rerun");
                return;
            }
            #region Get Packet list
            //Get the Configuration packet
            QIMsg CfgPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(IDPhaseControl, MsgType.msg_TPconfiguration_packet, 1);
            #endregion
            if (CfgPkt == null)
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("Configuration data packet not found. Verify setup and rerun");
                return;
            }
            #region Test case logic
            // Searches the whole capture, not only the phase, for the first PTx-category message
            // starting after the configuration packet's stop time; e.g. a configuration packet
            // ending at 2.50 and a PTx message starting at 2.51 gives FAIL.
            QIMsg PTxPkt = QiPktData.qIMsgs.Find(x => x.dStartTime > CfgPkt.dStopTime && x.msgCategory == MsgCategory.PTx);

            if (PTxPkt != null)
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, PTxPkt, "TPR received PTx data packet after sending the Configuration packet");
            }

            else
            {
                itest1.UpdateTestResult(TestResult.PASS);
                // On pass there is no offending packet to point at, so the result is mapped to the
                // configuration packet itself.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, CfgPkt, "TPR didn't receive any PTx data packet after sending the Configuration packet");
            }
            #endregion
        }
        private void ValidateTR2(QITestResult itest2, QIvalidationhelper QiPktData)
        {
            QIPhaseControl pwrTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            // A phase without a message list is treated the same as a missing phase.
            if (pwrTransferPhase == null || pwrTransferPhase.qIMsgs == null)
            {
                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest2.UpdateTestDesc("PTx could not enter Power transfer phase. Verify Setup and Rerun");
                return;
            }
            List<QIMsg> lstRP8pkts = pwrTransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType._8_bit_Received_Power);
            // Two or more RP8 packets pass; e.g. three packets map the result from the first
            // packet's start to the third's stop and report "TPR sent 3 RP8 data packets".
            if (lstRP8pkts.Count >= 2)
            {
                itest2.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, lstRP8pkts[0].GlobalPktIndex, lstRP8pkts.FirstOrDefault().dStartTime,
                   lstRP8pkts.LastOrDefault().dStopTime, string.Format("TPR sent {0} RP8 data packets", lstRP8pkts.Count));
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                // On failure the result points at the last message of the power transfer phase.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, pwrTransferPhase.qIMsgs.LastOrDefault(), "TPR unable to send second RP8 data packet");
            }
        }
        #endregion
    }
}
