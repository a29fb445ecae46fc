/*
 * Six integer constants whose names repeat their values, 1998 through 2003.
 */
namespace TicketProcessing;

internal static class StatusCodes
{
    internal const int Code1998 = 1998;
    internal const int Code1999 = 1999;
    internal const int Code2000 = 2000;
    internal const int Code2001 = 2001;
    internal const int Code2002 = 2002;
    internal const int Code2003 = 2003;
}
