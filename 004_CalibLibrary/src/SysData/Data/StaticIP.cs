/*
 * Stores a static IP and a gateway as four integer parts each, plus four RES slots and a point
 * count.
 */
namespace CalibLibrary.SysData.Data
{
    public class StaticIP
    {
        public int NO_OF_POINTS { get; set; }
        /// <summary>
        /// Each part is a full int, and nothing here limits its range. Any value is accepted, so
        /// whoever uses these parts must check them.
        /// </summary>
        public int StaticIP_Data1 { get; set; }
        public int StaticIP_Data2 { get; set; }
        public int StaticIP_Data3 { get; set; }
        public int StaticIP_Data4 { get; set; }
        public int Static_Gateway_Data1 { get; set; }
        public int Static_Gateway_Data2 { get; set; }
        public int Static_Gateway_Data3 { get; set; }
        public int Static_Gateway_Data4 { get; set; }
        /// <summary>
        /// The RES slots are plain ints that this class neither reads nor checks.
        /// </summary>
        public int StaticIP_RES1 { get; set; }
        public int StaticIP_RES2 { get; set; }
        public int StaticIP_RES3 { get; set; }
        public int StaticIP_RES4 { get; set; }

        /// <summary>
        /// Sets all 13 properties to zero.
        /// </summary>
        public StaticIP()
        {
            NO_OF_POINTS = 0;
            StaticIP_Data1 = 0;
            StaticIP_Data2 = 0;
            StaticIP_Data3 = 0;
            StaticIP_Data4 = 0;
            Static_Gateway_Data1 = 0;
            Static_Gateway_Data2 = 0;
            Static_Gateway_Data3 = 0;
            Static_Gateway_Data4 = 0;
            StaticIP_RES1 = 0;
            StaticIP_RES2 = 0;
            StaticIP_RES3 = 0;
            StaticIP_RES4 = 0;
        }
    }
}
