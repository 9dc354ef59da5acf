/*
 * Runs one transmit-only exchange on the right coil in which the tester sends the fixed byte 0x28
 * followed by random data, then checks the capture for a Type40 proprietary message.
 * ExecuteTestcase starts the service and, only for a selected case, builds the payload, starts and
 * stops the test, waits for the message described by AddStatusMsgs and stores the capture.
 * ValidateTest must run afterwards because it reads that stored capture. With nothing stored, it
 * marks the result inconclusive.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Runtime.Remoting.Contexts;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
   internal class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_017 : iTestCase
    {
        /// <summary>
        /// Set in the constructor from GetTesterCommCfgObject(false); every start, wait and stop
        /// call in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase adds one entry for each selected run, and ValidateTest reads only index
        /// 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Overwritten on each selected run with the bytes from getrandomData(2); the leading 0x28
        /// goes into a separate list.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_017()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool retVal = false;
           
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)(GlobalConstants.ValidateMode.Mode_8_3_1));
            // An unselected case skips the exchange and leaves qIvalidationhelpers empty, but
            // still reaches Stop_Service.
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.getrandomData(2);
                // The sent list is 0x28 followed by payload, so with a requested count of 2 it
                // holds three bytes.
                List<byte> tmpList = new List<byte>()
      { 0x28 };
                tmpList.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, CoilType.Right, SectionID.TRANSMITT_ONLY, false, true, tmpList, false, -1, true, 0,false,false, -1);
                ObjComm.Pol_UserInteractions(TestAction.START_TEST, CoilType.Right, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.STOP_TEST, CoilType.Right, true, true, false);
                // Waits up to _1_MinutesDelay for the message built by AddStatusMsgs before the
                // captured messages are read out.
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
            // The list is empty when ExecuteTestcase was not called or the case was not selected,
            // so there is no capture to judge.
            if(qIvalidationhelpers.Count >0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Validate812 was given testCase.TestResultObject, and its TestResult is passed
                // back through UpdateTestResult here.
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
                QITestResult qILL8_3_2                  = new QITestResult("TD_8_1_2 : Verify Proprietary 2 Even packet");
                QITestResult qILL8_3_3                  = new QITestResult("TD_8_1_2 : Verify T-terminate", (int)ConformancecheckTypes.NON_MATCHING_LENGTH_DS);
                double RsltTs                           = 0;

                // Type40 and Proprietary must match AddStatusMsgs so that the message waited for
                // is the one validated; any exception is logged rather than rethrown.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Type40,-1,MsgDecodedEnum.Proprietary,ObjComm);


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
            StatusMessageElement statusmsgtestmsg = new StatusMessageElement(MsgType.Type40, false, (int)GlobalConstants.TC_Instance.Instance_1, MsgDecodedEnum.Proprietary);
            statusmsgtestmsg.strReceivedExpData = "Tester sent Proprietary/2e packet.";
            statusmsgtestmsg.strNotreceivedExpData = "Tester yet to send Proprietary/2e packet!";
            statusMessagesList.Add(statusmsgtestmsg);
            return new StatusMessage(statusMessagesList, (int)GlobalConstants.TC_Instance.Instance_1);
        }
     
    }
}
