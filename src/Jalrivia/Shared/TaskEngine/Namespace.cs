// A namespace of the game that files import but take nothing from.
namespace Jalrivia.Shared.TaskEngine { }
