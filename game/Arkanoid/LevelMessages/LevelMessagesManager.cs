/*
 * Queues message actions per message type and plays them one at a time from Update. Each queued
 * action is handed a callback that clears the in-progress slot, which lets the next action start
 * on a later frame. Show enqueues and starts running when nothing is in progress. Register only
 * enqueues, so a later Run or Show is needed. The next action comes from the first non-empty queue
 * in dictionary enumeration order.
 */
using System;
using System.Collections.Generic;
using Welvalin.Arkanoid.LevelMessages.Enums;
using UnityEngine;

namespace Welvalin.Arkanoid.LevelMessages
{
	public class LevelMessagesManager : MonoBehaviour
	{
		private readonly Dictionary<LevelMessageType, Queue<Action>> _actions =
			new Dictionary<LevelMessageType, Queue<Action>>
			{
				{LevelMessageType.Dialog, new Queue<Action>()},
				{LevelMessageType.InfoCard, new Queue<Action>()},
				{LevelMessageType.ComixEffect, new Queue<Action>()}
			};

		private bool _run;
		private Action _inWork;

		public void Show(LevelMessageType type, Action<Action> action)
		{
			// The wrapped action must call the callback it receives; if it never does, _inWork
			// stays set and every queue stalls.
			_actions[type].Enqueue(() => action.Invoke(() => { _inWork = null; }));
			if (_inWork == null)
				Run();
		}

		public void Register(LevelMessageType type, Action<Action> action)
		{
			_actions[type].Enqueue(() => action.Invoke(() => { _inWork = null; }));
		}

		public void Run()
		{
			_run = true;
		}

		private void Awake()
		{
			_run = false;
		}

		private void Update()
		{
			if (!_run) return;
			if (_inWork != null) return;
			// At most one action starts per frame, even when the previous one called its callback
			// synchronously inside Invoke.
			_inWork = SelectAction();
			if (_inWork != null)
			{
				_inWork.Invoke();
			}
			else
			{
				// Once every queue is empty, polling stops until Run or Show is called again.
				Stop();
			}
		}

		private Action SelectAction()
		{
			foreach (KeyValuePair<LevelMessageType, Queue<Action>> pair in _actions)
			{
				if (pair.Value.Count == 0)
				{
					continue;
				}

				return pair.Value.Dequeue();
			}

			return null;
		}

		private void Stop()
		{
			_run = false;
		}
	}
}
