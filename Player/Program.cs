/*
 * The start: plays the host engine's part at launch. The first scene of the game holds one object,
 * "EntryPoint", with the EntryPoint script; this program makes it, runs frames under the engine
 * stand-in (the number of frames is the first argument, 90 by default) and prints the log as it goes.
 */
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 90;
        Host.EchoLog = true;

        GameObject entry = new GameObject("EntryPoint");
        entry.AddComponent<EntryPoint>();
        Host.Step(frames);
        Host.ApplicationFocus(true);
        Host.Step(frames);

        Console.WriteLine("Ran " + Time.frameCount + " frames; level \"" + Application.loadedLevelName + "\"; " + Host.Errors.Count + " error(s).");
        return Host.Errors.Count == 0 ? 0 : 1;
    }
}
