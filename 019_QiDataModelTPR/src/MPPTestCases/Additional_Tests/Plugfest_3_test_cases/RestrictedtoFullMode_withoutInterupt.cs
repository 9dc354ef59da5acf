/*
 * Runs one MPP tester scenario and then checks the captured Qi traffic for a restricted-to-full
 * power mode transition that goes through a renegotiation phase. ExecuteTestcase starts the tester
 * service, removes Coil1, places Coil5, waits, and stores the captured messages as one
 * QIvalidationhelper. ValidateTest passes that first helper to ValidateSubtest. ValidateSubtest
 * walks the phases in order: ID and configuration with an XID protocol capability message, then
 * restricted power transfer, then negotiation, then full power. It writes the outcome to the test
 * result and to the shared QIHelper.MppReportDataFields dictionary.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_3_test_cases
{
    public class RestrictedtoFullMode_withoutInterupt : iTestCase
    {
        #region private variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase fills this list with at most one helper per run, and only index 0 is
        /// read.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;



        #endregion private variables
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

        #endregion public properties
        #region public functions

        public RestrictedtoFullMode_withoutInterupt()
        {
            // The constructor obtains the communication object, and the ObjComm setter can replace
            // it before execution.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool bresult = false;
            // Stop_Service below runs whether or not the selection check passes, so the service is
            // always closed.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // A test that is not selected captures nothing and leaves the helper list empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil_type = CoilType.Coil5;
                // Apart from the first argument, 4 here against 5 in the withInterupt variant, the
                // execution steps match that class.
                ObjComm.startTestCase_MPP(4, coil_type, MPP_TestCase_Phase.full, true, true);
                // Coil1 has to be removed before Coil5 is placed, because the steps run in
                // sequence.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Coil1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place, coil_type, true, true, false);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The messages gathered after the wait are wrapped with the HQL subtest and Coil5
                // and kept for validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.HQL, coil_type));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bresult;
        }
        public bool ValidateTest()
        {
            bool bresult = false;
            // This requires a prior ExecuteTestcase that added a helper, because an empty list
            // makes this index throw outside any catch.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return bresult;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bresult = false;
            string pass = ",Pass";
            string Failed = ",Fail";

            // A new dictionary replaces the static one on every call, so the one Add reached below
            // never collides with an existing key.
            QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();

            try
            {
                //Mode_Test_Procedure 6.2.4.3 
                QIPhaseControl idnconfigPTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.MPP_Ext_ID, 0);
                // The checks are nested, and the first missing item decides the outcome: Error, a
                // specific description, and the report value "N,Fail".
                if (idnconfigPTPhase != null)
                {
                    // The XID protocol capability message is searched only within the messages of
                    // the ID and configuration phase found above.
                    QIMsg _XIDMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(idnconfigPTPhase.qIMsgs, MsgType.MPP_Ext_ID, MsgDecodedEnum.MPP_XID_PROTOCOL_CAP, 1);
                    if (_XIDMsg != null)
                    {
                        // The restricted phase is searched with 0 as the index argument, so this
                        // lookup is not chained to the ID phase.
                        QIPhaseControl restricetedPTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.RPT, 0, 0, MsgType.Recefs, 0);
                        if (restricetedPTPhase != null)
                        {
                            // Chaining on the restricted phase's index, this looks for a
                            // negotiation phase containing an Identification message.
                            QIPhaseControl reneoPTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, restricetedPTPhase.index, 0, MsgType.Identification, 0);
                            if (reneoPTPhase != null)
                            {
                                // The full power phase ending in End_Power_Transfer is looked up
                                // relative to the negotiation phase's index.
                                QIPhaseControl fullPTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Full_Power, reneoPTPhase.index, 0, MsgType.End_Power_Transfer, 0);
                                if (fullPTPhase != null)
                                {
                                    // On success this branch sets PASS and records "Y,Pass"
                                    // without updating the description.
                                    testobj.UpdateTestResult(TestResult.PASS);
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RestrictedtoFullMode_withoutInterupt, "Y" + pass);
                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.Error);
                                    testobj.UpdateTestDesc("Full mode Power Transfer phase sequence was not found after Re-negotiation phase, verify setup and rerun");
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RestrictedtoFullMode_withoutInterupt, "N" + Failed);
                                }
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Re-negotiation phase sequence was not found, verify setup and rerun");
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RestrictedtoFullMode_withoutInterupt, "N" + Failed);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Restricted mode PTPhase was not found, Verify setup and rerun");
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RestrictedtoFullMode_withoutInterupt, "N" + Failed);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("MPP XID packet was not found in ID&CFG phase, Verify setup and rerun");
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RestrictedtoFullMode_withoutInterupt, "N" + Failed);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("ID and Config sequence was not found, Verify setup and rerun");
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RestrictedtoFullMode_withoutInterupt, "N" + Failed);
                }
            }
            catch (Exception ex)
            {
                // A caught exception is only logged, which leaves both the test result and the
                // report entry unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "RestrictedtoFullMode --> ValidateSubtest()" + ex);
            }
            return bresult;
        }

        #endregion public functions
    }
}
