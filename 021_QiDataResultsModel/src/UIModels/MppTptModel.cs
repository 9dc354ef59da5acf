/*
 * Same shape as the TPR model, but each frequency holds a QiTptControllerInfoModel. The list and
 * the phase model are created up front, and names start empty.
 */
using System.Collections.Generic;
using QiDataResultsModel.Models;

namespace QiDataResultsModel.UIModels
{
    public class MppTptModel
    {
        public List<freqModelTpt> freqModels;

        public MppTptModel()
        {
            freqModels = new List<freqModelTpt>();
        }
    }

    public class freqModelTpt
    {
        public string freqName;

        public QiTptControllerInfoModel PhaseModels;


        public freqModelTpt()
        {
            freqName = "";
            PhaseModels = new QiTptControllerInfoModel();
        }
    }
}
