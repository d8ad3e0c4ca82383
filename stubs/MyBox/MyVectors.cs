// Stand-in for the MyBox package: the vector conversions the game calls.
using UnityEngine;

namespace MyBox
{
    public static class MyVectors
    {
        public static Vector3 ToVector3(this Vector2 vector) => new Vector3(vector.x, vector.y, 0);

        public static Vector2 ToVector2(this Vector2Int vector) => new Vector2(vector.x, vector.y);
    }
}
