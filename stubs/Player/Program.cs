// Stand-in for the engine's player: it makes the UI root, starts the first scene, runs the frame loop of
// stubs/UnityEngine about 30 times a second and takes, one a line on standard input, the commands that
// stand for the device's screen and touch (see Commands).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    private const double FrameSeconds = 1.0 / 30.0;

    public static void Main()
    {
        GameObject root = new GameObject("UI Root", typeof(UIRoot));
        GameObject camera = new GameObject("Camera", typeof(Camera), typeof(UICamera));
        camera.GetComponent<Camera>().orthographic = true;
        camera.transform.SetParent(root.transform, false);
        DialogHelper.SetRootObject(root);
        ServiceHub.Scene.SplashScene.Restart();

        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.Add("quit");
        }) { IsBackground = true }.Start();

        Commands commands = new Commands(root);
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0.0;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            Engine.Tick((float)(now - last));
            last = now;
            // One command a frame, so what it starts has a frame to happen before the next one looks.
            if (clock.Elapsed.TotalSeconds >= commands.WaitUntil && lines.TryTake(out string line) && !commands.Run(line, clock.Elapsed.TotalSeconds))
                Environment.Exit(0);
            double sleep = last + FrameSeconds - clock.Elapsed.TotalSeconds;
            if (sleep > 0)
                Thread.Sleep(TimeSpan.FromSeconds(sleep));
        }
    }
}
