/*
 * Holds info card data for one ball category. GetName returns "Ball_" followed by the category,
 * for example "Ball_Fire".
 */
using Welvalin.Balls.Enums;
using UnityEngine;

namespace Welvalin.ArkanoidLevel.InfoCard
{
    [System.Serializable]
    public class BallInfo : BaseInfo
    {
        [SerializeField] private BallCategory _ballCategory;

        public BallCategory BallCategory => _ballCategory;
        
        public override string GetName() => "Ball_" + _ballCategory;
    }
}
