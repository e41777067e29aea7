// Stand-in for the Flash Tools runtime's SwfClipController (a renderer of animated clips): Play runs the
// clip for a short fixed time while its GameObject is active, then raises OnStopPlayingEvent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FTRuntime
{
    public class SwfClipController : MonoBehaviour
    {
        public const float ClipSeconds = 1f;
        static readonly List<SwfClipController> playing = new List<SwfClipController>();

        float played;

        static SwfClipController()
        {
            Frames.AfterUpdate += Advance;
            Frames.OnReset += playing.Clear;
        }

        public event Action<SwfClipController> OnStopPlayingEvent;

        public void Play(bool rewind)
        {
            if (rewind || !playing.Contains(this)) played = 0f;
            if (!playing.Contains(this)) playing.Add(this);
        }

        static void Advance()
        {
            foreach (SwfClipController clip in playing.ToArray())
            {
                if (clip == null) { playing.Remove(clip); continue; }
                if (!clip.gameObject.activeInHierarchy) continue;
                clip.played += Time.deltaTime;
                if (clip.played + 1e-4f < ClipSeconds) continue;
                playing.Remove(clip);
                clip.OnStopPlayingEvent?.Invoke(clip);
            }
        }
    }
}
