using System;
using System.Collections.Generic;

namespace DALTETEC.Core
{
	/// <summary>
	/// Closed interval [Start, End]. An interval whose Start is above End holds nothing.
	/// </summary>
	public class Interval<T> where T : IComparable<T>
	{
		T start;
		T end;
		// Set for intervals open downwards, (-inf, End].
		protected bool unboundedStart;

		public T Start
		{
			get { return start; }
			set { start = value; unboundedStart = false; }
		}

		public T End
		{
			get { return end; }
			set { end = value; }
		}

		public static Interval<T> Create(T start, T end)
		{
			Interval<T> interval = new Interval<T>();
			interval.start = start;
			interval.end = end;
			return interval;
		}

		protected bool StartsAtOrBelow(T value)
		{
			return unboundedStart || start.CompareTo(value) <= 0;
		}

		public bool IsInRange(T value)
		{
			return StartsAtOrBelow(value) && value.CompareTo(end) <= 0;
		}

		public bool Overlaps(Interval<T> other)
		{
			return StartsAtOrBelow(end) && other.StartsAtOrBelow(other.end)
				&& StartsAtOrBelow(other.end) && other.StartsAtOrBelow(end);
		}
	}

	public class Tuple<T1, T2>
	{
		T1 first;
		T2 second;

		public Tuple(T1 first, T2 second)
		{
			this.first = first;
			this.second = second;
		}

		public T1 First { get { return first; } }
		public T2 Second { get { return second; } }
	}
}

namespace DALTETEC.Core.FSM
{
	/// <summary>
	/// State machine driven by its owner: each state has enter, exec and exit functions, called with
	/// the machine itself and the master clock time.
	/// </summary>
	public class Object<TOwner, TState> where TOwner : Object<TOwner, TState>
	{
		public delegate void Function(TOwner self, float time);

		class Handlers
		{
			public Function enter;
			public Function exec;
			public Function exit;
		}

		readonly Dictionary<TState, Handlers> states = new Dictionary<TState, Handlers>();
		Handlers current;
		TState state;
		TState prevState;

		public void AddState(TState state, Function enter, Function exec, Function exit)
		{
			Handlers handlers = new Handlers();
			handlers.enter = enter;
			handlers.exec = exec;
			handlers.exit = exit;
			states[state] = handlers;
		}

		/// <summary>
		/// Setting exits the current state and enters the new one at once, even when it is the same
		/// state. The new state is current before its enter runs, so a change made there stands.
		/// </summary>
		public TState State
		{
			get { return state; }
			set
			{
				Handlers next = states[value];
				float time = Now();
				if (current != null)
					current.exit((TOwner)this, time);
				prevState = state;
				state = value;
				current = next;
				next.enter((TOwner)this, time);
			}
		}

		public TState PrevState
		{
			get { return prevState; }
		}

		public void Update()
		{
			if (current != null)
				current.exec((TOwner)this, Now());
		}

		static float Now()
		{
			return TimeManager.Instance.MasterSource.TotalTime;
		}
	}
}
