/*
 * Runs one MPP tester scenario and then checks the captured Qi traffic for a restricted-to-full
 * power mode transition that passes through an EPT/rst packet. ExecuteTestcase starts the tester
 * service, drives the coil swap and waits for messages. It stores the captured messages as one
 * QIvalidationhelper. ValidateTest then hands that first helper to ValidateSubtest.
 * ValidateSubtest looks up phases and messages in a fixed order, writes the test result and
 * description, and records a "Y,Pass" or "N,Fail" entry in the shared QIHelper.MppReportDataFields
 * dictionary.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_3_test_cases
{
    public class RestrictedtoFullMode_withInterupt : iTestCase
    {
        #region private variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the captured message sets; ExecuteTestcase appends at most one per run and
        /// ValidateTest reads only the entry at index 0.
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

        public RestrictedtoFullMode_withInterupt()
        {
            // The communication object is fetched once here and can be replaced through ObjComm
            // before the test runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool bresult = false;
            // Start_Service and Stop_Service bracket the run, and Stop_Service is reached even
            // when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the test is not selected nothing is captured, so the helper list stays empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil_type = CoilType.Coil5;
                // Differs from the withoutInterupt variant only in the first argument, 5 here
                // against 4 there.
                ObjComm.startTestCase_MPP(5, coil_type, MPP_TestCase_Phase.full, true, true);
                // The steps run in this order: Coil1 is removed before the coil under test is
                // placed.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Coil1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place, coil_type, true, true, false);
                // The captured messages are read only after this wait returns, and they are stored
                // tagged with the HQL subtest and the coil used.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.HQL, coil_type));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bresult;
        }
        public bool ValidateTest()
        {
            bool bresult = false;
            // ExecuteTestcase must have added a helper first, because on an empty list this
            // indexer throws ArgumentOutOfRangeException, which this method does not catch.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return bresult;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bresult = false;
            string pass = ",Pass";
            string Failed = ",Fail";

            // The static dictionary is replaced on every call, so it ends up holding only this
            // test's entry, and the single Add below cannot hit a duplicate key.
            QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();

            try
            {
                //Mode_Test_Procedure 6.2.4.3 
                QIPhaseControl idnconfigPTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.MPP_Ext_ID, 0);
                // Each lookup runs only if the previous one succeeded. The first item that is
                // missing sets TestResult.Error with its own description and records "N" +
                // ",Fail", which gives "N,Fail".
                if (idnconfigPTPhase != null)
                {
                    // Inside the ID and configuration phase that was found, this looks for an MPP
                    // extended ID message that decodes to the protocol capability field.
                    QIMsg _XIDMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(idnconfigPTPhase.qIMsgs, MsgType.MPP_Ext_ID, MsgDecodedEnum.MPP_XID_PROTOCOL_CAP, 1);
                    if (_XIDMsg != null)
                    {
                        // This search passes 0 as its index argument, just as the ID and
                        // configuration search does, rather than the index of that phase.
                        QIPhaseControl restricetedPTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.RPT, 0, 0, MsgType.Recefs, 0);
                        if (restricetedPTPhase != null)
                        {
                            // The restricted phase's index is passed in, tying the EPT/rst full
                            // power phase to the restricted phase found above.
                            QIPhaseControl eptPTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Full_Power, restricetedPTPhase.index, 0, MsgType.ept_rst, 0);
                            if (eptPTPhase != null)
                            {
                                // This chains on the EPT/rst phase's index to find the full power
                                // phase that ends with End_Power_Transfer.
                                QIPhaseControl fullPTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Full_Power, eptPTPhase.index, 0, MsgType.End_Power_Transfer, 0);
                                if (fullPTPhase != null)
                                {
                                    // This is the only branch that reports PASS, and it records
                                    // "Y" + ",Pass", which gives "Y,Pass".
                                    testobj.UpdateTestResult(TestResult.PASS);
                                    testobj.UpdateTestDesc("Restricted to Full mode transition was completed");
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RestrictedtoFullMode_withInterupt, "Y" + pass);
                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.Error);
                                    testobj.UpdateTestDesc("Full mode power transfer phase was not found, Verify setup and rerun");
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RestrictedtoFullMode_withInterupt, "N" + Failed);
                                }
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("EPT/rst packet was not found in power transfer phase, Verify setup and rerun");
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RestrictedtoFullMode_withInterupt, "N" + Failed);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Restricted mode PTPhase was not found, Verify setup and rerun");
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RestrictedtoFullMode_withInterupt, "N" + Failed);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("MPP XID packet was not found in ID&CFG phase, Verify setup and rerun");
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RestrictedtoFullMode_withInterupt, "N" + Failed);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("ID and Config sequence was not found, Verify setup and rerun");
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.RestrictedtoFullMode_withInterupt, "N" + Failed);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged, so the test result is left as it was and the report
                // dictionary may have no entry for this test.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "RestrictedtoFullMode --> ValidateSubtest()" + ex);
            }
            return bresult;
        }

        #endregion public functions
    }
}
