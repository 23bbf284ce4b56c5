/*
 * Reads and adjusts a cable renderer's fields by reflection: GetFields picks the fields named in a
 * filter, roughly in filter order, and IncreaseValue steps one such field up or down within
 * bounds.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BRANOVIK.PixelCableRenderer.Demo
{
    public static class CableRendererReflectionHelper
    {
        public static FieldInfo[] GetFields<T>(T type, string[] namesFilter) where T : CableRenderer
        {
            FieldInfo[] allFields = type.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            List<FieldInfo> unsortedFields = new List<FieldInfo>();
            List<string> filter = new List<string>(namesFilter);

            foreach (FieldInfo field in allFields)
            {
                if (filter.IndexOf(field.Name) >= 0)
                {
                    // A match goes in at its filter position when the list is already that long,
                    // otherwise it is appended; e.g. filter {a,b,c} with fields met as c,a,b gives
                    // [c], then [a,c], then [a,b,c].
                    if (filter.IndexOf(field.Name) < unsortedFields.Count)
                    {
                        unsortedFields.Insert(filter.IndexOf(field.Name), field);
                    }
                    else
                    {
                        unsortedFields.Add(field);
                    }
                }
            }

            return unsortedFields.ToArray();
        }

        public static void IncreaseValue<T>(FieldInfo field, T cableRenderer, float delta, float minValue = 0f, float maxValue = 1f, bool decrease = false) where T : CableRenderer
        {
            float dir = decrease ? -1 : 1;
            object value = field.GetValue(cableRenderer);
            object clampVal = null;

            if (value is float)
            {
                clampVal = Mathf.Clamp((float)value + delta * dir, minValue, maxValue);
            }
            else if (value is int)
            {
                // Ints move by at least 1, so delta 0.2 still takes 3 to 4 (or 2 when decreasing);
                // the clamped float is then truncated back to int.
                clampVal = (int)Mathf.Clamp((int)value + Mathf.Max(1, delta) * dir, minValue, maxValue);
            }
            else if (value is bool)
            {
                // Bools ignore delta and bounds and just flip.
                clampVal = !((bool)value);
            }

            field.SetValue(cableRenderer, clampVal);
        }
    }
}
