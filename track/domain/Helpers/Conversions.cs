using System;

namespace track.domain.Helpers
{
    public static class Conversions
    {
        public static Guid GetGuid(object value) => Guid.TryParse(value?.ToString(), out Guid id) ? id : Guid.Empty;
    }

    public static class Extensions
    {
        /// <summary>The reason of the absences the system sets for a missing day (fixed row of reasons).</summary>
        public static readonly Guid idReasonSystemFault = new Guid("00000000-0000-0000-0003-000000000001");

        public static int GetInt(this object value) => Convert.ToInt32(value);

        public static bool IsSystemFault(this Guid idReason) => idReason == idReasonSystemFault;
    }
}
