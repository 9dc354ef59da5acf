
namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    using System;
    using System.Collections.Generic;
    using AppFrameWork;
    using QiDataResultsModel;

    /// <summary>
    /// Verifies the type of the first data packet received after digital ping.
    /// </summary>
    public class PRX_CPX_PNG_S01_WAK_002 : TCExecutionAbstract
    {
        /// <summary>
        /// The ping-phase check flag makes the framework run its ping-phase step before this test.
        /// </summary>
        public PRX_CPX_PNG_S01_WAK_002()
        {
            /// Mandatory for this test to set MOAG immediately before starting Minimum Power Transfer or Constant Power Transfer.
            /// This flag in the main testcase class (Ex: PRX_CPX_POW_S01_TWK_001) can be set in the constructor.
            /// Only those tests which need a pre-phase check to execute at first is a need to set this flag.
            /// Example: POW/DSR/002 - for this test case it needs a MOAG which should be initiated before the Minimum Power Transfer else if last message became AF7
            /// Else you can use this flag for cleanup purpose also where Example POW/RPP/003
            ModuleHelperTPT.testSpecificPhaseCheck.pingPhaseCheck = true;
        }

        /// <summary>
        /// The execute testcase.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            this.ObjComm.Start_Service(this.testCase.TestId);
           
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // 3 4 1 
                this.ObjComm.startTestCase_V201(SectionID_V201.PING_FROM_PING_PHASE, 2, 1);
                // Passing an empty status list with a count of 0 means no packet is awaited, so
                // collection runs until the wait ends.
                var objnullStatus = new StatusMessage(new List<StatusMessageElement>(), 0);
                this.ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, objnullStatus);
                
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1,testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            return ret;
        }

        /// <summary>
        /// The validate test case.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool ValidateTest()
        {
            bool ret = false;
            try
            {
                if (this.qIvalidationhelpers.Count > 0)
                {
                    this.ValidateSubtest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                    this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
                }
                else
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception objEx)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, objEx));
            }
            return ret;
        }



        /// <summary>
        /// The validate subtest.
        /// </summary>
        /// <param name="testobj">
        /// The testobj.
        /// </param>
        /// <param name="QiPktData">
        /// The qi pkt data.
        /// </param>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // The result is recorded only on the subtest. The return value is always false.
            bool ret = false;
            var subtestobj1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID+" : Verify first received data packet", 1);
            try
            {
                if (QiPktData.qIMsgs.Count > 0)
                {
                    // The first captured message passes only if it is QIMsgPwr01 or QIMsgPwr02.
                    // Any other type fails, and an empty capture is reported as Error.
                    if (QiPktData.qIMsgs[0].msgType == MsgType.QIMsgPwr01 || QiPktData.qIMsgs[0].msgType == MsgType.QIMsgPwr02)
                        subtestobj1.TestResult = TestResult.PASS;
                    else
                        subtestobj1.TestResult = TestResult.FAIL;
                    // Maps the subtest to the first packet's start and stop times and names its
                    // type in the report.
                    this.ObjComm.objhelper.UpdateTestResultswithMapping(subtestobj1, 
                                                                            QiPktData.qIMsgs[0].GlobalPktIndex, 
                                                                            QiPktData.qIMsgs[0].dStartTime, 
                                                                            QiPktData.qIMsgs[0].dStopTime, 
                                                                            "Received first data packet as " + EnumHelper.GetEnumDescription(QiPktData.qIMsgs[0].msgType, true));
                }
                else
                {
                    subtestobj1.UpdateTestDesc("TPT didn't logged data packet");
                    subtestobj1.TestResult = TestResult.Error;

                }
                testobj.AddTest(subtestobj1, true);
            }
            catch (Exception objEx)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, objEx));
            }
            return ret;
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
