// Stand-in for the Unity engine: UnityEngine.Video (src imports the namespace; the player plays nothing).
namespace UnityEngine.Video
{
    public sealed partial class VideoPlayer : Behaviour { }
}
