// Stand-in for Unity's coroutines and yield instructions, AsyncOperation, and MonoBehaviour.Invoke timers (run by EngineLoop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_WaitPhase, m_WaitFrame;
		internal float m_Until;
		internal bool m_Done;
		internal Coroutine() { }
	}

	/// <summary>Waits in scaled game time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A yield instruction that waits while keepWaiting is true (checked once per frame, from the next frame's Update on).</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_Until;
		public float waitTime { get; set; }
		/// <summary>
		/// The end time is fixed at construction, so setting waitTime later or yielding the same
		/// instance again does not wait anew; Unity starts the clock at the first check and resets
		/// it once the wait ends.
		/// </summary>
		public WaitForSecondsRealtime(float time) { waitTime = time; m_Until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until; } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	/// <summary>A scene load or unload that finishes at a frame boundary.</summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		/// <summary>
		/// A handler added after Complete is never called here; Unity calls a handler added to an
		/// already finished operation at once.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal void Complete() { isDone = true; progress = 1f; if (completed != null) Messages.Guard(() => completed(this)); }
	}

	/// <summary>Runs the coroutines and Invoke timers of all scripts.</summary>
	internal static class Coroutines
	{
		internal const int UpdatePhase = 0, FixedPhase = 1, EndOfFramePhase = 2;
		static readonly List<Coroutine> s_All = new List<Coroutine>();
		static readonly List<InvokeTimer> s_Invokes = new List<InvokeTimer>();
		static int s_Phase;

		sealed class InvokeTimer { public MonoBehaviour Owner; public string Name; public float Due, Rate; public bool Dead; }

		public static void Reset() { s_All.Clear(); s_Invokes.Clear(); }

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (Object.IsNull(owner) || owner.m_Messages == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner?.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = name };
			co.m_Stack.Push(routine);
			s_All.Add(co);
			Step(co);
			return co;
		}

		/// <summary>Runs the coroutine until its next yield; a yielded IEnumerator runs nested, its parent goes on when it ends.</summary>
		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0) { Finish(co); return; }
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(co); return; }
				if (co.m_Done) return;
				if (!more) { co.m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.m_Stack.Push(nested); continue; }
				co.m_Wait = y;
				co.m_WaitPhase = s_Phase;
				co.m_WaitFrame = Time.frameCount;
				co.m_Until = y is WaitForSeconds w ? Time.time + w.m_Seconds : 0f;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			if (co.m_Done) return;
			co.m_Done = true;
			foreach (Coroutine w in s_All.ToArray())
				if (!w.m_Done && w.m_Wait == co) Step(w);
		}

		static bool Ready(Coroutine co, int phase)
		{
			if (co.m_WaitPhase >= s_Phase) return false;
			object y = co.m_Wait;
			if (phase == EndOfFramePhase) return y is WaitForEndOfFrame;
			if (phase == FixedPhase) return y is WaitForFixedUpdate;
			if (y is WaitForEndOfFrame || y is WaitForFixedUpdate || co.m_WaitFrame >= Time.frameCount) return false; // the others wait for a later frame's Update
			if (y is WaitForSeconds) return Time.time >= co.m_Until;
			if (y is Coroutine c) return c.m_Done;
			if (y is AsyncOperation op) return op.isDone;
			if (y is CustomYieldInstruction custom) return !custom.keepWaiting;
			return true;
		}

		public static void RunPhase(int phase)
		{
			s_Phase++;
			foreach (Coroutine co in s_All.ToArray())
			{
				if (co.m_Done) continue;
				if (Object.IsNull(co.m_Owner) || !co.m_Owner.m_GameObject.activeInHierarchy) { Finish(co); continue; }
				if (Ready(co, phase)) Step(co);
			}
			s_All.RemoveAll(c => c.m_Done);
		}

		public static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_All.ToArray())
				if (co.m_Owner == (object)owner && !co.m_Done && match(co)) Finish(co);
		}

		public static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
		{
			System.Reflection.MethodInfo m = Messages.FindMethod(owner.GetType(), name);
			if (m == null || m.GetParameters().Length != 0)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			s_Invokes.Add(new InvokeTimer { Owner = owner, Name = name, Due = Time.time + time, Rate = rate });
		}
		public static void CancelInvoke(MonoBehaviour owner, string name)
		{
			foreach (InvokeTimer t in s_Invokes) if (t.Owner == (object)owner && (name == null || t.Name == name)) t.Dead = true;
		}
		public static bool IsInvoking(MonoBehaviour owner, string name)
		{
			return s_Invokes.Exists(t => !t.Dead && t.Owner == (object)owner && (name == null || t.Name == name));
		}
		public static void RunInvokes()
		{
			foreach (InvokeTimer t in s_Invokes.ToArray())
			{
				if (t.Dead) continue;
				if (Object.IsNull(t.Owner)) { t.Dead = true; continue; }
				if (Time.time < t.Due) continue;
				if (t.Rate > 0f) t.Due += t.Rate; else t.Dead = true;
				Messages.CallOrStart(t.Owner, Messages.FindMethod(t.Owner.GetType(), t.Name));
			}
			s_Invokes.RemoveAll(t => t.Dead);
		}
	}
}
