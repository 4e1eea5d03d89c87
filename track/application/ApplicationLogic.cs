using System.Linq;
using track.application.Logic;
using track.application.Services;
using track.domain.Entities;
using track.domain.Repositories;
using track.infrastructure.data;

namespace track.application
{
    /// <summary>
    /// The application's logic for one client's database: the CRUD service, the cached auxiliary
    /// tables, the parameters, the engine (Core) and the signed-in user's details. An empty client
    /// id is the local database; any other is a cloud account.
    /// </summary>
    public class ApplicationLogic
    {
        public ApplicationLogic(string connectionString, string clientId)
        {
            ClientId = clientId ?? "";
            Db = new Db(connectionString);
            CrudService = new CrudService(Db);
            AuxiliarTables = new AuxiliarTables(CrudService);
            Core = new Core(this);
            AbsenceRepository = new AbsenceRepository(Db);
            LoadParameters(ClientId);
        }

        public string ClientId { get; }
        public bool UseCloud => ClientId != "";
        public Db Db { get; }
        public CrudService CrudService { get; }
        public AuxiliarTables AuxiliarTables { get; }
        public Parameters Parameters { get; } = new Parameters();
        public Core Core { get; }
        public AbsenceRepository AbsenceRepository { get; }
        public EmployeeDetails EmployeeDetails { get; set; } = new EmployeeDetails();

        /// <summary>Reads the parameters row again; a database without one keeps the defaults.</summary>
        public void LoadParameters(string clientId)
        {
            Parameters.ParametersDto = CrudService.GetAll<ParametersDto>().FirstOrDefault() ?? new ParametersDto();
        }
    }

    public class Parameters
    {
        public ParametersDto ParametersDto { get; set; } = new ParametersDto();
    }
}
