/*
 * Declares an empty Constants class in the LorleRix.Helpers namespace.
 */
using System.Collections.Concurrent;

namespace LorleRix.Helpers
{
    public class Constants
    {

    }
}
