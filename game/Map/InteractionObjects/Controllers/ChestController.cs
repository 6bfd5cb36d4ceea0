using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Controllers
{
    /// <summary>
    ///     Контроллер сундука на карте (ChestIcon держит на него ссылку)
    /// </summary>
    public class ChestController : MonoBehaviour
    {
    }
}
