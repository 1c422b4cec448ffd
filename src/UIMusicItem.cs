using UnityEngine;
using UnityEngine.UI;

public class UIMusicItem : MonoBehaviour
{
    public Text textTitle;
    public Text textComposer;
    public Text textHighestScore;
    public Text textPrice;
    public GameObject objLock;

    private Music music;

    public void SetData(Music music)
    {
        this.music = music;
        name = music.musicTitle;

        textTitle.text = music.musicTitle;
        textComposer.text = music.musicComposer;
        textHighestScore.text = music.HighestScore.ToString();
        textPrice.text = music.price.ToString();
        // The price shows only on a locked song.
        objLock.SetActive(music.IsLocked);
    }

    public void OnPressButtonPlay()
    {
        // Nothing in this game unlocks a song, so a locked one does not start.
        if (music.IsLocked)
            return;

        MonoSingleton<SongParser>.Inst.ParseTheSong(music.musicFile, music);
    }
}
