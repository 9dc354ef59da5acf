/*
 * Sends a reserved packet type chosen at random on the right coil in transmit-only mode, then
 * validates that the capture contains it. ExecuteTestcase chooses the type, stores it in
 * randomPacket, sends a payload built from it, waits for the message from AddStatusMsgs and keeps
 * the capture. ValidateTest must follow, because both its capture and its expected type come from
 * that run. If nothing was captured, the result is set to inconclusive, with a prompt to check the
 * setup and rerun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Runtime.Remoting.Contexts;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_045 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Replaced on every selected run; AddStatusMsgs and Validate812 read its first element as
        /// the expected type.
        /// </summary>
        private List<MsgType> randomPacket = new List<MsgType>();
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_045()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)(GlobalConstants.ValidateMode.Mode_8_3_1));
            // An unselected case sends nothing and stores no capture, but it still reaches
            // Stop_Service.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();

                randomPacket = ObjComm.objhelper.getRandomReservedPacket(1);
                // The payload is the chosen type as a byte followed by the bytes UpdatePayload
                // returns for it. If getRandomReservedPacket returned an empty list, First() would
                // throw here.
                payload.Add((byte)randomPacket.First());
                payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomPacket.First()));
                // Starts the transmit-only section on the right coil with that payload; START_TEST
                // and STOP_TEST follow immediately.
                ObjComm.StartTestCase_V_1_3(2, CoilType.Right, SectionID.TRANSMITT_ONLY, false, true, payload, false, -1, true, 0,false,false, -1);
                ObjComm.Pol_UserInteractions(TestAction.START_TEST, CoilType.Right, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.STOP_TEST, CoilType.Right, true, true, false);
                // Waits up to _1_MinutesDelay for the element built by AddStatusMsgs, then
                // Getupdatedmsgs supplies the capture that is stored.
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
            // Only the first stored capture is checked, and Validate812 is given
            // testCase.TestResultObject.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // Reached only when no capture was stored.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retVal;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal                 = false;

            try
            {
                QITestResult qILL8_3_2  = new QITestResult("TD_8_1_2 : Verify Reserved packet");
                QITestResult qILL8_3_3  = new QITestResult("TD_8_1_2 : Verify T-terminate", (int)ConformancecheckTypes.NON_MATCHING_LENGTH_DS);

                //validation routine
                double RsltTs                 = 0;

                // The expected type passed here must stay the same randomPacket entry that was
                // sent; exceptions are logged with the test id.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, randomPacket.First(), -1,MsgDecodedEnum.Proprietary,ObjComm);


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger, (testCase.TestId) + " --> ValidateTest()" + ex);
            }
            return retVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessagesList = new List<StatusMessageElement>();
            // The single expected element uses instance 1 and the randomly chosen type, so its
            // texts are generic for reserved packets.
            StatusMessageElement statusmsgtestmsg = new StatusMessageElement(randomPacket.First(), false, (int)GlobalConstants.TC_Instance.Instance_1, MsgDecodedEnum.Proprietary);
            statusmsgtestmsg.strReceivedExpData = "Tester sent Reserved packet.";
            statusmsgtestmsg.strNotreceivedExpData = "Tester yet to send Reserved packet!";
            statusMessagesList.Add(statusmsgtestmsg);
            return new StatusMessage(statusMessagesList, (int)GlobalConstants.TC_Instance.Instance_1);
        }

    }
}
