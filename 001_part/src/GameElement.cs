/*
 * Forwards trigger contacts from objects named "Player" or "Main" to the GameManager on the main
 * camera, which then decides the effect from this element's name.
 */
using UnityEngine;

[System.Serializable]
public class GameElement : ExGameObject {

	private GameManager gameManager;
	
	public virtual void Awake()
	{
		base.Awake();
		gameManager = (GameManager) Camera.main.GetComponent(typeof(GameManager));
	}
	
	public virtual void OnTriggerEnter(Collider other) {
        if (other.gameObject.name == "Player" || other.gameObject.name == "Main")
		gameManager.Contact(this);
	}
	
}
