/*
 * Holds the analytics app key and secret key as a pair that only the constructor sets, because the
 * setters are private.
 */
namespace Welvalin.Shared.Scripts.Settings
{

    /// <summary>
    /// Настройки модуля аналитики (DevToDev)
    /// </summary>
    public class DevToDevSettings
    {
        public DevToDevSettings(string appKey, string secretKey)
        {
            AppKey = appKey;
            SecretKey = secretKey;
        }

        /// <summary>
        /// Ключ приложения (DevToDev)
        /// </summary>
        public string AppKey { get; private set; }
    
        /// <summary>
        /// Секретный ключ (DevToDev)
        /// </summary>
        public string SecretKey { get; private set; }
    }
}
