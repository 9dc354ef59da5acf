/*
 * Holds an IP address string paired with an active flag, both set once by the constructor.
 */
using System;

namespace MelreVan
{
    internal class C3AddressModel
    {
        public string IPAddress;
        public Boolean IsActive;

        public C3AddressModel(string ipAddress, Boolean isActive)
        {
            IPAddress = ipAddress;
            IsActive = isActive;
        }
    }
}
