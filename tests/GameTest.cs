using System;
using System.Collections.Generic;
using System.IO;
using GARTAREN.Eleven.Monopoly;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the program as the start does, with a preferences file of the test's own, and taps as a user.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string Prefs = Path.Combine(Path.GetTempPath(), "monopoly-test-" + Guid.NewGuid().ToString("N") + ".json");
        protected readonly List<string> Errors = new List<string>();

        protected GameTest() { Application.logMessageReceived += OnLog; }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            File.Delete(Prefs);
        }

        void OnLog(string text, string stack, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception) Errors.Add(text);
        }

        protected void Start(string edition = "Business")
        {
            Host.Program.Begin(edition, Prefs);
            Frames.Step();
        }

        protected void Run(params string[] commands)
        {
            foreach (string command in commands)
            {
                string output = Host.Program.Execute(command);
                Assert.False(output.StartsWith("error") || output.StartsWith("unknown"), command + ": " + output);
            }
        }

        protected static T Find<T>(string name) where T : Component { return Host.Program.Find<T>(name); }
        protected static void Wait(float seconds) { Frames.Run(seconds); }
        protected static GameManager Game { get { return Find<GameManager>("GameManager"); } }
        protected static UIManager UI { get { return Find<UIManager>("UIManager"); } }

        /// <summary>A first start, with the guest profile made on the profile screen.</summary>
        protected void StartWithProfile(string name = "Alice", string edition = "Business")
        {
            Start(edition);
            Run("tap UIManager UIManager.OnSetupProfile",
                "set mNameInputField TMP_InputField.text " + name,
                "tap mProfileScreen ProfileHandler.OnDoneComplete");
        }

        protected void NoErrors() { Assert.Empty(Errors); }
    }
}
