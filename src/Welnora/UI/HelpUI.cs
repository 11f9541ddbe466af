using System;
using UnityEngine.UI;

namespace Welnora.UI
{
    /// <summary>
    /// The "?" button shown in a run; it asks to replay the tutorial.
    /// </summary>
    public class HelpUI : Popup
    {
        public event Action BtnHelpClickEvent = delegate { };

        public void Init()
        {
            transform.FindChild("BtnHelp").GetComponent<Button>().onClick.AddListener(() => { BtnHelpClickEvent(); });
        }
    }
}
