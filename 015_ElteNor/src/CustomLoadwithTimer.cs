/*
 * Pairs a load resistance in ohms with a time in milliseconds, both defaulting to zero.
 */
namespace ElteNor
{
    public class CustomLoadwithTimer
    {
        public double LoadinOhms = 0.0;
        public double TimeinMilliSecs = 0.0;
    }
}
