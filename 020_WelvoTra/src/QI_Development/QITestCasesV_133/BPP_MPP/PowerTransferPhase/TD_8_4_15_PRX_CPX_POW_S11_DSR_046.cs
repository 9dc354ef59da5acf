using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// Test Case     : TD_8_4_15 : Verify DSR Response to DSR/nd
    /// Test  Details : 
    /// 1) Start Service Call
    /// 2) Start Test Case with following parameters
    ///     SectionID - POW
    ///     TestNumber - DSR_046
    ///     MultipleTestCoil - No
    ///     SelectType  - SR05
    /// 3) Wait for 10 mins to capture messages(using counter or timeout)
    /// 4) Validate the test result
    ///     DynamicModulation - DSR/nd:-
    ///         Validate to ensure that the Power Receiver responds to the DSR/nd query
    ///             -> If Power Receiver doesn't respond to  DSR/nd Command it fails.
    /// </summary>
    public class TD_8_4_15_PRX_CPX_POW_S11_DSR_046 : iTestCase
    {
        #region Variable Declarations
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        bool isCsvReq = false;
        string runReferencePath = "";
        bool isNewApproach = false;
        #endregion
        #region Properties
        /// <summary>
        /// Protocol to get the information of the TestCase
        /// Mandatory Field
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        /// <summary>
        /// Communication object that handles all communication related routines,
        /// like capturing messages, extracting qi messages, getting device internal info, setting any modes etc.
        /// Mandatory Field
        /// </summary>

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }


        /// <summary>
        /// List of all QIPacket MEssages
        /// </summary>

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        #endregion
        public TD_8_4_15_PRX_CPX_POW_S11_DSR_046()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets the power-transfer phase flag on the shared helper instead of the negotiation
            // flag.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            isCsvReq = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.SA_CSV_dataReq);
            // The reference folder is created as soon as the object is built, even if the test
            // never runs; isCsvReq and isNewApproach are set but not read in this class.
            runReferencePath = FWAppObj.FWHost.DirTempreport + "\\" + "ReferenceData";
            if (!Directory.Exists(runReferencePath))
            {
                Directory.CreateDirectory(runReferencePath);
            }
            isNewApproach = true;
        }


        /// <summary>
        /// Call the required test cases and wait till all the desired messages are obtained.
        /// Mandatory Function
        /// </summary>
        /// <returns> true: Test case executed successfully i.e the test case started and collected its required packets,
        /// False: Something went wrong between
        /// </returns>
        public bool ExecuteTestcase()
        {
            bool RetValue = false;

            // start service/ start data collection
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Test number 20 in the power-transfer section selects this test on the tester;
                // the capture waits up to ten minutes, twice as long as the negotiation tests.
                ObjComm.startTestCase_V201(SectionID_V201.BPPPowerTransferPhase, 20, 1, CoilType.CoilNone);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount,
                    AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoneType, testCase.TestResultObject.TestCoilType));

            }

            //  Stop the service/data collection
            ObjComm.Stop_Service(testCase.TestId);

            return RetValue;
        }

        /// <summary>
        /// Validation of the test case is done here.
        /// Mandatory Function
        /// </summary>
        /// <returns> True : Validation completed successfully
        /// False : Something went wrong while validation
        /// </returns>
        public bool ValidateTest()
        {
            bool RetValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The return value of ValidateSubtest is ignored, so ValidateTest always returns
                // false; the outcome is held only in the test result object.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FTR_Failed_To_Respond);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }
            return RetValue;
        }


        /// <summary>
        /// This function validates the test results.
        /// </summary>
        /// <param name="testobj">The DAta structure in which the updated results are to be added/need to updateded</param>
        /// <param name="QiPktData">The list of the Qi messages obtained </param>
        /// <returns> true: Test case executed successfully i.e the test case started and collected its required packets,
        /// False: Something went wrong between
        /// </returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool RetValue = false;
            try
            {
                QITestResult testcasesubtest = new QITestResult("TD_8_4_15 : Verify Power Receiver responds with a DSR/nd");
                // Expects a DSR with data 0 from the receiver in answer to DSR/nd; 250 and 50 are
                // timing limits passed through to the shared helper.
                ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, testcasesubtest, MsgType.Data_Stream_Response, MsgDecodedEnum.DSR_S_DSR_Data, 0, 
                    false, 250, 50, 0, MsgType.NONE, DSR_Response.TO_DSR_ND);
                // Adds the sub-test through the testObj field, not the testobj parameter, so a
                // caller's result object is ignored.
                testObj.TestResultObject.AddTest(testcasesubtest);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex.ToString()));
            }
            return RetValue;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // Unlike the other tests, this passes 2 to StatusMessage along with an empty element
            // list.
            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
