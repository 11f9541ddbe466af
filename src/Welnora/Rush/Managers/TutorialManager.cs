/*
 * Drives the first-run tutorial. Init must run before any other call. It wires up the singletons
 * and arms a 3-second timer that shows the static tutorial. ShowTutorial starts the swipe phase:
 * guide tiles lead the player through the input sequence Right, Left, Right, Left. The last
 * correct swipe saves the shown count in PlayerPrefs and opens the obstacle overlay. From then on,
 * _isGameReadyToStart makes OnInput dismiss the overlays one at a time. OnInput is subscribed to
 * InputManager and unsubscribed again at several points; PrepareToHideTutorial unsubscribes it and
 * raises TutorialFinishedEvent.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Welnora.UI;
using Welnora.Core.Utils;
using Welnora.Rush.Skin;
using Welnora.Rush.Gameplay;

using DG.Tweening;

namespace Welnora.Rush.Managers {
    /// <summary>
    /// Manager, holds all tutorial logic
    /// </summary>
    public class TutorialManager: MonoBehaviour
    {
		/// <summary>
		/// PlayerPrefs key that counts completed swipe phases; ResetShownCount deletes it so the
		/// tutorial is due again.
		/// </summary>
		private const string TutorialShowCountKey = "TutorialShowCount";
		/// <summary>
		/// With a limit of 1, IsTutorialTurnToShow is true only until the first SaveShownCount.
		/// </summary>
		private const int TutorialCountToShow = 1;
		private const float TimeToWaitForStaticTutorial = 3f;

		/// <summary>
		/// Both events start with empty handlers, so they can be raised without a null check even
		/// when nobody has subscribed.
		/// </summary>
		public event Action TutorialFinishedEvent = ()=>{};
		public event Action<InputType> InputEvent = (InputType inputType)=>{};

		/// <summary>
		/// Set by ShowTutorial and cleared in the last ready-phase branch of OnInput.
		/// </summary>
		public bool obstacleTutorialIsShown;
		/// <summary>
		/// Cleared when the enemy overlay appears and set again by the last ready-phase branch.
		/// </summary>
		public bool waitingForEnemy;
		public bool IsDynamicTutorialShown { get; private set; }

		private UIManager _uiManager;
		private PlexTimer _timer;
		private InputManager _inputManager;
		private HeroController _heroController;
		private EnemyController _enemyController;
		private TileCreator _tileCreator;

		private float _scaleFactorChinese = 0.5f;

		/// <summary>
		/// The head of the list is the swipe expected next; each match removes it until only one
		/// entry is left.
		/// </summary>
		private List<InputType> _expectedInputSequence;
		private GameObject _tutorialTileLeft;
		private GameObject _tutorialTileRight;

		private GameObject _tutorialHint;
		private Text _tutorialTapToPlay;

		/// <summary>
		/// Number of touch-hinter inputs that play a hint flash before the hinter closes;
		/// PrepareToHideTutorial resets it to 4.
		/// </summary>
		private int _touchHintsCount = 4;
		/// <summary>
		/// Copied from the hero in ShowTutorial, then moved one row on and one column sideways each
		/// time a guide tile is placed.
		/// </summary>
		private int _heroCurrentRow;
		private int _heroCurrentCol;

		/// <summary>
		/// False during the swipe phase; once it is true, OnInput works through the overlay
		/// branches before the sequence check.
		/// </summary>
		private bool _isGameReadyToStart;

		private float _scaleFactorDefault;

		/// <summary>
		/// Set in Awake, so the most recently awakened manager is the one that is reachable.
		/// </summary>
		public static TutorialManager Instance;
		private GameplayManager _gameplayManager;
		/// <summary>
		/// Set when the enemy overlay is dismissed; the next input forces the enemy to jump and
		/// ends the tutorial.
		/// </summary>
		private bool _startEnemyJumping;

		private void Awake() {
			Instance = this;
		}
		/// <summary>
		/// Reads the singletons, so they must already exist. Also subscribes the timer and finds
		/// the tap-to-play text under the UI manager.
		/// </summary>
		public void Init(GameplayManager gameplayManager) {
			_gameplayManager = gameplayManager;
			_uiManager = UIManager.Instance;
			_timer = GetComponent<PlexTimer>();
			_inputManager = InputManager.Instance;
			_heroController = HeroController.Instance;
			_enemyController = EnemyController.Instance;
			_tileCreator = _gameplayManager.TileCreator;
			// Once OnTimerElapsed or HideStaticTutorial removes this handler, only another Init
			// adds it back.
			_timer.TimerElapsedEvent += OnTimerElapsed;
			_timer.Duration = TimeToWaitForStaticTutorial;

			_expectedInputSequence = new List<InputType>();
			_expectedInputSequence.Add(InputType.Right);
			_expectedInputSequence.Add(InputType.Left);
			_expectedInputSequence.Add(InputType.Right);
			_expectedInputSequence.Add(InputType.Left);

			_tutorialTapToPlay = _uiManager.transform.FindChild("Tutorials/TextHint").GetComponent<Text>();

			_scaleFactorDefault = _tutorialTapToPlay.rectTransform.localScale.x;

			UpdateTexts();
		}

		/// <summary>
		/// Reapplies the localized tap-to-play string; Init calls it once.
		/// </summary>
		public void  UpdateTexts()
		{
			_tutorialTapToPlay.text = LanguageTexts.TutorialTexts.TapToPlay;
		}

		/// <summary>
		/// Runs once per subscription: it unsubscribes first, so a restarted timer does not show
		/// the static tutorial again.
		/// </summary>
		private void OnTimerElapsed() {

			_timer.TimerElapsedEvent -= OnTimerElapsed;

			_uiManager.StaticTutorial.Show ();
			// The finger animator is disabled and turned back on 0.4 s later through EnableAnim,
			// so its animation starts late.
			var anim = _uiManager.StaticTutorial.transform.FindChild ("TutStaticRight/TapCircle/Finger").GetComponent<Animator> ();
			anim.enabled = false;
			StartCoroutine (EnableAnim (anim));
			_uiManager.StaticTutorial.Activate ();
			_uiManager.TutorialHint.SetActive(false);
			_uiManager.StaticTutorial.BroadcastMessage ("FadeIn", false, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// Fades the start prompt from alpha 0 to 1 over 0.4 s. The coroutine runs on the gameplay
		/// manager, so it keeps running if this object is deactivated.
		/// </summary>
		private void ShowStart()
		{
			_uiManager.TutorialStart.gameObject.SetActive(true);
			CanvasGroup canvasGroup = _uiManager.TutorialStart.gameObject.GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0f;
			canvasGroup.DOFade(1f, 0.4f);

			var anim = _uiManager.TutorialStart.transform.FindChild ("TutStaticRight/TapCircle/Finger").GetComponent<Animator> ();
			anim.enabled = false;
			_gameplayManager.StartCoroutine (EnableAnim (anim));
		}

		IEnumerator EnableAnim (Animator anim)
		{
			yield return new WaitForSeconds (0.4f);
			anim.enabled = true;
		}
			
		/// <summary>
		/// With animation, fades the overlay to 0 over 0.4 s and deactivates it when the fade ends;
		/// otherwise deactivates it at once.
		/// </summary>
		public void HideEnemyTutorial(bool withAnim = true)
		{
			if(withAnim)
			{
				CanvasGroup canvasGroup = _uiManager.TutorialEnemy.gameObject.GetComponent<CanvasGroup>();
				canvasGroup.DOFade(0f, 0.4f).OnComplete(() => {
					_uiManager.TutorialEnemy.gameObject.SetActive(false);
				});
			}
			else
			{
				_uiManager.TutorialEnemy.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Coroutine: the caller must start it. It marks the enemy as presented both in memory and
		/// in PlayerPrefs, and moves straight into the ready phase.
		/// </summary>
		public IEnumerator ShowEnemyTutorial(Vector2 enemyPosition)
		{
			GameplayManager.Instance.isEnemyPresented = true;
			PlayerPrefsUtils.SetIsEnemyPresented(true);

			_isGameReadyToStart = true;

			_heroController.hero.MoveHeroUnderBlocker();
			_uiManager.ScoreUI.Hide();

			GameManager.Instance.SwitchInputToTutorial();

			Transform arrow = Util.GetChild(_uiManager.TutorialEnemy.gameObject, "Arrows/Movables/ArrowLeft").transform;
			Transform text = Util.GetChild(_uiManager.TutorialEnemy.gameObject, "TxtStart").transform;

			Image arrowImage = arrow.GetComponent<Image>();
			arrowImage.color = new Color(1, 1, 1, 0);

			Text enemyText = text.GetComponent<Text>();
			enemyText.color = new Color(1, 1, 1, 0);

			float enemyBoundHeight = EnemyController.Instance.enemy.view.bounds.size.y;

			_uiManager.TutorialEnemy.gameObject.SetActive(true);
			CanvasGroup canvasGroup = _uiManager.TutorialEnemy.gameObject.GetComponent<CanvasGroup>();
			canvasGroup.alpha = 1;

			// The dimming blocker is a child of the obstacle overlay; it fades to 150/255 (about
			// 0.59) alpha over 0.4 s.
			var blocker = Util.GetChild<Image>(_uiManager.TutorialObstacles.gameObject, "Blocker");
			blocker.color = new Color(0, 0, 0, 0);
			blocker.DOFade(150f / 255f, 0.4f);

			// Waits slightly longer than the 0.4 s blocker fade before the arrow and text appear.
			yield return new WaitForSeconds(0.45f);

			// Example: an enemy 1 unit tall puts the arrow 1.4 above the enemy and the text 2.5
			// above the arrow, 3.9 in total.
			arrow.position = new Vector2(enemyPosition.x, enemyPosition.y + enemyBoundHeight * 1.4f);
			text.position = new Vector3(text.position.x, arrow.position.y + enemyBoundHeight * 2.5f, text.position.z);

			text.GetComponent<Text>().text = LanguageTexts.TutorialTexts.Tutorial_EnemyText;

			arrowImage.DOFade(1, 0.4f);
			enemyText.DOColor(new Color(1, 1, 1, 1), 0.4f);

			waitingForEnemy = false;

			// Input stays off for 1 s. Each call adds one more OnInput subscription, and
			// PrepareToHideTutorial removes one.
			_gameplayManager.StartCoroutine(DelayedEnableInput(1f));
		}

		IEnumerator DelayedEnableInput(float delay) 
		{
			yield return new WaitForSeconds(delay);
			
			_inputManager.InputEvent += OnInput;
		}

		IEnumerator DelayedHideObstacleTutorial(float delay) {
			yield return new WaitForSeconds(delay);
			_uiManager.TutorialObstacles.gameObject.SetActive(false);

			_isGameReadyToStart = true;
			_inputManager.InputEvent += OnInput;
		}

		/// <summary>
		/// Stops the timer and drops its handler, so the static tutorial cannot appear later.
		/// Camera shift is -1 on devices whose model contains iPad, otherwise 0.
		/// </summary>
		public void HideStaticTutorial () {
			_timer.TimerElapsedEvent -= OnTimerElapsed;
			_timer.StopTimer();
			_uiManager.StaticTutorial.BroadcastMessage("FadeOut", true, SendMessageOptions.DontRequireReceiver);
			_uiManager.StaticTutorial.Deactivate();

			if(SystemInfo.deviceModel.Contains("iPad"))
				_gameplayManager.CameraShift = -1;
			else
				_gameplayManager.CameraShift = 0;
		}
		/// <summary>
		/// Unless HideStaticTutorial runs first, the static tutorial appears once the 3 s duration
		/// has elapsed.
		/// </summary>
		public void ShowStaticTutorial () {
			_timer.StartTimer();
		}

		/// <summary>
		/// Keeps the enemy hidden for the schedule's step count. Moves the tile creator to z -1.9
		/// until the last ready-phase branch resets it, and uses camera shift -2 while the tutorial
		/// runs.
		/// </summary>
		public void ShowTutorial() {
			obstacleTutorialIsShown = true;
			IsDynamicTutorialShown = true;
			TileCreator.Instance.ChangeTileOrderInLayerToZero();
			EnemyInvisibilitySchedule.GetIsEnemyInvisible();

			_gameplayManager.DontShowEnemyInStart(EnemyInvisibilitySchedule.EnemyHiddenStepsCount);
						
			_heroCurrentRow = _heroController.hero.Row;
			_heroCurrentCol = _heroController.hero.Col;

			_tileCreator.transform.localPosition = new Vector3(0f, 0f, -1.9f);

			// Picks the tile set by device class, for example "Tiles/hd/TutorialTileLeft".
			string resolution = MainLevelProvider.IsSDDevice() ? "sd/" : "hd/";

			_tutorialTileLeft = Instantiate(Resources.Load("Tiles/" + resolution + "TutorialTileLeft")) as GameObject;
			// The guide tiles are parented to the tile creator, so board positions from
			// BoardCreator apply in its local space.
			_tutorialTileLeft.transform.parent = _tileCreator.transform;

			_tutorialTileRight = Instantiate(Resources.Load("Tiles/" + resolution + "TutorialTileRight")) as GameObject;
			_tutorialTileRight.transform.parent = _tileCreator.transform;
			
			_inputManager.InputEvent += OnInput;

			_gameplayManager.CameraShift = -2;
			_gameplayManager.MoveCamera();

			_uiManager.DynamicTutorial.Show(() => {_uiManager.DynamicTutorial.ResetParts();});
			// Places the first guide tile for the head of the expected sequence.
			ShowTutorialParts();
		}

		public void ResetShownCount() {
			PlayerPrefs.DeleteKey(TutorialShowCountKey);
		}

		/// <summary>
		/// Skips the swipe phase and goes straight to the ready phase. The next input takes the
		/// bonus branch, which finishes without showing the score UI.
		/// </summary>
		public void ShowBonusTutorial() {
			_isGameReadyToStart = true;

			_uiManager.TutorialBonus.gameObject.SetActive(true);

			Text bonusText = Util.GetChild<Text>(_uiManager.TutorialBonus.gameObject, "TxtStart");
			bonusText.text = LanguageTexts.TutorialTexts.Tutorial_BonusLevelText;

			CanvasGroup canvasGroup = _uiManager.TutorialBonus.gameObject.GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0f;
			canvasGroup.DOFade(1f, 0.4f);

			GameManager.Instance.SwitchInputToTutorial();

			_inputManager.InputEvent += OnInput;
		}

		/// <summary>
		/// Read, increment and write: for example, 0 becomes 1, after which IsTutorialTurnToShow
		/// returns false.
		/// </summary>
		static void SaveShownCount() {
			int showCount = PlayerPrefs.GetInt(TutorialShowCountKey, 0);
			showCount++;
			PlayerPrefs.SetInt(TutorialShowCountKey, showCount);
		}

		IEnumerator EnableAnim (float delay, Animator anim)
		{
			yield return new WaitForSeconds (delay);
			anim.enabled = true;
		}


		/// <summary>
		/// After _isGameReadyToStart is set, the overlays are checked in order: start prompt, touch
		/// hinter, bonus, obstacles, enemy, then the pending enemy jump, then the final step.
		/// Before that, swipes are matched against _expectedInputSequence.
		/// </summary>
		private void OnInput(InputType inputType) {
			if(_isGameReadyToStart) {
				// The start prompt gives way to the touch hinter. Control then falls into the
				// hinter check, so this same input counts as the first hint.
				if(_uiManager.TutorialStart.gameObject.activeSelf) {
					_uiManager.TutorialStart.gameObject.SetActive(false);
					_uiManager.TutorialTouchHinter.gameObject.SetActive(true);
				}

				if(_uiManager.TutorialTouchHinter.gameObject.activeSelf) {
					InputEvent(inputType);


					// Inputs flash a hint while the count is 4, 3, 2 and 1. The fifth input closes
					// the hinter and continues to the checks below without returning.
					if(_touchHintsCount > 0) {
						// A right swipe clears the right view and flashes the left one; a left
						// swipe does the reverse. Each flash fades to the theme limit in 0.15 s
						// and back to 0 in 0.15 s.
						if(inputType == InputType.Right) {
							Sequence sequence = DOTween.Sequence();
							_uiManager.TutorialTouchHinterViewRight.color = new Color(1f, 1f, 1f, 0f);
							sequence.Append(_uiManager.TutorialTouchHinterViewLeft.DOFade(ThemeManager.Instance.GetTutorialFadeLimit(), 0.15f));
							sequence.Append(_uiManager.TutorialTouchHinterViewLeft.DOFade(0f, 0.15f));
						} else {
							Sequence sequence = DOTween.Sequence();
							_uiManager.TutorialTouchHinterViewLeft.color = new Color(1f, 1f, 1f, 0f);
							sequence.Append(_uiManager.TutorialTouchHinterViewRight.DOFade(ThemeManager.Instance.GetTutorialFadeLimit(), 0.15f));
							sequence.Append(_uiManager.TutorialTouchHinterViewRight.DOFade(0f, 0.15f));
						}
						
						_touchHintsCount--;
						return;
					} else {
						_uiManager.TutorialTouchHinter.gameObject.SetActive(false);
						PrepareToHideTutorial();
					}

				} 

				if(_uiManager.TutorialBonus.gameObject.activeSelf) {
					CanvasGroup canvasGroup = _uiManager.TutorialBonus.gameObject.GetComponent<CanvasGroup>();
					canvasGroup.DOFade(0f, 0.3f).OnComplete(() => {
						_uiManager.TutorialBonus.gameObject.SetActive(false);
					});

					InputEvent(inputType);
					PrepareToHideTutorial(false);
					return;
				} else if(_uiManager.TutorialObstacles.gameObject.activeSelf) {
					HideObstacleTutorial();
					_uiManager.TutorialObstacles.gameObject.SetActive(false);
					_gameplayManager.MoveObstaclesUnderBlocker();
					GameplayManager.Instance.ShowBufferedObstaclesBottomsAfterTutorial();
					ShowStart();
					return;
				} else if(_uiManager.TutorialEnemy.gameObject.activeSelf) {
					HideEnemyTutorial();
					_heroController.hero.MoveHeroOverBlocker();
					_uiManager.ScoreUI.Show();
					_startEnemyJumping = true;
					return;
				} else if (_startEnemyJumping) {
					_startEnemyJumping = false;
					EnemyController.Instance.enemy.ForceStartJumping ();
					InputEvent(inputType);
					PrepareToHideTutorial();
					return;
				} else {
					_uiManager.ScoreUI.Show();
					waitingForEnemy = true;
					_uiManager.TutorialObstacles.gameObject.SetActive(false);
					obstacleTutorialIsShown = false;
					_gameplayManager.MoveObstaclesUnderBlocker();
					PrepareToHideTutorial();

					_tileCreator.transform.localPosition = Vector3.zero;

					if(SystemInfo.deviceModel.Contains("iPad"))
						_gameplayManager.CameraShift = -1;
					else
						_gameplayManager.CameraShift = 0;

					_gameplayManager.MoveCamera();

					IsDynamicTutorialShown = false;
					gameObject.SetActive(false);
				}
			}

			// Reached during the swipe phase, and also after any ready-phase path that does not
			// return. A swipe that does not match changes nothing, so the same guide tile stays in
			// place.
			InputType expectedInput = _expectedInputSequence[0];

			if(expectedInput == inputType) {
				InputEvent (inputType);
				// The last entry is never removed. With R, L, R, L there are three removals, and
				// the fourth swipe completes the phase.
				if(_expectedInputSequence.Count == 1) {
					// Stops completion from running again when a ready-phase input falls through
					// to this check.
					if(!_isGameReadyToStart) {
						Destroy(_tutorialTileRight);
						Destroy(_tutorialTileLeft);

						_uiManager.DynamicTutorial.Hide(() => {_uiManager.DynamicTutorial.gameObject.SetActive(false);});
						SkinPair skinPair = SkinManager.Instance.CurrentSkinPair;
						SkinItem heroSkinItem = SkinItems.Instance.GetSkinItemById (skinPair.heroSkinId);
						string heroName = heroSkinItem.SkinName.ToUpper();

						string runMessage = string.Format(LanguageTexts.TutorialTexts.RunMessage, heroName);

						var anim = _uiManager.TutorialStart.FindChild ("TutStaticRight/TapCircle/Finger").GetComponent<Animator> ();
						anim.enabled = false;

						StartCoroutine (EnableAnim (0.4f, anim));

						StartCoroutine (ShowObstacleTutorial ());

						_isGameReadyToStart = true;
						// Unsubscribing and then subscribing again after 1 s keeps the completing
						// swipe, and any input during that second, from dismissing the obstacle
						// overlay.
						_inputManager.InputEvent -= OnInput;
						_gameplayManager.StartCoroutine(DelayedEnableInput(1f));

						SaveShownCount();
					}

				} else {
					_expectedInputSequence.Remove(expectedInput);
					if(_expectedInputSequence.Count > 0) {
						ShowTutorialParts();
					}
				}	
			} 
		}

		private void HideObstacleTutorial() {
			CanvasGroup canvasGroup = _uiManager.TutorialObstacles.gameObject.GetComponent<CanvasGroup >();
			canvasGroup.DOFade(0f, 0.4f).OnComplete(() => {
				_uiManager.TutorialObstacles.gameObject.SetActive(false);
			});	
		}

		/// <summary>
		/// Hides the arrows and text, lifts the arrows 40 units on iPad models, and fades the
		/// blocker in. It then waits 0.6 s, so the text and arrows are fully shown about 1.0 s
		/// after the start.
		/// </summary>
		IEnumerator ShowObstacleTutorial() {
			_gameplayManager.MoveObstaclesOverTheBlocker();

			CanvasGroup arrows = Util.GetChild<CanvasGroup>(_uiManager.TutorialObstacles.gameObject, "Arrows");
			arrows.alpha = 0f;

			Text text = Util.GetChild<Text>(arrows.gameObject, "Txt");
			text.text = LanguageTexts.TutorialTexts.Tutorial_ObstaclesText;

			CanvasGroup canvasGroup = _uiManager.TutorialObstacles.gameObject.GetComponent<CanvasGroup>();
			canvasGroup.alpha = 1;

			text.color = new Color(1, 1, 1, 0);
			
			if(SystemInfo.deviceModel.Contains("iPad")) {
				var arrowsRect = arrows.GetComponent<RectTransform>();
				arrowsRect.anchoredPosition = new Vector2(0f, 40);
			}

			_uiManager.TutorialObstacles.gameObject.SetActive(true);

			Image blocker = Util.GetChild<Image>(_uiManager.TutorialObstacles.gameObject, "Blocker");
			blocker.color = new Color(0, 0, 0, 0);

			blocker.DOFade(150f / 255f, 0.4f);

			yield return new WaitForSeconds(0.6f);

			text.DOColor(new Color(1, 1, 1, 1), 0.4f);
			arrows.DOFade(1, 0.4f);
		}

		/// <summary>
		/// Removes one OnInput subscription, resets the hint count to 4 and raises
		/// TutorialFinishedEvent; the bonus path passes false to keep the score UI hidden.
		/// </summary>
		private void PrepareToHideTutorial(bool shouldShowScoreUI = true) {
			_touchHintsCount = 4;
			_inputManager.InputEvent -= OnInput;
			TutorialFinishedEvent();

			if(shouldShowScoreUI)
				_uiManager.ScoreUI.Show();
		}

		/// <summary>
		/// Shows only the guide tile for the next direction and moves it one row on. Example: from
		/// row 0, column 2, the sequence R, L, R, L places tiles at (1,3), (2,2), (3,3) and (4,2).
		/// </summary>
		private void ShowTutorialParts() {
			bool isLeftSequence = _expectedInputSequence[0] == InputType.Left;

			_tutorialTileLeft.gameObject.SetActive(isLeftSequence);
			_tutorialTileRight.gameObject.SetActive(!isLeftSequence);		

			_uiManager.DynamicTutorial.ShowParts(isLeftSequence);

			if(isLeftSequence) {
				_tutorialTileLeft.transform.localPosition = BoardCreator.GetTilePositionByRowCol(++_heroCurrentRow, --_heroCurrentCol);
			} else {
				_tutorialTileRight.transform.localPosition = BoardCreator.GetTilePositionByRowCol(++_heroCurrentRow, ++_heroCurrentCol);
			}
		}

        /// <summary>
        /// True while the saved count is below 1, meaning no swipe phase has completed since the
        /// key was last deleted.
        /// </summary>
        public bool IsTutorialTurnToShow()
        {
			int showCount = PlayerPrefs.GetInt (TutorialShowCountKey, 0);
			return showCount < TutorialCountToShow;
        }
    }
}
