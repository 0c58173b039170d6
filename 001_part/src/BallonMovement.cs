/*
 * Bobs an element between GloVar.minHeight and GloVar.maxHeight at 2 units per fixed step,
 * animating while rising and showing the default sprite while falling; the start direction is
 * random on each enable.
 */
using UnityEngine;

[System.Serializable]
public class BallonMovement : MonoBehaviour {

	private bool isMoveUp;	
	GameElement balloon;

	public virtual void OnEnable() {
		balloon = (GameElement) GetComponent(typeof(GameElement));
		// Integer Random.Range excludes the upper bound 2, so this is an even pick between 0 and
		// 1.
		isMoveUp = Random.Range(0, 2) == 0;
		if (isMoveUp) {		
			balloon._animation.PlayDefault();
		}
		else {
			balloon._animation.Stop();
			balloon._animation.SetDefaultSprite();
		}
	}
	
	public virtual void FixedUpdate() {
		if (isMoveUp) {
			// move balloon up
			Vector3 position = balloon._transform.position;
			position.y = balloon._transform.position.y + 2;
			balloon._transform.position = position;
			// The check runs after the move, so the balloon can pass the limit by up to 2 units
			// before it turns.
			if (balloon._transform.position.y > GloVar.maxHeight) {			
				isMoveUp = false;
				balloon._animation.Stop();
				balloon._animation.SetDefaultSprite();
			}
		}
		else {
			// move balloon down
			Vector3 position = balloon._transform.position;
			position.y = balloon._transform.position.y - 2;
			balloon._transform.position = position;
			if (balloon._transform.position.y < GloVar.minHeight) {					
				isMoveUp = true;
				balloon._animation.PlayDefault();								
			}
		}		       	
	}
	
	public virtual void Main() {}
}
