/*
 * Contract a tutorial behaviour implements: its type plus Init, Update, Complete and
 * OnAfterComplete hooks, two of them taking tutorial info.
 */
using System;

namespace Welvalin.Tutorial.Behaviour
{
    public interface ITutorialBehaviour
    {
        TutorialType Type { get; }
        
        void Init(TutorialInfo info);
        void Update();
        void Complete();
        void OnAfterComplete(TutorialInfo info);
    }
}
