/*
 * Drives one illegal-packet configuration test and grades it. ExecuteTestcase has the tester send
 * a Proprietary 2 Even packet, waits for traffic, and stores the captured messages as a
 * QIvalidationhelper. ValidateTest takes the first stored helper, and ValidateSubTest looks for
 * the packet in the first phase-4 control record. It then times T_terminate from the first later
 * coil-voltage-off assertion or, failing that, the first later PowerRemoved message.
 * ExecuteTestcase must run before ValidateTest, because an empty helper list is graded as Error.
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
    class TEST_PTX_CPX_CFG_S02_ILL_019 : TCExecutionAbstract
    {
        #region DataMembers

        /// <summary>
        /// Payload bytes for PropEven; overwritten on each selected run and placed after the header
        /// byte of the frame sent to the tester.
        /// </summary>
        List<byte> payload = new List<byte>();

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
            // Not assigned in this method, so the call returns false; the captured traffic is
            // handed on through qIvalidationhelpers instead.
            bool bRetVal = false;

            // Started before the selection check, so the Stop_Service call below is reached
            // whether or not the test body runs.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)  //m_IsSelected
            {
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.PropEven);
                // Frame layout: the message type as the first byte, then the payload; for a
                // payload of [a, b] the frame is [PropEven, a, b].
                List<byte> sdata = new List<byte>() { (byte)MsgType.PropEven };
                sdata.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, CoilType.Single, SectionID.Illegal, false, true, sdata);
                // Operator steps run in this order, a wait for blank followed by a ping, before
                // any traffic is collected.
                ObjComm.Pol_UserInteractions(TestAction.WaitForBlank, CoilType.Single, true);
                ObjComm.Pol_UserInteractions(TestAction.Ping, CoilType.Single, true);
                // Waits for the PropEven packet described by AddStatusMsgs, bounded by the
                // one-minute delay.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only element 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            // The list stays empty when the test was not selected, so validation then reports
            // Error.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the aggregate result after ValidateSubTest has added its sub-results.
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
                // Res1 covers whether the tester sent the packet; Res2 covers T_terminate and is
                // added only when the packet is found.
                var Res1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 2 Even packet", 1);
                var Res2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");
                // Asks for the phase-4 control record at index 0; when there is none, the else
                // branch below grades termination directly from the helper.
                var qiPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QIPhase_4, 0);
                if (qiPhaseControl != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhaseControl, MsgType.PropEven);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Res1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Res1.UpdateTestResult(TestResult.PASS);
                        Res1.UpdateTestDesc("Tester sent Prop/2e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        testResultObj.AddTest(Res1, true);

                        //Measure T_terminate
                        var asserobj2 = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.TurnOfCoilVtgForXms_1001 && x.dStartTime > Illegal_pkt.dStartTime);
                        // The search above takes the first TurnOfCoilVtgForXms_1001 assertion
                        // starting strictly after the packet start, so one at the same instant is
                        // skipped; this source is preferred over PowerRemoved.
                        if (asserobj2 != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Res2, asserobj2, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // try with qimessage
                            var qimsg1 = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PowerRemoved && x.dStartTime > Illegal_pkt.dStartTime);
                            // Fallback source: the first PowerRemoved message that starts strictly
                            // after the packet.
                            if (qimsg1 != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Res2, qimsg1, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither termination sign was captured after the packet, so
                                // T_terminate is failed.
                                Res2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                Res2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        testResultObj.AddTest(Res2, true);
                    }
                    else
                    {
                        // Undefined rather than FAIL, matching the text that points to the setup;
                        // Res2 is never added in this case.
                        Res1.UpdateTestResult(TestResult.Undefined);
                        Res1.UpdateTestDesc("Tester failed to send Proprietary packet,Verify the setup and rerun");
                        testResultObj.AddTest(Res1, true);
                    }
                }
                else
                {
                    // Without a phase-4 record, termination is graded with the expected PropEven
                    // message length and written into Res1.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(Res1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.PropEven));
                    testResultObj.AddTest(Res1, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; sub-results added before the throw remain
                // on testResultObj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMsg, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bretVal;
        }

        /// <summary>
        /// Builds the wait condition used by ExecuteTestcase: one element expecting the PropEven
        /// packet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgLists = new List<StatusMessageElement>();
            StatusMessageElement sE_1 = new StatusMessageElement(MsgType.PropEven, false, 1, MsgDecodedEnum.OutOfScope_2298);
            sE_1.strReceivedExpData = "Tester sent Prop/2e data packet.";
            sE_1.strNotreceivedExpData = "Tester yet to send Prop/2e data packet, please adjust the coil!";
            msgLists.Add(sE_1);
            return new StatusMessage(msgLists,1);
        }

        #endregion
    }
}
