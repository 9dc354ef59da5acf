using System;
using System.IO;
using System.Linq;
using AppFrameWork;
using Microsoft.Data.Sqlite;
using SQLiteORM;
using Xunit;

namespace Tests.AppFrameWork
{
    public class CatalogueTests
    {
        static string MakeCatalogue()
        {
            var dbPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            using (var reader = new StreamReader(typeof(QiReadOperations).Assembly.GetManifestResourceStream("TestDataFile.sql")))
            using (var connection = new SqliteConnection("Data Source=" + dbPath))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = reader.ReadToEnd();
                command.ExecuteNonQuery();
            }
            return dbPath;
        }

        [Fact]
        public void FindsDescriptionAndShortNameOfATest()
        {
            var read = new QiReadOperations(MakeCatalogue(), TableViewName.VIEW_QI_COMPLETE_TESTCASES_DETAILS.ToString());
            var rows = read.GetFilteredTestCasesList(new QiQueryObject { HardwareType = HWType.C3_TPR, CTS_SpecificationVersion = CTS_Version.V_1_3_3, PowerProfile = PowerProfile.BPP });
            var row = rows.Single(x => x.TEST_NAME == ComplianceTestEnum.TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_002.ToString());
            Assert.Equal("TD 8 4 7 TEST PTX CPX POW S11 OPT 002", row.TEST_DESCRIPTION);
            Assert.Equal("8.4.7 TEST_PTX_CPX_POW_S11_OPT_002", row.TC_SHORT_NAME);
        }
    }
}
