using UnityEngine;

public enum initialLaunchFunnelStep
{
    GamePlayStart = 10,     // the step after 9, music selected
}

/// <summary>
/// App events. No analytics service is here: each event is written to the log as one line, its
/// name and parameters.
/// </summary>
public class AppEventManager : MonoSingleton<AppEventManager>
{
    public enum NeededJewelsForWhat
    {
        NULL,
    }

    /// <summary>
    /// Values kept for the events of this session.
    /// </summary>
    public class TempBox
    {
        public int sessionGamePlayCount;
        public NeededJewelsForWhat jewelCategory;
    }

    public static TempBox m_TempBox = new TempBox();

    private readonly string KEY_INITIAL_LAUNCH_FUNNEL = "InitialLaunchFunnel";

    public void SendAppEventGameStarted(string title, int number)
    {
        Debug.Log("AppEvent GameStarted title=" + title + " number=" + number + " sessionGamePlayCount=" + m_TempBox.sessionGamePlayCount);
    }

    public void SendAppEventInitialLaunchFunnel(int step, int valueA = -1, string label = "N/A", int valueB = -1)
    {
        // Each step is sent the first time it is reached only.
        string key = KEY_INITIAL_LAUNCH_FUNNEL + step;
        if (PlayerPrefsX.GetBool(key))
            return;

        PlayerPrefsX.SetBool(key, true);
        Debug.Log("AppEvent InitialLaunchFunnel step=" + step + " valueA=" + valueA + " label=" + label + " valueB=" + valueB);
    }

    public void SendAppEventTileChanged(int from, int to)
    {
        Debug.Log("AppEvent TileChanged from=" + from + " to=" + to);
    }
}
