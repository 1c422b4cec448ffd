/*
 * Plays audio clips by name through a static event. play raises onPlayRequested, and each live
 * instance, subscribed in Start and unsubscribed in OnDestroy, looks the name up among its own
 * clips and plays it once on audioSource.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundKeyManager : MonoBehaviour
{
    public List<AudioClip> sounds;

    public AudioSource audioObjectPrefab;
    public AudioSource audioSource;

    private Dictionary<string, AudioSource> _audioSources;
    private Dictionary<string, AudioClip> _audioClips;

    public delegate void KeyPlayRequest(string _note);
    public static event KeyPlayRequest onPlayRequested;

    private void Start()
    {
        _audioSources = new Dictionary<string, AudioSource>();

        _audioClips = new Dictionary<string, AudioClip>();

        foreach (AudioClip sound in sounds)
        {
            // Clips are keyed by asset name, so a repeated name keeps the last clip.
            _audioClips[sound.name] = sound;
        }

        onPlayRequested += playKey;
    }

    public static void play(string _note)
    {
        // Does nothing before any instance has subscribed.
        if (onPlayRequested != null)
            onPlayRequested.Invoke(_note);
    }

    // Plays the key
    public void playKey(string _note)
    {
        if (_audioClips.ContainsKey(_note))
        {
            audioSource.PlayOneShot(_audioClips[_note]);
        }
        else
            Debug.Log(_note + " does not exist");
    }

    private void OnDestroy()
    {
        onPlayRequested -= playKey;
    }
}
