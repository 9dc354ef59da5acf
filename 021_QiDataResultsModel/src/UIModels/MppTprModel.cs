/*
 * Pairs each frequency name with its own QiControllerInfoModel, and MppTprModel collects these
 * pairs in a list. Both constructors create their members, so nothing starts null.
 */
using System.Collections.Generic;
using QiDataResultsModel.Models;

namespace QiDataResultsModel.UIModels
{
    public class MppTprModel
    {
        public List<freqModelTpr> freqModels;

        public MppTprModel()
        {
            freqModels = new List<freqModelTpr>();            
        }
    }

    public class freqModelTpr
    {
        public string freqName;

        public QiControllerInfoModel PhaseModels;


        public freqModelTpr()
        {
            freqName = "";            
            PhaseModels = new QiControllerInfoModel();
        }
    }
}
