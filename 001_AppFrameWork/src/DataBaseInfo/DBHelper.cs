using SQLiteORM;
using System;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using SQLiteORM.C3Models;

namespace AppFrameWork.DataBaseInfo
{
    /// <summary>
    /// Imported for DB operations for QiTestApp_FW
    /// </summary>
    public static class DBHelper
    {
        #region Read data from the database

        /// <summary>
        /// Gets a specific attribute value from the database based on an enum type and the required attribute.
        /// </summary>
        /// <param name="value">The enum value</param>
        /// <param name="requiredAttribute">The specific test case attribute to retrieve</param>
        /// <returns>The value of the requested attribute from the database</returns>
        public static dynamic GetDBInfoFromEnum(this Enum value, TestCaseAttributes requiredAttribute)
        {
            // Declared dynamic because the attribute value may be an int, a string, an enum, a
            // string array or an RfoDataModelC3. Callers receive it as dynamic, and it converts at
            // run time to the type the attribute yields.
            dynamic retVal = null;
            try
            {
                QIAppMode _cts_QiAPPMode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TC_MOI_Certification);
                // The cache is keyed first by the enum's name and then by the CTS version for the
                // current certification mode. A missing name, a missing version or a null model
                // all leave the result null.
                if (AppController.DatabaseQueriedData.GetCustomCompleteTestCasesDetails().TryGetValue(value.ToString(), out var versionedModels) &&
                    versionedModels.TryGetValue(AppController.DatabaseQueriedData.GetCTS_Version(_cts_QiAPPMode), out QiTestCaseModel ctsModel) &&
                    ctsModel != null)
                {
                    retVal = GetAttributeValue(requiredAttribute, ctsModel);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so callers see null both on failure and
                // when nothing matched.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ex.GetCurrentClassMethodName());
            }
            return retVal;
        }

        /// <summary>
        /// Gets an enum value within the provided Enum Type based on the searching attribute and the attribute's corresponding value. 
        /// This is the reverse of GetDBInfoFromEnum function.
        /// </summary>
        /// <param name="EnumTargetType">The enum type that we need to search for the required enum value</param>
        /// <param name="description">The attribute value numerated by the enum type from which we are filtering the type</param>
        /// <param name="AttributeToCheck">The attribute that needs to be verified to get the corresponding enum value based on the value supplied under description</param>
        /// <returns>Calculated enum value</returns>
        public static dynamic GetDBEnumBasedOnAttributes(Type EnumTargetType, string description, TestCaseAttributes AttributeToCheck = TestCaseAttributes.TEST_DESCRIPTION)
        {
            // A type that is not an enum, or an empty description, falls through to string.Empty
            // rather than an enum value. Enum types with no branch below do the same, so callers
            // cannot always cast the result.
            if (EnumTargetType.IsEnum && !string.IsNullOrEmpty(description))
            {
                string enumVal = "";
                if (EnumTargetType == typeof(CoilType))
                {
                    // When no coil matches, Model is null, GetCoilAttributeValue returns null, and
                    // ParseEnumFromDB logs an error and gives the default CoilType.
                    QiCoilType Model = AppController.DatabaseQueriedData.GetCoilTypeDB().Values
                        .FirstOrDefault(x => string.Equals(x.DESCRIPTION, description, StringComparison.OrdinalIgnoreCase));
                    enumVal = GetCoilAttributeValue(OtherAttributeFromDB.COIL_TYPE, Model);
                    return ParseEnumFromDB<CoilType>(enumVal);
                }
                else if (EnumTargetType == typeof(ComplianceTestEnum))
                {
                    // Any AttributeToCheck other than TEST_DESCRIPTION or TC_SHORT_NAME keeps this
                    // empty model rather than null. Its TEST_NAME is then parsed, which yields the
                    // default enum value after an error is logged.
                    QiTestCaseModel Model = new QiTestCaseModel();
                    if (AttributeToCheck == TestCaseAttributes.TEST_DESCRIPTION)
                    {
                        // The first case-insensitive match wins, so duplicate descriptions resolve
                        // to whichever row the cache enumerates first.
                        Model = AppController.DatabaseQueriedData.GetTestCaseCompleteDetailsDB().Values
                        .FirstOrDefault(x => string.Equals(x.TEST_DESCRIPTION, description, StringComparison.OrdinalIgnoreCase));
                    }
                    else if (AttributeToCheck == TestCaseAttributes.TC_SHORT_NAME)
                    {
                        Model = AppController.DatabaseQueriedData.GetTestCaseCompleteDetailsDB().Values
                        .FirstOrDefault(x => string.Equals(x.TC_SHORT_NAME, description, StringComparison.OrdinalIgnoreCase));
                    }
                    if (Model != null)
                    {
                        enumVal = GetAttributeValue(TestCaseAttributes.TEST_NAME, Model);
                        return ParseEnumFromDB<ComplianceTestEnum>(enumVal);
                    }
                    // No match gives the default ComplianceTestEnum, unlike the string.Empty
                    // returned for unhandled types.
                    return default(ComplianceTestEnum);

                }
                else if (EnumTargetType == typeof(CTS_ChapterGroup))
                {
                    QiCTSChapterModel Model = AppController.DatabaseQueriedData.GetCTSChapterDB().Values
                       .FirstOrDefault(x => string.Equals(x.CHAPTER_DESCRIPTION, description, StringComparison.OrdinalIgnoreCase));
                    // A missing chapter passes null here, and ParseEnumFromDB turns that into the
                    // default CTS_ChapterGroup.
                    enumVal = Model?.CHAPTER_NAME;
                    return ParseEnumFromDB<CTS_ChapterGroup>(enumVal);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the value of a specific attribute from an existing test case database model.
        /// </summary>
        /// <param name="requiredAttribute">The type of attribute to retrieve (e.g., TEST_NAME, TEST_DESCRIPTION)</param>
        /// <param name="model">The test case model to extract attribute from</param>
        /// <returns>The value of the attribute from the given model</returns>
        private static dynamic GetAttributeValue(TestCaseAttributes requiredAttribute, QiTestCaseModel model)
        {
            if (model != null)
            {
                // Stays 0 rather than -1 when the text is not an integer, because TryParse
                // overwrites its out argument on failure.
                var Id = -1;
                switch (requiredAttribute)
                {
                    case TestCaseAttributes.ID:
                        int.TryParse(model.ID, out Id);
                        return Id;
                    case TestCaseAttributes.TEST_NAME:
                        return model.TEST_NAME.EnsureNotNull();
                    case TestCaseAttributes.TEST_DESCRIPTION:
                        return model.TEST_DESCRIPTION.EnsureNotNull();
                    case TestCaseAttributes.HW_TYPE:
                        return ParseEnumFromDB<AppModule>(model.HW_TYPE.ToString());
                    case TestCaseAttributes.CTS_VERSION:                        
                        return AppController.DatabaseQueriedData.GetCTS_QiAPPMode(model.CTS_VERSION);
                    case TestCaseAttributes.POWER_PROFILE:
                        return ParseEnumFromDB<SupportedPowerProfile>(model.POWER_PROFILE);
                    case TestCaseAttributes.COIL_TYPE:
                        return ParseEnumFromDB<CoilType>(model.COIL_TYPE);
                    case TestCaseAttributes.CHAPTER_NAME:
                        return ParseEnumFromDB<CTS_ChapterGroup>(model.CHAPTER_NAME);
                    case TestCaseAttributes.PARENT_TESTCASE:
                        return model.PARENT_TESTCASE.EnsureNotNull();
                    case TestCaseAttributes.REQUIRED_DMA:
                        return ParseEnumFromDB<DmaReqForTestCase>(model.REQUIRED_DMA);
                    case TestCaseAttributes.COIL_POSITION:
                        return model.COIL_POSITION.EnsureNotNull();
                    case TestCaseAttributes.FOD_POSITION:
                        return model.FOD_POSITION.EnsureNotNull();
                    case TestCaseAttributes.RFO_POSITION:
                        // A null or empty RFO_POSITION gives a null array, not an empty one. The
                        // parts are not trimmed, so "1, 2" gives "1" and " 2".
                        string[] val = !string.IsNullOrEmpty(model.RFO_POSITION) ? model.RFO_POSITION.Split(',') : null;
                        return val;
                    case TestCaseAttributes.RFO_POSITION_C3_TPR:
                        // Fetch the Rfo details from the cached database instead of reading the file from disk, every time
                        var records = AppController.DatabaseQueriedData.GetRfoCoilTypeC3DB();
                        // RFO_POSITION_C3_TPR holds a key into the cached RFO table. A non-numeric
                        // value, an unknown key or a null row all give an empty model with every
                        // field at its default.
                        if (int.TryParse(model.RFO_POSITION_C3_TPR, out var recordIndex) && records.TryGetValue(recordIndex, out var referenceModel) && referenceModel != null)
                        {
                            // Returns a fresh copy so callers cannot change the cached reference
                            // row.
                            return new RfoDataModelC3
                            {
                                ID = referenceModel.ID,
                                RFO_ENUM = referenceModel.RFO_ENUM,
                                RFO_COIL = referenceModel.RFO_COIL,
                                RADIAL_OFFSET_OF_TPR = referenceModel.RADIAL_OFFSET_OF_TPR,
                                FOREIGN_OBJECT = referenceModel.FOREIGN_OBJECT,
                                DISTANCE_BETWEEN_INTERFACE_SURFACES = referenceModel.DISTANCE_BETWEEN_INTERFACE_SURFACES,
                                RADIAL_OFFSET_OF_RFO = referenceModel.RADIAL_OFFSET_OF_RFO,
                                MAXIMUM_TEMPERATURE = referenceModel.MAXIMUM_TEMPERATURE
                            };
                        }
                        return new RfoDataModelC3();
                    case TestCaseAttributes.MCPE_COIL_POSITION:
                        return model.MCPE_COIL_POSITION.EnsureNotNull();
                    case TestCaseAttributes.MCPM_COIL_POSITION:
                        return model.MCPM_COIL_POSITION.EnsureNotNull();
                    case TestCaseAttributes.APP_COIL_POSITION:
                        return model.APP_COIL_POSITION.EnsureNotNull();
                    case TestCaseAttributes.SUBTESTCASE_ID:
                        // SUBTESTCASE_ID text that is not an integer gives 0.
                        int.TryParse(model.SUBTESTCASE_ID, out int SubTestCaseID);
                        return SubTestCaseID;
                    case TestCaseAttributes.IS_SS_ENABLED_TEST:
                        return model.IS_SS_ENABLED_TEST;
                    case TestCaseAttributes.TESTTAGS:
                        return model.TESTTAGS.EnsureNotNull();
                    case TestCaseAttributes.TESTSTOP_IF_NOPING:
                        return model.TESTSTOP_IF_NOPING;
                    case TestCaseAttributes.TESTCASE_ID:
                        return model.TESTCASE_ID.EnsureNotNull();
                    case TestCaseAttributes.TC_SHORT_NAME:
                        return model.TC_SHORT_NAME.EnsureNotNull();
                    case TestCaseAttributes.SUPPORTED_POWERMODE:
                        return model.POWERMODES.EnsureNotNull();
                    case TestCaseAttributes.NOTALINFO:
                        return model.NOTALINFO;
                    default:
                        // Attributes without a case give null, just like a null model.
                        return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Parses an enum value from a database string, ensuring it matches the expected enum type.
        /// </summary>
        /// <typeparam name="T">The enum type to parse into</typeparam>
        /// <param name="value">The string value retrieved from the database</param>
        /// <returns>The corresponding enum value</returns>
        public static T ParseEnumFromDB<T>(this string value) where T : struct, Enum
        {
            // IsDefined accepts only exact, case-sensitive names or defined numeric values. The
            // ignoreCase flag on TryParse therefore never widens what is accepted, and a numeric
            // string only passes when it matches a defined value.
            if (value != null && Enum.IsDefined(typeof(T), value))
            {
                if (Enum.TryParse(value, true, out T dbEnumVal))
                {
                    return dbEnumVal;
                }
            }
            // Null, unknown and flag-combination strings are logged and mapped to default(T),
            // which is the member with value 0 whether or not one is defined.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "ERROR :: '" + value + "' is not a valid value for enum " + typeof(T).Name);
            return default;
        }

        #endregion Read data from the database

        #region FW Settings - Coil&Chapter view, Chapter click

        /// <summary>
        /// Gets a specific attribute value from the database based on an enum type and the required attribute.
        /// </summary>
        /// <param name="value">The enum value</param>
        /// <param name="requiredCoilAttribute">The specific coil/chapter attribute to retrieve</param>
        /// <returns>The value of the requested attribute from the database</returns>
        public static dynamic GetDBInfoFromEnum(Enum value, OtherAttributeFromDB requiredCoilAttribute)
        {
            dynamic retVal = null;
            try
            {
                // Fetch the coil type from the database
                Type t = value.GetType();
                if (t == typeof(CoilType))
                {
                    // The coil cache is keyed by the enum's name. A missing entry leaves the
                    // result null.
                    if (AppController.DatabaseQueriedData.GetCustomCoilTypeDetails().TryGetValue(value.ToString(), out var model) && model != null)
                    {
                        retVal = GetCoilAttributeValue(requiredCoilAttribute, model);
                    }
                }
                else if (t == typeof(CTS_ChapterGroup))
                {
                    // Chapters support only CHAPTER_DESCRIPTION. Any other attribute returns null,
                    // while a missing chapter returns an empty string.
                    if (requiredCoilAttribute == OtherAttributeFromDB.CHAPTER_DESCRIPTION)
                    {
                        retVal = "";
                        if (AppController.DatabaseQueriedData.GetCustomChapterDetails().TryGetValue(value.ToString(), out var model) && model != null)
                        {
                            retVal = model.CHAPTER_DESCRIPTION.EnsureNotNull();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ex.GetCurrentClassMethodName());
            }
            return retVal;
        }

        /// <summary>
        /// Private Function to handle specific generic types based on the value provided in prominced parameter "requiredCoilAttribute"
        /// </summary>
        /// <param name="requiredAttribute">The expected attribute in return</param>
        /// <param name="model">The model under operation</param>
        /// <returns>Returns the model attribute</returns>
        private static dynamic GetCoilAttributeValue(OtherAttributeFromDB requiredAttribute, QiCoilType model)
        {
            if (model != null)
            {
                switch (requiredAttribute)
                {
                    case OtherAttributeFromDB.ID:
                        return model.ID;
                    case OtherAttributeFromDB.COIL_TYPE:
                        return model.COIL_TYPE.EnsureNotNull();
                    case OtherAttributeFromDB.DESCRIPTION: 
                        return model.DESCRIPTION.EnsureNotNull();
                    case OtherAttributeFromDB.COIL_VOLTAGE:
                        // Non-numeric voltage, load and phase-load text gives 0.0. Parsing uses
                        // the current culture, so a decimal comma or point is read according to
                        // that culture.
                        double.TryParse(model.COIL_VOLTAGE, out var coilVoltage);
                        return coilVoltage;
                    case OtherAttributeFromDB.COIL_MODULATION:
                        return model.COIL_MODULATION.EnsureNotNull();
                    case OtherAttributeFromDB.COIL_LOAD:
                        double.TryParse(model.COIL_LOAD, out double loadValue);
                        return loadValue;
                    case OtherAttributeFromDB.PT_PHASE_LOAD:
                        double.TryParse(model.PT_PHASE_LOAD, out double ptPhaseLoad);
                        return ptPhaseLoad;
                    case OtherAttributeFromDB.RP_OFFSET:
                        return model.RP_OFFSET.EnsureNotNull();
                    case OtherAttributeFromDB.COIL_ID:
                        // A COIL_ID that is not an integer gives 0.
                        int.TryParse(model.COIL_ID, out int coilId);
                        return coilId;
                    default:
                        return null;
                }
            }
            else
            {
                return null;
            }
        }

        #endregion FW Settings - Coil&Chapter view, Chapter click

        #region Get unique coil_id targets

        /// <summary>
        /// Turns a dotted or underscored version into its numeric parts, so "1_3_0" and "1.3.0"
        /// both give [1, 3, 0]. Any part that is not an integer, including an empty one from "1..2"
        /// or a trailing dot, makes int.Parse throw, and a null version throws before that.
        /// </summary>
        public static int[] ParseVersion(string version)
        {
            string v = version.IndexOf('_') >= 0 ? version.Replace('_', '.') : version;
            return v.Split('.').Select(int.Parse).ToArray();
        }

        /// <summary>
        /// Compares part by part and returns at the first difference, so [1, 10] is greater than
        /// [1, 9] where a plain string comparison would say the opposite. When one array is a
        /// prefix of the other, the longer one is greater, so [1, 3] is less than [1, 3, 0].
        /// </summary>
        public static int CompareVersionArrays(int[] x, int[] y)
        {
            int len = Math.Min(x.Length, y.Length);
            for (int i = 0; i < len; i++)
            {
                if (x[i] != y[i])
                    return x[i].CompareTo(y[i]);
            }
            return x.Length.CompareTo(y.Length);
        }

        #endregion Get unique coil_id targets

        #region Create the database file

        /// <summary>
        /// Writes the test catalogue into a new database file at dbPath by running the SQL text
        /// that this assembly carries as the resource TestDataFile.sql (tables, views and rows).
        /// </summary>
        public static void CreateTestDataFile(string dbPath)
        {
            using (var reader = new StreamReader(typeof(DBHelper).Assembly.GetManifestResourceStream("TestDataFile.sql")))
            using (var connection = new Database("Data Source=" + dbPath).GetConnection())
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = reader.ReadToEnd();
                    command.ExecuteNonQuery();
                }
            }
        }

        #endregion Create the database file
    }

    public class RfoDataModelC3
    {
        public int ID { get; set; }
        public string RFO_ENUM { get; set; }
        public int RFO_COIL { get; set; }
        public string FOREIGN_OBJECT { get; set; }
        public double RADIAL_OFFSET_OF_TPR { get; set; }
        public double DISTANCE_BETWEEN_INTERFACE_SURFACES { get; set; }
        public double RADIAL_OFFSET_OF_RFO { get; set; }
        public int MAXIMUM_TEMPERATURE { get; set; }
    }
}
