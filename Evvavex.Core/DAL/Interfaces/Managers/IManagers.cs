/*
 * Contracts for the managers that read and write campaigns and DNC entries in a local database
 * named by its connection string.
 */
using System.Linq;
using Evvavex.Core.Domain;

namespace Evvavex.Core.DAL.Interfaces.Managers
{
    public interface ICampaignManager
    {
        void SaveAll(string connectionString, IQueryable<campaign> campaigns);
        campaign GetByCampaignId(string connectionString, string campUID);
    }

    public interface IDncManager
    {
        IQueryable<dnc> GetAll(string connectionString, string campUID);
    }
}
