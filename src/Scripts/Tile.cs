/*
 * Holds one tile object; Destroy nulls it, so repeat calls do nothing.
 */
using UnityEngine;

public class Tile{
	public GameObject instance;
	public Vector3 hidingPosition;
	
	public void Destroy(){
		if(instance != null){
			Object.Destroy(instance);
			instance = null;
		}
	}
}
