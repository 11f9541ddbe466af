/// <summary>
/// Names of the sprites UIResourceManager holds.
/// </summary>
public enum UIResourceName
{
    StartPopupLogo
}
