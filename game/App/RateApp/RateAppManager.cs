/*
 * Game manager that decides when to show the rate-app popup. On Initialize it configures RateBox
 * with the iTunes and Android store URL and iOS native review, and copies the player's rated flag
 * into RateBox statistics. If the dialog already counts as rated it stops there; otherwise it
 * builds the condition list and registers every condition that is not yet done, passing
 * OnConditionHappened as the callback. A fired condition chooses the popup texts, with or without
 * a reject button, and forces the popup; a tap on rate records the rating on Player.
 */
using I2.Loc;
using Welvalin.App.RateApp.Conditions;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using PaperPlaneTools;

namespace Welvalin.App.RateApp
{
    public class RateAppManager : AbstractGameManager
    {
        private IRateAppCondition[] _conditions;
        protected override void Initialize()
        {
            InitializeRateBox();

            // Checked after InitializeRateBox because that call may have just set DialogIsRated
            // from Player.IsRatedApp, so a player who rated earlier is never registered again.
            if (RateBox.Instance.Statistics.DialogIsRated)
            {
                return;
            }

            GenerateConditions();
            RegisterConditions();
        }

        private void RegisterConditions()
        {
            if (_conditions == null)
            {
                return;
            }

            for (var i = 0; i < _conditions.Length; i++)
            {
                // Conditions already met are not registered, so a player past a trigger's moment
                // is not prompted by it.
                if (_conditions[i].IsDone())
                {
                    continue;
                }

                _conditions[i].Register(OnConditionHappened);
            }
        }

        private void OnConditionHappened(IRateAppCondition rateAppCondition)
        {
            // Text settings must be assigned before ForceShow so the popup uses the texts for this
            // condition.
            RateBox.Instance.DefaultTextSettings = GetTextSettings(rateAppCondition.ShowRejectRateButton);
            RateBox.Instance.ForceShow(OnRateButtonClicked);
        }

        private void InitializeRateBox()
        {
            RateBox.Instance.Init(RateBox.GetStoreUrl(Config.ItunesAppId, Config.AndroidPackageName),
                null, null, new RateBoxSettings {UseIOSReview = true});

            // Only sets the flag to true; a player flag of false never clears an existing rated
            // state.
            if (Player.IsRatedApp && !RateBox.Instance.Statistics.DialogIsRated)
            {
                RateBox.Instance.Statistics.DialogIsRated = true;
            }
        }

        private RateBoxTextSettings GetTextSettings(bool includeRejectButton)
        {
            return new RateBoxTextSettings
            {
                Title = ScriptLocalization.Main.rate_app_popup_title,
                Message = ScriptLocalization.Main.rate_app_popup_message,
                RateButtonTitle = ScriptLocalization.Main.rate_app_popup_rate_button,
                PostponeButtonTitle = ScriptLocalization.Main.rate_app_popup_later_button,
                RejectButtonTitle = includeRejectButton ? ScriptLocalization.Main.rate_app_popup_reject_button : null
            };
        }

        private void OnRateButtonClicked()
        {
            Player.SetAppRated();
        }

        private void GenerateConditions()
        {
            // Only the conditions listed here are ever registered.
            _conditions = new IRateAppCondition[]
            {
                new AfterFirstTimeBossWinCondition()
            };
        }
    }
}
