/*
 * Reads and writes the game's saved counters and flags in PlayerPrefs under fixed keys. A missing
 * key reads as 0 or false, and a flag counts as true only when its stored int is exactly 1.
 */
using UnityEngine;

/// <summary>
/// Typed PlayerPrefs values kept across runs; booleans are stored as 0/1.
/// </summary>
public static class PlayerPrefsUtils
{
    /// <summary>
    /// Each key names a single PlayerPrefs entry, so changing a key string orphans the value
    /// already saved under the old one.
    /// </summary>
    private const string TotalGameplaysCountKey = "TotalGameplaysCount";
    private const string CurrentPipeScheduleIndexKey = "CurrentPipeScheduleIndex";
    private const string LastGameplayWhenPipeWasEnteredKey = "LastGameplayWhenPipeWasEntered";
    private const string IsEnemyPresentedKey = "IsEnemyPresented";
    private const string WelnoraLikedKey = "WelnoraLiked";

    public static int GetTotalGameplaysCount()
    {
        return PlayerPrefs.GetInt(TotalGameplaysCountKey, 0);
    }

    public static void IncreaseGameplayCount()
    {
        // The count is read and then written back plus one, so a first call on a fresh install
        // stores 1.
        PlayerPrefs.SetInt(TotalGameplaysCountKey, GetTotalGameplaysCount() + 1);
    }

    /// <summary>
    /// Returns 0 until an index has been saved.
    /// </summary>
    public static int GetCurrentPipeScheduleIndex()
    {
        return PlayerPrefs.GetInt(CurrentPipeScheduleIndexKey, 0);
    }

    public static void SetCurrentPipeScheduleIndex(int index)
    {
        PlayerPrefs.SetInt(CurrentPipeScheduleIndexKey, index);
    }

    /// <summary>
    /// Holds a gameplay count as an int; it reads 0 until it has been set.
    /// </summary>
    public static int GetLastGameplayWhenPipeWasEntered()
    {
        return PlayerPrefs.GetInt(LastGameplayWhenPipeWasEnteredKey, 0);
    }

    public static void SetLastGameplayWhenPipeWasEntered(int gameplay)
    {
        PlayerPrefs.SetInt(LastGameplayWhenPipeWasEnteredKey, gameplay);
    }

    public static bool GetIsEnemyPresented()
    {
        // Any stored value other than 1, such as 2, reads as false.
        return PlayerPrefs.GetInt(IsEnemyPresentedKey, 0) == 1;
    }

    public static void SetIsEnemyPresented(bool isEnemyPresented)
    {
        PlayerPrefs.SetInt(IsEnemyPresentedKey, isEnemyPresented ? 1 : 0);
    }

    public static bool GetWelnoraLiked()
    {
        // This flag is stored the same way: 1 means true and anything else means false.
        return PlayerPrefs.GetInt(WelnoraLikedKey, 0) == 1;
    }

    public static void SetWelnoraLiked(bool isLiked)
    {
        PlayerPrefs.SetInt(WelnoraLikedKey, isLiked ? 1 : 0);
    }
}
