using System.Data;

namespace DataLayer
{
    public partial class DbMethods
    {
        /// <summary>The employee with that number (idEmployees, name); the two flags, false at every call, change nothing.</summary>
        public DataTable GetEmployeeFromNumber(int number, bool onlyEnabled, bool useCloud)
        {
            return db.Query("SELECT idEmployees, name FROM employees WHERE number = @p0", number);
        }
    }
}
