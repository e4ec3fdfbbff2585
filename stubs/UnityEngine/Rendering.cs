// Stand-in for Unity's camera, screen, cursor, sprites, audio and Animator. Nothing is drawn or
// heard: sprites, textures and clips are named placeholders, Play/PlayOneShot print "[audio] clip"
// and SetTrigger prints "[anim] object trigger". An Animator can hold its clip's events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720 in this stub; Unity reports the real screen or window
        /// size.
        /// </summary>
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        /// <summary>
        /// The camera is treated as orthographic and unrotated; Unity also applies the camera's
        /// rotation and, for a perspective camera, its projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * UnitsPerPixel, p.y + (position.y - Screen.height / 2f) * UnitsPerPixel, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3((position.x - p.x) / UnitsPerPixel + Screen.width / 2f, (position.y - p.y) / UnitsPerPixel + Screen.height / 2f, position.z - p.z);
        }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        /// <summary>The texture last set (null: the system arrow).</summary>
        public static Texture2D current { get; internal set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => current = texture;
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool enabled = true;
        public bool flipX, flipY;
        public int sortingOrder;
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1;
        public float pitch = 1;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("[audio] " + clip?.name);
        }

        public void Pause() => isPlaying = false;

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1);

        public void PlayOneShot(AudioClip oneShot, float volumeScale) => Console.WriteLine("[audio] " + oneShot?.name);

        void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        void OnDisable() => Stop();
    }

    public class Animator : Behaviour
    {
        readonly List<(float time, string function)> clipEvents = new List<(float, string)>();
        float clipTime;

        public void SetTrigger(string trigger) => Console.WriteLine("[anim] " + name + " " + trigger);

        /// <summary>An animation event of the clip: at this time, call the function on the object's behaviours.</summary>
        public void AddEvent(float time, string function) => clipEvents.Add((time, function));

        void OnEnable() => clipTime = 0;

        void Update()
        {
            float from = clipTime;
            clipTime += Time.deltaTime;
            foreach ((float time, string function) in clipEvents.ToArray())
                if (time >= from && time < clipTime && gameObject.activeInHierarchy)
                    EngineHost.SendToObject(gameObject, function);
        }
    }
}
