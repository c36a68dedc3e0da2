/*
 * Declares the three message fade phases and the in-game message kinds.
 */
using UnityEngine;

	public enum MSG_STATE
	{
		FADING_IN,
		STAY,
		FADING_OUT,
	}
	
	public enum EIngameMessageType
	{
		SYSTEM = 0,
		WARN_COOLDOWN_HIGHCHAIR,
		WARN_COOLDOWN_DRIFT,
		NONE,
	}
