/*
 * Runs an illegal-packet configuration test built on a 24-bit Received Power packet and grades it.
 * ExecuteTestcase gets the whole frame from EnumDecodeV_1_3 for this case, sends it, waits for the
 * packet, and stores the capture as a QIvalidationhelper. ValidateSubTest searches the first
 * phase-5 control record for the packet and checks that its Reserved element equals 29795. It then
 * times T_terminate from a later coil-voltage-off assertion, or else a later PowerRemoved message.
 * ValidateTest needs ExecuteTestcase to have stored a helper; without one it reports Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using PacketModuleLib;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_021 : TCExecutionAbstract
    {
        #region DataMembers

        #endregion

        #region Methods

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // Not assigned here, so the method returns false; captured data flows through
            // qIvalidationhelpers.
            bool bRetVal = false;

            // Started ahead of the selection check; the Stop_Service call at the end runs in both
            // branches.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)  //m_IsSelected
            {
                List<byte> res = new List<byte>();
                // Unlike the payload-based cases, the full frame comes from decoding the
                // S02_ILL_021 enum entry.
                res = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.S02_ILL_021);
                ObjComm.StartTestCase_V_1_3(2, CoilType.Single, SectionID.Illegal, false, true, res);
                // The blank wait precedes the ping so that collection starts after both operator
                // steps.
                ObjComm.Pol_UserInteractions(TestAction.WaitForBlank, CoilType.Single, true);
                ObjComm.Pol_UserInteractions(TestAction.Ping, CoilType.Single, true);
                // Waits up to the one-minute delay for the Received Power packet listed in
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only element 0 of this list is read during validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRetVal;
        }
        public override bool ValidateTest()
        {
            bool bRetVal = false;
            // No stored helper means nothing was captured, so the test is marked Error.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the aggregate result after the sub-results are added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetVal;
        }

        public override bool ValidateSubTest(QITestResult testResultObj, QIvalidationhelper qIvalidationhelper)
        {
            bool bretVal = false;
            try
            {
                // Res1 checks the sent packet and its Reserved value; Res2 holds T_terminate and
                // is added only when the packet exists.
                var Res1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP packet", 1);
                var Res2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                // This case looks in phase 5 rather than phase 4, taking the record at index 0.
                var qiPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QIPhase_5, 0);
                if (qiPhaseControl != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhaseControl, MsgType._24_bit_Received_Power);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Res1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Reads the Reserved element of the captured packet to confirm that the
                        // tester sent the intended content.
                        var ele = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Reserved);
                        // Only an exact ParamValue of 29795 passes Res1; any other value makes it
                        // Undefined.
                        if (ele.ParamValue == 29795)
                        {
                            Res1.UpdateTestResult(TestResult.PASS);
                            Res1.UpdateTestDesc("Tester sent RP data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                            testResultObj.AddTest(Res1, true);
                        }
                        else
                        {
                            // A wrong Reserved value blames the tester, not the unit under test,
                            // yet T_terminate is still measured below.
                            Res1.UpdateTestResult(TestResult.Undefined);
                            Res1.UpdateTestDesc("Tester unable to send desired RP data packet.");
                            testResultObj.AddTest(Res1, true);
                        }


                        //Measure T_terminate
                        var asserobj2 = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.TurnOfCoilVtgForXms_1001 && x.dStartTime > Illegal_pkt.dStartTime);
                        // The first TurnOfCoilVtgForXms_1001 assertion starting strictly after the
                        // packet is used; a match at the same start time is ignored.
                        if (asserobj2 != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Res2, asserobj2, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // try with qimessage
                            var qimsg1 = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PowerRemoved && x.dStartTime > Illegal_pkt.dStartTime);
                            // Fallback when no coil-voltage assertion follows: the first later
                            // PowerRemoved message.
                            if (qimsg1 != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Res2, qimsg1, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Without either sign of termination, Res2 is failed.
                                Res2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                Res2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        testResultObj.AddTest(Res2, true);
                    }
                    else
                    {
                        // Packet not captured in phase 5, so Res1 is Undefined and Res2 is not
                        // added.
                        Res1.UpdateTestResult(TestResult.Undefined);
                        Res1.UpdateTestDesc("Tester failed to send RP packet,Verify the setup and rerun");
                        testResultObj.AddTest(Res1, true);
                    }
                }
                else
                {
                    // Without a phase-5 record, termination is graded using the expected Received
                    // Power message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(Res1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType._24_bit_Received_Power));
                    testResultObj.AddTest(Res1, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; sub-results added earlier remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMsg, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bretVal;
        }


        /// <summary>
        /// Builds the single-element wait condition for the Received Power packet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgLists = new List<StatusMessageElement>();
            StatusMessageElement sE_1 = new StatusMessageElement(MsgType._24_bit_Received_Power, false, 1, MsgDecodedEnum.OutOfScope_2298);
            sE_1.strReceivedExpData = "Tester sent RP data packet.";
            sE_1.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            msgLists.Add(sE_1);
            return new StatusMessage(msgLists,1);
        }

        #endregion
    }
}
