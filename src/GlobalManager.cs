using UnityEngine.Events;

/// <summary>
/// The hub's app events.
/// </summary>
public class GlobalManager : MonoSingleton<GlobalManager>
{
    public UnityEvent onAppResume = new UnityEvent();
    public UnityEvent onInterstitialWillShow = new UnityEvent();
}
