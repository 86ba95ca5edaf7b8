/*
 * Contact statuses with fixed integer codes; FRESH, at 56, is above every other member, so numeric
 * order differs from listed order.
 */
namespace LorleRix.Enums
{
    public enum ContactStatus
    {
        FRESH = 56,
        HOT = 48,
        COLD = 49,
        NEGATIVE = 50,
        LEAD = 51,
        QUALIFIED_LEAD = 52,
        DISQUALIFIED_LEAD = 53,
        ACCEPTED_LEAD = 54,
        REJECTED_LEAD = 55
    }
}
