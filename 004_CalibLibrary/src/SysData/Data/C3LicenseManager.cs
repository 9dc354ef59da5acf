/*
 * Checks a temporary license held in FRAM or in a SystemData_Mpp snapshot, and writes the outcome
 * back to FRAM. ValidateLicense reads the license word, the end date and the last-run stamp. With
 * isFRAMRead set they come from FramData reads, otherwise from the snapshot. It fails when the end
 * date has passed or the clock is earlier than the last run, and in both cases clears bit 15
 * through DisableTempLic. Pending FRAM writes are queued in storeFramData by address and flushed
 * by WriteLicense. LicenseValid validates and, on success, stamps the current time and flushes; an
 * incompatible FRAM revision turns those calls into no-ops.
 */
using CalibLibrary.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalibLibrary.SysData.Data
{
    public class C3LicenseManager
    {
        #region Private Members
        /// <summary>
        /// Overwritten at the start of each date check in ValidateLicense; the construction-time
        /// value is only seen if validation returns earlier.
        /// </summary>
        private DateTime currentDateTime = DateTime.Now;
        private DateTime licEndtDate;
        private DateTime licLastRunDateTime;

        /// <summary>
        /// FRAM addresses filled by UpdateIndex from sysData_Mpp; the last-run-hour and license
        /// addresses are kept one below the values sysData_Mpp reports.
        /// </summary>
        private int index_LastRun_Date;
        private int index_LastRun_Hour;
        private int index_License_Valid;
        private int index_LicEndDate;
        private int licenseIndex;

        private readonly SystemData_Mpp sysData_Mpp;
        private readonly FramData _framDatawrite;
        /// <summary>
        /// Pending writes, keyed by FRAM address, each value a little-endian byte list. Entries are
        /// never removed, so every WriteLicense rewrites all addresses queued so far, and queuing
        /// the same address again replaces its bytes.
        /// </summary>
        private readonly Dictionary<int, List<byte>> storeFramData;

        /// <summary>
        /// Decoded by the Update* FRAM readers and used only when ValidateLicense runs with
        /// isFRAMRead set.
        /// </summary>
        private int License_End_Year = 0;
        private int License_End_Month = 0;
        private int License_End_Date = 0;
        private int License_LastRun_Year = 0;
        private int License_LastRun_Month = 0;
        private int License_LastRun_Date = 0;
        private int License_LastRun_Hour = 0;
        private int License_LastRun_Minute = 0;
        private int License_LastRun_Second = 0;
        /// <summary>
        /// License word from the last validation; bit 15 (0x8000) marks the temporary license as
        /// enabled, DisableTempLic clears it and UpdateLatestLicData copies it back to a snapshot.
        /// </summary>
        private int MainLicenseValue = 0;

        /// <summary>
        /// Set by ValidateLicense on a revision mismatch; UpdateTimestamp, WriteLicense and
        /// UpdateLatestLicData return at once while it is set.
        /// </summary>
        private bool isFRAMRevnotCompatible = false;
        /// <summary>
        /// Shared status object: helper methods append exception text to its Message, and
        /// LicenseValid replaces it with the result of ValidateLicense.
        /// </summary>
        private ReturnStatus returnStatus;
        #endregion

        public C3LicenseManager(SystemData_Mpp systemData_Mpp)
        {
            sysData_Mpp = systemData_Mpp ?? throw new ArgumentNullException(nameof(systemData_Mpp));
            _framDatawrite = new FramData(HardwareBoard.VSB);
            storeFramData = new Dictionary<int, List<byte>>();
            // Must follow the sysData_Mpp assignment, because UpdateIndex reads the FRAM addresses
            // from it.
            UpdateIndex();
            isFRAMRevnotCompatible = false;
            returnStatus = new ReturnStatus(false, "");
        }

        /// <summary>
        /// Validates the License
        /// </summary>        
        public ReturnStatus ValidateLicense(bool isFRAMRead = false)
        {            
            //C3 check
            try
            {                
                if (sysData_Mpp == null && !isFRAMRead)
                    return new ReturnStatus(false, "ValidateLicense() - System data is not available.");

                // Compatible only with FRAMRev of at least 7 in MPP_TPR mode or at least 9 in
                // MPP_TPT mode; e.g. FRAMRev 8 under MPP_TPT is incompatible. That case still
                // returns success, and the flag makes later writes no-ops.
                if (((sysData_Mpp.FRAMRev < 7) || (HelperModule.AppMode != AppType.MPP_TPR)) &&
                    ((sysData_Mpp.FRAMRev < 9) || (HelperModule.AppMode != AppType.MPP_TPT)))
                {
                    isFRAMRevnotCompatible = true;
                    return new ReturnStatus(true, "ValidateLicense() - System data Revision is not compatible.");
                }

                // From FRAM the license word is two bytes at licenseIndex, low byte first.
                MainLicenseValue = isFRAMRead ? UpdateMainLicenseValue() :sysData_Mpp.Systemdata.License;

                // Bit 15 clear means no temporary license is active, so success is returned
                // without looking at any dates.
                if ((MainLicenseValue & 0x8000) == 0) //If License Bit is Zero
                    return new ReturnStatus(true, string.Format("ValidateLicense() - License 15th Bit was 0. Temporary License Not enabled - {0}", MainLicenseValue));

                try
                {
                    if(isFRAMRead)
                        UpdateLicLastDate();

                    var L_End_Year = isFRAMRead ? License_End_Year : sysData_Mpp.Systemdata.License_End_Year;
                    var L_End_Month = isFRAMRead ? License_End_Month : sysData_Mpp.Systemdata.License_End_Month;
                    var L_End_Date = isFRAMRead ? License_End_Date : sysData_Mpp.Systemdata.License_End_Date;

                    // A stored date that cannot exist, such as month 0, makes this constructor
                    // throw; the inner catch reports an invalid end date and leaves the license
                    // bit untouched.
                    licEndtDate =
                        new DateTime(L_End_Year,
                            L_End_Month,
                            L_End_Date);
                    currentDateTime = DateTime.Now;

                    // Compared by date only, so the license holds through its end day: end day D
                    // passes on D and fails from D+1.
                    if (licEndtDate.Date < currentDateTime.Date)
                    {
                        DisableTempLic();
                        return new ReturnStatus(false, string.Format("ValidateLicense() - License Expired. CurrentDate - {0:yyyy-MM-dd} || EndDate - {1:yyyy-MM-dd}", currentDateTime.Date, licEndtDate.Date));
                    }
                }
                catch (Exception e)
                {
                    return new ReturnStatus(false, "ValidateLicense() - License end date is invalid. " + e.Message);
                }
                
                if(isFRAMRead)
                    UpdateLastRunDate();

                var L_LRun_Date_Year = isFRAMRead ? License_LastRun_Year : sysData_Mpp.Systemdata.License_LastRun_Year;
                var L_LRun_Date_Month = isFRAMRead ? License_LastRun_Month : sysData_Mpp.Systemdata.License_LastRun_Month;
                var L_LRun_Date_Date = isFRAMRead ? License_LastRun_Date : sysData_Mpp.Systemdata.License_LastRun_Date;

                if (isFRAMRead)
                    UpdateLastRunHour();

                var L_LRun_Hour = isFRAMRead ? License_LastRun_Hour : sysData_Mpp.mPP_LicenseUpdate.License_LastRun_Hour;
                var L_LRun_Minute = isFRAMRead ? License_LastRun_Minute : sysData_Mpp.mPP_LicenseUpdate.License_LastRun_Minute;
                var L_LRun_Second = isFRAMRead ? License_LastRun_Second : sysData_Mpp.mPP_LicenseUpdate.License_LastRun_Second;

                // Last-run fields are clamped rather than rejected. Year 0 becomes 2000, an
                // out-of-range month or day becomes 1, and an out-of-range hour, minute or second
                // becomes 1. An all-zero stamp therefore yields midnight on the first day of 2000,
                // which passes the tampering check on any later clock.
                var year = L_LRun_Date_Year > 0 ? L_LRun_Date_Year : 2000;
                var month = (L_LRun_Date_Month >= 1 && L_LRun_Date_Month <= 12) ? L_LRun_Date_Month : 1;
                var day = (L_LRun_Date_Date >= 1 && L_LRun_Date_Date <= DateTime.DaysInMonth(year, month)) ? L_LRun_Date_Date : 1;
                var hour = (L_LRun_Hour >= 0 && L_LRun_Hour <= 23) ? L_LRun_Hour : 1;
                var minute = (L_LRun_Minute >= 0 && L_LRun_Minute <= 59) ? L_LRun_Minute : 1;
                var second = (L_LRun_Second >= 0 && L_LRun_Second <= 59) ? L_LRun_Second : 1;

                licLastRunDateTime = new DateTime(year, month, day, hour, minute, second);

                // A clock earlier than the last recorded run, down to the second, is treated as
                // rolled back.
                if (currentDateTime < licLastRunDateTime)
                {
                    DisableTempLic();
                    return new ReturnStatus(false, string.Format("ValidateLicense() - Date tampering detected. CurrentDateTime - {0} || LastRunDateTime - {1}", currentDateTime, licLastRunDateTime));
                }
            }
            catch (Exception e)
            {
                return new ReturnStatus(false, "ValidateLicense() - Unexpected Method Exception from calibLibrary.\\n " + e.Message);
            }
            return new ReturnStatus(true, string.Format("ValidateLicense() - License is Valid. CurrentDateTime - {0} || LastRunDateTime - {1}", currentDateTime, licLastRunDateTime));
        }

        /// <summary>
        /// Little-endian, low byte first, keeping only the low 16 bits: 258 gives [0x02, 0x01] and
        /// 65536 gives [0x00, 0x00].
        /// </summary>
        private List<byte> To2Bytes(int value)
        {
            return new List<byte>() { (byte)(value & 0xFF), (byte)((value >> 8) & 0xFF) };
        }

        private void UpdateIndex()
        {
            try
            {
                index_License_Valid = sysData_Mpp.LicValidIndex;
                index_LastRun_Hour = sysData_Mpp.LastrunHourIndex - 1;
                index_LastRun_Date = sysData_Mpp.LastRunDateIndex;
                index_LicEndDate = sysData_Mpp.LicEndDateIndex;
                licenseIndex = sysData_Mpp.LicenseIndex - 1;
            }
            catch (Exception ex)
            {
                returnStatus.Message += " \n UpdateIndex() - Method Exception from calibLibrary.\n " + ex.Message;
            }
        }

        /// <summary>
        /// Reads four bytes at the end-date address: day, month, then the year as a little-endian
        /// 16-bit value (e.g. bytes 2 and 3 of 0xD0, 0x07 give 2000). A short read throws on
        /// indexing and is only recorded in returnStatus, so ValidateLicense then uses whatever the
        /// fields already held.
        /// </summary>
        private void UpdateLicLastDate()
        {
            try
            {
                _framDatawrite.RawData.Clear();
                _framDatawrite.ReadFRAMData((uint)index_LicEndDate, 4, true);
                var bytes = _framDatawrite.RawData;
                License_End_Date = bytes[0]; //Local
                License_End_Month = bytes[1]; //Local
                License_End_Year = (bytes[3] << 8 | bytes[2]); //Local
            }
            catch (Exception ex)
            {
                returnStatus.Message += " \n UpdateLicLastDate() - Method Exception from calibLibrary.\n " + ex.Message;
            }
        }

        /// <summary>
        /// Same four-byte layout as the end-date record, read from the last-run date address;
        /// UpdateTimestamp queues this layout.
        /// </summary>
        private void UpdateLastRunDate()
        {
            try
            {
                _framDatawrite.RawData.Clear();
                _framDatawrite.ReadFRAMData((uint)index_LastRun_Date, 4, true);
                var bytes = _framDatawrite.RawData;
                License_LastRun_Date = bytes[0];
                License_LastRun_Month = bytes[1];
                License_LastRun_Year = (bytes[3] << 8 | bytes[2]);
            }
            catch (Exception ex)
            {
                returnStatus.Message += " \n UpdateLastRunDate() - Method Exception from calibLibrary.\n " + ex.Message;
            }
        }

        /// <summary>
        /// Six bytes: hour, minute and second, each a little-endian 16-bit value, matching the
        /// record UpdateTimestamp queues.
        /// </summary>
        private void UpdateLastRunHour()
        {
            try
            {
                _framDatawrite.RawData.Clear();
                _framDatawrite.ReadFRAMData((uint)index_LastRun_Hour, 6, true);
                var bytes = _framDatawrite.RawData;
                License_LastRun_Hour = bytes[1] << 8 | bytes[0];
                License_LastRun_Minute = bytes[3] << 8 | bytes[2];
                License_LastRun_Second = bytes[5] << 8 | bytes[4];
            }
            catch (Exception ex)
            {
                returnStatus.Message += " \n UpdateLastRunHour() - Method Exception from calibLibrary.\n " + ex.Message;
            }
        }

        /// <summary>
        /// Unlike the other readers this has no catch, so a failed read reaches the outer catch of
        /// ValidateLicense and fails the validation.
        /// </summary>
        private int UpdateMainLicenseValue()
        {
            _framDatawrite.RawData.Clear();
            _framDatawrite.ReadFRAMData((uint)licenseIndex, 2, true);
            return (_framDatawrite.RawData[1] << 8 | _framDatawrite.RawData[0]);
        }

        /// <summary>
        /// Clears bit 15 and writes at once through WriteLicense, which also flushes anything
        /// already queued; e.g. 0x8005 becomes 0x0005, queued as [0x05, 0x00].
        /// </summary>
        private void DisableTempLic()
        {
            try
            {
                if ((MainLicenseValue & 0x8000) != 0)
                {
                    MainLicenseValue = (ushort)(MainLicenseValue & ~0x8000);
                    storeFramData[licenseIndex] = To2Bytes(MainLicenseValue);
                    WriteLicense();
                }
            }
            catch (Exception ex)
            {
                returnStatus.Message += " \n DisableTempLic() - Method Exception from calibLibrary.\n " + ex.Message;
            }
        }

        /// <summary>
        /// Only queues the current time; nothing reaches FRAM until WriteLicense runs. tmpDD holds
        /// the year and tmpYY the day. The date record is built as day byte, month byte, then the
        /// year as two bytes, and the time record as hour, minute and second at two bytes each, so
        /// the readers in ValidateLicense decode both.
        /// </summary>
        public void UpdateTimestamp()
        {
            try
            {
                if (isFRAMRevnotCompatible)
                    return;

                var currentDate = DateTime.Now;
                int tmpDD = currentDate.Year;
                int tmpMM = currentDate.Month;
                int tmpYY = currentDate.Day;
                int tmpSH = currentDate.Hour;
                int tmpSM = currentDate.Minute;
                int tmpSS = currentDate.Second;

                var bytes = new List<byte>();
                bytes.Add((byte)tmpYY);
                bytes.Add((byte)tmpMM);
                bytes.AddRange(To2Bytes(tmpDD));

                var hour = new List<byte>();
                hour.AddRange(To2Bytes(tmpSH));
                hour.AddRange(To2Bytes(tmpSM));
                hour.AddRange(To2Bytes(tmpSS));

                storeFramData[index_LastRun_Date] = bytes;
                storeFramData[index_LastRun_Hour] = hour;
            }
            catch (Exception ex)
            {
                returnStatus.Message += " \n UpdateLastRun() - Method Exception from calibLibrary.\n " + ex.Message;
            }
        }

        /// <summary>
        /// Writes each queued byte list at its key address. IsSuccess is set on the shared
        /// returnStatus, so when LicenseValid calls this, a write failure turns a passed validation
        /// into a failure.
        /// </summary>
        public void WriteLicense()
        {
            try
            {
                if (isFRAMRevnotCompatible)
                    return;
                foreach (var item in storeFramData)
                {                    
                    var key = (uint)item.Key;
                    var value = item.Value;
                    _framDatawrite.Write(value, key);
                }
                returnStatus.IsSuccess = true;
            }
            catch (Exception ex)
            {
                returnStatus.Message += " \n WriteLicense() - Method Exception from calibLibrary.\n " + ex.Message;
                returnStatus.IsSuccess = false;
            }
        }

        /// <summary>
        /// Entry point. On success it stamps and flushes; on an expired or tampered result
        /// DisableTempLic has already written the cleared bit and the last-run stamp is not
        /// updated.
        /// </summary>
        public ReturnStatus LicenseValid(bool isFRAMReadfromSys = false)
        {
            returnStatus = ValidateLicense(isFRAMReadfromSys);
            try
            {
                if (returnStatus.IsSuccess)
                {
                    UpdateTimestamp();
                    WriteLicense();
                }
            }
            catch (Exception ex)
            {
                return new ReturnStatus(true, "LicenseValid() - Method Exception from calibLibrary.\n " + ex.Message);
            }
            return returnStatus;
        }

        /// <summary>
        /// Copies the license word, possibly with bit 15 cleared, into the caller's snapshot; it
        /// holds the value from the last validation that reached the license read, or 0 if none
        /// did.
        /// </summary>
        public void UpdateLatestLicData(ref SystemData_Mpp systemData_Mpp)
        {
            try
            {
                if (isFRAMRevnotCompatible)
                    return;
                systemData_Mpp.Systemdata.License = MainLicenseValue;
            }
            catch (Exception ex)
            {
                returnStatus.Message += " \n UpdateLatestLicData() - Method Exception from calibLibrary.\n " + ex.Message;
            }
        }


    }

    /// <summary>
    /// Mutable result: the manager keeps a reference to the status it returns from LicenseValid, so
    /// later helper failures can still append to its Message.
    /// </summary>
    public class ReturnStatus
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }

        public ReturnStatus(bool isSuccess, string message)
        {
            IsSuccess = isSuccess;
            Message = message;
        }
    }
}
