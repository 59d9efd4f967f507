using UnityEngine;

/// <summary>
/// Base for pickups. The object needs an Animator, a Collider2D and an AudioSource, and it is
/// hidden when the animator reaches the "Hidden" state.
/// </summary>
public abstract class Collectible : MonoBehaviour {

	public bool collected;
	public LevelScreen myLevel;

	protected Animator anim;

	// Use this for initialization
	protected virtual void Start() {
		if (myLevel != null)
		{
			myLevel.RegisterCollectible(this);
		}
		else if (!gameObject.name.Contains("(Clone)"))
		{
			Debug.LogWarning("Missing parent level screen for collectible: " + gameObject.name);
		}
	}

	// Awake is called before Start, so inheriting class can do stuff with this anim if they need it in Start
	protected virtual void Awake() {
		anim = GetComponent<Animator>();
	}

	protected virtual void OnTriggerEnter2D(Collider2D collision) 
	{
		if (collision.tag.Equals("Player"))
		{
			DoCollect(collision.GetComponent<Player>());
		}
	}

	public virtual void DoCollect(Player player, bool save = true) 
	{
		anim.SetBool("Collected", true);
		// The collider is disabled so that the trigger cannot collect the same item twice.
		GetComponent<Collider2D>().enabled = false;
		GetComponent<AudioSource>().Play();
		if (myLevel != null)
		{
			myLevel.ActivateRespawns(false);
		}
	}

	protected void UpdateIcons()
	{
		if (myLevel != null)
		{
			myLevel.UpdateGUIIcons(true);
		}
	}

	// On hidden, disable so that the icons on the UI know they were collected
	public virtual void Hide() {
		gameObject.SetActive(false);
	}

	// this method is called in order to update data on the collectible in the editor during development
	private void OnValidate() {
		FindParentLevel();
	}
	private void Reset() {
		FindParentLevel();
	}

	protected void FindParentLevel() {
		myLevel = gameObject.GetComponentInParent<LevelScreen>();
	}

}
