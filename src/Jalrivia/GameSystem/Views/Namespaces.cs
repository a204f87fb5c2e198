// The namespaces Jalrivia.GameSystem.Views.*, imported by the in-game tasks and views.
namespace Jalrivia.GameSystem.Views.Components
{
}

namespace Jalrivia.GameSystem.Views.Overlays
{
}
