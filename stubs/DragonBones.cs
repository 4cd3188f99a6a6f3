// Stand-in for the DragonBones runtime (an animation renderer, not rebuilt): the factory and its clock.
namespace DragonBones;

public class WorldClock
{
    public void Clear() { }
}

public class UnityFactory
{
    public static readonly UnityFactory factory = new();
    public readonly WorldClock clock = new();

    public void Clear() { }
}
