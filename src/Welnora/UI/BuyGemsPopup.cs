/*
 * Shows the gem shop. Init finds the child UI and wires the buttons. Show fills the texts and the
 * gem count. Each pack button starts a store purchase, and all pack buttons stay disabled until
 * the store reports that the purchase is done. Currency-balance events from the store keep the gem
 * count current while the popup exists.
 */
using System;
using Assets.Scripts.Soomla;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Welnora.Core.Utils;
using Welnora.Rush.Utils;

namespace Welnora.UI
{
    /// <summary>
    /// The gem shop: three packs bought through the store, with the saving of the bigger packs and
    /// the note that any purchase removes ads.
    /// </summary>
    public class BuyGemsPopup : Popup
    {
        /// <summary>
        /// Index 0, 1 and 2 match the children Pack1 to Pack3 and the Small, Medium and Large
        /// packs.
        /// </summary>
        private Button[] _packButtons;
        private Text[] _packAmountTexts;
        private Text _txtSaveSecond;
        private Text _txtSaveThird;
        private Text _txtTitle;
        private Text _txtNotification;
        private Text _txtGemCount;

        /// <summary>
        /// The popup the shop was opened from, shown again on back.
        /// </summary>
        public Popup lastOpenedPopup { get; set; }

        public event Action BtnBackClickEvent = delegate { };

        /// <summary>
        /// Init must run before UpdateTexts, Show or any click, because those use the fields set
        /// here.
        /// </summary>
        public void Init()
        {
            _txtTitle = transform.FindChild("TxtTitle").GetComponent<Text>();
            _txtNotification = transform.FindChild("TxtNotification").GetComponent<Text>();
            _txtGemCount = transform.FindChild("TxtGemCount").GetComponent<Text>();

            _packButtons = new Button[3];
            _packAmountTexts = new Text[3];
            // Finds "Packs/Pack1" through "Packs/Pack3", each with a Button and a TxtAmount child.
            for (int i = 0; i < 3; i++)
            {
                GameObject pack = Util.GetChild(gameObject, "Packs/Pack" + (i + 1));
                _packButtons[i] = Util.GetChild<Button>(pack, "Button");
                _packAmountTexts[i] = Util.GetChild<Text>(pack, "TxtAmount");
            }
            _txtSaveSecond = Util.GetChild<Text>(gameObject, "Packs/Pack2/TxtSave");
            _txtSaveThird = Util.GetChild<Text>(gameObject, "Packs/Pack3/TxtSave");

            Util.GetChild<Button>(gameObject, "Buttons/BtnBack/Button").onClick.AddListener(() => { BtnBackClickEvent(); });
            _packButtons[0].onClick.AddListener(() => BuyGemPack(GemPackTypes.Small));
            _packButtons[1].onClick.AddListener(() => BuyGemPack(GemPackTypes.Medium));
            _packButtons[2].onClick.AddListener(() => BuyGemPack(GemPackTypes.Large));

            // Removing the handler before adding it means that calling Init again does not
            // subscribe twice. The button listeners, though, are added again on each Init.
            StoreEvents.OnCurrencyBalanceChanged -= OnCurrencyBalanceChanged;
            StoreEvents.OnCurrencyBalanceChanged += OnCurrencyBalanceChanged;
        }

        /// <summary>
        /// The pack amounts and savings come from the settings, which the server may change.
        /// </summary>
        public void UpdateTexts()
        {
            _txtTitle.text = LanguageTexts.PopupTexts.BuyGemsTitle;
            _txtNotification.text = LanguageTexts.PopupTexts.BuyGemsNoAdsText;
            string gems = LanguageTexts.PopupTexts.BuyGemsTxtGems;
            // Each amount is shown as the number followed by the localized word for gems, for
            // example "100 gems".
            _packAmountTexts[0].text = GameSettings.GemPack1Ammount + " " + gems;
            _packAmountTexts[1].text = GameSettings.GemPack2Ammount + " " + gems;
            _packAmountTexts[2].text = GameSettings.GemPack3Ammount + " " + gems;
            // The saving percent from the settings fills the localized format string.
            _txtSaveSecond.text = string.Format(LanguageTexts.PopupTexts.BuyGemsSave, GameSettings.BuyGemsSaveSecondItemsPercent);
            _txtSaveThird.text = string.Format(LanguageTexts.PopupTexts.BuyGemsSave, GameSettings.BuyGemsSaveThirdItemsPercent);
        }

        public void Show(int gemCount, bool animated)
        {
            // Shows the given count now; later store balance changes overwrite it.
            _txtGemCount.text = gemCount.ToString();
            UpdateTexts();
            // Re-enables the packs in case they were disabled by a purchase that was still pending
            // when the popup last closed.
            EnablePackButtons(true);
            // When animated is false, the popup's own animation type is replaced by None.
            ShowAnimated(animated ? animationType : PopupAnimationType.None, null);
        }

        public void Hide(bool animated, Action onHidden)
        {
            HideAnimated(animated ? animationType : PopupAnimationType.None, onHidden);
        }

        private void BuyGemPack(GemPackTypes packType)
        {
            // One purchase at a time; the buttons come back when the store answers.
            EnablePackButtons(false);
            // The handler is added for each purchase and removed when that purchase finishes, so
            // each purchase gets one callback.
            SoomlaScript.Instance.PurchaseFinishedEvent += OnPurchaseFinished;
            SoomlaScript.Instance.BuyGemPack(packType);
        }

        private void OnPurchaseFinished(PurchasableVirtualItem item, bool succeed)
        {
            // The buttons come back whether the purchase succeeded or failed.
            SoomlaScript.Instance.PurchaseFinishedEvent -= OnPurchaseFinished;
            EnablePackButtons(true);
        }

        private void OnCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
        {
            // Shows the balance reported by the store event, whichever currency it names.
            _txtGemCount.text = balance.ToString();
        }

        private void EnablePackButtons(bool isEnabled)
        {
            foreach (Button button in _packButtons)
            {
                button.interactable = isEnabled;
            }
        }
    }
}
