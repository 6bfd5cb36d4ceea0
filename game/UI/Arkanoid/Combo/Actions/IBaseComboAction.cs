/*
 * Base contract for combo actions, exposing only which action type each is.
 */
using Welvalin.UI.Arkanoid.Combo.Enums;

namespace Welvalin.UI.Arkanoid.Combo.Actions
{
    public interface IBaseComboAction
    {
        ComboActionType ActionType { get; }
    }
}
