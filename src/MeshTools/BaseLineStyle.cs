using UnityEngine;
using System.Collections.Generic;

//Creates some basic line styles based on the more typical illustration tools
namespace MeshTools {
	//a style that does absolutely nothing, makes your points line up (pfft! how boring!)
	public class BaseLineStyle : ScriptableObject {

		//you don't really *have* to do anything for this one
		public virtual void Setup() {
		}

		//this function return the seeming magic that tells us how to move to ends of the line, now we just move
		//it in the mesh direction up to half the specified width (because each vert pair deals with both sides)
		public virtual Vector2 Style(Vector2 point, Vector2 dir, float width, int i, int l, List<Vector2> points) {
				// Width 4 with a unit-length dir moves the point 2 units; a longer dir scales the
				// offset too.
				point += dir*(width*.5f);
			return point;
		}
	}
}
