/*
 * Marks a type that exposes its StateMachine through a read-only property.
 */
using UnityEngine;

namespace com.norronor {
	public interface IStateable {
		StateMachine StateMachine {get;}			
	}
}
