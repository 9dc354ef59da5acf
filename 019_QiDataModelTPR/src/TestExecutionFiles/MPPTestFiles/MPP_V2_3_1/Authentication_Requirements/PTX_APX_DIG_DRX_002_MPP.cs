/*
 * Captures authentication-phase traffic on the QCOILV15_TX_independent coil and checks it with
 * PTX_APX_DIG_DRX_002_Helper. ExecuteTestcase opens an MPP service capture, starts the
 * authentication phase on the tester, turns tester caching on while it waits for messages and
 * collects them through GetUpdatedMsgs_DRX002, then turns caching off and stops the service.
 * ValidateTest passes the first collected entry to ValidateSubTest, which builds the helper and
 * hands it the result object and test case; with nothing collected the verdict becomes Error
 * unless it is already FAIL.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Digital_Ping;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Cloak_Phase;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Authentication_Requirements;
using QiDataResultsModel;
using System.Reflection;
using MPP_PTX_POW_Cloak_Ping_360kHz_HPM = QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Digital_Ping.MPP_PTX_POW_Cloak_Ping_360kHz_HPM;
using MPP_PTX_POW_Cloak_Ping_360kHz_CPM = QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Digital_Ping.MPP_PTX_POW_Cloak_Ping_360kHz_CPM;
using PacketModuleLib;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Authentication_Requirements
{
    public class PTX_APX_DIG_DRX_002_MPP : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            
            return true;
        }
        //Multi coil
        public override bool ExecuteTestcase()
        {
            bool _executionstatus = false;



            // The service starts before the selection check and Stop_Service runs after it, so the
            // pair runs even for an unselected test.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)AppFrameWork.TestCaseCapturingMethod.MPP_Services);

            // An unselected test skips the tester run and adds no helper entry, which sends
            // ValidateTest into its empty-list branch.
            if (testCase.TestResultObject.m_IsSelected)

            {
                //start the test first that will enable the DUT to send he pkts

                CoilType coil_in_Test = AppFrameWork.CoilType.QCOILV15_TX_independent;

                // Starts the authentication phase with the coil chosen above; the same coil is
                // stored with the captured messages.
                ObjComm.startTestCase_MPP
                    (
                    25,
                    coil_in_Test,
                    AppFrameWork.MPP_TestCase_Phase.Authentication,
                    true,
                    true
                    );

                // Caching is on only for the wait and message collection below and is switched off
                // once the helper entry has been added.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                //start captureing the messages comming from the dut
                ObjComm.waitforvalidMsgs(3, 2400, ObjComm.iFWmsupdateCount,
                    new StatusMessage(new List<StatusMessageElement>(), (int)AppFrameWork.CapturingStatusMassege.NA));

                //make sure that we are taking the updated and the expected messages to our varidation
                qIvalidationhelpers.Add(new QIvalidationhelper(
                                            ObjComm.GetUpdatedMsgs_DRX002(),
                                            AppFrameWork.ComplianceSubtestEnum.Main,
                                            coil_in_Test
                                            ));

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);


            }
            //stope the object after the completion of the test
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            // Returns the initial false on every path.
            return _executionstatus;
        }


        public override bool ValidateTest()
        {
            bool _validitystatus = false;

            // ValidateTest is wrapped here as a whole, so an exception from the result-object
            // calls is logged instead of propagating.
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    _validitystatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);

                    }
                }
            }
            catch (Exception ex)
            {
                // The log line carries the method name followed by the exception text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }


            return _validitystatus;
        }

        //Multi coil
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper QiPktData)
        {
            bool _validitystatus = false;

            // The helper gets the communication object and packet data as properties; unlike the
            // certificate-length helper it takes no size argument.
            PTX_APX_DIG_DRX_002_Helper _A4AU_DIG_DRX_002 = new PTX_APX_DIG_DRX_002_Helper()
            {
                ObjComm = ObjComm,
                QiPktData = QiPktData
            };
            try
            {
                // Receives the result object and test case; no value from the helper is read.
                _A4AU_DIG_DRX_002.ValidateSubTest(qITest, QiPktData, testCase);
            }
            catch (Exception ex)
            {
                // Helper exceptions are logged with the test case enum and method name, then
                // swallowed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    testCase.TestCaseEnum.ToString()
                    + MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }


            // Returns the initial false; the verdict is kept on the test result object.
            return _validitystatus;


        }
    }
}
