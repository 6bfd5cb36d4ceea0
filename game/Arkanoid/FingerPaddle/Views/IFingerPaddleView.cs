/*
 * A finger-paddle view only needs to be shown and hidden.
 */
namespace Welvalin.Arkanoid.FingerPaddle.Views
{
    public interface IFingerPaddleView
    {
        void Show();
        void Hide();
    }
}
