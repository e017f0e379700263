using System.Net;

namespace GALMEZO.Core
{
    /// <summary>
    /// Game base of the simple kind (version major 3)
    /// </summary>
    public class AULSimple : AUL
    {
        /// <summary>
        /// Has no behaviour of its own; only the type differs from AUL.
        /// </summary>
        public AULSimple(byte[] serialNumber, NetAdapter adapter, IPAddress address) : base(serialNumber, adapter, address)
        {
        }
    }
}
