/*
 * Starts and stops the effects configured for a farm vehicle action. StartEffect walks the effects
 * array and plays animations, shows objects or turns on particle emission. StopEffect reverses the
 * entries whose action matches the one given. Both paths share one isActive flag, so stopping does
 * nothing until some effect has set it.
 */
using UnityEngine;

public class SilosEffects : MonoBehaviour {

	[System.Serializable]
	public class VehicleEffect{
		public VehicleEffectTypes effectType;
		public FarmVehicleAction action;

		public Animator animator;
		public string animationName;
		public GameObject goObject;

		public bool isLoopable;

		public bool hasRevers = true;
	}
	public enum VehicleEffectTypes{
		ANIMATION,
		SHOWHIDE,
		PARTICLES,
		ANIMATION_PARTICLES
	}
	public VehicleEffect[] effects;

	bool isActive = false;

	public void StartEffect (FarmVehicleAction action){
	
		for(int i = 0; i < effects.Length; i++){
		
			VehicleEffect effe = effects[i];
			switch(effe.effectType){

			case VehicleEffectTypes.ANIMATION:
				// An action that names a deactivate target stops that target's effects instead of
				// starting this entry.
				if(action.deactivate == null){
					if(effe.action == action)
						RpcAnimation(i);
				}
				else{
					StopEffect(action.deactivate);
				}
				break;

			case VehicleEffectTypes.SHOWHIDE:
				effe.goObject.SetActive(true);
				break;

			case VehicleEffectTypes.PARTICLES:
				// This returns from the whole method, so entries after this one are skipped while
				// the flag is set.
				if(isActive == true)
					return;

				isActive = true;

				ParticleSystem parts = effe.goObject.GetComponent<ParticleSystem>();
				var emission = parts .emission;
				emission.enabled = true;
				break;

			case VehicleEffectTypes.ANIMATION_PARTICLES:
				if(action.deactivate == null){
					if(effe.action == action){

						RpcAnimation(i);
						effe.goObject.GetComponent<ParticleSystem>().enableEmission = true;
					}
				}
				else{
						StopEffect(action.deactivate);
				}
				break;
			}
		}
	}


	public void RpcAnimation (int i){

		VehicleEffect effe = effects[i];

		effe.animator.SetTime(0f);

		if(effe.isLoopable == true)
			effe.animator.SetBool("Loop", true);

		effe.animator.Play(effe.animationName);
		isActive = true;

	}

	public void RpcStopAnimation (int i){
		VehicleEffect effe = effects[i];

		// With hasRevers set, a looping clip is allowed to finish by clearing Loop, and a one-shot
		// clip plays its name plus "Rev". Without it, the animator is stopped outright.
		if(effe.hasRevers == true){


			if(effe.isLoopable == true)
				effe.animator.SetBool("Loop", false);
			else
				effe.animator.Play(effe.animationName+"Rev");

		}
		else{
			effe.animator.Stop();
		}


		isActive = false;
	}

	public void ShowHide (){
	}

	public void Paricles (){
	}


	public void StopEffect(FarmVehicleAction action){
		// When no effect has set isActive, this call does nothing, even if matching entries exist.
		if(isActive == true){

			for(int i = 0; i < effects.Length; i++){
			
				VehicleEffect effe = effects[i];

				if(effe.action == action){

					switch(effe.effectType){

					case VehicleEffectTypes.ANIMATION:
						RpcStopAnimation(i);
						break;

					case VehicleEffectTypes.SHOWHIDE:
						effe.goObject.SetActive(false);
						break;

					case VehicleEffectTypes.PARTICLES:
						ParticleSystem parts = effe.goObject.GetComponent<ParticleSystem>();
						var emission = parts .emission;
						emission.enabled = false;
						isActive = false;
						break;

					case VehicleEffectTypes.ANIMATION_PARTICLES:
						RpcStopAnimation(i);
						effe.goObject.GetComponent<ParticleSystem>().enableEmission = false;
						break;
					}
				}
			}
		}
	}



}
