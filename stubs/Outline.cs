// Stand-in of the Outline effect component: a plain replacement, not its code. An enabled Outline on an
// active object is what the screen shows as outlined (see Engine.Frame).
using UnityEngine;

public class Outline : MonoBehaviour
{
    public enum Mode
    {
        OutlineAll
    }

    public Mode OutlineMode { get; set; }
    public Color OutlineColor { get; set; }
    public float OutlineWidth { get; set; }
}
