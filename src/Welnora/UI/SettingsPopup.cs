/*
 * Drives a settings popup with sound and music mute toggles, a language button, a store restore
 * button, a no-ads purchase button and a like button. Init finds the children by path, seeds the
 * toggles from AudioPlayer without triggering listeners, and applies the stored liked flag.
 * OnEnable re-syncs the toggles and the no-ads button each time the popup is shown. The no-ads
 * purchase listens to the store script's finish event for a single callback. The like state is
 * saved through PlayerPrefsUtils, and PlexFbPageLikedEvent is raised once.
 */
using System;
using Welnora.Core.Utils;
using Welnora.Rush;
using Welnora.Rush.Managers;
using Welnora.Rush.Utils;
using UnityEngine;
using Welnora.Rush.Skin;
using UnityEngine.UI;

namespace Welnora.UI
{
    public class SettingsPopup : Popup
    {
        [HideInInspector]
        public GameObject buttons;
        [HideInInspector]
        public GameObject logo;
        private Button _btnLike;
        private Toggle _tglSound;
        private Toggle _tglMusic;
        private Button _noAds;
        private Button _iapRestore;
        private Button _btnLanguage;
        private Text _txtSettings;
        private GameObject _infoPanel;
        private GameObject _infoTextLike;
        private GameObject _infoTextLiked;
        private bool _isWelnoraFbLiked;

        public event Action PlexFbPageLikedEvent = delegate { };
        public event Action BtnLanguageClickEvent = delegate { };
        public event Action<bool> ToggleSoundValueChangeEvent = delegate { };

        /// <summary>
        /// Null until Init assigns the Text on the Label child.
        /// </summary>
        public Text LabelSettings
        {
            get { return _txtSettings; }
        }

        public void Init()
        {
            buttons = transform.FindChild("Buttons").gameObject;
            _iapRestore = Util.GetChild<Button>(gameObject, "Buttons/BtnIAP/Button");
            _btnLanguage = Util.GetChild<Button>(gameObject, "Buttons/BtnLanguage/Button");
            _iapRestore.onClick.AddListener(OnIapRestoreClick);
            _tglMusic = Util.GetChild<Toggle>(gameObject, "Buttons/BtnMusic/Button");
            _tglSound = Util.GetChild<Toggle>(gameObject, "Buttons/BtnSounds/Button");
            // Assigned before InitListeners runs, so seeding the toggles does not call MuteMusic
            // or MuteSounds.
            _tglMusic.isOn = AudioPlayer.MusicMute;
            _tglSound.isOn = AudioPlayer.SoundMute;
            _noAds = Util.GetChild<Button>(gameObject, "Buttons/BtnNoAds/Button");
            _noAds.onClick.AddListener(OnNoAdsClick);
            _btnLike = Util.GetChild<Button>(gameObject, "BtnLike");
            _btnLike.onClick.AddListener(OnLikeClick);

            _infoPanel = Util.GetChild(_btnLike.gameObject, "InfoPanel");
            _infoTextLike = Util.GetChild(_infoPanel, "TextLike");
            _infoTextLiked = Util.GetChild(_infoPanel, "TextLiked");

            _isWelnoraFbLiked = PlayerPrefsUtils.GetWelnoraLiked();

            // A like saved in an earlier session swaps the info panel to its liked text right
            // away.
            if (_isWelnoraFbLiked)
            {
                HideLikeText();
            }

            _txtSettings = transform.FindChild("Label").GetComponent<Text>();

            InitListeners();

        }

        public void OnEnable()
        {
            // Listeners are already attached here, so a value that differs fires OnMusicToggled or
            // OnSoundToggled with the value AudioPlayer already holds.
            _tglMusic.isOn = AudioPlayer.MusicMute;
            _tglSound.isOn = AudioPlayer.SoundMute;
            // The button is locked out when the NoAds preference reads true (it defaults to false
            // when absent) or the store reports at least one noAds item; it stays visible but
            // cannot be clicked.
            if (bool.Parse(PlayerPrefs.GetString("NoAds", "false")) || Soomla.Store.StoreInventory.GetItemBalance("noAds") > 0)
            {
                _noAds.interactable = false;
                _noAds.gameObject.SetActive(true);

            }


        }

        private void OnIapRestoreClick()
        {
            Assets.Scripts.Soomla.SoomlaScript.Instance.RefreshInventory();
        }

        public void SetSoundToggleState(bool isOn)
        {
            // Setting isOn fires OnSoundToggled when the value changes, so this call also mutes or
            // unmutes sounds.
            _tglSound.isOn = isOn;
        }

        public void OnNoAdsClick()
        {
            // Disabling the button keeps a second click from starting another purchase and adding
            // a second handler while one is pending.
            _noAds.interactable = false;
            Assets.Scripts.Soomla.SoomlaScript.Instance.PurchaseFinishedEvent += PurchaseFinishedEvent;
            Assets.Scripts.Soomla.SoomlaScript.Instance.BuyNoAds();
        }

        private void PurchaseFinishedEvent(Soomla.Store.PurchasableVirtualItem item, bool succeed)
        {
            // Unsubscribes on the first callback, so the handler runs once per purchase attempt. A
            // successful noAds purchase hides the button; a failure, a null item or any other item
            // re-enables it.
            Assets.Scripts.Soomla.SoomlaScript.Instance.PurchaseFinishedEvent -= PurchaseFinishedEvent;
            if (item != null && item.ItemId == "noAds" && succeed) _noAds.gameObject.SetActive(false);
            else _noAds.interactable = true;
        }

        public void InitCharacters()
        {
            SkinPair currSkinPair = SkinManager.Instance.CurrentSkinPair;
            SkinItem heroItem = SkinItems.Instance.GetSkinItemById(currSkinPair.heroSkinId);
            SkinItem enemyItem = SkinItems.Instance.GetSkinItemById(currSkinPair.enemySkinId);
        }

        private void OnLikeClick()
        {
            FBPage.Open("000000000000");

            // The page opens on every click. Setting the flag, saving it, raising the event and
            // swapping the text happen only on the first like.
            if (!_isWelnoraFbLiked)
            {
                _isWelnoraFbLiked = true;
                PlayerPrefsUtils.SetWelnoraLiked(true);
                PlexFbPageLikedEvent();
                HideLikeText();
            }
        }

        private void HideLikeText()
        {
            _infoTextLike.SetActive(false);
            _infoTextLiked.SetActive(true);
        }

        private void InitListeners()
        {
            _tglSound.onValueChanged.AddListener(OnSoundToggled);
            _tglMusic.onValueChanged.AddListener(OnMusicToggled);
            _btnLanguage.onClick.AddListener(() => { BtnLanguageClickEvent(); });
        }

        private void OnSoundToggled(bool state)
        {
            AudioPlayer.Instance.MuteSounds(state);
        }

        private void OnMusicToggled(bool state)
        {
            AudioPlayer.Instance.MuteMusic(state);
        }

        internal void UpdateTexts()
        {
            // Needs Init to have run, since _txtSettings is assigned there.
            _txtSettings.text = LanguageTexts.PopupTexts.SettingsTitle;
        }
    }
}
