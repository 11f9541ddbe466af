/*
 * Three display states of a skin pair: locked, unlocked or selected.
 */
namespace Welnora.UI
{
    public enum SkinPairUIState
    {
        Locked,
        Unlocked,
        Selected
    }
}
