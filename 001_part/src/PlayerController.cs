/*
 * Moves the player's bird vertically and handles its flap, shield and fall states. InitGame resets
 * state and tweens the bird sprite in from off-screen; the second tween's completion calls
 * SetReady, and FixedUpdate ignores input until then. Each physics step, the public static
 * MoveDirection raises or lowers lastSpeed, and the height is clamped between the GloVar limits.
 * Falldown either spends a shield or starts MainUI's GameOver coroutine and lets FixedUpdate drop
 * the bird.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerController : MonoBehaviour
{
	private MainUI mainUI;
	private GameManager gameManager;
	
	private Transform	myTransform;
	private GameObject	myGameObject;
	private Rigidbody 	myRigidBody;

	private GameElement main;
	
	private ExGameObject explosion;
	
	/// <summary>
	/// Static and shared: 1 means climb, any other value means sink.
	/// </summary>
	[NonSerialized]
	public static int MoveDirection = 0;
	
	private int lastDirection = 0;
	private int lastSpeed = 0;
	private bool isReady = false;
	
	private bool isFall = false;
	/// <summary>
	/// Rightward drift per fixed step during a fall; starts at 5 and shrinks by 4% each step.
	/// </summary>
	private float lastFallSpeed = 5;
	
	private bool isShield = false;

	
	public virtual void	Awake()
	{
		//Set Object
		mainUI = Camera.main.GetComponent(typeof(MainUI)) as MainUI;
		gameManager = Camera.main.GetComponent(typeof(GameManager)) as GameManager;

		myTransform					= transform;
		myGameObject				= gameObject;
		myRigidBody					= rigidbody;

		
		main = GameObject.Find("/Game/GamePlay/Player/Main").GetComponent(typeof(GameElement)) as GameElement;
		
		explosion = GameObject.Find("/Game/GamePlay/Explosion").GetComponent(typeof(ExGameObject)) as ExGameObject;
	}
	
	public virtual void FixedUpdate()
    {	
		// Checked before the isPlaying return, because GameOver clears isPlaying while the bird
		// must keep falling. Each step drops 15 units and drifts right by 5, then 4.8, then 4.608
		// and so on.
		if (isFall) {
			Vector3 fallPos = myTransform.position;
			fallPos.y = myTransform.position.y - 15;
			myTransform.position = fallPos;
			fallPos = myTransform.position;
			fallPos.x += lastFallSpeed;
			myTransform.position = fallPos;
			
			lastFallSpeed = Mathf.Max(lastFallSpeed*0.96f,0);
		}
		
		//If not play - Do nothing
    	if (!GloVar.isPlaying) return;
		if (!isReady) return;
		
		myRigidBody.WakeUp();
		
		// lastSpeed moves by one per step toward +8 or -8, so from rest it takes 8 steps to reach
		// full climb and 16 to go from full climb to full sink.
		if (MoveDirection == 1)
			lastSpeed = Mathf.Min(lastSpeed + 1, 8);
		else
			lastSpeed = Mathf.Max(lastSpeed - 1, -8);
		
		
		
		Vector3 flyPos = myTransform.position;
		flyPos.y = Mathf.Clamp(myTransform.position.y + lastSpeed, GloVar.minHeight,GloVar.maxHeight);
		myTransform.position = flyPos;
		
	    //Set animation
		if (!isShield) {
			if (MoveDirection == 1 && lastDirection != 1) {
				// flying start
				main._animation.Play("BirdFly");
				AudioManager.PlaySound("birdfly",1, true, true);
			} else if (MoveDirection != 1 && lastDirection == 1) {
				// flying end
				main._animation.Stop();
				main._animation.SetDefaultSprite();
				AudioManager.StopSound(1);
			}				
			
			lastDirection = MoveDirection;
		}
	}
	
	/// <summary>
	/// Called from MainUI.InitGame. iTween.Stop cancels any tween left from the last round, and the
	/// sprite's y scale of 1 undoes the upside-down flip from a fall. The sprite starts at local x
	/// -750, reaches 50 after one second, then returns to -250 over 0.7 s before SetReady gives
	/// control.
	/// </summary>
	public virtual void InitGame()
	{
		MoveDirection = 0;
		lastDirection = 0;
		lastSpeed = 0;
		lastFallSpeed = 5;
		isReady = false;
		isShield = false;
		isFall = false;
		
		main._animation.Stop();
		main._animation.SetDefaultSprite();
		
		explosion._sprite.enabled = false;
		
		iTween.Stop(main._gameObject);
		Vector3 startPos = myTransform.position;
		startPos.x = 0;
		myTransform.position = startPos;
		startPos = myTransform.position;
		startPos.y = 50;
		myTransform.position = startPos;
		Vector2 spriteScale = main._sprite.scale;
		spriteScale.y = 1;
        main._sprite.scale = spriteScale;
		
		Vector3 mainPos = main._transform.localPosition;
		mainPos.x = -750;
		main._transform.localPosition = mainPos;
		
		//InGameOpen
		iTween.MoveTo(main._gameObject, iTween.Hash("x", 50, "time",1f,"easetype","easeInOutQuad","islocal",true));
		iTween.MoveTo(main._gameObject, iTween.Hash("x", -250, "delay",1f,"time",0.7f,"easetype","linear","islocal",true, "oncomplete","SetReady","oncompletetarget",myGameObject));
		AudioManager.StopSound(1);
	}
	
	public virtual void SetReady()
	{
		isReady = true;
	}
	
	/// <summary>
	/// A shield absorbs any contact: the explosion plays at the bird and the round continues.
	/// Without one, "Bomb" shows the explosion and other contacts play the bang sound; "Lightning"
	/// plays the thunder animation and other contacts flip the sprite upside down.
	/// </summary>
	public virtual void Falldown(string contact)
	{
		if (isShield) {
			//Save life
			isShield = false;
			
			main._animation.Stop();
			main._animation.SetDefaultSprite();
			
			Vector3 explosionPos = explosion._transform.position;
			explosionPos.x = main._transform.position.x;
			explosion._transform.position = explosionPos;
			explosionPos = explosion._transform.position;
			explosionPos.y = main._transform.position.y;
			explosion._transform.position = explosionPos;
			explosion._sprite.enabled = true;
			explosion._animation.PlayDefault();
			lastDirection = 0;
			
			AudioManager.PlaySound("bomb");
			AudioManager.StopSound(1);
		} else {
			
			if (contact == "Bomb") {
				Vector3 explosionPos = explosion._transform.position;
				explosionPos.x = main._transform.position.x;
				explosion._transform.position = explosionPos;
				explosionPos = explosion._transform.position;
				explosionPos.y = main._transform.position.y;
				explosion._transform.position = explosionPos;
				explosion._sprite.enabled = true;
				explosion._animation.PlayDefault();
				
				AudioManager.PlaySound("bomb");
			} else {
				AudioManager.PlaySound("bang");
			}
			
			// The coroutine runs on this component, so it stops if this object is deactivated
			// before it finishes.
			StartCoroutine(mainUI.GameOver());
			
			if (contact == "Lightning") { 
				main._animation.Play("BirdThunder");
			} else {
				main._animation.Stop();
				main._animation.SetDefaultSprite();
				Vector2 spriteScale = main._sprite.scale;
				spriteScale.y = -1;
				main._sprite.scale = spriteScale;
			}
			isFall = true;
			AudioManager.PlaySound("drop");
			AudioManager.StopSound(1);
		}
	}
		
	/// <summary>
	/// Falldown spends the shield on the next contact; InitGame clears it for each new round.
	/// </summary>
	public virtual void AddShield()
	{
		isShield = true;
		main._animation.Play("BirdShield");
		AudioManager.PlaySound("plane",1, true, true);
	}
}
