// Stand-in for the Unity engine's services (UnityEngine, .SceneManagement, .SocialPlatforms, .AI):
// the app's folder and links, the log, JSON over public fields (handed on to Newtonsoft.Json),
// scene loading, the platform sign-in (no accounts here) and a navigation agent that walks straight.
using System;
using Newtonsoft.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// The folder the game saves to; the host sets it.
        /// </summary>
        public static string persistentDataPath = "save";

        public static void OpenURL(string url)
        {
            Engine.Say("open url " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Say(message.ToString());
        }
    }

    public static class JsonUtility
    {
        // Lists are replaced, not appended to, when an object is overwritten.
        static JsonSerializerSettings overwrite = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, overwrite);
        }
    }

    /// <summary>
    /// A scene load that over a few frames replaces the scene by the one the host registered.
    /// </summary>
    public class AsyncOperation
    {
        internal int index;
        public float progress;
        public bool isDone;

        internal void Advance()
        {
            if (progress < 0.9f)
            {
                progress = Math.Min(0.9f, progress + 0.3f);
                return;
            }
            Engine.loading = null;
            Engine.LoadScene(index);
            progress = 1;
            isDone = true;
        }
    }

    public static class Social
    {
        public static ILocalUser localUser = new LocalUser();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    // There are no accounts here: every sign-in fails.
    class LocalUser : ILocalUser
    {
        public void Authenticate(Action<bool> callback)
        {
            Engine.Say("sign-in refused: no accounts here");
            callback(false);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation op = new AsyncOperation();
            op.index = sceneBuildIndex;
            Engine.loading = op;
            return op;
        }
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public int mask;
    }

    /// <summary>
    /// Walks its transform straight toward the destination, at speed, while enabled and not
    /// stopped, facing the way it walks. The ground is one walkable area.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        [NonSerialized]
        Vector3 target;
        [NonSerialized]
        bool hastarget;

        public Vector3 destination { get { return target; } set { target = value; hastarget = true; } }

        public float remainingDistance { get { return Vector3.Distance(transform.position, destination); } }

        public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit)
        {
            hit = new NavMeshHit();
            hit.mask = 1;
            return false;
        }

        public float GetAreaCost(int areaIndex)
        {
            return 1;
        }

        void Update()
        {
            if (isStopped || !hastarget)
            {
                return;
            }
            Vector3 way = destination - transform.position;
            float stepsize = speed * Time.deltaTime;
            if (way.magnitude <= stepsize)
            {
                transform.position = destination;
                return;
            }
            transform.position += way.normalized * stepsize;
            transform.rotation = Quaternion.LookRotation(new Vector3(way.x, 0, way.z));
        }
    }
}
