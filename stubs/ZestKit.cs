// Stand-in for the ZestKit tweening library (Prime31.ZestKit). Tweens really run on the engine stand-in's
// frame loop: each frame a tween moves its target's value from where it started towards its end, eased,
// and calls its completion handler once when done; a chain runs its tweens one after another.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prime31.ZestKit
{
    public enum EaseType
    {
        Linear, SineIn, SineInOut, QuadIn, QuadOut, QuadInOut, CubicIn, CubicOut, CubicInOut,
        QuintIn, QuintOut, QuintInOut, ExpoOut, BackOut, BounceOut, Punch
    }

    public static class Easing
    {
        public static float Ease(EaseType type, float t)
        {
            switch (type)
            {
                case EaseType.SineIn: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case EaseType.SineInOut: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case EaseType.QuadIn: return t * t;
                case EaseType.QuadOut: return t * (2f - t);
                case EaseType.QuadInOut: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case EaseType.CubicIn: return t * t * t;
                case EaseType.CubicOut: return 1f - (float)Math.Pow(1f - t, 3);
                case EaseType.CubicInOut: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                case EaseType.QuintIn: return (float)Math.Pow(t, 5);
                case EaseType.QuintOut: return 1f - (float)Math.Pow(1f - t, 5);
                case EaseType.QuintInOut: return t < 0.5f ? 16f * (float)Math.Pow(t, 5) : 1f - (float)Math.Pow(-2f * t + 2f, 5) / 2f;
                case EaseType.ExpoOut: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case EaseType.BackOut: { const float s = 1.70158f; float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
                case EaseType.BounceOut:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5 / 2.75) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                case EaseType.Punch: return (float)Math.Sin(t * Math.PI);
                default: return t;
            }
        }
    }

    public interface ITweenable
    {
        void start();
        void stop(bool bringToCompletion = false, bool bringToCompletionImmediately = false);
        bool isRunning();
        event Action Finished;
    }

    public interface ITween<T> : ITweenable where T : struct
    {
        ITween<T> setEaseType(EaseType easeType);
        ITween<T> setDelay(float delay);
        ITween<T> setCompletionHandler(Action<ITween<T>> completionHandler);
        ITween<T> setIsTimeScaleIndependent();
        new ITween<T> start();
    }

    public static class ZestKit
    {
        public static bool enableBabysitter = true;
        internal static readonly List<ITickable> running = new List<ITickable>();

        static ZestKit()
        {
            Engine.FrameWork += Tick;
            Engine.ResetWork += () => running.Clear();
        }

        internal static void Add(ITickable t) { if (!running.Contains(t)) running.Add(t); }

        private static void Tick()
        {
            foreach (var t in running.ToList()) if (running.Contains(t)) t.Tick(Time.deltaTime);
        }
    }

    internal interface ITickable { void Tick(float dt); }

    public sealed class Tween<T> : ITween<T>, ITickable where T : struct
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<bool> targetAlive;
        private readonly T to;
        private readonly float duration;
        private T from;
        private float delay, elapsed;
        private bool begun;
        private EaseType easeType = EaseType.QuadOut;
        private Action<ITween<T>> completionHandler;

        public event Action Finished;

        internal Tween(Func<bool> targetAlive, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, T to, float duration)
        {
            this.targetAlive = targetAlive;
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.to = to;
            this.duration = duration;
        }

        public ITween<T> setEaseType(EaseType easeType) { this.easeType = easeType; return this; }

        public ITween<T> setDelay(float delay) { this.delay = delay; return this; }

        public ITween<T> setCompletionHandler(Action<ITween<T>> completionHandler) { this.completionHandler = completionHandler; return this; }

        /// <summary>
        /// The flag is ignored in this stub: the tween still advances by Time.deltaTime, while in
        /// ZestKit this call makes the tween run on unscaled time, unaffected by Time.timeScale.
        /// </summary>
        public ITween<T> setIsTimeScaleIndependent() { return this; }

        public ITween<T> start()
        {
            elapsed = 0f;
            begun = false;
            ZestKit.Add(this);
            return this;
        }

        void ITweenable.start() { start(); }

        public bool isRunning() { return ZestKit.running.Contains(this); }

        public void stop(bool bringToCompletion = false, bool bringToCompletionImmediately = false)
        {
            if (!isRunning()) return;
            if (bringToCompletion)
            {
                if (!begun) from = getter();
                Complete();
            }
            else ZestKit.running.Remove(this);
        }

        void ITickable.Tick(float dt)
        {
            if (!targetAlive())
            {
                ZestKit.running.Remove(this);
                return;
            }
            elapsed += dt;
            if (elapsed < delay) return;
            if (!begun)
            {
                begun = true;
                from = getter();
            }
            float t = duration <= 0f ? 1f : (elapsed - delay) / duration;
            if (t >= 1f) Complete();
            else setter(lerp(from, to, Easing.Ease(easeType, t)));
        }

        private void Complete()
        {
            ZestKit.running.Remove(this);
            setter(lerp(from, to, Easing.Ease(easeType, 1f)));
            completionHandler?.Invoke(this);
            Finished?.Invoke();
        }
    }

    public sealed class TweenChain : ITweenable, ITickable
    {
        private readonly List<ITweenable> tweens = new List<ITweenable>();
        private int current = -1;
        private Action<TweenChain> completionHandler;

        public event Action Finished;

        public TweenChain appendTween(ITweenable tween)
        {
            tweens.Add(tween);
            tween.Finished += () => OnTweenFinished(tween);
            return this;
        }

        public TweenChain setCompletionHandler(Action<TweenChain> completionHandler) { this.completionHandler = completionHandler; return this; }

        public void start()
        {
            current = 0;
            ZestKit.Add(this);
            if (tweens.Count == 0) Finish();
            else tweens[0].start();
        }

        public bool isRunning() { return current >= 0; }

        public void stop(bool bringToCompletion = false, bool bringToCompletionImmediately = false)
        {
            if (current < 0) return;
            if (!bringToCompletion)
            {
                var running = tweens[current];
                current = -1;
                ZestKit.running.Remove(this);
                running.stop();
                return;
            }
            while (current >= 0 && current < tweens.Count)
            {
                var tween = tweens[current];
                if (!tween.isRunning()) tween.start();
                tween.stop(true, true);
            }
        }

        public void recycleSelf() { }

        void ITickable.Tick(float dt) { }

        private void OnTweenFinished(ITweenable tween)
        {
            if (current < 0 || tweens[current] != tween) return;
            current++;
            if (current < tweens.Count) tweens[current].start();
            else Finish();
        }

        private void Finish()
        {
            current = -1;
            ZestKit.running.Remove(this);
            completionHandler?.Invoke(this);
            Finished?.Invoke();
        }
    }

    /// <summary>A value that eases from one value to another over a duration, read as time passes.</summary>
    public class SmoothedFloat
    {
        private float from, to, startTime;
        private readonly float duration;
        public EaseType easeType = EaseType.Linear;

        public SmoothedFloat(float initialValue, float duration = 0.3f)
        {
            from = to = initialValue;
            this.duration = duration;
            startTime = Time.time;
        }

        public float value
        {
            get
            {
                float t = duration <= 0f ? 1f : Mathf.Clamp01((Time.time - startTime) / duration);
                return from + (to - from) * Easing.Ease(easeType, t);
            }
        }

        public void setToValue(float toValue) { resetFromAndToValues(value, toValue); }

        public void resetFromAndToValues(float fromValue, float toValue)
        {
            from = fromValue;
            to = toValue;
            startTime = Time.time;
        }
    }

    /// <summary>
    /// This class is empty in this stub and has no members, while ZestKit's SmoothedVector3 holds a
    /// Vector3 that eases towards a target value, as SmoothedFloat does for a float.
    /// </summary>
    public class SmoothedVector3 { }

    /// <summary>Shakes a camera's position around where it stands, fading each frame.</summary>
    public class CameraShakeTween : ITickable
    {
        private readonly Camera camera;
        private float intensity, degradation;
        private Vector3 origin;

        /// <summary>
        /// shakeDirection is ignored in this stub, so the shake is always a random offset in the
        /// camera's local x and y. In ZestKit, a non-zero direction limits the shake to that
        /// direction.
        /// </summary>
        public CameraShakeTween(Camera camera, float shakeIntensity = 0.3f, float shakeDegredation = 0.95f, Vector3 shakeDirection = default(Vector3))
        {
            this.camera = camera;
            intensity = shakeIntensity;
            degradation = shakeDegredation;
        }

        /// <summary>
        /// shakeDirection is ignored here too, so every shake moves the camera at random in x and
        /// y, whatever direction is passed.
        /// </summary>
        public void shake(float shakeIntensity = 0.3f, float shakeDegredation = 0.95f, Vector3 shakeDirection = default(Vector3))
        {
            if (!isRunning()) origin = camera.transform.localPosition;
            intensity = shakeIntensity;
            degradation = shakeDegredation;
            ZestKit.Add(this);
        }

        public bool isRunning() { return ZestKit.running.Contains(this); }

        void ITickable.Tick(float dt)
        {
            intensity *= degradation;
            if (intensity < 0.01f || camera == null)
            {
                ZestKit.running.Remove(this);
                if (camera != null) camera.transform.localPosition = origin;
                return;
            }
            var r = UnityEngine.Random.insideUnitCircle * intensity;
            camera.transform.localPosition = origin + new Vector3(r.x, r.y, 0f);
        }
    }

    /// <summary>The ZK…To extensions: a tween of one property of a component.</summary>
    public static class ZestKitExtensions
    {
        private static Tween<T> Make<T>(UnityEngine.Object target, Func<T> get, Action<T> set, Func<T, T, float, T> lerp, T to, float duration) where T : struct
        {
            return new Tween<T>(() => target != null, get, set, lerp, to, duration);
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return Vector3.LerpUnclamped(a, b, t); }
        private static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }
        private static float Lerp(float a, float b, float t) { return Mathf.LerpUnclamped(a, b, t); }
        private static Color Lerp(Color a, Color b, float t) { return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t); }

        private static Color WithAlpha(Color c, float a) { c.a = a; return c; }

        public static ITween<Vector3> ZKlocalScaleTo(this Transform self, Vector3 to, float duration = 0.3f)
        {
            return Make(self, () => self.localScale, v => self.localScale = v, Lerp, to, duration);
        }

        public static ITween<Vector3> ZKlocalPositionTo(this Transform self, Vector3 to, float duration = 0.3f)
        {
            return Make(self, () => self.localPosition, v => self.localPosition = v, Lerp, to, duration);
        }

        public static ITween<Vector3> ZKpositionTo(this Transform self, Vector3 to, float duration = 0.3f)
        {
            return Make(self, () => self.position, v => self.position = v, Lerp, to, duration);
        }

        public static ITween<Quaternion> ZKlocalRotationTo(this Transform self, Quaternion to, float duration = 0.3f)
        {
            return Make(self, () => self.localRotation, v => self.localRotation = v, Quaternion.Lerp, to, duration);
        }

        public static ITween<Vector2> ZKanchoredPositionTo(this RectTransform self, Vector2 to, float duration = 0.3f)
        {
            return Make(self, () => self.anchoredPosition, v => self.anchoredPosition = v, Lerp, to, duration);
        }

        public static ITween<float> ZKalphaTo(this Graphic self, float to, float duration = 0.3f)
        {
            return Make(self, () => self.color.a, a => self.color = WithAlpha(self.color, a), Lerp, to, duration);
        }

        public static ITween<Color> ZKcolorTo(this Graphic self, Color to, float duration = 0.3f)
        {
            return Make(self, () => self.color, c => self.color = c, Lerp, to, duration);
        }

        public static ITween<float> ZKalphaTo(this SpriteRenderer self, float to, float duration = 0.3f)
        {
            return Make(self, () => self.color.a, a => self.color = WithAlpha(self.color, a), Lerp, to, duration);
        }

        /// <summary>
        /// propertyName is ignored in this stub, which always tweens the alpha of Material.color.
        /// ZestKit tweens the colour property with the given name.
        /// </summary>
        public static ITween<float> ZKalphaTo(this Material self, float to, float duration = 0.3f, string propertyName = "_Color")
        {
            return Make(self, () => self.color.a, a => self.color = WithAlpha(self.color, a), Lerp, to, duration);
        }

        public static ITween<float> ZKAlphaTo(this TextMeshProUGUI self, float to, float duration = 0.3f)
        {
            return Make(self, () => self.alpha, a => self.alpha = a, Lerp, to, duration);
        }

        public static ITween<float> ZKorthographicSizeTo(this Camera self, float to, float duration = 0.3f)
        {
            return Make(self, () => self.orthographicSize, v => self.orthographicSize = v, Lerp, to, duration);
        }
    }
}
