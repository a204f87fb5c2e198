// Namespaces of the MVC layer that files import and that hold no type of this code base.
namespace Jalrivia.Shared.MVC.Models { }
namespace Jalrivia.Shared.MVC.Events { }
namespace Jalrivia.Shared.MVC.Dispatches { }
namespace Jalrivia.Shared.MVC.Views.BaseUIViews { }
