// Engine stand-in (not Unity): coroutines and what they can wait for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSecondsRealtime(float time) { seconds = time; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	// No network here: the request completes at once with empty text.
	public class WWW
	{
		/// <summary>
		/// WWW does not derive from YieldInstruction here, so yielding it takes the default case
		/// and resumes on the next frame, whereas in Unity the coroutine waits until the download
		/// finishes.
		/// </summary>
		public WWW(string url) { }
		public string text => "";
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, endOfFrame;
		int resumeFrame;
		Func<bool> waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Ready => Engine.FrameCount >= resumeFrame && (waitFor == null || waitFor());

		// Runs to the next yield; an exception ends the coroutine and is logged.
		internal void Step()
		{
			endOfFrame = false;
			waitFor = null;
			while (!done)
			{
				bool moved;
				try { moved = stack.Peek().MoveNext(); }
				catch (Exception e) { Debug.LogException(e); done = true; return; }
				if (done) return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				resumeFrame = Engine.FrameCount + 1;
				switch (stack.Peek().Current)
				{
					case IEnumerator nested: stack.Push(nested); continue;
					case Coroutine other: if (other.done) continue; waitFor = () => other.done; resumeFrame--; return;
					case WaitForSeconds w: { double until = Time.gameTime + w.seconds; waitFor = () => Time.gameTime >= until; return; }
					case WaitForSecondsRealtime w: { double until = Time.realTime + w.seconds; waitFor = () => Time.realTime >= until; return; }
					case WaitForEndOfFrame _: endOfFrame = true; resumeFrame--; return;
					case AsyncOperation op: waitFor = () => op.isDone; return;
					default: return;
				}
			}
		}
	}
}
