// Namespaces that files import and that hold no type of this code base.
namespace Jalrivia.Shared.Extensions.RectTransformExtension { }
namespace Jalrivia.Shared.Extensions.UI { }
