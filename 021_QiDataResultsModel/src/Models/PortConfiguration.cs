namespace QiDataResultsModel.Models
{
    /// <summary>
    /// class id PortConfiguration* 
    /// Defining all the required parameters to configure the port which u can used
    /// </summary>
    public class PortConfiguration
    {
        /// <summary>
        /// Compliance mode is on by default, and every port and file name starts empty.
        /// </summary>
        public PortConfiguration()
        {
            DeviceTypeInputPort = "";
            VifFileNamePort = "";
            VifFileName = "";
            IsComplianceMode = true;
            CableTypePort = "";
            UutDeviceTypePort = "";
        }
        public string CableTypePort;
        public string DeviceTypeInputPort;
        public string UutDeviceTypePort;
        public string VifFileNamePort;
        public string VifFileName;
        public bool IsComplianceMode;
    }
}
