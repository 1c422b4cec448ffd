public enum SFXIndex
{
    Click,
    BonusTimeStart,
    GetBonusJewel,
}

/// <summary>
/// Plays sound effects and piano keys by clip name through SoundKeyManager, unless the player
/// turned effects off. Every caller plays once and at once.
/// </summary>
public static class SoundSFX
{
    public static void Play(string name, bool loop = false, float delay = 0f, System.Action onEnd = null)
    {
        if (SoundManager.Instance.offTheSFX)
            return;

        SoundKeyManager.play(name);
    }

    public static void Play(SFXIndex index, bool loop = false, float delay = 0f, System.Action onEnd = null)
    {
        Play(index.ToString(), loop, delay, onEnd);
    }
}
