// Namespaces of the game that files import but take nothing from.
namespace ZalviDor.Message { }
namespace ZalviDor.UI { }
namespace ZalviDor.WWAUtility { }
namespace ZalviDor.Core.Interfaces { }
namespace ZalviDor.FighterAnimationEngine { }
namespace ZalviDor.Scenarios.Actions { }
namespace ZalviDor.ServiceManager.ApiInterface { }
namespace ZalviDor.ServiceManager.ApiProxy { }
namespace ZalviDor.ServiceManager.SmartServer.DataAccess { }
namespace ZalviDor.GameSystem.Profiling { }
