namespace track.resources.Resources.Localization
{
    /// <summary>The TSR import page's texts.</summary>
    public static partial class Resx
    {
        /// <summary>
        /// Each property returns a fixed English literal. Callers depend on the names, so the texts
        /// can change but a rename breaks them.
        /// </summary>
        public static string DataAddedSuccessfully => "Data added successfully.";
        public static string Delete => "Delete";
        public static string ErrorFoundPleaseContactTheAdministrator => "An error was found. Please contact the administrator.";
        public static string ErrorInsertingDataInTheDatabasePleaseContactTheAdministrator => "Error inserting data in the database. Please contact the administrator.";
        public static string Import => "Import";
        public static string ImportExport => "Import/Export";
        public static string ImportPlansDaily => "Import daily plans";
        public static string ImportWorkPlans => "Import work plans";
        public static string NotFoundF => "Not found";
        /// <summary>
        /// This starts in lowercase with no subject, so it reads as the end of a sentence that
        /// follows a name.
        /// </summary>
        public static string OtFoundPleaseAddIt => "not found. Please add it.";
        /// <summary>
        /// Has no closing punctuation, so a name can follow it.
        /// </summary>
        public static string TheDailyPlanWithTheName => "The daily plan with the name";
        public static string TheSelectedFileIsInvalidPleaseSelectAnother => "The selected file is invalid. Please select another.";
        public static string TheXmlFileContainsNoInformationAboutWorkPlans => "The XML file contains no information about work plans.";
        /// <summary>
        /// The name and the text differ in wording. Change only the text, so that callers keep
        /// compiling.
        /// </summary>
        public static string ThereAreNoPlansToImportDiariesPleaseViewTheFirst => "There are no daily plans to import. Please view them first.";
        public static string ThereAreNoPlansToImportWorkPleaseViewTheFirst => "There are no work plans to import. Please view them first.";
        public static string ThereAreNotAddedToTheEmployeeApplicationAddThemOrElemineThemFromTheList => "Some employees are not in the application. Add them or remove them from the list.";
        /// <summary>
        /// Shown as written, accents included.
        /// </summary>
        public static string TsrSoftwareIpssMisericórdias => "TSR Software (IPSS/Misericórdias)";
    }
}
