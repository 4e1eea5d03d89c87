using track.application.Services;
using track.infrastructure.data;

namespace track.application.Logic
{
    /// <summary>
    /// The engine: analyses movements, recalculates days and keeps the derived tables. Its
    /// methods are split by area over the Core.*.cs files.
    /// </summary>
    public partial class Core
    {
        private readonly ApplicationLogic logic;
        private readonly Db db;
        private readonly CrudService crud;

        public Core(ApplicationLogic logic)
        {
            this.logic = logic;
            db = logic.Db;
            crud = logic.CrudService;
        }
    }
}
