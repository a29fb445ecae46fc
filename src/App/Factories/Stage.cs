/*
 * Five stages with ascending values from Start (0) to Close (4).
 */
namespace App.Factories;

internal enum Stage
{
    Start = 0,
    Prepare = 1,
    Process = 2,
    Finish = 3,
    Close = 4
}
