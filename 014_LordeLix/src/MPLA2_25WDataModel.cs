namespace LordeLix
{
    public class MPLA2_25WDataModel
    {
        public double Timestamp { get; set; }
        public double AC_RMS_Current { get; set; }
        public double VRect { get; set; }
        public double IRect { get; set; }
        public double Rectified_Power { get; set; }
        public double CRX_Value { get; set; }
        public string Sync_ICMode { get; set; }

        // Constructor
        public MPLA2_25WDataModel()
        {
            Timestamp = 0;
            AC_RMS_Current = 0;
            VRect = 0;
            IRect = 0;
            Rectified_Power = 0;
            // -1 marks "no capacitor setting" and prints as NA.
            CRX_Value = -1;
            Sync_ICMode = "NA";
        }

        // Method for output
        public string GetDataToPrintCSV()
        {
            // Any CRX_Value other than -1, 0 or 1 leaves this empty, giving a blank CSV field.
            string CRX_ValueString = "";
            if (CRX_Value == -1)
                CRX_ValueString = "NA";
            else if (CRX_Value == 0)
                CRX_ValueString = "710nF";
            else if (CRX_Value == 1)
                CRX_ValueString = "174nF";
            // Output follows the property order with no quoting, so a comma inside Sync_ICMode
            // would shift the columns. Numbers use the invariant culture's format.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6}", Timestamp, AC_RMS_Current, VRect, IRect, Rectified_Power, CRX_ValueString, Sync_ICMode);
        }
    }
}
