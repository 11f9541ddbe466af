/*
 * The two input directions, left and right.
 */
namespace Welnora.Rush.Managers
{
    public enum InputType
    {
        Left,
        Right
    }
}
