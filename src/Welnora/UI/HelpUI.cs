using System;
using UnityEngine.UI;

namespace Welnora.UI
{
    /// <summary>
    /// The "?" button shown in a run; it asks to replay the tutorial.
    /// </summary>
    public class HelpUI : Popup
    {
        private Button _btnHelp;

        public event Action BtnHelpClickEvent = delegate { };

        public void Init()
        {
            _btnHelp = transform.FindChild("BtnHelp").GetComponent<Button>();
            _btnHelp.onClick.AddListener(() => { BtnHelpClickEvent(); });
        }
    }
}
