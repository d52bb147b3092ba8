// Stand-in of the Unity engine's UI image, sprites, materials, renderers and script attributes: a plain
// replacement, not the engine's code. Nothing is drawn; what a player would see change is printed.
using System;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material material;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        private Sprite shown;
        private float fill = 1;

        public Sprite sprite
        {
            get => shown;
            set
            {
                if (shown != value)
                {
                    Engine.Show(name + " shows " + value?.name);
                }
                shown = value;
            }
        }

        public float fillAmount
        {
            get => fill;
            set
            {
                if (fill != value)
                {
                    Engine.Show(name + " filled to " + value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
                }
                fill = value;
            }
        }
    }
}

namespace UnityEngine.Rendering.VirtualTexturing
{
    // The namespace is empty of anything the scripts use; a namespace needs a type to exist.
    internal static class Placeholder
    {
    }
}
