/*
 * Checks that a GET_CERTIFICATE with a preset offset of 0x600 is sent and answered with
 * certificate data. ExecuteTestcase starts the case with frameworkMsgRstCount 1, sets OFFSET_MSB
 * to 0x06 and LENGTH_LSB to 0x00, then runs the usual steps: application mode, authentication
 * wait, capture, helper stored. ValidateTest() passes the first helper to the overload. The
 * overload rebuilds the offset from the recorded request and records step A. Only when the offset
 * matches does it check the paired reply's product certificate payload and record step B.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using LordeLix;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.SyreZo
{
    public class TD_1_1_4_PTX_APX_CRT_xxx_xx3 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        #region Public Props
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        #region Public methods

        public TD_1_1_4_PTX_APX_CRT_xxx_xx3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool r = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            #region TD_1_1_4_PTX_APX_CRT_xxx_xx3
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.PrimaryCoil);
                // The named frameworkMsgRstCount argument is passed as 1 here; the other cases
                // leave it at its default.
                ObjComm.StartTestCase_V_1_3((int)TPRTestCaseIDs.TD_1_1_4_PTX_APX_CRT_xxx_xx3_AUT_TIM_004, CoilType.PrimaryCoil, frameworkMsgRstCount: 1);

                // These two values form the offset checked in validation: 0x06 as high byte and
                // 0x00 as low byte give 0x600.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Authentication_OFFSET_MSB, 0x06);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Authentication_LENGTH_LSB, 0x00);

                ObjComm.Pol_UserInteractions(TestAction.WaitforPowerTxInApplicationMode, CoilType.ReferenceCoil);

                ObjComm.WaitFor(500);

                //Delay to initate the Challenge
                ObjComm.Pol_UserInteractions(TestAction.Wait_in_PTU_Authentication, CoilType.PrimaryCoil);

                // Waits for the capture with the ten-minute delay and the empty status list from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PowerTransmitter, CoilType.PrimaryCoil));
            }
            #endregion

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return r;
        }

        public bool ValidateTest()
        {
            bool r = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Grades only the first stored helper and then re-applies the overall result.
                r = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return r;
        }

        /// <summary>
        /// Both steps are built from the stream service's authentication list. Step B is recorded
        /// only after step A has found the expected offset.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool r = false;
            QiDataResultsModel.QITestResult stepResultA = new QiDataResultsModel.QITestResult("Verify GET_CERTIFICATE 1", 1);
            QiDataResultsModel.QITestResult stepResultB = new QiDataResultsModel.QITestResult("Verify Response of GET_CERTIFICATE 1", 2);
            try
            {
                var _QiAuthMsg = m_ObjComm.m_StrmSrv.AuthMsgList;
                // The first GET_CERTIFICATE in the list is the only request examined.
                var GetCertificate = _QiAuthMsg.Find(x => x.AuthMsgType == AuthenticationMsgType._0x40__GET_CERTIFICATE);
                if (GetCertificate != null)
                {
                    #region logic
                    var AUT_GC = GetCertificate;
                    // msgElem_Length holds the OFFSET_MSB element and msgElem_Offset holds
                    // LENGTH_LSB; the combination below goes by the elements, not the variable
                    // names.
                    var msgElem_Length = AUT_GC.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_OFFSET_MSB);
                    var msgElem_Offset = AUT_GC.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_LENGTH_LSB);
                    // Shift binds tighter than OR, so the value is (MSB << 8) | LSB, using
                    // ParamValue. For example, 0x06 and 0x00 give 0x600. If either element is
                    // missing, the dereference throws and the catch below logs it with no step
                    // added.
                    var offset = (msgElem_Length.ParamValue << 8 | msgElem_Offset.ParamValue);
                    if (offset == 0x600)
                    {
                        stepResultA.UpdateTestResult(TestResult.PASS);
                        stepResultA.UpdateTestDesc("GET CERTIFICATE message with offset set to 0x600 was found at " + StaticHelpers.FormatTime(AUT_GC.dStartTime, Units.SECONDS));
                        qITest.AddTest(stepResultA, true);

                        // If no reply is paired, GP_RESP is null and step B is reported as
                        // inconclusive.
                        var GP_RESP = m_ObjComm.objhelper.GetAuthMsgResponse(_QiAuthMsg, AUT_GC);
                        // The product certificate element is looked up only when a reply was
                        // paired; otherwise QICE stays null.
                        var QICE = GP_RESP != null ? m_ObjComm.objhelper.GetQIdecodedElement(GP_RESP.msgElements, MsgDecodedEnum.Authentication_PRODUCT_CERT) : null;
                        if (QICE != null)
                        {
                            // The Count check stops short payloads from throwing on indexing. Only
                            // the first two bytes are compared: 0x30 0x82 or 0x31 0x82 pass, while
                            // for example 0x30 0x81 fails.
                            if (QICE.PayloadBytes != null && QICE.PayloadBytes.Count >= 2 && ((QICE.PayloadBytes[0] == 0x30 && QICE.PayloadBytes[1] == 0x82) || (QICE.PayloadBytes[0] == 0x31 && QICE.PayloadBytes[1] == 0x82)))
                            {
                                stepResultB.UpdateTestResult(TestResult.PASS);
                                stepResultB.UpdateTestDesc("Certificate response contains requested part of product unit certificate");
                            }
                            else
                            {
                                stepResultB.UpdateTestResult(TestResult.FAIL);
                                stepResultB.UpdateTestDesc("Certificate response does not contains requested part of product unit certificate");
                            }
                        }
                        else
                        {
                            stepResultB.UpdateTestResult(TestResult.INCONCLUSIVE);
                            stepResultB.UpdateTestDesc("PRODUCT UNIT CERTIFICATE message was not found, verify setup and rerun");
                        }
                        // Step B is added whether it passed, failed or was inconclusive.
                        qITest.AddTest(stepResultB, true);

                    }
                    else
                    {
                        // With a different offset, step A is inconclusive and step B is never
                        // added.
                        stepResultA.UpdateTestResult(TestResult.INCONCLUSIVE);
                        stepResultA.UpdateTestDesc("Offset not set to 0x600 in GET CERTIFICATE message, verify setup and rerun");
                        qITest.AddTest(stepResultA, true);
                    }

                    #endregion
                }
                else
                {
                    // No GET_CERTIFICATE at all leaves only an inconclusive step A.
                    stepResultA.UpdateTestResult(TestResult.INCONCLUSIVE);
                    stepResultA.UpdateTestDesc("GET CERTIFICATE was not found , verify setup and rerun");
                    qITest.AddTest(stepResultA, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the case name; steps added earlier remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }

            return r;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>()
                {
                };
            // Returns the same empty status filter used by the other cases.
            return new StatusMessage(statusMessageElements, 1);
        }
        #endregion
    }
}
