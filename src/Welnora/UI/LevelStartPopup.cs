/*
 * Runs the start screen shown before a level. Init finds every button, both character views and
 * the settings overlay parts in the child hierarchy, hooks the characters' tap-jump events and
 * then wires the button clicks. Each button click first makes the buttons non-interactable and
 * then raises one of the public events, so outside listeners decide what happens next;
 * EnableButtons, called from OnEnable and from the Released handlers, turns them back on.
 * InitCharacters reads the current skin pair and places the hero and enemy views from a per-skin
 * position table, mirroring x for the enemy.
 */
using System.Collections;
using Welnora.Rush.Skin;
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;
using Welnora.UI;
using Welnora.Core.Utils;
using Welnora.Rush.Managers;
using UnityEngine.UI;
using DG.Tweening;

namespace Welnora.UI
{
    public class LevelStartPopup : Popup
    {
        #region Events

        /// <summary>
        /// Every event starts as an empty delegate, so the handlers below can invoke them directly,
        /// without a null check, even when nothing has subscribed.
        /// </summary>
        public event System.Action BtnPlayClickEvent = delegate { };
        public event System.Action BtnLanguageClickEvent = delegate { };
        public event System.Action BtnSkinsClickEvent = delegate { };
        public event System.Action BtnRateClickEvent = delegate { };
        /// <summary>
        /// Carries the settings selection state as it was before the click; see PerformSettingClick
        /// for how it alternates.
        /// </summary>
        public event System.Action<bool> BtnSettingsClickEvent = delegate { };
        public event System.Action BtnLeaderboardClickEvent = delegate { };
        public event System.Action FreeSpaceClickEvent = delegate { };
        public event System.Action SettingsFreeSpaceClickEvent = delegate { };
        public event System.Action<bool> ToggleSoundValueChangeEvent = delegate { };

        #endregion

        #region Fields

        /// <summary>
        /// The private references below are filled in by Init from the child hierarchy and stay
        /// null until it runs.
        /// </summary>
        private Button _btnPlay;
        private Button _btnLanguage;
        private Button _btnSkins;
        private GameObject _exclamation;
        private GameObject _icon;
        private Button _btnRate;
        private Button _btnLeaderboard;
        private Button _freeSpace;
        private Toggle _tglSound;
        private Transform _vShape;
        private Image _heroSprite;
        private Image _enemySprite;

        /// <summary>
        /// Flipped after each settings click; it starts false, so the first BtnSettingsClickEvent
        /// carries false.
        /// </summary>
        private bool _isBtnSettingSelected;

        /// <summary>
        /// These settings overlay parts are looked up through the popup held by UIManager, not
        /// through this transform, and are exposed read-only by the properties below.
        /// </summary>
        private Image _settingsMask;
        private Image _settingsBlocker;
        private Button _settingsFreespace;

        /// <summary>
        /// Public but hidden in the inspector; Init overwrites buttons, logo and btnSettings with
        /// hierarchy lookups, so any value assigned in the inspector is replaced.
        /// </summary>
        [HideInInspector]
        public GameObject buttons;
        
        public Button btnSettings;
        [HideInInspector]
        public GameObject logo;


        #endregion

        #region Properties

        public Transform VShape { get { return _vShape; } }
        public Image SettingsMask { get { return _settingsMask; } }
        public Image SettingsBlocker { get { return _settingsBlocker; } }
        /// <summary>
        /// Returns the GameObject rather than the Button, so callers can show or hide the settings
        /// free-space area but cannot reach its click listeners through this property.
        /// </summary>
        public GameObject SettingsFreespace{ get { return _settingsFreespace.gameObject; } }

        #endregion
        
        #region Public methods

        /// <summary>
        /// Each lookup follows a fixed path, for example Buttons, then BtnPlay, then its first
        /// child, which must hold the Button. Renaming or reordering a child makes FindChild or
        /// GetChild fail here.
        /// </summary>
        public void Init()
        {
            buttons = transform.FindChild("Buttons").gameObject;
            logo = transform.FindChild("Logo").gameObject;

            _btnPlay = buttons.transform.FindChild("BtnPlay").GetChild(0).GetComponent<Button>();
            _btnLanguage = buttons.transform.FindChild("BtnSelectLanguage").GetChild(0).GetComponent<Button>();
            _btnSkins = buttons.transform.FindChild("BtnSkins").GetChild(0).GetComponent<Button>();
            _exclamation = _btnSkins.gameObject.GetChild("Image/Exclamation");
            _icon = _btnSkins.gameObject.GetChild("Image/SkinIcon");
            _btnRate = buttons.transform.FindChild("BtnRate").GetChild(0).GetComponent<Button>();
            btnSettings = buttons.transform.FindChild("BtnSettings").GetChild(0).GetComponent<Button>();
            _btnLeaderboard = buttons.transform.FindChild("BtnLeaderboard").GetChild(0).GetComponent<Button>();
            _freeSpace = transform.FindChild("FreeSpace").GetComponent<Button>();
            
            _vShape = transform.FindChild("VShape");
            // The sprite goes on the View child, while InitCharacters moves the parent Hero or
            // Enemy node.
            _heroSprite = _vShape.FindChild("Hero").FindChild("View").GetComponent<Image>();
            _enemySprite = _vShape.FindChild("Enemy").FindChild("View").GetComponent<Image>();

            // These three lookups go through UIManager.Instance.LevelStartPopup, so that reference
            // must already be set, and for the last two its buttons field must be assigned. When
            // it refers to this popup, the Buttons lookup above has just done that.
            _settingsMask = UIManager.Instance.LevelStartPopup.transform.FindChild("Mask").GetComponent<Image>();

            _settingsBlocker = UIManager.Instance.LevelStartPopup.buttons.transform.FindChild("ButtonsBlocker").GetComponent<Image>();
            _settingsFreespace = UIManager.Instance.LevelStartPopup.buttons.transform.FindChild("SettingsFreeSpace").GetComponent<Button>();

            // Removing each handler before adding it keeps one subscription per character even if
            // Init runs again, so one tap does not lock the buttons or start play twice.
            _heroSprite.GetComponent<CharacterTapJumping>().JumpingAnimStarted -= OnCharacterTapAnimStarted;
            _enemySprite.GetComponent<CharacterTapJumping>().JumpingAnimStarted -= OnCharacterTapAnimStarted;

            _heroSprite.GetComponent<CharacterTapJumping>().JumpingAnimStarted += OnCharacterTapAnimStarted;
            _enemySprite.GetComponent<CharacterTapJumping>().JumpingAnimStarted += OnCharacterTapAnimStarted;

            _heroSprite.GetComponent<CharacterTapJumping>().JumpingAnimEnded -= OnCharacterTapAnimEnded;
            _enemySprite.GetComponent<CharacterTapJumping>().JumpingAnimEnded -= OnCharacterTapAnimEnded;

            _heroSprite.GetComponent<CharacterTapJumping>().JumpingAnimEnded += OnCharacterTapAnimEnded;
            _enemySprite.GetComponent<CharacterTapJumping>().JumpingAnimEnded += OnCharacterTapAnimEnded;

            // Click wiring comes last because every handler in InitListeners uses the fields
            // assigned above.
            InitListeners();
        }

        /// <summary>
        /// The buttons stay locked while a tapped character jumps, so no other action can start
        /// mid-animation.
        /// </summary>
        private void OnCharacterTapAnimStarted()
        {
            DisableButtons();
        }

        /// <summary>
        /// When the jump finishes, the tap acts like the play button: the buttons stay locked and
        /// BtnPlayClickEvent is raised.
        /// </summary>
        private void OnCharacterTapAnimEnded()
        {
            DisableButtons();
            BtnPlayClickEvent();
        }

        public void HideHintText()
        {
        }

        public void SetSoundToggleState(bool isOn)
        {
            _tglSound.isOn = isOn;
        }

        /// <summary>
        /// Unity calls this on each activation. The null check covers an activation before
        /// GameManager exists and leaves the badge and buttons unchanged. Otherwise it refreshes
        /// the new-skin badge and undoes any DisableButtons left over from the last click.
        /// </summary>
        public void OnEnable()
        {
            if (GameManager.Instance == null)
            {
                return;
            }
            EnableExclamationBadge(GameManager.Instance.CheckNewAvailableSkin());
            EnableButtons();
        }

        /// <summary>
        /// Requires Init. The anchored position is set on the parent of each View image. The hero
        /// faces right and uses the left-side position; the enemy faces left and gets the mirrored
        /// one from GetSkinItemPosition.
        /// </summary>
        public void InitCharacters()
        {
            SkinPair currentSkinPair = SkinManager.Instance.CurrentSkinPair;
            SkinItem heroItem = SkinItems.Instance.GetSkinItemById(currentSkinPair.heroSkinId);
            SkinItem enemyItem = SkinItems.Instance.GetSkinItemById(currentSkinPair.enemySkinId);

            _heroSprite.sprite = heroItem.faceRightSprite;
            _heroSprite.rectTransform.parent.GetComponent<RectTransform>().anchoredPosition = GetSkinItemPosition(heroItem);

            _enemySprite.sprite = enemyItem.faceLeftSprite;
            _enemySprite.rectTransform.parent.GetComponent<RectTransform>().anchoredPosition = GetSkinItemPosition(enemyItem, true);
        }

        /// <summary>
        /// The popup starts fully transparent and flattened (y scale 0). DOTween then fades alpha
        /// to 1 over 0.3 s and grows the y scale to 1 over 0.2 s, so it unfolds vertically while
        /// fading in.
        /// </summary>
        public void ShowWithScaleAnimation()
        {
            var canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, 0.3f);
            gameObject.SetActive(true);
            transform.localScale = new Vector3(1, 0, 1);
            transform.DOScaleY(1, 0.2f);
        }

        /// <summary>
        /// Raises the event with the state before the toggle, then flips it: the first call sends
        /// false, the second true, the third false again. A call from outside the settings button
        /// also advances this state.
        /// </summary>
        public void PerformSettingClick()
        {
            BtnSettingsClickEvent(_isBtnSettingSelected);
            _isBtnSettingSelected = !_isBtnSettingSelected;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Each button handler makes the buttons non-interactable before raising its event, which
        /// blocks double taps until EnableButtons runs again. The two free-space buttons raise
        /// their events without locking anything.
        /// </summary>
        private void InitListeners()
        {
            _btnPlay.onClick.AddListener(() =>
            {
                DisableButtons();
                BtnPlayClickEvent();
            });

            // Play, rate and leaderboard also re-enable the buttons when their SelectableButton
            // raises Released.
            _btnPlay.GetComponent<SelectableButton>().Released += OnReleasedHandler;

            _btnLanguage.onClick.AddListener(() =>
            {
                DisableButtons();
                // The language button is turned back on right after the lock, so it stays
                // clickable while the language event is handled.
                _btnLanguage.interactable = true;
                BtnLanguageClickEvent();
            });
            _btnSkins.onClick.AddListener(() =>
            {
                DisableButtons();
                BtnSkinsClickEvent();
            });
            _btnRate.onClick.AddListener(() =>
            {
                DisableButtons();
                BtnRateClickEvent();
            });

            _btnRate.GetComponent<SelectableButton>().Released += OnReleasedHandler;

            btnSettings.onClick.AddListener(() =>
            {
                DisableButtons();
                // Settings goes through PerformSettingClick, so the alternating state advances
                // with each click.
                PerformSettingClick();
            });
            _btnLeaderboard.onClick.AddListener(() =>
            {
                DisableButtons();
                BtnLeaderboardClickEvent();
            });
            _btnLeaderboard.GetComponent<SelectableButton>().Released += OnReleasedHandler;

            _freeSpace.onClick.AddListener(() =>
            {
                FreeSpaceClickEvent();
            });

            _settingsFreespace.onClick.AddListener(() =>
            {
                SettingsFreeSpaceClickEvent();
            });
        }

        private void OnReleasedHandler()
        {
            EnableButtons();
        }

        private IEnumerator DelayedSendBtnLanguageClickEvent()
        {
            yield return new WaitForSeconds(0.3f);
            EnableButtons();
            BtnLanguageClickEvent();
        }

        /// <summary>
        /// Locks eight controls, both free-space areas included.
        /// </summary>
        public void DisableButtons()
        {
            _btnSkins.interactable = false;
            _btnLanguage.interactable = false;
            _btnLeaderboard.interactable = false;
            btnSettings.interactable = false;
            _btnPlay.interactable = false;
            _btnRate.interactable = false;
            _freeSpace.interactable = false;
            _settingsFreespace.interactable = false;
        }

        /// <summary>
        /// The exact inverse of DisableButtons over the same eight controls. No per-button state is
        /// kept, so a button disabled elsewhere is re-enabled here too.
        /// </summary>
        public void EnableButtons()
        {
            _btnSkins.interactable = true;
            _btnLanguage.interactable = true;
            _btnLeaderboard.interactable = true;
            btnSettings.interactable = true;
            _btnPlay.interactable = true;
            _btnRate.interactable = true;
            _freeSpace.interactable = true;
            _settingsFreespace.interactable = true;
        }

        /// <summary>
        /// Exactly one of the two is visible: the exclamation badge when a new skin is available,
        /// and the normal skin icon otherwise.
        /// </summary>
        public void EnableExclamationBadge(bool isActive)
        {
            _exclamation.SetActive(isActive);
            _icon.SetActive(!isActive);
        }

        /// <summary>
        /// Returns the left-side anchored position for a skin's character node, taken from a table
        /// of hand-tuned x and y values. Each Vector3 literal converts to Vector2 on assignment,
        /// which drops z.
        /// </summary>
        private Vector2 GetSkinItemPosition(SkinItem item, bool isRight = false)
        {
            var ret = Vector2.zero;

            var skin = item.skinId;

            switch (skin)
            {
                case SkinId.Droid:
                    ret = new Vector3(-153.50f, 382.0f);
                    break;

                case SkinId.Apple:
                    ret = new Vector3(-153.50f, 382.0f);
                    break;

                case SkinId.Bottle:
                    ret = new Vector3(-153.50f, 390.0f);
                    break;

                case SkinId.Cactus:
                    ret = new Vector3(-153.50f, 390.0f);
                    break;

                case SkinId.MagicHat:
                    ret = new Vector3(-153.5f, 375.0f);
                    break;

                case SkinId.Rabbit:
                    ret = new Vector3(-153.50f, 386.0f);
                    break;

                case SkinId.Obama:
                    ret = new Vector3(-153.50f, 395.0f);
                    break;

                case SkinId.Putin:
                    ret = new Vector3(-153.50f, 395.0f);
                    break;

                case SkinId.Leo:
                    ret = new Vector3(-153.50f, 395.0f);
                    break;

                case SkinId.Oscar:
                    ret = new Vector3(-153.50f, 395.0f);
                    break;

                case SkinId.Devil:
                    ret = new Vector3(-153.50f, 388);
                    break;

                case SkinId.Pope:
                    ret = new Vector3(-153.50f, 396);
                    break;

                case SkinId.Chimney:
                    ret = new Vector3(-153.50f, 390);
                    break;

                case SkinId.Santa:
                    ret = new Vector3(-153.50f, 393);
                    break;

                case SkinId.Octopus:
                    ret = new Vector3(-153.50f, 396);
                    break;

                case SkinId.Pirate:
                    ret = new Vector3(-153.50f, 396);
                    break;

                case SkinId.Musician:
                    ret = new Vector3(-155.20f, 396);
                    break;

                case SkinId.Piano:
                    ret = new Vector3(-136.20f, 392);
                    break;

                case SkinId.Clinton:
                    ret = new Vector3(-151.60f, 392.60f);
                    break;

                case SkinId.Trump:
                    ret = new Vector3(-151.60f, 392.60f);
                    break;

                case SkinId.Chest:
                    ret = new Vector3(-160f, 388);
                    break;

                case SkinId.Angel:
                    ret = new Vector3(-155f, 393);
                    break;

                case SkinId.Alien:
                    ret = new Vector3(-154f, 404);
                    break;

                case SkinId.Astronaut:
                    ret = new Vector3(-155f, 393);
                    break;

                case SkinId.Queen:
                    ret = new Vector3(-150f, 395);
                    break;

                case SkinId.Throne:
                    ret = new Vector3(-151f, 388);
                    break;

                case SkinId.Snowman:
                    ret = new Vector3(-153f, 393);
                    break;

                case SkinId.XmasTree:
                    ret = new Vector3(-153f, 385);
                    break;

                case SkinId.CIA:
                    ret = new Vector3(-153f, 393);
                    break;

                case SkinId.Coffin:
                    ret = new Vector3(-153f, 398);
                    break;

                case SkinId.Castro:
                    ret = new Vector3(-150f, 393);
                    break;

                case SkinId.Iceberg:
                    ret = new Vector3(-150f, 391);
                    break;

                case SkinId.DalaiLama:
                    ret = new Vector3(-151f, 391);
                    break;

                case SkinId.Mermaid:
                    ret = new Vector3(-162f, 388);
                    break;

                case SkinId.Snorkeler:
                    ret = new Vector3(-150f, 396);
                    break;

                case SkinId.Titanic:
                    ret = new Vector3(-147f, 386);
                    break;

                case SkinId.Vampire:
                    ret = new Vector3(-152f, 390);
                    break;

                case SkinId.Chicken:
                    ret = new Vector3(-152f, 383);
                    break;

                case SkinId.Egg:
                    ret = new Vector3(-152f, 390);
                    break;

                case SkinId.Death:
                    ret = new Vector3(-152f, 390);
                    break;

                case SkinId.Doctor:
                    ret = new Vector3(-150f, 395);
                    break;

                case SkinId.Bride:
                    ret = new Vector3(-152f, 390);
                    break;

                case SkinId.Groom:
                    ret = new Vector3(-152f, 390);
                    break;

                case SkinId.Nurse:
                    ret = new Vector3(-155f, 390.70f);
                    break;

                case SkinId.Patient:
                    ret = new Vector3(-152f, 390);
                    break;

                case SkinId.Ninja:
                    ret = new Vector3(-150f, 394);
                    break;

                case SkinId.Samurai:
                    ret = new Vector3(-152f, 392);
                    break;

                case SkinId.Armchair:
                    ret = new Vector3(-153f, 385);
                    break;

                case SkinId.TV:
                    ret = new Vector3(-155f, 386);
                    break;

                case SkinId.Ballerina:
                    ret = new Vector3(-150, 410);
                    break;

                case SkinId.Sumo:
                    ret = new Vector3(-150, 383);
                    break;

                case SkinId.Chef:
                    ret = new Vector3(-150, 395);
                    break;

                case SkinId.Piggy:
                    ret = new Vector3(-155, 390);
                    break;

                case SkinId.Referee:
                    ret = new Vector3(-152, 392);
                    break;

                case SkinId.SoccerPlayer:
                    ret = new Vector3(-152, 392);
                    break;

                case SkinId.Bull:
                    ret = new Vector3(-152, 385);
                    break;

                case SkinId.Matador:
                    ret = new Vector3(-150, 392);
                    break;

                case SkinId.Shark:
                    ret = new Vector3(-164, 392);
                    break;

                case SkinId.KimJongUn:
                    ret = new Vector3(-153, 393);
                    break;

                case SkinId.Missile:
                    ret = new Vector3(-153, 410);
                    break;

                case SkinId.Erdogan:
                    ret = new Vector3(-154, 394);
                    break;

                case SkinId.Dan:
                    ret = new Vector3(-148, 393);
                    break;

                case SkinId.Goat:
                    ret = new Vector3(-145, 394);
                    break;

                case SkinId.Judge:
                    ret = new Vector3(-148, 396);
                    break;

                case SkinId.Lawyer:
                    ret = new Vector3(-155, 391.50f);
                    break;

                case SkinId.Soldier:
                    ret = new Vector3(-153, 393);
                    break;

                case SkinId.UncleSam:
                    ret = new Vector3(-153, 393);
                    break;

                // These skin ids share one position by falling through to a single assignment.
                case SkinId.Burglar:
                case SkinId.Policeman:
                case SkinId.Hitler:
                case SkinId.Stalin:
                case SkinId.PopStar:
                case SkinId.RockStar:
                case SkinId.Napoleon:
                    ret = new Vector3(-152, 394);
                    break;

                case SkinId.RussianDoll:
                    ret = new Vector3(-152, 388);
                    break;

                case SkinId.FrontCow:
                    ret = new Vector3(-140, 388);
                    break;

                case SkinId.RearCow:
                    ret = new Vector3(-152, 404);
                    break;

                case SkinId.Pushkin:
                    ret = new Vector3(-123.50f, 390);
                    break;

                case SkinId.Dantes:
                    ret = new Vector3(-129.70f, 394);
                    break;

                case SkinId.MonkeyKing:
                    ret = new Vector3(-141, 398);
                    break;

                case SkinId.Nezha:
                    ret = new Vector3(-158, 390);
                    break;

                case SkinId.Panda:
                    ret = new Vector3(-150, 386);
                    break;


                // Any skin id without its own case, including one added later, gets (-153.5, 395).
                default:
                    ret = new Vector3(-153.5f, 395f);
                    break;
            }

            // For the right side x is negated, so the default (-153.5, 395) becomes (153.5, 395).
            // Two skin ids then get fixed right-side values instead of the mirror: a left position
            // of (-123.5, 390) ends at (134, 391.6), not at (123.5, 390).
            if (isRight)
            {
                ret = new Vector2(ret.x * -1, ret.y);

                switch (skin)
                {
                    case SkinId.Pushkin:
                        ret = new Vector3(134f, 391.6f);
                        break;
                    case SkinId.Dantes:
                        ret = new Vector3(130.4f, 393f);
                        break;

                }
            }

            return ret;
        }
        #endregion
    }
}
