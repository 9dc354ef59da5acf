/*
 * Helpers for Qi compliance test validation that read captured traces, decide whether a test may
 * run, and generate random test inputs. Trace checks take QIvalidationhelper data, whose messages
 * carry an iMsgInd position and are grouped into QIPhaseControl phases. They either return
 * groupings of those messages or write a Suspect or FAIL result and a description into the
 * QITestResult passed in. The execution gate reads shared configuration from QIHelper and
 * AppController, and every random helper draws from the host-wide randomWithSeed generator,
 * building its values from a fixed pool, an exclusion list or a range. Most random helpers redraw
 * on a repeat to keep values distinct, so the requested count must not exceed what the pool or
 * range can supply. Small utilities cover coil constant lookups, rounding and truncating doubles,
 * and picking an e-load entry within a tolerance.
 */
using AppFrameWork;
using AppFrameWork.MOIConfiguration;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EnumHelper = AppFrameWork.EnumHelper;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR
{
        public partial class QI_Helper
        {
            #region Trace validation helpers
            /// <summary>
            /// Returns true when the check does not apply, or when the first helper's trace holds
            /// both a Digital_Ping and an ADT message. Otherwise it marks the test Suspect with a
            /// reason and returns false. Only qIvalidationhelpers[0] is examined. An exception is
            /// logged and yields false, because result starts false.
            /// </summary>
            public bool CheckPingInTrace_MPP(QITestResult testcase, List<QIvalidationhelper> qIvalidationhelpers)
            {
                bool result = false;
                try
                {
                    // The check runs only when at least one helper exists and GetSSCheckfromEnum
                    // is true for the ComplianceTestEnum that GetEnumBasedOnAttribute returns for
                    // this test name and the HandOffPhase_ReportedPowerControl attribute. An empty
                    // list or a false flag goes straight to the passing else branch.
                    if (qIvalidationhelpers.Count > 0 && EnumHelper.GetSSCheckfromEnum( ( EnumHelper.GetEnumBasedOnAttribute<ComplianceTestEnum>(testcase.TestName, TestCaseAttributes.HandOffPhase_ReportedPowerControl) )))
                    {
                        // Both sides are compared as int, so any msgType whose numeric value
                        // equals Digital_Ping counts as a ping.
                        if (qIvalidationhelpers[0].qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Digital_Ping) != null)
                        {
                            // Check for ADT in the trace
                            if (qIvalidationhelpers[0].qIMsgs.Find(x => x.msgType == MsgType.ADT) != null)                             
                                result = true;                                 
                            else                             
                            {
                                // Update the test result if we didnt find a ADT in the trace
                                testcase.UpdateTestDesc("Power Transmitter does not withstand Digital Ping");
                                // When the ADT is missing, the existing description is kept and
                                // the reason is appended to it. The no-ping path below may clear
                                // the description first.
                                testcase.UpdateTestResult(TestResult.Suspect);
                                result = false;
                            }
                        }
                        else
                        {
                            // if Unable to fetch thermomux data check is there dont update any values
                            if (testcase.TestDesc.Contains("Unable to get Thermomux Data"))
                                return true;

                            // A description already reporting missing Thermomux data has returned
                            // true just above, leaving the test untouched. Otherwise, unless the
                            // test already ended as Terminate, earlier text is discarded and the
                            // result reset to Suspect so the no-ping reason stands alone. A
                            // Terminate result keeps its text, and the reason is appended.
                            if(testcase.TestResult != TestResult.Terminate)
                            {
                                testcase.TestDesc = "";
                                testcase.TestResult = TestResult.Suspect;
                            }

                            //append to the existing message 
                            testcase.UpdateTestDesc("Power Transmitter does not initiate a Digital Ping");
                            testcase.UpdateTestResult(TestResult.Suspect);
                            result = false;
                        }
                    }
                    else
                    {
                        // Not applicable: either there is no helper data or there is no SS check
                        // for this test, so the trace is treated as passing.
                        result = true;
                    }
                }
                catch (Exception e)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e);
                }

                return result;
            }
          
            #endregion

            #region global validation helpers

            /// <summary>
            /// Check ssv data if it's required for qi execution
            /// </summary>
            public bool ValidateOptimumCoilCheckForExecution(QITestResult testcase = null)
            {
                bool result = false;
                Notals value = default;
                // Conditions are tried in order and the first match decides. QIAppmode is compared
                // with >=, so every mode at or after ReportingAndSSVCheckFrom231 in the enum's
                // numeric order skips the SSV check, but only while the host runs as QIRunTime.
                if (QIHelper.QIAppmode >= QIAppMode.ReportingAndSSVCheckFrom231 && FWAppObj.FWHost.AppMode == AppModule.QIRunTime)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "Skipping SSV check for V2.3.1 spec ver - runtime");
                    return true;
                }
                else  if ((QIHelper.QIAppmode == QIAppMode.QIVersion_1_3|| QIHelper.QIAppmode == QIAppMode.BasePowerTransfer_133|| QIHelper.QIAppmode == QIAppMode.Qi_1_4|| QIHelper.QIAppmode == QIAppMode.Qi_1_5) && ((AppController.projectConfiguration.TesterConfigurationModel.valmedex?.TryGetValue(ValmedexNumber.ValmedexFor850teslaCmputation, out value) ?? false) && value.isActive))
                {
                    // Reached only for the Qi 1.3, BasePowerTransfer_133, 1.4 or 1.5 modes, and
                    // only when the valmedex dictionary exists, holds the
                    // ValmedexFor850teslaCmputation key and that entry is active. A null
                    // dictionary makes the ?? false fall through to the next branch.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "As per Valmedex 240627-1 skipping SSV data for optimum coil check : runtime");
                    return true;
                }
                else if (AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable)
                {
                    // With optimum coil enabled, an empty position table returns false because
                    // result keeps its initial value. A non-empty table with a test case returns
                    // whether that coil type and position are recorded. A non-empty table without
                    // a test case returns true.
                    if (AppController.CoilOptimumPosition.Count > 0 && testcase != null)
                    {
                        // get the position from the positionType captured before entering state
                        string position = string.Empty;
                        // MPP runs resolve the position through the MPP helper. Every other app
                        // mode derives it from the coil position of the currently executing test
                        // enum.
                        if (FWAppObj.FWHost.AppMode == AppModule.MultiProtocolPowerTransfer)
                            position = CommonHelper.GetPositionInfo_MPP(CommonHelper.PresentExecuTestEnum);
                        else
                            position = EnumHelper.GetCoilPositionFromEnum(CommonHelper.PresentExecuTestEnum);

                        result = AppController.CoilOptimumPosition.CheckCoilOptimumPositionExists(testcase.TestCoilType, position);
                    }
                    else if (AppController.CoilOptimumPosition.Count > 0 && testcase == null) // to cover single coil checks
                        result = true;
                }
                else
                {
                    // Optimum coil checking is off, so execution is allowed.
                    result = true;
                }

                return result;
            }

            /// <summary>
            /// Builds a payload of distinct random bytes whose length depends on the header value.
            /// For example, 0x28 yields two bytes and 0xE5 yields 21. A header that appears in no
            /// group gets a count of 0 and returns an empty list.
            /// </summary>
            public List<byte> UpdatePayload(int header)
            {
                //update the payload required for each header
                List<byte> data = new List<byte>();
                int numberOfElementstobeIncorporated = 0;
                // Headers are matched against explicit lists rather than computed from their bits,
                // so a header missing from every list receives no payload bytes.
                if (header == 0x18 || header == 0x19 || header == 0x16 || header == 0x17 || header == 0x1A || header == 0x1B || header == 0x1C || header == 0x1D || header == 0x1E || header == 0x1F)
                    numberOfElementstobeIncorporated = 1;
                else if (header == 0x28 || header == 0x29 || header == 0x26 || header == 0x27 || header == 0x22)
                    numberOfElementstobeIncorporated = 2;
                else if (header == 0x38 || header == 0x36 || header == 0x37)
                    numberOfElementstobeIncorporated = 3;
                else if (header == 0x48 || header == 0x46 || header == 0x47)
                    numberOfElementstobeIncorporated = 4;
                else if (header == 0x58 || header == 0x56 || header == 0x57)
                    numberOfElementstobeIncorporated = 5;
                else if (header == 0x68 || header == 0x66 || header == 0x67)
                    numberOfElementstobeIncorporated = 6;
                else if (header == 0x78 || header == 0x76 || header == 0x77)
                    numberOfElementstobeIncorporated = 7;
                else if (header == 0x81 || header == 0x84)
                    numberOfElementstobeIncorporated = 8;
                else if (header == 0xA4)
                    numberOfElementstobeIncorporated = 12;
                else if (header == 0xC4)
                    numberOfElementstobeIncorporated = 16;
                else if (header == 0xE2)
                    numberOfElementstobeIncorporated = 20;
                else if (header == 0xE4 || header == 0xE5 || header == 0xE6 || header == 0xE7)
                    numberOfElementstobeIncorporated = 21;
                else if (header == 0xE8 || header == 0xE9 || header == 0xEA || header == 0xEB)
                    numberOfElementstobeIncorporated = 22;
                else if (header == 0xEC || header == 0xED || header == 0xEE || header == 0xEF)
                    numberOfElementstobeIncorporated = 23;
                else if (header == 0xF0 || header == 0xF1 || header == 0xF2)
                    numberOfElementstobeIncorporated = 24;

                // A repeated byte decrements count so that slot is drawn again, which keeps every
                // byte in the list distinct. The loop can finish only while the requested length
                // stays within the distinct values the draw range can produce; the largest length
                // here is 24.
                for (int count = 0; count < numberOfElementstobeIncorporated; count++)
                {
                    // Draws come from the host-wide randomWithSeed generator that the other random
                    // helpers in this class also use.
                    int number = FWAppObj.FWHost.randomWithSeed.Next(0, 255);
                    if (data.Contains((byte)number))
                        count--;
                    else
                        data.Add((byte)number);
                }

                return data;
            }

            /// <summary>
            /// By using this we can return the list of packets till a particular index 
            /// </summary>
            /// <param name="qIMsgs">Input packet table </param>
            /// <param name="index">Starting index </param>
            /// <param name="elementstobeinlist">No:of elements to be in the results list </param>
            /// <returns></returns>
            public List<QIMsg> GetListofPacketsFromaIndex(List<QIMsg> qIMsgs, double index, int elementstobeinlist)
            {
                // Collects, in list order, the first elementstobeinlist messages whose iMsgInd is
                // strictly greater than index; messages at or below index are skipped. Example:
                // indices 9, 11, 12, 13 with index 10 and count 2 give the messages at 11 and 12.
                List<QIMsg> result = new List<QIMsg>();

                for (int i = 0; i < qIMsgs.Count; i++)
                {
                    if (qIMsgs[i].iMsgInd > index)
                    {
                        // For a non-negative count the do-while body runs once per matching
                        // message, because after the decrement the count is no longer below zero.
                        // A count of 0 returns an empty list at the first match.
                        do
                        {
                            if (elementstobeinlist == 0)
                                return result;

                            result.Add(qIMsgs[i]);
                            elementstobeinlist--;

                        } while (elementstobeinlist < 0);

                    }
                }
                // When fewer messages than requested lie after index, all of them are returned.
                return result;
            }

            /// <summary>
            /// return the coil Q factor value for the given coil type 
            /// </summary>
            /// <param name="coil"></param>
            /// <returns></returns>
            public double updateCoilQFactor(CoilType coil)
            {
                // Lookup with a fallback: any coil type not listed returns 20. For example, Coil_V
                // gives 40.5 and Coil3 gives 141.5.
                double result = 20;
                if (coil == CoilType.Coil3)
                    result = 141.5;
                else if (coil == CoilType.CoilC)
                    result = 156.153;
                else if (coil == CoilType.Coil_P)
                    result = 165.37;
                else if (coil == CoilType.Coil_L)
                    result = 148.96;
                else if (coil == CoilType.Coil_N)
                    result = 126;
                else if (coil == CoilType.Coil_Q)
                    result = 132;
                else if (coil == CoilType.Coil_U)
                    result = 106;
                else if (coil == CoilType.Coil_V)
                    result = 40.5;

                return result;
            }

            /// <summary>
            /// return the coil Resonence frequency value for the given coil type 
            /// </summary>
            /// <param name="coil"></param>
            /// <returns></returns>
            public double updateCoilResonenseFreq(CoilType coil)
            {
                // Same lookup pattern as the Q factor table, with 90 returned for unlisted coils;
                // for example, Coil_L gives 128.
                double result = 90;
                if (coil == CoilType.Coil3)
                    result = 105;
                else if (coil == CoilType.CoilC)
                    result = 111;
                else if (coil == CoilType.Coil_P)
                    result = 104;
                else if (coil == CoilType.Coil_L)
                    result = 128;
                else if (coil == CoilType.Coil_N)
                    result = 93;
                else if (coil == CoilType.Coil_Q)
                    result = 127;
                else if (coil == CoilType.Coil_U)
                    result = 110;
                else if (coil == CoilType.Coil_V)
                    result = 115;

                return result;
            }
            public int nearestNumberToDouble(double D)
            {
                int result;
                // A fraction above 0.5 rounds up and anything else rounds down: 2.6 gives 3, while
                // 2.5 gives 2 because 0.5 is not greater than 0.5. The (int) cast truncates toward
                // zero, so for negative input the difference is never above 0.5 and Floor applies;
                // for example, -2.3 gives -3.
                if ((D - (int)D) > 0.5)
                    result = (int)Math.Ceiling(D);
                else
                    result = (int)Math.Floor(D);

                return result;
            }

            /// <summary>
            /// Truncates rather than rounds, by cutting the decimal part of the string form after
            /// the given number of digits. For example, 3.14159 with 2 gives 3.14, and 2.999 with 2
            /// gives 2.99.
            /// </summary>
            public double getUptoNvaluesInDouble(double num, int digits)
            {
                double result = -1;
                string[] timevalue = num.ToString().Split('.');
                string requiredValue = "";
                // A string with no '.' is parsed back from its whole-number part, and a fraction
                // already within digits is kept whole.
                if (timevalue.Length > 1)
                {
                    if (timevalue[1].Length > digits)
                        requiredValue = timevalue[0] + "." + timevalue[1].Substring(0, digits);
                    else
                        requiredValue = timevalue[0] + "." + timevalue[1];
                }
                else
                    requiredValue = timevalue[0];

                // The split on '.' relies on num.ToString() writing '.' as the decimal separator.
                // The initial -1 is always replaced by this parse.
                result = double.Parse(requiredValue);

                return result;
            }

            public void UpdateConsecutivePacketsDescription(QITestResult itest, List<QIMsg> ConnsecutivePktList)
            {
                // A null list leaves the test untouched. A non-null list must hold at least one
                // packet, because First() supplies the type whose description names the whole run.
                if (ConnsecutivePktList != null)
                {
                    string msgdesc = EnumHelper.GetEnumDescription(ConnsecutivePktList.First().msgType, true);
                    // One packet gets singular wording. Otherwise the count is inserted; for
                    // example, three packets give "Tester sent 3 consecutive ... packets."
                    if(ConnsecutivePktList.Count == 1)
                        itest.UpdateTestDesc($"Tester sent 1 {msgdesc} packet.");
                    else
                        itest.UpdateTestDesc($"Tester sent {ConnsecutivePktList.Count} consecutive {msgdesc} packets.");
                }
            }
            #endregion

            #region function oriented helper methods 
            /// <summary>
            /// Get random message type from prop headers in QI message types
            /// </summary>
            /// <param name="numofElementsTobeinList"></param>
            /// <returns></returns>
            public List<MsgType> getRandomPropPacket(int numofElementsTobeinList = 2)
            {
                // Pool of 13 message types. Each draw picks an index through Next(0, Count - 1),
                // and a type already chosen is redrawn, so the requested count must not exceed the
                // number of indexes that call can return.
                List<MsgType> QIProWord = new List<MsgType>() { MsgType.PRC, MsgType.PWC, MsgType.PNC, MsgType.PTC, MsgType.PFC, MsgType.RAD, MsgType.PJC, MsgType.PTI, MsgType.SBZ, MsgType.AFT, MsgType.UEA, MsgType.Extended_Identification, MsgType.ExtendedHeader };
                List<MsgType> result = new List<MsgType>();
                for (int i = 0; i < numofElementsTobeinList; i++)
                {
                    int randomvalue = FWAppObj.FWHost.randomWithSeed.Next(0, QIProWord.Count - 1);
                    if (result.Contains(QIProWord[randomvalue]))
                        i--;
                    else
                        result.Add(QIProWord[randomvalue]);
                }

                return result;
            }

            /// <summary>
            /// Get random message type from reserved header in QI message types
            /// </summary>
            /// <param name="numofElementsTobeinList"></param>
            /// <returns></returns>
            public List<MsgType> getRandomReservedPacket(int numofElementsTobeinList = 1)
            {
                // Same distinct-draw pattern over a pool of 15 reserved message types; the default
                // count is one.
                List<MsgType> QIProWord = new List<MsgType>() { MsgType.Auxiliary_Data_Control, MsgType.ACK_FFF4, MsgType.NCK_FFF5, MsgType.Power_Control_Hold_off,MsgType.RES235, MsgType.ReservedForFutureVersion, MsgType.NAT, MsgType.SBH, MsgType.Attach_FFFC, MsgType.Detach_FFFD, MsgType.DET_0f, MsgType.DCT_11, MsgType.EPT_13, MsgType.GET_19, MsgType.GTI_1a};
                List<MsgType> result = new List<MsgType>();
                for (int i = 0; i < numofElementsTobeinList; i++)
                {
                    int randomvalue = FWAppObj.FWHost.randomWithSeed.Next(0, QIProWord.Count - 1);
                    if (result.Contains(QIProWord[randomvalue]))
                        i--;
                    else
                        result.Add(QIProWord[randomvalue]);
                }

                return result;
            }

            /// <summary>
            /// Get random unused srq header 
            /// </summary>
            /// <param name="numofElementsTobeinList"></param>
            /// <param name="isReserved"></param>
            /// <returns></returns>
            public List<byte> getRandomSrqRequest(int numofElementsTobeinList, bool isReserved = false)
            {
                // isReserved selects the draw range 0x07 to 0xEF; otherwise the range is 0xF0 to
                // 0xFF. Values are cast to byte and kept distinct, so a repeat reruns the
                // iteration.
                List<byte> result = new List<byte>();
                for (int i = 0; i < numofElementsTobeinList; i++)
                {
                    int randomvalue = 0;
                    // The upper range spans at most 16 values, so a request larger than the
                    // distinct values it yields keeps redrawing.
                    if (isReserved)
                        randomvalue = (byte)FWAppObj.FWHost.randomWithSeed.Next(0x07, 0xEF);
                    else
                        randomvalue = (byte)FWAppObj.FWHost.randomWithSeed.Next(0xF0, 0xFF);

                    if (result.Contains((byte)randomvalue))
                        i--;
                    else
                        result.Add((byte)randomvalue);
                }

                return result;
            }

            /// <summary>
            /// Get random GRQ request 
            /// </summary>
            /// <param name="numofElementsTobeinList"></param>
            /// <returns></returns>
            public List<byte> getGrqProps(int numofElementsTobeinList)
            {
                List<byte> result = new List<byte>();
                // Pool of nine fixed bytes. The output is a distinct random subset of the pool, in
                // draw order.
                List<byte> QIProWord = new List<byte>() { 0x1F, 0x2E, 0x2F, 0x3F, 0x4F, 0x5F, 0x6F, 0x7F, 0x8F };
                for (int i = 0; i < numofElementsTobeinList; i++)
                {
                    int randomvalue = FWAppObj.FWHost.randomWithSeed.Next(0, QIProWord.Count - 1);
                    if (result.Contains(QIProWord[randomvalue]))
                        i--;
                    else
                        result.Add(QIProWord[randomvalue]);
                }
                return result;
            }

            /// <summary>
            /// Get random header with in range and exclude given list 
            /// </summary>
            /// <param name="numofElementsTobeinList"></param>
            /// <returns></returns>
            public List<byte> getReservedPowerTransmitterPackets(int numofElementsTobeinList)
            {
                List<byte> result = new List<byte>();
                // This is an exclusion list, not a pool: any of these 29 bytes that is drawn is
                // rejected and redrawn, as is a repeat. The result is distinct bytes outside these
                // values.
                List<byte> QIProWord = new List<byte>()
                {
                        //Props
                        0x00,0x16,0x17,0x1E, 0x1F, 0x25, 0x26, 0x27, 0x2E, 0x2F, 0x30, 0x31, 0x32, 0x36, 0x37, 0x3F, 0x46, 0x47, 0x4F, 0x56, 0x57, 0x5F, 0x66, 0x67, 0x6F, 0x76, 0x77, 0x7F,
                        //Other
                        0x8F };
                for (int i = 0; i < numofElementsTobeinList; i++)
                {
                    // The draw is cast straight to byte. Both rejection checks below decrement i,
                    // so the same slot is filled again.
                    byte decValue = (byte)FWAppObj.FWHost.randomWithSeed.Next(0x0, 0xFF);


                    if (QIProWord.Contains(decValue))
                        i--;
                    else if (result.Contains(decValue))
                        i--;
                    else
                        result.Add(decValue);
                }
                return result;
            }

            /// <summary>
            /// Get random header in "EPT" state
            /// </summary>
            /// <returns></returns>
            public byte getEPTRandomPayload()
            {
                // 0xFF is returned when no acceptable byte turns up within the attempts below.
                byte decValue = 0xFF;
                List<byte> QIProWord = new List<byte>()
                {
                        0x00,0x01,0x02,0x03,0x04,0x05,0x06,0x08,0x09,0x0A,0x0B,0x0C,0x0D,0x0E
                };
                // At most 15 draws are made, and the first byte outside the 14-value list is
                // returned at once. For example, if all 15 draws land on listed values such as
                // 0x03 or 0x0A, the result stays 0xFF. 0x07 is not listed, so it can be returned.
                int numofIterations = 0xF;

                while (numofIterations > 0)
                {
                    byte rndValue = (byte)FWAppObj.FWHost.randomWithSeed.Next(0x0, 0xFF);
                    if (!QIProWord.Contains(rndValue))
                    {
                        decValue = rndValue;
                        break;
                    }
                    numofIterations--;
                }

                return decValue;
            }

            /// <summary>
            /// Get any random data between 0 to 255
            /// </summary>
            /// <param name="numofElementsTobeinList"></param>
            /// <returns></returns>
            public List<byte> getrandomData(int numofElementsTobeinList)
            {
                List<byte> result = new List<byte>();
                for (int i = 0; i < numofElementsTobeinList; i++)
                {
                    // Distinct bytes from Next(0, 255). The count must fit within the distinct
                    // values that range yields, or the redraw loop keeps going.
                    int randomvalue = FWAppObj.FWHost.randomWithSeed.Next(0, 255);
                    if (result.Contains((byte)randomvalue))
                        i--;
                    else
                        result.Add((byte)randomvalue);
                }

                return result;
            }

            /// <summary>
            /// Get any random data between 0x11 to 0xFF
            /// </summary>
            /// <param name="numofElementsTobeinList"></param>
            /// <returns></returns>
            public List<byte> getrandomData_nonzero(int numofElementsTobeinList)
            {
                List<byte> result = new List<byte>();
                for (int i = 0; i < numofElementsTobeinList; i++)
                {
                    // The lower bound 0x11 keeps every byte at or above 17, so 0x00 through 0x10
                    // never appear; bytes are kept distinct as above.
                    int randomvalue = FWAppObj.FWHost.randomWithSeed.Next(0x11, 0xFF);
                    if (result.Contains((byte)randomvalue))
                        i--;
                    else
                        result.Add((byte)randomvalue);
                }

                return result;
            }

            /// <summary>
            /// Get random ADC reserved header not in given exclusion list 
            /// </summary>
            /// <returns></returns>
            public List<byte> getrandomADCReserved(int numofelements)
            {
                List<byte> result = new List<byte>();
                // Within the draw range 0 to 31 this list leaves 0x01, 0x03, 0x04 and 0x06 through
                // 0x0F as the only possible results.
                List<byte> unsupportedList = new List<byte>() { 0x00, 0x02, 0x05, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18, 0x19, 0x1A, 0x1B, 0x1C, 0x1D, 0x1E, 0x1F };

                for (int i = 0; i < numofelements; i++)
                {
                    int randonvalue = FWAppObj.FWHost.randomWithSeed.Next(0, 31);
                    // Only excluded values are redrawn. Repeats are accepted, so unlike the
                    // helpers above, the result may contain the same byte more than once.
                    if (unsupportedList.Contains((byte)randonvalue))
                        i--;
                    else
                        result.Add((byte)randonvalue);
                }

                return result;
            }

            /// <summary>
            /// Get random header in given Sublist 
            /// </summary>
            /// <returns></returns>
            public List<byte> getrandomFromListOfBytes(int numberofelements, List<byte> unsupportedList)
            {
                List<byte> result = new List<byte>();

                for (int i = 0; i < numberofelements; i++)
                {
                    // unsupportedList is the source of values here. Each pick is an index into it,
                    // repeats are allowed, and the list itself is not modified.
                    int randonvalue = FWAppObj.FWHost.randomWithSeed.Next(0, unsupportedList.Count - 1);
                    result.Add(unsupportedList[randonvalue]);
                }

                return result;
            }



                       
            /// <summary>
            /// Returns the phase group of the given phase type holding the most messages
            /// </summary>
            /// <param name="qIvalidationhelper"></param>
            /// <param name="phase_Type"></param>
            /// <param name="type"></param>
            /// <returns></returns>
            public QIPhaseControl GetMaxPhaseMsgs(QIvalidationhelper qIvalidationhelper, Phase_Type phase_Type, MsgType type = MsgType.All_others)
            {
                // The new QIPhaseControl is both the starting maximum and the return value when no
                // phase qualifies, so callers receive this object rather than null.
                QIPhaseControl qIPhaseMessagesMax = new QIPhaseControl();
                List<QIPhaseControl> qIMsgPhase = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == phase_Type);
                foreach (QIPhaseControl qIMsgs_ in qIMsgPhase)
                {
                    // MsgType.All_others means no filter. Any other type limits candidates to
                    // phases containing at least one message of that type. The strict > keeps the
                    // earliest phase on ties.
                    if (type != MsgType.All_others)
                    {
                        if (qIMsgs_.qIMsgs.Find(x => x.msgType == type) != null)
                            if (qIMsgs_.qIMsgs.Count > qIPhaseMessagesMax.qIMsgs.Count)
                                qIPhaseMessagesMax = qIMsgs_;
                    }
                    else
                    {
                        if (qIMsgs_.qIMsgs.Count > qIPhaseMessagesMax.qIMsgs.Count)
                            qIPhaseMessagesMax = qIMsgs_;
                    }
                }

                return qIPhaseMessagesMax;
            }

            /// <summary>
            /// Will return the attachtoshutdown group and Maxgroup
            /// </summary>
            /// <param name="qIvalidationhelper"></param>
            /// <param name="MaxMessages"></param>
            /// <returns></returns>
            public List<List<QIMsg>> GetAttachToShutdownGroups(QIvalidationhelper qIvalidationhelper, out List<QIMsg> MaxMessages)
            {
                // Walks phases in order and concatenates their messages into one group, closing
                // the group after each XprnSWDN phase, whose own messages are included. For
                // example, phases A, B, XprnSWDN, C give [A+B+XprnSWDN] and [C].
                List<List<QIMsg>> qimasgL = new List<List<QIMsg>>();
                MaxMessages = new List<QIMsg>();
                try
                {
                    List<QIMsg> qi = new List<QIMsg>();
                    foreach (QIPhaseControl qIPhaseControl in qIvalidationhelper.QIPhaseControl)
                    {
                        if (qIPhaseControl.PhaseType == Phase_Type.XprnSWDN)
                        {
                            qi.AddRange(qIPhaseControl.qIMsgs);
                            qimasgL.Add(qi);
                            qi = new List<QIMsg>();
                        }
                        else
                        {
                            qi.AddRange(qIPhaseControl.qIMsgs);
                        }
                    }

                    // Messages after the last XprnSWDN phase form a final group that has no
                    // closing phase.
                    if (qi.Count > 0)
                        qimasgL.Add(qi);

                    // MaxMessages becomes the largest group, the first one on ties, and is the
                    // same list object held in the returned collection. With no groups it stays
                    // the empty list created above.
                    foreach (List<QIMsg> qIPhaseControl in qimasgL)
                        if (qIPhaseControl.Count > MaxMessages.Count)
                            MaxMessages = qIPhaseControl;
                }
                catch (Exception e)
                {
                    // On failure, the groups built so far are still returned.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetAttachToShutdownGroups" + e);
                }

                return qimasgL;
            }

            /// <summary>
            /// Will return the attachtoshutdown groups in case of reuired Extended attach state 
            /// </summary>
            /// <param name="listQImsgs"></param>
            /// <returns></returns>
            public List<List<QIMsg>> GetAttachToShutdownGroups(List<QIMsg> listQImsgs)
            {
                // Keeps only runs that start at an ATT_30 message and end at the next SDT_2e, both
                // included; messages outside such runs are dropped. For example, types X, ATT_30,
                // Y, SDT_2e, Z give one group [ATT_30, Y, SDT_2e].
                List<List<QIMsg>> qimasgL = new List<List<QIMsg>>();
                List<QIMsg> qi = new List<QIMsg>();
                bool until_shutdown = false;
                for (int iterate = 0; iterate < listQImsgs.Count;iterate++)
                {
                    // A further ATT_30 before the SDT_2e does not start a new group; it is
                    // appended to the open one.
                    if (listQImsgs[iterate].msgType == MsgType.ATT_30)                                       
                        until_shutdown = true;
                    

                    if (until_shutdown)                    
                        qi.Add(listQImsgs[iterate]);
                    
                    // An SDT_2e with no open run still adds the current empty list as a group. A
                    // run that never reaches an SDT_2e is not added.
                    if(listQImsgs[iterate].msgType == MsgType.SDT_2e)
                    {
                        until_shutdown = false;
                        qimasgL.Add(qi);
                        qi = new List<QIMsg>();
                    }
                }
                return qimasgL;
            }

            /// <summary>
            /// Update the status in case of no valid or invalid detach
            /// </summary>
            /// <param name="qIvalidationhelper"></param>
            public bool UpdateResultIncaseOfNoDetach(QIvalidationhelper qIvalidationhelper, MsgType illegalPkt, out bool noillegalpkt, MsgDecodedEnum decodedEn = MsgDecodedEnum.UnableToDecode, int paramVal = -1)
            {
                try
                {
                    // The method acts only when a faulty Test_Stop assertion exists; msgType is
                    // compared as int against the MsgDecodedEnum value. Without such an assertion,
                    // noillegalpkt is false and false is returned.
                    AssersionMsg teststop = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgDecodedEnum.Test_Stop && x.testStatus == TestStatus.Faulty);
                    if (teststop != null)
                    {
                        //need to identify if illegal packet sent before test stop
                        QIMsg illegalpktbeforeTeststop = null;

                        // Search order for the last offending message before the stop: by decoded
                        // command and params1 when both are given, then by decoded command alone.
                        // Otherwise it tries undecoded messages, then messages of the raw
                        // illegalPkt type, and both of these searches only consider indexes above
                        // 15.
                        if (decodedEn != MsgDecodedEnum.UnableToDecode && paramVal != -1)
                            illegalpktbeforeTeststop = qIvalidationhelper.qIMsgs.FindLast(x => x.iMsgInd < teststop.iMsgInd && x.decodedCommandId == decodedEn && x.params1 == paramVal);
                        else if (decodedEn != MsgDecodedEnum.UnableToDecode)
                            illegalpktbeforeTeststop = qIvalidationhelper.qIMsgs.FindLast(x => x.iMsgInd < teststop.iMsgInd && x.decodedCommandId == decodedEn);
                        else
                        {
                            illegalpktbeforeTeststop = qIvalidationhelper.qIMsgs.FindLast(x => x.iMsgInd < teststop.iMsgInd && x.iMsgInd > 15 && x.decodedCommandId == decodedEn);
                            if (illegalpktbeforeTeststop == null)
                                illegalpktbeforeTeststop = qIvalidationhelper.qIMsgs.FindLast(x => x.iMsgInd < teststop.iMsgInd && (int)x.msgType == (int)illegalPkt && x.iMsgInd > 15);
                        }

                        if (illegalpktbeforeTeststop != null)
                        {
                            // A detach counts only if it comes after the offending message. It may
                            // be decoded as Detach with params1 equal to 0, or received as the raw
                            // Detach_FFFD type, and finding either returns true.
                            QIMsg ValidDetach = qIvalidationhelper.qIMsgs.Find(x => x.iMsgInd > illegalpktbeforeTeststop.iMsgInd && x.decodedCommandId == MsgDecodedEnum.Detach && x.params1 == 0);
                            QIMsg invalidDetach = qIvalidationhelper.qIMsgs.Find(x => x.iMsgInd > illegalpktbeforeTeststop.iMsgInd && x.msgType == MsgType.Detach_FFFD);

                            if (ValidDetach != null || invalidDetach != null)
                            {
                                noillegalpkt = false;
                                return true;
                            }
                            else
                            {
                                noillegalpkt = false;
                                return false;
                            }
                        }
                        else
                        {
                            // With no offending message, noillegalpkt is set to true and execution
                            // falls through to the final return false.
                            noillegalpkt = true;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "No illegal packet before test stop");
                        }
                    }
                    else
                    {
                        noillegalpkt = false;
                    }

                }
                catch (Exception e)
                {
                    // Any exception reports neither an illegal packet nor a detach.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e);
                    noillegalpkt = false;
                    return false;
                }

                // True is returned only from the branch where a detach follows the offending
                // message.
                return false;
            }

            /// <summary>
            /// Method will take list of Eload values main list and tolernace values and returns the Eload item we need to compare 
            /// </summary>
            /// <param name="mainList"></param>
            /// <param name="expectedLoad"></param>
            /// <param name="tol"></param>
            /// <returns></returns>
            public AssersionMsg getEloadValue(List<AssersionMsg> mainList, double expectedLoad, int tol = -1)
            {
                AssersionMsg result = null;
                // A tol of -1 means exact equality, and the first match wins; the result is null
                // when nothing matches.
                if (tol == -1)
                    result = mainList.Find(x => x.EloadValue == expectedLoad);
                else
                {
                    // The bounds form an open interval of tol percent around expectedLoad. For
                    // example, 2.0 with tol 10 gives 1.8 and 2.2, and an entry must lie strictly
                    // between them, so exactly 1.8 is rejected. The first entry in list order
                    // inside the interval is returned.
                    double requiredminLoad = expectedLoad - ((expectedLoad * tol) / 100);
                    double requiredmaxLoad = expectedLoad + ((expectedLoad * tol) / 100);

                    foreach (AssersionMsg assersion in mainList)
                    {
                        if (assersion.EloadValue > requiredminLoad && assersion.EloadValue < requiredmaxLoad)
                        {
                            result = assersion;
                            break;
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Logic added for QI 1.4
            /// Validates the certificate field data and filters it before updating the result for each failed test case
            /// </summary>
            /// <param name="qITest"></param>
            /// <param name="manCert"></param>
            /// <param name="productCert"></param>
            /// <param name="checkElements"></param>
            public void validateAuthenticationCertificateFields(QITestResult qITest, ManufacturerCACert manCert = null, ProductCACert productCert = null, List<MsgDecodedEnum> checkElements = null)
            {
                // Only productCert is read; with it null, nothing changes. Field errors count only
                // for fields named in checkElements, so a null or empty checkElements skips the
                // field checks but still applies the certificate-level message.
                if(productCert != null)
                {
                    List<CertificateFieldElement> certificateFieldElements = filterErrorListBasedOnTestCaseRequirement(productCert.certificateFields, checkElements);
                    // Each remaining field error marks the test FAIL and appends its message
                    // without decimal rounding, giving one entry per field.
                    certificateFieldElements = certificateFieldElements.FindAll(x => x.ErrorMessage != string.Empty);
                    foreach(CertificateFieldElement error in certificateFieldElements)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        if (error.ErrorMessage != string.Empty)
                            qITest.UpdateTestDescWithoutDecimalRounding(error.ErrorMessage ?? string.Empty);
                    }
                    // Update error message if the length exceeds the maximum limit for that particular field
                    if (productCert.ErrorMessage != string.Empty)
                    {
                        // The certificate-level message is handled after the field messages, so it
                        // is appended last.
                        qITest.UpdateTestResult(TestResult.FAIL);
                        if (productCert.ErrorMessage != string.Empty)
                            qITest.UpdateTestDescWithoutDecimalRounding(productCert.ErrorMessage ?? string.Empty);
                    }
                }
            }

            /// <summary>
            /// Logic Added for QI 1.4
            /// Filter's the error list based on the test case requirements
            /// </summary>
            /// <param name="certificateFields"></param>
            /// <param name="filedNames"></param>
            public List<CertificateFieldElement> filterErrorListBasedOnTestCaseRequirement(List<CertificateFieldElement> certificateFields, List<MsgDecodedEnum> filedNames)
            {
                List<CertificateFieldElement> filteredObjects = new List<CertificateFieldElement>();
                // Returns a new empty list when either input is null or empty. Otherwise it
                // returns the fields whose FieldName appears in filedNames, in their original
                // order.
                if(certificateFields?.Count > 0 && filedNames?.Count > 0)
                {
                    filteredObjects = certificateFields.Where(x => filedNames.Contains(x.FieldName)).ToList();
                }
                return filteredObjects;
            }
            #endregion function oriented helper methods
        }
}
