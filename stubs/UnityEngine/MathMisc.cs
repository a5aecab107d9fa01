// Stand-in for the Unity engine (UnityEngine math types), written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Unlike Unity's Random, which can be seeded with InitState or restored through its state
        /// property, this one is seeded by System.Random's default constructor and cannot be
        /// reseeded, so its sequences are not repeatable between runs.
        /// </summary>
        static System.Random s_Rng = new System.Random();
        static readonly object s_Lock = new object();

        // Uniform in [0, 1], both ends included.
        public static float value
        {
            get
            {
                lock (s_Lock) return s_Rng.Next(0, 16777217) / 16777216f;
            }
        }

        // Max is exclusive; min == max gives min.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            lock (s_Lock)
            {
                if (min < max) return (int)(min + (long)(s_Rng.NextDouble() * ((long)max - min)));
                // Reversed bounds: a value in (max, min].
                return (int)(min - (long)(s_Rng.NextDouble() * ((long)min - max)));
            }
        }

        // Both ends included.
        public static float Range(float min, float max)
        {
            float t = value;
            float f = min + (max - min) * t;
            float lo = Math.Min(min, max), hi = Math.Max(min, max);
            return f < lo ? lo : (f > hi ? hi : f);
        }

        // Uniform point in the unit disc.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double radius, angle;
                lock (s_Lock)
                {
                    radius = Math.Sqrt(s_Rng.NextDouble());
                    angle = s_Rng.NextDouble() * 2.0 * Math.PI;
                }
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }

    [Serializable]
    public struct Keyframe
    {
        float m_Time;
        float m_Value;
        float m_InTangent;
        float m_OutTangent;

        public Keyframe(float time, float value)
        {
            m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
    }

    // Evaluates linearly between keys and clamps outside them (tangents are kept but not used).
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Keys;

        public AnimationCurve() { m_Keys = new Keyframe[0]; }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set
            {
                m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                SortKeys();
            }
        }

        public int length { get { return m_Keys.Length; } }

        public Keyframe this[int index] { get { return m_Keys[index]; } }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

        public int AddKey(Keyframe key)
        {
            for (int i = 0; i < m_Keys.Length; i++)
                if (m_Keys[i].time == key.time) return -1;
            List<Keyframe> list = new List<Keyframe>(m_Keys);
            list.Add(key);
            m_Keys = list.ToArray();
            SortKeys();
            return Array.IndexOf(m_Keys, key);
        }

        void SortKeys()
        {
            // Stable sort by time.
            Keyframe[] sorted = m_Keys;
            for (int i = 1; i < sorted.Length; i++)
            {
                Keyframe k = sorted[i];
                int j = i - 1;
                while (j >= 0 && sorted[j].time > k.time) { sorted[j + 1] = sorted[j]; j--; }
                sorted[j + 1] = k;
            }
        }
    }

    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        // The layer table of the game's project settings: Unity's built-in layers, and the layers the
        // game names (Vehicle, Ground, Player, Player_Client) on the first user layers.
        static readonly string[] s_Names = CreateNames();

        static string[] CreateNames()
        {
            string[] names = new string[32];
            for (int i = 0; i < 32; i++) names[i] = "";
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "Vehicle";
            names[9] = "Ground";
            names[10] = "Player";
            names[11] = "Player_Client";
            return names;
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        // -1 for an unknown name, as Unity.
        public static int NameToLayer(string layerName)
        {
            // Names are looked up in the fixed table in this file, whereas Unity reads the
            // project's layer settings at run time, so a layer added there but not here gives -1.
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < s_Names.Length; i++)
                if (s_Names[i] == layerName) return i;
            return -1;
        }

    }
}
