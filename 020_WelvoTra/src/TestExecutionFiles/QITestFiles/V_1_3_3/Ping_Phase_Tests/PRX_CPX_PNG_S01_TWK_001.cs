using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    /// <summary>
    /// Measures Twake, the time from the firmware's digital-ping reference tag to the header of the
    /// first received data packet.
    /// </summary>
    public class PRX_CPX_PNG_S01_TWK_001 : TCExecutionAbstract
    {
        /// <summary>
        /// The ping-phase check flag makes the framework run its ping-phase step before this test.
        /// </summary>
        public PRX_CPX_PNG_S01_TWK_001()
        {
            /// Mandatory for this test to set MOAG immediately before starting Minimum Power Transfer or Constant Power Transfer.
            /// This flag in the main testcase class (Ex: PRX_CPX_POW_S01_TWK_001) can be set in the constructor.
            /// Only those tests which need a pre-phase check to execute at first is a need to set this flag.
            /// Example: POW/DSR/002 - for this test case it needs a MOAG which should be initiated before the Minimum Power Transfer else if last message became AF7
            /// Else you can use this flag for cleanup purpose also where Example POW/RPP/003
            ModuleHelperTPT.testSpecificPhaseCheck.pingPhaseCheck = true;
        }

        /// <summary>
        /// Starts digital ping and waits up to 120 units for a signal strength packet, as described
        /// by AddStatusMsgs. The return value is always false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            ObjComm.Start_Service(this.testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // 3 4 1 
                ObjComm.startTestCase_V201(SectionID_V201.PING_FROM_PING_PHASE, 1, 1);
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            return ret;
        }

        public override bool ValidateTest()
        {
            bool ret = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception objEx)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, objEx));
            }
            return ret;
        }

        /// <summary>
        /// When no reference tag exists, the Error result is written on the parent test object and
        /// no subtest is added.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            QITestResult SubtestObj = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID+" : Verify Twake Time", 1);
            try
            {
                //Getting the reference time from firmware
                var RefMsg = QiPktData.FWassersionMsgs?.Find(x => (int)x.msgType == 4065);

                if (RefMsg != null)
                {
                    //Populating the time details at the end of the validation string
                    if (QiPktData.qIMsgs.Count > 0)
                    {
                        //Find Assertion tags logged before the first received data packet !! they must be coresponding to this test so use last
                        var REF = QiPktData.FWassersionMsgs.FindAll(x => (int)x.msgType == 4065 && x.dStartTime < QiPktData.qIMsgs[0].dStartTime).LastOrDefault();
                        if (REF != null)
                        {
                            // The header start is used, not the packet start, so Twake ends where
                            // the packet header begins. Both values are in seconds.
                            var difftime = (QiPktData.qIMsgs[0].dStartheaderTime - REF.dStartTime);
                            //Validation
                            if (difftime > 0.019 && difftime <= 0.064)
                                SubtestObj.TestResult = TestResult.PASS;
                            else
                                SubtestObj.TestResult = TestResult.FAIL;

                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(SubtestObj, REF.dStartTime, QiPktData.qIMsgs[0].dStartheaderTime, "Measured Twake = " + StaticHelpers.FormatTime(difftime, Units.Time_Sec) + " , limits : 19ms ≤ Twake ≤ 64ms");
                            //Updating measurement
                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Tw, REF.dStartTime, difftime * 1000, Measurement_Unit.Time_Second, Measurement_Unit_Prefix.mili));
                        }
                        else
                        {
                            SubtestObj.UpdateTestDesc("TPT unable to initiate Digital Ping");
                            SubtestObj.TestResult = TestResult.Error;
                        }
                    }
                    else
                    {
                        SubtestObj.UpdateTestDesc("TPT didn't logged data packet");
                        SubtestObj.TestResult = TestResult.Error;

                    }
                    testobj.AddTest(SubtestObj, true);
                }
                else
                {
                    testobj.UpdateTestDesc("TPT unable to initiate Digital Ping");
                    testobj.TestResult = TestResult.Error;
                }
            }
            catch (Exception objEx)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, objEx));
            }
            return ret;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> qt1 = new List<StatusMessageElement>();
            // The wait is satisfied once a QIMsgPwr01 packet is logged. The messages shown below
            // report that packet as signal strength.
            StatusMessageElement t11 = new StatusMessageElement(MsgType.QIMsgPwr01, false, 1, MsgDecodedEnum.PTXIDData, null);
            t11.strReceivedExpData = "TPT logged Signal strength packet.";
            t11.strNotreceivedExpData = "TPT yet to log Signal strength packet, please wait until PRx sends Signal strength packet!";
            qt1.Add(t11);
            return new StatusMessage(qt1, 1);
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
