/*
 * Gives each component type T one shared instance, found in the scene or created on a new
 * GameObject the first time it is requested. Awake claims the slot for the first object and
 * destroys any duplicate. Instance runs Init once, carries out pending resets, and returns null
 * after shutdown. Static fields exist once per closed type T, so each singleton type has its own
 * instance and its own finalized flag.
 */
using UnityEngine;

namespace Welvalin.Shared.Utils
{
    /// <summary>
    /// @brief Общий сингелтон для всего проекта
    /// @details Проверьте на соответсвие вашему сингелтону, возможно от кода есть польза.
    /// @details Правила использования:
    /// @details 1. Запрещенно обращяться к переменным инстанса из метода Awake
    /// @details 2. Сброс происходит только если в класс вызван метод ResetInstance
    /// @details 3. Для корретного приминения сброса _isDestroying = true & _isFinilized = false
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        #region protected const variable
        /// <summary>
        /// Выключает поведение OnDestroy которое присутсвует в MonoSingleton по умолчанию
        /// </summary>
        [SerializeField]
        protected bool _isDontDestroyOnLoad;
        #endregion
        #region private static variable
        private static T _instance;
        #endregion

        #region private variable
        private bool _isInitialized;
        private bool _isDestroying;
        /// <summary>
        /// Static, so once T's instance is destroyed during quit, Instance returns null for T from
        /// then on instead of building a new object.
        /// </summary>
        private static bool _isFinilized;
        #endregion
        #region protected variable
        protected bool _isResetting;
        #endregion

        /// <summary>
        /// Only marks the instance, and the reset itself runs on the next Instance access.
        /// </summary>
        public void ResetInstance()
        {
            _isResetting = true;
        }

        protected virtual void OnReset()
        {

        }
        #region public static property
        /// <summary>
        /// Доступ к постоянному экземпляру объекта
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_isFinilized == true)
                    return null;

                // A pending reset calls OnReset, clears the flags and drops the reference, so the
                // lookup below finds or creates an instance that runs Init again.
                if (_instance != null && _instance._isResetting == true)
                {
                    _instance.OnReset();
                    _instance._isResetting = false;
                    _instance._isInitialized = false;
                    _instance = null;
                }

                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(T)) as T;
                    if (_instance == null)
                    {
                        // In the editor outside play mode, no object is created and null is
                        // returned.
                        if (Application.isEditor == true && Application.isPlaying == false)
                        {
                            Debug.LogError("Trying to cereate MonoSingleton instance in editor: " + typeof(T));
                            return null;
                        }

                        _instance = new GameObject("Temp Instance of " + typeof(T), typeof(T)).GetComponent<T>();

                        if (_instance == null)
                        {
                            Debug.LogError("Problem during the creation of " + typeof(T));
                        }
                    }
                }

                // Init runs here on the first access, not in Awake, and only once per instance
                // unless a reset clears the flag.
                if (_instance != null && _instance._isInitialized == false)
                {
                    _instance._isInitialized = true;
                    _instance.Init();
                }

                return _instance;
            }
        }
        #endregion

        #region protected methods
        // Awake - Запускается когда объект стал активным
        // Порядок вызова аналогичен Enable()
        protected virtual void Awake()
        {
            // The first object to wake takes the slot, and a later duplicate is destroyed at once
            // and never reaches DontDestroyOnLoad.
            if (_instance == null)
            {
                _instance = this as T;
            }
            else if (_instance != this)
            {
                DestroyImmediate(gameObject);
                return;
            }

            if (_isDontDestroyOnLoad == true)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        // Init - Запускается только 1 раз при создании класса
        // Порядок вызова разный
        protected virtual void Init()
        {
        }

        protected virtual void OnApplicationQuit()
        {
            // Setting this flag lets OnDestroy tell application shutdown apart from an ordinary
            // destroy, which leaves the static reference alone.
            _isDestroying = true;
        }

        // Сallback для удаления
        protected void OnDestroy()
        {
            if (_isDestroying == true)
            {
                _instance = null;
                _isFinilized = true;
            }
        }

        #endregion
    }
}
