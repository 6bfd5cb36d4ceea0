/*
 * Adds no members of its own; all behaviour comes from BaseResourceController.
 */
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.UI
{
    public class ShopResourceController : BaseResourceController
    {
    }
}
