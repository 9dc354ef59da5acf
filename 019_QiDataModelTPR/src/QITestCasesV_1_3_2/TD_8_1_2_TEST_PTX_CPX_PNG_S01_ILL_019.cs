/*
 * Runs one single-coil check in which the bytes sent come from decoding the RP entry, and the
 * capture is judged for the RP packet. ExecuteTestcase starts the tester service. For a selected
 * test, it sends those bytes, steps through setup and start, and waits for an RP packet as
 * described by AddStatusMsgs. It then stores the capture as a validation helper before stopping
 * the service. ValidateTest must follow: it passes the first helper to Validate812 with a message
 * code and decoded status that differ from those the wait expects, or marks the outcome
 * inconclusive if nothing was stored.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_019 : iTestCase
    {
        /// <summary>
        /// Tester connection for all steps; the setter allows a caller to replace it after
        /// construction.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and consumed by ValidateTest, and empty when the test is not
        /// selected.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get => testObj;

            set => testObj = value;
        }

        public QI_TesterCommCfg ObjComm
        {
            get => m_ObjComm;
            set => m_ObjComm = value;
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get => _qivalidation;
            set => _qivalidation = value;
        }

        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_019()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // Called before the selection check, so even an unselected test opens and then closes
            // the service.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstBytesTPt = new List<byte>();
                // The payload comes from EnumDecodeV_1_3 for RP rather than from random bytes
                // drawn here.
                lstBytesTPt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RP);

                ObjComm.StartTestCase_V_1_3(2, CoilType.SingleCoil, SectionID.SectionID7, false, true, lstBytesTPt, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.SetupMode, CoilType.SingleCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.SingleCoil, true, true, false);
                // Whatever Getupdatedmsgs holds once this wait returns becomes the helper below,
                // whether or not the RP packet was seen.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, CoilType.SingleCoil));
                
            }
            // stop service
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // Only the first helper is validated; with none stored, the outcome is INCONCLUSIVE
            // and the description asks for the setup to be checked.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Commits the outcome that the result object holds after Validate812 has been
                // given it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return result;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult MPktSubTest = new QITestResult("TD_8_1_2 : Verify RP packet");
                QITestResult TTerminateSubtest = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);
                double dPropertary2Time = 0;
                {
                    // The wait list expects NA_SUCCESS, but this check passes 29795 and
                    // RPPktNotSentAsPart1 to Validate812, together with the RP type.
                    ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.rp_RPI_Pkt, 29795, MsgDecodedEnum.RPPktNotSentAsPart1, ObjComm);
                }
            }

            catch (Exception x)
            {
                // Exceptions are logged with the test id and swallowed, so the caller still
                // commits the result object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + x.ToString());
            }
            return result;

        }

        /// <summary>
        /// One expected element for the RP packet, with its received and not-yet-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.rp_RPI_Pkt, false, 1, MsgDecodedEnum.NA_SUCCESS);
            element.strReceivedExpData = "Tester sent RP packet.";
            element.strNotreceivedExpData = "Tester yet to send RP packet!";
            lst.Add(element);
            return new StatusMessage(lst);
        }
    }
}
