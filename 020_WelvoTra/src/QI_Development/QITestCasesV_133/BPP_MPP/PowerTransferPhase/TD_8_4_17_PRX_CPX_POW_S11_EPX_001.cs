/*
 * Checks that a power receiver, after calibration, sends only the allowed set of data packet types
 * in the power transfer phase. There is no configuration gate. ExecuteTestcase always starts the
 * service, captures messages and stores them as one validation helper. ValidateTest then hands
 * that helper to ValidateSubtest, which takes the first 500 data packets and keeps those after the
 * first calibration phase message. It drops the renegotiation span and fails on any packet type
 * outside the allowed list. Otherwise the result is PASS or INCOMPLETE, depending on how many
 * packets were captured.
 */
using AppFrameWork;
using DorvoNor;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms.DataVisualization.Charting;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_17_PRX_CPX_POW_S11_EPX_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private TestCaseDetails testObj = null;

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
        private List<QIvalidationhelper> _qivalidation = null;
        private bool isCsvReq = false;
        private string runReferencePath = "";
        private bool isNewApproach = false;
        public TD_8_4_17_PRX_CPX_POW_S11_EPX_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a static flag in ModuleHelperTPT, turning on the power transfer phase check in
            // shared helper state when this case is constructed.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;

            isCsvReq = AppFrameWork.FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsCsvRequired);

            // Creates the ReferenceData folder under the temporary report directory if it is
            // missing, as a side effect of construction.
            runReferencePath = AppFrameWork.FWAppObj.FWHost.DirTempreport + @"\ReferenceData";
            if (!Directory.Exists(runReferencePath))
            {
                Directory.CreateDirectory(runReferencePath);
            }
            isNewApproach = true;
        }
        public bool ExecuteTestcase()
        {
            bool teststatus = false;
            // Start_Service and Stop_Service bracket the run by test ID whether or not the case is
            // selected; only the capture depends on m_IsSelected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Requests ID_22 in the BPP power transfer section, then waits using the
                // ten-minute timing parameter and the empty running-mode status message.
                ObjComm.startTestCase_V201(SectionID_V201.BPP_PowerTransferPhase, Res_EPP1.ID_22);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, testCase.TestResultObject.TestCoilType));                   
            }
            ObjComm.Stop_Service(testCase.TestId);
            // The return value stays false; the outcome is carried by testCase.TestResultObject.
            return teststatus;
        }
        public bool ValidateTest()
        {
            const bool testresult = false;
            // Only the first captured helper is validated; with none, the case is reported as
            // INCOMPLETE.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return testresult;
        }
        #region V1.5 Validation Functions
        /// <summary>
        /// Sub Test Validation
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            
            try
            {
                #region Validation Subtest
                var TD_8_4_17_Test1 = new QITestResult("TD_8_4_17 : Verify Power Receiver sends ADC, ADT, CE, CHS, DSR, EPT, NEGO, PROP, and RP");
                // Only the first 500 data packets of the capture are considered, counted before
                // any later filtering.
                var packetindexes = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Data_Packet).Take(500).ToList();
                // If no message is marked Calibration_Phase this is null. The lifted comparison
                // x.iMsgInd > null is then false for every packet, so packetindexes2 is empty and
                // the result ends INCOMPLETE.
                var calibPhaseStPacketIndex = QiPktData.qIMsgs.Find(x => x.phaseType == Phase_Type.Calibration_Phase);
                var packetindexes2 = packetindexes.FindAll(x => x.iMsgInd > calibPhaseStPacketIndex?.iMsgInd);
                //Removing RenegoCompleted and PowerTransferContract
                var packetIndexReNego = packetindexes2.FindIndex(x => x.msgType == MsgType.Nego_Complete);                
                // The span from the first Nego_Complete to the last PTC, RenegotiationRequest or
                // 0xFC31-typed packet is removed, inclusive by iMsgInd. For example, Nego_Complete
                // at 120 and a last PTC at 180 removes 120 to 180. If that last packet precedes
                // Nego_Complete, the range is empty and nothing is removed.
                if (packetIndexReNego != -1)
                {
                    var packIndexLastRP = packetindexes2.FindLastIndex(x => x.msgType == MsgType.PTC || (int)x.msgType == (0xFC31) || x.msgType == MsgType.RenegotiationRequest);
                    if (packIndexLastRP != -1)
                    {
                        var reNegoMsgInd = packetindexes2[packetIndexReNego].iMsgInd;
                        var lastRPMsgInd = packetindexes2[packIndexLastRP].iMsgInd;
                        packetindexes2.RemoveAll(x => x.iMsgInd >= reNegoMsgInd && x.iMsgInd <= lastRPMsgInd);
                    }
                }
                // The allowed types are these, plus whatever GetNullPkt returns, plus every ADT
                // and proprietary type listed in CommonHelper.
                List<MsgType> lsExpectedMsg = new List<MsgType>
                    {
                        MsgType.CertificateResponse,
                        MsgType.ChainSum,
                        MsgType.CertificateChunk,
                        MsgType.DigSig_SignedMeasurements,
                        MsgType.End_Power_Transfer,
                        MsgType.PTC,
                        MsgType._16_bit_Received_Power,
                        MsgType.RenegotiationRequest,
                        ObjComm.objhelper.GetNullPkt()                           
                    };
                lsExpectedMsg.AddRange(CommonHelper.allADTpackets);
                lsExpectedMsg.AddRange(CommonHelper.allPropMsgTypes);
                var wrongPackets = packetindexes2.FindAll(x => !lsExpectedMsg.Contains(x.msgType));
                // A single packet outside the allowed list fails the subtest; the mapping spans
                // from the first to the last such packet.
                if (wrongPackets.Count > 0)
                {
                    TD_8_4_17_Test1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.objhelper.UpdateTestResultswithMapping(TD_8_4_17_Test1, wrongPackets.First().GlobalPktIndex, wrongPackets.First().dStartTime, wrongPackets.Last().dStopTime, "The tests fails as the logged data packets are outside the set { ADC, ADT, CE, CHS, DSR, EPT, PROP, RP }");
                }
                else
                {
                    // The 500-packet check uses the unfiltered count. A capture with enough
                    // packets overall passes once no wrong types are found, provided at least one
                    // of them came after calibration.
                    if (packetindexes.Count >= 500 && packetindexes2.Count > 0)
                    {
                        TD_8_4_17_Test1.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithMapping(TD_8_4_17_Test1, packetindexes.First().GlobalPktIndex, packetindexes.First().dStartTime, packetindexes.Last().dStopTime, "The tests passes as the logged data packets are in the set { ADC, ADT, CE, CHS, DSR, EPT, PROP, RP }");
                    }
                    else
                    {
                        TD_8_4_17_Test1.UpdateTestResult(TestResult.INCOMPLETE);
                        TD_8_4_17_Test1.UpdateTestDesc("TPR fails to log first 500 received data packets");
                    }                        
                }
                // testObj.TestResultObject is the same object ValidateTest passes in as testobj,
                // so the subtest lands on this case's own result.
                testObj.TestResultObject.AddTest(TD_8_4_17_Test1);
                #endregion

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; if one is thrown before AddTest, no subtest
                // is recorded.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// For Status message addition
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            return new StatusMessage(statusMsgs, (int)SPmode.Running);
        }
    }
}
