/*
 * Pairs a lead's email address with a status from Enums.LeadStatus.
 */
namespace LorleRix.Model
{
    public class Lead
    {
        public string Email { get; set; }
        public Enums.LeadStatus Status { get; set; }
    }
}
