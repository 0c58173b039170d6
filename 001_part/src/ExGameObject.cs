using UnityEngine;

/// <summary>
/// Base of the game's sprite objects. Awake caches the object's transform, sprite, collider and
/// animation. _position is the world x and y; _active shows or hides the object.
/// </summary>
[System.Serializable]
public class ExGameObject : MonoBehaviour {

	[HideInInspector]
	public Transform _transform;
	[HideInInspector]
	public GameObject _gameObject;
	[HideInInspector]
	public exSprite _sprite;
	[HideInInspector]
	public Collider _collider;
	[HideInInspector]
	public exSpriteAnimation _animation;

	public virtual void Awake() {
		_transform = transform;
		_gameObject = gameObject;
		_sprite = GetComponent<exSprite>();
		_collider = GetComponent<Collider>();
		_animation = GetComponent<exSpriteAnimation>();
	}

	public Vector2 _position {
		get { return new Vector2(_transform.position.x, _transform.position.y); }
		set { _transform.position = new Vector3(value.x, value.y, _transform.position.z); }
	}

	public bool _active {
		get { return _gameObject.activeSelf; }
		set { _gameObject.SetActive(value); }
	}
}
