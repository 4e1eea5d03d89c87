using track.application;

namespace track.composition
{
    /// <summary>Builds the application logic for one client's database.</summary>
    public static class LogicFactory
    {
        public static ApplicationLogic Create(string connectionString, string clientId)
        {
            return new ApplicationLogic(connectionString, clientId);
        }
    }
}
