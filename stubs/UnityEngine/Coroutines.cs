// Stands in for the Unity engine: coroutines and the instructions they yield, run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;

		public WaitForSeconds(float seconds)
		{
			Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly float _waitUntil;

		public WaitForSecondsRealtime(float time)
		{
			_waitUntil = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < _waitUntil; }
		}
	}

	/// <summary>An operation that finishes later; the engine's own operations finish through SetDone().</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool IsDoneValue;
		internal float ProgressValue;

		public virtual bool isDone
		{
			get { return IsDoneValue; }
		}

		public virtual float progress
		{
			get { return IsDoneValue ? 1f : ProgressValue; }
		}

		internal void SetDone()
		{
			ProgressValue = 1f;
			IsDoneValue = true;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour Owner;
		internal readonly IEnumerator Routine;
		internal readonly Stack<IEnumerator> Nested = new Stack<IEnumerator>();
		internal object Waiting;
		internal int WaitFrame;
		internal bool WaitedAtEndOfFrame;
		internal float WaitUntil;
		internal bool Done;

		internal Coroutine(MonoBehaviour inOwner, IEnumerator inRoutine)
		{
			Owner = inOwner;
			Routine = inRoutine;
			Nested.Push(inRoutine);
		}
	}

	/// <summary>
	/// The running coroutines. A coroutine runs at once to its first yield; later steps run after
	/// Update (or at the end of the frame for WaitForEndOfFrame), at the earliest one frame on.
	/// They stop when their object is deactivated or their behaviour destroyed, not when it is disabled.
	/// </summary>
	internal static class Coroutines
	{
		private static readonly List<Coroutine> _running = new List<Coroutine>();
		private static bool _atEndOfFrame;

		internal static Coroutine Start(MonoBehaviour inOwner, IEnumerator inRoutine)
		{
			if (inRoutine == null)
			{
				// A null routine throws ArgumentNullException in this stub, whereas Unity's
				// StartCoroutine throws a NullReferenceException for it.
				throw new ArgumentNullException("routine");
			}
			if (inOwner.IsDestroyed || !inOwner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + inOwner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(inOwner, inRoutine);
			_running.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void Stop(MonoBehaviour inOwner, Coroutine inCoroutine)
		{
			if (inCoroutine != null && ReferenceEquals(inCoroutine.Owner, inOwner))
			{
				Finish(inCoroutine);
			}
		}

		internal static void Stop(MonoBehaviour inOwner, IEnumerator inRoutine)
		{
			foreach (Coroutine coroutine in _running.ToArray())
			{
				if (ReferenceEquals(coroutine.Owner, inOwner) && ReferenceEquals(coroutine.Routine, inRoutine))
				{
					Finish(coroutine);
				}
			}
		}

		internal static void StopAll(MonoBehaviour inOwner)
		{
			for (int i = _running.Count - 1; i >= 0; i--)
			{
				if (i < _running.Count && ReferenceEquals(_running[i].Owner, inOwner))
				{
					Finish(_running[i]);
				}
			}
		}

		internal static void ResetStandIn()
		{
			foreach (Coroutine coroutine in _running.ToArray())
			{
				coroutine.Done = true;
			}
			_running.Clear();
			_atEndOfFrame = false;
		}

		/// <summary>Resumes every coroutine whose wait is over: the normal phase after Update, or the end of the frame.</summary>
		internal static void RunPhase(bool inEndOfFrame)
		{
			_atEndOfFrame = inEndOfFrame;
			try
			{
				foreach (Coroutine coroutine in _running.ToArray())
				{
					if (coroutine.Done)
					{
						continue;
					}
					if (coroutine.Owner.IsDestroyed || !coroutine.Owner.gameObject.activeInHierarchy)
					{
						Finish(coroutine);
					}
					else if (IsReady(coroutine, inEndOfFrame))
					{
						Step(coroutine);
					}
				}
			}
			finally
			{
				_atEndOfFrame = false;
			}
		}

		private static bool IsReady(Coroutine inCoroutine, bool inEndOfFrame)
		{
			object waiting = inCoroutine.Waiting;
			if (waiting is WaitForEndOfFrame)
			{
				return inEndOfFrame && (inCoroutine.WaitFrame < Time.frameCount || !inCoroutine.WaitedAtEndOfFrame);
			}
			if (inEndOfFrame || inCoroutine.WaitFrame >= Time.frameCount)
			{
				return false;
			}
			if (waiting is WaitForSeconds)
			{
				return Time.time >= inCoroutine.WaitUntil;
			}
			Coroutine other = waiting as Coroutine;
			if (other != null)
			{
				return other.Done;
			}
			AsyncOperation operation = waiting as AsyncOperation;
			if (operation != null)
			{
				return operation.isDone;
			}
			CustomYieldInstruction instruction = waiting as CustomYieldInstruction;
			if (instruction != null)
			{
				return !instruction.keepWaiting;
			}
			return true;
		}

		/// <summary>Runs the coroutine to its next yield; a yielded IEnumerator runs nested at once.</summary>
		private static void Step(Coroutine inCoroutine)
		{
			while (!inCoroutine.Done)
			{
				IEnumerator current = inCoroutine.Nested.Peek();
				bool moved;
				try
				{
					moved = current.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(inCoroutine);
					return;
				}
				if (inCoroutine.Done)
				{
					return;
				}
				if (!moved)
				{
					inCoroutine.Nested.Pop();
					if (inCoroutine.Nested.Count == 0)
					{
						Finish(inCoroutine);
						ResumeWaitingOn(inCoroutine);
						return;
					}
					continue;
				}
				object yielded = current.Current;
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null && !(yielded is CustomYieldInstruction))
				{
					inCoroutine.Nested.Push(nested);
					continue;
				}
				inCoroutine.Waiting = yielded;
				inCoroutine.WaitFrame = Time.frameCount;
				inCoroutine.WaitedAtEndOfFrame = _atEndOfFrame;
				WaitForSeconds seconds = yielded as WaitForSeconds;
				if (seconds != null)
				{
					inCoroutine.WaitUntil = Time.time + seconds.Seconds;
				}
				return;
			}
		}

		/// <summary>A coroutine that yielded another goes on as soon as that one ends, as in Unity.</summary>
		private static void ResumeWaitingOn(Coroutine inFinished)
		{
			foreach (Coroutine coroutine in _running.ToArray())
			{
				if (!coroutine.Done && ReferenceEquals(coroutine.Waiting, inFinished) && coroutine.WaitFrame < Time.frameCount && coroutine.Owner.gameObject.activeInHierarchy)
				{
					Step(coroutine);
				}
			}
		}

		private static void Finish(Coroutine inCoroutine)
		{
			inCoroutine.Done = true;
			_running.Remove(inCoroutine);
		}
	}
}
