using track.application;
using track.application.Logic;

// Stand-in for the product's licence component: it finds no licence and always refuses
// (no module, no SMS quota, a cloud demo with a movement limit of 0). Nothing here can be set to pass it.
// The service knows it as time.track.framework.Licence (timetrack/src/Licence.cs); it is not
// declared under that name here, because a time.track namespace in this library would hide the
// track.* namespaces from code inside time.track_portal.*.
namespace track.framework
{
    public class Licence
    {
        public int NumberSms => 0;
        public int NumberSMSCloud => 0;
        public bool ModuleExportation => false;
        public bool CloudDemo => true;
        public int CloudDemoMovsLimit => 0;

        public Version GetLicenceInfo(string application) => null;

        public Version GetLicenceInfoCloud(string clientId, ApplicationLogic logic, string application) => null;

        /// <summary>There is no licence file to read, so nothing is ever updated.</summary>
        public bool UpdateLicence(string folder) => false;

        /// <summary>Records an SMS against the licence; with no licence there is nothing to record.</summary>
        public void AddMessage(string application, string number, string message, string client)
        {
        }
    }
}

namespace track.application.Logic
{
    /// <summary>The licence information; the stand-in never finds one.</summary>
    public class Version
    {
    }
}
