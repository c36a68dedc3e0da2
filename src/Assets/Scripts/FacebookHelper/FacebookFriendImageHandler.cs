/*
 * Downloads small Facebook profile pictures for a list of ids into images, one at a time.
 * GetFacebookImages clears the slots and starts the GetTexture coroutine at index 0. Each finished
 * download sets state to TEXTURE_APPLIED, and Update then moves to the next index or goes idle. A
 * null or blank id stops the chain, while a failed download leaves its slot null and carries on.
 */
using UnityEngine;
using System.Collections;

public class FacebookFriendImageHandler : MonoBehaviour {
	private const int MAX_IMAGES = 6;
    private enum EState {
		IDLE,
		RETRIEVING_TEXTURE,
		TEXTURE_APPLIED,
	};
	
	private int obj_id;
	private EState	state;
	private string[] fids;
	[HideInInspector]
	public Texture2D[]	images = new Texture2D[MAX_IMAGES];
	
	void Start () {
	}
	
	
	void Update () {
		
		if( state == EState.TEXTURE_APPLIED ) {
			obj_id++;
			
			if( obj_id < images.Length && obj_id < fids.Length) {
				state = EState.RETRIEVING_TEXTURE;
				StartCoroutine(GetTexture());
			}
			else {
				state = EState.IDLE;
			}
		}
	}
	
	public void GetFacebookImages(string[] ids) {
		ClearImageArray();
		
		fids = ids;
		
		StartGetTextures();
	}
	
	private void ClearImageArray() {
		if(images != null) {
			for (int i=0; i<images.Length; i++) {
				images[i] = null;
			}
		}
	}
	
	private void StartGetTextures() {
		obj_id = 0;
		state = EState.RETRIEVING_TEXTURE;
		StartCoroutine(GetTexture());
	}
	
	private IEnumerator GetTexture() {
		Debug.Log("\t---- " + obj_id + " ----");
		// Keeps the slot index fixed across the yield, even if a new request resets obj_id while
		// the download is running.
		int id = obj_id;
		
		if( fids == null || id >= fids.Length || fids[id] == null || fids[id] == string.Empty ) {
			Debug.Log ("\tThis id (" + id + ") is null or blank");
			state = EState.IDLE;
			yield break;
        }
		
		WWW url = new WWW("https://graph.facebook.com/" + fids[id] + "/picture?type=small");
		print ("\tRetrieving Facebook Texture " + id + ": " + fids[id]);
		yield return url;
		
		print ("\tFacebook Texture Retrieved");
		
		if(url.error != null && url.error != string.Empty) {
			Debug.Log("\turl.error = "+url.error);
			url.Dispose();
			url = null;
			
			state = EState.TEXTURE_APPLIED;
			
			yield break;
		}
		else {
			Debug.Log ("\tAbout to apply this texture to cubes [ " + id + " ]");
			images[id] = url.texture;
		}
		
		url.Dispose();
		url = null;
		
		state = EState.TEXTURE_APPLIED;
	}
}
