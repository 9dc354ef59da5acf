/*
 * Runs a transmit-only exchange on the right coil that sends the Proprietary20 payload, then
 * checks the capture for a Type10Packet1 proprietary message. ExecuteTestcase starts the service
 * and, only for a selected case, builds the payload, starts and stops the test, waits for the
 * message from AddStatusMsgs and stores the capture. ValidateTest depends on that stored capture,
 * so it must run after ExecuteTestcase. When nothing was captured, it records an inconclusive
 * result with a rerun hint.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Runtime.Remoting.Contexts;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
   internal class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_043 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase appends one capture for each selected run, and ValidateTest uses only
        /// the first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_043()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)(GlobalConstants.ValidateMode.Mode_8_3_1));
            // An unselected case skips the exchange, leaving no capture, but still reaches
            // Stop_Service below.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // The payload starts with what EnumDecodeV_1_3 returns for Proprietary20, and
                // UpdatePayload then appends its bytes for the same enum value, in that order.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Proprietary20,-1);

                payload.AddRange(ObjComm.objhelper.UpdatePayload((int)AdditionalTestcasesEnum_V_1_3.Proprietary20));
                // Sends the payload on the right coil in the transmit-only section; START_TEST and
                // STOP_TEST follow back to back.
                ObjComm.StartTestCase_V_1_3(2, CoilType.Right, SectionID.TRANSMITT_ONLY, false, true, payload, false, -1, true, 0,false,false, -1);
                ObjComm.Pol_UserInteractions(TestAction.START_TEST, CoilType.Right, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.STOP_TEST, CoilType.Right, true, true, false);
                // Waits up to _1_MinutesDelay for the Type10Packet1 message described by
                // AddStatusMsgs before Getupdatedmsgs reads out the capture.
                ObjComm.waitforvalidMsgs(0xA, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_NA, CoilType.Right));

            }


            //<--------Stops simulator Tx and Rx services
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return retVal;
        }

        public bool ValidateTest()
        {
            bool retVal = false;
            // An empty list means no selected run was captured, so the verdict is set to
            // inconclusive instead of validating.
            if(qIvalidationhelpers.Count >0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun",-1);
            }
            
            return retVal;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;

            try
            {
                QITestResult qILL8_3_2                  = new QITestResult("TD_8_1_2 : Verify Proprietary/20 packet");
                QITestResult qILL8_3_3                  = new QITestResult("TD_8_1_2 : Verify T-terminate", (int)ConformancecheckTypes.NON_MATCHING_LENGTH_DS);
                double RsltTs = 0;

                //validation routine

                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Type10Packet1, -1,MsgDecodedEnum.Proprietary,ObjComm);


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessagesList = new List<StatusMessageElement>();
            // Describes the one expected message on instance 1; the strings below are the texts
            // shown when it arrives or is still missing.
            StatusMessageElement statusmsgtestmsg                       = new StatusMessageElement(MsgType.Type10Packet1, false, (int)GlobalConstants.TC_Instance.Instance_1, MsgDecodedEnum.Proprietary);
            statusmsgtestmsg.strReceivedExpData = "Tester sent Proprietary/20 packet.";
            statusmsgtestmsg.strNotreceivedExpData = "Tester yet to Proprietary/20 send packet!";
            statusMessagesList.Add(statusmsgtestmsg);
            return new StatusMessage(statusMessagesList, (int)GlobalConstants.TC_Instance.Instance_1);
        }

    }
}
