/*
 * Measures how long an MPP transmitter takes to send its first signal packet after being placed,
 * and passes when that time is under 7 seconds. ExecuteTestcase starts the service and the MPP
 * case, waits for messages and stores one snapshot. ValidateTest passes the first snapshot to
 * ValidateSubTest. ValidateSubTest anchors on the last EPR_MISSING_CAPABILITY assertion. It takes
 * t1 from the first signal packet after that anchor and t0 from the last PTX_PLACED event before
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Active_Alignment_Requirements
{
    public class Initial_Alignment_Check : TCExecutionAbstract
    {
        int loadVal = 0;
        public override void PreExecutionCheck()
        {
            
        }

        public override bool ExecuteTestcase()
        {
            bool bRetval = false;
            loadVal = (int)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.USERTPRCURRENTLOAD);
            // The start time is stamped before the service starts, so it comes before every
            // captured message.
            QIHelper.startTime = DateTime.Now;
            ObjComm.Start_Service(testCase.TestId);
        
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.PRIMARY;               
                ObjComm.startTestCase_MPP(2, coilType, MPP_TestCase_Phase.TRACKING, true, true);
                FWAppObj.FWHost.ShowMessage("To manually measure t1 - t0 timing, use a stopwatch.This step is optional.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");

                // The wait runs on the current message count; the stopsend out value is received
                // but not read here.
                ObjComm.waitforvalidMsgsMovingCoilIAlignmentcheck_2(0,out bool stopsend,10,3600, testCase.TestCaseEnum,ObjComm.iFWmsupdateCount,new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_SubTest_1, coilType));                
            }
            ObjComm.Stop_Service(testCase.TestId);            
            return bRetval;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            // Only the first snapshot is judged, and with none the case is Invalid.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.",-1);
            }
            return bRetVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetval = false;
            try
            {
                List<AssersionMsg> QiPackets = new List<AssersionMsg>();
                // The placement event comes from the stream service's live assertion list, not
                // from the captured snapshot.
                QiPackets = ObjComm.m_StrmSrv.FWAserMsgList;
                QITestResult validateChargingPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SIG data packet from PTxDUT ", (int)ValidationTestResult.DCPowerVerify);
                QITestResult Initialt1t0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure t1 - t0 < 7 seconds", (int)ValidationTestResult.DCPowerVerify);
                // The last match is used, so after several attempts only the final one is
                // measured.
                var executionCount = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.EPR_MISSING_CAPABILITY);
                if (executionCount != null)
                {
                    // The signal packet is matched by message index, which is shared with the
                    // assertion list.
                    var sigpacket = QiPktData.qIMsgs.Find(x => x.iMsgInd > executionCount.iMsgInd && x.msgType == MsgType.SIGNAL_PACKET);
                    if (sigpacket !=null)
                    {
                        // The placement is matched by start time, taking the latest one before the
                        // anchor.
                        var placed = QiPackets.FindLast(x => x.dStartTime < executionCount.dStartTime && x.msgType == MsgType.PTX_PLACED);
                        if (placed !=null)
                        {
                            // For example, placed at 12.0 and signal at 17.5 gives 5.5, which
                            // passes; a gap of exactly 7 fails.
                            var time = sigpacket.dStartTime - placed.dStartTime;
                            Initialt1t0.UpdateTestResult(time < 7 ? TestResult.PASS : TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Initialt1t0, sigpacket.GlobalPktIndex, placed.dStartTime, sigpacket.dStartTime, "Measured timing between t1 - t0 is " + time.FormatTime(Units.SECONDS) + ", Limit[< 7 seconds]");
                            testobj.AddTest(Initialt1t0, true);
                        }
                        else
                        {
                            validateChargingPacket.UpdateTestResult(TestResult.Invalid);
                            validateChargingPacket.UpdateTestDesc("User-placed PTx confirmation was not observed; verify setup and rerun.");
                            testobj.AddTest(validateChargingPacket, true);
                        }
                    }
                    else
                    {
                        validateChargingPacket.UpdateTestDesc("SIG data packet was not found");
                        validateChargingPacket.UpdateTestResult(TestResult.Invalid);
                        testobj.AddTest(validateChargingPacket, true);
                    }
                }
                else
                {
                    // Without the anchor assertion no timing check is added, and only the parent
                    // result is set to Invalid.
                    testobj.UpdateTestDesc("PTxDUT was not placed on the coil");                    
                    testobj.UpdateTestResult(TestResult.Invalid);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, and any child checks added before it stay as they
                // were.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }

            return bRetval;
        }
    }
}
