using track.infrastructure.data;

namespace track.domain.Repositories
{
    /// <summary>Reads absences joined with what they link to.</summary>
    public partial class AbsenceRepository
    {
        private readonly Db db;

        public AbsenceRepository(Db db)
        {
            this.db = db;
        }
    }
}
