/*
 * Rotates a 2D vector counterclockwise by degrees, converted to radians with the π/180 factor.
 */
namespace App.AssetPaths
{
	internal static
    
    class VectorExtensions
	{
		internal static UnityEngine.Vector2 Rotate (this UnityEngine.Vector2 vector, float degrees)
		{
			float radians = degrees * 0.017453292f;
			float cos = UnityEngine.Mathf.Cos (radians);
			float sin = UnityEngine.Mathf.Sin (radians);
			// (1,0) rotated by 90 gives about (0,1).
			float x = vector.x * cos - vector.y * sin;
			float y = vector.x * sin + vector.y * cos;
			return new UnityEngine.Vector2 (x, y);
		}
	}
}
