// The namespace Jalrivia.Shared.Tweeners, imported by AccountInfoView.
namespace Jalrivia.Shared.Tweeners
{
}
