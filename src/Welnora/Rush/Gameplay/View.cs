using System;
using UnityEngine;

namespace Welnora.Rush.Gameplay
{
    /// <summary>
    /// The visual of one board piece: its main sprite is the child "View". Pieces are placed hidden
    /// and switched on when their row comes near.
    /// </summary>
    public class View : MonoBehaviour
    {
        protected SpriteRenderer _view;

        public event Action<bool> EnableEvent = isEnabled => { };

        public bool IsEnabled
        {
            get { return _view.enabled; }
        }

        public SpriteRenderer Renderer
        {
            get { return _view; }
        }

        protected virtual void Awake()
        {
            _view = transform.Find(GONames.View).GetComponent<SpriteRenderer>();
        }

        public virtual void Enable(bool isEnabled)
        {
            _view.enabled = isEnabled;
            EnableEvent(isEnabled);
        }
    }
}
