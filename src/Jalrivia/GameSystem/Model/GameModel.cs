/*
 * Holds game-wide observable state: the loading state, the current and previous scene, a persisted
 * initial scene and two persisted boolean settings. Constructing it registers it with ModelService
 * through BaseModel. Setting CurrentScene first copies the old scene into PreviousScene.
 */
using System;

using Jalrivia.Shared.Base;
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.Utilities;

using Jalrivia.Shared.Logic.rtlManager;

using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared;

namespace Jalrivia.GameSystem.Model
{
    [System.Serializable]
    public class GameModel : BaseModel
    {
        /// <summary>
        /// The GameDataStore argument is not used; all fields take their values from their
        /// initializers.
        /// </summary>
        public GameModel(GameDataStore gds)
        {
        }

        #region transient state properties

        public enum GameState
        {
            Loading,
            Active,
            Transition
        };

        public ObservableValue<GameState> State = new ObservableValue<GameState>(GameState.Loading);

        public enum GameScenes
        {
            Opening = -1,
            MainMenu = 0,
        }

        public GameScenes CurrentScene
        {
            get
            {
                return _currentScene.Value;
            }
            set
            {
                PreviousScene = _currentScene.Value;
                _currentScene.Value = value;
            }
        }

        public GameScenes PreviousScene
        {
            get
            {
                // Opening means no real scene has been left yet; the first switch from Opening to
                // MainMenu makes PreviousScene report InitialScene.
                if(_previousScene == GameScenes.Opening)
                {
                    return InitialScene;
                }
                else
                {
                    return _previousScene;
                }
            }
            private set
            {
                _previousScene = value;
            }
        }

        public GameScenes InitialScene
        {
            get
            {
                return (GameScenes)_initialScene.Value;
            }
            set
            {
                _initialScene.Value = (int)value;
            }
        }
        
        public ObservableValue<GameScenes> _currentScene = new ObservableValue<GameScenes>(GameScenes.Opening);
        private GameScenes _previousScene = GameScenes.Opening;
        /// <summary>
        /// Persisted as an int with default 0, which is MainMenu, and cast back to GameScenes by
        /// InitialScene.
        /// </summary>
        private PersistentValue<int> _initialScene = new PersistentValue<int>("INITIAL_ROOM.", 0);

        #endregion

        #region settings

        /// <summary>
        /// Both settings are PersistentValue instances held as ObservableValue, and each defaults
        /// to true.
        /// </summary>
        public ObservableValue<bool> CameraTiltEnabled = new PersistentValue<bool>("CAMERA.TILTENABLED", true);

        public ObservableValue<bool> NotificationsEnabled = new PersistentValue<bool>("SETTINGS.NOTIFICATIONSENABLED", true);

        #endregion

    }
}
