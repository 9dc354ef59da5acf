/*
 * Runs one compliance test case in two calls on the same instance. ExecuteTestcase drives the
 * tester through the PROP_7 power transfer subtest and stores the captured messages. ValidateTest
 * then checks those messages for the expected DSR response. Both stages go ahead only when the
 * configuration lookup for ESDFElement.EightFourteen with PROP7 returns false; otherwise
 * ExecuteTestcase records a Blocked result and ValidateTest leaves the result alone. Captured
 * messages pass between the stages through the qIvalidationhelpers list, and the constructor sets
 * a static flag on ModuleHelperTPT, which is state shared beyond this instance.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace WelvoTra
{
    namespace QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase 
    {
        public class TD_8_4_14_PRX_CPX_POW_S11_DSR_044 : iTestCase
        {
            #region Private UDT Attributes

            private QI_TesterCommCfg m_ObjComm = null;
            private TestCaseDetails testObj = null;
            /// <summary>
            /// ExecuteTestcase adds at most one entry to this list per call, and ValidateTest reads
            /// only index 0, so a second capture on the same instance is never validated.
            /// </summary>
            private List<QIvalidationhelper> _qivalidation=null;
            #endregion

            #region public UDT's

            /// <summary>
            /// Must be assigned before either stage runs, because both read TestId and
            /// TestResultObject from it.
            /// </summary>
            public TestCaseDetails testCase
            {
                get { return testObj; }
                set { testObj = value; }
            }

            public QI_TesterCommCfg ObjComm
            {
                get { return m_ObjComm; }
                set { m_ObjComm = value; }
            }

            public List<QIvalidationhelper> qIvalidationhelpers
            {
                get { return _qivalidation; }
                set { _qivalidation = value; }
            }
            /// <summary>
            /// Constructor to Initialize the Required Parameters
            /// </summary>
            public TD_8_4_14_PRX_CPX_POW_S11_DSR_044()
            {
                // Every call to the tester in this class goes through this object, which is taken
                // from GetTesterCommCfgObject rather than built here.
                ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
                _qivalidation = new List<QIvalidationhelper>();
                // This flag is static, so setting it affects ModuleHelperTPT for all its callers,
                // not just this test case.
                ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            }
            #endregion
            /// <summary>
            /// Test flow control with Subtest.Capture packets
            /// </summary>
            /// <returns></returns>
            public Boolean ExecuteTestcase()
            {
                Boolean Success = false;
                // The test runs only when this lookup returns false; ValidateTest repeats the same
                // check so that both stages agree.
                if (!AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.EightFourteen, SupportedPROPDataPackets.PROP7))
                {
                    //Start the service
                    ObjComm.Start_Service(testCase.TestId, null, false, (int)L2FDirection.TesterToDUT);
                    // If the test is not selected, the service is still started and stopped but
                    // nothing is captured, so the list stays empty.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Starts the PROP_7 subtest of the BPP_MPP power transfer phase procedure
                        // on the power coil.
                        ObjComm.startTestCase_V201(SectionID_V201.BPP_MPP, (int)TestProceduresEnumV_201.PowerTrasferPhase, (int)SubTestCasesPowerTrasferPhaseEnum.PROP_7,
                                        CoilType.Power_coil);
                        // Waits for messages using the ten-minute timing parameter,
                        // iFWmsupdateCount and the empty status message from AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Wraps the captured messages with the Base subtest and the coil type, for
                        // use by ValidateTest.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Base, testCase.TestResultObject.TestCoilType));

                    }
                    // This call is reached whether or not the test was selected, and it pairs with
                    // Start_Service above.
                    ObjComm.Stop_Service(testCase.TestId, null, false);
                    
                }
                else
                {
                    // When the configuration says the feature is supported, the test does not run;
                    // a Blocked subresult with this text is added instead.
                    QITestResult result = new QITestResult("Testcase is applicable to PRx's not supporting PROP/7 Power Transmitter data packets", 1);
                    result.UpdateTestResult(AppFrameWork.TestResult.Blocked);
                    testCase.TestResultObject.AddTest(result, true);
                }


                return Success;
            }
            /// <summary>
            /// Base Test flow control with Subtest. Validate packets
            /// </summary>
            /// <returns></returns>
            public Boolean ValidateTest()
            {
                Boolean Success = false;
                try
                {
                    if (!AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.EightFourteen, SupportedPROPDataPackets.PROP7))
                    {
                        // An empty list means nothing was captured, for example because the test
                        // was not selected, so the result becomes IncompleteData.
                        if (qIvalidationhelpers.Count > 0)
                        {
                            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                            // Once ValidateSubtest has added its subresult, the object's current
                            // TestResult is passed back through UpdateTestResult.
                            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                        }
                        else
                        {
                            testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.IncompleteData);
                             testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged, so the result stays as it was when the exception
                    // was thrown.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Informational, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
                }
                return Success;
            }
            /// <summary>
            /// SubTest 1 Validation
            /// </summary>
            /// <param name="testobj"></param>
            /// <returns></returns>
            public Boolean ValidateSubtest(QITestResult testobj,QIvalidationhelper QiPktData)
            {
                bool success = false;
                try
                {
                    
                    QITestResult testres = new QITestResult("TD_8_4_14 : Verify Power Receiver responds with a DSR/nd", 1);

                    // Checks the captured packets for a DSR response to a Proprietary_0x7F
                    // message, expecting DC_INT_COMPLETE, and writes the outcome into testres.
                    ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, testres, MsgType.Proprietary_0x7F, (MsgDecodedEnum)QIController.InvalidMsgEnum.DSR_Res, 0, false, 50, 10, 0, default(MsgType), DSR_Response.DC_INT_COMPLETE);

                    // The subresult goes onto testObj's TestResultObject, which is the same object
                    // that ValidateTest passes in as testobj.
                    testObj.TestResultObject.AddTest(testres, true);
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Informational, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
                }
                return success;

            }
            /// <summary>
            /// Method to Add the Status Message
            /// </summary>
            /// <returns></returns>
            public StatusMessage AddStatusMsgs()
            {
                // This list stays empty, so waitforvalidMsgs receives a status message with no
                // elements.
                List<StatusMessageElement> statusmessage = new List<StatusMessageElement>();
                return new StatusMessage(statusmessage);
            }
        }
    }
    
}
