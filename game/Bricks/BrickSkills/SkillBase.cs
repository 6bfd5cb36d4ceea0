/*
 * Base for king-brick skills. Each skill is set up once with Init, started with Activate, and
 * reports its progress through the OnStart, OnWaitNext and OnEnd actions, which subclasses raise
 * through the protected helpers.
 */
namespace Welvalin.Bricks.BrickSkills
{
    using Welvalin.Shared.Library;
    using UnityEngine;

    /// <summary>Описание скила Короля-Кирпича</summary>
    public abstract class SkillBase : MonoBehaviour
    {
        private Transform _transform;

        /// <summary>
        /// Caches the component's transform on first access.
        /// </summary>
        protected Transform Transform
        {
            get { return this._transform ?? (this._transform = this.transform); }
        }

        /// <summary>
        /// Public fields, so listeners subscribe to them directly.
        /// </summary>
        public QAction OnStart = new QAction();
        public QAction OnWaitNext = new QAction();
        public QAction OnEnd = new QAction();

        /// <summary>Инициализация скила</summary>
        /// <param name="king">Кирпич класса король</param>
        public abstract void Init(King.KingBrick king);

        /// <summary>Метод активации скила</summary>
        public abstract void Activate();

        protected void OnStartEvent()
        {
            this.OnStart.Invoke();
        }

        protected void OnWaitNextEvent()
        {
            this.OnWaitNext.Invoke();
        }

        protected void OnEndEvent()
        {
            this.OnEnd.Invoke();
        }
    }
}
