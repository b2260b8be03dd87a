// Stand-in for HOTween's Tweener (Holoville.HOTween): one running tween. It moves the named public fields or
// properties of its target from their value at start (after the delay) to the end values over the duration,
// loop after loop, then calls the completion callback. A shake swings the values towards the end values and back.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public class Tweener
    {
        private readonly List<PropertyTween> properties = new List<PropertyTween>();
        private readonly float duration;
        private readonly bool shake;
        private readonly float shakePeriod;
        private readonly int loops;
        private readonly LoopType loopType;
        private readonly EaseType easeType;
        private readonly TweenDelegate.TweenCallback onComplete;
        private readonly TweenDelegate.TweenCallbackWParms onCompleteWParms;
        private float delayLeft;
        private float elapsed;
        private int completedLoops;
        private bool started;

        internal Tweener(object target, float duration, TweenParms parms, bool shake, float shakePeriod)
        {
            this.target = target;
            this.duration = duration;
            this.shake = shake;
            this.shakePeriod = shakePeriod;
            delayLeft = parms.delay;
            loops = parms.loops;
            loopType = parms.loopType;
            easeType = parms.easeType;
            onComplete = parms.onComplete;
            onCompleteWParms = parms.onCompleteWParms;
            foreach (KeyValuePair<string, object> prop in parms.props)
            {
                properties.Add(new PropertyTween(target, prop.Key, prop.Value));
            }
        }

        public object target { get; private set; }

        // Advances the tween by deltaTime; answers true when it has completed.
        internal bool Update(float deltaTime)
        {
            if (delayLeft > 0f)
            {
                delayLeft -= deltaTime;
                if (delayLeft > 0f)
                {
                    return false;
                }
                deltaTime = -delayLeft;
            }
            if (!started)
            {
                started = true;
                foreach (PropertyTween property in properties)
                {
                    property.Start();
                }
            }
            elapsed += deltaTime;
            while (duration > 0f && elapsed >= duration && (loops < 0 || completedLoops + 1 < loops))
            {
                elapsed -= duration;
                completedLoops++;
                if (loopType == LoopType.Incremental)
                {
                    foreach (PropertyTween property in properties)
                    {
                        property.Increment();
                    }
                }
            }
            bool complete = duration <= 0f || elapsed >= duration;
            float time = complete ? 1f : elapsed / duration;
            bool backwards = loopType == LoopType.Yoyo && completedLoops % 2 == 1;
            float position = shake ? ShakePosition(time) : Ease(backwards ? 1f - time : time);
            foreach (PropertyTween property in properties)
            {
                property.Apply(position);
            }
            return complete;
        }

        private float ShakePosition(float time)
        {
            float period = shakePeriod > 0f ? shakePeriod : duration / 3f;
            return (float)Math.Sin(2.0 * Math.PI * time * duration / period) * (1f - time);
        }

        private float Ease(float t)
        {
            switch (easeType)
            {
                case EaseType.Linear:
                    return t;
                case EaseType.EaseInSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2.0);
                case EaseType.EaseOutSine:
                    return (float)Math.Sin(t * Math.PI / 2.0);
                case EaseType.EaseInOutSine:
                    return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case EaseType.EaseInCirc:
                    return 1f - (float)Math.Sqrt(1f - t * t);
                // Every ease type not listed above, such as the cubic, elastic or bounce ones,
                // falls back to EaseOutQuad here; HOTween computes each type's own curve.
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }

        internal void Complete()
        {
            if (onComplete != null)
            {
                onComplete();
            }
            if (onCompleteWParms != null)
            {
                // The TweenEvent given here is empty; HOTween's carries the tween and the
                // parameters passed to OnComplete.
                onCompleteWParms(new TweenEvent());
            }
        }

        // One named field or property of the target, with its start and end values.
        private class PropertyTween
        {
            private readonly object target;
            private readonly FieldInfo field;
            private readonly PropertyInfo property;
            private readonly bool euler;
            private object from;
            private object to;

            public PropertyTween(object target, string name, object endValue)
            {
                this.target = target;
                Type type = target.GetType();
                field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public);
                if (field == null)
                {
                    property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
                }
                if (field == null && property == null)
                {
                    throw new ArgumentException("HOTween: " + type.Name + " has no field or property named " + name);
                }
                Type valueType = field != null ? field.FieldType : property.PropertyType;
                euler = valueType == typeof(Quaternion) && endValue is Vector3;
                to = euler || endValue.GetType() == valueType ? endValue : Convert.ChangeType(endValue, valueType);
            }

            public void Start()
            {
                object value = field != null ? field.GetValue(target) : property.GetValue(target, null);
                from = euler ? ((Quaternion)value).eulerAngles : value;
            }

            public void Increment()
            {
                object nextFrom = Lerp(from, to, 1f);
                object nextTo = Lerp(from, to, 2f);
                from = nextFrom;
                to = nextTo;
            }

            public void Apply(float position)
            {
                object value = Lerp(from, to, position);
                if (euler)
                {
                    value = Quaternion.Euler((Vector3)value);
                }
                if (field != null)
                {
                    field.SetValue(target, value);
                }
                else
                {
                    property.SetValue(target, value, null);
                }
            }

            private static object Lerp(object a, object b, float t)
            {
                if (a is float)
                {
                    return (float)a + ((float)b - (float)a) * t;
                }
                if (a is int)
                {
                    return (int)Math.Round((int)a + ((int)b - (int)a) * t);
                }
                if (a is Vector3)
                {
                    Vector3 va = (Vector3)a;
                    Vector3 vb = (Vector3)b;
                    return new Vector3(va.x + (vb.x - va.x) * t, va.y + (vb.y - va.y) * t, va.z + (vb.z - va.z) * t);
                }
                if (a is Vector2)
                {
                    Vector2 va = (Vector2)a;
                    Vector2 vb = (Vector2)b;
                    return new Vector2(va.x + (vb.x - va.x) * t, va.y + (vb.y - va.y) * t);
                }
                if (a is Color)
                {
                    Color ca = (Color)a;
                    Color cb = (Color)b;
                    return new Color(ca.r + (cb.r - ca.r) * t, ca.g + (cb.g - ca.g) * t, ca.b + (cb.b - ca.b) * t, ca.a + (cb.a - ca.a) * t);
                }
                // Any other value type, such as Vector4, Rect or string, throws here; HOTween
                // tweens those through its plugins.
                throw new NotSupportedException("HOTween: cannot tween a value of type " + a.GetType().Name);
            }
        }
    }
}
