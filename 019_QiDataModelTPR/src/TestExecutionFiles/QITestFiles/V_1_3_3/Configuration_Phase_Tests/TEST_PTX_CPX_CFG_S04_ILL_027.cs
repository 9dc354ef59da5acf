/*
 * Runs one configuration-phase case that checks an identification packet. ExecuteTestcase builds a
 * request from 0x71, 0x13, a random 16-bit value kept in mancode, and random data. It sends the
 * request, prompts the PTx and CPx actions and stores the capture. ValidateSubTest finds the _71
 * packet in the CfgPhase_OneWay phase and checks its contents and its manufacturer code against
 * mancode. It then measures T_terminate from the first detach event after the packet. Because
 * mancode is set during execution and read during validation, both calls must be made on the same
 * instance, in that order.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{ 
    class TEST_PTX_CPX_CFG_S04_ILL_027 :TCExecutionAbstract
    {
        /// <summary>
        /// Set by ExecuteTestcase and compared by VerifyManufacturerCode during validation; it
        /// stays 0 until a selected run sets it.
        /// </summary>
        private uint mancode = 0;
        public override bool ExecuteTestcase()
        {
            bool retStatus = false;
            // Stop_Service sits outside the selection check, so the service is stopped even when
            // the case is skipped.
            ObjComm.Start_Service(testCase.TestId.ToString(),null, false, 223);
             if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> initreqdata = new List<byte> { 0x71, 0x13 };
                // Drawn from RandomValueWithinRange with bounds 0x0001 and 0xFFFE, so it fits in
                // two bytes.
                mancode= ModuleHelperTPR.RandomValueWithinRange(0x0001, 0xFFFE);
                // The high byte goes in before the low byte. For example, 0x1A2B gives 0x1A then
                // 0x2B, so the request begins 0x71 0x13 0x1A 0x2B.
                initreqdata.Add((byte)((mancode >> 8) & 0xFF));
                initreqdata.Add((byte)((mancode) & 0xFF));
                // The random data from getrandomData(4) follows the code and is not kept for
                // validation.
                initreqdata.AddRange(ObjComm.objhelper.getrandomData(4));

                ObjComm.StartTestCase_V_1_3(8, CoilType.Rx, SectionID.S04, false, true, initreqdata, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_1);
                // PTx is prompted before CPx, and the message wait starts only after both calls
                // return.
                ObjComm.Pol_UserInteractions(TestAction.PTx_Act, CoilType.Rx, true, true);
                ObjComm.Pol_UserInteractions(TestAction.CPx_Act, CoilType.Rx, true, true);
                // AddStatusMsgs supplies the one _71 entry that this wait reports on.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Rx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retStatus;
        }
        public override bool ValidateTest()
        {
            bool IsExecCompleted = false;
            if (qIvalidationhelpers.Count > 0)
            {
                IsExecCompleted = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Could_not_validate);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return IsExecCompleted;
        }

        /// <summary>
        /// Child 1 covers the identification packet and child 2 covers T_terminate, and child 2 is
        /// attached only when the packet is found. Unlike the other illegal-packet cases, child 1
        /// is never simply set to PASS. Its verdict comes from the packet and manufacturer-code
        /// checks.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool eflg = false;
            try
            {

                QITestResult qiTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify illegal ID packet", 1);
                QITestResult qiTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                double cmp_tmp = 0;

                // The phase lookup uses CfgPhase_OneWay with arguments 0 and 2, and the packet
                // lookup below also passes 2.
                QIPhaseControl ph = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CfgPhase_OneWay, 0,2, MsgType.Unknown);
                if (ph != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ph, MsgType._71, 2);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Checks the packet's fields with the given literal arguments before the
                        // manufacturer code is compared.
                        ObjComm.objhelper.VerifyIdentificationPacket(qiTest, Illegal_pkt, -1, 3,1,0);
                        qiTest.UpdateTestDesc("Tester sent ID data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS), -1);
                        // Compares the code in the captured packet with the mancode value sent in
                        // ExecuteTestcase.
                        ObjComm.objhelper.VerifyManufacturerCode(qiTest, mancode, Illegal_pkt);
                        qITest.AddTest(qiTest, true);
                        // The first BW_DetachII assertion whose start is strictly after the
                        // packet's start is used; one starting at the same instant is not matched.
                        AssersionMsg msg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.BW_DetachII && x.dStartTime > Illegal_pkt.dStartTime);
                        if (msg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTest1, msg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Checked only when no such assertion exists, using the same
                            // strictly-later rule on the decoded messages.
                            QIMsg msgS = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.UT_Detach && x.dStartTime > Illegal_pkt.dStartTime);
                            if (msgS != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qiTest1, msgS, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // No detach event of either kind after the packet makes the timing
                                // child FAIL.
                                qiTest1.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                qiTest1.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                         qITest.AddTest(qiTest1, true);
                    }
                    else
                    {
                        qiTest.UpdateTestResult(TestResult.Could_not_validate);
                        // A packet that was never captured is Could_not_validate, not FAIL.
                        qiTest.UpdateTestDesc("Tester unable to send Identification data packet", -1);
                        qITest.AddTest(qiTest, true);
                    }

                }
                else
                {
                    // When the phase is missing, the _71 message length is used for the fallback,
                    // and only child 1 is attached.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qiTest, qIvalidationhelper, (int)EnumHelper.GetMsgLengthfromEnum(MsgType._71));
                     qITest.AddTest(qiTest, true);
                }



            }
            catch (Exception e)
            {
                // The exception is logged under the test id and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + e);
            }
            return eflg;
        }

        /// <summary>
        /// Returns a single-entry list tracking MsgType._71, with texts for the received and
        /// not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement sg = new StatusMessageElement(MsgType._71, false, 1, MsgDecodedEnum.Not_Complete);
            sg.strReceivedExpData = "Tester sent Identification data packet.";
            sg.strNotreceivedExpData = "Tester yet to send Identification data packet, please adjust the coil!";
            _statusMsgElements.Add(sg);
            return new StatusMessage(_statusMsgElements, 1);
        }
        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }
}
