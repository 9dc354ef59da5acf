/*
 * Runs one test case in which the tester sends a Proprietary_0xC4 data packet while the BSUT is
 * removed and placed back on the coil, then grades the captured exchange. ExecuteTestcase has to
 * run first. It starts the service, builds the packet and drives the operator steps. It then waits
 * for the messages listed by AddStatusMsgs and stores the capture in qIvalidationhelpers.
 * ValidateTest reads the first stored capture and records up to three sub-results on
 * TestResultObject: RP/0 in the power transfer phase, at least three PROP/16 packets in the
 * calibration phase, and the minor version in the ID packet.
 */
using AppFrameWork;
using TelroTraTPR;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataModelTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest is called, because both
    /// read testCase.TestId and testCase.TestResultObject without a null check.
    /// </summary>
    class TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_014 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }
        /// <summary>
        /// The constructor replaces this null with the object returned by GetTesterCommCfgObject,
        /// so ObjComm is usable without a setter call.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the captures added by ExecuteTestcase; ValidateTest grades only index 0, so after
        /// a second run without clearing, the first capture is still the one graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_014()
        {
            // The list starts empty, so ValidateTest takes its Invalid branch until
            // ExecuteTestcase has added a capture.
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;
            // The service is started before the selection check and stopped after it without
            // condition, so an unselected case still opens and closes the service but adds no
            // capture.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if ((this.testCase.TestResultObject.m_IsSelected))
            {
                // The packet is the message type value as its first byte, followed by the payload
                // UpdatePayload builds for that same type; StartTestCase_V_1_3 receives it as the
                // packet argument.
                List<byte> packet = new List<byte>();
                packet.Add((byte)(MsgType.Proprietary_0xC4));

                packet.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.Proprietary_0xC4));

                // Previous case state is cleared before StartTestCase_V_1_3 so the new case does
                // not begin on top of it.
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(53, CoilType.COIL_1X4I5, SectionID.SECTION_1, false, false, packet, false, -1, true, 0, true, false, -1);
                
                // The BSUT is removed, a WaitFor of 500 follows, and then it is placed back on
                // COIL_1X4I5, so the capture taken afterwards starts from a fresh placement.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_BSUT, CoilType.NONE, true, true, false);
                ObjComm.WaitFor(500, null, false, 0, null, false);
                ObjComm.Pol_UserInteractions(TestAction.UPDATE_BSUT, CoilType.COIL_1X4I5, true, true, false);

                // Waits on the two status elements from AddStatusMsgs, starting from the current
                // iFWmsupdateCount.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount,AddStatusMsgs());

                // Wraps the Getupdatedmsgs snapshot with coil COIL_1X4I5 and no compliance
                // subtest; this is the entry ValidateTest grades.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.COIL_1X4I5));

            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bReturn;
        }

        public bool ValidateTest()
        {
            bool bReturn = false;
            // An empty list means no capture was taken, for example when the case was not
            // selected, so the overall result becomes Invalid with a re-run hint instead of being
            // graded.
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results are added to TestResultObject itself, and the next line re-applies
                // the TestResult it holds afterwards.
                bReturn = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult((this.testCase.TestResultObject.TestResult));
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bReturn;
        }

        /// <summary>
        /// The checks are chained. Without a power transfer phase found for CCD_GP, only the RP/0
        /// failure is recorded. If that phase exists but has no CCD_GP packet, only the RP/0
        /// failure is recorded as well. The PROP/16 count and the ID minor version checks are added
        /// only when both exist.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;
            try
            {
                QITestResult test00 = new QITestResult("TD_8_4_7 : Verify RP/0 Packet", 0);
                QITestResult test01 = new QITestResult("TD_8_4_7 : Verify PROP/16 Packet", 1);
                QITestResult test02 = new QITestResult("TD_8_4_7 : Verify Minor version of ID Packet", 2);
                QIPhaseControl expphase_Power_Transfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase,
                 0, 0, MsgType.CCD_GP);
                if (expphase_Power_Transfer != null)
                {
                    // Marked PASS as soon as the phase is found; if the packet lookup then returns
                    // null, the else branch below overwrites it with FAIL.
                    test00.UpdateTestResult(TestResult.PASS);
                    QIMsg qG = ObjComm.objhelper.GetExpectedPacketfromPhase(expphase_Power_Transfer,MsgType.CCD_GP,1);
                    if (null != qG)
                    {
                        test00.UpdateTestDesc("Tester sent RP/0 packet at " + qG.dStartTime.ToString("0.##"), -1);
                        qITest.AddTest(test00, true);
                        // Calibration and Configuration are both searched backwards from the
                        // power transfer phase index, so only phases before it count.
                        QIPhaseControl preqiphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase,expphase_Power_Transfer.index);

                        if (null != preqiphase)
                        {
                            // PASS needs three or more 0xC4 packets in the calibration phase. With
                            // 3, index and timing are mapped from the first one. With 2, the
                            // result is Invalid and the text reads "Tester sent 2 PROP/16
                            // packets". First() runs only when Count is at least 3, so an empty
                            // list never reaches it.
                            List<QIMsg> qisCount = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(preqiphase.qIMsgs, MsgType.Proprietary_0xC4);
                            if (qisCount.Count >= 3)
                            {
                                test01.UpdateTestResult(TestResult.PASS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test01, qisCount.First().GlobalPktIndex, qisCount.First().dStartTime, qisCount.First().dStartTime);
                            }
                            else
                                test01.UpdateTestResult(TestResult.Invalid);

                            test01.UpdateTestDesc("Tester sent " + qisCount.Count().ToString() + " PROP/16 packets", -1);

                        }
                        else
                        {
                            test01.UpdateTestDesc("BSUT could not enter into Calibration Phase.", -1);
                            test01.UpdateTestResult(TestResult.Invalid);
                        }
                        qITest.AddTest(test01, true);
                        //Verify ID Packet

                        QIPhaseControl expphaseCfg = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, expphase_Power_Transfer.index);
                        if (null != expphaseCfg)
                        {
                            // Find returns null when the configuration phase holds no
                            // Identification message, and that value is passed to
                            // VerifyIdentificationPacket as it is.
                            QIMsg qIMsgId = expphaseCfg.qIMsgs.Find(x => x.msgType == MsgType.Identification);
                            ObjComm.objhelper.VerifyIdentificationPacket(test02, qIMsgId, -1, 2, -1, 0);
                        }
                        else
                        {
                            test02.UpdateTestDesc("BSUT could not enter into Configuration Phase.", -1);
                            test02.UpdateTestResult(TestResult.Invalid);
                        }
                        qITest.AddTest(test02,true);
                    }
                    else
                    {
                        test00.UpdateTestResult(TestResult.FAIL);
                        test00.UpdateTestDesc("Tester failed to send RP/0 Packet .", -1);
                        qITest.AddTest(test00, true);
                    }
                           

                }
                else
                {
                    test00.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.", -1);
                    test00.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(test00, true);
                }

               
 
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and not rethrown; sub-results added
                // before the throw stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bReturn;

        }
        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: one SPP element and one Proprietary_0xC4
        /// element, each with a received text and a not-yet-received text that asks the operator to
        /// adjust the coil.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> statusmsgs = new List<StatusMessageElement>();
            StatusMessageElement stat1 = new StatusMessageElement(MsgType.SPP, false, 1,MsgDecodedEnum.IDPACKETDATA, null);
            stat1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stat1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusmsgs.Add(stat1);

            StatusMessageElement stat2 = new StatusMessageElement(MsgType.Proprietary_0xC4, false, 2, MsgDecodedEnum.IDPACKETDATA, null);
            stat2.strReceivedExpData = "Tester sent Prop/16 data packet." ;
            stat2.strNotreceivedExpData = "Tester yet to send Prop/16 data packet, please adjust the coil!";
            statusmsgs.Add(stat2);

            return new StatusMessage(statusmsgs, 2);
        }

    }
}
