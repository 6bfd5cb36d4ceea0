/*
 * Adds nothing to BaseResourceController; all its behaviour is inherited.
 */
using Welvalin.Shared.Scripts.Settings;

namespace Welvalin.UI
{
    public class ResourceController : BaseResourceController
    {
    }
}
