/*
 * Plays named sound effects from pools of AudioSource components added to this GameObject. Start
 * builds the map from sound to clip settings from the inspector list. It then creates one pool per
 * sound that has settings, with each source preloaded with that clip. PlaySound picks the pool's
 * next source in rotation, applies volume, optional random pitch and reverb mix, and plays it.
 * Calls made before Start has run are ignored with a warning.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AudioController : MonoBehaviour {
    public AudioClipInfo[] clipInfoList;
    public int poolSizePerSound;

    private Dictionary<Sound, SourcePool> sourcePoolMap;
    private Dictionary<Sound, AudioClipInfo> clipInfoMap;

    private int nextAvailable;

    public void PlaySound(Sound soundType) {
        // The map stays null until Start runs.
        if (clipInfoMap == null) {
            Debug.LogWarning("Tried to play sound before initialized.");
            return;
        }

        if (!clipInfoMap.ContainsKey(soundType)) {
            Debug.LogWarning("No clip information for " + soundType);
            return;
        }

        AudioClipInfo info = clipInfoMap[soundType];
        SourcePool pool = sourcePoolMap[soundType];
        // Round robin over the pool. With 3 sources, the fourth call reuses the first source and
        // restarts it if it is still playing.
        AudioSource source = pool.sources[pool.index];
        pool.index = (pool.index + 1) % pool.sources.Length;

        source.volume = info.volume;

        // With a wobble of 0.2, pitch lands between 0.8 and 1.2. Each pool serves a single clip
        // setting, so when wobble is zero these sources never get their pitch changed here.
        if (info.pitchWobbleAmount > 0) {
            source.pitch = 1 + UnityEngine.Random.Range(-info.pitchWobbleAmount, info.pitchWobbleAmount);
        }

        source.reverbZoneMix = info.reverbMix;
        
        source.Play();
    }

    void Start() {
        sourcePoolMap = new Dictionary<Sound, SourcePool>();

        clipInfoMap = new Dictionary<Sound, AudioClipInfo>();
        foreach (var clipInfo in clipInfoList) {
            // Dictionary.Add throws if two entries name the same sound.
            clipInfoMap.Add(clipInfo.sound, clipInfo);
        }
        
        foreach (Sound s in Enum.GetValues(typeof(Sound))) {
            // Sounds with no settings get no pool. PlaySound rejects them before it looks a pool
            // up.
            if (!clipInfoMap.ContainsKey(s)) continue;

            SourcePool pool = new SourcePool();
            // The per-sound override can only enlarge the pool. A global size of 4 with an
            // override of 0 gives 4, and with an override of 8 gives 8.
            int size = Math.Max(poolSizePerSound, clipInfoMap[s].poolSizeOverride);
            pool.index = 0;
            pool.sources = new AudioSource[size];

            for (int i = 0; i < pool.sources.Length; i++) {
                pool.sources[i] = gameObject.AddComponent<AudioSource>();
                pool.sources[i].clip = clipInfoMap[s].clip;
            }

            sourcePoolMap.Add(s, pool);
        }
    }
    
    /// <summary>
    /// Holds the sources for one sound. index is the next source to play.
    /// </summary>
    public class SourcePool {
        public int index;
        public AudioSource[] sources;
    }

    [Serializable]
    public struct AudioClipInfo {
        public float reverbMix;
        public Sound sound;
        public float volume;
        public AudioClip clip;
        public float pitchWobbleAmount;
        public int poolSizeOverride;
    }

    public enum Sound {
        TELEPORT,
        SWITCH_ON,
        SWITCH_OFF,
        DOOR,
        DIE,
        FREEZE,
        BULLET,
        LASER,
        IMPACT,
        TRANSPORT,
        FOOTSTEP,
    }
}
