/*
 * Gives each test a fresh engine. The EngineTest constructor resets the host, silences the log
 * echo, points persistent data at a new temporary folder, resets the camera device and clears
 * every singleton. Dispose resets the host again and deletes that folder. Parallel runs are turned
 * off for the whole assembly because all of this is process-wide static state.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Fresh engine for each test: no objects, a temporary persistent data folder, a quiet log.</summary>
    public abstract class EngineTest : IDisposable
    {
        /// <summary>
        /// A GUID per instance keeps each test's save files apart from every other test's.
        /// </summary>
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Host.Reset();
            Host.EchoLog = false;
            Host.PersistentDataPath = DataPath;
            Device.Reset();
            ResetSingletons();
        }

        /// <summary>The game's services start afresh, as in a new run of the application.</summary>
        static void ResetSingletons()
        {
            // Clears the static instanceField of each game type whose direct base is Singleton<T>,
            // so the next Instance access builds a new object. Types that derive further down are
            // not matched.
            foreach (Type t in typeof(EntryPoint).Assembly.GetTypes())
            {
                Type b = t.BaseType;
                if (b != null && b.IsGenericType && b.GetGenericTypeDefinition() == typeof(GameCore.Singleton<>))
                    b.GetField("instanceField", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
        }

        public virtual void Dispose()
        {
            Host.Reset();
            if (Directory.Exists(DataPath))
                Directory.Delete(DataPath, true);
        }
    }

    /// <summary>The device stand-in's extra export: what the camera sees.</summary>
    public static class Device
    {
        [DllImport("SkeletonMotion")]
        public static extern void _feedSkeleton(float bodyX, float headX, float headY, float lHandX, float lHandY, float rHandX, float rHandY, float width);

        [DllImport("SkeletonMotion")]
        static extern void _reset();

        public static void Feed(float lHandX, float lHandY, float rHandX, float rHandY)
        {
            // Body position, head position and the last argument are fixed; only the hands vary
            // between calls.
            _feedSkeleton(0.5f, 0.5f, 0.7f, lHandX, lHandY, rHandX, rHandY, 0.25f);
        }

        public static void Reset()
        {
            // The tracker is stopped before the native state is cleared.
            MotionSkeleton.Stop();
            _reset();
        }
    }
}
