// Stand-in for the Unity engine (UnityEngine.UI graphics: Graphic, Text, Image, RawImage), written from the game's callers.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Nothing is drawn headless: the dirty marks and the mesh hooks are there for subclasses to override.
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        float fill = 1f;
        public Sprite sprite;
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class VertexHelper
    {
        public void Clear() { }
    }
}
