using UnityEngine;

/// <summary>
/// Fills the lobby's music scroll view with one item per song of SongData.
/// </summary>
public class UIMusicList : MonoBehaviour
{
    public Transform content;
    public UIMusicItem itemPrefab;

    private void Start()
    {
        foreach (Music music in MonoSingleton<SongData>.Inst.listMusic)
        {
            UIMusicItem item = Instantiate(itemPrefab, content);
            item.SetData(music);
        }
    }
}
