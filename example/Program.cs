// The host's start: builds MainScene, runs 60 frames a second and hands typed lines to Host.Run.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Host.Start();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) { var l = line; PlayerLoop.Post(() => Host.Run(l)); }
        }) { IsBackground = true }.Start();
        var clock = Stopwatch.StartNew();
        for (long frame = 0; !PlayerLoop.QuitRequested; frame++)
        {
            PlayerLoop.Frame();
            long wait = frame * 1000 / 60 - clock.ElapsedMilliseconds;
            if (wait > 0) Thread.Sleep((int)wait);
        }
        Console.WriteLine("quit");
    }
}
