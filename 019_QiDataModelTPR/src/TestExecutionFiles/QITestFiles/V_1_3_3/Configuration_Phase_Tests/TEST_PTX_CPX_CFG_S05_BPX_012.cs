/*
 * Checks that the BSUT reaches power transfer with at least two Control_Msg packets, reported as
 * RP8. It also checks the Configuration packet of the configuration phase that precedes it, with
 * one argument set to 1. ExecuteTestcase runs scripted step 14 with coil reset and detach prompts,
 * waits up to the two-minute delay for Control Error and then Control_Msg statuses, and stores the
 * captured messages. ValidateTest passes the first stored helper to ValidateSubTest, which adds
 * three subtests when the phase is found and only the phase subtest when it is not.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S05_BPX_012:TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Validation always proceeds; the flag is returned as true.
        /// </summary>
        public override bool PreValidationCheck()
        {
            bool Isproceed = true;
            return Isproceed;
        }

        /*
       * Function:ExecuteTestcase
       * Description: This function will configure the coil in to Power transfer phase.
       *  
       */
        public override bool ExecuteTestcase()
        {
            bool returnvalue = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)Modulecontrolid.Config);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Scripted step 14 on the primary coil with the same fixed arguments as the other
                // configuration phase tests.
                ObjComm.StartTestCase_V_1_3(14, CoilType.Primary, SectionID.Power_Transfer_Phase, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion._1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.CoilReset, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.DetachBSUT, CoilType.Primary, true, true, false);
                // Waits, bounded by the two-minute timing parameter, for both ordered status
                // elements from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.DefaultSubtest, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return returnvalue;
        }


        public override bool ValidateTest()
        {
            bool returnValue = false;
            // An empty helper list means no capture, so the test is marked Error and no subtest
            // runs.
            if (qIvalidationhelpers.Count > 0)
            {
               returnValue= ValidateSubTest(testCase.TestResultObject,qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult); //This is to update with actual test result
             
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return returnValue;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnValue = false;
            try
            {
                QITestResult Phasetest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult SecondRPtest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Second RP8 ", 2);
                QITestResult Configtest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet with neg bit set to 1", 3);
                // The power transmit phase is looked up with a Control_Msg filter and argument 0.
                // Without it, only the phase subtest is reported, as Error.
                QIPhaseControl Pwrphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Transmit, (int)ConfigPackets.Packetat_0, 0, MsgType.Control_Msg);
                if (Pwrphase != null)
                {
                    Phasetest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Phasetest, true);
                    // Collects Control_Msg packets in phase list order, so index 1 is the second
                    // RP8 in that order.
                    var rp8pkts = new List<QIMsg>();
                    foreach (var pkt in Pwrphase.qIMsgs)
                    {
                        if (pkt.msgType == MsgType.Control_Msg)
                            rp8pkts.Add(pkt);
                    }
                    // Example: a phase holding CE, RP8, CE, RP8 gives two entries and passes. The
                    // mapped timing then marks only the second RP8's start and stop.
                    if (rp8pkts.Count >= 2)
                    {
                        SecondRPtest.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SecondRPtest, rp8pkts[1].GlobalPktIndex, rp8pkts[1].dStartTime, rp8pkts[1].dStopTime);
                        qITest.AddTest(SecondRPtest, true);
                    }
                    else
                    {
                        // Fewer than two RP8 packets fail this subtest, but the Configuration
                        // check below still runs.
                        SecondRPtest.UpdateTestResult(TestResult.FAIL);
                        SecondRPtest.UpdateTestDesc("Tester unable to send second RP8 packet");
                        qITest.AddTest(SecondRPtest, true);

                    }
                    //Get the configreserved packet
                    var config = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Pwrphase.index);
                    // Takes the first Configuration packet of the configuration phase found before
                    // the power phase's index. A missing packet is reported as Error rather than
                    // FAIL.
                    var QIconfig = ObjComm.objhelper.GetExpectedPacketfromPhase(config, MsgType.Configuration, 1);
                    if (QIconfig != null)
                    {
                        // Only the third argument position is set, to 1, matching the neg bit
                        // subtest title; every other position stays -1.
                        ObjComm.objhelper.VerifyConfigurationPacket(Configtest, QIconfig, -1, -1, 1, -1, -1, -1, -1, -1);
                        qITest.AddTest(Configtest, true);
                    }
                    else
                    {
                        Configtest.UpdateTestResult(TestResult.Error);
                        Configtest.UpdateTestDesc("Tester unable to send configuration packet ,Verify the set and rerun");
                        qITest.AddTest(Configtest, true);
                    }

                }
                else
                {
                    Phasetest.UpdateTestResult(TestResult.Error);
                    Phasetest.UpdateTestDesc("Tester unable to enter Power Transfer phase with RP8 packet, Verify the setup and rerun.");
                    qITest.AddTest(Phasetest, true);

                }
               
            }
            catch (Exception ex)
            {
                // Exceptions are logged only; subtests already added remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMessage, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return returnValue;
        }
       


        /// <summary>
        /// Two ordered prompts: Control Error for link setup, then Control_Msg for the first RP8.
        /// After that the operator watches for the second.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MsgsLst = new List<StatusMessageElement>();
            StatusMessageElement Configphase = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Start, null)
            {
                strReceivedExpData = "Tester established communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish communication with BSUT, please adjust the coil!"
            };
            MsgsLst.Add(Configphase);
            StatusMessageElement RP8Configpkt = new StatusMessageElement(MsgType.Control_Msg, false, 2, MsgDecodedEnum.Start, null)
            {
                strReceivedExpData = "Tester sent RP8 packet, Monitor for second RP8 packet.",
                strNotreceivedExpData = "Tester yet to send RP8 packet, please adjust the coil!"
            };
            MsgsLst.Add(RP8Configpkt); return new StatusMessage(MsgsLst, MsgsLst.Count);
        }

    }
}
