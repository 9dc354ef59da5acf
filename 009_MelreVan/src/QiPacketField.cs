/*
 * Describes one editable packet field. It holds names and display text, numeric enum and type
 * codes, a default value, limits and multipliers stored as strings, combo box choices and the
 * current selection. It also has flags for validity, reserved status and whether the field has
 * been added to the list. The constructor blanks each string, zeroes the numbers and creates an
 * empty ComboBoxEntries list.
 */
using System.Collections.Generic;

namespace MelreVan
{
    public class QiPacketField
    {
        public string FieldName;
        public string FieldDisplayString;
        public int FieldEnumName;
        public int FieldType;
        public string DefaultValue;
        public string Units;
        /// <summary>
        /// MinValue and MaxValue are strings, so any range check has to parse them first.
        /// </summary>
        public string MinValue;
        public string MaxValue;
        public string Multipliers;
        public string SelectedComboBox;
        public string SelectedComboBoxEntryIndex;
        public int ElementId;
        public int FieldLength;
        public string PacketName;
        public string SelectedValue;
        public string PacketValue;
        public bool IsPktAddedToTheList;  // Which packet is to used to Gui displayOnDGrid
        public List<string> ComboBoxEntries;
        public bool IsValid;
        public bool isReservedPkt;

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
            IsValid = false;
            isReservedPkt = false;
            ComboBoxEntries = new List<string>();
        }
    }
}
