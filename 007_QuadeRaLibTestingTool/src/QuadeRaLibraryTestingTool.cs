/*
 * Drives a BrivatraC3Controller from a Windows form: the user connects, picks a coil, sets the
 * load and rectified voltage, starts or stops packet capture, and polls live readings into labels
 * and a message log. The constructor creates the single controller that every handler and polling
 * thread shares. The combo box handler keeps the coil, coil voltage and default load in the fields
 * and text boxes that Set Load and the unit radio buttons read. Set Load, Start Capture and Stop
 * Capture do nothing unless the controller reports connection status 0, so Connect has to run
 * first. Read Values starts three polling threads that marshal results to the UI through Invoke;
 * each one stops once the shared stopcapture flag is set, and the message thread also stops on a
 * non-zero connection status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using QUADERA;
using SelbeRix;
namespace QuadeRaLibTestingTool
{
    public partial class QuadeRaLibraryTestingTool : Form
    {
        /// <summary>
        /// The one controller instance, created in the constructor and used by every handler and
        /// polling thread; it is not replaced anywhere in this class.
        /// </summary>
        BrivatraC3Controller c3Controller = null;
        /// <summary>
        /// Shared stop flag. The UI thread clears it when Start Capture or Read Values begins and
        /// sets it on Stop Capture or Stop Read. Each polling thread checks it once per pass and
        /// leaves its loop when it is true.
        /// </summary>
        bool stopcapture = false;
        /// <summary>
        /// Last connection status seen by updatedMssg. It stays -1 until that thread's first pass,
        /// and 0 is the value this form treats as connected.
        /// </summary>
        public int connectstat = -1;
        /// <summary>
        /// Coil voltage in volts for the selected coil, refreshed by the combo box handler from
        /// GetRxCoilValues. Set Load and the mA radio button use it to convert between ohms and
        /// milliamps.
        /// </summary>
        double dCoilVoltage = 4.2;
        /// <summary>
        /// Coil chosen in the combo box, used to look up the default load in ohms when a unit radio
        /// button changes.
        /// </summary>
        ValidatorCoilType coil = ValidatorCoilType.TPR_1A;

        public QuadeRaLibraryTestingTool()
        {
            // This has to run first because it creates the combo box and text boxes that the next
            // line touches.
            InitializeComponent();
            // Setting SelectedIndex to 0 raises the SelectedIndexChanged handler, which fills
            // coil, dCoilVoltage and both text boxes before c3Controller exists. That order works
            // only while the handler does not use the controller.
            CmboxCoilTypeSelection.SelectedIndex = 0;
            // No connection is attempted here; btnConnectButton_Click calls InitializeController.
            c3Controller = new BrivatraC3Controller();
        }

        /// <summary>
        /// Connects to the tester at the address in the TesterIpAddress app setting and shows the
        /// returned status, firmware version and serial number.
        /// </summary>
        private void btnConnectButton_Click(object sender, EventArgs e)
        {
            // ConfigurationManager.AppSettings returns null when the key is absent, and that null
            // is passed on to InitializeController unchanged.
            ConnectionSetupInfo initinfo = c3Controller.InitializeController(System.Configuration.ConfigurationManager.AppSettings["TesterIpAddress"]);
            // All three labels are filled from the result whether or not the connection succeeded,
            // so a failed attempt still shows its status text.
            lblControllerUpdate.Text = initinfo.TesterStatus;
            lblFwversionNo.Text = initinfo.FirmwareVersion;
            lblBoardserialNo.Text = initinfo.SerialNumber;
            // API mode is switched on only when the status string is exactly "Connected", compared
            // case-sensitively. The FormClosing handler switches it off again.
            if (initinfo.TesterStatus == "Connected")
                c3Controller.SetAPIMode(true);
        }
        /// <summary>
        /// Sends the load to the controller in constant-resistance mode, converting a milliamp
        /// entry to ohms first.
        /// </summary>
        private void btnSetLoad_Click(object sender, EventArgs e)
        {
            // Nothing happens unless the controller reports status 0, and no message is shown
            // otherwise.
            if (c3Controller.GetControllerConnectionStatus() == 0)
            {
                double dload = 0;
                // Text that does not parse leaves dload at 0, and in ohms mode that 0 is what gets
                // sent.
                double.TryParse(textboxloadupdate.Text, out dload);
                if (radbtnLoadinmA.Checked)
                {
                    // Ohms equal coil volts divided by amps: 4.2 V and 131.25 mA give 4.2 /
                    // 0.13125 = 32 ohms. The voltage used is dCoilVoltage from the coil table, not
                    // the Set Voltage text box. An entry of 0 mA divides by zero, which for
                    // doubles yields infinity rather than an exception.
                    dload = dCoilVoltage / (dload / 1000);
                }
                // CR_Mode is used for both units, which is why milliamps are turned into ohms
                // above.
                c3Controller.SetELoad(dload,EloadMode.CR_Mode);
            }
        }
        /// <summary>
        /// Sends the Set Voltage text box value to the controller without checking the connection
        /// status first. Text that does not parse sends 0.
        /// </summary>
        private void btnSetRectifiedvolt_Click(object sender, EventArgs e)
        {
            double dRectifiedvolt = 0;
            double.TryParse(txtboxRectifiedVoltage.Text, out dRectifiedvolt);
            c3Controller.SetRectifiedVoltage(dRectifiedvolt);
        }
        /// <summary>
        /// Starts capture for the selected coil in one of two ways, chosen by the Digital Ping
        /// check box. The Start button stays disabled until Stop Capture enables it again.
        /// </summary>
        private void btnStartCapture_Click(object sender, EventArgs e)
        {
            // Same connection gate as Set Load: nothing happens unless status 0 is reported.
            if (c3Controller.GetControllerConnectionStatus() == 0)
            {
                btnStartCapture.Enabled = false;
                // Clears the log so a new capture starts empty. stopcapture is reset so that
                // polling threads started later by Read Values keep running.
                richtxtboxdataupdate.Text = "";
                stopcapture = false;
                ValidatorCoilType selectedType = ValidatorCoilType.TPR_1A;
                // Maps the combo index to the enum's numeric value. Indexes 0 to 4 become 1 to 5,
                // and indexes 5 and 6 skip ahead to 10 and 11; for example, index 6 gives 6 + 5 =
                // 11. The same mapping is repeated in CmboxCoilTypeSelection_SelectedIndexChanged,
                // and both must stay in step with the combo box items.
                if (CmboxCoilTypeSelection.SelectedIndex < 5)
                    selectedType = (ValidatorCoilType)CmboxCoilTypeSelection.SelectedIndex + 1;
                else
                    selectedType = (ValidatorCoilType)(CmboxCoilTypeSelection.SelectedIndex + 5);
                // Digital ping is switched on or off on the controller before either capture path
                // starts.
                if (chkBoxDigitalPing.Checked)
                    c3Controller.EnableDigitalPing();
                else
                    c3Controller.DisableDigitalPing();

                // Digital ping path: only signal strength messages are enabled, capture starts,
                // and the coil type is set after capture has started. The other path sets the coil
                // type first.
                if (chkBoxDigitalPing.Checked)
                {
                    c3Controller.EnableOnlySSMessages(true);
                    c3Controller.StartSignalAndPacketCapture(null);
                    c3Controller.SetCoilType(selectedType);
                }
                else
                {
                    c3Controller.SetCoilType(selectedType);
                    // Custom mode is switched on before capture starts and before the packet list
                    // is sent; btnStopCapture_Click switches it back off.
                    c3Controller.Put(UrlAppMode.CustomAPIConfiguration_C3TPR, "PutCustomMode/true", true);
                    c3Controller.StartSignalAndPacketCapture(null);
                    // The list is sent in this order: signal strength (Id 0), identification (Id
                    // 1), configuration (Id 2) and control error (Id 3). The three ID/Config
                    // packets share preamble count 11, T_Silent 9.5, T_Start 15 and T_Wake 40.
                    List<QiPacketInfoModel> qilist = new List<QiPacketInfoModel>();
                    QiPacketInfoModel SignalStrengthMsg = new QiPacketInfoModel();
                    SignalStrengthMsg.phasetype = PhaseType.IDandConfigurationPhase;
                    SignalStrengthMsg.PreambleCount = 11;
                    SignalStrengthMsg.repetmsgindex=0;
                    SignalStrengthMsg.T_Silent=9.5;
                    SignalStrengthMsg.T_Start=15;
                    SignalStrengthMsg.T_Wake=40;
                    SignalStrengthMsg.PacketPhase = "ID/Config Phase";
                    SignalStrengthMsg.PacketStrength = "Signal Strength (0x01)";
                    SignalStrengthMsg.Id=0;
                    
                    // The single signal strength field is range-checked from 0 to 255 and carries
                    // no selected value.
                    QiPacketField PktChoice_SS = new QiPacketField();
                    PktChoice_SS.FieldName = "Signal_Strength_value";
                    PktChoice_SS.FieldDisplayString = "Signal Strength Value (B0-b7:0)";
                    PktChoice_SS.FieldType = FieldTypeEnum.decimal_RANGECheck;
                    PktChoice_SS.DefaultValue = "";
                    PktChoice_SS.Units = "";
                    PktChoice_SS.MinValue = "0";
                    PktChoice_SS.MaxValue = "255";
                    PktChoice_SS.Multipliers = "";
                    PktChoice_SS.ComboBoxEntries = new List<string>();
                    PktChoice_SS.FieldEnumName = FieldNameEnum.Signal_Strength_value;
                    PktChoice_SS.ElementId = 0;
                    PktChoice_SS.SelectedValue = "";
                    PktChoice_SS.PacketName = "Signal Strength (0x01)";
                    PktChoice_SS.FieldLength = 0;
                    PktChoice_SS.SelectedComboBox = "";
                    SignalStrengthMsg.SelectedPacketsPayLoadList.Add(PktChoice_SS);
                    qilist.Add(SignalStrengthMsg);

                    QiPacketInfoModel IDPacket = new QiPacketInfoModel();
                    IDPacket.PreambleCount = 11;
                    IDPacket.repetmsgindex = 0;
                    IDPacket.T_Silent = 9.5;
                    IDPacket.T_Start = 15;
                    IDPacket.T_Wake = 40;
                    IDPacket.Id= 1;
                    IDPacket.PacketPhase = "ID/Config Phase";
                    IDPacket.PacketStrength = "Identification Packet (0x71)";
                    IDPacket.phasetype = PhaseType.IDandConfigurationPhase;

                    // Identification payload: five fields with ElementId 0 to 4 in the order they
                    // are added, each tagged with the same packet name.
                    QiPacketField PktChoice_1 = new QiPacketField();
                    QiPacketField PktChoice_2 = new QiPacketField();
                    QiPacketField PktChoice_3 = new QiPacketField();
                    QiPacketField PktChoice_4 = new QiPacketField();
                    QiPacketField PktChoice_5 = new QiPacketField();

                    // Major and minor version are sent as 2 and 0. Every identification field
                    // keeps DefaultValue and SelectedValue equal.
                    PktChoice_1.FieldEnumName = FieldNameEnum.MajorVersion;
                    PktChoice_1.FieldName = "Major Version";
                    PktChoice_1.FieldDisplayString = "Major Version(B0-b7:4)";
                    PktChoice_1.FieldType = FieldTypeEnum.decimal_RANGECheck;
                    PktChoice_1.Units = "hex";
                    PktChoice_1.MinValue = "0";
                    PktChoice_1.MaxValue = "15";
                    PktChoice_1.Multipliers = "";
                    PktChoice_1.ComboBoxEntries = new List<string>();
                    PktChoice_1.ElementId = 0;
                    PktChoice_1.SelectedComboBox = "";
                    PktChoice_1.PacketName = "Identification Packet (0x71)";
                    PktChoice_1.DefaultValue = "2";
                    PktChoice_1.SelectedValue = "2";
                    PktChoice_1.FieldLength = 4;
                    IDPacket.SelectedPacketsPayLoadList.Add(PktChoice_1);

                    PktChoice_2.FieldEnumName = FieldNameEnum.MinorVersion;
                    PktChoice_2.FieldName = "Minor Version";
                    PktChoice_2.FieldType = FieldTypeEnum.decimal_RANGECheck;
                    PktChoice_2.Units = "hex";
                    PktChoice_2.MinValue = "0";
                    PktChoice_2.MaxValue = "15";
                    PktChoice_2.Multipliers = "";
                    PktChoice_2.ComboBoxEntries = new List<string>();
                    PktChoice_2.ElementId = 1;
                    PktChoice_2.PacketName = "Identification Packet (0x71)";
                    PktChoice_2.FieldLength = 4;
                    PktChoice_2.SelectedComboBox = "";
                    PktChoice_2.SelectedValue = "0";
                    PktChoice_2.DefaultValue = "0";
                    PktChoice_2.FieldDisplayString = "Minor Version(B0-b3:0)";
                    IDPacket.SelectedPacketsPayLoadList.Add(PktChoice_2);

                    // Manufacturer code and basic device identifier are hex-unit fields whose
                    // strings are passed exactly as written.
                    PktChoice_3.FieldName = "Manufacturer Code";
                    PktChoice_3.FieldType = FieldTypeEnum.decimal_RANGECheck;
                    PktChoice_3.DefaultValue = "010E";
                    PktChoice_3.SelectedValue = "010E";
                    PktChoice_3.Units = "hex";
                    PktChoice_3.MinValue = "0";
                    PktChoice_3.MaxValue = "65535";
                    PktChoice_3.Multipliers = "";
                    PktChoice_3.ComboBoxEntries = new List<string>();
                    PktChoice_3.FieldEnumName = FieldNameEnum.ManufacturerCode;
                    PktChoice_3.ElementId = 2;
                    PktChoice_3.PacketName = "Identification Packet (0x71)";
                    PktChoice_3.FieldLength = 4;
                    PktChoice_3.SelectedComboBox = "";
                    PktChoice_3.FieldDisplayString = "Manufacturer Code(B1-B2)";
                    IDPacket.SelectedPacketsPayLoadList.Add(PktChoice_3);

                    PktChoice_4.FieldName = "Ext";
                    // Ext is a binary field limited to 0 or 1 and is sent as 0.
                    PktChoice_4.FieldType = FieldTypeEnum.bool_OperationBinary;
                    PktChoice_4.DefaultValue = "0";
                    PktChoice_4.Units = "";
                    PktChoice_4.MinValue = "0";
                    PktChoice_4.MaxValue = "1";
                    PktChoice_4.Multipliers = "";
                    PktChoice_4.ComboBoxEntries = new List<string>();
                    PktChoice_4.FieldEnumName = FieldNameEnum.Ext;
                    PktChoice_4.ElementId = 3;
                    PktChoice_4.SelectedValue = "0";
                    PktChoice_4.PacketName = "Identification Packet (0x71)";
                    PktChoice_4.FieldLength = 4;
                    PktChoice_4.SelectedComboBox = "";
                    PktChoice_4.FieldDisplayString = "Ext(B3-b7:7)";
                    IDPacket.SelectedPacketsPayLoadList.Add(PktChoice_4);

                    PktChoice_5.FieldName = "Basic Device Identifier";
                    PktChoice_5.FieldType = FieldTypeEnum.decimal_RANGECheck;
                    PktChoice_5.DefaultValue = "30313235";
                    PktChoice_5.Units = "hex";
                    PktChoice_5.MinValue = "0";
                    PktChoice_5.MaxValue = "2147483647";
                    PktChoice_5.Multipliers = "";
                    PktChoice_5.ComboBoxEntries = new List<string>();
                    PktChoice_5.FieldEnumName = FieldNameEnum.BasicDevice;
                    PktChoice_5.ElementId = 4;
                    PktChoice_5.SelectedValue = "30313235";
                    PktChoice_5.PacketName = "Identification Packet (0x71)";
                    PktChoice_5.FieldLength = 4;
                    PktChoice_5.SelectedComboBox = "";
                    PktChoice_5.FieldDisplayString = "Basic Device Identifier(B3-B6)";
                    IDPacket.SelectedPacketsPayLoadList.Add(PktChoice_5);
                    qilist.Add(IDPacket);

                    // Configuration payload of sixteen fields. The list order is the order of the
                    // Add calls further down, not the order in which the variables are declared or
                    // filled in.
                    QiPacketInfoModel ConfigPacket = new QiPacketInfoModel();
                    ConfigPacket.PreambleCount = 11;
                    ConfigPacket.repetmsgindex=0;
                    ConfigPacket.T_Silent=9.5;
                    ConfigPacket.T_Start=15;
                    ConfigPacket.T_Wake=40;
                    ConfigPacket.Id= 2;
                    ConfigPacket.PacketPhase = "ID/Config Phase";
                    ConfigPacket.PacketStrength = "Configuration (0x51)";
                    ConfigPacket.phasetype = PhaseType.IDandConfigurationPhase;

                    QiPacketField PktChoice_1_CPL1 = new QiPacketField();
                    QiPacketField PktChoice_1_CPL2 = new QiPacketField();
                    QiPacketField PktChoice_1_CPL3 = new QiPacketField();
                    QiPacketField PktChoice_1_CPL4 = new QiPacketField();
                    QiPacketField PktChoice_1_CPL5 = new QiPacketField();
                    QiPacketField PktChoice_1_CPL6 = new QiPacketField();
                    QiPacketField PktChoice_1_CPL7 = new QiPacketField();
                    QiPacketField PktChoice_1_CPL8 = new QiPacketField();
                    QiPacketField PktChoice_1_CPL13 = new QiPacketField();
                    QiPacketField PktChoice_1_CP1 = new QiPacketField();
                    QiPacketField PktChoice_1_CP2 = new QiPacketField();
                    QiPacketField PktChoice_1_CP3 = new QiPacketField();
                    QiPacketField PktChoice_1_CP4 = new QiPacketField();

                    PktChoice_1_CPL1.FieldName = "Power_Class";
                    PktChoice_1_CPL1.FieldDisplayString = "Power Class (B0-b7:6)";
                    // Power class is the first field added. Its range is 0 to 3 and it is sent as
                    // 0.
                    PktChoice_1_CPL1.FieldType = FieldTypeEnum.bool_OperationBinary;
                    PktChoice_1_CPL1.DefaultValue = "0";
                    PktChoice_1_CPL1.Units = "";
                    PktChoice_1_CPL1.MinValue = "0";
                    PktChoice_1_CPL1.MaxValue = "3";
                    PktChoice_1_CPL1.Multipliers = "";
                    PktChoice_1_CPL1.ComboBoxEntries = new List<string>();
                    PktChoice_1_CPL1.FieldEnumName = FieldNameEnum.Power_Class;
                    PktChoice_1_CPL1.ElementId = 0;
                    PktChoice_1_CPL1.SelectedValue = "0";
                    PktChoice_1_CPL1.PacketName = "Configuration (0x51)";
                    PktChoice_1_CPL1.FieldLength = 15;
                    PktChoice_1_CPL1.SelectedComboBox = "";
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CPL1);

                    PktChoice_1_CPL3.FieldName = "Zero";
                    PktChoice_1_CPL3.FieldDisplayString = "Zero (B2:b3)";
                    PktChoice_1_CPL3.FieldType = FieldTypeEnum.bool_OperationBinary;
                    PktChoice_1_CPL3.DefaultValue = "0";
                    PktChoice_1_CPL3.Units = "";
                    PktChoice_1_CPL3.MinValue = "0";
                    PktChoice_1_CPL3.MaxValue = "1";
                    PktChoice_1_CPL3.Multipliers = "";
                    PktChoice_1_CPL3.ComboBoxEntries = new List<string>();
                    PktChoice_1_CPL3.FieldEnumName = FieldNameEnum.ZeroChoice;
                    PktChoice_1_CPL3.ElementId = 5;
                    PktChoice_1_CPL3.SelectedValue = "0";
                    PktChoice_1_CPL3.PacketName = "Configuration (0x51)";
                    PktChoice_1_CPL3.FieldLength = 15;
                    PktChoice_1_CPL3.SelectedComboBox = "";
                    // This reserved field sets isReservedPkt, and it is the only field in any of
                    // the four packets that does.
                    PktChoice_1_CPL2.FieldName = "Reserved";
                    PktChoice_1_CPL2.FieldDisplayString = "Reserved (B1:B1)";
                    PktChoice_1_CPL2.FieldType = FieldTypeEnum.decimal_RANGECheck;
                    PktChoice_1_CPL2.DefaultValue = "0";
                    PktChoice_1_CPL2.Units = "hex";
                    PktChoice_1_CPL2.MinValue = "0";
                    PktChoice_1_CPL2.MaxValue = "255";
                    PktChoice_1_CPL2.Multipliers = "";
                    PktChoice_1_CPL2.ComboBoxEntries = new List<string>();
                    PktChoice_1_CPL2.FieldEnumName = FieldNameEnum.ReservedHEX;
                    PktChoice_1_CPL2.ElementId = 2;
                    PktChoice_1_CPL2.SelectedValue = "0";
                    PktChoice_1_CPL2.PacketName = "Configuration (0x51)";
                    PktChoice_1_CPL2.FieldLength = 15;
                    PktChoice_1_CPL2.SelectedComboBox = "";
                    PktChoice_1_CPL2.isReservedPkt= true;

                    

                    PktChoice_1_CPL13.FieldName = "Count";
                    PktChoice_1_CPL13.FieldDisplayString = "Count (B2-b2:0)";
                    PktChoice_1_CPL13.FieldType = FieldTypeEnum.bool_OperationBinary;
                    PktChoice_1_CPL13.DefaultValue = "0";
                    PktChoice_1_CPL13.Units = "";
                    PktChoice_1_CPL13.MinValue = "0";
                    PktChoice_1_CPL13.MaxValue = "7";
                    PktChoice_1_CPL13.Multipliers = "";
                    PktChoice_1_CPL13.ComboBoxEntries = new List<string>();
                    PktChoice_1_CPL13.FieldEnumName = FieldNameEnum.CountChoice;
                    PktChoice_1_CPL13.ElementId = 6;
                    PktChoice_1_CPL13.SelectedValue = "0";
                    PktChoice_1_CPL13.PacketName = "Configuration (0x51)";
                    PktChoice_1_CPL13.FieldLength = 15;
                    PktChoice_1_CPL13.SelectedComboBox = "";
                    
                    PktChoice_1_CPL4.FieldName = "Window_Size";
                    PktChoice_1_CPL4.FieldDisplayString = "Window Size (B3-b7:3)";
                    PktChoice_1_CPL4.FieldType = FieldTypeEnum.bool_OperationBinary;
                    PktChoice_1_CPL4.DefaultValue = "64";
                    PktChoice_1_CPL4.Units = "ms";
                    PktChoice_1_CPL4.MinValue = "0";
                    PktChoice_1_CPL4.MaxValue = "124";
                    PktChoice_1_CPL4.Multipliers = "4";
                    PktChoice_1_CPL4.ComboBoxEntries = new List<string>();
                    PktChoice_1_CPL4.FieldEnumName = FieldNameEnum.Window_Size;
                    PktChoice_1_CPL4.ElementId = 7;
                    PktChoice_1_CPL4.SelectedValue = "64";
                    PktChoice_1_CPL4.PacketName = "Configuration (0x51)";
                    PktChoice_1_CPL4.FieldLength = 15;
                    PktChoice_1_CPL4.SelectedComboBox = "";
                    // These two lines overwrite the 64 ms default and selection set above, so
                    // Window_Size is sent with value 0.
                    PktChoice_1_CPL4.DefaultValue = "0";
                    PktChoice_1_CPL4.SelectedValue = "0";
                    PktChoice_1_CPL5.FieldName = "Window_Offset";
                    PktChoice_1_CPL5.FieldDisplayString = "Window Offset (B3-b2:0)";
                    PktChoice_1_CPL5.FieldType = FieldTypeEnum.bool_OperationBinary;
                    PktChoice_1_CPL5.DefaultValue = "16";
                    PktChoice_1_CPL5.Units = "ms";
                    PktChoice_1_CPL5.MinValue = "0";
                    PktChoice_1_CPL5.MaxValue = "28";
                    PktChoice_1_CPL5.Multipliers = "4";
                    PktChoice_1_CPL5.ComboBoxEntries = new List<string>();
                    PktChoice_1_CPL5.FieldEnumName = FieldNameEnum.Window_Offset;
                    PktChoice_1_CPL5.ElementId = 8;
                    PktChoice_1_CPL5.SelectedValue = "16";
                    PktChoice_1_CPL5.PacketName = "Configuration (0x51)";
                    PktChoice_1_CPL5.FieldLength = 15;
                    PktChoice_1_CPL5.SelectedComboBox = "";
                    // Likewise, the 16 set above is overwritten, so Window_Offset is sent as 0.
                    PktChoice_1_CPL5.DefaultValue = "0";
                    PktChoice_1_CPL5.SelectedValue = "0";

                    

                    PktChoice_1_CPL6.FieldName = "Neg";
                    PktChoice_1_CPL6.FieldDisplayString = "Neg (B4-b7:7)";
                    PktChoice_1_CPL6.FieldType = FieldTypeEnum.bool_OperationBinary;
                    PktChoice_1_CPL6.DefaultValue = "0";
                    PktChoice_1_CPL6.Units = "";
                    PktChoice_1_CPL6.MinValue = "0";
                    PktChoice_1_CPL6.MaxValue = "1";
                    PktChoice_1_CPL6.Multipliers = "";
                    PktChoice_1_CPL6.ComboBoxEntries = new List<string>();
                    PktChoice_1_CPL6.FieldEnumName = FieldNameEnum.Neg;
                    PktChoice_1_CPL6.ElementId = 9;
                    PktChoice_1_CPL6.SelectedValue = "0";
                    PktChoice_1_CPL6.PacketName = "Configuration (0x51)";
                    PktChoice_1_CPL6.FieldLength = 15;
                    PktChoice_1_CPL6.SelectedComboBox = "";
                    PktChoice_1_CPL7.FieldName = "Polarity";
                    PktChoice_1_CPL7.FieldDisplayString = "Pol (B4-b6:6)";
                    PktChoice_1_CPL7.FieldType = FieldTypeEnum.bool_OperationBinary;
                    PktChoice_1_CPL7.DefaultValue = "0";
                    PktChoice_1_CPL7.Units = "";
                    PktChoice_1_CPL7.MinValue = "0";
                    PktChoice_1_CPL7.MaxValue = "1";
                    PktChoice_1_CPL7.Multipliers = "";
                    PktChoice_1_CPL7.ComboBoxEntries = new List<string>();
                    PktChoice_1_CPL7.FieldEnumName = FieldNameEnum.Polarity;
                    PktChoice_1_CPL7.ElementId = 10;
                    PktChoice_1_CPL7.SelectedValue = "0";
                    PktChoice_1_CPL7.PacketName = "Configuration (0x51)";
                    PktChoice_1_CPL7.FieldLength = 15;
                    PktChoice_1_CPL7.SelectedComboBox = "";
                    PktChoice_1_CPL8.FieldName = "Depth";
                    PktChoice_1_CPL8.FieldDisplayString = "Depth (B4-b5:4)";
                    PktChoice_1_CPL8.FieldType = FieldTypeEnum.bool_OperationBinary;
                    PktChoice_1_CPL8.DefaultValue = "0";
                    PktChoice_1_CPL8.Units = "";
                    PktChoice_1_CPL8.MinValue = "0";
                    PktChoice_1_CPL8.MaxValue = "3";
                    PktChoice_1_CPL8.Multipliers = "";
                    PktChoice_1_CPL8.ComboBoxEntries = new List<string>();
                    PktChoice_1_CPL8.FieldEnumName = FieldNameEnum.Depth;
                    PktChoice_1_CPL8.ElementId = 11;
                    PktChoice_1_CPL8.SelectedValue = "0";
                    PktChoice_1_CPL8.PacketName = "Configuration (0x51)";
                    PktChoice_1_CPL8.FieldLength = 15;
                    PktChoice_1_CPL8.SelectedComboBox = "";

                    // Reference power is the second field added, directly after power class, and
                    // is sent as 10.
                    PktChoice_1_CP1.FieldName = "Reference Power";
                    PktChoice_1_CP1.FieldDisplayString = "Reference Power (B0-b5:0)";
                    PktChoice_1_CP1.FieldType = FieldTypeEnum.bool_OperationBinary;
                    PktChoice_1_CP1.DefaultValue = "10";
                    PktChoice_1_CP1.Units = "";
                    PktChoice_1_CP1.MinValue = "0";
                    PktChoice_1_CP1.MaxValue = "63";
                    PktChoice_1_CP1.Multipliers = "";
                    PktChoice_1_CP1.ComboBoxEntries = new List<string>();
                    PktChoice_1_CP1.FieldEnumName = FieldNameEnum.ReferenceLowPower;
                    PktChoice_1_CP1.ElementId = 0;
                    PktChoice_1_CP1.SelectedValue = "10";
                    PktChoice_1_CP1.PacketName = "Configuration (0x51)";
                    PktChoice_1_CP1.FieldLength = 15;
                    PktChoice_1_CP1.SelectedComboBox = "";
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CP1);

                    // The reserved field filled in earlier is added third, between reference power
                    // and the first Zero bit.
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CPL2);

                    PktChoice_1_CP2.FieldName = "Zero";
                    PktChoice_1_CP2.FieldDisplayString = "Zero (B2:b7)";
                    PktChoice_1_CP2.FieldType = FieldTypeEnum.bool_OperationBinary;
                    PktChoice_1_CP2.DefaultValue = "0";
                    PktChoice_1_CP2.Units = "";
                    PktChoice_1_CP2.MinValue = "0";
                    PktChoice_1_CP2.MaxValue = "1";
                    PktChoice_1_CP2.Multipliers = "";
                    PktChoice_1_CP2.ComboBoxEntries = new List<string>();
                    PktChoice_1_CP2.FieldEnumName = FieldNameEnum.ZeroChoice;
                    PktChoice_1_CP2.ElementId = 0;
                    PktChoice_1_CP2.SelectedValue = "0";
                    PktChoice_1_CP2.PacketName = "Configuration (0x51)";
                    PktChoice_1_CP2.FieldLength = 15;
                    PktChoice_1_CP2.SelectedComboBox = "";
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CP2);

                    PktChoice_1_CP4.FieldName = "AI";
                    PktChoice_1_CP4.FieldDisplayString = "AI (B2:b6)";
                    PktChoice_1_CP4.FieldType = FieldTypeEnum.bool_OperationBinary;
                    PktChoice_1_CP4.DefaultValue = "0";
                    PktChoice_1_CP4.Units = "";
                    PktChoice_1_CP4.MinValue = "0";
                    PktChoice_1_CP4.MaxValue = "1";
                    PktChoice_1_CP4.Multipliers = "";
                    PktChoice_1_CP4.ComboBoxEntries = new List<string>();
                    PktChoice_1_CP4.FieldEnumName = FieldNameEnum.ReservedAI;
                    PktChoice_1_CP4.ElementId = 0;
                    PktChoice_1_CP4.SelectedValue = "0";
                    PktChoice_1_CP4.PacketName = "Configuration (0x51)";
                    PktChoice_1_CP4.FieldLength = 15;
                    PktChoice_1_CP4.SelectedComboBox = "";
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CP4);

                    PktChoice_1_CP3.FieldName = "Reserved";
                    PktChoice_1_CP3.FieldDisplayString = "Reserved (B2:b5)";
                    PktChoice_1_CP3.FieldType = FieldTypeEnum.bool_OperationBinary;
                    PktChoice_1_CP3.DefaultValue = "0";
                    PktChoice_1_CP3.Units = "";
                    PktChoice_1_CP3.MinValue = "0";
                    PktChoice_1_CP3.MaxValue = "1";
                    PktChoice_1_CP3.Multipliers = "";
                    PktChoice_1_CP3.ComboBoxEntries = new List<string>();
                    PktChoice_1_CP3.FieldEnumName = FieldNameEnum.ReservedHEX;
                    PktChoice_1_CP3.ElementId = 0;
                    PktChoice_1_CP3.SelectedValue = "0";
                    PktChoice_1_CP3.PacketName = "Configuration (0x51)";
                    PktChoice_1_CP3.FieldLength = 15;
                    PktChoice_1_CP3.SelectedComboBox = "";
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CP3);

                    QiPacketField PktChoice_1_CP5 = new QiPacketField();
                    PktChoice_1_CP5.FieldName = "OB";
                    PktChoice_1_CP5.FieldDisplayString = "OB (B2:b4)";
                    PktChoice_1_CP5.FieldType = FieldTypeEnum.decimal_RANGECheck;
                    PktChoice_1_CP5.DefaultValue = "0";
                    PktChoice_1_CP5.Units = "";
                    PktChoice_1_CP5.MinValue = "0";
                    PktChoice_1_CP5.MaxValue = "1";
                    PktChoice_1_CP5.Multipliers = "";
                    PktChoice_1_CP5.ComboBoxEntries = new List<string>();
                    PktChoice_1_CP5.FieldEnumName = FieldNameEnum.OB;
                    PktChoice_1_CP5.ElementId = 0;
                    PktChoice_1_CP5.SelectedValue = "0";
                    PktChoice_1_CP5.PacketName = "Configuration (0x51)";
                    PktChoice_1_CP5.FieldLength = 15;
                    PktChoice_1_CP5.SelectedComboBox = "";
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CP5);
                    // The fields filled in near the top (Zero, Count, Window_Size, Window_Offset,
                    // Neg, Polarity, Depth) are added only now, after OB.
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CPL3);
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CPL13);

                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CPL4);
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CPL5);
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CPL6);
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CPL7);
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CPL8);


                    QiPacketField PktChoice_1_CP6 = new QiPacketField();
                    PktChoice_1_CP6.FieldName = "Buffer Size";
                    PktChoice_1_CP6.FieldDisplayString = "Buffer Size (B4-b3:1)";
                    PktChoice_1_CP6.FieldType = FieldTypeEnum.decimal_RANGECheck;
                    PktChoice_1_CP6.DefaultValue = "7";
                    PktChoice_1_CP6.Units = "";
                    PktChoice_1_CP6.MinValue = "0";
                    PktChoice_1_CP6.MaxValue = "7";
                    PktChoice_1_CP6.Multipliers = "";
                    PktChoice_1_CP6.ComboBoxEntries = new List<string>();
                    PktChoice_1_CP6.FieldEnumName = FieldNameEnum.BufferSize;
                    PktChoice_1_CP6.ElementId = 0;
                    // Buffer size lists 7 as its default but sends a selected value of 0.
                    PktChoice_1_CP6.SelectedValue = "0";
                    PktChoice_1_CP6.PacketName = "Configuration (0x51)";
                    PktChoice_1_CP6.FieldLength = 15;
                    PktChoice_1_CP6.SelectedComboBox = "";
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CP6);

                    QiPacketField PktChoice_1_CP7 = new QiPacketField();
                    PktChoice_1_CP7.FieldName = "Dup";
                    PktChoice_1_CP7.FieldDisplayString = "Dup (B4-b0)";
                    PktChoice_1_CP7.FieldType = FieldTypeEnum.decimal_RANGECheck;
                    PktChoice_1_CP7.DefaultValue = "0";
                    PktChoice_1_CP7.Units = "";
                    PktChoice_1_CP7.MinValue = "0";
                    PktChoice_1_CP7.MaxValue = "1";
                    PktChoice_1_CP7.Multipliers = "";
                    PktChoice_1_CP7.ComboBoxEntries = new List<string>();
                    PktChoice_1_CP7.FieldEnumName = FieldNameEnum.Dup;
                    PktChoice_1_CP7.ElementId = 0;
                    PktChoice_1_CP7.SelectedValue = "0";
                    PktChoice_1_CP7.PacketName = "Configuration (0x51)";
                    PktChoice_1_CP7.FieldLength = 15;
                    PktChoice_1_CP7.SelectedComboBox = "";
                    // Dup is the last of the sixteen configuration fields.
                    ConfigPacket.SelectedPacketsPayLoadList.Add(PktChoice_1_CP7);
                    qilist.Add(ConfigPacket);

                    // Control error is the only Power Tx Phase entry. Its T_Recevied comes from
                    // the coil (1500, 3900 or 2000), while T_Interval 250, T_Control 24 and
                    // T_Charge 1000 are the same for every coil.
                    QiPacketInfoModel ControlError1 = new QiPacketInfoModel();
                    ControlError1.Id = 3;
                    ControlError1.PreambleCount = 11;
                    ControlError1.repetmsgindex = 0;
                    ControlError1.T_Interval = 250;
                    ControlError1.T_Silent = 9.5;
                    ControlError1.T_Recevied = Get_Received_BasedonCoil(selectedType);
                    ControlError1.T_Control = 24;
                    ControlError1.T_Charge = 1000;
                    ControlError1.PacketPhase = "Power Tx Phase";
                    ControlError1.PacketStrength = "Control Error (0x03)";
                    ControlError1.phasetype = PhaseType.PowerTransferPhase;

                    QiPacketField PktChoice_11 = new QiPacketField();
                    PktChoice_11.FieldName = "Control Error value";
                    PktChoice_11.FieldDisplayString = "Control Error value (B0-b7:0)";
                    PktChoice_11.FieldType = FieldTypeEnum.decimal_RANGECheck;
                    PktChoice_11.DefaultValue = "";
                    PktChoice_11.Units = "";
                    PktChoice_11.MinValue = "-127";
                    PktChoice_11.MaxValue = "128";
                    PktChoice_11.Multipliers = "";
                    PktChoice_11.ComboBoxEntries = new List<string>();
                    PktChoice_11.FieldEnumName = FieldNameEnum.Sig_Strength_State;
                    PktChoice_11.ElementId = 0;
                    PktChoice_11.SelectedValue = "";
                    PktChoice_11.PacketName = "Control Error (0x03)";
                    PktChoice_11.FieldLength = 0;
                    PktChoice_11.SelectedComboBox = "";
                    // Its one field is range-checked from -127 to 128 and has no selected value.
                    ControlError1.SelectedPacketsPayLoadList.Add(PktChoice_11);
                    qilist.Add(ControlError1);
                    // All four packet descriptions go to the controller in a single call, after
                    // custom mode is on and capture has started.
                    c3Controller.SendMessages(qilist);
                }
            }
        }
        /// <summary>
        /// Returns the received timing for the control error packet by coil. TPR_1A to TPR_1E,
        /// TPR_4, TPR_5 and TPR_1F give 1500, TPR_6 gives 3900, and TPR_7 or any other value falls
        /// through to 2000.
        /// </summary>
        private double Get_Received_BasedonCoil(ValidatorCoilType selectedCoil)
        {
            double T_Received = 0;
            if (selectedCoil == ValidatorCoilType.TPR_1A || selectedCoil == ValidatorCoilType.TPR_1B || selectedCoil == ValidatorCoilType.TPR_1C || selectedCoil == ValidatorCoilType.TPR_1D || selectedCoil == ValidatorCoilType.TPR_1E || selectedCoil == ValidatorCoilType.TPR_4 || selectedCoil == ValidatorCoilType.TPR_5 || selectedCoil == ValidatorCoilType.TPR_1F )
                T_Received = 1500;
            else if (selectedCoil == ValidatorCoilType.TPR_6)
                T_Received = 3900;
            else
                T_Received = 2000;
            return T_Received;
        }

        /// <summary>
        /// Stops capture and turns off the signal-strength-only and custom modes. Custom mode is
        /// turned off even if the digital ping path never turned it on.
        /// </summary>
        private void btnStopCapture_Click(object sender, EventArgs e)
        {
            if (c3Controller.GetControllerConnectionStatus() == 0)
            {
                c3Controller.EnableOnlySSMessages(false);
                c3Controller.StopSignalAndPacketCapture();
                btnStartCapture.Enabled = true;
                // Setting stopcapture here also ends the polling threads started by Read Values.
                // Read Values is enabled again so the threads can be restarted.
                stopcapture = true;
                btnReadvalues.Enabled = true;
                // Custom mode is switched off last, after capture has stopped.
                c3Controller.Put(UrlAppMode.CustomAPIConfiguration_C3TPR, "PutCustomMode/false", false);
            }
        }
        /// <summary>
        /// Starts live reading. The button stays disabled until Stop Read or Stop Capture enables
        /// it again, so the UI cannot start a second set of polling threads while one set runs.
        /// </summary>
        private void btnReadvalues_Click(object sender, EventArgs e)
        {
            btnReadvalues.Enabled = false;
            richtxtboxdataupdate.Text = "";
            // The flag must be false before the threads start, or each loop would leave after its
            // first pass.
            stopcapture = false;
            DoupdatedMessages();
        }
        /// <summary>
        /// Starts three polling threads: one for signal strength, one for Qi messages with
        /// rectified readings, and one for received power. They are foreground threads, which is
        /// Thread's default, so each keeps running until its own loop ends.
        /// </summary>
        public void DoupdatedMessages()
        {
            richtxtboxdataupdate.Text="";
           // The threads are not stored anywhere. The only ways to end them are the stopcapture
           // flag or, for the message thread, a lost connection.
           Thread t1 = new Thread(UpdateSSvalue);
            t1.Start();
           Thread t2 = new Thread(updatedMssg);
            t2.Start();
            Thread t3 = new Thread(updateRPPvalues);
            t3.Start();
        }
        /// <summary>
        /// Polls signal strength every 20 ms and shows it as value plus voltage, for example "120
        /// (3.5 V)" for a value of 120 and 3.5 volts.
        /// </summary>
        private void UpdateSSvalue()
        {
            while (true)
            {
                SignalStrengthModel ssmodel = c3Controller.GetSignalStrengthValue();
                // The label is set through Invoke because this runs on a worker thread, and
                // WinForms controls may only be changed on the thread that created them.
                lblSSvalue.Invoke(new Action(() => lblSSvalue.Text = ssmodel.SignalStrengthValue.ToString() + " (" + ssmodel.SignalStrengthVoltage.ToString() + " V)"));
                // The flag is checked after the update, so one more reading is shown after
                // stopcapture is set.
                if (stopcapture)
                {
                    break;
                }
                System.Threading.Thread.Sleep(20);
            }
        }
        /// <summary>
        /// Same loop as UpdateSSvalue, applied to received power: read, show through Invoke, check
        /// the flag, then wait 20 ms.
        /// </summary>
        public void updateRPPvalues()
        {
            while (true)
            {
                // The value is turned into a string on the worker thread, so the Invoke delegate
                // only assigns text.
                string strtempss = c3Controller.GetReceivedPowerValue().ToString();
                lblReceivedPower.Invoke(new Action(() => lblReceivedPower.Text = strtempss));
                if (stopcapture)
                {
                    break;
                }
                System.Threading.Thread.Sleep(20);
            }
        }
        /// <summary>
        /// Polls every 50 ms. It leaves at once when the connection status is not 0; otherwise it
        /// shows rectified voltage, current and power and appends new Qi messages to the log.
        /// </summary>
        public void updatedMssg()
        {
            // Any exception thrown inside the loop ends this thread without a report. The signal
            // strength and received power threads keep running on their own.
            try
            {
                while (true)
                {
                    // connectstat is public and written on each pass, so other code can read the
                    // last status this thread saw.
                    connectstat = c3Controller.GetControllerConnectionStatus();
                    if (connectstat != 0)
                    {
                        break;
                    }
                    // Each pass appends whatever this call returns. The log is cleared only by
                    // Start Capture and Read Values.
                    List<QIMessages> mssgs = c3Controller.GetLatestQIMessages(false);
                    string strtemp = "";
                    // One reading feeds all three labels, so the voltage, current and power shown
                    // together come from the same call.
                    RxCoilRectifiedReadingsModel resmodel = c3Controller.GetLiveRectifiedMeasurements();
                    lblRectifidVolt.Invoke(new Action(() => lblRectifidVolt.Text = resmodel.RectifiedVoltage.ToString()));
                    lblRectfiedCurrent.Invoke(new Action(() => lblRectfiedCurrent.Text = resmodel.RectifiedCurrent.ToString()));
                    lblRectifiedPower.Invoke(new Action(() => lblRectifiedPower.Text = resmodel.RxPower.ToString()));
                    // Each message becomes one line. Times use the custom format ##.####, which
                    // rounds to four decimals and drops a leading zero (0.5 prints as .5, and
                    // 12.34567 as 12.3457). The "= value" part is added only when Value is not
                    // empty.
                    for (int i = 0; i < mssgs.Count; i++)
                    {
                        if (mssgs[i].Value != "")
                            strtemp = strtemp + "StartTime = " + mssgs[i].StartTime.ToString("##.####") + "s -- StopTime = " + mssgs[i].StopTime.ToString("##.####") + "s -- " + mssgs[i].PktType + " = " + mssgs[i].Value + Environment.NewLine;
                        else
                            strtemp = strtemp + "StartTime = " + mssgs[i].StartTime.ToString("##.####") + "s -- StopTime = " + mssgs[i].StopTime.ToString("##.####") + "s -- " + mssgs[i].PktType + Environment.NewLine;
                    }
                    // Nothing is appended when there were no messages, so the log scrolls only
                    // when new text arrives.
                    if (strtemp != "")
                    {
                        // AppendText and ScrollToCaret run in separate Invoke calls, both on the
                        // UI thread, so the view moves to the text just added.
                        richtxtboxdataupdate.Invoke(new Action(() => richtxtboxdataupdate.AppendText(strtemp)));
                        richtxtboxdataupdate.Invoke(new Action(() => richtxtboxdataupdate.ScrollToCaret()));
                    }
                    System.Threading.Thread.Sleep(50);
                    // The flag is checked after the sleep, so stopping can take up to one 50 ms
                    // wait plus one more pass.
                    if (stopcapture)
                    {
                        break;
                    }

                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Stops only the polling threads; capture on the controller keeps running until Stop
        /// Capture.
        /// </summary>
        private void btnStopread_Click(object sender, EventArgs e)
        {
            // The threads notice the flag on their next check, not immediately.
            stopcapture = true;
            btnReadvalues.Enabled = true;
        }
        /// <summary>
        /// Turns API mode off on close, pairing with SetAPIMode(true) in the Connect handler. It
        /// runs even if no connection was ever made.
        /// </summary>
        private void QuadeRaLibraryTestingTool_FormClosing(object sender, FormClosingEventArgs e)
        {
            c3Controller.SetAPIMode(false);
        }
        /// <summary>
        /// Shows ohms and resets the load box to the coil's default ohms, discarding any typed
        /// value. CheckedChanged fires on both check and uncheck, and this handler does not test
        /// Checked, so it also runs when the mA button is chosen.
        /// </summary>
        private void radbtnOhms_CheckedChanged(object sender, EventArgs e)
        {
            lblUnitsupdate.Text = "Ohms";
            textboxloadupdate.Text = GetSetLoadValues(coil).ToString();
        }

        private void radbtnLoadinmA_CheckedChanged(object sender, EventArgs e)
        {
            
            lblUnitsupdate.Text = "mA";
            // The coil voltage over the coil's default load in ohms, in mA (7 V and 32 ohms give 218.75).
            double load = dCoilVoltage / GetSetLoadValues(coil) * 1000;
            // The number uses ToString's default formatting, so a value such as 131.25 (4.2 V over
            // 32 ohms) appears unrounded.
            textboxloadupdate.Text = load.ToString();
        }

        /// <summary>
        /// Returns the coil voltage in volts from a table kept in millivolts. TPR_1B gives 7000 /
        /// 1000 = 7, and any coil not listed keeps the 4200 default and gives 4.2.
        /// </summary>
        public double GetRxCoilValues(ValidatorCoilType coiltype)
        {
            double dRxCoilValue = 4200;
            if (coiltype == ValidatorCoilType.TPR_1A)
                dRxCoilValue = 4200;
            else if (coiltype == ValidatorCoilType.TPR_1B)
                dRxCoilValue = 7000;
            else if (coiltype == ValidatorCoilType.TPR_1C)
                dRxCoilValue = 4200;
            else if (coiltype == ValidatorCoilType.TPR_1D)
                dRxCoilValue = 7500;
            else if (coiltype == ValidatorCoilType.TPR_1E)
                dRxCoilValue = 5000;
            else if (coiltype == ValidatorCoilType.TPR_4)
                dRxCoilValue = 8500;
            else if (coiltype == ValidatorCoilType.TPR_5)
                dRxCoilValue = 4200;
            else if (coiltype == ValidatorCoilType.TPR_6)
                dRxCoilValue = 5000;
            else if (coiltype == ValidatorCoilType.TPR_7)
                dRxCoilValue = 5000;
            else if (coiltype == ValidatorCoilType.TPR_1F)
                dRxCoilValue = 4200;

            return (dRxCoilValue / 1000);
        }
        /// <summary>
        /// Keeps coil, dCoilVoltage and both text boxes in step with the combo box, overwriting any
        /// typed voltage or load. The load box is given the ohms value from GetSetLoadValues
        /// whichever unit button is checked.
        /// </summary>
        private void CmboxCoilTypeSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same index-to-enum mapping as btnStartCapture_Click; index 1 gives numeric value 2.
            if (CmboxCoilTypeSelection.SelectedIndex < 5)
                coil = (ValidatorCoilType)CmboxCoilTypeSelection.SelectedIndex + 1;
            else
                coil = (ValidatorCoilType)(CmboxCoilTypeSelection.SelectedIndex + 5);
            // dCoilVoltage feeds both the voltage box and later milliamp conversions; for TPR_1A
            // that is 4.2 V with a 32 ohm load.
            dCoilVoltage = GetRxCoilValues(coil);
            txtboxRectifiedVoltage.Text = dCoilVoltage.ToString();
            textboxloadupdate.Text = GetSetLoadValues(coil).ToString();
        }
        /// <summary>
        /// Returns the default load in ohms for a coil, and coils not listed keep 32. For example,
        /// TPR_6 gives 84.8, which the mA button turns into 5 / 84.8 * 1000, about 58.96 mA, using
        /// that coil's 5 V.
        /// </summary>
        public double GetSetLoadValues(ValidatorCoilType coiltype)
        {
            double dSetLoadValue = 32;
            if (coiltype == ValidatorCoilType.TPR_1A)
            {
                dSetLoadValue = 32;
            }
            else if (coiltype == ValidatorCoilType.TPR_1B)
            {
                dSetLoadValue = 32;
            }
            else if (coiltype == ValidatorCoilType.TPR_1C)
            {
                dSetLoadValue = 127;
            }
            else if (coiltype == ValidatorCoilType.TPR_1D)
            {
                dSetLoadValue = 255;
            }
            else if (coiltype == ValidatorCoilType.TPR_1E)
            {
                dSetLoadValue = 32;
            }
            else if (coiltype == ValidatorCoilType.TPR_4)
            {
                dSetLoadValue = 28.7;
            }
            else if (coiltype == ValidatorCoilType.TPR_5)
            {
                dSetLoadValue = 255;
            }
            else if (coiltype == ValidatorCoilType.TPR_6)
            {
                dSetLoadValue = 84.8;
            }
            else if (coiltype == ValidatorCoilType.TPR_7)
            {
                dSetLoadValue = 84.8;
            }
            else if (coiltype == ValidatorCoilType.TPR_1F)
            {
                dSetLoadValue = 32;
            }

            return dSetLoadValue;
        }
    }
}
