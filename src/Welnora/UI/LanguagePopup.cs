/*
 * Shows the languages from the settings as a list of buttons cloned from a hidden template, sorted
 * by their order value. The list is rebuilt on every Show. Clicking a language raises
 * LanguageChangedEvent, and the highlight then follows RushLangManager.CurrentLanguage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Welnora.Core.Utils;
using Welnora.Rush;
using Welnora.Rush.Utils;

namespace Welnora.UI
{
    /// <summary>
    /// The list of languages in the order the settings give. Picking one raises the change; the
    /// popup stays open until back.
    /// </summary>
    public class LanguagePopup : Popup
    {
        private Text _txtTitle;
        private Transform _content;
        private GameObject _itemTemplate;
        /// <summary>
        /// Maps each language to its list item, so there is at most one item per language.
        /// </summary>
        private readonly Dictionary<Language, GameObject> _items = new Dictionary<Language, GameObject>();

        public event Action BtnBackClickEvent = delegate { };
        public event Action<Language> LanguageChangedEvent = delegate { };

        public void Init()
        {
            _txtTitle = transform.FindChild("TxtTitle").GetComponent<Text>();
            _content = transform.FindChild("Languages");
            _itemTemplate = _content.FindChild("LanguageItem").gameObject;
            // The template stays hidden and is never used as an item itself; only its clones are
            // shown.
            _itemTemplate.SetActive(false);

            Util.GetChild<Button>(gameObject, "Buttons/BtnBack/Button").onClick.AddListener(() => { BtnBackClickEvent(); });
        }

        public void UpdateTexts()
        {
            _txtTitle.text = LanguageTexts.PopupTexts.LanguageTitle;
        }

        public void Show(PopupAnimationType animType, Action onShown)
        {
            // The items are rebuilt before the popup appears, so it always reflects the current
            // settings.
            CreateItems();
            ShowAnimated(animType, onShown);
        }

        public void Hide(PopupAnimationType animType, Action onHidden)
        {
            HideAnimated(animType, onHidden);
        }

        /// <summary>
        /// The order is read on each opening, since the server may send a new one.
        /// </summary>
        private void CreateItems()
        {
            // Destroy takes effect only at the end of the frame, so each old item is first moved
            // out of the list and hidden so it leaves the layout at once.
            foreach (GameObject item in _items.Values)
            {
                item.transform.SetParent(transform, false);
                item.SetActive(false);
                Destroy(item);
            }
            _items.Clear();

            // The order values are converted to int, so values of 1, 3 and 2 list the languages in
            // that order. A value that is not numeric throws.
            var ordered = GameSettings.LanguageOrderDictionary.OrderBy(pair => Convert.ToInt32(pair.Value));
            foreach (KeyValuePair<string, object> pair in ordered)
            {
                Language language;
                // Keys that do not name a Language are skipped.
                if (!Enum.TryParse(pair.Key, out language))
                {
                    continue;
                }

                GameObject item = Instantiate(_itemTemplate);
                item.name = pair.Key;
                item.transform.SetParent(_content, false);
                item.SetActive(true);
                // The label shows the settings key exactly as written, not a localized name.
                Util.GetChild<Text>(item, "Text").text = pair.Key;
                // language is declared inside the loop, so each button's lambda keeps its own
                // value.
                item.GetComponent<Button>().onClick.AddListener(() => OnLanguageClick(language));
                // If two keys parse to the same Language, Add throws.
                _items.Add(language, item);
            }
            MarkSelected();
        }

        private void OnLanguageClick(Language language)
        {
            // The highlight moves only if a listener has changed RushLangManager.CurrentLanguage
            // by the time the event returns.
            LanguageChangedEvent(language);
            MarkSelected();
        }

        private void MarkSelected()
        {
            foreach (KeyValuePair<Language, GameObject> pair in _items)
            {
                // Each item must have a "Selected" child, and only the current language's child is
                // turned on.
                Util.GetChild(pair.Value, "Selected").SetActive(pair.Key == RushLangManager.CurrentLanguage);
            }
        }
    }
}
