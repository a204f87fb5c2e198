// Namespaces that the models import and that hold no type of this code base.
namespace Jalrivia.Model { }
namespace Jalrivia.Shared.Logic.rtlManager { }
