using UnityEngine;

	public enum THEME
	{ SPRING, SUMMER, WINTER, RAINING }
