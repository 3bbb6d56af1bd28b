/*
 * Reports whether a type implements a given interface by scanning its full interface list for an
 * exact match.
 */
using System;

namespace FineCommander.Core.Reflection
{
    public class Types
    {
        public static bool HasInterface(Type type, Type iface)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (iface == null)
            {
                throw new ArgumentNullException("iface");
            }
            foreach (var interfaceType in type.GetInterfaces())
            {
                // This is exact Type equality: an interface passed as type does not match itself,
                // and IList<> does not match IList<int>.
                if (interfaceType.Equals(iface))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
