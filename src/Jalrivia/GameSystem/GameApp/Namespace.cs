// The namespace Jalrivia.GameSystem.GameApp, imported by GameAPIService.cs.
namespace Jalrivia.GameSystem.GameApp
{
}
