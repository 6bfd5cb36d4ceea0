/*
 * The king watching from his cave in a normal level: he laughs before play starts and reacts to
 * the player's win. Each reaction sets its Animator trigger and calls back once its clip's time
 * has passed.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Welvalin.Level.Scenes.Scripts
{
    public class KingDecoration : MonoBehaviour
    {
        private static readonly int LaughTrigger = Animator.StringToHash("Laugh");
        private static readonly int UserWinTrigger = Animator.StringToHash("UserWin");

        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private float _laughDuration = 1.5f;
        [SerializeField]
        private float _userWinDuration = 1.5f;

        public void StartLaugh(Action onDone)
        {
            Play(LaughTrigger, _laughDuration, onDone);
        }

        public void StartUserWin(Action onDone)
        {
            Play(UserWinTrigger, _userWinDuration, onDone);
        }

        private void Play(int trigger, float duration, Action onDone)
        {
            _animator.SetTrigger(trigger);
            StartCoroutine(WaitAndCall(duration, onDone));
        }

        private IEnumerator WaitAndCall(float duration, Action onDone)
        {
            yield return new WaitForSeconds(duration);
            if (onDone != null)
            {
                onDone();
            }
        }
    }
}
