// Stand-in for Unity's UnityEngine.Rect (2D rectangle: position and size).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public override string ToString()
        {
            var c = CultureInfo.InvariantCulture;
            // Unity prints "(x:…, y:…, width:…, height:…)" instead.
            return width.ToString("F2", c) + " by " + height.ToString("F2", c) + " at " + x.ToString("F2", c) + ", " + y.ToString("F2", c);
        }
    }
}
