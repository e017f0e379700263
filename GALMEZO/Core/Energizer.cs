/*
 * Holds a game base's scale value and turns it into a set block. The property raises a change
 * notice on every set, and the nested block reads the current value whenever its data are taken.
 */
using System.Net;
using BaseExtentionLibrary.Extentions;
using static GALMEZO.Core.Commands.AULCommands;

namespace GALMEZO.Core
{
    /// <summary>
    /// Game base with a scale (version major 4)
    /// </summary>
    public class Energizer : AUL
    {
        /// <summary>
        /// Shown on the scale once sent with EnergizerCountSetBlock
        /// </summary>
        public class EnergizerCountSetBlock : SetBlock
        {
            public EnergizerCountSetBlock(Energizer energizer) : base(energizer)
            {
            }

            protected override byte code => BLOCK_ENERGIZER_COUNT;
            /// <summary>
            /// The value is read anew each time this property is taken, so the block carries
            /// ScaleValue as it stands at that moment, in little-endian byte order.
            /// </summary>
            protected override byte[] values => ((Energizer)aul).ScaleValue.GetBytesLittleEndian();
        }

        private ushort _scaleValue;
        public ushort ScaleValue
        {
            get => _scaleValue;
            set
            {
                _scaleValue = value;
                NotifyPropertyChanged(nameof(ScaleValue));
            }
        }

        public Energizer(byte[] serialNumber, NetAdapter adapter, IPAddress address) : base(serialNumber, adapter, address)
        {
        }
    }
}
