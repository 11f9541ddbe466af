namespace Welnora.Rush
{
    /// <summary>
    /// The game's languages, named as in GameSettings.LanguageOrderDictionary.
    /// </summary>
    public enum Language
    {
        English, Spanish, Korean, Chinese, French, German, Italian, Portuguese, PortugueseBr,
        Armenian, Danish, Thai, Russian, Bulgarian, Ukrainian, Turkish, Japanese
    }
}
