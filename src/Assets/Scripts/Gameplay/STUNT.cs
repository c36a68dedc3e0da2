/*
 * Lists stunt kinds and sign shapes; WHEELIE and RAMP share values with BOOST and JUMP.
 */
using System;
using UnityEngine;
using Random=UnityEngine.Random;

	public enum STUNT
	{ 
	    NONE,
	    BOOST,
	    HIGHCHAIR,
	    JUMP,
	    DRIFT_L,
	    DRIFT_R,
	//-------------
	    STUNT_COUNT,
	    WHEELIE = BOOST,
	    RAMP = JUMP
	}
	
	
	public enum SIGN
	{ NONE,
	  CIRCLE,
	  TRIANGLE }
