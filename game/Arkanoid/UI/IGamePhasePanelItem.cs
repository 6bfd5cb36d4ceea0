/*
 * A panel item opens and closes, and it reports whether it may open.
 */
namespace Welvalin.Arkanoid.UI
{
    public interface IGamePhasePanelItem
    {
        bool CanBeOpened { get; }

        void Open ();
        void Close ();
    }
}
