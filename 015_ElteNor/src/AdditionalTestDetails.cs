/*
 * Keeps three settable test settings together: a tester power mode, a tester coil type and a
 * compliance test case value.
 */
namespace ElteNor
{
    using AppFrameWork;

    public class AdditionalTestDetails
    {
        public PowerMode TesterPowerMode_TPT
        {
            get;
            set;
        }

        public ImpedanceCoilType TesterCoilType_TPT
        {
            get;
            set;
        }

        public ComplianceTestEnum TestcaseEnum
        {
            get;
            set;
        }

    }
}
