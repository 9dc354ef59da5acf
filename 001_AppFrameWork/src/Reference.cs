using System;
using System.Runtime.Serialization;

namespace AppFrameWork
{
    // The packet reference of a custom phase (customDataFramework.cs CustomPhase.Set_Packet), with
    // its information and runtime fields; the rest of ControllerData.cs stays out of the build.
    /// <summary>
    /// Fields are readonly except Profile, so after construction only the profile can change.
    /// </summary>
    [DataContract]
    public class Reference
    {
        //In most of the case we assume that the tester will not change 
        //Hence its readonly
        public readonly int PowerClass;
        public int Profile;
        public readonly int ID;
        public readonly int Data_Len;
        public readonly byte Flag;
        public readonly InformationFields Information;
        public readonly RuntimeFields Runtime;
        /// <summary>
        /// The Information and Runtime objects are stored by reference, not copied.
        /// </summary>
        public Reference(int pPowerClass, int pPorfile , int pID, int pData_len, byte pFlag, InformationFields pInformation, RuntimeFields pRuntime)
        {
            PowerClass = pPowerClass;
            Profile = pPorfile;
            ID = pID;
            Data_Len = pData_len;
            Flag = pFlag;
            Information = pInformation;
            Runtime = pRuntime;

        }
        
    }
    [DataContract]
    public class InformationFields
    {
        public string ItemName { get; set; }
        public string IPAddress { get; set; }
        public string PortNumber { get; set; }
        public int Max_PowerClass { get; set; }
        public int Min_PowerClass { get; set; }
        public int Step_PowerClass { get; set; }

        public string[] PowerClass { get; set; }
        public string[] Profile { get; set; }
        public readonly int ID;
        public int Data_Len { get; set; }

        public string[] Flag { get; set; }
        public int[] RequiredFields { get; set; }
    }

    [DataContract]
    public class RuntimeFields
    {
        public uint UInt { get; set; }
        public int Int { get; set; }
        public byte[] Bytes { get; set; }
        public uint[] UInt32_Data { get; set; }
        public int[] Int32_Data { get; set; }
        public byte[] Byte_Data { get; set; }


        //CSV Data for Array type from Excel/CSV file 
        public uint[] UInt32_CollectedData { get; set; }
        public int[] Int32_CollectedData { get; set; }
        public byte[] Byte_CollectedData { get; set; }

        public String CSV_Name;
        public int[] CSV_Details;
        public String CSV_Source;
    }
}
