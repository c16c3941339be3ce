/*
 * Declares a sprite image: origin flags, position, size, visibility, frame index and count, two
 * game object accessors, and an Update that takes a float delta.
 */
using UnityEngine;

public interface SpriteImageI {
    SpriteGameObject.ESpriteImageOriginFlags Flags { get; set; }
    GameObject GameObject { get; }  
    GameObject theGameObject { get; }
    Vector3 Position { get; set; }
    int Height { get; }        
    int Width { get; }        
    int Frame { get; }        
    int FrameCount { get; }        
    bool Visible { get; set; }               
    void Update(float delta);
}
