/*
 * Sets the attached SpriteRenderer's sprite in Start from UIResourceManager, using the resource
 * name chosen in the Inspector.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteSetterForSD : MonoBehaviour {

	public UIResourceName _resourceName;
	SpriteRenderer _renderer;

	void Awake()
	{
		_renderer = GetComponent<SpriteRenderer> ();
	}

	// Use this for initialization
	void Start () {
		_renderer.sprite = UIResourceManager.Instance.GetSpriteByName (_resourceName);
	}
	

}
