// Replaces the sound library's manager: the one instance and its switch for the sound effects.
public class SoundManager
{
    public static SoundManager Instance { get; } = new SoundManager();

    public bool offTheSFX;
}
