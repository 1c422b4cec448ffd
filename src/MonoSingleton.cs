using UnityEngine;

/// <summary>
/// Gives the one instance of T in play: the one registered by Awake, else one found in the scene,
/// else a new GameObject with a T.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T inst;

    public static T Inst
    {
        get
        {
            if (inst == null)
                inst = FindObjectOfType<T>();
            if (inst == null)
                inst = new GameObject(typeof(T).Name).AddComponent<T>();
            return inst;
        }
    }

    public virtual void Awake()
    {
        // A second instance, brought by a scene loaded again, removes itself so the first one and
        // its state stay.
        if (inst != null && inst != this)
        {
            Destroy(gameObject);
            return;
        }
        inst = (T)this;
    }
}
