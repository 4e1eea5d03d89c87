using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.domain.Entities;

namespace track.domain.Repositories
{
    public partial class AbsenceRepository
    {
        /// <summary>The employees' absences that start between the two dates, with their reasons and justification counts.</summary>
        public List<AbsenceWithReasonDto> GetAbsencesWithReasonListDto(List<Guid> idsEmployees, DateTime startDate, DateTime endDate)
        {
            DataTable table = db.Query("SELECT a.*, r.code, r.name, (SELECT count(*) FROM justificationFiles j WHERE j.idAbsences = a.idAbsences) AS justificationsCount"
                + " FROM absences a JOIN reasons r ON r.idReasons = a.reason WHERE a.idEmployees = ANY(@p0) AND a.startDate BETWEEN @p1 AND @p2 ORDER BY a.startDate",
                idsEmployees.ToArray(), startDate, endDate);
            return table.Rows.Cast<DataRow>().Select(row =>
            {
                var absence = new AbsenceDto
                {
                    IdAbsences = (Guid)row["idAbsences"], IdEmployees = (Guid)row["idEmployees"], Reason = (Guid)row["reason"],
                    StartDate = (DateTime)row["startDate"], EndDate = (DateTime)row["endDate"], Hours = (double)row["hours"],
                    Comments = row["comments"] as string, SetBySoftware = (bool)row["setBySoftware"], Approved = (bool)row["approved"]
                };
                var reason = new ReasonDto { IdReasons = absence.Reason, Code = row["code"] as string, Name = row["name"] as string };
                return new AbsenceWithReasonDto
                {
                    IdAbsences = absence.IdAbsences, IdReasons = reason.IdReasons, IdEmployee = absence.IdEmployees, StartDate = absence.StartDate,
                    ReasonName = reason.Name, JustificationsCount = Convert.ToInt32(row["justificationsCount"]), Absence = absence, Reason = reason
                };
            }).ToList();
        }
    }
}
