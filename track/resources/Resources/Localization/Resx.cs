namespace track.resources.Resources.Localization
{
    /// <summary>The portal's texts, in English; each page's own are in Resx.{Area}.cs.</summary>
    public static partial class Resx
    {
        /// <summary>
        /// Names here share one class with every Resx.{Area}.cs file, so a new name must not clash
        /// with theirs.
        /// </summary>
        public static string New => "New";
        public static string Absences => "Absences";
        public static string JustifyHolidays => "Justify holidays";
        public static string PleaseSelectAtLeastOneLine => "Please select at least one line.";
        public static string AbsenceSuccessFullyConverted => "Absence successfully converted.";
        public static string ErrorDeletingAbsence => "Error deleting the absence.";
        /// <summary>
        /// Keep this text one full sentence, since it is shown as it stands.
        /// </summary>
        public static string CannotSelectMoreDaysThanTheDaysYouHaveAvailable => "You cannot select more days than the days you have available.";
        public static string CanOnlyConvertFulldayAbsences => "You can only convert full-day absences.";
        public static string AbsenceHasBeenDeletedSuccessfully => "The absence has been deleted successfully.";
    }
}
