/*
 * Holds one sampled row of seven numeric readings and turns it into a single comma-separated CSV
 * line with a fixed column order.
 */
namespace ElteNor
{
    public class MPLA2_25WDataModel
    {
        public double Timestamp
        {
            get;
            set;
        }

        public double Phase
        {
            get;
            set;
        }

        public double Itxrms
        {
            get;
            set;
        }

        public double Iinv
        {
            get;
            set;
        }

        public double InverterVoltage
        {
            get;
            set;
        }

        public double TxPower
        {
            get;
            set;
        }

        public double Ctx_Cclamp
        {
            get;
            set;
        }

        public MPLA2_25WDataModel()
        {
            Timestamp = 0;
            Phase = 0;
            Itxrms = 0;
            Iinv = 0;
            InverterVoltage = 0;
            TxPower = 0;
            // -1 is the marker for "no value" in this column, which GetDataToPrintCSV writes as NA
            // instead of a number.
            Ctx_Cclamp = -1;
        }
		
		/// <summary>
		/// The column order is Timestamp, Phase, Itxrms, Iinv, InverterVoltage, TxPower,
		/// Ctx_Cclamp; for example, a freshly constructed object gives 0,0,0,0,0,0,NA with no
		/// trailing newline.
		/// </summary>
		public string GetDataToPrintCSV()
        {
            // Values are formatted with the invariant culture, so a comma decimal separator
            // cannot split a value into extra columns.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6}", Timestamp, Phase, Itxrms, Iinv, 
                InverterVoltage,TxPower, (Ctx_Cclamp == -1) ? "NA" : Ctx_Cclamp.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
