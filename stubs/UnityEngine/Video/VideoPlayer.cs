// Stand-in for the Unity engine: UnityEngine.Video (src imports the namespace; a namespace needs a type to exist).
namespace UnityEngine.Video
{
    public sealed partial class VideoPlayer : Behaviour { }
}
