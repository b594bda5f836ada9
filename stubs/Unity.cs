// Stand-in for Unity's engine and UI: plain types that keep what is set on them. Nothing is drawn.
using Il2CppInterop.Runtime.InteropTypes;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using UnityEngine.Events;

namespace UnityEngine
{
    public struct Vector2(float x,float y) { public float x=x,y=y; }

    public struct Vector3(float x,float y,float z)
    {
        public float x=x,y=y,z=z;
        public float sqrMagnitude => x*x+y*y+z*z;
        public static Vector3 operator -(Vector3 a,Vector3 b) => new(a.x-b.x,a.y-b.y,a.z-b.z);
    }

    public struct Color(float r,float g,float b,float a) { public float r=r,g=g,b=b,a=a; public static Color white => new(1f,1f,1f,1f); }
    public struct Rect(float x,float y,float width,float height) { public float x=x,y=y,width=width,height=height; }
    // Set by the host.
    public static class Time { public static float unscaledTime; public static int frameCount; }
    public static class Screen { public static int width,height; }
    public enum RenderMode { ScreenSpaceOverlay }

    public class Object : Il2CppObjectBase
    {
        public virtual string name { get; set; }
        // No scene is unloaded here.
        public static void DontDestroyOnLoad(Object target) {}
        /// <summary>
        /// Unity destroys children and components too, at frame end; here only this GameObject
        /// leaves Find's list, at once, and a component target does nothing.
        /// </summary>
        public static void Destroy(Object target) => GameObject.all.Remove(target as GameObject);
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all=[];
        readonly List<Component> components=[];
        public bool activeSelf { get; private set; }=true;
        public bool activeInHierarchy => activeSelf && transform.parent?.gameObject.activeInHierarchy!=false;
        // Every object carries a RectTransform, as a UI object does.
        public Transform transform { get; }
        public GameObject(string name) { this.name=name; transform=AddComponent<RectTransform>(); all.Add(this); }

        public T AddComponent<T>() where T : Component,new()
        {
            // Unity would run Awake and OnEnable on an added MonoBehaviour; nothing is called
            // here.
            T component=new() { gameObject=this };
            components.Add(component);
            return component;
        }

        public void SetActive(bool value) => activeSelf=value;
        /// <summary>
        /// Unity's Find also walks paths split by '/'; this matches the whole name only.
        /// </summary>
        public static GameObject Find(string name) => all.Find(item => item.name==name && item.activeInHierarchy);

        internal void collect<T>(List<T> found,bool include_inactive)
        {
            if(!activeSelf && !include_inactive)return;
            found.AddRange(components.OfType<T>());
            foreach(Transform child in transform.children)child.gameObject.collect(found,include_inactive);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name=value; }

        public Il2CppArrayBase<T> GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found=[];
            gameObject.collect(found,includeInactive);
            return new(found.ToArray());
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children=[];
        public Vector3 position,eulerAngles;
        public Transform parent { get; private set; }

        public void SetParent(Transform parent,bool worldPositionStays)
        {
            // worldPositionStays is ignored and position never follows the parent, unlike Unity's
            // Transform.
            this.parent?.children.Remove(this);
            (this.parent=parent)?.children.Add(this);
        }
    }

    public class RectTransform : Transform { public Vector2 anchorMin,anchorMax,pivot,anchoredPosition,sizeDelta; }
    public class Behaviour : Component { public bool enabled=true; public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy; }
    public class MonoBehaviour : Behaviour {}
    public class Canvas : Behaviour { public RenderMode renderMode; public int sortingOrder; public float scaleFactor; }
    public class Sprite : Object {}
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T value);
    public class UnityEvent { UnityAction calls; public void AddListener(UnityAction call) => calls+=call; public void Invoke() => calls?.Invoke(); }
    public class UnityEvent<T> { UnityAction<T> calls; public void AddListener(UnityAction<T> call) => calls+=call; public void Invoke(T value) => calls?.Invoke(value); }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public Color color=Color.white; public RectTransform rectTransform => (RectTransform)transform; }
    public class Image : Graphic { public Sprite sprite; }
    public class Text : Graphic { public string text; }
    public class RectMask2D : Behaviour {}
    public class Button : Behaviour { public readonly UnityEvent onClick=new(); }

    // As in Unity, setting a control's value raises onValueChanged when the value changes.
    public class Toggle : Behaviour
    {
        bool on;
        public readonly UnityEvent<bool> onValueChanged=new();
        public bool isOn { get => on; set { if(on!=value)onValueChanged.Invoke(on=value); } }
    }

    public class Slider : Behaviour
    {
        float current;
        public float minValue,maxValue;
        public readonly UnityEvent<float> onValueChanged=new();
        /// <summary>
        /// Unity clamps value into minValue to maxValue first, with defaults 0 and 1; here it is
        /// stored unclamped.
        /// </summary>
        public float value { get => current; set { if(current!=value)onValueChanged.Invoke(current=value); } }
    }
}

namespace UnityEngine.SceneManagement
{
    // Main names this namespace; the loader, not the mod, reports scene loads, so nothing here is called.
    public static class SceneManager {}
}
