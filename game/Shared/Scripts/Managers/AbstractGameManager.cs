namespace Welvalin.Shared.Scripts.Managers
{
    /// <summary>
    /// A manager that Game creates and initialises once per load.
    /// </summary>
    public abstract class AbstractGameManager
    {
        public void Init()
        {
            Initialize();
        }

        protected abstract void Initialize();

        protected static T FindObjectOfType<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        protected static T[] FindObjectsOfType<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectsOfType<T>();
        }
    }
}
