/*
 * Lets collections treat two connection idents as equal when they reach the same interface,
 * ignoring their other settings. Two nulls are equal, and null never equals a non-null ident.
 */
using System.Collections.Generic;

namespace Melvitia.CommunicationLibrary.DeviceIdentification
{
    /// <summary>
    /// Compares connection idents by their interface only (ConnectionIdent.EqualsIntf).
    /// </summary>
    public class IntfEqualityComparer : IEqualityComparer<ConnectionIdent>
    {
        public bool Equals(ConnectionIdent x, ConnectionIdent y)
        {
            if (x == null || y == null)
            {
                return x == null && y == null;
            }
            return x.EqualsIntf(y);
        }

        public int GetHashCode(ConnectionIdent obj)
        {
            // Hashes IntfKey, which has to agree with EqualsIntf for hashed lookups to find
            // matching idents.
            return obj == null ? 0 : obj.IntfKey.GetHashCode();
        }
    }
}
