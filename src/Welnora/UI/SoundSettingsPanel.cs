using UnityEngine;
using UnityEngine.UI;
using Welnora.Core.Utils;

namespace Welnora.UI
{
    /// <summary>
    /// Sound and music toggles shown over the skins popup. A toggle that is on means muted.
    /// </summary>
    public class SoundSettingsPanel : MonoBehaviour
    {
        private Toggle _tglSound;
        private Toggle _tglMusic;

        public static SoundSettingsPanel Instance { get; private set; }

        public void Init()
        {
            Instance = this;
            _tglSound = Util.GetChild<Toggle>(gameObject, "Buttons/BtnSounds/Button");
            _tglMusic = Util.GetChild<Toggle>(gameObject, "Buttons/BtnMusic/Button");
            UpdateToggles();
            // Listeners come after the first sync, so it does not call back into AudioPlayer.
            _tglSound.onValueChanged.AddListener(state => AudioPlayer.Instance.MuteSounds(state));
            _tglMusic.onValueChanged.AddListener(state => AudioPlayer.Instance.MuteMusic(state));
        }

        public void Show()
        {
            UpdateToggles();
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void UpdateToggles()
        {
            _tglSound.isOn = AudioPlayer.SoundMute;
            _tglMusic.isOn = AudioPlayer.MusicMute;
        }
    }
}
