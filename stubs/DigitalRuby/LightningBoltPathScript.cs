// Stand-in for Thunder and Lightning's LightningBoltPathScript (DigitalRuby.ThunderAndLightning): draws nothing, holds its path.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    public class LightningBoltPathScript : MonoBehaviour
    {
        public List<GameObject> LightningPath = new List<GameObject>();
    }
}
