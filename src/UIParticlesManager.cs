/*
 * Keeps a fixed pool of UI images and animates them as falling, spinning, fading particles. Start
 * fills the pool from the prefab. EmitParticles takes entries in ring order and resets their
 * motion. Update moves every enabled entry each frame, so emitting needs the pool built first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIParticlesManager : MonoBehaviour {

	public static UIParticlesManager _main;
	public UIParticle[] array;
	public int currentParticle;
	public RectTransform canvas;
	public GameObject prefab;
	public Sprite testSprite;
	/// <summary>
	/// EmitParticles asks for 15 by default, so one burst wraps the ring and reuses entries.
	/// </summary>
	int poolSize = 10;
	float gravityFactor = -9.81f;

	// Use this for initialization
	void Start () {
		_main = this;
		GeneratePool ();
	}

	void GeneratePool()
	{
		if (prefab == null)
			return;
		
		array = new UIParticle[poolSize];
		//instantiate particles
		for (int n = 0; n < poolSize; n++) {
			UIParticle newPart = new UIParticle ();
			GameObject newGO = Instantiate (prefab);
			newPart.image = newGO.GetComponent<Image> ();
			newPart.image.transform.SetParent (transform);
			newPart.image.transform.localScale = new Vector3(1f,1f,1f);
			newPart.image.gameObject.SetActive (false);
			newPart.transform = newGO.transform;
			array [n] = newPart;
		}
		Destroy (prefab);
	}

	public UIParticle GetNextParticle ()
	{
		// Increments before reading, so from 0 the first particle handed out is index 1; at 9 the
		// index becomes 10 and wraps to 0.
		currentParticle++;
		if (currentParticle >= poolSize) {
			currentParticle = 0;
		}
		return array [currentParticle];

	}

	public void EmitParticles (Sprite sprite, int numPart = 15)
	{
		for (int n = 0; n < numPart; n++) {
			UIParticle part = GetNextParticle ();

			part.isEnabled = true;
			part.image.gameObject.SetActive (true);
			part.image.sprite = sprite;
			// Random x across the screen width around the anchor, y 0 to 100 above half the canvas
			// height.
			part.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (Random.Range (-Screen.width / 2, Screen.width / 2), canvas.rect.height / 2 + Random.Range (0, 100));
			part.rotationSpeed = Random.Range (-180f, 180);
			part.transform.localEulerAngles = new Vector3 (0f, 0f, Random.Range (-180, 10));
			part.alpha = 1f;
			part.speed = new Vector3 (Random.Range (-5f, 5f), Random.Range (-2f, 10f), 0f);
		}
	}

	[System.Serializable]
	public class UIParticle
	{
		public Vector3 speed;
		public float rotationSpeed;
		public float alpha;
		public Image image;
		public Transform transform;
		public bool isEnabled;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.Space)) {
			EmitParticles (testSprite);
		}

		foreach (UIParticle p in array) {
			if (!p.isEnabled)
				continue;

			p.speed.x = Mathf.Lerp (p.speed.x,0f,Time.deltaTime);
			p.speed = p.speed + new Vector3 (0f, gravityFactor * Time.deltaTime, 0f);
			p.transform.position += p.speed;
			p.transform.Rotate (0f, 0f, Time.deltaTime * p.rotationSpeed);
			// Alpha drops a quarter per second, so a particle fades from 1 to 0 in about four
			// seconds, then stops updating.
			p.alpha -= Time.deltaTime / 4;
			p.image.color = new Color (255, 255, 255, p.alpha);
			if (p.alpha <= 0f) {
				p.isEnabled = false;
			}
		}
	}
}
