/*
 * Drives the shared task system by ticking one root Task every frame from a coroutine, and exposes
 * that Task to other code.
 */
using System.Collections;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.TaskSystem;
using UnityEngine;

namespace Jalrivia.GameSystem.Services
{
    public class TaskService : BaseMonoBehaviour
    {
        private static TaskService instance;

        public static TaskService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = ServiceLocator.Get<TaskService>();
                }

                return instance;
            }
        }

        private Task task;
        private IEnumerator UpdateCoroutine;

        /// <summary>
        /// Reuses the Task of a RootTask on the same GameObject, adding that component if it is
        /// missing. The fallback constructor runs only if GetOrAddComponent returns null.
        /// </summary>
        private void Awake()
        {
            var rootTask = gameObject.GetOrAddComponent<RootTask>();

            if (rootTask != null)
            {
                task = rootTask.task;
            }
            else
            {
                task = new Task(false, true, true);
            }

            UpdateCoroutine = UpdateTaskSystem();
            StartCoroutine(UpdateCoroutine);
        }

        private IEnumerator UpdateTaskSystem()
        {
            while (true) {
                // Ticks with a fixed value of 1 each frame rather than the elapsed time. The loop
                // ends only when the coroutine stops, for example when the object is destroyed or
                // deactivated.
                task.update(1d);
                yield return null;
            }
        }

        public Task Task {
            get { return task; }
        }
    }
}
