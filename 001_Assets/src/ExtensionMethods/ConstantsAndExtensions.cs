/*
 * Small extension helpers: splitting lists into chunks and checking indices, parsing delimited
 * text into integers, joining arrays into text, reading and blending the columns of a Unity 4x4
 * matrix, and per-component vector and quaternion arithmetic. Each method is static and stands
 * alone, and none of them shares state with another.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ExtensionMethods
{
    // Extension methods. Function names are self descriptive.
    public static class ListExtension
    {
        /// <summary>
        /// Splits source into consecutive sub-lists of chunkSize items, and the last one holds
        /// whatever remains. For 7 items and chunkSize 3, the loop takes the ranges (0,3), (3,3)
        /// and (6,1). Each chunk is a new list from GetRange, so changing a chunk leaves source
        /// untouched.
        /// </summary>
        public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize)
        {
            var result = new List<List<T>>();

            for (int i = 0; i < source.Count; i += chunkSize)
                result.Add(source.GetRange(i, System.Math.Min(chunkSize, source.Count - i)));

            return result;
        }

        public static bool IsInRange<T>(this List<T> source, int index)
        {
            return index >= 0 && index < source.Count;
        }
    }

    public static class StringExtension
    {
        public static int[] ToIntArray(this string curString, string delimiter)
        {
            if (string.IsNullOrEmpty(curString)) return new int[] { };

            List<int> result = new List<int>();
            // All spaces are removed before splitting, so " 1, 2 " parses the same as "1,2". Each
            // character of delimiter is a separator on its own, and a null or empty delimiter
            // means a comma.
            curString = curString.Replace(" ", string.Empty);
            char[] separators = string.IsNullOrEmpty(delimiter) ? new char[] { ',' } : delimiter.ToCharArray();
            string[] splitResult = curString.Split(separators, System.StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < splitResult.Length; i++)
            {
                int parseResult = 0;
                // Entries that are not integers are dropped and the call carries on: "4,a,5" gives
                // {4, 5}.
                if (!int.TryParse(splitResult[i], out parseResult)) continue;
                result.Add(parseResult);
            }

            return result.ToArray();
        }
    }

    public static class ArrayExtension
    {
        /// <summary>
        /// Returns null for a null array and an empty string for an empty one. Otherwise the
        /// delimiter goes only between elements, so {1,2,3} with "-" gives "1-2-3".
        /// </summary>
        public static string ToStringNonLinq<T>(this T[] array, string delimiter)
        {
            if (array != null)
            {
                if (array.Length > 0)
                {
                    var s = new System.Text.StringBuilder();
                    s.Append(array[0]);
                    for (int i = 1; i < array.Length; i++)
                    {
                        s.Append(delimiter);
                        s.Append(array[i]);
                    }
                    return s.ToString();
                }
                return string.Empty;
            }

            return null;
        }
    }

    public static class MatrixExtension
    {
        /// <summary>
        /// GetColumn returns a Vector4, and the conversion to Vector3 drops its fourth component.
        /// Columns 0 to 2 hold the matrix's axes and column 3 holds its translation.
        /// </summary>
        public static Vector3 Tangent(this Matrix4x4 m) {
            return m.GetColumn(0);
        }

        public static Vector3 Normal(this Matrix4x4 m) {
            return m.GetColumn(1);
        }

        public static Vector3 Binormal(this Matrix4x4 m) {
            return m.GetColumn(2);
        }   
         
        public static Vector3 Point(this Matrix4x4 m) {
            return m.GetColumn(3);
        }

        public static void DebugDraw(this Matrix4x4 m, float size = 1f, float duration = 0f, bool depthTest = true) {
            //red
            Debug.DrawRay(Point(m), Tangent(m) * size, Color.red, duration, depthTest);
            //green
            Debug.DrawRay(Point(m), Normal(m) * size, Color.green, duration, depthTest);
            //blue
            Debug.DrawRay(Point(m), Binormal(m) * size, Color.blue, duration, depthTest);
        }

        public static Matrix4x4 Lerp(this Matrix4x4 m, Matrix4x4 n, float t)
        {
            Matrix4x4 result = Matrix4x4.zero;

            // Blends all 16 entries one by one through the matrix indexer. A t of 0 gives m, 1
            // gives n, and 0.25 gives 0.75·m + 0.25·n. t is not clamped.
            for (int i = 0; i < 16; i++)
            {
                result[i] = (n[i] * t) + (m[i] * (1 - t));
            }

            return result;
        }
    }

    public static class Vector3Extension
    {
        public static Vector3 Mul(this Vector3 a, Vector3 b) {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static Quaternion Quaternion(this Vector3 a) {
            return new Quaternion(Mathf.Sin(a.x), Mathf.Sin(a.y), Mathf.Sin(a.z), Mathf.Cos(a.magnitude));
        }
    }

    public static class QuaternionExtension
    {
        public static void Normalize(this ref Quaternion m)
        {
            float mAbs = Mathf.Sqrt((m.x * m.x) + (m.y * m.y) + (m.z * m.z) + (m.w * m.w));
            m.x = m.x / mAbs;
            m.y = m.y / mAbs;
            m.z = m.z / mAbs;
            m.w = m.w / mAbs;
        }

        public static Vector3 AngularMomentum(this Quaternion m) {
            return new Vector3(Mathf.Asin(m.x), Mathf.Asin(m.y), Mathf.Asin(m.z));
        }
    }
}
