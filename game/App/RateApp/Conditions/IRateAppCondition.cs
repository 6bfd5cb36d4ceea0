/*
 * A rate-app trigger is registered with a callback that receives the condition itself, so one
 * handler can serve several conditions.
 */
namespace Welvalin.App.RateApp.Conditions
{
    using System;

    public interface IRateAppCondition
    {
        bool IsRegistered { get; }
        bool ShowRejectRateButton { get; }
        bool IsDone ();
        void Register (Action<IRateAppCondition> onConditionHappened);
        void Unregister ();
    }
}
