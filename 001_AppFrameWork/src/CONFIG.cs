using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using MessageBox = System.Windows.Forms.MessageBox;
using AppFrameWork;
using System.Data.SQLite;
using System.Data;
using System.Xml.XPath;
using AppFrameWork.Json;

namespace AppFrameWork
{
    /// <summary>
    /// The fields describe the controller memory map and flash commands and are read from a JSON
    /// file.
    /// </summary>
    [DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    public class CONFIG
    {
        #region HeaderPublicProperties
        /// <summary>
        /// Project name 
        /// </summary>
        public string project_name { get; set; }
        /// <summary>
        /// Firmware Type OCP or SSBL
        /// </summary>
        public FWtype FW_Type { get; set; }

        /// <summary>
        /// Hardware version of the board
        /// </summary>
        public string hardware_part { get; set; }
        /// <summary>
        /// Dynamic Reserved ram start 
        /// </summary>
        public int reserved_ram_start { get; set; }
        public bool is_external { get; set; }
        /// <summary>
        /// Internal flash start 
        /// </summary>
        public int internal_flash_start { get; set; }
        /// <summary>
        /// Minimum flash address apparat protocol
        /// </summary>
        public int min_flash_addr { get; set; }
        /// <summary>
        /// Max flash address apparat protocol
        /// </summary>
        public int max_flash_addr { get; set; }

        /// <summary>
        /// Ram start address apparat protocol
        /// </summary>
        public int RAM_START { get; set; }
        /// <summary>
        /// Buffer location apparat protocol
        /// </summary>
        public int BufferLocation { get; set; }
        /// <summary>
        /// Word Lenth apparat protocol
        /// </summary>
        public int word_length { get; set; }

        public int MCUFlashStart { get; set; }
        /// <summary>
        /// First byte message header
        /// </summary>
        public int DispatchCommandLocation { get; set; }
        /// <summary>
        /// Command word for the DISPATCH apparat protocol
        /// </summary>
        public int DispatchCommandWord { get; set; }
        /// <summary>
        /// Second byte of the message header for the flash lock word
        /// </summary>
        public int FlasLockAddress { get; set; }
        /// <summary>
        /// Command word for Flash_lock
        /// </summary>
        public int FLASH_LOCK_WORD { get; set; }
        /// <summary>
        /// Flash unlock word for FLASH_CONTROL
        /// </summary>
        public int FLASH_UNLOCK_WORD { get; set; }
        #endregion

        #region ConnectedProperties
        public ushort ADC_Volt { get; set; }
        public byte GPIO_Volt { get; set; }
        #endregion
        #region Methods
        public CONFIG()
        {
           
        }
        /// <summary>
        /// This function does deserialization from binary file to CONFIG.cs class reference.
        /// </summary>
        /// <param name="filepath">Json File location</param>
        /// <returns>CONCIG.CS</returns>
        public static CONFIG DeserializeObject(string filepath)
        {
            return Utility.DeserializeObject<CONFIG>(filepath);
        }
        /// <summary>
        /// This function does deserialization from stream to CONFIG.cs class reference
        /// </summary>
        /// <param name="filestream">Stream should be converted to byte array</param>
        /// <returns>CONCIG.CS</returns>
        public static CONFIG DeserializeObject(byte[] filestream)
        {
            return Utility.DeserializeObject<CONFIG>(filestream);
        }
        /// <summary>
        /// This function does serialization from class of CONFIG.cs to save as file
        /// </summary>
        /// <param name="Controller"></param>
        /// <returns></returns>
        public static byte[] SerializeObject_Bin(CONFIG Controller)
        {
            // Serialisation writes UTF-8 JSON despite the _Bin name, so the file can be read back
            // as text.
            byte[] bytedata = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Controller));
            return bytedata;
        }
        #endregion
    }
}
