/*
 * Turns presses on this object into player movement: pressing sets the static
 * PlayerController.MoveDirection to 1 and releasing sets it to 0, and both are ignored unless
 * GloVar.isPlaying is set.
 */
using UnityEngine;

[System.Serializable]
public class GameInput : MonoBehaviour {

	private PlayerController playerController;
	private float clickPositionY;
	private float heightScale;
        
	public virtual void Awake() {
		playerController  = (PlayerController) GameObject.Find("/Game/GamePlay/Player").GetComponent(typeof(PlayerController));
		heightScale = 768.0f / Screen.height; 
	}
	
	public virtual void OnMouseDown() {
		if (GloVar.isPlaying != true)
			return;
		PlayerController.MoveDirection = 1;	
	}
	
	public virtual void OnMouseUp() {
		if (GloVar.isPlaying != true)
			return;
		PlayerController.MoveDirection = 0;	
	}
	
	public virtual void Main() {}
	
}
