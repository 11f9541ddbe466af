/*
 * Drives a pause popup with sound and music mute toggles, plus two controls that both raise
 * BtnPlayClickEvent: the play button and the Freespace area. Init must run first. It finds the
 * children by path, syncs each toggle and its label from AudioPlayer's mute flags, then attaches
 * the listeners. A toggle's isOn means muted, and each change is sent to AudioPlayer before both
 * labels are refreshed.
 */
using Welnora.Core.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Welnora.UI
{
    public class PausePopup : Popup
    {
        private Toggle _tglSound;
        private Toggle _tglMusic;
        private Text _tglSoundText;
        private Text _tglMusicText;
        private Button _freespace;
        private Button _btnPlay;

        public event Action BtnPlayClickEvent = delegate { };
        public event Action<bool> ToggleSoundValueChangeEvent = delegate { };

        public void Init()
        {
            _tglSound = Util.GetChild<Toggle>(gameObject, "Buttons/BtnSounds/Button");
            _tglMusic = Util.GetChild<Toggle>(gameObject, "Buttons/BtnMusic/Button");
            _tglSoundText = Util.GetChild<Text>(_tglSound.gameObject, "Text");
            _tglMusicText = Util.GetChild<Text>(_tglMusic.gameObject, "Text");

            _btnPlay = Util.GetChild<Button>(gameObject, "Buttons/BtnPlay/Button");
            _freespace = Util.GetChild<Button>(gameObject, "Freespace");

            // Runs before InitListeners, so setting isOn from the stored mute flags does not call
            // back into AudioPlayer.
            UpdateToggles();
            InitListeners();
        }

        // Set toggles state in correct state
        private void UpdateToggleStates()
        {
            _tglMusic.isOn = AudioPlayer.MusicMute;
            _tglSound.isOn = AudioPlayer.SoundMute;
        }

        // Change text for toggles
        private void UpdateToggleTexts()
        {
            // Because isOn true means muted, the label names the current state; a muted sound
            // toggle reads SOUNDS OFF.
            _tglSoundText.text = _tglSound.isOn ? "SOUNDS OFF" : "SOUNDS ON";
            _tglMusicText.text = _tglMusic.isOn ? "MUSIC OFF" : "MUSIC ON";
        }

        private void InitListeners()
        {
            _tglSound.onValueChanged.AddListener(OnSoundToggled);
            _tglMusic.onValueChanged.AddListener(OnMusicToggled);

            _freespace.onClick.AddListener(() => { BtnPlayClickEvent(); });

            _btnPlay.onClick.AddListener(() => { BtnPlayClickEvent(); });
        }

        private void OnSoundToggled(bool state)
        {
            AudioPlayer.Instance.MuteSounds(state);
            UpdateToggleTexts();
        }

        private void OnMusicToggled(bool state)
        {
            AudioPlayer.Instance.MuteMusic(state);
            UpdateToggleTexts();
        }

        /// <summary>
        /// If this is called after Init, a changed isOn fires the toggle listener, which sends the
        /// same mute value back to AudioPlayer before the labels refresh.
        /// </summary>
        public void UpdateToggles()
        {
            UpdateToggleStates();
            UpdateToggleTexts();
        }
    }
}
