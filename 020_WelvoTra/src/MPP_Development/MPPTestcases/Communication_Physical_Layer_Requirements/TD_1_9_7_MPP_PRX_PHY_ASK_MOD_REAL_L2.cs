/*
 * Runs an ASK modulation test on the PRx at 128 kHz. It rates the test by constellation angle
 * measurements on the Extended Identification and Configuration packets found after the 128 kHz
 * and 360 kHz assertions. For each packet, ValidateQiPkt measures eyes on reference channels Ch150
 * and Ch180, selects a reference, and measures the constellation with that reference's eye data.
 * PhyConstellationAngleMeasure can then raise the instance-wide Npass count. Per-packet results
 * live in the itest2 and itest3 fields, which are rebuilt for each packet and attached to a result
 * named after the packet type; itest1 carries the overall verdict, which passes once Npass reaches
 * one.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using static WelvoTra.MPP_Helper;
namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements
{
    internal class TD_1_9_7_MPP_PRX_PHY_ASK_MOD_REAL_L2 : iTestCase
    {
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

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private AssersionMsg _360kHzAssertion = null;
        private AssersionMsg _128kHzAssertion = null;
        /// <summary>
        /// selectedPkt is static, so its value is shared by every instance. ValidateSubtest sets it
        /// to the current packet type before ResetItest and ValidateQiPkt read it.
        /// </summary>
        private static string selectedPkt = string.Empty;
        /// <summary>
        /// Npass belongs to the instance and is not cleared in ValidateSubtest, so it accumulates
        /// across every packet this object validates.
        /// </summary>
        private int Npass = 0;
        /// <summary>
        /// selectedRef persists between packets and is passed by ref to UpdateSelectedRef, so the
        /// second packet starts from the reference chosen for the first.
        /// </summary>
        private MeasurementChannels selectedRef = MeasurementChannels.NoReference;
        private QITestResult itest1 = new QITestResult("TD_1_9_7 : Validate Npass", 1);
        /// <summary>
        /// This name is built from selectedPkt at field initialisation; ResetItest rebuilds it once
        /// a packet type has been selected.
        /// </summary>
        private QITestResult itest2 = new QITestResult("TD_1_9_7 : Validate " + selectedPkt + " packet", 2);
        private QITestResult itest3 = new QITestResult("TD_1_9_7 : verify selected reference", 3);
        /// <summary>
        /// itest4 is not rebuilt per packet, so constellation results from all packets go into the
        /// same object.
        /// </summary>
        private QITestResult itest4 = new QITestResult("TD_1_9_7 : Validate Constellation Plot");
        public TD_1_9_7_MPP_PRX_PHY_ASK_MOD_REAL_L2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // The phase sequence is set to 128 kHz analog ping before ExecuteTestcase starts the
            // run.
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.MPP_128kHz, Phase_Type.Analog_Ping, null);
        }
        public bool ExecuteTestcase()
        {
            bool iret = false;
            ObjComm.Start_Service(testCase.TestId);
            //writing data into file so that the data saved in it cannot be lost even if a force shutdown takes place.
            FWAppObj.FWHost.RTDataManager.m_MemBank_MPP.SerializeInBin(FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");

            //send the request with subtest id parameter to run single Test cases --> See //-- Test cases subtest ID
            ObjComm.startTestCase_MPP((int)MPP_TestcaseID.TD_1_9_7_L2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.RUNTEST, true);
            // The wait argument is fixed at 180 instead of being scaled by the number of selected
            // test cases.
            ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0)); //Wait for measurement to be completed
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));// Validation
            ObjComm.Stop_Service(testCase.TestId);
            return iret;
        }

        public bool ValidateTest()
        {
            bool iret = false;
            // Checks the backing list directly; only index 0 is validated.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return iret;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool iret = false;
            try
            {
                //#Step: Get the 128kHz and 360kHz assertion status
                if (QiPktData != null && QiPktData.tcParams != null)
                {
                    _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                    _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                    int _AssrtSrchInd = 0;
                    int TestStopInd = QiPktData.tcParams.TestStopInd;
                    bool chkstatus = false;
                    // The 128 kHz assertion is checked first, and the ref index carries into the
                    // 360 kHz search. An early return still merges itest1 in the finally block.
                    chkstatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref _AssrtSrchInd, "128kHz", true);
                    if (!chkstatus)
                        return iret;
                    chkstatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref _AssrtSrchInd, "360kHz", true);
                    if (!chkstatus)
                        return iret;

                    List<QIMsg> reqPktslist = new List<QIMsg>();
                    // Each missing packet marks itest1 INCOMPLETE; the loop below handles only the
                    // packets that were found.
                    _AssrtSrchInd = AddReqPktsToList(QiPktData, _AssrtSrchInd, TestStopInd, reqPktslist);
                    if (reqPktslist.Count > 0)
                    {
                        for (int i = 0; i < reqPktslist.Count; i++)
                        {
                            selectedPkt = reqPktslist[i].msgType.ToString();
                            ResetItest(); //Resetting the itest to - Same pkt type is validated two times{Was  logged with same name}
                            // Each packet gets its own container result named after its type. This
                            // container collects itest2 and itest3 in ValidateQiPkt's finally
                            // block and is then added to testobj.
                            QITestResult adtinalTest = new QITestResult(selectedPkt); //to log packets type 
                            ValidateQiPkt(adtinalTest, reqPktslist[i]);
                            testobj.AddTest(adtinalTest, true);
                        }
                    }
                    // Worked example: if the constellation checks over both packets leave Npass at
                    // 1, itest1 passes; if they leave it at 0, itest1 fails.
                    if (Npass >= 1)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc($"NPass: {Npass}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // Only itest1 is merged here; the loop has already added the per-packet results.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1 });
            }
            return iret;
        }

        #region HelperFunctions
        private void ResetItest()
        {
            try
            {
                // Fresh objects keep one packet's results from being reported under another
                // packet's name.
                itest2 = new QITestResult("TD_1_9_7 : Validate " + selectedPkt + " packet", 2);
                itest3 = new QITestResult("TD_1_9_7 : verify selected reference", 3);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        /// <summary>
        /// Method will add required  packts to req List
        /// </summary>
        /// <param name="QiPktData">Qivalidation helper data</param>
        /// <param name="StInd">start Index</param>
        /// <param name="SpInd">Stop Index</param>
        /// <param name="reqPktslist">reference of list where required packet are added</param>
        private int AddReqPktsToList(QIvalidationhelper QiPktData, int StInd, int SpInd, List<QIMsg> reqPktslist)
        {
            try
            {
                // Extended Identification is searched first, and when it is found the
                // Configuration search begins at its index; otherwise the Configuration search
                // starts from the original index.
                QIMsg pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Extended_Identification, StInd, SpInd);
                if (pkt != null)
                {
                    StInd = pkt.iMsgInd;
                    reqPktslist.Add(pkt);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc("PRx failed to Extended identification packet");
                }
                pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Configuration, StInd, SpInd);
                if (pkt != null)
                    reqPktslist.Add(pkt);
                else
                {
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc("PRx failed to Configuration packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            // Returns the Extended Identification index, or the unchanged start index when that
            // packet was not found.
            return StInd;
        }
        /// <summary>
        /// TD_1_9_7 : Validate ASK packet found
        /// </summary>
        private void ValidateQiPkt(QITestResult adtinalTest, QIMsg askPkt)
        {
            try
            {
                // itest2 passes as soon as the packet is present, and its description records the
                // packet start time formatted in seconds.
                itest2.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, askPkt, selectedPkt + " found at " + StaticHelpers.FormatTime(askPkt.dStartTime, Units.SECONDS));
                //Both reference channels are measured.
                bool chkstatus1, chkstatus2 = false;
                // Both channel measurements must succeed; if either fails, this method sets no
                // verdict on itest3.
                EyeSignalDataASK RefCh150SDataAsk = ObjComm.obj_MPPhelper.EyeMeasurements(MeasurementChannels.Ch150, askPkt, true, out chkstatus1, itest3);
                EyeSignalDataASK RefCh180SDataAsk = ObjComm.obj_MPPhelper.EyeMeasurements(MeasurementChannels.Ch180, askPkt, false, out chkstatus2, itest3);
                if (chkstatus2 && chkstatus1)
                {
                    //reference with lowest amp is chosen as selected ref
                    if (ObjComm.obj_MPPhelper.UpdateSelectedRef(RefCh150SDataAsk, RefCh180SDataAsk, itest3, ref selectedRef)
                        && selectedRef != MeasurementChannels.NoReference)
                    {
                        itest3.UpdateTestResult(TestResult.PASS);
                        itest3.UpdateTestDesc($"Selected Reference: {selectedRef}");
                        // The constellation is measured with the eye data of whichever channel was
                        // selected, and chkstatus2 is reused for this measurement's status.
                        ConstellationMeasurementData constData = ObjComm.obj_MPPhelper.ConstellationMeasurements(askPkt, false, out chkstatus2, itest4, selectedRef == MeasurementChannels.Ch150 ? RefCh150SDataAsk : RefCh180SDataAsk);
                        if (chkstatus2 && constData != null)
                        {
                            // Npass is passed by ref, and this call is the only place in the class
                            // that can raise it.
                            ObjComm.obj_MPPhelper.PhyConstellationAngleMeasure(itest4, constData, ref Npass); //used for validation
                        }
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.INCOMPLETE);
                        itest3.UpdateTestDesc($"[INC]Couldn't find reference channel");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // itest2 and itest3 are attached to the packet's container on every exit,
                // including after an exception.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(adtinalTest, new List<QITestResult> { itest2, itest3 });
            }
        }
        #endregion
    }
}
