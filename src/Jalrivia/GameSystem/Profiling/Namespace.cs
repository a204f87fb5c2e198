// The namespace Jalrivia.GameSystem.Profiling, imported by SettingsDebugView.
namespace Jalrivia.GameSystem.Profiling
{
}
