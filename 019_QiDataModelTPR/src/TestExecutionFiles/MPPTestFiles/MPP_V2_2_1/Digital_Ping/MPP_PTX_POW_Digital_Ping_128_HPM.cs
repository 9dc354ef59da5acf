/*
 * Validates the 128 kHz HPM digital ping on a QA coil, run as case 1 of the 25 W MPP sequence.
 * ExecuteTestcase captures messages after a coil remove and replace. ValidateSubTest narrows
 * assertions to the last execution and QI messages to those after the HPM request, then grades
 * three results: Vrect just before the first signal strength packet against a coil-position limit,
 * operating frequency against 127.5–128.5 kHz, and whether a configuration packet gets a NAK. TR_1
 * must run first because it supplies the messages TR_2 needs.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Digital_Ping
{	
	public class MPP_PTX_POW_Digital_Ping_128_HPM : TCExecutionAbstract
	{
		public override void PreExecutionCheck ()
		{
			
		}
		
		public override bool PreValidationCheck ()
		{
			return true;
		}
		
		public override bool ExecuteTestcase ()
		{
			bool retVal =  false;
			ObjComm.Start_Service(testCase.TestId);
			
			if (testCase.TestResultObject.m_IsSelected) {
				AppFrameWork.CoilType qa = CoilType.QA;
				ObjComm.startTestCase_MPP_25W(1, qa, MPP_TestCase_Phase_25W.PING);
				ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.UserRemoveCoil);
				ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.UserRePlaceCoil, qa);
				ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);

				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_PING_128, qa));
			}
			ObjComm.Stop_Service(testCase.TestId);
			return retVal;
		}
		
		public override bool ValidateTest ()
		{
			bool retVal = false;	
			
			if (qIvalidationhelpers.Count > 0) {
				ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
			}
			else
			{
			  testCase.TestResultObject.UpdateTestResult(TestResult.INCON);
			  testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
			}
			return retVal;
		}
		
		public override bool ValidateSubTest (QITestResult testobj,QIvalidationhelper QiPktData)
		{

            // All three results are added to testobj in the finally block, so every subtest is
            // attached even if a later step throws.
            QITestResult itest1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " :Measure Vrect ping128 HPM", 1);
            QITestResult itest2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " :Measure fop", 2);
            QITestResult itest3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " :Verify configuration response", 3);

            try
            {
                List<AssersionMsg> filteredAssersions = ObjComm.obj_MPPhelper.GetLastExecutionAssertions(QiPktData.FWassersionMsgs);
				List<QIMsg> filteredQI = ObjComm.obj_MPPhelper.FilterMessagesAfterHPMRequest(itest1,QiPktData.QIPhaseControl);

                // Its out parameters give validateTR_2 the ping and signal-strength messages it
                // anchors the fop search on.
                ValidateTR_1(itest1, filteredAssersions, filteredQI, out QIMsg ping_detected, out QIMsg signalStrength);

                validateTR_2(itest2, ping_detected, signalStrength, QiPktData.FWassersionMsgs, filteredQI);

                // TR_3 needs a non-empty assertion list and at least one post-HPM QI message,
                // whose first start time bounds the configuration search; otherwise it is INCON.
                if(filteredAssersions?.Count > 0 && filteredQI.Count > 0)
                    validateTR_3(itest3, QiPktData.qIMsgs,filteredQI.FirstOrDefault().dStartTime);
                else
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.INCON, "No Ping Phase observed after the HPM request sequence");
            }
            catch (Exception ex)
            {
                // The exception is logged under this method's name and swallowed; the finally
                // block still attaches the results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                testobj.AddTest(new List<QITestResult> { itest1, itest2, itest3 });
            }
            
            
		   return false;
		}

        /// <summary>
        /// Checks run in order: no assertions means the coil was not placed, then a missing qHBPE2
        /// ping, then a missing qSSPP signal-strength packet, each INCON. Vrect is measured only
        /// when all are present.
        /// </summary>
        private void ValidateTR_1(QITestResult itest, List<AssersionMsg> assersion, List<QIMsg> qimsg, out QIMsg ping_detected, out QIMsg signalStrength)
        {
            ping_detected = null;
            signalStrength = null;
            if (assersion?.Count > 0)
            {
                ping_detected = qimsg.Find(x => x.msgType == MsgType.qHBPE2);
                signalStrength = qimsg.Find(x => x.msgType == MsgType.qSSPP);
            }

            if (assersion.Count == 0)
            {
                itest.UpdateTestResult(TestResult.INCON);
                itest.UpdateTestDesc("Coil not placed on PTx surface, Verify setup and rerun");       
            }
            else if (ping_detected == null)
            {
                itest.UpdateTestResult(TestResult.INCON);
                itest.UpdateTestDesc("128kHz ping not found");
            }
            else if (signalStrength == null)
            {
                itest.UpdateTestResult(TestResult.INCON);
                itest.UpdateTestDesc("TPR didn't initiate first data packet");
            }
            else
            {
                // Worked example: a signal strength packet at 1.000 s gives RtDataStartTime 0.989
                // s; the average runs from 0.9891 s for 2 ms, ending just before the packet.
                double RtDataStartTime = signalStrength.dStartTime - 11e-3;
                double measurement_time = 2e-3;
                // The limit depends on the coil position taken from the test case enum.
                var limit = VrectLimit(EnumHelper.GetCoilPositionFromEnum(testCase.TestCaseEnum));
                double avgVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, RtDataStartTime + 0.1e-3, measurement_time, "");

                // Both bounds are exclusive: for the inner position 8.3 V exactly fails and 9.5 V
                // passes. When VrectLimit returns (0, 0) no reading can pass.
                if (avgVrect >limit.LowerLimit && avgVrect <limit.UpperLimit)
                    itest.UpdateTestResult(TestResult.PASS);
                else
                    itest.UpdateTestResult(TestResult.FAIL);

                // The mapped window is RtDataStartTime to RtDataStartTime + 2 ms, without the 0.1
                // ms offset used for the average.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, signalStrength.GlobalPktIndex, RtDataStartTime, RtDataStartTime + measurement_time, string.Format("Measured Vrect_ping128_HPM is {0}V, Limit [{1}V ~ {2}V].", avgVrect.ToString("##.###"),limit.LowerLimit,limit.UpperLimit));

                // Stored in millivolts: 9.5 V is recorded as 9500 with the MILLI prefix.
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrect_ping128_HPM, RtDataStartTime.ToString(), avgVrect * 1000, Measurement_Unit.Volt, Measurement_Unit_Prefix.MILLI));
            }
          
        }
        /// <summary>
        /// Grades operating frequency from the full firmware assertion list rather than the
        /// filtered QI list.
        /// </summary>
        private void validateTR_2(QITestResult itest, QIMsg pingdetected,QIMsg signalStrength, List<AssersionMsg> assersion, List<QIMsg> qimsg)
        {
            AssersionMsg fop = null;
          
            if (pingdetected != null)
            {
               // Takes the last qFOPQ8 assertion at or before the signal strength packet, falling
               // back to the ping's start time when no signal strength packet was found.
               fop= assersion.FindLast(x => x.msgType == MsgType.qFOPQ8 && x.dStartTime <= (signalStrength?.dStartTime??pingdetected.dStartTime));
            }

            if (pingdetected == null)
            {
                itest.UpdateTestResult(TestResult.INCON);
                itest.UpdateTestDesc("128kHz ping not found");
            }
            else if (fop == null)
            {
                itest.UpdateTestResult(TestResult.INCON);
                itest.UpdateTestDesc("TPR unable to measure fop ");
            }
            else
            {
				// Rounding to 0.1 kHz comes before the strict comparison, so 128.46 kHz becomes
				// 128.5 and fails while 128.44 becomes 128.4 and passes.
				double fop_measured = Math.Round(fop.F_operatingFreq_kHz, 1);
				var testresult=( fop_measured > 127.5 && fop_measured < 128.5) ? TestResult.PASS : TestResult.FAIL;
				itest.UpdateTestResult(testresult);
			    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, fop, string.Format("Measured fop: {0}kHz and limit [127.5kHz ~ 128.5kHz].", fop_measured));
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.f_op, fop.dStartTime.ToString(), fop_measured, Measurement_Unit.Hz, Measurement_Unit_Prefix.KILLO));
            }
        }
        /// <summary>
        /// Finds the first Configuration message strictly after startTime in the full message list
        /// and asks the helper for its response. It passes only on a NAK; a missing packet or
        /// response is INCON, any other response FAIL.
        /// </summary>
        private void validateTR_3(QITestResult itest, List<QIMsg> mssgs, double startTime)
        {
            QIMsg response = null;
            var cfg = mssgs.Find(x => x.dStartTime > startTime&& x.msgType == MsgType.Configuration);
            if (cfg != null)
                response = ObjComm.obj_MPPhelper.GetQImessageResponse(mssgs, cfg,MsgDecodedEnum.NACK );
          
            if (cfg == null ) 
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.INCON, "Configuration packet not found, verify setup and rerun");
            else if (response == null)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest,TestResult.INCON, "Response for configuration packet not found",cfg);
            else
            {
				if (response.msgType != MsgType.NAK)
					ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, "TPR failed to receive NAK response to CFG packet during 128 HPM digital ping",response);
				else
					ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.PASS, "TPR receives NAK response to CFG packet during 128 HPM digital ping", response);
            }
            
        }
        /// <summary>
        /// Compares the position case-insensitively with the Inner and Outer enum descriptions and
        /// returns Vrect bounds in volts; any other position, or an exception, yields (0, 0).
        /// </summary>
        private (double LowerLimit,double UpperLimit) VrectLimit(string position)
        {
            try
            {
                string INNER = EnumHelper.GetEnumDescription(CoilPositionField.Inner, true);
                string OUTER = EnumHelper.GetEnumDescription(CoilPositionField.Outer, true);

                if (string.Equals(position, INNER, StringComparison.OrdinalIgnoreCase))
                {
                    return (8.3, 11.6);
                }
                else if (string.Equals(position, OUTER, StringComparison.OrdinalIgnoreCase))
                {
                    return (6.7, 10.9);
                } else
                    return (0, 0);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
                return (0, 0);
            }
        }
    }
}
