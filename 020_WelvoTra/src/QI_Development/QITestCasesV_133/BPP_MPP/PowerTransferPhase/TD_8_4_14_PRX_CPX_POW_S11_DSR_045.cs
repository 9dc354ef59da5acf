/*
 * Runs a power-transfer-phase test that checks the receiver answers with a DSR, but only when the
 * ESDF check for PROP/9 power-transmitter data packets returns false; when it returns true, the
 * case is recorded as NA. The constructor takes the tester communication object from
 * QI_TesterCommCfg.GetTesterCommCfgObject and sets the shared power-transfer phase flag on
 * ModuleHelperTPT. ExecuteTestcase captures the logged messages into a QIvalidationhelper.
 * ValidateTest must run after it, because it reads the first captured helper and passes it to
 * ValidateSubtest, which hands the packet check to ModuleHelperTPT.VerifyPowerReceiverResponse.
 */
#region Using directives
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;


#endregion

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// Test Description:To verifyPRx responds with a DSR during the Power Transfer phase
    /// </summary>
    public class TD_8_4_14_PRX_CPX_POW_S11_DSR_045 : iTestCase
    {
        #region public properties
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
        #endregion


        #region private properties
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region constructor
        public TD_8_4_14_PRX_CPX_POW_S11_DSR_045()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // The flag is reached through the ModuleHelperTPT type, not through this instance, so
            // it is shared state that stays set after this object is done.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion

        #region QITest Methods
        /// <summary>
        /// Executes the test case
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // ValidateTest repeats the same ESDF check, so a configuration that gives NA here also
            // skips validation and leaves the NA result in place.
            if (!AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.ELEMENT_PRX_DATA_STRUCT_SUPPA,
                SupportedPROPDataPackets.Bit7_9PowerTransmitterdatapackets))
            {
                // Start_Service and Stop_Service bracket the capture and run whether or not the
                // test is selected; only the capture itself depends on m_IsSelected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.startTestCase_V201(SectionID_V201.SECTION_ID_POWER_TRANSFER, 19, 512,
                   CoilType.WIRELESS_POWER_TRANSFER_COIL);
                    // Waits on the tester, bounded by the ten-minute timing parameter, using the
                    // status message from AddStatusMsgs, which has no elements for this test.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The captured messages are stored with the coil type from the result object;
                    // ValidateTest reads only index 0 of this list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // The skipped case is recorded as a single subtest with index 1 and result NA, so
                // it still gets a result line.
                QITestResult localresult = new QITestResult(String.Format("Testcase is applicable to PRx's not supporting PROP/9 Power Transmitter data packets"), 1);
                localresult.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.AddTest(localresult);
            }
            return result;
        }
        /// <summary>
        /// Validates the test case results.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                if (!AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.ELEMENT_PRX_DATA_STRUCT_SUPPA,
                    SupportedPROPDataPackets.Bit7_9PowerTransmitterdatapackets))
                {


                    // An empty list means ExecuteTestcase captured nothing, for example because
                    // the test was not selected, so the case fails with a rerun hint.
                    if (qIvalidationhelpers.Count > 0)
                    {
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                        // After ValidateSubtest has added its subtest, the result object's current
                        // result is passed back through UpdateTestResult.
                        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception ends validation and is only written to the debug log; no failure
                // result is set here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return result;
        }

        /// <summary>
        /// Validate Subtest If We have any Subtest for this test case.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool rslt = false;
            try
            {
                QITestResult subtest1 = new QITestResult("TD_8_4_14 : Verify Power Receiver responds with a DSR/nd", 1);
                // The whole check is delegated: the captured data, the subtest to fill, the
                // Proprietary_0x8F message type with the control-error identifier, General_Request
                // as the response type and DSRwND as the expected reply; the numeric arguments are
                // passed through as they stand.
                ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, subtest1, MsgType.Proprietary_0x8F, MsgDecodedEnum.ControlErrorPacketIdentifier, 0x00, false, 50, 10, 0, MsgType.General_Request, DSR_Response.DSRwND);
                // Added to the test case's own result object, which is the same object
                // ValidateTest passes in as testobj.
                testObj.TestResultObject.AddTest(subtest1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return rslt;
        }

        /// <summary>
        /// Method to insert the Status message into the list
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> liststatuselements = new List<StatusMessageElement>();
            return new StatusMessage(liststatuselements);
        }
        #endregion





    }
}
