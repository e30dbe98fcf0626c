// Stand-in for Unity: drawing, animation, sound, UI and input kept as plain state. Sound prints to
// the console in place of the speakers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine {
    public class Material : Object {
        public Vector2 mainTextureOffset;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0;
    }

    public class Renderer : Component {
        public Material[] materials = new Material[1];

        public Material material {
            get => materials[0];
            set => materials[0] = value;
        }
    }

    public class MeshRenderer : Renderer {
    }

    public class SkinnedMeshRenderer : Renderer {
    }

    public class LineRenderer : Renderer {
        public int positionCount;
        Vector3[] positions = new Vector3[0];

        public void SetPositions(Vector3[] points) => positions = (Vector3[])points.Clone();
        /// <summary>
        /// This returns a new array of the first positionCount points, where Unity's GetPositions
        /// fills an array it is given and returns the count.
        /// </summary>
        public Vector3[] GetPositions() => positions.Take(positionCount).ToArray();
    }

    public class Animator : Behaviour {
        public float speed = 1;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0;
    }

    public class AudioClip : Object {
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public float reverbZoneMix = 1;

        public void Play() => Console.WriteLine($"[sound] {clip} volume {volume:F2} pitch {pitch:F2}");
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
    }

    public class Button : Behaviour {
    }
}

namespace UnityStandardAssets.CrossPlatformInput {
    // Axes and buttons are set by the host between frames; a button is down only in the frame in
    // which it is pressed.
    public static class CrossPlatformInputManager {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, int> pressedFrames = new Dictionary<string, int>();

        public static float GetAxis(string name) => axes.TryGetValue(name, out float value) ? value : 0;
        public static bool GetButton(string name) => pressedFrames.ContainsKey(name);
        public static bool GetButtonDown(string name) => pressedFrames.TryGetValue(name, out int frame) && frame == Time.frameCount;

        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetButtonDown(string name) => pressedFrames[name] = Time.frameCount + 1;
        public static void SetButtonUp(string name) => pressedFrames.Remove(name);

        internal static void Reset()
        {
            axes.Clear();
            pressedFrames.Clear();
        }
    }
}
