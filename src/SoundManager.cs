/*
 * Plays one-shots on one AudioSource: the attack types pick a random clip from their own list, and
 * other types index clip by value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoSingleton<SoundManager> {

    public AudioSource audioSource;

    public AudioMixer mixer;
    
    public List<AudioClip> clip = new List<AudioClip>();
    public List<AudioClip> ad = new List<AudioClip>();
    public List<AudioClip> md = new List<AudioClip>();
    public List<AudioClip> tap = new List<AudioClip>();

    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so the index stays within 0..Count-1.
    /// An empty attack list makes the index lookup throw.
    /// </summary>
    public void PlaySound(SoundType type)
    {
        if (type == SoundType.AttackTap)
            audioSource.PlayOneShot(tap[Random.Range(0, tap.Count)]);
        else if (type == SoundType.AttackAD)
            audioSource.PlayOneShot(ad[Random.Range(0, ad.Count)]);
        else if (type == SoundType.AttackMD)
            audioSource.PlayOneShot(md[Random.Range(0, md.Count)]);
        else
            audioSource.PlayOneShot(clip[(int)type]);
    }
}
