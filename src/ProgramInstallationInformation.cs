/*
 * Holds the install folder read from a program's uninstall registry entry.
 */
namespace HeliconFocusPlugin
{
    public class ProgramInstallationInformation
    {
        public string InstallLocation { get; set; }
    }
}
