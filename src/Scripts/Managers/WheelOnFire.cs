/*
 * A boost pickup that, when any collider enters its trigger, hides its meshes, stops its particle
 * emitters, marks itself picked, plays the coin sound and triggers the boost stunt on the Player's
 * animation controller. At a low frame rate, Awake cuts its emitter to one particle.
 */
using UnityEngine;

public class WheelOnFire : Pickup {
	AnimationController animCont;
	public ParticleEmitter emitter_optimizable;
	
	protected override void Awake() {
		base.Awake();
		GameObject player = GameObject.Find("Player");
		animCont = player.GetComponentInChildren<AnimationController>();
		if (GuiFPS.FloatFPS < 20){ // Very lazy and dirty way to optimize performance. Hack.
			emitter_optimizable.minEmission = 1;
			emitter_optimizable.maxEmission = 1;
		}
	}
	
	void OnTriggerEnter(Collider other) {
		HandlePickedUp();
	}
	
	protected override void HandlePickedUp() {
		MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer rend in rends) {
			rend.enabled = false;	
		}
		
		ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
		foreach(ParticleEmitter em in emitters) {
			if(em == null) {
				continue;	
			}
			
			em.emit = false;	
		}
		
		bPicked = true;
		
		SFX.PlayOneShot(SFX.SFXType.PickupCoin);
		
		animCont.DoStuntAction(STUNT.BOOST);
	}
}
