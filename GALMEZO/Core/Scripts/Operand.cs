/*
 * Six comparison operators.
 */
namespace GALMEZO.Core.Scripts
{
    public enum Operand
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        GreaterOrEqual,
        LessOrEqual,
    }
}
