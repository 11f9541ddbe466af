/*
 * Holds the single UI canvas that lives across scenes and hands out its parts. Awake keeps the
 * first instance, destroys later copies and looks up every popup, HUD element and tutorial child
 * by a fixed name. Init then initialises each part and sets the texts, and UpdateTexts refreshes
 * the language-dependent parts later. Other code reaches the parts through Instance and the
 * read-only properties, while SetCamera and EventSystemSetActive adjust the canvas per scene and
 * per run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Welnora.UI
{
    /// <summary>
    /// The persistent canvas of the loader scene. It owns every popup, HUD element and tutorial
    /// overlay, finds them by path under itself, and survives scene loads.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// If the kept canvas is ever destroyed, Unity's overloaded null check makes Instance
        /// compare equal to null, so the next Awake takes its place.
        /// </summary>
        public static UIManager Instance { get; private set; }

        private Canvas _canvas;
        private GameObject _eventSystem;
        private SoundSettingsPanel _soundSettingsPanel;

        public ScoreUI ScoreUI { get; private set; }
        public GemUI GemUI { get; private set; }
        public GemAddedUI GemAddedUI { get; private set; }
        public LevelStartPopup LevelStartPopup { get; private set; }
        public SettingsPopup SettingsPopup { get; private set; }
        public LanguagePopup LanguagePopup { get; private set; }
        public PausePopup PausePopup { get; private set; }
        public LevelEndPopup LevelEndPopup { get; private set; }
        public SkinPopup SkinPopup { get; private set; }
        public SkinPreviewPopup SkinPreviewPopup { get; private set; }
        public BuyGemsPopup BuyGemsPopup { get; private set; }
        public HelpUI HelpUI { get; private set; }
        public LoadingPopup Loading { get; private set; }
        public ScreenFader ScreenFader { get; private set; }
        public Splash Splash { get; private set; }
        public GameObject Blocker { get; private set; }

        public GameObject TutorialHint { get; private set; }
        public StaticTutorial StaticTutorial { get; private set; }
        public DynamicTutorial DynamicTutorial { get; private set; }
        public Transform TutorialStart { get; private set; }
        public Transform TutorialEnemy { get; private set; }
        public Transform TutorialObstacles { get; private set; }
        public Transform TutorialBonus { get; private set; }
        public Transform TutorialTouchHinter { get; private set; }
        public Image TutorialTouchHinterViewLeft { get; private set; }
        public Image TutorialTouchHinterViewRight { get; private set; }

        private void Awake()
        {
            // A second loader scene brings its own canvas; the first one is kept.
            if (Instance != null && Instance != this)
            {
                // The copy's own EventSystem child is destroyed with it. Returning here keeps the
                // copy's Awake from overwriting Instance or the lookups.
                Destroy(gameObject);
                return;
            }
            Instance = this;
            // Unity applies DontDestroyOnLoad only to root objects, so this canvas has to sit at
            // the root of its scene.
            DontDestroyOnLoad(gameObject);

            _canvas = GetComponent<Canvas>();
            // FindChild searches only direct children and returns null when a name is missing. A
            // renamed or moved child therefore makes Awake stop with a NullReferenceException at
            // that line.
            _eventSystem = transform.FindChild("EventSystem").gameObject;
            _soundSettingsPanel = transform.FindChild("SoundSettingsPanel").GetComponent<SoundSettingsPanel>();

            ScoreUI = transform.FindChild("ScoreUI").GetComponent<ScoreUI>();
            GemUI = transform.FindChild("GemUI").GetComponent<GemUI>();
            GemAddedUI = transform.FindChild("GemAddedUI").GetComponent<GemAddedUI>();
            LevelStartPopup = transform.FindChild("LevelStartPopup").GetComponent<LevelStartPopup>();
            SettingsPopup = transform.FindChild("SettingsPopup").GetComponent<SettingsPopup>();
            LanguagePopup = transform.FindChild("LanguagePopup").GetComponent<LanguagePopup>();
            PausePopup = transform.FindChild("PausePopup").GetComponent<PausePopup>();
            LevelEndPopup = transform.FindChild("LevelEndPopup").GetComponent<LevelEndPopup>();
            SkinPopup = transform.FindChild("SkinPopup").GetComponent<SkinPopup>();
            SkinPreviewPopup = transform.FindChild("SkinPreviewPopup").GetComponent<SkinPreviewPopup>();
            BuyGemsPopup = transform.FindChild("BuyGemsPopup").GetComponent<BuyGemsPopup>();
            HelpUI = transform.FindChild("HelpUI").GetComponent<HelpUI>();
            Loading = transform.FindChild("LoadingPopup").GetComponent<LoadingPopup>();
            ScreenFader = transform.FindChild("ScreenFader").GetComponent<ScreenFader>();
            Splash = transform.FindChild("Splash").GetComponent<Splash>();
            Blocker = transform.FindChild("Blocker").gameObject;

            // The tutorial parts sit one level deeper, under Tutorials, and the touch hinter's two
            // views sit under TutorialTouchHinter.
            Transform tutorials = transform.FindChild("Tutorials");
            TutorialHint = tutorials.FindChild("TextHint").gameObject;
            StaticTutorial = tutorials.FindChild("StaticTutorial").GetComponent<StaticTutorial>();
            DynamicTutorial = tutorials.FindChild("DynamicTutorial").GetComponent<DynamicTutorial>();
            TutorialStart = tutorials.FindChild("TutorialStart");
            TutorialEnemy = tutorials.FindChild("TutorialEnemy");
            TutorialObstacles = tutorials.FindChild("TutorialObstacles");
            TutorialBonus = tutorials.FindChild("TutorialBonus");
            TutorialTouchHinter = tutorials.FindChild("TutorialTouchHinter");
            TutorialTouchHinterViewLeft = TutorialTouchHinter.FindChild("ViewLeft").GetComponent<Image>();
            TutorialTouchHinterViewRight = TutorialTouchHinter.FindChild("ViewRight").GetComponent<Image>();
        }

        /// <summary>
        /// Runs once from the loader scene, after the language is set up.
        /// </summary>
        public void Init()
        {
            // LevelStartPopup.Init reads its own children through Instance.LevelStartPopup, which
            // Awake has set.
            LevelStartPopup.Init();
            SettingsPopup.Init();
            PausePopup.Init();
            Loading.Init();
            SkinPreviewPopup.Init();
            StaticTutorial.Init();
            GemUI.Init();
            LevelEndPopup.Init();
            SkinPopup.Init();
            BuyGemsPopup.Init();
            LanguagePopup.Init();
            HelpUI.Init();
            ScoreUI.Init();
            DynamicTutorial.Init();
            // The sound panel has no public property, so it is initialised only here.
            _soundSettingsPanel.Init();

            // Called last, so the texts are set once every part has run its Init.
            UpdateTexts();
        }

        /// <summary>
        /// Each scene has its own camera; the canvas follows the current one.
        /// </summary>
        public void SetCamera(Camera camera)
        {
            // worldCamera only matters when the canvas renders in Screen Space - Camera or World
            // Space mode; an overlay canvas ignores it.
            _canvas.worldCamera = camera;
        }

        /// <summary>
        /// Only the seven parts below are refreshed. ScoreUI, GemUI, PausePopup, SkinPopup,
        /// SkinPreviewPopup and HelpUI are not touched by it.
        /// </summary>
        public void UpdateTexts()
        {
            Loading.UpdateTexts();
            StaticTutorial.UpdateTexts();
            DynamicTutorial.UpdateTexts();
            SettingsPopup.UpdateTexts();
            LevelEndPopup.UpdateTexts();
            BuyGemsPopup.UpdateTexts();
            LanguagePopup.UpdateTexts();
        }

        /// <summary>
        /// The event system is off during a run, so taps reach the game and not the buttons.
        /// </summary>
        public void EventSystemSetActive(bool isActive)
        {
            // Setting the EventSystem's GameObject inactive disables UI input on any canvas it
            // serves until it is turned back on.
            _eventSystem.SetActive(isActive);
        }
    }
}
