/*
 * Checks the test-case catalogue that AppController reads from its test database: enum members map
 * to description and short-name text and back, unknown text maps to NONE, and every catalogue row
 * names a defined enum member. Before each test the constructor resets shared static state. It
 * deletes the database file so the catalogue is built again, creates a fresh host with its
 * configuration file, and gives it a property bag in a new temporary folder. The tests rely on
 * that static host, so the class sits in a named collection, and xUnit runs the tests of one
 * collection one after another.
 */
using System;
using System.IO;
using AppFrameWork;
using Xunit;

namespace Tests.AppFrameWork
{
    [Collection("FWHost")]
    public class CatalogueTests
    {
        public CatalogueTests()
        {
            // The catalogue is made from the shipped SQL text when AppController first loads it.
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "TestDataFile.db");
            // A GUID-named folder under the temp path keeps each run's property file apart from
            // earlier runs.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(root);
            FWAppObj.FWHost = new Host("C3:TPR");
            FWAppObj.FWHost.AppMode = AppModule.C3_TPR;
            FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            FWAppObj.FWHost.PropertyBag = new PropertyBag(root);
            FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.TC_MOI_Certification, typeof(QIAppMode), QIAppMode.V_1_3_3, QIAppMode.V_1_3_3));
        }

        [Fact]
        public void EnumHelperFindsDescriptionAndShortNameInTheTestDatabase()
        {
            var test = ComplianceTestEnum.TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_003;

            Assert.Equal("TD 8 4 7 TEST PTX CPX POW S11 OPT 003", test.GetEnumDescription());
            Assert.Equal("8.4.7 TEST_PTX_CPX_POW_S11_OPT_003", test.GetTestCaseShortNameFromEnum());
            // The short name returned above is fed back in, so this checks that the lookup by
            // attribute and the lookup by enum agree.
            Assert.Equal(test, EnumHelper.GetEnumBasedOnAttribute<ComplianceTestEnum>("8.4.7 TEST_PTX_CPX_POW_S11_OPT_003", TestCaseAttributes.TC_SHORT_NAME));
        }

        [Fact]
        public void AShortNameOrDescriptionNotInTheTestDatabaseGivesNone()
        {
            Assert.Equal(ComplianceTestEnum.NONE, EnumHelper.GetEnumBasedOnAttribute<ComplianceTestEnum>("9.9.9 NO_SUCH_TEST", TestCaseAttributes.TC_SHORT_NAME));
            Assert.Equal(ComplianceTestEnum.NONE, EnumHelper.GetEnumBasedOnAttribute<ComplianceTestEnum>("No such test", TestCaseAttributes.TEST_DESCRIPTION));
        }

        [Fact]
        public void EveryCatalogueRowNamesATestEnumMember()
        {
            var rows = AppController.DatabaseQueriedData.GetTestCaseCompleteDetailsDB().Values;

            Assert.NotEmpty(rows);
            // The row's test name is the assertion message, so a failing row shows which name has
            // no enum member.
            Assert.All(rows, row => Assert.True(Enum.IsDefined(typeof(ComplianceTestEnum), row.TEST_NAME), row.TEST_NAME));
        }
    }
}
