// Namespaces that files import and that hold no type of this code base.
namespace Jalrivia.Shared.Views.Widgets { }
namespace Jalrivia.Shared.Views.Modals { }
namespace Jalrivia.Shared.Views.Panels { }
namespace Jalrivia.Shared.Views.Components.Views { }
namespace Jalrivia.Shared.Util { }
namespace Jalrivia.Shared.Assets { }
namespace Jalrivia.Shared.TemporaryServices { }
