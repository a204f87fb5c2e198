// The namespace Jalrivia.Shared.Audio, imported by AccountInfoView.
namespace Jalrivia.Shared.Audio
{
}
