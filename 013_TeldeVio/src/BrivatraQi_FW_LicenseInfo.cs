/*
 * Keeps a licence state for each hardware module kind and answers whether a module may be used.
 * The constructor fills LicenseList with one Expired entry per enum value except None. Callers
 * then change entries by key, set the start and stop dates, and use UpdateDemoLicense to expire
 * demos by date. UpdateLicenseList copies the current states into C3LicenseList as a plain
 * snapshot.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace TeldeVio
{
    #region C3 Hardware License
    public class C3LicenseMod
    {
        public C3_hardwareLicense moduleType = C3_hardwareLicense.None;
        public LicenseType licType = LicenseType.Expired;

        public C3LicenseMod(C3_hardwareLicense mod, LicenseType type)
        {
            moduleType = mod;
            licType = type;
        }
    }

    public class C3LicenseInfo
    {
        /// <summary>
        /// Keyed by module kind. Every entry's moduleType matches its key, because InitLicense
        /// builds each entry from that key.
        /// </summary>
        public Dictionary<C3_hardwareLicense, C3LicenseMod> LicenseList = new Dictionary<C3_hardwareLicense, C3LicenseMod>();
        public Dictionary<C3_hardwareLicense, LicenseType> C3LicenseList = new Dictionary<C3_hardwareLicense, LicenseType>();

        public DateTime LicStartDate = new DateTime();
        public DateTime LicStopDate = new DateTime();

        public C3LicenseInfo()
        {
            // Calling InitLicense a second time on the same object throws ArgumentException, since
            // AddLicenseMod uses Dictionary.Add and the keys already exist.
            InitLicense();
        }

        public void InitLicense()
        {
            foreach (int values in Enum.GetValues(typeof(C3_hardwareLicense)))
            {
                C3_hardwareLicense type = (C3_hardwareLicense)values;
                if (type != C3_hardwareLicense.None)
                {
                    AddLicenseMod(type, new C3LicenseMod(type, LicenseType.Expired));
                }
            }
        }

        public void AddLicenseMod(C3_hardwareLicense licType, C3LicenseMod licMod)
        {
            LicenseList.Add(licType, licMod);
        }

        public C3LicenseMod GetLicenseMod(C3_hardwareLicense licMod)
        {
            // For an unknown key, this returns a new detached placeholder (None, Expired), so
            // changes to it never reach LicenseList.
            C3LicenseMod temp = new C3LicenseMod(C3_hardwareLicense.None, LicenseType.Expired);
            if (LicenseList.ContainsKey(licMod))
                temp = LicenseList[licMod];
            return temp;
        }


        public bool GetLicenseStatus(C3_hardwareLicense licMod)
        {
            bool status = false;

            // Returns true only for Permanent or Demo. Any other type, or a missing key, gives
            // false.
            if (LicenseList.ContainsKey(licMod))
            {
                if (LicenseList[licMod].licType == LicenseType.Permanent)
                    status = true;
                if (LicenseList[licMod].licType == LicenseType.Demo)
                    status = true;
            }
            return status;
        }

        public void UpdateLicenseMod(C3_hardwareLicense licMod, LicenseType type)
        {
            try
            {
                // Unknown keys are ignored, so this call cannot add a module.
                if (LicenseList.ContainsKey(licMod))
                    LicenseList[licMod].licType = type;
            }
            catch (Exception)
            {
            }
        }

        public void UpdateStartDate(int Date, int Month, int Year)
        {
            try
            {
                // A Year of 0 leaves the date unchanged. An impossible date such as (31, 2, 2024)
                // throws inside the DateTime constructor, and the catch keeps the old value.
                if (Year != 0)
                    LicStartDate = new DateTime(Year, Month, Date);
            }
            catch (Exception)
            {
            }
        }

        public void UpdateStopDate(int Date, int Month, int Year)
        {
            try
            {
                if (Year != 0)
                    LicStopDate = new DateTime(Year, Month, Date);
            }
            catch (Exception)
            {
            }
        }

        public void ResetLicense()
        {
            foreach (var item in LicenseList)
            {
                item.Value.licType = LicenseType.Expired;
            }
        }
		
		

        public void UpdateDemoLicense()
        {
            foreach (var item in LicenseList)
            {
                // A Demo entry stays Demo only while now is earlier than LicStopDate. If the stop
                // date was never set, it is DateTime.MinValue, so every Demo becomes Expired.
                if (item.Value.licType == LicenseType.Demo)
                {
                    item.Value.licType = LicenseType.Expired;
                    DateTime myDateTime = DateTime.Now;
                    int result = DateTime.Compare(myDateTime, LicStopDate);
                    if (result < 0)
                        item.Value.licType = LicenseType.Demo;
                    else
                        item.Value.licType = LicenseType.Expired;
                }
            }
        }

        public void UpdateLicenseList()
        {
            // Assigning a new dictionary, rather than clearing the old one, leaves any earlier
            // reference holding the previous snapshot.
            C3LicenseList = new Dictionary<C3_hardwareLicense, LicenseType>();
            foreach (var item in LicenseList)
            {
                C3LicenseList.Add(item.Key, item.Value.licType);
            }
        }
    }
    #endregion C3 Hardware License
}
