// Stand-in for Unity's Debug, Application, PlayerPrefs (kept in memory), Screen, Social (a sign-in
// service stand-in: the leaderboard only says it opened), audio (a playing source logs its clip's
// name), SpriteRenderer, Camera, ParticleSystem, Animator and WWW (a real HTTP GET).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception,
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Write(exception, LogType.Exception);
        }

        private static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            // The callback always gets an empty stack trace here, where Unity normally supplies
            // the stack trace of the logged message.
            Application.logMessageReceived?.Invoke(text, "", type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static LogCallback logMessageReceived;
        public static int targetFrameRate = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, settable sizes here, whereas Unity's Screen.width and Screen.height are read-only
        /// and report the real screen or window size.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public static class Social
    {
        public static void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboard opened");
        }
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public void Play()
        {
            Sound(clip);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Sound(oneShot);
        }

        private void Sound(AudioClip played)
        {
            if (played != null && !AudioListener.pause)
            {
                Debug.Log("Audio: " + played.name);
            }
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }
    }

    public class Animator : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
        private MinMaxCurve speed;

        public bool isEmitting { get; private set; }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public void Play()
        {
            isEmitting = true;
        }

        public void Stop()
        {
            isEmitting = false;
        }

        /// <summary>
        /// Does nothing here, since this stub holds no particles; Unity's Clear removes the
        /// system's live particles.
        /// </summary>
        public void Clear()
        {
        }

        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve startSpeed
            {
                // Always a zero curve here, as nothing in this stub sets speed; Unity returns the
                // start speed configured on the system.
                get { return system.speed; }
            }
        }
    }

    /// <summary>A real HTTP GET, polled through isDone as in Unity.</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Task request;
        private string body = "";
        private string failure;

        public WWW(string url)
        {
            request = Fetch(url);
        }

        private async Task Fetch(string url)
        {
            try
            {
                HttpResponseMessage response = await client.GetAsync(url, cancel.Token);
                body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        public bool isDone
        {
            get { return request.IsCompleted; }
        }

        public float progress
        {
            // Only 0 or 1 here, where Unity's WWW reports partial download progress.
            get { return isDone ? 1f : 0f; }
        }

        public string text
        {
            get { return isDone ? body : ""; }
        }

        public string error
        {
            get { return isDone ? failure : null; }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
