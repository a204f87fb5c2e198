// Namespaces of the game that files import but take nothing from.
namespace ZalviDor.Common.Message { }
namespace ZalviDor.Common.PlayerInfo { }
namespace ZalviDor.Common.Data { }
namespace ZalviDor.Common.UIResourceManagement { }
namespace ZalviDor.Common.FighterDefinition { }
namespace ZalviDor.Common.BindingRequests { }
namespace ZalviDor.Common.FighterStateMachine { }
namespace ZalviDor.Common.GameStates { }
