// Stand-in for the Unity engine (RectTransform, Canvas, CanvasGroup, RectTransformUtility), written from the game's callers.
using System;

namespace UnityEngine
{
    // The pivot sits at the anchor reference point (inside the parent's rect) plus anchoredPosition;
    // the size is sizeDelta plus the anchors' share of the parent's size.
    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        Rect ParentRect() { var p = parent as RectTransform; return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f); }

        Vector2 AnchorReference()
        {
            var p = ParentRect();
            return p.min + Vector2.Scale(anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot), p.size);
        }

        public Rect rect
        {
            get
            {
                var size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, ParentRect().size);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference(); }
            set { var p = value + AnchorReference(); localPosition = new Vector3(p.x, p.y, localPosition.z); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                var d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                var d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool far = edge == Edge.Top || edge == Edge.Right;
            anchorMin[axis] = anchorMax[axis] = far ? 1f : 0f;
            sizeDelta[axis] = size;
            var p = anchoredPosition;
            p[axis] = far ? -inset - size * (1f - pivot[axis]) : inset + size * pivot[axis];
            anchoredPosition = p;
        }
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour { }

    public static class RectTransformUtility
    {
        // Headless: the screen is taken as the plane of an overlay canvas, so the camera plays no part.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
