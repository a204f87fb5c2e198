using Jalrivia.Shared.Storage;
using Jalrivia.GameSystem.Services;

namespace Jalrivia.GameSystem.Model
{
    /// <summary>
    /// Base class for models to inherit
    /// </summary>
    public class BaseModel
    {
        /// <summary>
        /// Base model constructor.
        /// </summary>
        public BaseModel()
        {
            // Every model registers itself here, before the derived constructor body runs.
            ModelService.Instance.Register(this);
        }
        
    }
}
