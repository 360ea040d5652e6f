/*
 * Gives each subclass T its own static Instance, found by a scene search on first use and then
 * cached; the search runs again whenever the cache is null.
 */
using UnityEngine;

namespace Tools.Patterns
{
    public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        /// <summary>
        /// The one live T in the scenes.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }

                return _instance;
            }
        }
    }
}
