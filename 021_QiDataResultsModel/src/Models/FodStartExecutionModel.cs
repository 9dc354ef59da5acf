/*
 * Collects the start settings for an FOD test run. Every numeric value is kept as text, so callers
 * must parse it; each string starts empty and the guaranteed-power flag starts false.
 */
namespace QiDataResultsModel.Models
{
    public class FodStartExecutionModel
    {
        public FodStartExecutionModel()
        {
            selectedCoil = "";
            MaxLoad = "";
            MinLoad = "";
            RampLoad = "";
            TestDuration = "";
            deltaP5W = "";
            deltaP10W = "";
            deltaP = "";
            deltaQ = "";
            ResFreq = "";
            Fod_Qfactor = "";
            Fod_Rfactor = "";
            negotiateGuranteedPower = false;
            selectedTestcaseLabel = "";
            PEst = "";
            // Defaults to the two-element key {29, 1} rather than null, so code indexing [0] and
            // [1] works on a fresh instance.
            selectedTestCaseKey = new int[] { 29, 1 };
        }
        public string selectedCoil;
        public string MaxLoad;
        public string MinLoad;
        public string RampLoad;
        public string TestDuration;
        public string deltaP5W;
        public string deltaP10W;
        public string deltaP;
        public string deltaQ;
        public string ResFreq;
        public string Fod_Qfactor;
        public string Fod_Rfactor;
        public string PEst;
        public bool negotiateGuranteedPower;
        public string selectedTestcaseLabel;
        public int[] selectedTestCaseKey;
    }
}
