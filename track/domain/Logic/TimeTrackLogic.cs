using DataLayer;
using track.framework;
using track.application;

namespace track.domain.Logic
{
    /// <summary>What a portal session works with: the logic, the SQL methods and the licence.</summary>
    public class TimeTrackLogic
    {
        public TimeTrackLogic(string connectionString)
        {
            Logic = new ApplicationLogic(connectionString, "");
            DbMethods = new DbMethods(connectionString);
        }

        public ApplicationLogic Logic { get; }
        public DbMethods DbMethods { get; }
        public Licence fLicence { get; } = new Licence();

        public bool IsCloud() => Logic.UseCloud;
    }
}
