/*
 * Holds a coil type name together with threshold and coil voltage readings.
 */
namespace MelreVan
{
    public class RxCoilModel
    {
        public string CoilType;
        public double ThresholdVolatge;
        public double CoilVolatge;
    }
}
