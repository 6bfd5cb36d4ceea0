/*
 * Hint panel shown before a ball is picked: one avatar per spell, each opening its spell. The
 * action given to Init runs when the panel has closed.
 */
using System;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.UI.Arkanoid.Spells;
using UnityEngine;

namespace Shared.Scripts.Panels.Controllers
{
    public class UseSpellPanel : ModalPanel
    {
        [SerializeField] private SpellViewHintAvatar[] _spellAvatars = new SpellViewHintAvatar[0];

        private Action _onClosed;

        public void Init(Action onClosed)
        {
            _onClosed = onClosed;
            foreach (var avatar in _spellAvatars)
            {
                avatar.Init(this);
            }
        }

        public override void OnClosed()
        {
            base.OnClosed();
            if (_onClosed != null)
            {
                _onClosed();
            }
        }
    }
}
