/*
 * Holds one Ethernet register setting that cannot change after construction: which setting it is,
 * a page number, a register address and register data.
 */
namespace CalibLibrary.SysData.Data
{
    public class SOM_ETH_Settings
    {
        /// <summary>
        /// The setters are private, so the values are fixed once the constructor runs. A different
        /// setting needs a new instance.
        /// </summary>
        public EthernetSettingEnum EthernetAddress { get; private set; }
        public int PageNumber { get; private set; }
        public int RegisterAddress { get; private set; }
        public int RegisterData { get; private set; }

        // Full Field Constructor
        public SOM_ETH_Settings(EthernetSettingEnum ethernetAddress, int pageNumber, int registerAddress, int registerData)
        {
            // No check is made on the page, address or data ranges; whatever the caller passes is
            // stored.
            EthernetAddress = ethernetAddress;
            PageNumber = pageNumber;
            RegisterAddress = registerAddress;
            RegisterData = registerData;
        }

    }
}
