namespace Welnora.Rush.Utils
{
    /// <summary>
    /// Developer panel switch; it is off in the shipped game.
    /// </summary>
    public static class DevButtonsScript
    {
        public static bool GetDevButtonsDevMode()
        {
            return false;
        }
    }
}
