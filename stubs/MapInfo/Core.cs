// Stand-in for the host platform's core (MapInfo.Core, MapInfo.MiPro, MapInfo.MiPro.Preferences
// and MapInfo.Constants), which can't be had, with only the members the program calls. It stands
// in for the licence server too, and that always refuses.
using System.Reflection;

namespace MapInfo.MiPro
{
    public class MiLicense
    {
        public string SerialNumber { get; internal set; }

        public string AccessCode { get; internal set; }

        public string LicenseInformationString { get; internal set; }

        public string AdvancedTrialPeriodInformationString { get; internal set; }
    }
}

namespace MapInfo.Core
{
    using MapInfo.MiPro;

    public static class MapInfoCore
    {
        public static bool _ignoreState = false;

        public static string MapInfoTitleStringWithVersion { get; set; }

        /// <summary>
        /// The licence server always refuses: no serial number, no access code.
        /// </summary>
        public static MiLicense GetLicenseInformation()
        {
            return new MiLicense
            {
                LicenseInformationString = "No licence is held.",
                AdvancedTrialPeriodInformationString = "No trial period is held."
            };
        }
    }

    public sealed class MICore
    {
        public static MICore Instance { get; } = new MICore();

        public CoreController CoreController { get; } = new CoreController();
    }

    public sealed class CoreController
    {
        /// <summary>
        /// The entry assembly's title and version.
        /// </summary>
        public string GetTitleStringWithVersion()
        {
            var assembly = Assembly.GetEntryAssembly();
            return assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title + " " + assembly.GetName().Version;
        }
    }
}

namespace MapInfo.Constants
{
    public static class MapInfoConstants
    {
        public const int MapInfoRibbonStateVersion = 1;
    }
}

namespace MapInfo.MiPro.Preferences
{
    public static class ProPrefs
    {
        public static WorkspaceExplorerPreferences WorkspaceExplorer { get; } = new WorkspaceExplorerPreferences();
    }

    /// <summary>
    /// Row heights of the workspace explorer, as grid length strings.
    /// </summary>
    public class WorkspaceExplorerPreferences
    {
        public string MapsHeight { get; set; }

        public string TablesHeight { get; set; }

        public string WindowsHeight { get; set; }

        public string ConnectionsHeight { get; set; }
    }
}
