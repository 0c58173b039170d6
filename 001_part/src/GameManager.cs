/*
 * Runs the scrolling loop: pooled bombs, lightnings, balloons, letters and one shield are moved
 * left each fixed step at a speed that ramps with play time, while a spawn cursor moving at the
 * same speed calls generateLevel whenever it falls below GloVar.boundaryLine. Elements are reused
 * by toggling _active and are never destroyed. Every difficulty curve comes from linearEasing over
 * GloVar.currentTime, which InitGame resets, and Contact settles collisions by element name.
 */
using UnityEngine;

[System.Serializable]
public class GameManager : MonoBehaviour {

	private MainUI mainUI;
	private MoveBackground background;
	private PlayerController playerController;
	[HideInInspector]
	public float currentSpeed;

	private float speedMin = 10.0f;
	private float speedMax = 22.0f;

	// gameplay objects
	private Transform container;
	private int protectionCycle;
	/// <summary>
	/// Pool sizes cap how many of each kind can be on screen at once.
	/// </summary>
	private GameElement[] bombs = new GameElement[2];
	private GameElement[] lightnings = new GameElement[40];
	private GameElement[] balloons = new GameElement[40];
	private GameElement[] letters = new GameElement[100];
	private GameElement[] shields = new GameElement[1];
	
	/// <summary>
	/// X where the next spawn goes; it scrolls left with currentSpeed and generateLevel pushes it
	/// right again.
	/// </summary>
	private float lastCheckPoint;
	private int lastLane;
	/// <summary>
	/// Base Y of the three lanes; generateLevel adds 0 to 200, so lane 0 spans -340 to -140 and
	/// lane 2 spans 60 to 260.
	/// </summary>
	private int[] spawnArea = new int[] {
		-340,
		-140,
		60
	};

	private bool isFirstStart = true;
	private int generateNum;
	
	public virtual void Awake() {    		
		mainUI = (MainUI) Camera.main.GetComponent(typeof(MainUI));
		background = (MoveBackground) GameObject.Find("/Game/Background").GetComponent(typeof(MoveBackground));
		playerController  = (PlayerController) GameObject.Find("/Game/GamePlay/Player").GetComponent(typeof(PlayerController));
		// Found before the pools are filled, because cacheElement parents every instance to it.
		container = GameObject.Find("/Game/GamePlay").transform;
		
		// init game elements
		cacheElement(bombs, "Bomb", Resources.Load("Prefabs/Bomb") as GameObject);
		cacheElement(lightnings, "Lightning", Resources.Load("Prefabs/Lightning") as GameObject);
		cacheElement(balloons, "Balloon", Resources.Load("Prefabs/Balloon") as GameObject);
		cacheElement(letters, "Letter", Resources.Load("Prefabs/Letter") as GameObject);
		cacheElement(shields, "Shield", Resources.Load("Prefabs/Shield") as GameObject);
	}
	
	public virtual void Start() {
		InitGame();
	}
	
	public virtual void InitGame() {		
		// clear all element
		int i;
		for (i = 0; i < bombs.Length; i++) {
			if (bombs[i]._active)
				bombs[i]._active = false;
		}
		for (i = 0; i < lightnings.Length; i++) {
			if (lightnings[i]._active)
				lightnings[i]._active = false;
		}
		for (i = 0; i < balloons.Length; i++) {
			if (balloons[i]._active)
				balloons[i]._active = false;
		}
		for (i = 0; i < letters.Length; i++) {
			if (letters[i]._active)
				letters[i]._active = false;
		}
		for (i = 0; i < shields.Length; i++) {
			if (shields[i]._active)
				shields[i]._active = false;
		}
		
		// init variables
		GloVar.currentTime = 0;
		// Puts the first spawn 300 units of scrolling away, since generation starts once the
		// cursor falls below boundaryLine.
		lastCheckPoint = GloVar.boundaryLine + 300;
		lastLane = 1;
		// Integer bounds give 20 to 24, so the first shield comes on the 22nd to 26th
		// generateLevel call.
		protectionCycle = Random.Range(20, 25);
		isFirstStart = true;
		generateNum = 0;
	}
	
	public virtual void Update() {		
		// count time
		if (GloVar.isPlaying != true)
			return;        
		GloVar.currentTime += Time.deltaTime;
	}
	
	public virtual void FixedUpdate() {    	
	    // Scrolling and spawning also continue while GloVar.isBetweenResult is set, at the speed
	    // held by the paused clock.
	    if (GloVar.isPlaying != true && GloVar.isBetweenResult != true)
			return;
			
		// update distance score
		mainUI.UpdateScore(currentSpeed / 80);
        
        // update speed and background moving speed
        currentSpeed = linearEasing(speedMin, speedMax, 300);
        background.adjustBg(Time.deltaTime * currentSpeed * 60);		
        
        // update game objects speed
		updateObjectPosition(bombs, 2); // bomb is faster than normal objects
		updateObjectPosition(lightnings);
		updateObjectPosition(balloons);
		updateObjectPosition(letters);
		updateObjectPosition(shields);	
							
		// check if the object reach boundary line then generate new objects
		lastCheckPoint -= currentSpeed;											
		while (lastCheckPoint < GloVar.boundaryLine)
			generateLevel();
	}
	
	/// <summary>
	/// Each slot gets its own prefab instance, renamed so kinds can be told apart by name, parented
	/// to the container and left inactive.
	/// </summary>
	public virtual void cacheElement(GameElement[] arr, string name, GameObject prefab) {		
		for (var i = 0; i < arr.Length; i++) {
			arr[i] = ((GameObject) Instantiate(prefab)).GetComponent(typeof(GameElement)) as GameElement;
			arr[i].name = name;
			arr[i]._transform.parent = container;
			arr[i]._active = false;
		}
	}

	/// <summary>
	/// Builds one spawn step at the cursor, then may add a bomb at the player's current height,
	/// with odds rising from 0.07 to 0.12 over 240 seconds, once more than 40 steps have run.
	/// </summary>
	public virtual void generateLevel() {
		// change lane
		lastLane = (lastLane + Random.Range(1, 3)) % 3;	
		// add some random to lastY
		var lastY = spawnArea[lastLane] + Random.Range(0, 201);		
	
		if (protectionCycle < 0) {			
			// At 300 seconds this rounds 50 + 150 * 300 / 600 to 125, so the countdown restarts at
			// 125 to 174.
			int cycleAccelerator = (int) Mathf.Round(linearEasing(50, 200, 600)); // add n cycles/time
			generateElement(shields, lastCheckPoint, lastY);			
			protectionCycle = cycleAccelerator + Random.Range(0, 50);						
		}
		else if (Random.value < linearEasing(0.2f, 0.001f, 150) || isFirstStart == true) {
			if (isFirstStart == true) 
				isFirstStart = false;			
			var lettersNum = Random.Range(1, 6);
			// Two rows of five letters 100 apart with 60 units between rows; the cursor moves to
			// the last column.
			if (lettersNum == 1) {
				// generate horizontal letters			
				for (var j = 0; j < 5; j++)
					generateElement(letters, lastCheckPoint + j * 100, lastY + 30); 
				for (var j = 0; j < 5; j++)
					generateElement(letters, lastCheckPoint + j * 100, lastY - 30); 				
				lastCheckPoint += 400;
			}
			else if (lettersNum == 2) {
				// generate up down letters
				for (var j = 0; j < 7; j++)
					generateElement(letters, lastCheckPoint + j * 100, Mathf.Min(lastY + j * 60, GloVar.maxHeight)); 
				// Each ramp of seven letters is 600 wide, so advancing 700 leaves a 100 gap;
				// heights clamp at the GloVar limits.
				lastCheckPoint += 700;
				for (var j = 0; j < 7; j++)
					generateElement(letters, lastCheckPoint + j * 100, Mathf.Max(lastY - j * 60, GloVar.minHeight)); 							
				lastCheckPoint += 700;
				for (var j = 0; j < 7; j++)
					generateElement(letters, lastCheckPoint + j * 100, Mathf.Min(lastY + j * 60, GloVar.maxHeight)); 												
				lastCheckPoint += 700;
			}
			else if (lettersNum == 3) {
				// generate down up letters
				for (var j = 0; j < 7; j++)
					generateElement(letters, lastCheckPoint + j * 100, Mathf.Max(lastY - j * 60, GloVar.minHeight)); 
				lastCheckPoint += 700;
				for (var j = 0; j < 7; j++)
					generateElement(letters, lastCheckPoint + j * 100, Mathf.Min(lastY + j * 60, GloVar.maxHeight)); 
				lastCheckPoint += 700;
				for (var j = 0; j < 7; j++)
					generateElement(letters, lastCheckPoint + j * 100, Mathf.Max(lastY - j * 60, GloVar.minHeight)); 
				lastCheckPoint += 700;
			}
			else if (lettersNum == 4) {
				// generate combine up letters
				var direct = 1;
				// Five rows of five letters, each 60 higher; once the next step would pass
				// maxHeight the direction turns down and stays down.
				for (var x = 0; x < 5; x++) {
					if (x > 0) {
						if (lastY + 60 > GloVar.maxHeight)
							direct = -1;
						lastY += direct * 60;
					}
					for (var j = 0; j < 5; j++)
						generateElement(letters, lastCheckPoint + j * 100, lastY);	
					lastCheckPoint += 400;						
				}
			} 
			else if (lettersNum == 5) {
				// generate combine down letters
				var direct = -1;
				for (var x = 0; x < 5; x++) {
					if (x > 0) {
						if (lastY - 60 < GloVar.minHeight)
							direct = 1;
						lastY += direct * 60;
					}
					for (var j = 0; j < 5; j++)
						generateElement(letters, lastCheckPoint + j * 100, lastY);	
					lastCheckPoint += 400;						
				}
			} 
		} 
		else {
			// Balloon odds grow from 0.05 to 0.35 over 240 seconds; otherwise a lightning takes
			// the same spot.
			if (Random.value < linearEasing(0.05f, 0.35f, 240)) // balloon more and more later
				generateElement(balloons, lastCheckPoint, lastY);
			else 
				generateElement(lightnings, lastCheckPoint, lastY);
		}	
		// bomb
		if (Random.value < linearEasing(0.07f, 0.12f, 240) && generateNum > 40) // bomb more and more later
			generateElement(bombs, lastCheckPoint, playerController.transform.position.y);
		
		protectionCycle--;
		generateNum++;
		// Integer Random.Range gives 200 to 499, so spawn steps sit 400 to 699 units apart beyond
		// any pattern width.
		lastCheckPoint += 200 + Mathf.Round(Random.Range(200, 500)); // randomize next element position
	}
	
	/// <summary>
	/// Activates the first inactive slot at the given position, and nothing spawns when every slot
	/// is active. Letters get their sprite and collider re-enabled, since Contact turns the
	/// collider off on pickup, plus a random frame from 0 to 5.
	/// </summary>
	public virtual void generateElement(GameElement[] arr, float positionX, float positionY) {
		for (var i = 0; i < arr.Length; i++) {
			// find available (unactive) element			
		    if (!arr[i]._active) {			    
				// config each element            	
            	if (arr[i]._gameObject.name == "Letter") {             	    
                	arr[i]._sprite.enabled = true;
                	arr[i]._collider.enabled = true;
			    	arr[i]._animation.SetFrame("LetterType", Random.Range(0, 6));			    	
            	}          
            	else if (arr[i]._gameObject.name == "Bomb") {
            		AudioManager.PlaySound("rocket");
            	}	
            							
            	// update gameobject position
			    Vector2 position = arr[i]._position;
			    position.x = positionX;
			    position.y = positionY;
			    arr[i]._position = position;
			    arr[i]._active = true;
				break;
			}
		}
	}
	
	public virtual void updateObjectPosition(ExGameObject[] objectArray) { 
		updateObjectPosition(objectArray, 1);
	}
	
	/// <summary>
	/// Moves active elements left by currentSpeed times speedFactor (bombs use 2) and frees them
	/// past -boundaryLine, mirroring the spawn line.
	/// </summary>
	public virtual void updateObjectPosition(ExGameObject[] objectArray, float speedFactor) { 
		for (var i = 0; i < objectArray.Length; i++) { 
			if (objectArray[i]._active) {				
				Vector2 position = objectArray[i]._position;
				position.x = objectArray[i]._position.x - currentSpeed * speedFactor;
				objectArray[i]._position = position;
				if (objectArray[i]._position.x < -GloVar.boundaryLine)
					objectArray[i]._active = false;
			}
		}
	}
	
	/// <summary>
	/// Interpolates from b at time 0 to c at d seconds of GloVar.currentTime, then holds c;
	/// linearEasing(10, 22, 300) at 150 seconds gives 12 * 150 / 300 + 10 = 16.
	/// </summary>
	public static float linearEasing(float b, float c, float d) {
		var t = GloVar.currentTime;
	   	return t < d ? (c - b) * t / d + b : c;
	}
	
	/// <summary>
	/// Acts only while playing: bombs knock the player down and are removed, lightnings and
	/// balloons knock down but stay active, letters add 35 with the collider off so they score
	/// once, and shields are removed once granted.
	/// </summary>
	public virtual void Contact(GameElement target) { 
		if (GloVar.isPlaying != true)
			return;			
        if (target._gameObject.name == "Bomb") {    		
			playerController.Falldown("Bomb");
			target._active = false;
		}
		else if (target._gameObject.name == "Lightning") {
			playerController.Falldown("Lightning");
		}
		else if (target._gameObject.name == "Balloon") {
			playerController.Falldown("Balloon");
		}		
		else if (target._gameObject.name == "Letter") {    		
			mainUI.UpdateScore(35);
			target._animation.Play("LetterEffect");
			target._collider.enabled = false;
			AudioManager.PlaySound("coin");
		}
		else if (target._gameObject.name == "Shield") {
			playerController.AddShield();
			target._active = false;
			AudioManager.PlaySound("protection");
		}
	}
		
	public virtual void Main() {}
}
