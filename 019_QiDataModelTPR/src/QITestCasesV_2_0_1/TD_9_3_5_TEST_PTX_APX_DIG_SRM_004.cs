/*
 * Checks that a PTx's DIGESTS authentication response is exactly two bytes. ExecuteTestcase
 * settles authentication support from configuration or an operator prompt, then starts the tester
 * service. It turns on caching, sets slot mask 0, drives the coil remove/add, stores a message
 * snapshot in qIvalidationhelpers and turns caching off again. ValidateTest then finds the first
 * DIGESTS message in ObjComm's AuthMsgList, looks up its response, and passes the single
 * sub-result only when the response payload holds two bytes. Results live on the test result
 * objects, and both public methods return false.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_9_3_5_TEST_PTX_APX_DIG_SRM_004 : iTestCase
    {
        #region Member declaration

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Gains one entry per selected run. ValidateTest uses it to tell whether anything was
        /// captured, while the detailed check reads AuthMsgList from ObjComm.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// QI_Comm Class Object
        /// </summary>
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
        #endregion Member declaration

        #region Constructor
        public TD_9_3_5_TEST_PTX_APX_DIG_SRM_004()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Constructor

        #region ExecuteTestcase
        /// <summary>
        /// Interface implemenation to execute the testcase TD 9_3_5
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bReturn = false;
            // The configured flag wins. The operator is asked only when it is false, and any
            // answer other than Yes skips the test.
            bool supportauth = LordeLix.QIHelper.qIConfiguration.pRx_authSupport;
            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;
            //Conditional to ask for authentication support
            if (supportauth == false)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                if (result.Equals(System.Windows.Forms.DialogResult.Yes)) supportauth = true;
            }
            if (supportauth == true)
            {
                //To start service
                ObjComm.Start_Service(testCase.TestId.ToString());

                // An unselected test starts and stops the service without capturing anything,
                // which later yields Error.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        var coil = CoilType.LowPower;
                        ObjComm.startTestCase_MPP(1, coilType: coil, enPhase: MPP_TestCase_Phase.NDS, isRemainInNDS:true);
                        // Caching is enabled right after the start call and disabled once the
                        // snapshot is stored, so it is on only while messages are captured.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(0);
                        ObjComm.Pol_UserInteractions(TestAction.Wait, CoilType.NONE);
                        ObjComm.Pol_UserInteractions(TestAction.Remove_Add, coil);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, coil));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        //Note : Start Testcase should always follows StartTest case
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.HighPower, false);
                        // In this branch the order is coil selection, start, caching, then slot
                        // mask, all before the user interaction.
                        ObjComm.StartTestCase_V_1_3(14, CoilType.HighPower);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(0);
                        //Note : Add/remove to start putting the phase in known state
                        ObjComm.Pol_UserInteractions(TestAction.Wait, CoilType.NONE);
                        ObjComm.WaitFor(500);     //Note - Allowing PTx to be in Power Transfer state, to validate strength packet if receiving
                        ObjComm.Pol_UserInteractions(TestAction.Remove_Add, CoilType.HighPower);

                        // The ten-minute wait uses AddStatusMsgs, which here carries no elements.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, CoilType.HighPower));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                //To stop service
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // ValidateTest leaves this SKIPPED result alone because the captured list stays
                // empty.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.SKIPPED);
            }
            return bReturn;
        }
        #endregion ExecuteTestcase

        #region ValidateTest

        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result through UpdateTestResult once the sub-result has
                // been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != AppFrameWork.TestResult.SKIPPED)
                {
                    testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return result;
        }

        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            QiDataResultsModel.QITestResult qiTest1 = new QiDataResultsModel.QITestResult("TD 9_3_5 : Verify DIGESTS response", 1);
            try
            {
                var qImsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Find returns the first DIGESTS entry, or null when there is none.
                var digest = qImsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.DIGESTS);
                if (digest != null)
                {
                    // A null response gives Error, with timing taken from the DIGESTS message
                    // itself.
                    var setdigestres = ObjComm.objhelper.GetAuthMsgResponse(qImsgs, digest);
                    if (setdigestres != null)
                    {
                        // For example, a payload of 2 entries passes, while 1 or 3 fails.
                        if (setdigestres.Payload.Count == 2)    //2 byte payload
                        {
                            qiTest1.UpdateTestResult(AppFrameWork.TestResult.PASS);
                            qiTest1.UpdateTestDesc("DIGESTS authentication response consists of two bytes only");
                        }
                        else
                        {
                            qiTest1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                            qiTest1.UpdateTestDesc("DIGESTS authentication response does not consists of two bytes");
                        }
                        // Timing spans the response's first to last QI message.
                        ModuleHelperTPR.Map_TestResult_Timing(qiTest1, setdigestres.QiMsgs.First().dStartTime, setdigestres.QiMsgs.Last().dStopTime);
                        qITest.AddTest(qiTest1);
                    }
                    else
                    {
                        qiTest1.UpdateTestResult(AppFrameWork.TestResult.Error);
                        qiTest1.UpdateTestDesc("PTx failed to initiate DIGESTS");
                        ModuleHelperTPR.Map_TestResult_Timing(qiTest1, digest.QiMsgs.First().dStartTime, digest.QiMsgs.Last().dStopTime);
                        qITest.AddTest(qiTest1);
                    }
                }
                else
                {
                    // Without any DIGESTS entry, no timing is mapped to the sub-result.
                    qiTest1.UpdateTestResult(AppFrameWork.TestResult.Error);
                    qiTest1.UpdateTestDesc("Tester unable to initiate GET_DIGEST");
                    qITest.AddTest(qiTest1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. A throw before AddTest leaves the sub-result
                // unadded.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex.ToString());
            }

            return result;
        }


        #endregion ValidateTest

        #region Misc       

        /// <summary>
        /// Function to add the status message expected for the testcase
        /// </summary>
        /// <returns>Status Messagae</returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msElements = new List<StatusMessageElement>();

            // Builds the expectation with no elements and without the count argument used
            // elsewhere.
            return new StatusMessage(msElements);
        }

        #endregion Misc
    }
}
