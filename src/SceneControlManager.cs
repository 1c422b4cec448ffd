using UnityEngine;
using UnityEngine.SceneManagement;

public enum SceneType
{
    Lobby,
    Game,
}

public enum SceneChangeEffect
{
    None,
    Loading,
}

public class SceneControlManager : MonoSingleton<SceneControlManager>
{
    /// <summary>
    /// Loads the scene of the type's name. The effect and colour are the transition's look, which
    /// nothing here draws.
    /// </summary>
    public void LoadScene(SceneType type, SceneChangeEffect effect = SceneChangeEffect.None, Color color = default(Color))
    {
        SceneManager.LoadScene(type.ToString());
    }
}
