/*
 * Looks up per-sound volumes from an inspector list through a static instance set in Awake.
 */
using System;
using UnityEngine;

public class Volumes : MonoBehaviour
{
    [Serializable]
    public class Volume
    {
        public string sound;
        public float volume;
    }

    private static Volumes instance;
    public Volume[] volumes;

    private void Awake()
    {
        instance = this;
    }

    public static float Get(string sound)
    {
        foreach (var v in instance.volumes)
        {
            if (sound == v.sound)
                return v.volume;
        }
        // Unlisted sounds play at full volume 1. If a sound is listed twice, the first entry wins.
        return 1;
    }
}
