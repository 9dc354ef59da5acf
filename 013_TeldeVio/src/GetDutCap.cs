#region Usings

using System;

#endregion

namespace TeldeVio
{
    /// <summary>
    /// This class is to read does property values
    /// </summary>
    public class GetDutCap
    {
        /// <summary>
        /// Mask Name to read the DUT cap
        /// </summary> 
        public String bsutName = "";

        /// <summary>
        /// Major version of the dut
        /// </summary> 
        public int majorVersion = 0;

        /// <summary>
        /// Minor version of the dut
        /// </summary>         
        public int minorVersion = 0;

        /// <summary>
        /// Manu Code of the dut
        /// </summary>
        public string manufacturerCode = "";

        /// <summary>
        /// Guaranteed power of the dut
        /// </summary>
        public double guaranteedPower = 0;

        /// <summary>
        ///  Potential power of the dut
        /// </summary>
        public double potentialPower = 0;

        /// <summary>
        /// WPID of the dut
        /// </summary>
        public bool wpid = false;

        /// <summary>
        /// AI of the dut
        /// </summary>
        public bool AI = false;

        /// <summary>
        /// OB of the dut
        /// </summary>
        public bool OB = false;

        /// <summary>
        /// DupSupport of the dut
        /// </summary>
        public bool dupSupport = false;

        /// <summary>
        /// Buffersize of the dut
        /// </summary>
        public int BufferSize = 0;

        /// <summary>
        /// NRS of the dut
        /// </summary>
        public bool NRS = false;

        /// <summary>
        /// Resets every field to the same defaults as the field initializers, so a new instance
        /// starts empty.
        /// </summary>
        public GetDutCap()
        {
            bsutName = "";
            majorVersion = 0;
            minorVersion = 0;
            manufacturerCode = "";
            guaranteedPower = 0;
            potentialPower = 0;
            wpid = false;
            AI = false;
            OB = false;
            dupSupport = false;
            BufferSize = 0;
            NRS = false;
        }
    }
}
