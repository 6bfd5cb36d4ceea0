/*
 * Skill of the king brick that covers one area of the field with fog for a fixed time. Activate
 * raises the start event and starts the king's fog animation. The animator's start callback passes
 * the regions of the area at NextAreaId, together with the duration, to FogController, and its end
 * callback raises the end event.
 */
namespace Welvalin.Bricks.BrickSkills
{
    using Arkanoid;
    using UnityEngine;

    public class FogSkill : SkillBase
    {
        /// <summary>
        /// Fog duration in seconds, copied into _time each time the animation starts.
        /// </summary>
        [SerializeField]
        private float _defaultTime = 5f;

        [SerializeField]
        private Area[] _areas;

        private float _time;
        private Animations.KingBrickAnimator _kingBrickAnimator;

        /// <returns>Состояние активации скила</returns>
        public bool IsPlaying { get; private set; }

        public Area[] Areas
        {
            get { return this._areas; }
            set { this._areas = value; }
        }

        public int NextAreaId { get; set; }

        public override void Init(King.KingBrick king)
        {
            this._kingBrickAnimator = king.KingBrickAnimator;
            this._kingBrickAnimator.OnFogSkillAnimation += this.OnFogSkillAnimationHandler;
            this._kingBrickAnimator.OnFogSkillAnimationEnd += this.OnFogSkillAnimationEndHandler;
        }

        /// <summary>Обработчик начала анимации скила</summary>
        private void OnFogSkillAnimationHandler()
        {
            this._time = this._defaultTime;

            // An index of -1 means no area is chosen, so the skill ends without fog.
            if (this.NextAreaId == -1)
            {
                this.IsPlaying = false;
                this.OnEndEvent();
                return;
            }

            // The index must be valid for Areas when it is not -1.
            FogController.Instance.ActivateFogArea(this.Areas[this.NextAreaId].Regions, this._time);
            this.IsPlaying = true;
        }

        /// <summary>Обработчик конца аниации скила</summary>
        private void OnFogSkillAnimationEndHandler()
        {
            this.IsPlaying = false;
            this.OnEndEvent();
        }

        /// <summary>Обработчик метода запуска скила</summary>
        public override void Activate()
        {
            this.OnStartEvent();
            this._kingBrickAnimator.ActiveFogSkill();
        }
    }
}
