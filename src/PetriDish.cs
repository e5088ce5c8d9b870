/*
 * Holds the dish centre and radius that bacteria use to cull grow points near the edge, and draws
 * the outline when debug drawing is on.
 */
using UnityEngine;

public class PetriDish:ManagedMonoBehaviour {
	
	public Vector2 Position = Vector2.zero;
	public float Radius = 4.5f;
	
	public override void Setup (params Object[] args){
	
		if (AppConfig.DRAW_VISUALS) {
			
		}
	}
	
	public override void UpdateLoop (){

		if (AppConfig.DEBUG_DRAW) {
			De.Bug.Draw.Circle (Color.white, Position, Radius, Quaternion.identity, true);
		}
	}
	
	public override void Destroy (){
	
	}
	
}
