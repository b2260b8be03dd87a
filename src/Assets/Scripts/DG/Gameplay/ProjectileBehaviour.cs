/*
 * Moves a projectile from a start point toward its Target. Awake caches one movement component
 * chosen by movementType, and a ParticleSystem when effectType is Particules. The IsActive setter
 * turns all cached parts on or off together. Init stores the data and position and loads speed and
 * target offset into StatsComponent. Activate then faces the Target, starts movement, works out
 * the flight time from distance and speed, and schedules Destroy for that time. Target must be set
 * before Activate because ComputeAngle reads it.
 */
using UnityEngine;

namespace DG.Gameplay
{
    public class ProjectileBehaviour : ItemBehaviour
    {
        public EffectType effectType;
        public MovementType movementType;

        private LinearMovementComponent linearMovementComponent;
        private BezierMovementComponent bezierMovementComponent;
        private ParticleSystem particleSystem;

        public VO.ProjectileVO ProjectileData { get; set; }

        private ItemBehaviour target;

        public override bool IsActive
        {
            get { return base.IsActive; }
            set
            {
                if (linearMovementComponent != null)
                {
                    linearMovementComponent.enabled = value;
                }
                if (bezierMovementComponent != null)
                {
                    bezierMovementComponent.enabled = value;
                }
                if (particleSystem != null) {
                    particleSystem.enableEmission = value;
                }

                base.IsActive = value;
            }
        }

        public ItemBehaviour Target
        {
            get { return target; }
            set
            {
                // Ignores null, an unchanged value and any item without a DefensiveComponent, so
                // such an assignment silently keeps the previous target.
                if (target != value && value != null && value.DefensiveComponent != null)
                {
                    this.target = value;
                }
            }
        }

        public override int SortingOrder
        {
            get { return 0; }
        }

        protected override void Awake()
        {
            base.Awake();

            // Adds the instance id so each projectile has a distinct object name.
            name = "Projectile " + gameObject.GetInstanceID();

            // Only the component matching movementType is cached, so Static leaves both null and
            // Activate then moves nothing.
            switch (movementType)
            {
                case MovementType.Linear:
                    this.linearMovementComponent = GetComponent<LinearMovementComponent>();
                    break;
                case MovementType.Bezier:
                    this.bezierMovementComponent = GetComponent<BezierMovementComponent>();
                    break;
            }

            switch (effectType) {
                case EffectType.Particules:                    
                    this.particleSystem = GetComponent<ParticleSystem> (); 
                    break;
            }
        }

        public void Init(VO.ProjectileVO projectileData, string ownerId, Vector3 position)
        {
            this.ProjectileData = projectileData;
            this.transform.position = position;

            this.StatsComponent.InitStats(ProjectileData, ownerId);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        public float Activate(Vector3 fromPosition, Vector3 toPosition)
        {
            this.transform.position = fromPosition;

            ComputeAngle();

            if (linearMovementComponent != null)
            {
                linearMovementComponent.Move(toPosition);
            }
            if (bezierMovementComponent != null)
            {
                bezierMovementComponent.Move(toPosition);
            }

            // Example: from (0,0) to (3,4) the distance is 5, and with speed 10 the duration is
            // 0.5 seconds. The int speed is promoted to float, so a speed of 0 gives an infinite
            // duration instead of an exception.
            float distance = Vector2.Distance(fromPosition, toPosition);
            float duration = distance / this.StatsComponent.speed;

            if (particleSystem != null) {
                particleSystem.enableEmission = true;
                particleSystem.Play ();
                // Matches particle lifetime to the flight time so the trail lasts as long as the
                // flight.
                particleSystem.startLifetime = duration;
            }

            // Invoke finds the method by its name string, so renaming Destroy silently stops this
            // scheduled call.
            Invoke ("Destroy", duration);

            return duration;
        }

        public void Deactivate()
        {
            if (particleSystem != null) {
                particleSystem.enableEmission = false;
            }
        }

        /// <summary>
        /// Particle projectiles only stop emitting and stay active so their live particles can
        /// finish. Sprite projectiles are deactivated at once.
        /// </summary>
        public void Destroy() {
            if (particleSystem != null) {
                particleSystem.enableEmission = false;
            } else {
                this.gameObject.SetActive(false);
            }
        }

        private void ComputeAngle()
        {
            // Vector2.Angle gives an unsigned 0–180° angle from world up. Example: with the target
            // straight right it returns 90, which becomes -90 because the target's x is greater,
            // and a -90° z rotation turns the local up axis to the right.
            float angle = Vector2.Angle(new Vector2(0, 1), new Vector2((this.Target.transform.position.x - transform.position.x), (this.Target.transform.position.y - transform.position.y)));
            if (this.Target.transform.position.x > transform.position.x)
            {
                angle = -angle;
            }
            transform.rotation = Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1f));
        }

        public enum MovementType
        {
            Static = 0,
            Linear,
            Bezier
        }

        public enum EffectType {
            Sprite = 0,
            Particules
        }
    }

}
