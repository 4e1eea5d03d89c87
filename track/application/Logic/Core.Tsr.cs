using System;
using track.domain.Entities;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>Writes one line of the system audit, in the four languages.</summary>
        public void addSystemAudit(Guid idSystemAuditType, string messagePT, string messageEN, string messageFR, string messageES, string idUser, string application)
        {
            db.Execute("INSERT INTO systemAudit (idSystemAudit, idSystemAuditType, date, messagePT, messageEN, messageFR, messageES, idUser, application) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                Guid.NewGuid(), idSystemAuditType, DateTime.Now, messagePT, messageEN, messageFR, messageES, Guid.Parse(idUser), application);
        }

        /// <summary>Adds a profile of that name and returns it; the profiles table keeps only the name, so the other arguments change nothing.</summary>
        public ProfileDto AddProfileDto(string name, string description, string code, string abbreviation, bool enabled, bool availableToAllDepartments)
        {
            var profile = new ProfileDto { Name = name };
            crud.Add(profile);
            return profile;
        }
    }
}
