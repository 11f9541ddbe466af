/*
 * Applies a colour theme, picked by index from a serialized ThemeSettings list, to the main
 * camera, its background sprite, the level-start popup and the loading screen. ThemesVisibility
 * and CustomColors take string-keyed dictionaries whose keys parse as ints; they must be set
 * before Init, which picks the theme once, either the fixed id or a random enabled one. Any id not
 * enabled or past the list's end falls back to theme 0.
 */
namespace Welnora.Rush.Managers
{
	using System.Collections.Generic;
	using Welnora.Rush.Utils;
	using Welnora.UI;
	using UnityEngine;
	using UnityEngine.UI;
	using System;

	public class ThemeManager : MonoBehaviour
	{
		private const string PreviousThemeID = "PreviousTheme";

		public bool isFixedTheme;
		public int fixedThemeId;
		
		[SerializeField] private List<ThemeSettings> _themeSettingsList;
		
		/// <summary>
		/// Null until ThemesVisibility is set; while null, GetValidThemeId maps every id to the
		/// default.
		/// </summary>
		private List<int> _enabledThemeIds;
		private Dictionary<int, Color> _customColors;

		private int _defaultThemeId;
		private int _themeId;
		private Camera _mainCamera;
		private SpriteRenderer _background;

		private bool _isInitialized;

		/// <summary>
		/// Ids allowed while the tutorial is due; they still pass GetValidThemeId, so one that is
		/// not enabled becomes theme 0.
		/// </summary>
		List<int> _tutorialThemes;
		
		public static ThemeManager Instance
		{
			get; private set;
		}

		public int ThemeId
		{
			get{ return _themeId; }
		}

		public Dictionary<string, object> ThemesVisibility
		{
			set
			{
				if( value != null)
				{
					_enabledThemeIds = new List<int>();

					foreach( string key in value.Keys )
					{
						// Each value is unboxed to bool, so a non-bool value throws, as does a key
						// that int.Parse cannot read.
						if( (bool)value[key] == true )
						{
							_enabledThemeIds.Add( int.Parse(key) );
						}
					}
				}
			}
		}

		public Dictionary<string, object> CustomColors
		{
			set 
			{
				if( value != null)
				{
					_customColors = new Dictionary<int, Color>();
					
					foreach( string key in value.Keys )
					{	
						// Dictionary.Add throws if two keys parse to the same int, e.g. "1" and
						// "01".
						_customColors.Add( int.Parse(key), Tools.MakeColor((string)value[key] ));
					}
				}
			}
		}

        public Dictionary<int, Color> ConvertedCustomColors
        {
            get{ return _customColors; }
        }

		private void Awake()
		{
			Instance = this;
		}

		public void Init()
		{
            // The guard makes repeat calls no-ops, so the theme is chosen only once per instance.
            if (!_isInitialized)
            {
                _isInitialized = true;
                _mainCamera = Camera.main;

                // Needs a child named by GONames.Background with a SpriteRenderer under the main
                // camera.
                Transform backgroundTransform = _mainCamera.transform.FindChild(GONames.Background);
                _background = backgroundTransform.GetComponent<SpriteRenderer>();

                _defaultThemeId = 0;


                _tutorialThemes = new List<int>();
                _tutorialThemes.Add(0);
                _tutorialThemes.Add(3);
                _tutorialThemes.Add(6);
                _tutorialThemes.Add(8);
                _tutorialThemes.Add(9);
                _tutorialThemes.Add(11);
                _tutorialThemes.Add(13);
                _tutorialThemes.Add(14);
                _tutorialThemes.Add(15);

                if (isFixedTheme)
                {
                    ChangeTheme(fixedThemeId);
                }
                else
                {
                    ChangeThemeRandomly();
                }
            }
		}

		private void ChangeThemeRandomly()
		{
			int id = _defaultThemeId;

			if (_enabledThemeIds != null && _enabledThemeIds.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, _enabledThemeIds.Count);
				id = _enabledThemeIds[index];
			}
			
		    // The tutorial choice overrides the enabled-theme pick.
		    if (TutorialManager.Instance.IsTutorialTurnToShow())
		    {
		        id = _tutorialThemes[UnityEngine.Random.Range(0, _tutorialThemes.Count)];
		    }

            ChangeTheme(id);
		}

		public void ChangeLevelBackgroundColor(bool isBonus)
		{
			if (isBonus)
			{
				// Bonus levels use one fixed dark colour whatever the theme.
				Color color = new Color(21f/255f, 9f/255f, 30f/255f);
				_mainCamera.backgroundColor = color;
				_background.color = color;
			}
			else
			{
				ThemeSettings themeSettings = _themeSettingsList[_themeId];
				_mainCamera.backgroundColor = themeSettings.backgroundColor;
				// The camera keeps the theme's alpha while the sprite is forced opaque.
				_background.color = new Color(themeSettings.backgroundColor.r, themeSettings.backgroundColor.g, themeSettings.backgroundColor.b, 1f);
			}
		}

		public float GetTutorialFadeLimit()
		{
			ThemeSettings themeSettings = _themeSettingsList[_themeId];
			return themeSettings.tutorialFadeLimit;
		}

		public void ChangeTheme(int themeId)
		{
			// Every later lookup uses the validated id, not the requested one.
			_themeId = GetValidThemeId(themeId);

			ThemeSettings themeSettings = _themeSettingsList[_themeId];
			
			RenderSettings.ambientIntensity = themeSettings.ambientIntensity;
			_mainCamera.backgroundColor = themeSettings.backgroundColor;
			_background.color = new Color(themeSettings.backgroundColor.r, themeSettings.backgroundColor.g, themeSettings.backgroundColor.b, 1);

			Image blocker = UIManager.Instance.LevelStartPopup.transform.FindChild("Blocker").GetComponent<Image>();
			Image mask = UIManager.Instance.LevelStartPopup.transform.FindChild("Mask").GetComponent<Image>();
			Image buttonblocker = UIManager.Instance.LevelStartPopup.buttons.transform.FindChild("ButtonsBlocker").GetComponent<Image>();

			// The blocker is opaque in the theme colour; mask and button blocker get the same
			// colour at zero alpha.
			blocker.color = new Color(themeSettings.backgroundColor.r, themeSettings.backgroundColor.g, themeSettings.backgroundColor.b, 1);
			mask.color = new Color(themeSettings.backgroundColor.r, themeSettings.backgroundColor.g, themeSettings.backgroundColor.b, 0);
			buttonblocker.color = new Color(themeSettings.backgroundColor.r, themeSettings.backgroundColor.g, themeSettings.backgroundColor.b, 0);

			ChangeLoadingColor(_themeId);
		}

		private void ChangeLoadingColor(int themeId)
		{
			ThemeSettings themeSettings = _themeSettingsList[themeId];
			Color loadingbackground = new Color(themeSettings.backgroundColor.r, themeSettings.backgroundColor.g, themeSettings.backgroundColor.b, 1);
			UIManager.Instance.Loading.SetBackground(loadingbackground);
		}

		private int GetValidThemeId(int themeId)
		{
			int validThemeId = _defaultThemeId;

			// E.g. with enabled ids {2,5} and five settings, 5 is past the end and 7 is not
			// enabled, both giving 0, while 2 gives 2.
			if ( _enabledThemeIds != null && _enabledThemeIds.Contains(themeId) && themeId < _themeSettingsList.Count )
			{
				validThemeId = themeId;
			}

			return validThemeId;
		}

		public string GetNameByTheme(string name)
		{
			// Appends the current theme id, e.g. "Tile" with theme 3 gives "Tile3".
			return name + _themeId;
		}
	}
}
