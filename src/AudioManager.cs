/*
 * Plays named sound effects: on wake it maps each child of its first child to that child's
 * AudioSource by child name, and exposes the last woken instance statically.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    Dictionary<string, AudioSource> sfx = new Dictionary<string, AudioSource>();
    private static AudioManager instance;

    void Awake() {
        instance = this;
        
        foreach (Transform child in transform.GetChild(0))
        {
            sfx.Add(child.name, child.GetComponent<AudioSource>());
        }
    }

    public void playSfx(string clip) {
        sfx[clip].PlayOneShot(sfx[clip].clip);
    }

    public static AudioManager Instance {
        get{
            return instance;
        }

    }
}
