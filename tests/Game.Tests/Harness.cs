using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZendaRa;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game as the example does: the boot script, frames, and the scenes built when they load.</summary>
public static class Harness
{
    public static readonly List<string> Log = new List<string>();

    static Harness()
    {
        SceneManager.sceneLoaded += Scenes.Build;
        Application.logMessageReceived += (message, stack, type) => Log.Add(message);
    }

    /// <summary>A fresh engine with the boot script in place, before its first frame.</summary>
    public static void Reset()
    {
        Engine.Reset();
        Log.Clear();
        new GameObject("Launcher").AddComponent<Launcher>();
    }

    /// <summary>Boots into MainScene with the home view up.</summary>
    public static HomeSceneView Boot()
    {
        Reset();
        Engine.Frames(5);
        return GameObject.Find("Canvas/MainSceneView(Clone)").GetComponent<HomeSceneView>();
    }

    /// <summary>Boots, chooses the character and enters its first stage from the home view.</summary>
    public static Stage EnterStage(int character)
    {
        HomeSceneView home = Boot();
        home.Characters[character].onClick.Invoke();
        new[] { home.Levels_1, home.Levels_2, home.Levels_3, home.Levels_4 }[character][0].onClick.Invoke();
        Engine.Frames(3);
        return Scenes.stage;
    }

    /// <summary>Pumps frames with real time between them, until the condition holds or the frames run out.</summary>
    public static void RunUntil(Func<bool> condition, int frames = 2000)
    {
        for (int i = 0; i < frames && !condition(); i++)
        {
            Engine.Frame();
            Thread.Sleep(2);
        }
    }

    public static bool Logged(string text)
    {
        return Log.Exists(line => line.Contains(text));
    }
}

/// <summary>A loopback HTTP server that answers every GET with the given body, or never answers when it is null.</summary>
public sealed class AnswerServer : IDisposable
{
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    private readonly List<TcpClient> held = new List<TcpClient>();

    public string Url { get; }

    public AnswerServer(string body)
    {
        listener.Start();
        Url = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/time";
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                held.Add(client);
                var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
                {
                }
                if (body != null)
                {
                    byte[] bytes = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                    await client.GetStream().WriteAsync(bytes, 0, bytes.Length);
                    client.Close();
                }
            }
        });
    }

    public void Dispose()
    {
        listener.Stop();
        held.ForEach(c => c.Close());
    }
}
