/*
 * Serializable pairing of an integer episode id with its scene object.
 */
using System;
using UnityEngine;

namespace Welvalin.UI.Share
{
    [Serializable]
    public struct EpisodeImage
    {
        public int Id;
        public GameObject GameObject;
    }
}
