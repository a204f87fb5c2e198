// Declared once: files import this namespace.
namespace TableTop.BattleCore
{
}
