namespace track.resources.Resources.Localization
{
    /// <summary>The Unikpeople export page's texts.</summary>
    public static partial class Resx
    {
        /// <summary>
        /// Resx is partial, so each name must be unique across all the Resx files. A duplicate does
        /// not compile.
        /// </summary>
        public static string Employees => "Employees";
        public static string StartDate => "Start date";
        public static string EndDate => "End date";
        public static string ExportType => "Export type";
        public static string Consult => "Consult";
        public static string Export => "Export";
        public static string Vacations => "Vacations";
        public static string ExtraHours => "Extra hours";
        public static string Records => "Records";
        public static string AnErrorOccurred => "An error occurred";
        public static string ErrorCreatingFile => "Error creating file";
        /// <summary>
        /// The wording allows the start date to equal the end date.
        /// </summary>
        public static string TheStartDateMayNotExceedTheEndDate => "The start date may not exceed the end date.";
        public static string YouMustSelectAtLeastOneEmployee => "You must select at least one employee.";
        public static string NoDataToDisplayCheckIfHaveCodesParameterized => "No data to display. Check that the codes are parameterized.";
        public static string TheTableHasNoData => "The table has no data.";
        public static string YouMustFillAllFieldsWithValidValues => "You must fill all fields with valid values.";
        /// <summary>
        /// The texts here hold no placeholders, so callers show them as they stand.
        /// </summary>
        public static string AnErrorOccurredCommunicatingWithTheServerPleaseCheckYourConnectionAndTryAgain => "An error occurred communicating with the server. Please check your connection and try again.";
    }
}
