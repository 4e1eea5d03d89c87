using track.infrastructure.data;

namespace DataLayer
{
    /// <summary>The SQL queries of the service and the portal, split by area over the DbMethods.*.cs files.</summary>
    public partial class DbMethods
    {
        private readonly Db db;

        public DbMethods(string connectionString)
        {
            db = new Db(connectionString);
        }
    }
}
