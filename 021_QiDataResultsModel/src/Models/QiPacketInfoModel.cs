/*
 * Describes one configurable packet row and the fields of its payload. QiPacketInfoModel keeps
 * timing values, counts, checksum and looping options and the chosen MsgType. Its
 * SelectedPacketsPayLoadList holds one QiPacketField per payload field, and each QiPacketField
 * carries display text, limits, units and the selected value, all as strings.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataResultsModel.Models
{
    public class QiPacketInfoModel 
    {
        /// <summary>
        /// Every T_ timing starts at -1, while counts, Id and the checksum value start at 0, so an
        /// unset timing can be told apart from one set to 0.
        /// </summary>
        public QiPacketInfoModel()
        {
            SelectedPacketsPayLoadList = new List<QiPacketField>();
            PacketStrength = "";
            PacketPhase = "";
            T_Start = -1;
            IsRowSelected = false;
            T_Silent = -1;
            T_Interval = -1;
            T_Wake = -1;
            T_Recevied = -1;
            T_Control = -1;
            T_ResponseTimeOut = -1;
            T_Received_Mode1 = -1;
            T_Received_Mode2 = -1;
            T_Charge = -1;
            PreambleCount = 0;
            PacketCount = 0;
            PayLoad = "";
            Id = 0;
            repetmsgindex = 0;
            CorruptCheckSum = false;
            EachPacketTypeLength = 0;
            msgType = MsgType.Signal_Strength;
            Checksum_Value = 0;
            enableReservedBits = false;
            IsLoopingEnabled = false;
            insertPacketAfterRP_CE = false;
            loopingtIntervalTime = 0;
            StartOfPTphaseLoopPacket = "";
            disableRetry = false;
        }

        public string PacketStrength;
        public string PacketPhase;
        public double T_Start;
        public double T_Interval;
        public bool IsRowSelected;
        public double PreambleCount;
        public double T_Silent;
        public double T_Recevied;
        public double T_Control;
        public double T_ResponseTimeOut;
        public double T_Received_Mode1;
        public double T_Received_Mode2;
        public double T_Charge;
        public bool CorruptCheckSum;
        public double T_Wake;
        public double PacketCount;
        public string PayLoad;
        public int Id;
        public int repetmsgindex;
        public MsgType msgType;
        public int Checksum_Value;
        public int EachPacketTypeLength;
        public bool enableReservedBits;
        /// <summary>
        /// Starts as an empty list rather than null, so a row with no payload fields can be
        /// iterated without a null check.
        /// </summary>
        public List<QiPacketField> SelectedPacketsPayLoadList;
        public bool IsLoopingEnabled;
        public bool insertPacketAfterRP_CE;
        public double loopingtIntervalTime;
        public string StartOfPTphaseLoopPacket;
        public bool disableRetry;
        /// <summary>
        /// Not set by the constructor, so it starts at 0 rather than -1 like the T_ timings.
        /// </summary>
        public double runtime_Keystart;

    }


    /// <summary>
    /// Describes one payload field of a packet: its names, type code, limits, units, multipliers
    /// and the value chosen.
    /// </summary>
    public class QiPacketField
    {
        public string FieldName;
        //Enum Value of the package which cannot be used for display 
        public int FieldEnumName;
        //Name Used For Display
        public string FieldDisplayString;
        public int FieldType;
        public string DefaultValue;
        public string Units;
        /// <summary>
        /// Limits are text, so numeric checks must parse MinValue and MaxValue first; both start
        /// empty.
        /// </summary>
        public string MinValue;
        public string MaxValue;
        public string Multipliers;
        public string SelectedComboBox;
        /// <summary>
        /// Holds the index as a string, so it needs parsing before use as a list position.
        /// </summary>
        public string SelectedComboBoxEntryIndex;
        public int ElementId;
        public int FieldLength;
        public string PacketName;
        public string SelectedValue;
        public string PacketValue;
        public bool IsPktAddedToTheList;
        /// <summary>
        /// Entries to fill in the combo box,will be null for numeric and bool fields
        /// </summary>
        public List<string> ComboBoxEntries;
        /// <summary>
        /// Action tag to validate Textbox data,every time it gets modified
        /// </summary>
        public bool isValid;
        /// <summary>
        /// To identify whether the packet is reserved or not
        /// </summary>
        public bool isReservedPkt;
        /// <summary>
        /// Every string starts empty, ComboBoxEntries starts as an empty list and isValid starts
        /// true, so a new field has no null members and counts as valid until checked.
        /// </summary>
        public QiPacketField()
        {
            FieldName = "";
            FieldEnumName = 0;
            FieldDisplayString = "";
            FieldType = 0;
            DefaultValue = "";
            Units = "";
            MinValue = "";
            MaxValue = "";
            Multipliers = "";
            SelectedComboBox = "";
            SelectedComboBoxEntryIndex = "";
            ElementId = 0;
            FieldLength = 0;
            PacketName = "";
            PacketValue = "";
            IsPktAddedToTheList = false;
            SelectedValue = "";
            ComboBoxEntries = new List<string>();
            isValid = true;
            isReservedPkt = false;

        }
    }
}
