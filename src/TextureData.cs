/*
 * Holds a texture with a use count and scale; equality and hashing go by texture name, so
 * same-named textures match.
 */
using UnityEngine;

public class TextureData
{
	public Texture texture = null;
	public int usageCount = 0;
	public Vector2 scale;
	
    public override bool Equals(object o) 
	{
        if (o is TextureData)  
            return texture.name == ((TextureData)o).texture.name;
       
        return false;
    }
   
    public override int GetHashCode() 
	{
        return texture.name.GetHashCode();
    }
}
