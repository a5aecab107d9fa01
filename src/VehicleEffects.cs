/*
 * Plays and stops per-vehicle effects, such as animations, shown or hidden objects and particle
 * emission, in response to FarmVehicleAction values. Each VehicleEffect entry ties one action to
 * one effect type. StartEffect and StopEffect scan the whole effects array and act on entries
 * whose action matches. Animation changes go through a UNet Command to the server, which relays
 * them by ClientRpc so every client plays them; show/hide and particle changes apply only on the
 * calling instance. A single isActive flag, shared by all entries, gates StopEffect.
 */
using UnityEngine;
using UnityEngine.Networking;

 public class VehicleEffects : NetworkBehaviour
 {
     public VehicleEffect[] effects;
     /// <summary>
     /// One flag for the whole component: set by particle start and by RpcAnimation, cleared by
     /// RpcStopAnimation and by particle stop, and not set by show/hide.
     /// </summary>
     private bool isActive;

     public enum VehicleEffectTypes
     {
         ANIMATION,
         SHOWHIDE,
         PARTICLES,
         ANIMATION_PARTICLES
     }


     /// <summary>
     /// Inspector-configured entry; goObject must carry a ParticleSystem for the PARTICLES and
     /// ANIMATION_PARTICLES types.
     /// </summary>
     [System.Serializable]
     public class VehicleEffect
     {
         public VehicleEffectTypes effectType;
         public FarmVehicleAction action;
         public Animator animator;
         public string animationName;
         public GameObject goObject;
         public bool isLoopable;
         /// <summary>
         /// When false, stopping halts the animator outright instead of playing a reverse clip or
         /// releasing the loop.
         /// </summary>
         public bool hasRevers = true;
     }

     public void StartEffect(FarmVehicleAction action)
     {

         for (int i = 0; i < effects.Length; i++)
         {
             VehicleEffect effect = effects[i];
             switch (effect.effectType)
             {
                 case VehicleEffectTypes.ANIMATION:
                     // An action with a deactivate target stops that target instead of starting
                     // anything; this runs once for every ANIMATION or ANIMATION_PARTICLES entry,
                     // whatever that entry's own action.
                     if (action.deactivate == null)
                     {
                         if (effect.action == action)
                         {
                             CmdAnimation(i);
                         }
                     }
                     else
                     {
                         StopEffect(action.deactivate);
                     }

                     break;
                 case VehicleEffectTypes.SHOWHIDE:
                     if (effect.action == action)
                     {
                         effect.goObject.SetActive(true);
                     }
                     break;
                 case VehicleEffectTypes.PARTICLES:
                     if (effect.action != action) break;
                     isActive = true;
                     // Particle start also raises isActive, so a later StopEffect can turn the
                     // emission off.
                     effect.goObject.GetComponent<ParticleSystem>().enableEmission = true;
                     break;
                 case VehicleEffectTypes.ANIMATION_PARTICLES:
                     if (action.deactivate == null)
                     {
                         if (effect.action == action)
                         {
                             CmdAnimation(i);
                             effect.goObject.GetComponent<ParticleSystem>().enableEmission = true;
                         }
                     }
                     else
                     {
                         StopEffect(action.deactivate);
                     }
                     break;
             }
         }
     }
     /// <summary>
     /// Runs on the server when a client calls it, then relays the effect index to every client.
     /// </summary>
     [Command]
     public void CmdAnimation(int i)
     {
         RpcAnimation(i);
     }
     /// <summary>
     /// The effect index must be valid in each client's effects array, so all instances need the
     /// same array order.
     /// </summary>
     [ClientRpc]
     public void RpcAnimation(int i)
     {

         VehicleEffect effect = effects[i];
         ((UnityEngine.Experimental.Director.DirectorPlayer)effect.animator).SetTime(0.0);
         if (effect.isLoopable)
         {
             // Loopable clips rely on a "Loop" bool parameter in the animator controller.
             effect.animator.SetBool("Loop", true);
         }
         effect.animator.Play(effect.animationName);
         isActive = true;
     }
     [Command]
     public void CmdStopAnimation(int i)
     {
         
         RpcStopAnimation(i);
     }
     [ClientRpc]
     public void RpcStopAnimation(int i)
     {
         VehicleEffect effect = effects[i];
         // Loopable clips are released by clearing "Loop"; others play a clip named animationName
         // + "Rev", so with animationName "Open" the clip is "OpenRev".
         if (effect.hasRevers)
         {
             if (effect.isLoopable)
             {
                 effect.animator.SetBool("Loop", false);
             }
             else 
             {
                 effect.animator.Play(effect.animationName + "Rev");
             }                
         }
         else
         {
             ((UnityEngine.Experimental.Director.DirectorPlayer)effect.animator).Stop();
         }
      
         isActive = false;
     }

     public void ShowHide()
     {

     }

     public void Paricles()
     {

     }
     public void StopEffect(FarmVehicleAction action)
     {
         // StopEffect does nothing unless isActive is set.
         if (isActive)
         {
             for (int i = 0; i < effects.Length; i++)
             {
                 VehicleEffect effect = effects[i];
                 if (effect.action == action)
                 {
                     switch (effect.effectType)
                     {
                         case VehicleEffectTypes.ANIMATION:
                             CmdStopAnimation(i);
                         
                             break;
                         case VehicleEffectTypes.SHOWHIDE:
                             effect.goObject.SetActive(false);
                             break;
                         case VehicleEffectTypes.PARTICLES:
                             effect.goObject.GetComponent<ParticleSystem>().enableEmission = false;
                             // The flag is cleared as soon as a particle entry stops; the rest of
                             // the current loop still runs, but later StopEffect calls do nothing
                             // until the flag is set again.
                             isActive = false;
                             break;
                         case VehicleEffectTypes.ANIMATION_PARTICLES:
                             CmdStopAnimation(i);
                             effect.goObject.GetComponent<ParticleSystem>().enableEmission = false;
                             break;
                     }
                 }

             }

         }
     }
 }
