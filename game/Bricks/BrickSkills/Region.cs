/*
 * Serializable rectangle on the ground plane, centred on Position with half-extents Size, against
 * which skill areas test brick positions.
 */
namespace Welvalin.Bricks.BrickSkills
{
    using UnityEngine;
    using Welvalin.Shared.Scripts.Helpers;

    [System.Serializable]
    public struct Region
    {
        public Vector3 Position;
        public Vector2 Size;

        /// <summary>
        /// Size holds half-widths: Size.x extends along x and Size.y along world z, since the field
        /// lies on the x-z plane. Example: Position.x 2 and Size.x 1.5 give Left 0.5 and Right 3.5.
        /// </summary>
        public float Left
        {
            get
            {
                return this.Position.x - this.Size.x;
            }
        }

        public float Right
        {
            get
            {
                return this.Position.x + this.Size.x;
            }
        }

        public float Top
        {
            get
            {
                return this.Position.z + this.Size.y;
            }
        }

        public float Bottom
        {
            get
            {
                return this.Position.z - this.Size.y;
            }
        }

        /// <summary>
        /// Writes only Position and Size, because the edges are derived from them.
        /// </summary>
        public JSONObject ToJson()
        {
            JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);

            jsonObject.AddField("Position", JsonHelper.ToJson(Position));
            jsonObject.AddField("Size", JsonHelper.ToJson(Size));

            return jsonObject;
        }
    }
}
