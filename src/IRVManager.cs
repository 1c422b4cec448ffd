/*
 * Reports network reachability, which the host's net command sets.
 */
using UnityEngine;

public class IRVManager : MonoSingleton<IRVManager>
{
    public NetworkReachability CurrentNetStatus
    {
        get { return Application.internetReachability; }
    }
}
