// The scenes the game loads ("Splash", "Main"), built in code with just the objects, components
// and serialized values the scripts look up. Tests build their scenes through these builders too.
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using Welnora.Rush;
using Welnora.Rush.Managers;
using Welnora.Rush.Skin;
using Welnora.Rush.Utils;
using Welnora.UI;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// Builds the "Splash" and "Main" scenes in code when EngineHost loads them, and registers the
    /// prefabs. Splash holds the loader, the resolution initialiser and the whole UI canvas. Main
    /// holds the camera, managers, boards, hero, enemy and single-component objects, then sets the
    /// theme settings. Objects are made by path with Build.Table, and fields that scripts read are
    /// set afterwards on the components those tables created. The UIManager component is added
    /// last, once every child it looks up exists.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Registers both scenes and every prefab Resources.Load asks for.
        /// </summary>
        public static void Register()
        {
            // Builders are registered, not objects; each builder runs when its scene is loaded.
            EngineHost.RegisterScene("Splash", BuildSplash);
            EngineHost.RegisterScene("Main", BuildMain);
            // Prefabs are registered before any load, so BuildUI finds PopupViewItem already set.
            Prefabs.Register();
        }

        public static void BuildSplash()
        {
            new GameObject("MainSceneLoader").AddComponent<MainSceneLoader>();
            new GameObject("ResolutionBasedIniter").AddComponent<ResolutionBasedIniter>();
            BuildUI();
        }

        public static void BuildMain()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.position = new Vector3(0f, 0f, -10f);
            Table(camera, ": Camera SmoothMover", "Background: SpriteRenderer");

            var managers = new GameObject("Managers");
            // The BonusGameplayManager line has no colon, so it makes an object with no
            // components.
            Table(managers, "GameManager: GameManager", "GameplayManager: GameplayManager", "RushBoardManager: RushBoardManager",
                "BonusBoardManager: RushBoardManager", "BonusGameplayManager");
            // One component type serves both boards; the bonus one is marked by IsBonusLevel on
            // the component Table just added.
            Add<RushBoardManager>(managers, "BonusBoardManager").IsBonusLevel = true;

            foreach (string board in new[] { "RushBoard", "BonusBoard" })
            {
                // Each board gets its own root with a BoardCreator, empty container children and a
                // TileCreator child.
                Table(new GameObject(board), ": BoardCreator", "Obstacles", "Pipes", "Gems", "Slider", "TileCreator: TileCreator");
            }
            Table(new GameObject("Hero"), ": Hero SkinChanger", "View: SpriteRenderer");
            Table(new GameObject("Enemy"), ": Enemy SkinChanger", "View: SpriteRenderer");

            // Each name is both the object name and the component type resolved by TypeOf; a name
            // matching no component type, or several, throws.
            foreach (string single in new[] { "HeroController", "EnemyController", "ThemeManager", "SkinManager", "RateUsManager",
                "AdsManager", "SoomlaScript", "Bugsnag", "ResolutionBasedIniter", "RushSaltr", "AudioPlayer" })
            {
                new GameObject(single).AddComponent(TypeOf(single));
            }
            Table(new GameObject("TutorialManager"), ": TutorialManager PlexTimer");

            // One background colour per theme id (the list index).
            var themes = new System.Collections.Generic.List<ThemeSettings>();
            // Sixteen colours, one per theme, the same number as Prefabs' ThemeCount.
            foreach (string hex in ThemeColors)
            {
                themes.Add(new ThemeSettings { backgroundColor = Tools.MakeColor(hex), ambientIntensity = 1f, tutorialFadeLimit = 0.5f });
            }
            // The ThemeManager object was made in the loop above, and Add returns its existing
            // component rather than adding a second one.
            Set(Add<ThemeManager>(GameObject.Find("ThemeManager")), "_themeSettingsList", themes);
        }

        static readonly string[] ThemeColors =
        {
            "#3b2f4a", "#2f4a3b", "#4a2f3e", "#2b3a4f", "#4f3a2b", "#3e2b4f", "#4f2b2b", "#2b4f4a",
            "#34405a", "#5a3440", "#2f5a34", "#5a522f", "#2f3f5a", "#1f4f5f", "#5f3a1f", "#4a4a2a"
        };

        /// <summary>
        /// The persistent canvas: every popup, HUD element and tutorial overlay UIManager and the
        /// popups find by path, in drawing order (later children cover earlier ones). Only the
        /// splash, loading screen and gem counter start visible.
        /// </summary>
        static void BuildUI()
        {
            // The canvas root has a RectTransform, so every child Table makes under it gets one
            // too.
            var ui = new GameObject("UIManager", typeof(RectTransform));
            ui.AddComponent<Canvas>();
            Table(ui, "!ScoreUI: ScoreUI", "ScoreUI/TxtScore: Text", "!ScoreUI/Highscore: Image",
                "!GemUI: CanvasGroup GemUI", "GemUI/TxtGemCount: Text", "!HelpUI: HelpUI", "HelpUI/BtnHelp: Button");

            // Children of a hidden popup are still created, so scripts can find them by path
            // before it opens.
            Table(ui, "!LevelStartPopup: CanvasGroup LevelStartPopup", "LevelStartPopup/Blocker: Image", "LevelStartPopup/Mask: Image",
                "LevelStartPopup/Logo: Image UILogo", "LevelStartPopup/FreeSpace: Button",
                "LevelStartPopup/VShape/Hero/View: Image Button CharacterTapJumping",
                "LevelStartPopup/VShape/Enemy/View: Image Button CharacterTapJumping");
            foreach (string button in new[] { "BtnPlay", "BtnSelectLanguage", "BtnSkins", "BtnRate", "BtnSettings", "BtnLeaderboard" })
            {
                Table(ui, "LevelStartPopup/Buttons/" + button + "/Button: Image Button UIImageChangerByTheme");
            }
            // These lines add SelectableButton to buttons the loop already made; Table reuses the
            // objects and keeps their components.
            Table(ui, "LevelStartPopup/Buttons/BtnPlay/Button: SelectableButton", "LevelStartPopup/Buttons/BtnRate/Button: SelectableButton",
                "LevelStartPopup/Buttons/BtnLeaderboard/Button: SelectableButton",
                "LevelStartPopup/Buttons/BtnSkins/Button/Image/Exclamation: Image", "LevelStartPopup/Buttons/BtnSkins/Button/Image/SkinIcon: Image",
                "!LevelStartPopup/Buttons/ButtonsBlocker: Image", "!LevelStartPopup/Buttons/SettingsFreeSpace: Button");

            // "!Blocker" is a direct child of the canvas drawn after SettingsPopup; while active
            // its Image stops TopFreeSpace there.
            Table(ui, "!SettingsPopup: SettingsPopup", "SettingsPopup/Label: Text", "SettingsPopup/Buttons/BtnIAP/Button: Button",
                "SettingsPopup/Buttons/BtnLanguage/Button: Button", "SettingsPopup/Buttons/BtnNoAds/Button: Button",
                "SettingsPopup/Buttons/BtnMusic/Button: Toggle", "SettingsPopup/Buttons/BtnSounds/Button: Toggle",
                "SettingsPopup/BtnLike: Button", "SettingsPopup/BtnLike/InfoPanel/TextLike: Text", "SettingsPopup/BtnLike/InfoPanel/TextLiked: Text",
                "!Blocker: Image");

            Table(ui, "!LevelEndPopup: LevelEndPopup", "LevelEndPopup/FreeSpace: Button", "LevelEndPopup/TxtScore: Text",
                "LevelEndPopup/TxtBestLabel: Text", "LevelEndPopup/TxtBestScore: Text", "LevelEndPopup/TxtTapToReplay: Text",
                "LevelEndPopup/NewHighscore/Text: Text", "LevelEndPopup/Buttons/BtnWatchAd/Button/Text: Text");
            // Every end-of-game button sits on a "Button" child under its own named holder.
            foreach (string button in new[] { "BtnHome", "BtnSkins", "BtnShare", "BtnRate", "BtnLeaderboard", "BtnWatchAd" })
            {
                Table(ui, "LevelEndPopup/Buttons/" + button + "/Button: Button");
            }

            Table(ui, "!SkinPopup: SkinPopup", "SkinPopup/TxtGemCount: Text", "SkinPopup/Panel: ScrollRect", "SkinPopup/Panel/Content",
                "SkinPopup/Buttons/BtnBack/Button: Button", "SkinPopup/Buttons/BtnPlus/Button: Button");
            // content is set here because Table only creates the Content object.
            Add<ScrollRect>(ui, "SkinPopup/Panel").content = (RectTransform)Go(ui, "SkinPopup/Panel/Content").transform;

            Table(ui, "!SkinPreviewPopup: SkinPreviewPopup", "SkinPreviewPopup/FreeSpace: Button", "SkinPreviewPopup/TxtGemCount: Text",
                "SkinPreviewPopup/AnimatablePart: CanvasGroup", "SkinPreviewPopup/AnimatablePart/BtnClose: Button",
                "SkinPreviewPopup/AnimatablePart/BtnPrev: Button", "SkinPreviewPopup/AnimatablePart/BtnNext: Button",
                "SkinPreviewPopup/AnimatablePart/Panel: ScrollRect ScrollSnapRect", "SkinPreviewPopup/AnimatablePart/Panel/Content",
                "SkinPreviewPopup/AnimatablePart/Panel/UnlockedText: Text", "SkinPreviewPopup/AnimatablePart/Panel/PageCounterText: Text",
                "SkinPreviewPopup/Buttons/BtnPlusGems: Button",
                "SkinPreviewPopup/Bubbles/HeroBubble: BubbleScript", "SkinPreviewPopup/Bubbles/HeroBubble/Text: Text",
                "SkinPreviewPopup/Bubbles/EnemyBubble: BubbleScript", "SkinPreviewPopup/Bubbles/EnemyBubble/Text: Text");
            // The preview's fields point at objects the table above made; Add finds the existing
            // components instead of adding new ones.
            var preview = Add<SkinPreviewPopup>(ui, "SkinPreviewPopup");
            preview.snapRect = Add<ScrollSnapRect>(ui, "SkinPreviewPopup/AnimatablePart/Panel");
            preview.snapRect.prevButton = Add<Button>(ui, "SkinPreviewPopup/AnimatablePart/BtnPrev");
            preview.snapRect.nextButton = Add<Button>(ui, "SkinPreviewPopup/AnimatablePart/BtnNext");
            preview._txtGemCount = Add<Text>(ui, "SkinPreviewPopup/TxtGemCount");
            Add<ScrollRect>(ui, "SkinPreviewPopup/AnimatablePart/Panel").content =
                (RectTransform)Go(ui, "SkinPreviewPopup/AnimatablePart/Panel/Content").transform;

            Table(ui, "!BuyGemsPopup: BuyGemsPopup", "BuyGemsPopup/TxtTitle: Text", "BuyGemsPopup/TxtNotification: Text",
                "BuyGemsPopup/TxtGemCount: Text", "BuyGemsPopup/Buttons/BtnBack/Button: Button",
                "BuyGemsPopup/Packs/Pack2/TxtSave: Text", "BuyGemsPopup/Packs/Pack3/TxtSave: Text");
            // Packs 1 to 3 each get a Button and an amount text; only packs 2 and 3 were given a
            // TxtSave above.
            for (int i = 1; i <= 3; i++)
            {
                Table(ui, "BuyGemsPopup/Packs/Pack" + i + "/Button: Button", "BuyGemsPopup/Packs/Pack" + i + "/TxtAmount: Text");
            }

            // SoundSettingsPanel and PausePopup are canvas children with their own '!' prefix;
            // GemAddedUI has none, so it starts active.
            Table(ui, "!LanguagePopup: LanguagePopup", "LanguagePopup/TxtTitle: Text", "LanguagePopup/Buttons/BtnBack/Button: Button",
                "LanguagePopup/Languages/LanguageItem: Button", "LanguagePopup/Languages/LanguageItem/Text: Text",
                "LanguagePopup/Languages/LanguageItem/Selected: Image",
                "!SoundSettingsPanel: SoundSettingsPanel", "SoundSettingsPanel/Buttons/BtnSounds/Button: Toggle",
                "SoundSettingsPanel/Buttons/BtnMusic/Button: Toggle",
                "!PausePopup: PausePopup", "PausePopup/Freespace: Button", "PausePopup/Buttons/BtnPlay/Button: Button",
                "PausePopup/Buttons/BtnSounds/Button: Toggle", "PausePopup/Buttons/BtnSounds/Button/Text: Text",
                "PausePopup/Buttons/BtnMusic/Button: Toggle", "PausePopup/Buttons/BtnMusic/Button/Text: Text",
                "GemAddedUI: Animator GemAddedUI", "GemAddedUI/TextGemCount: Text");
            // The "gems added" clip fades the gem counter in.
            EngineHost.AddAnimationEvent(Add<Animator>(ui, "GemAddedUI"), "ShowGemsAdded", "ShowGem", 0.5f);

            // Tutorials itself stays active and only the overlays below it start hidden;
            // PrintScreen treats each direct child of Tutorials as a panel.
            Table(ui, "!Tutorials/TextHint: Text",
                "!Tutorials/StaticTutorial: StaticTutorial", "Tutorials/StaticTutorial/TutStaticRight/HintText: Text",
                "Tutorials/StaticTutorial/TutStaticLeft/HintText: Text", "Tutorials/StaticTutorial/TutStaticRight/TapCircle/Finger: Animator",
                "!Tutorials/DynamicTutorial: DynamicTutorial", "Tutorials/DynamicTutorial/TutLeft/HintText: Text",
                "Tutorials/DynamicTutorial/TutRight/HintText: Text",
                "!Tutorials/TutorialStart: CanvasGroup", "Tutorials/TutorialStart/TutStaticRight/TapCircle/Finger: Animator",
                "!Tutorials/TutorialEnemy: CanvasGroup", "Tutorials/TutorialEnemy/Arrows/Movables/ArrowLeft: Image",
                "Tutorials/TutorialEnemy/TxtStart: Text",
                "!Tutorials/TutorialObstacles: CanvasGroup", "Tutorials/TutorialObstacles/Blocker: Image",
                "Tutorials/TutorialObstacles/Arrows: CanvasGroup", "Tutorials/TutorialObstacles/Arrows/Txt: Text",
                "!Tutorials/TutorialBonus: CanvasGroup", "Tutorials/TutorialBonus/TxtStart: Text",
                "!Tutorials/TutorialTouchHinter", "Tutorials/TutorialTouchHinter/ViewLeft: Image", "Tutorials/TutorialTouchHinter/ViewRight: Image");

            // Drawn last, so the loading popup and splash cover everything before them;
            // EventSystem is a plain object whose active state decides whether Program accepts
            // clicks.
            Table(ui, "!ScreenFader: Image ScreenFader", "LoadingPopup: Image LoadingPopup", "LoadingPopup/TxtLoading: Text",
                "Splash: Image Splash", "EventSystem");

            // The skin preview's page pool lives with the canvas, since the preview is set up in Splash.
            var pool = Add<SpawnPool>(ui, "SkinViewItemPool");
            // The pool name repeats the object name, and its one prefab is the preview page built
            // in Prefabs.
            pool.poolName = "SkinViewItemPool";
            pool.prefabs.Add(Prefabs.PopupViewItem.transform);

            ui.AddComponent<UIManager>();
        }
    }
}
