// Stand-in for DOTween: the fades and fills the project calls, tweened on the engine's frames.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening;

public class Tween
{
    private float _delay;
    private Action _onComplete;

    internal Tween(Component target, Func<float> get, Action<float> set, float end, float duration) => Engine.StartRoutine(target, Run(get, set, end, duration));

    public Tween SetDelay(float delay)
    {
        _delay = delay;
        return this;
    }

    public Tween OnComplete(Action action)
    {
        _onComplete = action;
        return this;
    }

    private IEnumerator Run(Func<float> get, Action<float> set, float end, float duration)
    {
        for (float t = 0; t < _delay; t += Time.deltaTime) yield return null;
        float start = get();
        for (float t = Time.deltaTime; t < duration; t += Time.deltaTime)
        {
            set(start + (end - start) * t / duration);
            yield return null;
        }

        set(end);
        _onComplete?.Invoke();
    }
}

public static class ShortcutExtensions
{
    public static Tween DOFade(this CanvasGroup target, float endValue, float duration) => new(target, () => target.alpha, a => target.alpha = a, endValue, duration);
    public static Tween DOFade(this Graphic target, float endValue, float duration) => new(target, () => target.color.a, a => target.color.a = a, endValue, duration);
    public static Tween DOFillAmount(this Image target, float endValue, float duration) => new(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration);

    /// <summary>
    /// The complete argument is ignored and tweens just stop, whereas DOTween's DOKill(true) first
    /// jumps them to their end values.
    /// </summary>
    public static void DOKill(this Component target, bool complete = false) => Engine.StopRoutines(target);
}
