/*
 * Three-way direction whose values are the signs -1, 0 and +1.
 */
namespace App.Factories;

internal enum Direction
{
    Backward = -1,
    Neutral = 0,
    Forward = 1
}
