/*
 * The game's door to the Facebook SDK: initialises it, logs the player in and reads the profile
 * fields the analytics want. IsAvailable tells whether the SDK is ready to use.
 */
using System;
using Facebook.Unity;
using Welvalin.Shared.Utils;

namespace Welvalin.Services
{
    public class FacebookService : MonoSingleton<FacebookService>
    {
        private static readonly string[] ReadPermissions = {"public_profile", "user_gender", "user_birthday"};

        private void Start()
        {
            Activate();
        }

        public static bool IsAvailable()
        {
            return FB.IsInitialized;
        }

        public void Activate()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
                return;
            }

            FB.Init(FB.ActivateApp);
        }

        public void Login(Action<AccessToken> onLoggedIn)
        {
            FB.LogInWithReadPermissions(ReadPermissions, result =>
            {
                if (FB.IsLoggedIn)
                {
                    onLoggedIn.Invoke(AccessToken.CurrentAccessToken);
                }
            });
        }

        public void CollectUserData(Action<IGraphResult> onCollected)
        {
            FB.API("/me?fields=gender,birthday", HttpMethod.GET, result => onCollected.Invoke(result));
        }
    }
}
