/*
 * Declares an empty class whose only member is a parameterless constructor, so it holds no state.
 */
namespace ElteNor
{
    public class AtomicMessageSequenceMPPTPT
    {
        public AtomicMessageSequenceMPPTPT()
        {

        }
    }
}
