// Stand-in for the Unity host: lights as plain data.
// Component state sits in private fields named like their properties, so listing a component's
// fields by reflection shows no more than its properties (the host keeps this state natively).
namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        private LightType Type = LightType.Point;
        public LightType type { get => Type; set => Type = value; }

        private Color Color = Color.white;
        public Color color { get => Color; set => Color = value; }

        private float Intensity = 1f;
        public float intensity { get => Intensity; set => Intensity = value; }

        private float Range = 10f;
        public float range { get => Range; set => Range = value; }

        private LightShadows Shadows = LightShadows.None;
        public LightShadows shadows { get => Shadows; set => Shadows = value; }
    }
}
