/*
 * Wraps a byte list, which the constructor sets to an empty, non-null list.
 */
using System.Collections.Generic;

namespace MelreVan
{
    public class CustomBytes
    {
        public List<byte> ControllerBytes = null;

        public CustomBytes()
        {
            ControllerBytes = new List<byte>();
        }
    }
}
