/*
 * Sixteen classes of the same shape let XmlSerializer read or write one XML element each, with a
 * text held in two attributes, pt and en. None has logic. The XML form comes only from the
 * attribute mapping, so renaming a property leaves the XML unchanged as long as its XmlAttribute
 * name stays.
 */
using System.Xml.Serialization;

namespace time.track
{
    public class HelpXMLAuxiliarTables
    {
        /// <summary>
        /// The explicit name ties this property to the attribute pt. If that attribute is absent
        /// when reading, the property stays null, and a null value is left out when writing.
        /// </summary>
        [XmlAttribute("pt")]
        public string pt { get; set; }
        /// <summary>
        /// The same rule applies to en, independently of pt, so either attribute may appear without
        /// the other.
        /// </summary>
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    /// <summary>
    /// These classes share no base type, so any change to the attribute names must be repeated in
    /// every class.
    /// </summary>
    public class HelpXMLDepartmentsEdit
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    public class HelpXMLCostCentersEdit
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    public class HelpXMLRepAllEmployeesDetails
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    public class HelpXMLRepEmployeesDetails
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    public class HelpXMLRepEmployeesSchedules
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    public class HelpXMLRepAllEmployeesWorkHours
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    public class HelpXMLRepAllEmployeesWorkHoursVh
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    public class HelpXMLEmplMonthWorkResume
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    public class HelpXMLRepAllEmployeesExtraHours
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    public class HelpXMLRepEmployeesExtraHoursParam
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    public class HelpXMLRepEmplExtraHoursNightShift
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    public class HelpXMLRepAllEmployeesVacacions
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    public class HelpXMLRepAllEmployeesAbsences
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    public class HelpXMLRepAllEmployeesAbsencesTypes
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }

    /// <summary>
    /// As in every class here, the implicit public parameterless constructor is what XmlSerializer
    /// uses to create the instance before it sets the attributes.
    /// </summary>
    public class HelpXMLRepAllEmployeesAbsencesAllYear
    {
        [XmlAttribute("pt")]
        public string pt { get; set; }
        [XmlAttribute("en")]
        public string en { get; set; }
    }
}
