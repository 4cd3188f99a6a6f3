/// <summary>
/// The hub's message manager.
/// </summary>
public class GlobalMessageManager : MonoSingleton<GlobalMessageManager>
{
}
