/*
 * Gives any implementing type one integer Value that callers can read and write.
 */
namespace GALMEZO.Core.Scripts
{
    public interface IValueAsTargetParam
    {
        int Value { get; set; }
    }
}
