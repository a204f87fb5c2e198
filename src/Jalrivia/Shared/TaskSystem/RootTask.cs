/*
 * Holds a Task on a Unity component so it can sit on a GameObject.
 */
using UnityEngine;

namespace Jalrivia.Shared.TaskSystem
{
    public class RootTask : MonoBehaviour
    {
        public Task task = new Task(false, true, true);
    }
}
