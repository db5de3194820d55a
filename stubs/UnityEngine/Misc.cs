// Stand-in for the rest of Unity that the scripts touch: navigation, camera, audio, gizmos,
// inspector attributes, UI and pointer events.
using System;
using System.Linq;

namespace UnityEngine.AI
{
    /// <summary>Moves its transform straight toward the destination at speed, stopping at stoppingDistance.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public Vector3 velocity;
        Vector3? destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        internal override void OnLive() => velocity = Vector3.zero;

        internal void Move()
        {
            if (destination == null || Time.deltaTime <= 0) return;
            Vector3 toTarget = destination.Value - transform.position;
            float step = Math.Min(speed * Time.deltaTime, Math.Max(0, toTarget.magnitude - stoppingDistance));
            Vector3 move = toTarget.normalized * step;
            transform.position += move;
            velocity = move / Time.deltaTime;
        }
    }
}

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main => Engine.SceneObjects()
            .Where(go => go.activeInHierarchy && go.CompareTag("MainCamera"))
            .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>Editor drawing: nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public class HideInInspector : Attribute { }

    /// <summary>AddComponent adds the required component first when the object lacks it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount = 1;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    /// <summary>For the host: hands a touch's press and release to the handlers on the object.</summary>
    public static class EventSystem
    {
        public static void PointerDown(GameObject target)
        {
            foreach (IPointerDownHandler handler in target.components.OfType<IPointerDownHandler>().ToList())
                handler.OnPointerDown(new PointerEventData());
        }

        public static void PointerUp(GameObject target)
        {
            foreach (IPointerUpHandler handler in target.components.OfType<IPointerUpHandler>().ToList())
                handler.OnPointerUp(new PointerEventData());
        }
    }
}
