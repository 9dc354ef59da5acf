/*
 * Runs the CR_1206 MPP test case, gated on the Valmedex_1206 entry, and grades the capture for the
 * configuration ping pattern and for power loss accounting timing. ExecuteTestcase picks a major
 * version, minor version and PRMC value for the current subtest from valuesInIDPackets and loads
 * them into the tester before the coil is removed and placed, then stores the capture as a
 * QIvalidationhelper. ValidateTest grades the first stored helper through ValidateSubTest. When
 * nothing was stored, it checks the valmedex again to choose between INCMPLT and NACCPTBL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using LordeLix;
using AppFrameWork;
using System.CodeDom;

using PelvoTec;
using System.Windows.Forms;
using Newtonsoft.Json;
using TelroTra;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.CR_1206
{
    public class MPP_PTX_CPX_PNG_VMC_MPP : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {


        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            Notals valmedexDetails = default;
            // Runs only when the valmedex entry exists and is active; a null valmedex map counts as
            // inactive through the null-conditional and the false fallback.
            if ((QIHelper.qIConfiguration.valmedex?.TryGetValue(ValmedexNumber.Valmedex_1206, out valmedexDetails) ?? false) && valmedexDetails.isActive)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 100);
                
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType CoilType = CoilType.HMFG;

                    ObjComm.startTestCase_MPP(1, CoilType, MPP_TestCase_Phase.TC20, true, true, null);

                    // The subtest number taken from the test case enum picks the version pair;
                    // only the first entry of the returned list is applied to the tester.
                    var InvalidValues = valuesInIDPackets((int)EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                    if (InvalidValues.Count > 0)
                    {
                        // The values are loaded into the tester before the coil is removed and
                        // placed, so they are in effect for the capture that follows.
                        ObjComm.objTester.ObjTesterAPI.configureMajor_MinorVersion(InvalidValues[0].MajorVersion, InvalidValues[0].MinorVersion);
                        ObjComm.objTester.ObjTesterAPI.configurePRMC(InvalidValues[0].PRMode_Cap_Guart);
                    }

                    ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.NONE, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Place, CoilType);

                    //Wait for Capture i.e. 10 valid status messages
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                    ////Update Results
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType));
                }

                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // Nothing is captured on this path, so ValidateTest finds no helper, sees the
                // valmedex still off and records NACCPTBL.
                FWAppObj.FWHost.ShowMessage(EnumHelper.GetEnumDescription(ValmedexNumber.Valmedex_1206) + " configuration is disabled. Enable the checkbox to execute this test case.");
            }
            return retValue;
        }

        public override bool ValidateTest()
        {
            bool retValue = false;

            // An empty helper list means either capture did not happen or the valmedex was off, so
            // the valmedex check is repeated to tell INCMPLT apart from NACCPTBL.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                Notals valmedexDetails = default;
                if ((QIHelper.qIConfiguration.valmedex?.TryGetValue(ValmedexNumber.Valmedex_1206, out valmedexDetails) ?? false) && valmedexDetails.isActive)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCMPLT);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NACCPTBL);
                    testCase.TestResultObject.UpdateTestDesc(EnumHelper.GetEnumDescription(ValmedexNumber.Valmedex_1206) + " configuration is disabled. Enable the checkbox to execute this test case.");
                }
            }
            return retValue;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retValue = false;
            try
            {
                var Test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FSK MPP Pattern for configuration packet ", 1);
                var Test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify 360K Power transfer phase", 2);
                var Test3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PLA Packet received within 3 seconds of the 360K Digital Ping.");


                var Id_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.IDandCfg, 0, 0, MsgType.Identification);
                if (Id_phase != null)
                {
                    // Within the first ID phase, this checks the Configuration packet with Ping
                    // value 0 and its MPP_ACK response pattern, writing the outcome into Test1,
                    // which is added whatever result it holds.
                    ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(Test1, Id_phase, MsgType.Configuration, MsgDecodedEnum.Ping, 0, MsgType.MPP_ACK, false, false);
                    testobj.AddTest(Test1, true);

                    // The power transfer phase must come after the ID phase and must hold an
                    // Extended_Control_Error message.
                    var pt_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, Id_phase.index, 0, MsgType.Extended_Control_Error);

                    if (pt_phase != null)
                    {
                        //PLA Msg to be sent in after the PT phase is initiated.
                        if (pt_phase.qIMsgs.Find(QIMsg=>QIMsg.msgType==(MsgType.Power_Loss_Accounting))!=null)
                        {
                            // Test3 is graded only when the power transfer phase holds a
                            // Power_Loss_Accounting packet. The reference ping comes from the
                            // latest calibration phase that contains a Ping and lies strictly
                            // between the ID phase and the power transfer phase.
                            var preDigipolaPhase = QIPktData.QIPhaseControl.FindLast(x => x.index > Id_phase.index && x.PhaseType == Phase_Type.Calibration_Phase && x.qIMsgs.Any(y => y.msgType == MsgType.Ping) && x.index<pt_phase.index);
                            if (preDigipolaPhase != null)
                            {
                                var pingRPP = preDigipolaPhase.qIMsgs.Find(x => x.msgType == MsgType.Ping);
                                var pingPLA = pt_phase.qIMsgs.Find(x => x.msgType == MsgType.Power_Loss_Accounting);
                                // The gap is the difference of the two start times and passes at 3
                                // or less: a ping at 10.2 and a PLA at 12.9 give 2.7 and PASS,
                                // while a PLA at 13.5 gives 3.3 and FAIL. The description text
                                // rounds the gap to three decimals.
                                Test3.UpdateTestResult((pingPLA.dStartTime - pingRPP.dStartTime) <= 3 ? TestResult.PASS : TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test3, pingRPP.GlobalPktIndex, pingRPP.dStartTime, pingPLA.dStartTime, $"PLA Packet received within {Math.Round(pingPLA.dStartTime - pingRPP.dStartTime,3)} seconds of the 360K Digital Ping. Limit: [ <3 seconds]");
                            }
                            else
                            {
                                Test3.UpdateTestResult(TestResult.FAIL);
                                Test3.UpdateTestDesc("360K Ping phase was not found. Verify setup and rerun.");
                            }
                            testobj.AddTest(Test3, true);
                        }
                        else
                        {
                            Test2.UpdateTestResult(TestResult.FAIL);
                            Test2.UpdateTestDesc("360K Power transfer phase was not found. Verify setup and rerun.");
                            testobj.AddTest(Test2, true);
                        }

                    }
                    else
                    {
                        Test2.UpdateTestResult(TestResult.FAIL);
                        Test2.UpdateTestDesc("360K Power transfer phase was not found. Verify setup and rerun.");
                        testobj.AddTest(Test2, true);
                    }
                }
                else
                {
                    // With no ID phase, no subtest is added and the INCMPLT result goes on the
                    // case result object itself.
                    testobj.UpdateTestResult(TestResult.INCMPLT);
                    testobj.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return retValue;
        }

        /// <summary>
        /// Each case from 0 to 8 appends one tuple whose first byte becomes MajorVersion and whose
        /// second becomes MinorVersion; for example, case 5 gives (0x02, 0x03) and case 8 gives
        /// (0x0F, 0x0F). Cases 2 and 3 draw both bytes independently from 2 to 15, so the two can
        /// match. Every tuple shares the one random PRMode_Cap_Guart value drawn from 1 to 65534.
        /// </summary>
        public List<(byte MajorVersion, byte MinorVersion, ushort PRMode_Cap_Guart)> valuesInIDPackets(int testCaseID)
        {
            List<(byte MajorVersion, byte MinorVersion, ushort PRMode_Cap_Guart)> retValue = new();
            Random random = new();
            ushort Pinning_Cap_Guart = randomValue(random, 1, 65534);
            byte min = 0, max = 0;
            switch (testCaseID)
            {
                case 0:
                    min = 0x02;
                    max = 0x00;
                    break;
                case 1:
                    min = 0x02;
                    max = 0x01;
                    break;
                case 2:
                case 3:
                    min = (byte)randomValue(random, 2, 15);
                    max = (byte)randomValue(random, 2, 15);
                    break;
                case 4:
                    min = 0x02;
                    max = 0x02;
                    break;
                case 5:
                    min = 0x02;
                    max = 0x03;
                    break;
                case 6:
                    min = 0x03;
                    max = 0x00;
                    break;
                case 7:
                    min = 0x03;
                    max = 0x01;
                    break;
                case 8:
                    min = 0x0F;
                    max = 0x0F;
                    break;
                default:
                    retValue.Add((min, max, Pinning_Cap_Guart));
                    break;
            }
            retValue.Add((min, max, Pinning_Cap_Guart));


            return retValue;
        }

        /// <summary>
        /// Draws a value from rangeFrom to rangeTo inclusive, drawing again until the value is none
        /// of the three excluded values 0x24, 0x10E and 0xCACA.
        /// </summary>
        public ushort randomValue(Random random, ushort rangeFrom, ushort rangeTo)
        {
            ushort randNumber;
            do
            {
                // Random.Next treats its upper bound as exclusive, so rangeTo + 1 makes rangeTo
                // itself reachable; the sum is computed as an int, so a rangeTo of 65535 gives
                // 65536 without wrapping.
                int x = random.Next(rangeFrom, rangeTo + 1);
                randNumber = (ushort)x;
            } while (randNumber == 0x24 || randNumber == 0x10E || randNumber == 0xCACA);
            return randNumber;
        }
    }
}
