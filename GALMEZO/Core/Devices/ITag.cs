/*
 * Contract exposing a settable integer Tag.
 */
namespace GALMEZO.Core.Devices
{
    public interface ITag
    {
        int Tag { get; set; }
    }
}
