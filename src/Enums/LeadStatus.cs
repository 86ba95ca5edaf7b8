/*
 * Lead statuses numbered consecutively from 0, so each value equals its position in the list.
 */
namespace LorleRix.Enums
{
    public enum LeadStatus
    {
        Fresh = 0,
        New = 1,
        Hot = 2,
        Cold = 3,
        Negative = 4,
        Scheduled = 5,
        Rescheduled = 6,
        MeetingDone = 7,
        Qualified = 8,
        Disqualified = 9,
        NoShow = 10,
        Accepted = 11,
        Approved = 12,
        Rejected = 13,
        ToBeSchedule = 14,
        Ignore = 15,
        UnderDisPute = 16,
        DisputeResolved = 17,

        /// <summary>
        /// None takes the last value, 18, not 0, so a default-initialized LeadStatus is Fresh
        /// rather than None.
        /// </summary>
        None=18
    }
}
