/*
 * Reads metadata attached to enum members, either from custom attributes on the member's field
 * through reflection or, for many keys, through DBHelper.GetDBInfoFromEnum with a
 * TestCaseAttributes or OtherAttributeFromDB key. Most reflection readers follow one pattern: they
 * find the field whose name equals value.ToString(), take the first attribute of the wanted type,
 * and return a fixed fallback such as an empty string, zero, false or -1 when the attribute is
 * absent or an exception is thrown. The reverse lookups walk an enum type's public fields and
 * match a text against an attribute value or the field name. Some methods log exceptions through
 * FWAppObj.FWHost.WriteToDebugLogger, while others catch them without logging.
 */
using AppFrameWork.DataBaseInfo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace AppFrameWork
{
    /// <summary>
    /// The class has no fields, so no state is kept between calls; every method works only from its
    /// arguments, reflection and the outside lookups it calls.
    /// </summary>
    public static class EnumHelper
    {

        /// <summary>
        /// Returns the description text of an enum value. When fetchFromDB is true, CoilType,
        /// ComplianceTestEnum and CTS_ChapterGroup values are answered by DBHelper and never reach
        /// the reflection path. Any other type, or any type when fetchFromDB is false, falls
        /// through to the DescriptionAttribute on the member's field. An exception from either path
        /// is logged and turns into an empty string.
        /// </summary>
        public static String GetEnumDescription(this Enum value, bool fetchFromDB = true, bool isCombinedOptionsEnabled = false)
        {
            try
            {
                Type enumType = value.GetType();

                if (fetchFromDB)
                {
                    // The type patterns with guards compare exact types, so an enum type that is
                    // not listed leaves the switch without returning and goes on to reflection.
                    switch (enumType)
                    {
                        // Each DB-backed type uses its own key: DESCRIPTION for CoilType,
                        // TEST_DESCRIPTION for ComplianceTestEnum and CHAPTER_DESCRIPTION for
                        // CTS_ChapterGroup.
                        case Type t when t == typeof(CoilType):
                            {
                                return DBHelper.GetDBInfoFromEnum(value, OtherAttributeFromDB.DESCRIPTION);
                            }
                        case Type t when t == typeof(ComplianceTestEnum):
                            {
                                return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.TEST_DESCRIPTION);
                            }
                        case Type t when t == typeof(CTS_ChapterGroup):
                            {
                                return DBHelper.GetDBInfoFromEnum(value, OtherAttributeFromDB.CHAPTER_DESCRIPTION);
                            }
                    }
                }

                // GetField finds a field only when the value equals a named member. With members A
                // = 1 and B = 2, the value 3 formats as a list of names or as digits, neither of
                // which names a field, so fi is null. With combined options the join then keeps A
                // and B, drops zero because HasFlag(0) is always true, and returns "descA, descB".
                // The recursive call passes fetchFromDB but leaves combined options at false.
                FieldInfo fi = value.GetType().GetField(value.ToString());

                // With combined options, a value made of several members joins their descriptions.
                if (fi == null && isCombinedOptionsEnabled)
                    return string.Join(", ", Enum.GetValues(enumType).Cast<Enum>()
                        .Where(v => Convert.ToInt64(v) != 0 && value.HasFlag(v))
                        .Select(v => GetEnumDescription(v, fetchFromDB)));

                // When fi is null and combined options are off, this call throws, and the catch
                // below yields an empty string.
                DescriptionAttribute[] attributes =
                    (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute),
                    false);

                // A member that has no DescriptionAttribute yields an empty string, not its name.
                return (attributes != null && attributes.Length > 0) ? attributes[0].Description : "";
            }


            catch (Exception ex)
            {
                // The logged text is the method name followed directly by the exception's string
                // form, with no separator.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS,
                            MethodBase.GetCurrentMethod().Name + ex);
                return "";
            }
        }

        /// <summary>
        /// Maps a text back to a member of T, the reverse of GetEnumDescription. The three
        /// DB-backed types go to DBHelper.GetDBEnumBasedOnAttributes with the given attribute key,
        /// and other enum types are scanned by reflection. When T is not an enum or nothing
        /// matches, a critical status message is logged and default(T) is returned, which for an
        /// enum is the value zero whether or not a member has it.
        /// </summary>
        public static T GetEnumBasedOnAttribute<T>(this string description, TestCaseAttributes AttributeToCheckToFetchComplianceEnum = TestCaseAttributes.TEST_DESCRIPTION)
        {
            Type type = typeof(T);
            string errorMessage;
            if (type.IsEnum)
            {
                if (type == typeof(CoilType) || type == typeof(CTS_ChapterGroup) || type == typeof(ComplianceTestEnum))
                {
                    if (type == typeof(ComplianceTestEnum))
                    {
                        // For ComplianceTestEnum only TC_SHORT_NAME and TEST_DESCRIPTION are
                        // accepted as lookup keys; any other key returns ComplianceTestEnum.NONE
                        // without a lookup. The cast through object is needed because T is not
                        // known to be ComplianceTestEnum at compile time.
                        return (AttributeToCheckToFetchComplianceEnum == TestCaseAttributes.TC_SHORT_NAME || AttributeToCheckToFetchComplianceEnum == TestCaseAttributes.TEST_DESCRIPTION) ? DBHelper.GetDBEnumBasedOnAttributes(typeof(T), description, AttributeToCheckToFetchComplianceEnum) : (T)(object)ComplianceTestEnum.NONE;
                    }
                    else
                    {
                        // CoilType and CTS_ChapterGroup are looked up with whatever key is passed,
                        // which defaults to TEST_DESCRIPTION.
                        return DBHelper.GetDBEnumBasedOnAttributes(typeof(T), description, AttributeToCheckToFetchComplianceEnum);
                    }

                }

                // Each field is compared case-insensitively through ToUpper, against its
                // description when it has one and otherwise against its name, so a member that has
                // a description cannot be found by its name. For example, "abc" matches a member
                // described as "ABC". The first match that GetFields returns wins.
                foreach (var field in type.GetFields())
                {
                    DescriptionAttribute descriptionAttribute = Attribute.GetCustomAttribute(field,
                        typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (descriptionAttribute != null)
                    {
                        if (descriptionAttribute.Description.ToUpper() == description.ToUpper())
                            return (T)field.GetValue(null);
                    }
                    else
                    {
                        if (field.Name.ToUpper() == description.ToUpper())
                            return (T)field.GetValue(null);
                    }
                }
            }



            // The miss is only logged, not thrown, so callers receive zero and cannot tell it
            // apart from a real member with value zero.
            errorMessage = string.Format("Invaid Enum description {0} for enum type {1}",
                                description, type);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS,
                        "Critical Error ::" + errorMessage);

            return default(T);
        }

        /// <summary>
        /// Reads the POWER_PROFILE key through DBHelper, converts it to SupportedPowerProfile and
        /// returns that member's underlying integer.
        /// </summary>
        public static int GetEnumDefaultValue(this Enum value)
        {
            SupportedPowerProfile intValue = DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.POWER_PROFILE);
            return (int)intValue;
        }

        /// <summary>
        /// Reads the DefaultValueAttribute by reflection and parses the text of its value as an
        /// int. -1 is returned when the value names no field or the field has no attribute. If
        /// parsing fails, TryParse sets the out variable to 0, so the result is 0, not -1; for
        /// example, DefaultValue("abc") gives 0.
        /// </summary>
        public static int GetOldEnumDefaultValue(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            int iDefaultValue = -1;

            if (fi != null)
            {
                DefaultValueAttribute[] attributes =
                    (DefaultValueAttribute[])fi.GetCustomAttributes(typeof(DefaultValueAttribute),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    int.TryParse(attributes[0].Value.ToString(), out iDefaultValue);
                    return iDefaultValue;
                }

                else
                    return iDefaultValue;
            }

            else
                return iDefaultValue;
        }

        /// <summary>
        /// Returns ScopeRequired from the ScopeRequirementAttribute, or false when the attribute is
        /// missing, the value names no field, or reflection throws.
        /// </summary>
        public static bool GetScopeReqfromEnum(Enum value)
        {
            bool ScopeReq = false;

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                ScopeRequirementAttribute[] attributes =
                    (ScopeRequirementAttribute[])fi.GetCustomAttributes(typeof(ScopeRequirementAttribute),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    ScopeReq = attributes[0].ScopeRequired;

                    return ScopeReq;

                }

                else
                    return ScopeReq;
            }

            catch (Exception ex)
            {
            }

            return ScopeReq;

        }

        /// <summary>
        /// Returns MsgLength from the MessageLength attribute, or 0 when it is missing or
        /// reflection throws.
        /// </summary>
        public static double GetMsgLengthfromEnum(this Enum value)
        {
            double MsgLength = 0;

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                MessageLength[] attributes =
                    (MessageLength[])fi.GetCustomAttributes(typeof(MessageLength),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    MsgLength = attributes[0].MsgLength;

                    return MsgLength;

                }

                else
                    return MsgLength;
            }

            catch (Exception ex)
            {
            }

            return MsgLength;

        }

        /// <summary>
        /// Returns getColorCode from the ColorCode attribute, or an empty string. Unlike most
        /// readers here, it logs exceptions at DEBUG level.
        /// </summary>
        public static String GetColorCodefromEnum(Enum value)
        {
            String ColorCode = string.Empty;

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                AppFrameWork.ColorCode[] attributes =
                    (AppFrameWork.ColorCode[])fi.GetCustomAttributes(typeof(AppFrameWork.ColorCode),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    ColorCode = attributes[0].getColorCode;

                    return ColorCode;
                }

                return ColorCode;
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                    MethodBase.GetCurrentMethod().Name + ex);
                return ColorCode;
            }
        }

        /// <summary>
        /// The DB value is cast to double and formatted with ToString, which uses the current
        /// culture, so 1.5 may come out as "1,5" on a machine with a comma decimal separator.
        /// </summary>
        public static String GetCoilVoltageFromEnum(Enum value)
        {
            return ((double)DBHelper.GetDBInfoFromEnum(value, OtherAttributeFromDB.COIL_VOLTAGE)).ToString();
        }

        /// <summary>
        /// Formats the COIL_LOAD value in the same culture-dependent way as the voltage.
        /// </summary>
        public static String GetCoilLoadFromEnum(Enum value)
        {
            return ((double)DBHelper.GetDBInfoFromEnum(value, OtherAttributeFromDB.COIL_LOAD)).ToString();
        }

        /// <summary>
        /// The modulation is returned as the DB result itself, with no numeric conversion.
        /// </summary>
        public static String GetCoilModulationFromEnum(Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, OtherAttributeFromDB.COIL_MODULATION);
        }

        /// <summary>
        /// Formats the PT_PHASE_LOAD value in the same culture-dependent way as the voltage.
        /// </summary>
        public static String GetPTPhaseLoadFromEnum(Enum value)
        {
            return ((double)DBHelper.GetDBInfoFromEnum(value, OtherAttributeFromDB.PT_PHASE_LOAD)).ToString();
        }

        /// <summary>
        /// Returns RPOffst from the RPOffset attribute, or an empty string when it is absent or
        /// reflection throws.
        /// </summary>
        public static String GetRpOffsetFromEnum(Enum value)
        {
            String RPOffset = "";

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                AppFrameWork.RPOffset[] attributes =
                    (AppFrameWork.RPOffset[])fi.GetCustomAttributes(typeof(AppFrameWork.RPOffset),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    RPOffset = attributes[0].RPOffst;

                    return RPOffset;

                }

                else
                    return RPOffset;
            }

            catch (Exception ex)
            {
            }

            return RPOffset;
        }

        /// <summary>
        /// Returns the IS_SS_ENABLED_TEST key, taken as a Boolean.
        /// </summary>
        public static Boolean GetSSCheckfromEnum(Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.IS_SS_ENABLED_TEST);
        }

        /// <summary>
        /// The result comes from the TESTTAGS key, taken as a Boolean.
        /// </summary>
        public static Boolean GetBetaVersionfromEnum(Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.TESTTAGS);
        }

        /// <summary>
        /// Returns virtualSpecSupportedTest from the SpecSupportedTest attribute, or an empty
        /// string.
        /// </summary>
        public static String GetSpecSupportedTest(Enum value)
        {
            String SpecSupportedTests = "";

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                SpecSupportedTest[] attributes =
                    (SpecSupportedTest[])fi.GetCustomAttributes(typeof(SpecSupportedTest),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    SpecSupportedTests = attributes[0].virtualSpecSupportedTest;

                    return SpecSupportedTests;

                }

                else
                    return SpecSupportedTests;
            }

            catch (Exception ex)
            {
            }

            return SpecSupportedTests;
        }

        /// <summary>
        /// The REQUIRED_DMA value is cast explicitly to int.
        /// </summary>
        public static int GetDmaEnable(this Enum value)
        {
            return (int)DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.REQUIRED_DMA);
        }

        /// <summary>
        /// Returns the TESTSTOP_IF_NOPING key as an int.
        /// </summary>
        public static int GetTestStopTimerInNoPing(Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.TESTSTOP_IF_NOPING);
        }

        /// <summary>
        /// Returns the TC_SHORT_NAME key; GetEnumBasedOnAttribute with that same key maps the text
        /// back to a ComplianceTestEnum member.
        /// </summary>
        public static String GetTestCaseShortNameFromEnum(this Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.TC_SHORT_NAME);
        }

        /// <summary>
        /// Returns the TESTCASE_ID key as a string.
        /// </summary>
        public static String GetTestCaseIDFromEnum(Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.TESTCASE_ID);
        }

        /// <summary>
        /// Returns the PARENT_TESTCASE key as a string, not as an enum value.
        /// </summary>
        public static string GetTestGroupEnum(this Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.PARENT_TESTCASE);
        }

        /// <summary>
        /// Returns the RFO_POSITION key as a string array.
        /// </summary>
        public static string[] GetRFOPositionsFromENUM(Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.RFO_POSITION);
        }

        /// <summary>
        /// Returns isPositionFree from the PositionFree attribute, or false when it is absent or
        /// reflection throws.
        /// </summary>
        public static bool GePositionFreeENUM(Enum value)
        {
            bool positionFree = false;

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                PositionFree[] attributes =
                    (PositionFree[])fi.GetCustomAttributes(typeof(PositionFree),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    positionFree = attributes[0].isPositionFree;

                    return positionFree;

                }

                else
                    return positionFree;
            }

            catch (Exception ex)
            {
            }

            return positionFree;

        }


        /// <summary>
        /// Returns the SUBTESTCASE_ID key as an int.
        /// </summary>
        public static int GetSubTestIDFromENUM(this Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.SUBTESTCASE_ID);

        }


        /// <summary>
        /// Returns getToolTipDescription from the Tooltip attribute, or an empty string.
        /// </summary>
        public static string GetToolTipFromENUM(Enum value)
        {
            String ToolTip = "";

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                Tooltip[] attributes =
                    (Tooltip[])fi.GetCustomAttributes(typeof(Tooltip),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    ToolTip = attributes[0].getToolTipDescription;

                    return ToolTip;

                }

                else
                    return ToolTip;
            }

            catch (Exception ex)
            {
            }

            return ToolTip;
        }


        /// <summary>
        /// Does the same case-insensitive scan as the reflection branch of GetEnumBasedOnAttribute,
        /// but matches against the MPPTestGroup attribute and has no DB branch. A member without
        /// that attribute is matched by its field name.
        /// </summary>
        public static T GetEnumFromMPPTestGroupDescription<T>(string description)
        {
            var type = typeof(T);
            if (type.IsEnum)
            {
                foreach (var field in type.GetFields())
                {
                    MPPTestGroup attribute = Attribute.GetCustomAttribute(field,
                    typeof(MPPTestGroup)) as MPPTestGroup;

                    if (attribute != null)
                    {
                        if (attribute.getMppTestGroup.ToUpper() == description.ToUpper())
                            return (T)field.GetValue(null);
                    }
                    else
                    {
                        if (field.Name.ToUpper() == description.ToUpper())
                            return (T)field.GetValue(null);
                    }
                }
            }

            // On a miss it logs the same critical message and returns the value zero of T.
            string errorMessage = string.Format("Invaid Enum description {0} for enum type {1}",
                                description, type);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS,
                        "Critical Error ::" + errorMessage);

            return default(T);
        }

        /// <summary>
        /// Returns the COIL_POSITION key as a string.
        /// </summary>
        public static string GetCoilPositionFromEnum(Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.COIL_POSITION);
        }

        /// <summary>
        /// Returns the FOD_POSITION key as a string.
        /// </summary>
        public static string GetFODPositionFromEnum(Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.FOD_POSITION);
        }

        /// <summary>
        /// Returns getpacketshortform from the PacketShortForm attribute, or an empty string.
        /// </summary>
        public static String GetPacketShortForm(this Enum value)
        {
            String ShortForm = "";

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                PacketShortForm[] attributes = (PacketShortForm[])fi.GetCustomAttributes(typeof(PacketShortForm), false);

                if ((attributes != null && attributes.Length > 0))
                {
                    ShortForm = attributes[0].getpacketshortform; return ShortForm;
                }

                else
                    return ShortForm;
            }

            catch (Exception ex)
            {
            }

            return ShortForm;
        }

        /// <summary>
        /// Reads PacketHeaderValue and converts it with Convert.ToByte. A value such as 300 makes
        /// the conversion throw, and the catch returns 0, so a header of 0 can also mean failure.
        /// </summary>
        public static Byte GetPacketHeader(Enum value)
        {
            Byte Header = 0;

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                AppFrameWork.Header[] attributes =
                    (AppFrameWork.Header[])fi.GetCustomAttributes(typeof(AppFrameWork.Header),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    Header = Convert.ToByte(attributes[0].PacketHeaderValue);

                    return Header;
                }

                else
                    return Header;
            }

            catch (Exception ex)
            {
            }

            return Header;
        }

        /// <summary>
        /// Returns the NotImplemented flag of the IsNotImplemented attribute, so true means the
        /// member is marked as not implemented; no attribute gives false.
        /// </summary>
        public static bool GetIsImplementedfromEnum(Enum value)
        {
            bool NotImplemented = false;

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                IsNotImplemented[] attributes =
                    (IsNotImplemented[])fi.GetCustomAttributes(typeof(IsNotImplemented),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    NotImplemented = attributes[0].NotImplemented;

                    return NotImplemented;
                }

                else
                    return NotImplemented;
            }

            catch (Exception ex)
            {
            }

            return NotImplemented;
        }

        /// <summary>
        /// Returns the MCPE_COIL_POSITION key as a string.
        /// </summary>
        public static String GetMCPEPositionFromENUM(Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.MCPE_COIL_POSITION);
        }

        /// <summary>
        /// Returns the MCPM_COIL_POSITION key as a string.
        /// </summary>
        public static String GetMCPMPositionFromENUM(Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.MCPM_COIL_POSITION);
        }

        /// <summary>
        /// Returns the APP_COIL_POSITION key as a string.
        /// </summary>
        public static String GetAPPPositionFromENUM(Enum value)
        {
            return DBHelper.GetDBInfoFromEnum(value, TestCaseAttributes.APP_COIL_POSITION);
        }

        /// <summary>
        /// Reads the selected QIAppMode from the project's ESDF configuration and the per-mode
        /// dictionary from the TestIDfromSpecVersion attribute. It then returns the entry for that
        /// mode with SelectedSpecVersion written onto it. With no attribute it returns four empty
        /// strings, and exceptions are logged.
        /// </summary>
        public static TestChangeData GetTestIDfromSpecVersionfromEnum(this Enum value)
        {
            // This fallback is returned when the attribute is absent or an exception is thrown
            // before TryGetValue runs.
            TestChangeData TestIdSpecVersion = new TestChangeData("", "", "", "");
            Dictionary<QIAppMode, TestChangeData> TestIDfromSpecVersion = new Dictionary<QIAppMode, TestChangeData>();
            try
            {
                QIAppMode SelectedSpecsVersion = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<QIAppMode>(ESDFElement.SpecificationSupported);

                FieldInfo fi = value.GetType().GetField(value.ToString());

                AppFrameWork.TestIDfromSpecVersion[] attributes =
                    (AppFrameWork.TestIDfromSpecVersion[])fi.GetCustomAttributes(typeof(AppFrameWork.TestIDfromSpecVersion),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    TestIDfromSpecVersion = attributes[0].getTestIDforCertification;

                    // When the selected mode has no entry, TryGetValue sets TestIdSpecVersion to
                    // null, so this method can return null, not the empty fallback.
                    TestIDfromSpecVersion.TryGetValue(SelectedSpecsVersion, out TestIdSpecVersion);

                    // The null check stops the mode assignment from failing when the lookup
                    // missed.
                    if (TestIdSpecVersion != null)
                        TestIdSpecVersion.SelectedSpecVersion = SelectedSpecsVersion;

                    return TestIdSpecVersion;

                }

                else
                    return TestIdSpecVersion;
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS,
                           System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + ex);
            }

            return TestIdSpecVersion;
        }

        public static String GetShortNameFromENUM(Enum value)
        {
            String ShortName = "";

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                TestIDShortForm[] attributes =
                    (TestIDShortForm[])fi.GetCustomAttributes(typeof(TestIDShortForm),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    ShortName = attributes[0].virtualTestIdShortForm;

                    return ShortName;
                }

                else
                    return ShortName;
            }

            catch (Exception ex)
            {
            }

            return ShortName;
        }

        public static double GetDefaultValueDoubleENUM(this Enum value)
        {

            double DefaultValue = 0;

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                DefaultValueAttribute[] attributes =
                    (DefaultValueAttribute[])fi.GetCustomAttributes(typeof(DefaultValueAttribute),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    DefaultValue = (double)attributes[0].Value;

                    return DefaultValue;
                }

                else
                    return DefaultValue;
            }

            catch (Exception ex)
            {
            }

            return DefaultValue;
        }

        /// <summary>
        /// Returns the notice numbers from the VALMEDEX attribute, or an empty list when absent or on
        /// error.
        /// </summary>
        public static List<ValmedexNumber> GetValmedexNumber(Enum value)
        {
            List<ValmedexNumber> valmedexNumber = new List<ValmedexNumber>();

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                VALMEDEX[] attributes =
                    (VALMEDEX[])fi.GetCustomAttributes(typeof(VALMEDEX),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    // The list comes from the attribute's GetValmedexNumbers method and replaces
                    // the empty default.
                    valmedexNumber = attributes[0].GetValmedexNumbers();

                    return valmedexNumber;
                }

                else
                    return valmedexNumber;
            }

            catch (Exception ex)
            {
            }

            return valmedexNumber;
        }


        /// <summary>
        /// Returns the ValmedexNoticeNumber text, or "" when absent or on error.
        /// </summary>
        public static String GetValmedexNumberFromENUM(this Enum value)
        {
            String ValmedexNoticeNumber = "";

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                AppFrameWork.ValmedexNoticeNumber[] attributes =
                    (AppFrameWork.ValmedexNoticeNumber[])fi.GetCustomAttributes(typeof(AppFrameWork.ValmedexNoticeNumber),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    // GetEnumFromValmedexNumber matches this same getValmedexNumber text to go
                    // back from a number to a member.
                    ValmedexNoticeNumber = attributes[0].getValmedexNumber;

                    return ValmedexNoticeNumber;
                }

                else
                    return ValmedexNoticeNumber;
            }

            catch (Exception ex)
            {
            }

            return ValmedexNoticeNumber;
        }

      
        /// <summary>
        /// Gets the EPT code short name of the given value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetEPT_CodeShortNameFromENUM(Enum value)
        {
            try
            {
                // Enum.IsDefined checks the value against the declared members, so a value cast
                // from a number that no member has takes the fallback branch and does not reach
                // GetField.
                if (Enum.IsDefined(value.GetType(), value))
                {
                    FieldInfo field = value.GetType().GetField(value.ToString());
                    if (field != null)
                    {
                        var attributes = field.GetCustomAttributes<EPTCodeShortForm>(false);
                        // A defined member without EPTCodeShortForm gives an empty string.
                        return attributes.FirstOrDefault()?.getEPT_shortform ?? string.Empty;
                    }
                }
                else
                {
                    // Handle the case where the value is not defined in the enum
                    FieldInfo defaultField = value.GetType().GetField("Ept_Reserved");
                    // The fallback reads the attribute on the member named Ept_Reserved. If that
                    // member or its attribute is missing, the literal "EPT/reserved" is returned.
                    var defaultAttribute = defaultField?.GetCustomAttribute<EPTCodeShortForm>();
                    return defaultAttribute?.getEPT_shortform ?? "EPT/reserved";
                }
            }
            catch (Exception ex)
            {
                // Log the error
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"Error getting short name: {ex.Message}");
            }
            // Reached after an exception, whose message alone, without a stack trace, was logged.
            return string.Empty;
        }


        /// <summary>
        /// Returns getSpecVerValue from the SpecVerValue attribute, or 0 when it is absent or
        /// reflection throws.
        /// </summary>
        public static byte GetSpecVerValue(Enum value)
        {
            byte SpecVerValue = 0;

            try
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());

                AppFrameWork.SpecVerValue[] attributes =
                    (AppFrameWork.SpecVerValue[])fi.GetCustomAttributes(typeof(AppFrameWork.SpecVerValue),
                    false);

                if ((attributes != null && attributes.Length > 0))
                {
                    SpecVerValue = attributes[0].getSpecVerValue;

                    return SpecVerValue;
                }

                else
                    return SpecVerValue;
            }

            catch (Exception ex)
            {
            }

            return SpecVerValue;
        }

        /// <summary>
        /// Finds the enum value whose ValmedexNoticeNumber matches exactly, case included. Returns
        /// default(T) when none matches.
        /// </summary>
        public static T GetEnumFromValmedexNumber<T>(string valmedexNumber) where T : Enum
        {
            T enumValue = default(T);

            try
            {
                // Static and Public limit the scan to the named members. The loop does not stop at
                // a match, so when several members share one number, the last one GetFields
                // returns wins.
                foreach (var field in typeof(T).GetFields(BindingFlags.Static | BindingFlags.Public))
                {
                    ValmedexNoticeNumber attribute = field.GetCustomAttribute<ValmedexNoticeNumber>();
                    if (attribute != null && attribute.getValmedexNumber == valmedexNumber)
                    {
                        enumValue = (T)field.GetValue(null);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception, for example from reading an attribute, is logged and whatever
                // match was found before it is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS,
                           System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + ex);
            }

            return enumValue;
        }
    }
}
