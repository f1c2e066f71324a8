// Replacement for NGUI (outside UI library that can't be had here): NGUITools and NGUIMath helpers (lookups, layers, colliders, widget bounds).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    /// <summary>Volume for UI sounds; nothing is heard here, the value is only kept.</summary>
    public static float soundVolume = 1f;

    /// <summary>The component of type T already on the object, never adding one (placeholders add on GetComponent).</summary>
    public static T Peek<T>(GameObject go) where T : Component
    {
        if (go == null)
            return null;
        T[] found = go.GetComponents<T>();
        return found.Length > 0 ? found[0] : null;
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i)
            SetLayer(t.GetChild(i).gameObject, layer);
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
            return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = Peek<T>(t.gameObject);
            if (comp != null)
                return comp;
        }
        return null;
    }

    public static T[] FindActive<T>() where T : Component
    {
        return Object.FindObjectsOfType(typeof(T)) as T[];
    }

    /// <summary>The first camera that draws the given layer, else the main camera.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
        {
            if ((cam.cullingMask & mask) != 0)
                return cam;
        }
        return Camera.main;
    }

    /// <summary>Adds (or updates) a box collider that covers the object's widgets.</summary>
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        if (go == null)
            return null;
        BoxCollider box = Peek<BoxCollider>(go);
        if (box == null)
            box = go.AddComponent<BoxCollider>();
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
        return box;
    }
}

public static class NGUIMath
{
    /// <summary>Frame-rate independent approach of a spring: the share of the way to cover this frame.</summary>
    internal static float SpringFactor(float strength, float deltaTime)
    {
        float f = 1f - (float)System.Math.Exp(-strength * deltaTime);
        return Mathf.Clamp01(f);
    }

    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        return Measure(trans, null);
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform root)
    {
        return CalculateRelativeWidgetBounds(root, root);
    }

    /// <summary>Bounds of the active widgets under child, in root's local space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
    {
        return Measure(child, root);
    }

    // Corners of every enabled widget under trans, in space's local space (world space when null).
    static Bounds Measure(Transform trans, Transform space)
    {
        var b = new Bounds(Vector3.zero, Vector3.zero);
        if (trans == null)
            return b;
        bool any = false;
        foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled)
                continue;
            Vector2 size = w.relativeSize;
            Vector2 offset = w.pivotOffset;
            float left = -offset.x * size.x;
            float top = offset.y * size.y;
            Transform wt = w.cachedTransform;
            Vector3[] corners =
            {
                new Vector3(left, top, 0f),
                new Vector3(left + size.x, top, 0f),
                new Vector3(left, top - size.y, 0f),
                new Vector3(left + size.x, top - size.y, 0f),
            };
            foreach (Vector3 c in corners)
            {
                Vector3 p = wt.TransformPoint(c);
                if (space != null)
                    p = space.InverseTransformPoint(p);
                if (!any)
                {
                    b = new Bounds(p, Vector3.zero);
                    any = true;
                }
                else
                {
                    b.Encapsulate(p);
                }
            }
        }
        return b;
    }
}
