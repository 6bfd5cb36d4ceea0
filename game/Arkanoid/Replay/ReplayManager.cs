/*
 * Exposes a recording interface made of start, stop, show and cancel calls plus three events. As
 * written, IsSupported, IsRecording and ShowRecorded all return false and the action methods do
 * nothing. With IsSupported false, ReplayController keeps its button hidden and subscribes to none
 * of these events.
 */
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Arkanoid.Replay
{
     public class ReplayManager : MonoBehaviour
     {
          public QAction OnRecordingStarted = new QAction();
          public QAction OnRecordingStopped = new QAction();
          public QAction<string> OnRecordingError = new QAction<string>();

          private bool _isShouldSendStartedRecordingEvent;

          public bool IsSupported() => false;

          public void StartRecording()
          {
          }

          public void StopRecording()
          {
          }

          public bool IsRecording() => false;

          public bool ShowRecorded() => false;

          public void CancelRecording()
          {
          }

          private void Awake()
          {
               _isShouldSendStartedRecordingEvent = false;
          }

          private void Update()
          {
          }

          private bool IsRecorded() => false;
    }  
}
