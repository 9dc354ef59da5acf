/*
 * Lists the VISA instruments that can be reached and reads an instrument's identity string through
 * a single BRIVATRAVisaIO session; EloadStreamData pairs a channel number with its value.
 * Instruments creates that session only in GetEquipmentInfos, so that method must run before
 * GetVisaName.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using TelroTra;
using TelroTra.SysData;

using AppFrameWork;
using System.Security.Cryptography;

namespace Calibration.Communication
{
    public class EloadStreamData
    {
        public int ChannelNumber { get; private set; }        //Elect load mapped
        public int ChannelData { get; private set; }        //Elect load mapped
        public EloadStreamData(int chNumber, int chData)
        {
            ChannelNumber = chNumber;
            ChannelData = chData;
        }
    }
    

    public class Instruments
    {
        /// <summary>
        /// Null until GetEquipmentInfos runs; each call replaces it along with the equipment list.
        /// </summary>
        BRIVATRAVisaIO _BRIVATRAVisaIO;
        List<TestEquipmentInfo> _Equipments;
        public Instruments()
        {
         
        }

        public List<TestEquipmentInfo> GetEquipmentInfos()
        {
            _BRIVATRAVisaIO = new BRIVATRAVisaIO();
            _Equipments = new List<TestEquipmentInfo>();
            _BRIVATRAVisaIO.GetAllVISAInstruments(ref _Equipments);
            return _Equipments;
        }

        public string GetVisaName(string resource)
        {
            // Stays empty when Open returns nonzero, or when the call throws and the exception is
            // logged.
            string visaName = "";
            try
            {
                if (_BRIVATRAVisaIO.Open(resource, AccessMode.NO_LOCK, 10000) == 0)
                {
                    // Sends the standard *IDN? identification query, then reads the reply as the
                    // name.
                    _BRIVATRAVisaIO.WriteString("*idn?\n");// */IDN?
                    visaName = _BRIVATRAVisaIO.ReadString();
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("Instruments -> GetVisaName() ", ex);
            }
            return visaName;
        }
    }
}
