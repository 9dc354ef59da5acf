/*
 * Runs one power transfer test and checks that, in the longest power transfer phase found, the
 * receiver sends only the allowed packet types. It also checks that at least 500 packets were
 * logged in that phase. ExecuteTestcase waits until a Control Error packet is seen and stores the
 * capture. ValidateSubtest locates the phase, checks the preceding phase for a Configuration
 * packet, grades the packet count, and then calls ValidateDataPackets to grade the packet types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static QiDataResultsModel.QITestResult;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /*    Title: PRx_CPx_POW_S11_BPX_001. Verify BPX Support
     BPX_VER_V13_001      */
    public class PRX_CPX_POW_S11_BPX_001 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_BPX_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool _exe = false;
            ObjComm.Start_Service(testCase.TestId);


            if (testCase.TestResultObject.m_IsSelected)
            {
                // Test index 1 with CoilType.Others, unlike the sibling tests, which use the
                // standard 50 W coil.
                ObjComm.startTestCase_V201(SectionID_V201.POWER_TRANSFER_PHASE_1_3, 1, 1, (CoilType.Others));
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.S11, testCase.TestResultObject.TestCoilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return _exe;
        }

        public override bool ValidateTest()
        {
            bool _val = false;
            try
            {

                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WarnMode, string.Format("{0} {1}", MethodInfo.GetCurrentMethod().Name, e.ToString()));
            }
            return _val;
        }

        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper qiPktData)
        {
           
            try
            {
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Power Transfer Phase Packets", 1),
                     itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify minimum packets in Power Transfer Phase", 2);
        
                // If no power transfer phase is returned, only the top-level result is set to
                // INCONCLUSIVE, and neither subtest is added.
                QIPhaseControl MaxqiPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qiPktData, Phase_Type.Power_transfer_Phase, MsgType.Power_Transmitter_Data_Not_Available, true);
                if (MaxqiPhase != null)
                {
                    //Backward transition check
                    QIPhaseControl prviousQIPhase = ObjComm.objhelper.GetPreviousQIPhase(qiPktData.QIPhaseControl, Phase_Type.FT, MaxqiPhase.index);
                    if (prviousQIPhase !=null)
                    {
                        QIMsg cfgQIMsg = prviousQIPhase.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                        // This description is set before ValidateDataPackets, whose PASS path
                        // calls UpdateTestDesc again on the same subtest.
                        if (cfgQIMsg == null) itest1.UpdateTestDesc("TPT unable to log CFG packet");
                    }
                    else itest1.UpdateTestDesc("TPT unable to log CFG packet");
                    
                    string _desc = "";
                    // The threshold is inclusive. For example, 500 packets gives PASS with the
                    // "more than 500" text, while 499 gives INCONCLUSIVE with "TPT logged 499 data
                    // packets".
                    itest2.UpdateTestResult(MaxqiPhase.qIMsgs.Count >= 500 ? TestResult.PASS : TestResult.INCONCLUSIVE);
                    _desc = MaxqiPhase.qIMsgs.Count >= 500 ? "TPT logged more than 500 data packets in Power transfer Phase" : String.Format("TPT logged {0} data packets in Power transfer Phase", MaxqiPhase.qIMsgs.Count);
                    // First and Last throw on an empty phase list. The exception is caught below
                    // and only logged, so neither subtest is added.
                    ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest2, MaxqiPhase.qIMsgs.First<QIMsg>().dStartTime, MaxqiPhase.qIMsgs.Last<QIMsg>().dStopTime, _desc);
                    testobj.AddTest(itest2);
                    // Subtest 2 is added before subtest 1, so the order in testobj is 2 and then
                    // 1.
                    ValidateDataPackets(itest1, MaxqiPhase);
                    testobj.AddTest(itest1);
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testobj.UpdateTestDesc("TPT didn't logged any Power Transfer phase packets");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WarnMode, string.Format("{0} {1}", MethodInfo.GetCurrentMethod().Name, e.ToString()));
            }
        }

        private void ValidateDataPackets(QITestResult itest1, QIPhaseControl pTPhase)
        {
            try
            {
                List<QIMsg> qIMsgsPT = new List<QIMsg>();
                qIMsgsPT = pTPhase.qIMsgs;
                // Timing is mapped over the whole phase before the result is decided, so both
                // outcomes carry the phase's full time span.
                ModuleHelperTPT.Map_TestResult_Timing(itest1, qIMsgsPT.First().dStartTime, qIMsgsPT.Last().dStopTime);

                List<QIMsg> vaildMsgs = new List<QIMsg>();
                //need to exclude CHS packets
                vaildMsgs = qIMsgsPT.FindAll(x => x.msgType != MsgType.Control_Error && x.msgType != MsgType.CHS_5BYTE && x.msgType != MsgType.End_Power_Transfer && x.msgType != MsgType._8_bit_Received_Power && x.msgType != ObjComm.objhelper.GetNullPkt() && !CommonHelper.allPropMsgTypes.Contains(x.msgType));
                if (vaildMsgs.Count > 0)
                {
                    // Only the first disallowed packet is mapped. Subtest 1 is still added by the
                    // caller even if this method throws and only logs.
                    itest1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, vaildMsgs[0], "TPT logged packets which are not in the set of {CE, CHS, EPT, PROP, RP8}");
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc("TPT logged packet which are in the set of {CE, CHS, EPT, PROP, RP8}");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WarnMode, string.Format("{0} {1}", MethodInfo.GetCurrentMethod().Name, e.ToString()));
            }
        }

        /// <summary>
        /// Function to update and add the Status Messages
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            // Registers one status element keyed on Control_Error with OK_RESPONSE, so the wait in
            // ExecuteTestcase reports progress until a Control Error packet is logged.
            StatusMessageElement statusElem1 = new StatusMessageElement(AppFrameWork.MsgType.Control_Error, false, 1, AppFrameWork.MsgDecodedEnum.OK_RESPONSE);
            statusElem1.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            statusElem1.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            statusMessages.Add(statusElem1); return new StatusMessage(statusMessages);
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
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
