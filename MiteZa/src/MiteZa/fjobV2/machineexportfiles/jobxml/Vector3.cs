/*
 * Mutable three-component float vector. The second constructor builds a new instance by assigning
 * a Vector32's X, Y and Z to its own fields.
 */
using System;

namespace MiteZa.fjobV2.machineexportfiles.jobxml
{
    [Serializable]
    public sealed class Vector3
    {
        private float _x;
        private float _y;

        private float _z;
        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        public Vector3(Vector32 offset)
        {
            X = offset.X;
            Y = offset.Y;
            Z = offset.Z;
        }
        public float X { get => _x; set => _x = value; }
        public float Y { get => _y; set => _y = value; }
        public float Z { get => _z; set => _z = value; }
    }
}
