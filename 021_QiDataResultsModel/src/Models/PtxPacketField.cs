using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataResultsModel.Models
{
    /// <summary>
    /// Packet field descriptor; every string field starts empty rather than null, so callers can
    /// concatenate or compare without null checks.
    /// </summary>
    public class PtxPacketField
    {
        public string FieldName;                // what is the packet name

        public string FieldDisplayString;        // Display string

        public int FieldEnumName;               // packet ID

        /// <summary>
        /// Only the codes 0 to 5 listed here are given a meaning; other values are not mapped.
        /// </summary>
        public int FieldType;                   //0 : Undefined, 1 : Integer, 2 : Float, 3 : String, 4 : ComboBox, 5 : CheckBox

        public string DefaultValue;             // FW value , min and max from FW for all packets

        public string Units;                    // Not used in TPT 

        public string MinValue;

        public string MaxValue;

        public string Multipliers;              // Not used in TPT

        public string SelectedComboBox;         // Not used in TPT

        public string SelectedComboBoxEntryIndex;   // Not used in TPT

        public int ElementId;

        public int FieldLength;                 // length for each packets

        public string PacketName;               // Is not used in TPT

        /// <summary>
        /// Holds the value as a hex string, so parse it with base 16 rather than as decimal.
        /// </summary>
        public string SelectedValue;            // Value in HEX

        public string PacketValue;              // Packet value to write

        public bool IsPktAddedToTheList;        // User wants to add this packetfield to the list of all packets

        public List<string> ComboBoxEntries;    // Is not used in TPT

        /// <summary>
        /// Starts true; a new field counts as valid until something clears it.
        /// </summary>
        public bool isValid;
        public bool isReservedPkt;

        /// <summary>
        /// Starts true, so a field is editable unless it is explicitly locked.
        /// </summary>
        public bool editable;

        public string refPrxPktName;            //which PRX packet name does this packet belong to
        public PtxPacketField()
        {
            this.FieldName = "";
            this.FieldEnumName = 0;
            this.FieldDisplayString = "";
            this.FieldType = 0;
            this.DefaultValue = "";
            this.Units = "";
            this.MinValue = "";
            this.MaxValue = "";
            this.Multipliers = "";
            this.SelectedComboBox = "";
            this.SelectedComboBoxEntryIndex = "";
            this.ElementId = 0;
            this.FieldLength = 0;
            this.PacketName = "";
            this.PacketValue = "";
            IsPktAddedToTheList = false;
            this.SelectedValue = "";
            this.ComboBoxEntries = new List<string>();
            this.isValid = true;
            this.isReservedPkt = false;
            this.editable = true;
            this.refPrxPktName = "";
        }

        /// <summary>
        /// Fields are joined with single spaces; empty fields still add their separator, so the
        /// text can hold repeated spaces.
        /// </summary>
        public override string ToString()
        {
            return this.FieldName +" "+ this.FieldDisplayString + " " + this.SelectedComboBox+ " " + this.SelectedValue;
        }
    }
}
