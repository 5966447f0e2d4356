// Plain stand-in for the Unity engine's renderer, audio, UI, text and UI events: placeholders
// that keep the state the scripts set, so a host can show it. Nothing is drawn or heard.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Behaviour { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>A blank sprite: a name and a size.</summary>
    public sealed class Sprite : Object
    {
        public Sprite(string name, float width, float height)
        {
            this.name = name;
            bounds = new Bounds { size = new Vector3(width, height, 0) };
        }

        public Bounds bounds { get; }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera of the scene tagged MainCamera.</summary>
        public static Camera main => Engine.Objects.Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>The state last played.</summary>
        public string stateName { get; private set; }

        public void Play(string stateName) => this.stateName = stateName;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>A blank clip with a name.</summary>
    public sealed class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Stays true until Stop in this stub, unlike Unity, where isPlaying turns false once
            // the clip ends.
            isPlaying = true;
            Engine.PlaySound(clip);
        }

        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => Engine.PlaySound(clip);
        /// <summary>
        /// The position is ignored in this stub, unlike Unity, which plays the clip from a
        /// temporary source placed there.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Engine.PlaySound(clip);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.UI
{
    public sealed class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public sealed class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler
    {
        void OnDeselect(BaseEventData eventData);
    }
}
