/*
 * Holds the in-memory data model for decoded packets and assertion records, plus the stylesheet
 * and script text used to build HTML reports. QIMsg and AssersionMsg both implement iMsg and share
 * the same timing, index, category and type fields; each keeps raw bytes in PktByteList and
 * decoded fields as element lists (QIMsgElement or AssertionMsgElement). The GetMsgElement
 * extensions find an element in those lists by its decoded enum. QIPhaseControl groups messages
 * under one phase, and AuthMsg collects packets with their payload and filters them by ASK or FSK
 * category.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
namespace AppFrameWork
{
  /// <summary>
  /// Text blocks for report output. styleHTML is bare CSS with no style tag, so whoever embeds it
  /// must wrap it. script already carries its own script tags and can be inserted as is.
  /// </summary>
  public class HtmlStyle
  {
    public string ReportTitle = "BRIVATRA-USB-PD Compliance Test Solution";
    /// <summary>
    /// Verbatim string, so each doubled quote becomes one quote in the CSS and the backslash stays
    /// literal for the CSS parser to read as an escape. The multi-search classes style the filter
    /// chips that createFilterItem in the script builds. The nth-child rules stripe table rows, and
    /// the arrows variants override that striping for rows with that class.
    /// </summary>
    public string styleHTML = @"
                                        .NoHover {
						color: Blue;
						}
                                        P1 {
	                                        PADDING-LEFT: 4pt; FONT-SIZE: 9pt; LINE-HEIGHT: 14pt; COLOR: #1111FF; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif,bold
                                        }
                                        BODY {
	                                        MARGIN: 30px
                                         }
                                        A {
	                                        COLOR: #3366cc; TEXT-DECORATION: underline
                                        }
                                        A:hover  {
	                                        COLOR: #3366cc; TEXT-DECORATION: underline
                                        }

                                        H3 {
	                                        FONT-SIZE: 15pt; WIDTH: 100%; COLOR: #031B61; BORDER-BOTTOM: #031B61 0pt solid;text-align:center; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        H1 {
	                                        FONT-SIZE: 13pt; WIDTH: 100%; COLOR: #031B61; BORDER-BOTTOM: #031B61 1pt solid; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        H2 {
	                                        PADDING-LEFT: 4pt; FONT-WEIGHT: bold; FONT-SIZE: 11pt; BORDER-BOTTOM: #031B61 1pt solid; PADDING-BOTTOM: 3pt; WIDTH: 100%; COLOR: #031B61; PADDING-TOP: 3pt; BACKGROUND-REPEAT: no-repeat; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        H4 {
	                                        line-height: 8px;FONT-SIZE: 8pt; WIDTH: 100%; COLOR: #031B61; BORDER-BOTTOM: #702D2F 0pt solid;text-align:left; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        P {
	                                        PADDING-LEFT: 4pt; FONT-SIZE: 8pt; LINE-HEIGHT: 14pt; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif;
                                        }
						H4:hover {
	                                       COLOR: #FF00FF !important;
                                        }
						TR
						{
						color:#000000 ;
						}

						TR:hover{
						border-color:#0;
						color:#0B51BA;
						}
                                        LI {
	                                        FONT-SIZE: 8pt; LINE-HEIGHT: 14pt; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        TD {
	                                        FONT-SIZE: 8pt; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        INPUT {
	                                        FONT-SIZE: 8pt; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        SELECT {
	                                        FONT-SIZE: 8pt; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        .Text {
	                                        PADDING-LEFT: 4pt; FONT-SIZE: 8pt; LINE-HEIGHT: 14pt; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif
                                        }
                                        .TextFooter {
	                                        FONT-SIZE: 8pt; COLOR: #ffffff; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif; BACKGROUND-COLOR: #2d4a8c
                                        }
                                        A.TextFooter:hover {
	                                        COLOR: #99ccff; BACKGROUND-COLOR: #2d4a8c; TEXT-DECORATION: none
                                        }
                                        .TextLeftMenu {
	                                        COLOR: #3366cc; LINE-HEIGHT: 12pt; BACKGROUND-COLOR: #eeeeee
                                        }
                                        A.TextLeftMenu:hover {
	                                        COLOR: #3366cc; BACKGROUND-COLOR: #eeeeee; TEXT-DECORATION: underline
                                        }
                                        .TextLeftMenuMain {
	                                        FONT-WEIGHT: bold; COLOR: #3366cc; LINE-HEIGHT: 12pt; BACKGROUND-COLOR: #eeeeee
                                        }
                                        A.TextLeftMenuMain:hover {
	                                        COLOR: #3366cc; BACKGROUND-COLOR: #eeeeee; TEXT-DECORATION: underline
                                        }

                                        th
						{
							background-color: #031B61;
							color:white;
                                            text-align:left;
						}
						tr:nth-child(even)
						{
							background-color: #031B6130;
						}
						tr:nth-child(odd)
						{
							background-color: #FFFFFF;
						}

						tr.arrows:nth-child(even)
						{
							background-color: #031B61;
						}
						tr.arrows:nth-child(odd)
						{
							background-color: #0000FF;
						}
						.totable
						{
						border-collapse: collapse;
						width:50%;
						}
						.totable td
						{
						padding:2px;
						border:brown 1px;
						}

						.multi-search-filter {
							border: 1px solid #DDD;
							border-radius: 3px;
							padding: 3px;
							min-height: 26px;
							margin-bottom: 10px;
							max-width: 500px;
						}

						.multi-search-filter>input {
							border: 0px;
							outline: none;
							font-size: 15px;
							width: 170px;
						}

						.multi-search-item {
							margin: 2px;
							padding: 2px 8px 2px 8px;
							float: left;
							display: flex;
							background-color: rgb(204, 204, 204);
							color: rgb(51, 51, 51);
							border-radius: 3px;
							position: relative;
						}

						.multi-search-item>span {
							font-family: 'Muli';
							line-height: 18px;
						}

						.multi-search-item>.fa {
							font-size: 12px;
							line-height: 18px;
							margin-left: 8px;
							position: absolute;
							right: 8px;
							top: 2px;
						}

						.multi-search-close:after {
							display: inline-block;
							content: ""\00d7"";
							padding-left: 4px;
						}

						.display-none {
							/* display: none; */
							/* visibility: hidden*/
							position: absolute;
							left: -999999;
						}
";
    /// <summary>
    /// Filter for report tables. The table must have id multiSearch, and rows with class header are
    /// never hidden. multiSearch reads the global event, so it has to run from an inline key
    /// handler. Enter with non-empty text stores the lowercased term, inserts a chip before the
    /// input and clears it. A row stays visible if it contains any stored or typed term. For
    /// example, stored ["pass","fail"] plus typed "crc" gives a match if the row has any of the
    /// three. removeArray drops every copy of a term and re-filters; an empty array makes includes
    /// test against "", so all rows show.
    /// </summary>
    public string script = @"<script>
		var searchArray = []
		function multiSearch(inputElement) {
			var value = searchArray.length ? searchArray : inputElement.value.toLowerCase();
			if (event.keyCode === 13 && inputElement.value) {
				searchArray.push(inputElement.value.toLowerCase())
				inputElement.parentNode.insertBefore(createFilterItem(inputElement.value), inputElement)
				inputElement.value = """";
			}
			if (searchArray.length && inputElement.value)
				value = [...searchArray, inputElement.value.toLowerCase()]
			searchDom(value);
		}
		function searchDom(value) {

			document.querySelectorAll('#multiSearch tr:not(.header)').forEach((data) => {
				let text = data.textContent.toLowerCase();
				if ((searchArray.length && value.some(d => text.includes(d))) || (!searchArray.length && text.includes(value)))
					data.style.display = """"
				else
					data.style.display = ""none""
			})

		}
		function createFilterItem(text) {
			const item = document.createElement(""div"");
			item.setAttribute(""class"", ""multi-search-item"");
			const span = `<span>${text}</span>`;
			const close = `<div class=""multi-search-close"" onclick=""this.parentNode.remove();removeArray('${text}')""></div>`;
			item.innerHTML = span + close;
			return item;
		}
		function removeArray(text) {
			searchArray = searchArray.filter(data => data != text.toLowerCase())
			searchDom(searchArray)
		}
</script>";
  }

  /// <summary>
  /// One decoded packet. Its timing, position indexes, category and type come from the iMsg
  /// properties. The raw bytes are in PktByteList and the decoded fields are in iMsgElements.
  /// </summary>
  public class QIMsg : iMsg
    {
        /// <summary>
        /// Decoded command of a request packet and its first parameter (read by the optimum-coil check).
        /// </summary>
        public MsgDecodedEnum decodedCommandId;
        public int params1;
        /// <summary>
        /// Backing fields for the properties below. The constructor assigns the same defaults
        /// again, so an initializer and the constructor must be changed together.
        /// </summary>
        private double startTime = 0;
        private double stopTime = 0;
        private Int64 startTick = 0;
        private Int64 stopTick = 0;
        private int globalpktindex = 0;
        private string msgDesc = "";
        private int imsgind = 0;
        private double _dStartheaderTime = 0;
        private MsgCategory msgCat = MsgCategory.UNKNOWN;
        private MsgType msgtype = MsgType.NONE;
		private OperatingFrequency operatingfreq = OperatingFrequency.None;
        private byte _Checksum = 0;
        private int _subtestCaseMsgInd = 0;
        /// <summary>
        /// This field is also exposed through the errordatabytes property, so both names always
        /// refer to the same list.
        /// </summary>
        public List<byte> errorDataBytes = null;
        public Phase_Type phaseType = Phase_Type.Unknown;
		public double dStartTime
        {
            get => startTime;
            set => startTime = value;
        }

        public double dStopTime
        {
            get => stopTime;
            set => stopTime = value;
        }

        /// <summary>
        /// Tick counts are stored next to the double times. This class never derives one from the
        /// other, so whoever sets them must keep them consistent.
        /// </summary>
        public Int64 dStartTick
        {
            get => startTick;
            set => startTick = value;
        }
        public Int64 dStopTick
        {
            get => stopTick;
            set => stopTick = value;
        }

        /// <summary>
        /// GlobalPktIndex, iMsgInd and iSubtestmsgind are three independent indexes that are set
        /// from outside. Only iMsgInd appears in ToString.
        /// </summary>
        public int GlobalPktIndex
        {
            get => globalpktindex;
            set => globalpktindex = value;
        }
        public string MsgDesc
        {
            get => msgDesc;
            set => msgDesc = value;
        }
        public int iMsgInd
        {
            get => imsgind;
            set => imsgind = value;
        }

        public double dStartheaderTime
        {
            get => _dStartheaderTime;
            set => _dStartheaderTime = value;
        }

        public bool IsTesterMsg = false;
        public string ErrorDesc = "";
        /// <summary>
        /// PreambleCount is not reassigned in the constructor, so it relies on this initializer
        /// alone.
        /// </summary>
        public int PreambleCount = 0;
        public Error ErrorType = Error.NONE;
        /// <summary>
        /// The initializer is null, but the constructor always replaces it with an empty list. A
        /// null here can only come from a later assignment.
        /// </summary>
        public List<Byte> PktByteList = null;
        /// <summary>
        /// Decoded fields of the packet. GetMsgElement searches this list by msgDecoded.
        /// </summary>
        public List<QIMsgElement> iMsgElements = null;
        /// <summary>
        /// Stored as given. Nothing here computes it from PktByteList.
        /// </summary>
        public Byte Checksum
        {
            get => _Checksum;
            set => _Checksum = value;
        }

        public int iSubtestmsgind
        {
            get => _subtestCaseMsgInd;
            set => _subtestCaseMsgInd = value;
        }

        public MsgCategory msgCategory
        {
            get => msgCat;
            set => msgCat = value;
        }

        public MsgType msgType
        {
            get => msgtype;
            set => msgtype = value;
        }

		public OperatingFrequency operatingFreq
		{
			get => operatingfreq; 
			set => operatingfreq = value;
		}

		/// <summary>
		/// Alias of the public errorDataBytes field. Assigning through either one replaces the same
		/// reference.
		/// </summary>
		public List<Byte> errordatabytes
        {
            get => errorDataBytes;
            set => errorDataBytes = value;
        }

        /// <summary>
        /// Resets the state and swaps the null list initializers for empty lists, so callers can
        /// Add without null checks. GlobalPktIndex, decodedCommandId, params1 and PreambleCount are
        /// not touched and keep their initializer or default values.
        /// </summary>
        public QIMsg()
        {
            startTime = 0;
            stopTime = 0;
            imsgind = 0;
            startTick = 0;
            stopTick = 0;
            msgType = MsgType.NONE;
            msgCategory = MsgCategory.UNKNOWN;
            operatingFreq = OperatingFrequency.None;
            PktByteList = new List<byte>();
            errordatabytes = new List<byte>();
            IsTesterMsg = false;
            msgDesc = "";
            ErrorType = Error.NONE;
            ErrorDesc = "";
            iMsgElements = new List<QIMsgElement>();
            _dStartheaderTime = 0;
            _Checksum = 0;
            _subtestCaseMsgInd = 0;
            phaseType = Phase_Type.Unknown;
        }
        /// <summary>
        /// Formatting uses the current culture for the double. For example, iMsgInd 12, start 1.5,
        /// type NONE and an empty description give "12 : 1.5 :NONE ". There is no space after the
        /// second colon.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} : {1} :{2} {3}", imsgind, startTime, msgType, MsgDesc);
        }


    }

    /// <summary>
    /// Assertion record that implements iMsg with the same timing, index and category fields as
    /// QIMsg. It adds test state, electronic-load settings, power and RMS measurements, and decoded
    /// fields in assertionMsgElements.
    /// </summary>
    public class AssersionMsg : iMsg
    {
        private double startTime = 0;
        private double stopTime = 0;
        private Int64 startTick = 0;
        private Int64 stopTick = 0;
        private int globalpktindex = 0;
        private string msgDesc = "";
        /// <summary>
        /// Extra description kept separate from MsgDesc. The constructor clears it to empty.
        /// </summary>
        public string MsgInterruptDesc = "";
        private int imsgind = 0;
        private double _dStartheaderTime = 0;
        private MsgCategory msgCat = MsgCategory.UNKNOWN;
		private MsgType msgtype = MsgType.NONE;
		private OperatingFrequency operatingfreq = OperatingFrequency.None;
		private int _subtestCaseMsgInd = 0;
        public Phase_Type phaseType = Phase_Type.Unknown;
        /// <summary>
        /// Backing list for errordatabytes. The constructor replaces the null with an empty list.
        /// </summary>
        public List<byte> errorDataBytes = null;
        public double dStartTime
        {
            get => startTime;
            set => startTime = value;
        }

        public double dStopTime
        {
            get => stopTime;
            set => stopTime = value;
        }

        public Int64 dStartTick
        {
            get => startTick;
            set => startTick = value;
        }
        public Int64 dStopTick
        {
            get => stopTick;
            set => stopTick = value;
        }

        public int GlobalPktIndex
        {
            get => globalpktindex;
            set => globalpktindex = value;
        }
        public string MsgDesc
        {
            get => msgDesc;
            set => msgDesc = value;
        }
        public int iMsgInd
        {
            get => imsgind;
            set => imsgind = value;
        }

        public double dStartheaderTime
        {
            get => _dStartheaderTime;
            set => _dStartheaderTime = value;
        }

        public MsgCategory msgCategory
        {
            get => msgCat;
            set => msgCat = value;
        }

        public MsgType msgType
        {
            get => msgtype;
            set => msgtype = value;
        }

		public OperatingFrequency operatingFreq
		{
			get => operatingfreq;
			set => operatingfreq = value;
		}

        public int iSubtestmsgind
        {
            get => _subtestCaseMsgInd;
            set => _subtestCaseMsgInd = value;
        }

        public List<Byte> errordatabytes
        {
            get => errorDataBytes;
            set => errorDataBytes = value;
        }

        public Error ErrorType = Error.NONE;
        public string ErrorDesc = "";
        public List<Byte> PktByteList = null;
        public TestStatus testStatus = TestStatus.NONE;
        public TestAction testAction = TestAction.NONE;
        public TestHalt_Reason testHaltRsn = TestHalt_Reason.None;
        public EloadMode eloadMode = EloadMode.Disable;
        public double EloadValue = 0;
        public double F_operatingFreq_kHz = 0;
        public double F_switchingCycle = 0;
        public double dutyCycle = 0;
        public SwitchState EloadSwitchState = SwitchState.OFF;
        public int iTestID = 0;
        public int iSubTestID = 0;
        public int iTestNo = 0;
        public HW_PheripheralSet pheripheralSet = HW_PheripheralSet.NONE;
        public double RectVoltofSS = 0;
        public Byte Fault = 0;
        public int OperatingTime = 0;
        public double R_Load = 0;
        /// <summary>
        /// Auto-properties that the constructor never assigns, so they start at 0.
        /// </summary>
        public double RectCurrent { get; set; }
        public double RectVoltage { get; set; }
        public Auth_Pkt_Type AuthPktType = Auth_Pkt_Type.Null;
        public Auth_Status AuthStat = Auth_Status.Null;
        public double voltRegulationVal_mV = 0;
        public double MPP_FCLR = 0;
        public List<AssertionMsgElement> assertionMsgElements = null;
        /// <summary>
        /// The constructor creates this as an empty list. Unlike most numeric fields here, it is a
        /// collection that callers append to.
        /// </summary>
        public List<int> Fop_Tperiod = null;
        public UInt32 IlimStatus = 0;
        public double receivedPower = 0;
        /// <summary>
        /// The received-power offset in mW that a power-loss (PLA) assertion reports.
        /// </summary>
        public int offsetApplied = 0;
        public UInt32 XCEVIdeal_Timeout = 0;
        public UInt32 value = 0;

        public double rmsVoltage = 0;
        public double rmsCurrent = 0;
        public double phaseValue = 0;
        public double EstimatedPowerTxVal = 0;
        public double EstimatedPowerTxLoss = 0;
        public int TestRetry = 0;
        public UInt32 RmsVoltageCount = 0;
        public UInt32 RmsCurrentCount = 0;
        /// <summary>
        /// Initialized here and reset again in the constructor to the same false.
        /// </summary>
        public bool IsNAKFound { get; set; } = false;
        public int overPowerValue = 0;
        public bool nearByOverPower = false;
        public PRxMode TesterMode = PRxMode.NONE;
        public FWAsserMOI fWAsserMOI = FWAsserMOI.None;

		/// <summary>
		/// Resets most fields and creates empty lists for PktByteList, errordatabytes,
		/// assertionMsgElements and Fop_Tperiod. globalpktindex, testHaltRsn, F_operatingFreq_kHz,
		/// F_switchingCycle, dutyCycle, RectCurrent, RectVoltage, offsetApplied, value, rmsVoltage
		/// and rmsCurrent are not assigned here. They keep their initializer values, so a new field
		/// needs its own initializer.
		/// </summary>
		public AssersionMsg()
        {
            startTime = 0;
            stopTime = 0;
            startTick = 0;
            imsgind = 0;
            stopTick = 0;
            msgDesc = "";
            MsgInterruptDesc = "";
            ErrorType = Error.NONE;
            ErrorDesc = "";
            PktByteList = new List<byte>();
            errordatabytes = new List<byte>();
            eloadMode = EloadMode.Disable;
            testStatus = TestStatus.NONE;
            testAction = TestAction.NONE;
            EloadValue = 0;
            msgType = MsgType.NONE;
            msgCategory = MsgCategory.UNKNOWN;
            operatingFreq = OperatingFrequency.None;
            EloadSwitchState = SwitchState.OFF;
			iTestID = 0;
            iSubTestID = 0;
            iTestNo = 0;
            pheripheralSet = HW_PheripheralSet.NONE;
            assertionMsgElements = new List<AssertionMsgElement>();
            _dStartheaderTime = 0;
            Fault = 0;
            OperatingTime = 0;
            _subtestCaseMsgInd = 0;
            R_Load = 0;
            RectVoltofSS = 0;
            AuthPktType = Auth_Pkt_Type.Null;
            AuthStat = Auth_Status.Null;
            phaseType = Phase_Type.Unknown;
            voltRegulationVal_mV = 0;
            MPP_FCLR = 0;
            Fop_Tperiod = new List<int>();
            IlimStatus = 0;
            receivedPower = 0;
            XCEVIdeal_Timeout = 0;
			EstimatedPowerTxVal = 0;
			EstimatedPowerTxLoss = 0;
			TestRetry = 0;
			RmsVoltageCount = 0;
			RmsCurrentCount = 0;
			overPowerValue = 0;
			nearByOverPower = false;
			TesterMode = PRxMode.NONE;
            phaseValue = 0;
			fWAsserMOI = FWAsserMOI.None;
            IsNAKFound = false;
        }

        /// <summary>
        /// Same pattern as QIMsg.ToString but without the type. For example, index 3, start 0.25
        /// and description "Ping" give "3 : 0.25 : Ping", formatted in the current culture.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} : {1} : {2}", imsgind, startTime, MsgDesc);
        }
    }


    /// <summary>
    /// One decoded field of a packet: the raw value, the decoded value, a description, its
    /// position, a bit-range label, any payload bytes and nested child elements. Which members get
    /// filled depends on the constructor used.
    /// </summary>
    public class QIMsgElement
    {
        public MsgDecodedEnum msgDecoded = MsgDecodedEnum.NONE;
        /// <summary>
        /// A value of -1 marks a value that was never set, for elements made by constructors that
        /// don't supply one.
        /// </summary>
        public int ParamValue = -1;
        public double DecodedVal = -1;
        public string ElementDes = "";
        /// <summary>
        /// Two ways to hold the position. The first full constructor sets the enum and leaves
        /// byteIndex empty. The string overload sets byteIndex and leaves the enum at NONE.
        /// </summary>
        public ByteInd ByteIndex = ByteInd.NONE;
        public string byteIndex = "";
        public string bitOrderIndex = "";
        public List<Byte> PayloadBytes = null;
        public List<QIMsgElement> ChildElement = null;
        /// <summary>
        /// bitorder is only a text label such as "[7:0]" and is never parsed. Both lists start
        /// empty, so children and payload can be added right away.
        /// </summary>
        public QIMsgElement(MsgDecodedEnum decodedEnum, int rawval, double decodedval, string dec = "", ByteInd byteind = ByteInd.B0, string bitorder = "[7:0]")
        {
            msgDecoded = decodedEnum;
            ParamValue = rawval;
            DecodedVal = decodedval;
            ElementDes = dec;
            ByteIndex = byteind;
            bitOrderIndex = bitorder;
            PayloadBytes = new List<byte>();
            ChildElement = new List<QIMsgElement>();
        }

        /// <summary>
        /// Picked when the fifth argument is a string. ByteIndex then stays NONE, and readers must
        /// use byteIndex instead.
        /// </summary>
        public QIMsgElement(MsgDecodedEnum decodedEnum, int rawval, double decodedval, string dec = "", string byteindex = "", string bitorder = "[7:0]")
        {
            msgDecoded = decodedEnum;
            ParamValue = rawval;
            DecodedVal = decodedval;
            ElementDes = dec;
            byteIndex = byteindex;
            bitOrderIndex = bitorder;
            PayloadBytes = new List<byte>();
            ChildElement = new List<QIMsgElement>();
        }

        /// <summary>
        /// Lightweight overload. PayloadBytes and ChildElement stay null, and DecodedVal stays at
        /// the -1 initializer.
        /// </summary>
        public QIMsgElement(MsgDecodedEnum decodedEnum, int rawval)
        {
            msgDecoded = decodedEnum;
            ParamValue = rawval;
        }

        /// <summary>
        /// Sets the decoded value as well, but like the two-argument overload it leaves both lists
        /// null.
        /// </summary>
        public QIMsgElement(MsgDecodedEnum decodedEnum, int rawval, double decodeVal)
        {
            ParamValue = rawval;
            msgDecoded = decodedEnum;
            DecodedVal = decodeVal;
        }

        /// <summary>
        /// Creates PayloadBytes but not ChildElement, which stays null. byteIndex stays at its
        /// empty initializer.
        /// </summary>
        public QIMsgElement()
        {
            msgDecoded = MsgDecodedEnum.NONE;
            ParamValue = -1;
            DecodedVal = -1;
            ElementDes = "";
            ByteIndex = ByteInd.NONE;
            bitOrderIndex = "";
            PayloadBytes = new List<byte>();

        }
    }

    /// <summary>
    /// Decoded field of an assertion. ParamValue is unsigned 64-bit so it can hold wide raw values.
    /// UnitDes and DisplayDesc carry display text and a display flag.
    /// </summary>
    public class AssertionMsgElement
    {
        public MsgDecodedEnum msgDecoded = MsgDecodedEnum.NONE;
        public UInt64 ParamValue = 0;
        public double DecodedVal = -1;
        public string ElementDes = "";
        public string UnitDes = "";
        public bool DisplayDesc = true;
        /// <summary>
        /// All descriptive values come from the caller. unitDes defaults to empty and displayDesc
        /// to true.
        /// </summary>
        public AssertionMsgElement(MsgDecodedEnum decodedEnum, UInt64 rawval, double decodedval, string dec, string unitDes = "",bool displayDesc = true)
        {
            msgDecoded = decodedEnum;
            ParamValue = rawval;
            DecodedVal = decodedval;
            ElementDes = dec;
            UnitDes = unitDes;
            DisplayDesc = displayDesc;
        }
        public AssertionMsgElement()
        {
            msgDecoded = MsgDecodedEnum.NONE;
            ParamValue = 0;
            DecodedVal = -1;
            ElementDes = "";
            UnitDes = "";
            DisplayDesc = true;
        }
    }

    public static class ExtensionMethods
    {
        /// <summary>
        /// Returns the first element whose msgDecoded matches. A null or empty list returns a fresh
        /// blank element (NONE, -1). A non-empty list with no match returns null, because Find's
        /// result replaces the blank. Exceptions are logged and the current msgElement is returned.
        /// </summary>
        public static QIMsgElement GetMsgElement(this List<QIMsgElement> theList, MsgDecodedEnum msgDecoded)
        {
            QIMsgElement msgElement = new QIMsgElement();
            try
            {
                if (theList != null && theList.Count > 0)
                    msgElement = theList.Find(x => x.msgDecoded == msgDecoded);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0}- {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return msgElement;
        }

        /// <summary>
        /// The blank element is always overwritten by Find, so the result is the first match or
        /// null. This overload has no empty-list fallback and no logging.
        /// </summary>
        public static AssertionMsgElement GetMsgElement(this List<AssertionMsgElement> theList, MsgDecodedEnum msgDecoded)
        {
            AssertionMsgElement assertionMsgElement = new AssertionMsgElement();
            assertionMsgElement = theList.Find(x => x.msgDecoded == msgDecoded);
            return assertionMsgElement;
        }
    }

    /// <summary>
    /// Messages for one phase, held in typed lists plus a combined IMsgs list. Adding to one list
    /// does not update the others, so callers fill each one they use.
    /// </summary>
    public class QIPhaseControl
    {
        public Phase_Type PhaseType = Phase_Type.Unknown;
        public List<QIMsg> qIMsgs = null;
        public List<AssersionMsg> assertMsgs = null;
        public List<iMsg> IMsgs = null;
        public int index = 0;
        public Status status = Status.None;
        /// <summary>
        /// A counter set from outside. The constructor starts it at zero.
        /// </summary>
        public int noOfPktsMissing = 0;
        public OperatingFrequency operatingFreq = OperatingFrequency.None;
        public QIPhaseControl()
        {
            PhaseType = Phase_Type.Unknown;
            qIMsgs = new List<QIMsg>();
            assertMsgs = new List<AssersionMsg>();
            IMsgs = new List<iMsg>();
            index = 0;
            status = Status.None;
            noOfPktsMissing = 0;
            operatingFreq = OperatingFrequency.None;
        }
    }

    /// <summary>
    /// Packets that make up one authentication message, with their assembled Payload and decoded
    /// elements. IsCompleteCertificate is not reset in the constructor and relies on its false
    /// initializer.
    /// </summary>
    public class AuthMsg
    {
        public AuthenticationMsgType AuthMsgType = AuthenticationMsgType.NONE;
        public int index = 0;
        public List<QIMsg> QiMsgs = null;
        public List<Byte> Payload = null;
        public List<QIMsgElement> msgElements = null;
        public double dStartTime = 0;
        public double dStopTime = 0;
        public bool IsCompleteCertificate = false;
        public AuthMsg()
        {
            AuthMsgType = AuthenticationMsgType.NONE;
            QiMsgs = new List<QIMsg>();
            Payload = new List<byte>();
            msgElements = new List<QIMsgElement>();
            index = 0;
            dStartTime = 0;
            dStopTime = 0;
        }

        /// <summary>
        /// FindAll returns a new list, so changes to the result don't affect QiMsgs. With no
        /// packets it returns an empty list.
        /// </summary>
        public List<QIMsg> GetPowerReceiver_AskMessages()
        {
            List<QIMsg> askMessages = new List<QIMsg>();
            if (QiMsgs.Count > 0)
                askMessages = QiMsgs.FindAll(x => x.msgCategory == MsgCategory.ASKMessage);
            return askMessages;
        }
        /// <summary>
        /// Same as the ASK filter but matches FSKMessage. The local name is reused, yet the list
        /// holds FSK packets.
        /// </summary>
        public List<QIMsg> GetPowerTransmitter_FSKMessages()
        {
            List<QIMsg> askMessages = new List<QIMsg>();
            if (QiMsgs.Count > 0)
                askMessages = QiMsgs.FindAll(x => x.msgCategory == MsgCategory.FSKMessage);
            return askMessages;
        }
    }
}
