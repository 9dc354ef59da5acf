/*
 * Validates a throttle-B calibration run from one captured message list as a chain of numbered
 * sub-results. The chain covers control-error idle at the first mode, an optional MSS check, NAK
 * and throttling of PLA_2 after POFFSET, RENEG_POWER in a later ECAP, and the dPCAL_PARAM
 * contents. Each step searches only after the timestamp of the message the previous step returned.
 * A null return ends the chain, so later sub-results are never added to the caller's result.
 * ObjComm, QiPktData and testCase must be set before ValidateThrottleBTestCase is called.
 */
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using TelroTraTPR;
using static QiDataModelTPR.MPP_Helper;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.InPowerHelper
{
    public class MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_THROTTLE_B_Helper
    {


        public QI_TesterCommCfg ObjComm { get; set; }

        public QIvalidationhelper QiPktData { get; set; }
        public TestCaseDetails testCase { get; set; }

        /// <summary>
        /// isCPMModeCheckReq makes the first step read MODECAP before the idle search and names the
        /// modes MODE1/MODE2 instead of NPM/HPM. isMSSPacketCheckReq adds the MSS check once the
        /// first idle is found.
        /// </summary>
        public bool ValidateThrottleBTestCase(QITestResult testobj, bool isMSSPacketCheckReq = false, bool isCPMModeCheckReq = false)
        {
            string _testDesc = isCPMModeCheckReq ? "Verify PTxDUT supports only CPM Mode" : "Verify Control Stabilize at NPM";
            var qITestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + _testDesc, 1);
            var qITestNAK = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTxDUT responds with NAK to PLA_2", 2);
            var qITestThrottle = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTxDUT throttles power after POFFSET configuration", 3);
            var qITestRENEG = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RENEG_POWER", 4);
            var qITestdPCAL_PARAM = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify dPCAL_PARAM", 5);

            // The first MPP_XCE_Idle returned here anchors the search for the second idle and for
            // the MSS packet.
            var XCEIdle_Filteritems = ValidateMODEXCAPPacket(qITestResult, QiPktData.allmgs, isCPMModeCheckReq);
            if (XCEIdle_Filteritems != null)
            {
                if (isMSSPacketCheckReq)
                {
                    var qITestMSS = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify MSS data packet", 5);
                    CheckMSSPacket(QiPktData, qITestMSS, XCEIdle_Filteritems, testobj);
                }

                var lastpla2 = ValidateMode2(qITestNAK, qITestThrottle, QiPktData.allmgs, XCEIdle_Filteritems, isCPMModeCheckReq);
                // Once the first idle exists, the NAK and throttle results are added whatever
                // their outcome. RENEG and dPCAL are added only if their anchor message was found.
                testobj.AddTest(qITestNAK, true);
                testobj.AddTest(qITestThrottle, true);

                if (lastpla2 != null)
                {
                    var lastRENEG = ValidateRENEG(qITestRENEG, QiPktData.allmgs, lastpla2);
                    testobj.AddTest(qITestRENEG, true);
                    if (lastRENEG != null)
                    {
                        ValidatedPCAL_PARAM(qITestdPCAL_PARAM, QiPktData.allmgs, lastRENEG);
                        testobj.AddTest(qITestdPCAL_PARAM, true);
                    }
                }
            }
            else testobj.AddTest(qITestResult, true);
            return false;
        }

        /// <summary>
        /// With the CPM check, a missing MODECAP fails and returns null. When MODECAP decodes
        /// Supports only CPM mode as 1, the step passes but still returns null, so the caller stops
        /// after this step. Any other value falls through to the idle search. Without the CPM
        /// check, only the idle search runs.
        /// </summary>
        public iMsg ValidateMODEXCAPPacket(QITestResult qITestResult, List<iMsg> iMsglist,bool isCPMModeCheckReq)
        {
            var retvalue = default(iMsg);
            bool isCPMMode=false;
            if (isCPMModeCheckReq)
            {
                // The cast to QIMsg gives access to iMsgElements for decoding the CPM flag.
                var ActiveModeControl = (QIMsg)iMsglist.Find(x => x.msgType == MsgType.Power_Mode_Capabilities);
                if(ActiveModeControl== null)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(qITestResult, TestResult.FAIL, "MODECAP packet not found");
                else
                {
                    isCPMMode = ActiveModeControl.iMsgElements.GetMsgElement(MsgDecodedEnum.Supports__only__CPM_mode).DecodedVal == 1;
                    if (isCPMMode)
                    {
                        qITestResult.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITestResult, ActiveModeControl, "PTxDUT supports only CPM");
                    }
                    else
                    {
                        //Validate XCEIDLE send from TPR
                        var iMsgFilter = iMsglist.Find(x => x.msgType == MsgType.MPP_XCE_Idle);
                        if (iMsgFilter == null)
                        {
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            // This branch runs only when isCPMModeCheckReq is true, so the text
                            // always reads MODE1.
                            qITestResult.UpdateTestDesc("TPR failed to stabilize control error at " + (isCPMModeCheckReq ? "MODE1" : "NPM") + ".", -1);
                        }
                        else
                        {
                            retvalue = iMsgFilter;
                            qITestResult.UpdateTestResult(TestResult.PASS);
                        }
                    }
                }
            }
            else
            {
                //Validate XCEIDLE send from TPR
                var iMsgFilter = iMsglist.Find(x => x.msgType == MsgType.MPP_XCE_Idle);
                if (iMsgFilter == null)
                {
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    // Here isCPMModeCheckReq is false, so the text always reads NPM.
                    qITestResult.UpdateTestDesc("TPR failed to stabilize control error at " + (isCPMModeCheckReq ? "MODE1" : "NPM") + ".", -1);
                }
                else
                {
                    retvalue = iMsgFilter;
                    qITestResult.UpdateTestResult(TestResult.PASS);
                }
            }

            return retvalue;
        }


        /// <summary>
        /// Finds a second idle after the first one, then the MPP_Offset assertions after that
        /// second idle. It checks whether PLA_2 packets in the offset window drew a NAK, and if so
        /// whether power was throttled. It returns the last PLA_2 only when a NAK was seen, which
        /// is the only path that lets the RENEG step run.
        /// </summary>
        public iMsg ValidateMode2(QITestResult qITestNAK, QITestResult qITestThrottle, List<iMsg> iMsglist, iMsg FirstXCEIDLEmsg,bool isCPMModeCheckReq)
        {
            iMsg retvalue = null;

            // The search is strictly later than the first idle, so the same idle message cannot be
            // matched twice.
            var SecondxceIdle = iMsglist.Find(x => x.msgType == MsgType.MPP_XCE_Idle && x.dStartTime > FirstXCEIDLEmsg.dStartTime);
            if (SecondxceIdle == null)
            {
                string mode = isCPMModeCheckReq ? "MODE2" : "HPM";
                qITestNAK.UpdateTestResult(TestResult.FAIL);
                qITestNAK.UpdateTestDesc("TPR failed to stabilize control error at " + mode + ".", -1);
                qITestThrottle.UpdateTestResult(TestResult.FAIL);
                qITestThrottle.UpdateTestDesc("TPR failed to stabilize control error at " + mode + ".", -1);
            }

            else
            {


                // The first and last offset times bound the PLA_2 window; one offset alone gives a
                // window of a single instant.
                var Mpp_Offset = new List<AssersionMsg>(iMsglist.FindAll(x => x.msgType == MsgType.MPP_Offset && x.dStartTime > SecondxceIdle.dStartTime).Cast<AssersionMsg>());

                if (Mpp_Offset.Count > 0)
                {
                    //Validate all the PLA_2 and its response
                    var allpackets = new List<QIMsg>(iMsglist.FindAll(x => x.msgCategory != MsgCategory.Generic_Assertion_Messages && x.msgCategory != 0).Cast<QIMsg>());

                    // The window is inclusive. With offsets at 10 s and 20 s, PLA_2 at 10, 15 and
                    // 20 s are kept, and the next line adds the first PLA_2 after 20 s (say 25 s),
                    // so the packet sent after the offset ends is checked too.
                    var allpla2packets = new List<QIMsg>(allpackets.FindAll(x => x.msgType == MsgType.PLA_2_Power_Level_Change_Request && x.dStartTime >= Mpp_Offset.First().dStartTime && x.dStartTime <= Mpp_Offset.Last().dStartTime));
                    var nextpla2packet = allpackets.Find(x => x.msgType == MsgType.PLA_2_Power_Level_Change_Request && x.dStartTime > Mpp_Offset.Last().dStartTime);
                    if (nextpla2packet != null) allpla2packets.Add(nextpla2packet);

                    var isnakvalidated = false;
                    var isexpectedresponserecieved = false;
                    QIMsg lastReceivedresponse = null;
                    for (int i = 0; i < allpla2packets.Count; i++)
                    {
                        // The response is matched to its PLA_2 through the Reported_Packet_Tag
                        // field.
                        var actualcomdpacek = ObjComm.objhelper.GetQImessageResponse(allpackets, allpla2packets[i], MsgDecodedEnum.Reported_Packet_Tag);
                        // A response counts as accepted only if it exists and is neither NAK, ND
                        // nor an FSK error.
                        if (actualcomdpacek != null && actualcomdpacek.msgType != MsgType.NAK && actualcomdpacek.msgType != MsgType.ND && !ObjComm.obj_MPPhelper.isFSKError(actualcomdpacek.msgType))
                        {
                            isexpectedresponserecieved = true;
                            lastReceivedresponse = actualcomdpacek;
                        }
                        // The flag latches on the first NAK, so one NAK anywhere in the window is
                        // enough.
                        if (!isnakvalidated)
                        {
                            if (actualcomdpacek != null && actualcomdpacek.msgType == MsgType.NAK)
                            {
                                isnakvalidated = true;
                            }
                        }
                        lastReceivedresponse = allpla2packets[i];
                    }

                    // The empty-window branch marks NAK and throttle as failed and updates the
                    // throttle description.
                    if (allpla2packets.Count == 0)
                    {
                        qITestNAK.UpdateTestResult(TestResult.FAIL);
                        qITestThrottle.UpdateTestResult(TestResult.FAIL);
                        qITestThrottle.UpdateTestDesc("PLA_2 not received after applying the offset", -1);
                    }
                    else if (isexpectedresponserecieved && !isnakvalidated)
                    {
                        // Reached when some PLA_2 got an accepted response and none got a NAK. It
                        // gives a Warning rather than FAIL and returns null, which stops the
                        // chain.
                        qITestNAK.UpdateTestResult(TestResult.Warning);
                        qITestThrottle.UpdateTestResult(TestResult.Warning);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITestNAK, lastReceivedresponse, "PTxDUT failed to responds with NAK to PLA_2 data packets after POFFSET");
                    }
                    else if (!isnakvalidated)
                    {
                        // Reached when no PLA_2 got a NAK or an accepted response, for example
                        // when every response is missing or ND. It also gives a Warning and
                        // returns null.
                        qITestNAK.UpdateTestResult(TestResult.Warning);
                        qITestThrottle.UpdateTestResult(TestResult.Warning);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITestNAK, lastReceivedresponse, "PTxDUT failed to responds with NAK to PLA_2 data packets after POFFSET");
                    }
                    else
                    {
                        // The mapping spans the first PLA_2 start to the last PLA_2 stop,
                        // including the packet added after the window.
                        qITestNAK.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITestNAK, allpla2packets.First().GlobalPktIndex, allpla2packets.First().dStartTime, allpla2packets.Last().dStopTime, "PTxDUT responds with NAK to PLA_2 data packets after POFFSET configuration");
                        List<ThrottleData> tdata = null;
                        // A return of 0 from PLA_2_Throttling means no packet showed throttling,
                        // which gives a Warning. Any other value passes.
                        int result = ObjComm.obj_MPPhelper.PLA_2_Throttling(allpla2packets, out tdata, false);

                        if (result == 0)
                        {
                            qITestThrottle.UpdateTestResult(TestResult.Warning);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITestThrottle, allpla2packets.First().GlobalPktIndex, allpla2packets.First().dStartTime, allpla2packets.Last().dStopTime, "PTx does not throttle for any PLA_2 packet");
                        }
                        else
                        {
                            qITestThrottle.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITestThrottle, allpla2packets.First().GlobalPktIndex, allpla2packets.First().dStartTime, allpla2packets.Last().dStopTime, "PTxDUT responds with NAK to PLA_2 data packets and throttles power after POFFSET configuration");
                        }
                        // The ECAP search starts after this packet, which can be the PLA_2 sent
                        // after the last offset.
                        retvalue = allpla2packets.Last();
                    }
                }
                else
                {

                    // Reached when no MPP_Offset follows the second idle. Both results fail and
                    // the chain stops.
                    qITestNAK.UpdateTestResult(TestResult.FAIL);
                    qITestNAK.UpdateTestDesc("TPR failed to apply POFFSET", -1);
                    qITestThrottle.UpdateTestResult(TestResult.FAIL);
                    qITestThrottle.UpdateTestDesc("TPR failed to apply POFFSET", -1);
                }
            }

            return retvalue;
        }

        /// <summary>
        /// Takes the first ECAP after the last PLA_2. A decoded RENEG_Power of 15 passes and any
        /// other value warns. The ECAP is returned even on a Warning, so the dPCAL check still
        /// runs; only a missing ECAP returns null.
        /// </summary>
        public iMsg ValidateRENEG(QITestResult qITestRENEG, List<iMsg> iMsglist, iMsg lastpla2msg)
        {
            iMsg retvalue = null;
            var Mpp_RENEG = (QIMsg)iMsglist.Find(x => x.msgType == MsgType.MPP_ECAP && x.dStartTime > lastpla2msg.dStartTime);
            if (Mpp_RENEG != null)
            {
                retvalue = Mpp_RENEG;
                var expectedRENEG_power = Mpp_RENEG.iMsgElements.GetMsgElement(MsgDecodedEnum.RENEG_Power).DecodedVal;
                if (expectedRENEG_power == 15) qITestRENEG.UpdateTestResult(TestResult.PASS);
                else qITestRENEG.UpdateTestResult(TestResult.Warning);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITestRENEG, Mpp_RENEG, string.Format("Recorded the RENEG_POWER in the ECAP is {0} W,[Expected: 15W]", expectedRENEG_power));
            }
            else
            {
                qITestRENEG.UpdateTestResult(TestResult.FAIL);
                qITestRENEG.UpdateTestDesc("TPR failed to Capture ECAP packet after removed the applied POFFSET", -1);
            }

            return retvalue;
        }

        public iMsg ValidatedPCAL_PARAM(QITestResult qITestdPCAL_PARAM, List<iMsg> iMsglist, iMsg lastRENEG)
        {
            iMsg retvalue = null;
            // Only a DPCAL_Param packet after the ECAP counts, so one sent before renegotiation is
            // ignored.
            var Mpp_dPCAL_PARAM = (QIMsg)iMsglist.Find(x => x.msgType == MsgType.DPCAL_Param && x.dStartTime > lastRENEG.dStartTime);
            if (Mpp_dPCAL_PARAM != null)
            {
                retvalue = Mpp_dPCAL_PARAM;
                var dPlossAlpha = Mpp_dPCAL_PARAM.iMsgElements.GetMsgElement(MsgDecodedEnum.dPLossAlpha).DecodedVal;
                var dPlossBeta = Mpp_dPCAL_PARAM.iMsgElements.GetMsgElement(MsgDecodedEnum.dPLossBeta).DecodedVal;
                var isdPcalUnvailable = Mpp_dPCAL_PARAM.iMsgElements.GetMsgElement(MsgDecodedEnum.Optional_Fields_Available).DecodedVal;

                // All three must hold. For example, Optional_Fields_Available 1 with alpha 0 and
                // beta 0 passes, while alpha 3 or the flag 0 gives a Warning.
                if (isdPcalUnvailable == 1 && dPlossAlpha == 0 && dPlossBeta == 0) qITestdPCAL_PARAM.UpdateTestResult(TestResult.PASS);
                else qITestdPCAL_PARAM.UpdateTestResult(TestResult.Warning);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITestdPCAL_PARAM, Mpp_dPCAL_PARAM, string.Format("Recorded the data in the dPCAL_PARAM packet is Invalid:{0} dPLoss-Alpha:{1} dPLoss-Beta:{2},[Expected:[Unavailable=1, dPLoss-Alpha=0, dPLoss-Beta=0]]", isdPcalUnvailable, dPlossAlpha, dPlossBeta));
            }
            else
            {
                qITestdPCAL_PARAM.UpdateTestResult(TestResult.FAIL);
                qITestdPCAL_PARAM.UpdateTestDesc("TPR failed to Capture dPCAL_PARAM", -1);
            }

            return retvalue;
        }

        private void CheckMSSPacket(QIvalidationhelper QiPktData, QITestResult itest, iMsg firstXceIdeal, QITestResult testObj)
        {
            // Searches qIMsgs rather than allmgs, after the first idle. A null qIMsgs yields null
            // and is recorded as a failure. The sub-result is added only on failure, so a found
            // MSS packet adds nothing.
            var msspacketcheck = QiPktData.qIMsgs?.Find(x => x.msgType == MsgType.Mode_Select_Status && x.dStartTime > firstXceIdeal.dStartTime);
            if (msspacketcheck == null)
            {
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc("TPR does not receive the MSS data", -1);
                testObj.AddTest(itest, true);
            }
        }

        double expectedOffsetValue = 101.00;
    }
}
