// A namespace that files import and that holds no type of this code base.
namespace Jalrivia.Shared.AdvisorAPILib { }
