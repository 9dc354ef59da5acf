/*
 * Static helpers that share state across a test run: popup flags per coil type, skip and stop
 * flags, a replacement test name, and the selected test case lists. AddQIMsg and AddAssersionMsg
 * turn packet and assertion events into ArrayList rows for the result log, and in the C3_TPT and
 * MPP_TPT modes each row gets one extra blank column. Test naming, position lookup and unit
 * suffixes depend on FWAppObj.FWHost.AppMode and the current DUT profile. The sorting helpers
 * rebuild their lists from SelectedTestCaseList, so they give useful output only after that list
 * is filled. enableChannelsForStartService reads the DMA flag set by enableDMAsDecoding, so the
 * flag must be set first to affect the channel list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using LordeLix;

namespace QiDataResultsModel
{
    public partial class CommonHelper
    {
        /// <summary>
        /// Capture index given to UpdateTestDesc; FREE_TEXT names no capture.
        /// </summary>
        public enum TestDescResultIndex { FREE_TEXT = -1 }
		#region Public Variables & properties

		/// <summary>
		/// A const value is copied into any code that references it, so changing it needs a rebuild
		/// of those callers.
		/// </summary>
		public const double GProjVersion = 2;


		public static DateTimeOffset captureStartTime;
		/// <summary>
		/// Reads and writes m_brivatraPlotcontrol directly, with no checks, so null can be stored.
		/// </summary>
		public static GRLplotHandler GRLplot
		{
			get { return m_brivatraPlotcontrol; }
			set { m_brivatraPlotcontrol = value; }
		}
		#endregion


		#region CommonHelper Methods

		public static MsgType GetMsgTypeFromByte(byte byteValue)
        {
            // Linear scan of the map that returns the MsgType paired with the first entry whose
            // byte matches. If several entries share a byte, the first one the enumeration yields
            // wins.
            return CompleteGRQPropMap.FirstOrDefault(kvp => kvp.Value.Item1 == byteValue).Value.Item2;
        }
        #region Function to default values for PopUp
        public static void DefaultValuesforPoPUp()
        {
            // Clearing first means coil types not set below have no entry at all afterwards, which
            // differs from a false entry for any caller that checks keys.
            PopUpRequired.Clear();
            PrevCoilType = CoilType.YL; //Set to undeined for first testcase
            PopUpRequired[CoilType.DL] = false;
            PopUpRequired[CoilType.XL] = false;
            PopUpRequired[CoilType.ML] = false;
            PopUpRequired[CoilType.JL] = false;
            PopUpRequired[CoilType.QL] = false;
            PopUpRequired[CoilType.I] = false;
            PopUpRequired[CoilType.H] = false;
            PopUpRequired[CoilType.J] = false;
            PopUpRequired[CoilType.R] = false;
            PopUpRequired[CoilType.E] = false;
            PopUpRequired[CoilType.B1Rev1] = false;
            PopUpRequired[CoilType.B2Rev1] = false;
            PopUpRequired[CoilType.D] = false;
            PopUpRequired[CoilType.T] = false;
            PopUpRequired[CoilType.M] = false;
            PopUpRequired[CoilType.F2] = false;
            PopUpRequired[CoilType.A5] = false;
            PopUpRequired[CoilType.DF_2] = false;
            PopUpRequired[CoilType.DF_3] = false;
            PopUpRequired[CoilType.A11] = false;
            PopUpRequired[CoilType.B1Rev2] = false;
            PopUpRequired[CoilType.W1] = false;
            PopUpRequired[CoilType.W2] = false;
            PopUpRequired[CoilType.Wattshare] = false;
            PopUpRequired[CoilType.MP_A1] = false;
            PopUpRequired[CoilType.MPP] = false;
        }
        #endregion

        #region QI Graph related

        #region Reset
        /// <summary>
        /// Clears the per-test flags and the override name. After this call, GetTestcaseShortName
        /// goes back to the enum's short name even in TPT modes.
        /// </summary>
        public static void Reset()
		{
			IsSkip_testCase = false;
			ForceStoptestCase = false;
			IsTestStopOrTestHaltRec = false;

			ReplaceTestName = "";
		}
		#endregion

		#region Compatibility Test related
		/// <summary>
		/// Returns the short name from the enum. In a TPT mode a non-empty ReplaceTestName
		/// overrides it.
		/// </summary>
		public static string GetTestcaseShortName(ComplianceTestEnum complianceTestEnum)
		{
			string testShortName = "";
			testShortName = EnumHelper.GetTestCaseShortNameFromEnum(complianceTestEnum);
			// The override needs both a non-empty ReplaceTestName and a TPT mode. For example,
			// ReplaceTestName "X" in GENERAL_TPR mode is ignored and the enum name is returned.
			if (!string.IsNullOrEmpty(ReplaceTestName) && ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)))
				testShortName = ReplaceTestName;


			return testShortName;
		}

		public static string GetTestCaseID(ComplianceTestEnum complianceTestEnum)
		{
			string TestId = "";
		 TestId = EnumHelper.GetTestCaseIDFromEnum(complianceTestEnum);


			return TestId;
		}
		/// <summary>
		/// testName is only compared against "QiSignalCapture", case-sensitively. Any other value
		/// is ignored and the name comes from the mode-specific helper instead.
		/// </summary>
		public static string GetTestShortName(string testName)
		{

			string testShortName = "";
			try
			{
				if (string.Equals(testName, "QiSignalCapture"))
				{
					testShortName = testName;
				}
				else
				{

					// TPT modes read the short name from ElteNor.QIHelper, and all other modes
					// read QIHelper.CurrentTestID. If the chosen source is empty or an exception
					// is thrown, the result stays "".
					if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
					{
						if (!string.IsNullOrEmpty(ElteNor.QIHelper.CurrentShortTestCaseName))
						{
							testShortName = ElteNor.QIHelper.CurrentShortTestCaseName;
						}
					}
					else
					{
						if (!string.IsNullOrEmpty(QIHelper.CurrentTestID))
						{
							testShortName = QIHelper.CurrentTestID;
						}
					}
				}



			}
			catch (Exception ex)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.error, StaticHelpers.GetCurrentClassMethodName(ex));
			}

			return testShortName;
		}
		#endregion


		#region Function UpdatePotentialLoadPower
		/// <summary>
		/// This function fetches the potential load power from ESDF.
		/// </summary>
		public static int UpdatePotentialLoadPower(out bool isEP)
        {
            // Assigned before the try so the out parameter has a value on every return path.
            isEP = false;
            try
            {
                // The EP value is used only when all three hold: the profile is one of the six
                // listed, ESDF EPP support is YES, and the mode is GENERAL_TPR. In every other
                // case the standard potential power loss field is read.
                if ((QIHelper._dutProfile == DutProfile.CTX_FINGERPRINT_L ||
                    QIHelper._dutProfile == DutProfile.EPP_MATRIX_L ||
                    QIHelper._dutProfile == DutProfile.HP_XTest ||
                    QIHelper._dutProfile == DutProfile.flipkart_I_Band ||
                    QIHelper._dutProfile == DutProfile.CL_iPhone ||
                    QIHelper._dutProfile == DutProfile.CL_Quavilor
                    ) && AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.ESDF_ProfileEPP_Support, ESDFComboBoxEntries.YES) == true
                    && FWAppObj.FWHost.AppMode == AppModule.GENERAL_TPR)
                {
                    var _PotentialLoadPower = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.ESDF_Potential_PowerLoss_EP, null);
                    isEP = true;
                    return _PotentialLoadPower;
                }
                else
                    return AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.ESDF_Potential_PowerLoss, null);
            }
            catch (Exception ex)
            {
                // Any exception from the ESDF reads is logged here, and the method returns 5 with
                // isEP false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.error, MethodBase.GetCurrentMethod().Name + ex);
                isEP = false;
                return 5;
            }
        }
        #endregion


        #region Function to add Qi packet in logger
        /// <summary>
        /// Builds one result-log row from a protocol packet. Column order is start time, stop time,
        /// packet ID, phase, header text, an extra blank column only in a TPT mode,
        /// modulation, then the preamble with its bytes. Log readers depend on this order.
        /// </summary>
        public static ArrayList AddQIMsg(iMsg imsg)
		{
			ArrayList A = new ArrayList();


			// The cast throws InvalidCastException if imsg is not a QIMsg.
			QIMsg msg = (QIMsg)imsg;


			double dStart = msg.dStartTime;
			double dStop = msg.dStopTime;

			//- Preamble
			string prmbl = string.Format("PC[{0}]: ", msg.PreambleCount);


			// Each byte is written as uppercase hex padded to two digits and separated by ", ".
			// For example, PreambleCount 11 with bytes 0x1 and 0xAB gives "PC[11]: 0x01, 0xAB". An
			// empty list leaves just "PC[11]: ".
			for (int j = 0; j < msg.PktByteList.Count; j++)
			{
				if (j != msg.PktByteList.Count - 1)
					prmbl = prmbl + "0x" + msg.PktByteList[j].ToString("X").PadLeft(2, '0') + ", ";
				else
					prmbl = prmbl + "0x" + msg.PktByteList[j].ToString("X").PadLeft(2, '0');

			}


			string SignlMod;

			SignlMod = "";
			// Category 3 gives Attach with the description, where dashes replace underscores, and
			// 4 gives Detach. 1 and 2 give ASK and FSK with trailing spaces, and any other
			// category leaves the column empty.
			if ((int)msg.msgCategory == 3)
				SignlMod = SignlMod + "Attach (" + msg.MsgDesc.ToString().Replace("_", "-") + ")";
			if ((int)msg.msgCategory == 4)
				SignlMod = SignlMod + "Detach";

			if ((int)msg.msgCategory == 1)
				SignlMod = SignlMod + "ASK ";
			else if ((int)msg.msgCategory == 2)
				SignlMod = SignlMod + "FSK  ";


			// Writes the start tick back into the caller's message when the stop tick is 0. The
			// row itself uses the times read earlier, not the ticks.
			if (msg.dStopTick == 0)
			{
				msg.dStopTick = msg.dStartTick;
			}


			// This text is shared across loop iterations. Branches that assign replace earlier
			// text, so only the last element survives there, while branches that append build up
			// one string from all elements.
			string msgElmntStrVal = "";
			for (var i = 0; i < msg.iMsgElements.Count; i++)
			{
				if (msg.msgType == MsgType.Received_Power)
				{
					// Positive values get an explicit "+" prefix, and zero is printed bare.
					if (msg.iMsgElements[i].DecodedVal > 0)
						msgElmntStrVal = "+" + msg.iMsgElements[i].DecodedVal.ToString();
					else if (msg.iMsgElements[i].DecodedVal == 0)
						msgElmntStrVal = msg.iMsgElements[i].DecodedVal.ToString();
					else
						msgElmntStrVal = "-" + msg.iMsgElements[i].DecodedVal.ToString();
				}
				else if ((msg.msgType == MsgType.Control_Error || (int)msg.msgType == 0xFC04))
				{
					// The general TPR modes read the spec version from QIHelper, and all other
					// modes read the TPT version from ElteNor.QIHelper. V_1_0 gives a "%" suffix,
					// and any other version gives "w".
					if(FWAppObj.FWHost.AppMode == AppModule.GENERAL_TPR || FWAppObj.FWHost.AppMode == AppModule.GENERAL_TPR_0_7_6)
					{
						if (QIHelper.QI_Spec_Version == QISpecVersion.V_1_0)
							msgElmntStrVal = msg.iMsgElements[i].DecodedVal.ToString() + "%";
						else
							msgElmntStrVal = msg.iMsgElements[i].DecodedVal.ToString() + "w";
					}
					else
					{
						if (ElteNor.QIHelper.QI_Spec_VersionTPT == QISpecVersion.V_1_0)
							msgElmntStrVal = msg.iMsgElements[i].DecodedVal.ToString() + "%";
						else
							msgElmntStrVal = msg.iMsgElements[i].DecodedVal.ToString() + "w";
					}
				}
				else if (msg.msgType == MsgType.Fixed_Power_Control_Hold_off)
					msgElmntStrVal = msg.iMsgElements[i].DecodedVal.ToString();
				else if (msg.msgType == MsgType.Operating_Frequency)
					msgElmntStrVal = msg.iMsgElements[i].DecodedVal.ToString();
				else if (msg.msgType == MsgType.Extended_ID_start_time)
					msgElmntStrVal = msg.iMsgElements[i].DecodedVal.ToString() + "ms";
				else if (msg.msgType == MsgType.Identification)
				{
					// Only 0x31, 0x30 and 0x00 get labels. Any other parameter is printed as a
					// plain decimal number.
					if (msg.iMsgElements[i].ParamValue == 0x31)
						msgElmntStrVal = "PT-Capability 0x31";
					else if (msg.iMsgElements[i].ParamValue == 0x30)
						msgElmntStrVal = "PT-Identification 0x30";
					else if (msg.iMsgElements[i].ParamValue == 0x00)
						msgElmntStrVal = "PTData-NotAvailable 0x00";
					else
						msgElmntStrVal = msg.iMsgElements[i].ParamValue.ToString();
				}
				else if (msg.msgType == MsgType.Requested_Power)
				{
					// The bracket text builds up across sub-elements, so it reads correctly only
					// when they arrive in order. For example, GP_D0 "Foo" then GP_Pmaxsub_element
					// 15 gives "[Foo 15W]", while a lone "Reserved" GP_D0 closes at once as
					// "[Reserved]".
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.GP_D0)
					{
						if (msg.iMsgElements[i].ElementDes == "Reserved")
							msgElmntStrVal = "[" + msg.iMsgElements[i].ElementDes + "]";
						else
							msgElmntStrVal = "[" + msg.iMsgElements[i].ElementDes + " ";
					}
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.GP_Dmax_sub_element)
						msgElmntStrVal = msgElmntStrVal + ":" + msg.iMsgElements[i].ParamValue.ToString() + "]";
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.GP_Pmaxsub_element)
						msgElmntStrVal = msgElmntStrVal + msg.iMsgElements[i].DecodedVal.ToString() + "W]";
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.GP_Imaxsub_element)
						msgElmntStrVal = msgElmntStrVal + "0x" + msg.iMsgElements[i].ParamValue.ToString("X").PadLeft(2, '0') + "]";

					//For power level in header
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.GP_D1)
					{
						// Polarity defaults to "(+ve)", and only a parameter of exactly 0x01
						// switches it to "(-ve)".
						var polarity = "(+ve)";
						if (msg.iMsgElements[i].ParamValue == 0x01)
							polarity = "(-ve)";
						msgElmntStrVal = msgElmntStrVal + "Pol:" + polarity + ",";
					}
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.GP_D0_D7_D6_D5)
						msgElmntStrVal = msgElmntStrVal + msg.iMsgElements[i].ElementDes + "}";
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.GP_D2)
						msgElmntStrVal = msgElmntStrVal + "Dep:" + msg.iMsgElements[i].ParamValue.ToString() + "]";


					//EPP Bit----
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.PF_Magnet_Pin_Power_loss || msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.GP_Power_Loss_metal_object)
						msgElmntStrVal = msgElmntStrVal + msg.iMsgElements[i].DecodedVal.ToString() + "W]";
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.GP_Power_Loss_non_EMF)
						msgElmntStrVal = msgElmntStrVal + "0x" + msg.iMsgElements[i].ParamValue.ToString("X").PadLeft(2, '0') + "]";
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Repny_ping_value)
						msgElmntStrVal = msgElmntStrVal + " Re-Ping value " + msg.iMsgElements[i].ParamValue.ToString() + "]";

				}
				else if (msg.msgType == MsgType.Charge_Status)
				{
					// Battery level and PCC_D0 both append " value:" followed by the raw
					// parameter.
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.CS_Battery_Level || msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.PCC_D0)
					{ msgElmntStrVal = msgElmntStrVal + " value:" + msg.iMsgElements[i].ParamValue.ToString(); }
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.PCC_Powerfactor_control_capability)
					{
						// DecodedVal picks the label: 0 gives "Qf:", 1 gives "Rf:", and any other
						// value gives "Type:".
						if (msg.iMsgElements[i].DecodedVal == 0)
							msgElmntStrVal = msgElmntStrVal + "Qf: " + msg.iMsgElements[i].ParamValue.ToString();
						else if (msg.iMsgElements[i].DecodedVal == 1)
							msgElmntStrVal = msgElmntStrVal + "Rf: " + msg.iMsgElements[i].ParamValue.ToString();
						else
							msgElmntStrVal = msgElmntStrVal + "Type: " + msg.iMsgElements[i].ParamValue.ToString();
					}
				}
				else if (((int)msg.msgType == 0x81))
				{
					// The prefix is added at the first element whatever that element is, and each
					// EXID element then appends two hex digits. For example, elements 0x1A and
					// 0x2B give "EXID: 0x1A2B".
					if (i == 0)
						msgElmntStrVal = msgElmntStrVal + "EXID: 0x";
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.EXID)
					{
						msgElmntStrVal = msgElmntStrVal + msg.iMsgElements[i].ParamValue.ToString("X").PadLeft(2, '0') + "";
					}
				}
				else if (msg.msgType == MsgType.Optional_information)
				{
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.CE_Information_header)
					{
						msgElmntStrVal = msgElmntStrVal + "[" + msg.iMsgElements[i].ElementDes + "] ";
					}
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.CE_Information_Length)
					{
						msgElmntStrVal = msgElmntStrVal + msg.iMsgElements[i].ParamValue.ToString() + " bytes";
					}
				}
				else if (msg.msgType == MsgType.Renegotiate)
				{
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.PCC_D0)
					{
						msgElmntStrVal = "[" + msg.iMsgElements[i].ElementDes + "]";
					}
				}
				else if ((int)msg.msgType == 0xFF4800)
				{
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.CE_Information_header)
					{
						msgElmntStrVal = msgElmntStrVal + "[" + msg.iMsgElements[i].ElementDes + "] ";
					}
				}
				else if ((int)msg.msgType == 0xFF2800)
				{
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.PMode_EPP_bits)
					{
						msgElmntStrVal = "[ " + msg.iMsgElements[i].ElementDes + " ]";
					}
				}
				else if ((int)msg.msgType == 0xFF3800)
				{
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Stream_Number)
					{
						msgElmntStrVal = msgElmntStrVal + "[Stream: " + msg.iMsgElements[i].ParamValue.ToString();
					}
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.PCC_D0)
					{
						msgElmntStrVal = msgElmntStrVal + ";" + msg.iMsgElements[i].ElementDes + "]";
					}
				}
				else if ((int)msg.msgType == 0xFF19)
				{
					// Text is produced only when there is exactly one element. Then the loop runs
					// once and reads element 0, so 5 gives "[+5]" and -3 gives "[-3]".
					if (msg.iMsgElements.Count == 1)
					{
						if (msg.iMsgElements[0].ParamValue > 0)
							msgElmntStrVal = "[+" + msg.iMsgElements[0].ParamValue.ToString() + "]";
						else
							msgElmntStrVal = $"[{msg.iMsgElements[0].ParamValue}]";
					}
				}
				else if ((int)msg.msgType == 0xFF5801)
				{
					if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.RP_Value)
					{
						msgElmntStrVal = msgElmntStrVal + "[Precv: " + msg.iMsgElements[i].DecodedVal.ToString() + "W]";
					}
				}
			}


			//Msg header
			string strSM;
			// These four codes replace any element text with a fixed label. The last one is 0xAAE7
			// + 0x18 = 0xAAFF.
			if (((int)msg.msgType == 0xAAE7))
				strSM = "ACK";
			else if (((int)msg.msgType == 0xAAE8))
				strSM = "NAK";
			else if (((int)msg.msgType == 0xAAE9))
				strSM = "ND";
			else if (((int)msg.msgType == 0xAAE7 + 0x18))
				strSM = "ATN";
			else if (msgElmntStrVal != "")
				strSM = msg.msgType.GetEnumDescription() + ": " + msgElmntStrVal;
			else
				strSM = msg.msgType.GetEnumDescription();


			//QI Packet ID
			var QIPacketID = "";
			// Types 0xFE1 and 0xFE2 leave the packet ID column empty. Any other type is written in
			// hex padded to at least two digits, so 0x5 gives "0x05" and 0xFF19 gives "0xFF19".
			if (((int)msg.msgType != 0xFE1) && ((int)msg.msgType != 0xFE2))
				QIPacketID = "0x" + ((int)msg.msgType).ToString("X").PadLeft(2, '0');


			var ptype = UpdatePhaseType(msg);
			A.Add(dStart);
			A.Add(dStop);
			A.Add(QIPacketID);
			A.Add(ptype);
			// The underscore replacement covers the whole header, including element descriptions
			// added to it above.
			A.Add(strSM.ToString().Replace("_", " "));
			// The blank column shifts the following columns right by one in TPT modes, so readers
			// must use the same mode when they parse a row.
			if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
			{
				A.Add("");
			}
			A.Add(SignlMod);
			A.Add(prmbl);

			return A;
		}
		/// <summary>
		/// Starts from the description of msg.phaseType. Each listed case assigns the description
		/// of that same value, so the result equals the initial description for every phase.
		/// </summary>
		private static string UpdatePhaseType(QIMsg msg)
		{
			var pType = msg.phaseType.GetEnumDescription();
			switch (msg.phaseType)
			{
				case Phase_Type.Calibration_Phase: pType = Phase_Type.Calibration_Phase.GetEnumDescription();
					break;
				case Phase_Type.Identification_And_Configuration_Phase:
					pType = Phase_Type.Identification_And_Configuration_Phase.GetEnumDescription();
					break;
				case Phase_Type.Initial:
					pType = Phase_Type.Initial.GetEnumDescription();
					break;
				case Phase_Type.Negotiation_phase:
					pType = Phase_Type.Negotiation_phase.GetEnumDescription();
					break;
				case Phase_Type.Reconfiguration:
					pType = Phase_Type.Reconfiguration.GetEnumDescription();
					break;
				default:
					break;
			}


			return pType;
		}

		/// <summary>
		/// Builds a result-log row from an assertion event. The row has start and stop time,
		/// "Assertion", a blank phase column, the header, an extra blank column only in a TPT
		/// mode, the raw type, the detail text and the bytes. The row is one column longer than a
		/// packet row.
		/// </summary>
		public static ArrayList AddAssersionMsg(iMsg imsg)
		{
			ArrayList A = new ArrayList();


			// The cast throws InvalidCastException if imsg is not an AssersionMsg.
			AssersionMsg msg = (AssersionMsg)imsg;

			double dStart = msg.dStartTime;
			double dStop = msg.dStopTime;

			// Unlike the packet row, the byte text here has no "PC[n]: " prefix, and an empty byte
			// list leaves it "".
			string prmbl = "";


			for (int j = 0; j < msg.PktByteList.Count; j++)
			{
				if (j != msg.PktByteList.Count - 1)
					prmbl = prmbl + "0x" + msg.PktByteList[j].ToString("X").PadLeft(2, '0') + ", ";
				else
					prmbl = prmbl + "0x" + msg.PktByteList[j].ToString("X").PadLeft(2, '0');
			}

			string msgElmntStrVal = "";
			if ((int)msg.msgType == 0xFEA)
			{
				msgElmntStrVal = msg.testStatus.ToString().Replace("_", " ");
			}
			else if ((int)msg.msgType == 0xFEB)
			{
				// Gives "id; no; sub; " followed by the action. When the action is NONE it is left
				// off, so the text ends in "; ", for example "3; 12; 1; ".
				msgElmntStrVal = msg.iTestID.ToString() + "; ";
				msgElmntStrVal = msgElmntStrVal + msg.iTestNo.ToString() + "; ";
				msgElmntStrVal = msgElmntStrVal + msg.iSubTestID.ToString() + "; ";
				msgElmntStrVal += msg.testAction == TestAction.NONE ? "" : msg.testAction.ToString().Replace("_", " ");
			}
			else if ((int)msg.msgType == 0xFEC)
			{
				msgElmntStrVal = msg.pheripheralSet.ToString().Replace("_", "-") + "; ";
				msgElmntStrVal = msgElmntStrVal + msg.EloadValue.ToString() + "; ";
				msgElmntStrVal = msgElmntStrVal + msg.EloadSwitchState.ToString() + "; ";
				msgElmntStrVal += msg.eloadMode.ToString().Replace("_", "-");
			}
			else if ((int)msg.msgType == 0xFED)
			{
				// The Fmod check reads MsgDesc before the element block below overwrites it, so
				// these two steps must stay in this order. The match is case-sensitive.
				if (msg.MsgDesc.Contains("Fmod"))
					msgElmntStrVal = msg.MsgDesc;
				else
					msgElmntStrVal = msg.F_operatingFreq_kHz.ToString() + " kHz ";
			}

			else if ((int)msg.msgType == 0xFE1)
			{
				msgElmntStrVal = string.Format("{0}", msg.operatingFreq);
			}

			// Each element becomes "desc | param | value+unit<br>", and the result overwrites
			// msg.MsgDesc on the caller's object.
			if (msg.assertionMsgElements.Count > 0)
			{
				var eles = "";
				foreach (var ele in msg.assertionMsgElements)
				{
					eles += $"{ele.ElementDes} | {ele.ParamValue} | {ele.DecodedVal}{ele.UnitDes}<br>";
				}

				msg.MsgDesc = eles ?? "";
				// With existing type text, the element list is joined after a "<br> " separator.
				// Otherwise the element list alone becomes the detail text.
				if (msgElmntStrVal == "")
					msgElmntStrVal = msg.MsgDesc;
				else
					msgElmntStrVal = msgElmntStrVal + "<br> " + msg.MsgDesc;
			}

			//Msg header
			string strSM;
			strSM = "";

			strSM = msg.msgType.GetEnumDescription();



			// Same stop-tick normalisation as for packet rows, and it also changes the caller's
			// message.
			if (msg.dStopTick == 0)
			{
				msg.dStopTick = msg.dStartTick;
			}

			A.Add(dStart);
			A.Add(dStop);
			A.Add("Assertion");
			A.Add("");
			A.Add(strSM.ToString().Replace("_", " "));
			if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
			{
				A.Add("");
			}
			// The enum value itself is stored, boxed, not its text, so row consumers get a MsgType
			// object in this column.
			A.Add(msg.msgType);
			A.Add(msgElmntStrVal);
			A.Add(prmbl);

			return A;
		}
		#endregion


		#region Function to update start, stop index in a TestResult object

		/// <summary>
		/// Copies the capture index and the start and stop times onto the result object. The second
		/// method below sets only the times and leaves ProtCaptureIndex unchanged.
		/// </summary>
		public static void Map_TestResult_Index_Timing(QITestResult testObj, int protInd, double protStartTime, double protStopTime)
		{

			testObj.ProtCaptureIndex = protInd;
			testObj.dStartCapTime = protStartTime;
			testObj.dStopCapTime = protStopTime;


		}


		public static void Map_TestResult_Timing(QITestResult testObj, double protStartTime, double protStopTime)
		{

			testObj.dStartCapTime = protStartTime;
			testObj.dStopCapTime = protStopTime;


		}
		#endregion

		#endregion

		#region Utilities

		public static void CreateNewProjectFolder(string projectFolderName)
		{
			FWAppObj.FWHost.Foldername = projectFolderName;
			// Foldername must be set first because this line reads it. AppDataFolder is joined by
			// plain concatenation, so it needs a trailing separator: "C:\\Data\\" gives
			// "C:\\Data\\Report\\name". If the folder name is rooted, Path.Combine returns it
			// alone.
			FWAppObj.FWHost.DirTempreport = Path.Combine(FWAppObj.FWHost.AppDataFolder + "Report\\", FWAppObj.FWHost.Foldername);
		}

        #region DMA 1 Decoding only for CTX

        public static void enableDMAsDecoding(string testcaseName)
        {
            // Only an exact, case-sensitive enum member name is accepted. Any other name returns
            // without touching either DMA flag.
            if (Enum.IsDefined(typeof(ComplianceTestEnum), testcaseName))
            {
                ComplianceTestEnum specificTestEnum = (ComplianceTestEnum)Enum.Parse(typeof(ComplianceTestEnum), testcaseName);
                int dmaEnable = specificTestEnum.GetDmaEnable();
                // 1 sets only DMA1 and 2 sets only DMA2, while any other value sets both. Flags
                // are only ever set true here, so a flag already true from an earlier call stays
                // true.
                switch (dmaEnable)
                {
                    case 1:
                        FWAppObj.FWHost.testCaseReqDma1decoding = true;
                        break;
                    case 2:
                        FWAppObj.FWHost.testCaseReqDma2decoding = true;
                        break;
                    case 0:
                    case 3:
                    default:
                        //both enabled
                        FWAppObj.FWHost.testCaseReqDma1decoding = true;                  
                        FWAppObj.FWHost.testCaseReqDma2decoding = true;
                        break;
                }
            }
        }

        public static void enableChannelsForStartService(string testcaseName, ref List<MeasurementChannels> ADCcnlList)
        {
           // A list that already has channels is returned untouched, even in simple mode. Past
           // this point the list is null or empty, so the block below always rebuilds it.
           if(ADCcnlList?.Count> 0)
                return;
            if (FWAppObj.FWHost.isSimpleMode)
            {
               ADCcnlList = new List<MeasurementChannels>();
            }

            if (ADCcnlList == null || ADCcnlList.Count == 0 || FWAppObj.FWHost.isSimpleMode)
            {
                ADCcnlList = new List<MeasurementChannels>();
                // With DMA1 decoding the list is Vbr, Ibr, Vrp, Pch; without it, only Vrp and Pch.
                if (FWAppObj.FWHost.testCaseReqDma1decoding)
                {
                    ADCcnlList.Add(MeasurementChannels.Vbr);
                    ADCcnlList.Add(MeasurementChannels.Ibr);
                }
                ADCcnlList.Add(MeasurementChannels.Vrp);
                ADCcnlList.Add(MeasurementChannels.Pch);
            }
        }
        #endregion

        #region Sorting Testcases updated for pop up of Coiltype

        public static void sortExecutingTestCases()
        {
  
            sortedTestcasesWrtCoil = new List<TestCaseDetails>();
            // Groups test cases in the order Enum.GetValues returns coil types, which is sorted by
            // underlying value, and keeps the selected-list order within each group. A case whose
            // coil type is not a defined member is left out.
            foreach (CoilType coil in Enum.GetValues(typeof(CoilType)))
            {
                sortedTestcasesWrtCoil.AddRange(SelectedTestCaseList.Where(x => x.TestResultObject.TestCoilType == coil));
            }
        }
        public static void sortExecutingTestCasesBasedOnPosition()
        {

            sortedTestcasesWrtPosition = new List<TestCaseDetails>();
            // The output order follows PositionFilter. Cases matching no filter entry are left
            // out, and a repeated filter entry adds its cases again. The position lookup runs once
            // per case for each filter entry.
            foreach (var positionString in PositionFilter)
            {
                sortedTestcasesWrtPosition.AddRange(SelectedTestCaseList.Where(x => GetPositionInfo_MPP(x.TestCaseEnum) == positionString));
            }
        }
        public static string GetPositionInfo_MPP(ComplianceTestEnum complianceTestEnum)
        {
            string testPosition = string.Empty;
            try
            {
                // The coil position is the default. In TPT modes an MCPE or MCPM cover replaces
                // it, and any other cover keeps it. GENERAL_TPR_0_7_6 with the three listed
                // profiles uses the APP position instead.
                testPosition = EnumHelper.GetCoilPositionFromEnum(complianceTestEnum);
                if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT))
                {
                    switch (MagneticCoverHelper.Current)
                    {                       
                        case MagneticCoverType.MCPE:
                            testPosition = EnumHelper.GetMCPEPositionFromENUM(complianceTestEnum);
                            break;
                        case MagneticCoverType.MCPM:
                            testPosition = EnumHelper.GetMCPMPositionFromENUM(complianceTestEnum);
                            break;
                        default:
                            break;


                    }
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.GENERAL_TPR_0_7_6)
                {
                    if (QIHelper._dutProfile == DutProfile.CL_iPhone || QIHelper._dutProfile == DutProfile.CL_Quavilor || QIHelper._dutProfile == DutProfile.flipkart_I_Band)
                    {
                        testPosition = EnumHelper.GetAPPPositionFromENUM(complianceTestEnum);
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are logged at trace level, and the method returns whatever position was
                // set before the exception, "" if the first lookup failed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.trace, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return testPosition;
        }
        public static void sortResultKeeperWrtOrder()
        {
            // Replaces resultsKeeper with the list returned by the sort, so other code holding a
            // reference to the old list does not see the new order.
            resultsKeeper = SortChaptersBySequenceOrder<ResultsKeeperInfo>(resultsKeeper);
        }
        #endregion


        public static TestExecutedDataBackup PostTestBackupData(string newFilePath)
         {
            
            // Forwards the path with a fixed set of other arguments: null, then false, true,
            // false.
            return GetDataFromTestBackupData(newFilePath, null, false, true, false);
        }

		#endregion
		#endregion
	}
}
