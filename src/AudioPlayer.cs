using UnityEngine;

/// <summary>
/// Sound effects and music, with the mute choices kept in PlayerPrefs. There is no audio output
/// here: sounds and music changes are written to the log.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    private const string MuteMusicKey = "MuteMusic";
    private const string MuteSoundsKey = "MuteSounds";

    private bool _isMusicTemporaryMuted;

    public static AudioPlayer Instance { get; private set; }

    public static bool MusicMute
    {
        get { return PlayerPrefs.GetInt(MuteMusicKey, 0) == 1; }
    }

    public static bool SoundMute
    {
        get { return PlayerPrefs.GetInt(MuteSoundsKey, 0) == 1; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        UpdateMusic();
    }

    public void PlaySound(GameSound sound)
    {
        if (!SoundMute)
        {
            Debug.Log("Sound: " + sound);
        }
    }

    public void MuteSounds(bool isMuted)
    {
        PlayerPrefs.SetInt(MuteSoundsKey, isMuted ? 1 : 0);
    }

    public void MuteMusic(bool isMuted)
    {
        PlayerPrefs.SetInt(MuteMusicKey, isMuted ? 1 : 0);
        UpdateMusic();
    }

    /// <summary>
    /// Silences the music (during an ad) without changing the player's choice.
    /// </summary>
    public void TemporaryMuteMusic()
    {
        _isMusicTemporaryMuted = true;
        UpdateMusic();
    }

    public void ResetTemporaryMute()
    {
        _isMusicTemporaryMuted = false;
        UpdateMusic();
    }

    private void UpdateMusic()
    {
        Debug.Log("Music: " + (MusicMute || _isMusicTemporaryMuted ? "off" : "on"));
    }
}
