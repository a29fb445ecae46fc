/*
 * Two-state switch; Off takes value 0, making it the default.
 */
namespace TicketProcessing;

internal enum ToggleState
{
    Off,
    
    On
}
