/*
 * Vectors, quaternions and colours are written through Join and read through ParseFloats. On an
 * empty string, a wrong count or any part that fails to parse, the readers fall back to a zero
 * vector, the identity quaternion or transparent black. Int lists use their own pair of methods:
 * the reader skips each unparsable part and keeps the rest.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SpaceCraft
{
    // Writes and reads back the strings stored in the save files: numbers separated by commas, invariant culture,
    // each float written in its shortest form that reads back to the same value.
    public static class DataTreatments
    {
        /// <summary>
        /// Writers and readers share this character, so strings written with one separator do not
        /// split with another.
        /// </summary>
        private const char Separator = ',';

        public static string Vector3ToString(Vector3 vector)
        {
            return Join(vector.x, vector.y, vector.z);
        }

        public static Vector3 StringToVector3(string text)
        {
            float[] values = ParseFloats(text, 3);
            // "1.5,2,-3" gives (1.5, 2, -3), while "1,2" gives Vector3.zero.
            return values == null ? Vector3.zero : new Vector3(values[0], values[1], values[2]);
        }

        public static string QuaternionToString(Quaternion quaternion)
        {
            return Join(quaternion.x, quaternion.y, quaternion.z, quaternion.w);
        }

        public static Quaternion StringToQuaternion(string text)
        {
            float[] values = ParseFloats(text, 4);
            // The four values are used as read, without normalising.
            return values == null ? Quaternion.identity : new Quaternion(values[0], values[1], values[2], values[3]);
        }

        public static string ColorToString(Color color)
        {
            return Join(color.r, color.g, color.b, color.a);
        }

        // An empty string gives a fully transparent black: the "no colour set" value of world objects.
        public static Color StringToColor(string text)
        {
            float[] values = ParseFloats(text, 4);
            return values == null ? new Color(0, 0, 0, 0) : new Color(values[0], values[1], values[2], values[3]);
        }

        public static string IntListToString(List<int> list)
        {
            if (list == null)
            {
                // A null list is written as "", which StringToIntList reads back as an empty list,
                // so null and empty lists both come back empty.
                return "";
            }
            List<string> parts = new List<string>(list.Count);
            foreach (int value in list)
            {
                parts.Add(value.ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(Separator.ToString(), parts);
        }

        public static List<int> StringToIntList(string text)
        {
            List<int> list = new List<int>();
            if (string.IsNullOrEmpty(text))
            {
                return list;
            }
            foreach (string part in text.Split(Separator))
            {
                // A part that fails to parse is dropped, not rejected, so "3, x,5" gives [3, 5]
                // and a trailing comma adds nothing.
                if (int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
                {
                    list.Add(value);
                }
            }
            return list;
        }

        private static string Join(params float[] values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // "R" writes a form that parses back to the same float. The invariant culture
                // keeps '.' as the decimal point, because a comma decimal point would collide with
                // Separator.
                parts[i] = values[i].ToString("R", CultureInfo.InvariantCulture);
            }
            return string.Join(Separator.ToString(), parts);
        }

        // The values, or null when the text is empty or does not hold the expected count of numbers.
        private static float[] ParseFloats(string text, int count)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            string[] parts = text.Split(Separator);
            // The count must match exactly, so "1,2,3,4" is rejected for a Vector3, and so is a
            // trailing comma because it adds an empty part.
            if (parts.Length != count)
            {
                return null;
            }
            float[] values = new float[count];
            for (int i = 0; i < count; i++)
            {
                // The result is parsed straight into the array, and a single failed part discards
                // the whole value.
                if (!float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                {
                    return null;
                }
            }
            return values;
        }
    }
}
