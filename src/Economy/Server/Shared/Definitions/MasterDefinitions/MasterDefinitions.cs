// Declared once: files import this namespace.
namespace Economy.Server.Shared.Definitions.MasterDefinitions
{
}
