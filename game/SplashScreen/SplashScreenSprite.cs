/*
 * Serializable data pairing each publisher with a default splash sprite and optional per-language
 * sprites, each keyed by a system language code string.
 */
using UnityEngine;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.SplashScreen
{
    [System.Serializable]
    public struct LocalizedSprite
    {
        public string SystemLanguageCode;
        public Sprite Sprite;
    }
    
    [System.Serializable]
    public struct SplashScreenSprite
    {
        public PublisherType PublisherType;
        public Sprite DefaultSprite;
        public LocalizedSprite[] LocalizedSprites;
    }
}
