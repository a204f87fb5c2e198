// The namespace PlatformPlayerPrefs, imported by the Bluetooth character select view.
namespace PlatformPlayerPrefs
{
}
