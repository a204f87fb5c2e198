// Namespaces that BattleTestScript imports and that hold no type of this code base.
namespace Assets.Scripts.PVE.Common { }
namespace Assets.Scripts.PvE.BattleCore { }
namespace Assets.Scripts.HolocraftDebug.Utility { }
namespace Assets.Scripts.PVE.PVEStage { }
