/*
 * Carries three temperature readings and a load; temperatures start at -1 and load at 0, set by
 * both the initializers and the constructor.
 */
namespace QiDataResultsModel.Models
{
    public class FODTestExecustionModel
    {
        public FODTestExecustionModel()
        {
            AmbientTemp = -1;
            CoilTemp = -1;
            MaxTemp = -1;
            CurrentLoad = 0;
        }
       public float AmbientTemp =-1;
       public float CoilTemp =-1;
       public float MaxTemp =-1;
       public double CurrentLoad = 0.0;
    }
}
